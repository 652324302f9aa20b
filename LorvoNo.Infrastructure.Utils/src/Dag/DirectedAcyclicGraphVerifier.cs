/*
 * Checks dependency graphs built from Vertex objects. Verify(vertex) gathers every vertex
 * reachable from a root, and Verify(list) requires each dependency to be in the list, then has
 * each vertex compute its order, which throws CyclicDependencyException on a cycle.
 * TopologicalSort then sorts by order, so each vertex comes after the vertices it depends on.
 */
using System;
using System.Collections.Generic;
using LorvoNo.Infrastructure.Utils.Dag;
using LorvoNo.Infrastructure.Utils;

namespace LorvoNo.Infrastructure.Utils.Dag
{
	/// <summary>
    /// 解析给定顶点是否为有效的有向无环路径，同时进行拓扑排序.
	/// </summary>
    public static class DirectedAcyclicGraphVerifier<T>
    {
        /// <summary>
        /// 验证指定的节点是否有效，节点本身及其依赖项若存在着递归依赖的症状则抛出异常.
        /// </summary>
        /// <param name="vertex"></param>
        public static void Verify(Vertex<T> vertex)
        {
            IList<Vertex<T>> traversalTrace = new List<Vertex<T>>();
            VisitFromRoot(vertex, traversalTrace);
            Verify(traversalTrace);
        }

        /// <summary>
        /// 遍历前沿轨迹.
        /// </summary>
        /// <param name="vertexToDig"></param>
        /// <param name="traversalTrace"></param>
        private static void VisitFromRoot(Vertex<T> vertexToDig, IList<Vertex<T>> traversalTrace)
        {
            // The Contains check stops revisits, so a shared dependency is added once and a cycle
            // does not recurse forever.
            if (!traversalTrace.Contains(vertexToDig))
            {
                traversalTrace.Add(vertexToDig);
                foreach(Vertex<T> dependOn in vertexToDig.Dependencies)
                {
                    VisitFromRoot(dependOn, traversalTrace);
                }
            }
        }

        /// <summary>
        /// 指定的节点的有向性，非循环性，同时进行拓扑排序.
        /// </summary>
        /// <param name="vertices"></param>
        public static void Verify(IList<Vertex<T>> vertices)
        {
            // Clearing orders and marks first keeps results from an earlier run from leaking into
            // this one.
            DirectedAcyclicGraphVerifier<T>.ResetVertices(vertices);
            foreach (Vertex<T> vertex in vertices)
            {
                foreach (Vertex<T> dependOn in vertex.Dependencies)
                {
                    if (!vertices.Contains(dependOn))
                    {
                        // A dependency outside the list raises InvalidOperationException naming
                        // both vertices.
                        throw new InvalidOperationException(String.Format(Messages.ExceptionUndefinedVertexReferenced, dependOn.Name, vertex.Name));
                    }
                }
                vertex.ResolveOrder();
            }
        }

        /// <summary>
        /// 验证顶点并按其级别进行拓扑排序.
        /// </summary>
        /// <param name="vertices">顶点对象列表.</param>
        public static void TopologicalSort(Vertex<T>[] vertices)
        {
            Verify(vertices);
            // Sorting is by Order only and Array.Sort is unstable, so vertices with equal order
            // may come in any order; for A depending on B and B depending on C, the result is C,
            // B, A.
            Array.Sort(vertices);
        }

        /// <summary>
        /// 对顶点列表进行拓扑排序，返回排序后的数组.
        /// </summary>
        /// <param name="vertices">顶点列表.</param>
        /// <returns>返回的数组.</returns>
        public static Vertex<T>[] TopologicalSort(List<Vertex<T>> vertices)
        {
            // The list is copied into an array, so the caller's list keeps its order.
            Vertex<T>[] topologicalVertices = vertices.ToArray();
            TopologicalSort(topologicalVertices);
            return topologicalVertices;
        }

        /// <summary>
        /// 重置顶点为初始值.
        /// </summary>
        /// <param name="vertices">节点列表.</param>
        public static void ResetVertices(IList<Vertex<T>> vertices)
        {
            foreach (Vertex<T> v in vertices)
            {
                v.Reset();
            }
        }
    } 
}
