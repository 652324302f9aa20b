/*
 * Measures CPU time used by the calling thread rather than wall-clock time. Start finds the
 * current OS thread among the process threads and stores its total processor time, and Finish
 * finds it again and stores the difference, which GetResult returns. Start and Finish must run on
 * the same thread. Each returns this on success, and null when the thread is not found or an error
 * occurs, after logging the error.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// 基于ProcessThread计时法的类；
    /// </summary>
    public class ProcessTimer : ITimer
    {
        // 获取当前线程id的函数
        [DllImport("kernel32.Dll", SetLastError = true)]
        public static extern int GetCurrentThreadId();

        int currentThreadId; // 线程Id
         
        // 当前线程开始执行的CPU时间     
        TimeSpan startTotalProcessorTime;

        // CPU在这段代码上花费的总时间；
        TimeSpan processTime;

        /// <summary>
        /// 构造一个ProcessTimer实例；
        /// </summary>
        public ProcessTimer()
        {
        }

        /// <summary>
        /// 调用本方法开始种时；
        /// </summary>
        public ITimer Start()
        {
            currentThreadId = GetCurrentThreadId();

            try
            {
                // The Process object is disposed after the scan. ProcessThread.Id is the OS thread
                // id, the same kind of value GetCurrentThreadId returns.
                using (Process process = Process.GetCurrentProcess())
                foreach (ProcessThread thread in
                    process.Threads)
                {
                    if (thread.Id == currentThreadId)
                    {
                        startTotalProcessorTime = thread.TotalProcessorTime;
                        return this;
                    }
                }
            }
            catch (Exception ex)
            {
                if (TimerFactory.Log.IsErrorEnabled)
                {
                    TimerFactory.Log.Error("ProcessTimer.Start error.", ex);
                }
            }
            // Reached when no thread matched or an exception was logged; startTotalProcessorTime
            // keeps its previous value.
            return null;
        }

        /// <summary>
        /// 停止对时间的计算；
        /// </summary>
        public ITimer Finish()
        {
            currentThreadId = GetCurrentThreadId(); // 获取线程id

            try
            {
                using (Process process = Process.GetCurrentProcess())
                foreach (ProcessThread thread in
                      process.Threads)
                {
                    // For example, 120 ms of total time at Start and 155 ms here leaves 35 ms of
                    // CPU time for the measured code.
                    if (thread.Id == currentThreadId)  // 如果线程id是当前线程id
                    {
                        // Total processor time already holds the user time.
                        processTime =
                            thread.TotalProcessorTime
                                 - startTotalProcessorTime;

                        return this;
                    }
                }
            }
            catch (Exception ex)
            {
                if (TimerFactory.Log.IsErrorEnabled)
                {
                    TimerFactory.Log.Error("ProcessTimer.Finish error.", ex);
                }
            }
            return null;
        }

        /// <summary>
        /// 获取一段代码从开始计时到停止计时所用的TimeSpan；
        /// </summary>
        public TimeSpan GetResult()
        {
            return processTime;
        }
    }
}
