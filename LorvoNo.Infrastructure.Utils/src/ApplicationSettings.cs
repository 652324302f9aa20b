/*
 * Reads and writes string settings under HKEY_LOCAL_MACHINE\SOFTWARE\<company>\<product>\. The
 * company and product names come from the setters, from SetAssembly, or lazily from the entry
 * assembly's AssemblyCompany and AssemblyProduct attributes, with fixed fallback texts. Each
 * registry call rebuilds the key path through the name getters, so the names must be settled
 * before settings are stored; changing either name afterwards points later calls at a different
 * key. GetValue and SetValue create the key on first use, and RemoveAll deletes it.
 */
using System.Security;
using Microsoft.Win32;
using System.Reflection;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// 提供对应用程序注册表应用程序配置的访问。
    /// </summary>
    public static class ApplicationSettings
    {
        /// <summary>
        /// Both start null; a null in either one makes the next CompanyName or ProductName read
        /// fill it in.
        /// </summary>
        private static string company;
        private static string product;

        /// <summary>
        /// 根据指定程序集取得相应的公司名称与产品唯标识。
        /// </summary>
        /// <param name="assembly">要解析的程序集。为空时使用默认的公司名称与产品标识。</param>
        public static void SetAssembly(Assembly assembly)
        {
            // With a null assembly, attributes stays null and the fallback company is used; when
            // attributes are found, only the first AssemblyCompanyAttribute is read.
            object[] attributes = null;
            if (assembly != null)
                attributes = assembly
                    .GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                ApplicationSettings.company = ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
            else
            {
                ApplicationSettings.company = "BriteLio";
            }

            if (assembly != null)
            {
                attributes = assembly
                    .GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            }
            else
            {
                attributes = null;
            }
            if (attributes != null && attributes.Length > 0)
            {
                ApplicationSettings.product = ((AssemblyProductAttribute)attributes[0]).Product;
            }
            else
            {
                // SetAssembly always overwrites both names, including any set earlier through the
                // property setters.
                ApplicationSettings.product = "Unkown";
            }  
        }

        /// <summary>
        /// 获取或设置公司名称。
        /// </summary>
        public static string CompanyName
        {
            get
            {
                // If only one name has been set, the other comes from the entry assembly.
                InitIfNotInit();
                return company;
            }
            // Any string is stored as is; assigning null makes the next read fill the company
            // again from the entry assembly, while the product keeps its value.
            set
            {
                company = value;
            }
        }

        /// <summary>
        /// 获取或设置产品唯标识。
        /// </summary>
        public static string ProductName
        {
            get
            {
                InitIfNotInit();
                return product;
            }
            set
            {
                product = value;
            }
        }


        /// <summary>
        /// 删除这个注册表域下面的所有配置。
        /// </summary>
        public static void RemoveAll()
        {
            // The key is opened writable only to test that it exists, and it is closed before
            // DeleteSubKey runs.
            string key = GetRootRegLocation();
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(key, true);

            if (rk != null)
            {
                rk.Close();
                Registry.LocalMachine.DeleteSubKey(key);
            }
        }
        /// <summary>
        /// 设置公司/产品的键值。
        /// <para>若指定公司与产品信息不存在，则自动创建；否则设置或修改。</para>
        /// </summary>
        /// <param name="name">信息键值名。</param>
        /// <param name="value">键值的值。</param>
        public static void SetValue(string name, string value)
        {
            // 使用 using 确保 RegistryKey 被释放。
            using (RegistryKey registryKey = GetRegistryRoot(true))
            {
                // GetRegistryRoot creates the root key first if it is missing, so the write does
                // not depend on an earlier CreateRoot; an existing value of the same name is
                // replaced.
                registryKey.SetValue(name, value);
            }
        }


        /// <summary>
        /// 获取指定键值的值。
        /// </summary>
        /// <param name="name">键。</param>
        /// <param name="defaultValue">键的默认值。</param>
        /// <remarks>如果实参 <paramref name="name"/>不存在，返回 <paramref name="defaultValue"/>。</remarks>
        public static string GetValue(string name, string defaultValue)
        {
            using (RegistryKey registry = GetRegistryRoot(false))
            {
                // A missing name yields defaultValue; a stored value that is not a string yields
                // null because of the as cast.
                return registry.GetValue(name, defaultValue) as string;
            }
        }

        /// <summary>
        /// 创建根对应的注册表项。
        /// </summary>
        public static void CreateRoot()
        {
            // CreateSubKey opens or creates the key, and the returned handle is closed at once
            // because callers reopen it with the access they need.
            Registry.LocalMachine.CreateSubKey(GetRootRegLocation()).Close();
        }

        /// <summary>
        /// 取得根对应的注册表项。
        /// </summary>
        /// <param name="writable">注册表项的读写性。</param>
        /// <returns>返回公司/产品信息对应的注册表项，若不存在则先创建。</returns>
        private static RegistryKey GetRegistryRoot(bool writable)
        {
            // Callers own the returned key and must dispose it, as SetValue and GetValue do with
            // using.
            string regKey = GetRootRegLocation();
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(regKey, writable);

            if (registryKey == null)
            {
                // The key is created and then reopened, because CreateRoot closes its handle and
                // the reopen applies the requested writable flag.
                CreateRoot();
                registryKey = Registry.LocalMachine.OpenSubKey(regKey, writable);
            }
            return registryKey;
        }

        /// <summary>
        /// 取得根对应的注册表项的标识名。
        /// </summary>
        private static string GetRootRegLocation()
        {
            // Reading CompanyName and ProductName here can trigger lazy initialization; with
            // company A and product B the result is SOFTWARE\A\B\ under HKEY_LOCAL_MACHINE.
            return string.Format(@"SOFTWARE\{0}\{1}\", CompanyName, ProductName);
        }

        private static void InitIfNotInit()
        {
            if (company == null || product == null)
            {
                // A name that was set keeps its value; only the missing one comes from the assembly.
                string setCompany = company, setProduct = product;
                // SetAssembly overwrites both fields, so the names saved just before are put back
                // right after it returns.
                SetAssembly(Assembly.GetEntryAssembly());
                company = setCompany ?? company;
                product = setProduct ?? product;
            }
        }
    }
}
