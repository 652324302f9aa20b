using log4net;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// Shared parts of the timers.
    /// </summary>
    public static class TimerFactory
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TimerFactory));

        /// <summary>
        /// The logger the timers report their errors to.
        /// </summary>
        public static ILog Log
        {
            get { return log; }
        }
    }
}
