using System;
namespace LorvoNo.Infrastructure.Utils.Dag
{
    /// <summary>
    /// 循环依赖异常.
    /// </summary>
    public class CyclicDependencyException : Exception
    {
        /// <summary> 
        /// 创建<c>CyclicDependencyException</c>类的新实例。 
        /// </summary> 
        /// <param name="message">异常信息。</param> 
        public CyclicDependencyException(string message) : base(message) {}
    }
}
