namespace LorvoNo.Infrastructure.Utils.Tests
{
    using System;
    using System.IO;
    using System.Security.AccessControl;

    /// <summary>
    /// Utility class designed to manage test files.
    /// </summary>
    public static class UnitTestFileManager
    {
        /// <summary>
        /// Deletes specifed path if it's a file.
        /// </summary>
        /// <param name="path">Path to the file.</param>
        public static void DeleteFile(string path)
        {
            // Null, empty or missing paths are skipped, so the call never fails for a file that is
            // not there.
            if (string.IsNullOrEmpty(path) == false && File.Exists(path)) File.Delete(path);
        }

        /// <summary>
        /// Saves resource file content at specified path.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="path">Destination file path.</param>
        /// <param name="namespaceType">Type defining resource file namespace.</param>
        public static void SaveResourceContent(string resourceName, string path, Type namespaceType)
        {
            // An existing file is kept as it is, so the resource is written only the first time.
            if (string.IsNullOrEmpty(path) == false && File.Exists(path) == false)
            {
                // The resource is looked up relative to namespaceType's namespace.
                string content = ResourceUtil.GetResourceContent(resourceName, namespaceType);
                // false means overwrite, though the check above already ensures the file does not
                // exist yet.
                using (var stream = new StreamWriter(path, false))
                {
                    stream.Write(content);
                }
            }
        }
    }
}
