/*
 * Reads embedded resources from the assembly that defines a given type, with the resource name
 * scoped by that type's namespace.
 */
namespace LorvoNo.Infrastructure.Utils
{
    using System;
    using System.IO;

    /// <summary>
    /// 资源文件操作类。
    /// </summary>
    public static class ResourceUtil
    {
        /// <summary>
        /// 获取资源文件流。
        /// </summary>
        /// <param name="name">资源文件名称。</param>
        /// <param name="namespaceType">命名空间类型。</param>
        /// <returns>资源文件流。</returns>
        public static Stream GetResourceStream(string name, Type namespaceType)
        {
            // For a type in namespace A.B and the name "x.txt", the lookup is for "A.B.x.txt". A
            // missing resource returns null rather than throwing.
            return namespaceType.Assembly.GetManifestResourceStream(namespaceType, name);
        }
        /// <summary>
        /// 获取资源文件内容。
        /// </summary>
        /// <param name="name">资源文件名称。</param>
        /// <param name="namespaceType">命名空间类型。</param>
        /// <returns>资源文件内容。</returns>
        public static string GetResourceContent(string name, Type namespaceType)
        {
            using (Stream resourceStream = GetResourceStream(name, namespaceType))
            {
                // The null from a missing resource becomes an ArgumentException naming the
                // resource and the type's assembly-qualified name.
                if (resourceStream == null)
                {
                    throw new ArgumentException(string.Format(GeneralStrings.ResourceNotFoundError,
                                    name, namespaceType.AssemblyQualifiedName));
                }
                using (StreamReader reader = new StreamReader(resourceStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
