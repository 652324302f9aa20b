/*
 * Measures elapsed wall-clock time with the Windows high-resolution counter. Start and Stop each
 * record a raw count, and Duration and GetResult turn the difference into time using the frequency
 * read once in the constructor. The ITimer members wrap Start and Stop and return the same
 * instance so calls can be chained.
 */
using System;
using System.Runtime.InteropServices;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// 使用QueryPerformanceCounter计时法的类；
    /// </summary>
    public class PerfCounter : ITimer
    {
        [DllImport("KERNEL32")]
        private static extern bool QueryPerformanceCounter(
            out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(
          out long frequency);

        long startTime, stopTime;
        long freq;

        decimal toNano = new decimal(1e9);

        /// <summary>
        /// 构造一个PerfCounter实例；
        /// </summary>
        public PerfCounter()
        {
            // A false result means no high-resolution counter is available, so construction fails
            // with the last Win32 error instead of leaving freq at zero.
            if (!QueryPerformanceFrequency(out freq))
                throw new System.ComponentModel.Win32Exception();

        }

        /// <summary>
        /// 调用本方法开始种时；
        /// </summary>
        public void Start()
        {
            QueryPerformanceCounter(out startTime);
        }

        /// <summary>
        /// 停止对时间的计算；
        /// </summary>
        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
        }

        /// <summary>
        /// 返回一段代码执行多少次的平均消费；
        /// </summary>
        /// <param name="iterations">代码执行多少次</param>
        /// <returns>返回每次执行的平均消费</returns>
        public double Duration(int iterations)
        {
            // Counts times 1e9 divided by counts per second gives nanoseconds. For example, a
            // difference of 25,000 at a frequency of 10,000,000 is 2,500,000 ns, and 10 iterations
            // make 250,000 ns each.
            return ((stopTime - startTime) * (double)toNano / freq)
                                  / iterations;
        }

        /// <summary>
        /// 获取一段代码从开始计时到停止计时所用的TimeSpan；
        /// </summary>
        public TimeSpan GetResult()
        {
            double nanoSeconds = Duration(1);
            // Dividing by 100 gives TimeSpan ticks, so 2,500,000 ns becomes 25,000 ticks, which is
            // 2.5 ms.
            Int64 _100NanoSec = Convert.ToInt64(nanoSeconds / 100);
            return new TimeSpan(_100NanoSec);
        }

        #region ITimer Members

        ITimer ITimer.Start()
        {
            Start();
            return this;
        }

        public ITimer Finish()
        {
            Stop();
            return this;
        }

        #endregion
    }
}
