#region

using System.Collections;

#endregion

namespace LorvoNo.Infrastructure.Utils.Security
{
    /// <summary>
    /// Содержит список привилегий.
    /// </summary>
    public class PrivilegeContainer : IPrivilegeContainer
    {
        private static readonly PrivilegeContainer _default;
        private readonly StringSet _privileges;

        /// <summary>
        /// Built once per type; Default returns this same instance every time, so a change made
        /// through Default.Privileges is seen by every caller of Default.
        /// </summary>
        static PrivilegeContainer()
        {
            _default = new PrivilegeContainer();
            // Granted after construction because the parameterless constructor always starts with
            // an empty set.
            _default.Privileges.Add(Consts.IgnoreCodeErrorsPrivilege);
        }

        #region Implementation of IPrivilegeContainer

        /// <summary>
        /// Создает новый экземпляр с пустым списком привилегий.
        /// </summary>
        public PrivilegeContainer()
        {
            _privileges = new StringSet(new string[0]);
        }

        /// <summary>
        /// Создает новый экземпляр с заданным списком привилегий.
        /// </summary>
        /// <param name="privileges">Коллекция строк. Каждая строка - имя привилегии.</param>
        public PrivilegeContainer(IEnumerable privileges)
            : this()
        {
            foreach (object privilege in privileges)
            {
                if (privilege == null)
                {
                    continue;
                }

                // Null entries are skipped and every other entry is stored as its ToString text,
                // so non-string items become privilege names.
                _privileges.Add(string.Intern(privilege.ToString()));
            }
        }

        /// <summary>
        /// Создает новый экземпляр с привилегиями, разделенными запятыми.
        /// </summary>
        /// <param name="commaSeparatedPrivileges">Список привилегий, разделенных запятыми.</param>
        public PrivilegeContainer(string commaSeparatedPrivileges)
            : this()
        {
            // Null or empty text leaves the set empty instead of being split.
            if (!string.IsNullOrEmpty(commaSeparatedPrivileges))
            {
                _privileges.AddAndIntern(',', commaSeparatedPrivileges);
            }
        }

        /// <summary>
        /// Присваивает объекту PrivilegeContainer значение этой строки.
        /// </summary>
        /// <param name="commaSeparatedPrivileges">Список привилегий, разделенных запятыми.</param>
        /// <returns>The new <see cref="PrivilegeContainer"/>.</returns>
        public static implicit operator PrivilegeContainer(string commaSeparatedPrivileges)
        {
            // Each conversion creates a new container, so two conversions of the same text give
            // separate sets.
            return new PrivilegeContainer(commaSeparatedPrivileges);
        }
        /// <summary>
        /// Контейнер привилегий по умолчанию.
        /// </summary>
        /// <value>The default.</value>
        public static PrivilegeContainer Default
        {
            get
            {
                return _default;
            }
        }

        /// <summary>
        /// Коллекция привилегий.
        /// </summary>
        /// <value>The privileges.</value>
        public StringSet Privileges
        {
            get
            {
                // Returns the live set itself, so callers can add or remove privileges on this
                // container.
                return _privileges;
            }
        }

        #endregion
    }
}
