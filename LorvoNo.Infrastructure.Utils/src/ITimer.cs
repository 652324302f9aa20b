namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// 计时器接口。
    /// </summary>
    public interface ITimer
    {
        /// <summary>
        /// 开始计时。
        /// </summary>
        ITimer Start();

        /// <summary>
        /// 停止计时。
        /// </summary>
        ITimer Finish();
    }
}
