namespace LorvoNo.Infrastructure.Utils.Context
{
    /// <summary>
    /// 关键字命名的参数环境。
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// 获取指定关键字对应的值；不存在时返回 null。
        /// </summary>
        /// <param name="key">关键字。</param>
        object Get(string key);
    }
}
