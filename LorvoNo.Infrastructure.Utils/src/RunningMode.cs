namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// The environment the code runs in (see <see cref="RunningModeDetector"/>).
    /// </summary>
    public enum RunningMode
    {
        /// <summary>
        /// An ordinary run.
        /// </summary>
        Default,

        /// <summary>
        /// Inside a designer (Visual Studio assemblies are loaded).
        /// </summary>
        Design,

        /// <summary>
        /// Inside an NUnit test run.
        /// </summary>
        NUnit
    }
}
