/*
 * Decides once, on first use, whether code runs under a design environment, a test runner or
 * normally, by checking the names of assemblies already loaded in the current AppDomain.
 */
using System;
using System.Reflection;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// Expose RunningMode.
    /// </summary>
    public static class RunningModeDetector
    {
        private static readonly RunningMode _runningMode;
        /// <summary>
        /// Initializes the <see cref="RunningModeDetector" /> class.
        /// </summary>
        static RunningModeDetector()
        {
            _runningMode = RunningMode.Default;

            // Only assemblies loaded before the static constructor runs are seen; later loads
            // never change the result.
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i < assemblies.Length; i++)
            {
                Assembly assembly = assemblies[i];
                string name = assembly.FullName.ToLower();

                // Names are lower-cased and matched by prefix. The first matching assembly in load
                // order decides, and Default remains when none match.
                if (name.StartsWith("microsoft.visualstudio."))
                {
                    _runningMode = RunningMode.Design;
                    break;
                } 
                else if (name.StartsWith("monitoring-testrun-") || name.StartsWith("testresult.xml") || name.StartsWith("tests.urhandler"))
                {
                    _runningMode = RunningMode.NUnit;
                    break;
                }
            }
        }

        /// <summary>
        /// 运行模式。
        /// </summary>
        public static RunningMode RunningMode
        {
            get { return _runningMode; }
        }
    }
}
