/*
 * A named graph node holding a payload and its direct dependencies. ResolveOrder sets order to one
 * more than the highest order among its dependencies, or 0 for a vertex without any, and uses the
 * marked flag to detect a dependency leading back onto the current path. CompareTo orders vertices
 * by that value, which the graph verifier relies on for sorting.
 */
using System;
using System.Collections.Generic;

namespace LorvoNo.Infrastructure.Utils.Dag
{
	/// <summary>
    /// 实体顶点类。
	/// </summary>
	public sealed class Vertex<T> : IComparable
	{
        private readonly string name;
        private readonly T node;
        /// <summary>
        /// This is zero until ResolveOrder runs, and Reset puts it back to zero.
        /// </summary>
        private int order;
        /// <summary>
        /// This is true only while the vertex is on the path of the recursion in progress.
        /// </summary>
        private bool marked;
        private readonly IList<Vertex<T>> dependencies;
        
        /// <summary>
        /// 构建新的顶点对象，使用节点对象的 ToString() 作为其名称。
        /// </summary>
        /// <param name="node">节点对象。</param>
        public Vertex(T node) : this(node.ToString(), node) {}

        /// <summary>
        /// 使用指定的名称创建新的顶点对象。
        /// </summary>
        /// <param name="name">节点对象的名称。</param>
        /// <param name="node">节点对象。</param>
        public Vertex(string name, T node)
        {
            this.name = name;
            this.node = node;
            this.dependencies = new List<Vertex<T>>();
            Reset();
        }

        /// <summary>
        /// 重置顶点,若递归依赖检验两可能无效。
        /// </summary>
        public void Reset()
        {
            this.order = 0;
            this.marked = false;
        }

        /// <summary>
        /// 获取节点对象的名称。
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// 节点对象。
        /// </summary>
        public T Node
        {
            get { return node; }
        }

        /// <summary>
        /// 节点对象的依赖项(顶点对象列表)。
        /// </summary>
        public IList<Vertex<T>> Dependencies
        {
            get { return dependencies; }
        }

        /// <summary>
        /// 节点对象在递归一级的顺序或级别。
        /// </summary>
        public int Order
        {
            get { return order; }
        }

        /// <summary>
        /// 添加依赖的对象。
        /// </summary>
        /// <param name="v">顶点对象。</param>
        public void AddDependency(Vertex<T> v)
        {
            // Duplicates are ignored, and equality is by reference since Vertex does not override
            // Equals.
            if (!dependencies.Contains(v))
            {
                dependencies.Add(v);
            }
        }

        /// <summary>
        /// 解析其顺序或级别。
        /// </summary>
        public void ResolveOrder()
        {
            ResolveOrder(Name);
        }

        private int ResolveOrder(string trace)
        {
            // Marking before descending makes any dependency that leads back here throw instead of
            // recursing forever.
            marked = true;
            try
            {
                int subOrder = -1;
                foreach (Vertex<T> dependOn in Dependencies)
                {
                    if (dependOn.marked)
                    {
                        // The trace lists the path walked so far, joined with
                        // Messages.TraceSeparator, for the message.
                        throw new CyclicDependencyException(String.Format(Messages.ExceptionDependingOnTheVertexRecursively,
                                                                          trace, dependOn.Name));
                    }
                    // Orders are recomputed on every call, not cached; if A depends on B and C,
                    // and C depends on B, then B is 0, C is 1 and A is 2.
                    subOrder = Math.Max(subOrder, dependOn.ResolveOrder(trace + Messages.TraceSeparator + dependOn.Name));
                }
                this.order = subOrder + 1;
                return this.order;
            }
            finally
            {
                // Clearing the mark on the way out lets a vertex reached by two separate branches,
                // as in a diamond, pass without error.
                marked = false;
            }
            
        }

        /// <summary>
        /// 此方法指定的顶点对象的大小，以确定此对象的级别和顺序。
        /// </summary>
        public int CompareTo(object o)
        {
            // Any other type makes this cast throw InvalidCastException.
            Vertex<T> that = (Vertex<T>) o;
			int result;
            if (this.order < that.order)
			{
                result = -1;
			}
            else if (this.order > that.order)
			{
                result = 1;
			}
			else
			{
				result = 0;
			}
            return result;
        }
	}
}
