using System;
using System.Text;

namespace LorvoNo.Infrastructure.Utils
{
	/// <summary>
	/// DB naming util.
	/// </summary>
	public static class DbNamingUtil
	{
        /// <summary>
        /// Full name separator.
        /// </summary>
        public const string FullNameSeparator = ".";

        /// <summary>
        /// Max name length.
        /// </summary>
        /// <remarks>128 is the max name length for SQL Server</remarks>
        public const int MaxNameLength = 128;

        /// <summary>
        /// Parameter inlvariant prefix.
        /// </summary>
        public const string InvariantParameterPrefix = "@";
        
        /// <summary>
        /// Static constructor.
        /// </summary>
		static DbNamingUtil()
		{
			// GetAutoDispalyName matches these names with their underscores replaced by spaces,
			// as the column name's own underscores have become spaces there.
			autoDisplayNamePostfixesToRemove = new StringHashedList()
				.Add("_id")
				.Add("_code")
				.Add("_num");
		}

        
        /// <summary>
        /// Gets invariant name for parameter that is based on <see paramref="columnName" />.
        /// </summary>
        /// <param name="columnName">Database column name.</param>
        /// <returns>Parameter name.</returns>
		public static String GetInvariantParameterName(String columnName)
		{
			return InvariantParameterPrefix + GetInvariantName(columnName);
		}
		
        /// <summary>
        /// Gets invariant name that is based on <see paramref="columnName" />.
        /// </summary>
        /// <param name="columnName">Name to process.</param>
        /// <returns>Invariant name.</returns>
        /// <remarks>
        /// <para>Transforms name into the form that matches the 
        /// following pattern: [a-zA-Z_][a-zA-Z0-9_]*</para>
        /// <para>So all upper case and lower case letters 
        /// and underscore and numbers besides first position symbol 
        /// are allowed.</para>
        /// </remarks>
        public static string GetInvariantName(string columnName)
        {
            return StringUtil.ConstructValidID(columnName);
        }

        /// <summary>
        /// Returns <see langword="true" /> if name has the form 
        /// 'table.column', otherwise <see langword="false" />.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <returns>True if <see paramref="name" /> is full name.</returns>
        /// <remarks>
        /// <para>Name is considered to be full if it matches the following 
        /// pattern: [table name].[column name].</para>
        /// </remarks>
        public static bool IsFullName(string name)
        {
            if (name == null) return false;
            // Any dot counts, so "a.b.c" is also treated as a full name.
            if (name.LastIndexOf(".") >= 0) return true;
            return false;
        }
        
        /// <summary>
        /// Gets name alias.
        /// </summary>
        /// <param name="name">Name to process.</param>
        /// <returns>Name alias.</returns>
        /// <remarks>
        /// <para>Removes all non word characters.</para>
        /// <para>Makes the resultant string a lower-cased one.</para>
        /// </remarks>
        public static string GetAliasFromName(string name)
        {
            return StringUtil.RemoveNonwordCharacters(name).ToLower();
        }
			
        /// <summary>
        /// Makes the name transformation for column name 
        /// (<see paramref="fullName" />) so the resultant value 
        /// is suitable for UI display.
        /// </summary>
        /// <param name="fullName">Column name.</param>
        /// <returns>Display name.</returns>
        /// <remarks>
        /// <para>Performs the following tasks:
        /// - extracts name from given full name (see <see cref="GetShortColumnName"/>);
        /// - replaces underscore characters with spaces;
        /// - extracts postfix from resultant name (see <see cref="AutoDisplayNamePostfixesToRemove"/>);
        /// - adds spaces between adjacent capitalized words: WeDoIt -&gt; We Do It. Stops processing if 
        /// name has already contained spaces.
        /// </para>
        /// </remarks>
        public static string GetAutoDispalyName(string fullName)
        {
            string result = GetShortColumnName(fullName).Replace('_', ' ').Trim();
            if (result.Length == 0) return result;
            // Postfixes are stripped in list order, so "dept_id_code" loses only "_code", as "_id"
            // was checked before it; a name that equals a postfix stops the loop and is kept as is.
            foreach (string name in AutoDisplayNamePostfixesToRemove)
            {
                string postfix = name.Replace('_', ' ');
                // Only a strictly longer name is trimmed, so the result is never left empty.
                if (result.Length > postfix.Length)
                {
                    if (result.EndsWith(postfix)) 
                        result = result.Substring(0, result.Length - postfix.Length);
                }   
                else
                {
                    if (result == postfix) break;
                }	 
            }
            // The check above guarantees a non-empty string here, so sb[0] exists.
            StringBuilder sb = new StringBuilder(result);
            if (!Char.IsUpper(sb[0])) sb[0] = Char.ToUpper(sb[0]);
            // A name that already has spaces is not split further.
            if (result.IndexOf(' ') >= 0) return sb.ToString();
            for (int i = 1; i < sb.Length; i ++)
            {
                // A space goes in only where an upper-case letter follows a non-upper one:
                // "WeDoIt" becomes "We Do It", while "ABCCode" stays whole.
                if (Char.IsUpper(sb[i]) && !Char.IsUpper(sb[i - 1]))
                {
                    sb.Insert(i, ' ');
                    // Skip past the inserted space so the same capital letter is not checked
                    // again.
                    i ++;
                }   
            }
            return sb.ToString();
        }
				
        /// <summary>
        /// Gets full name for table and column. 
        /// </summary>
        /// <param name="tableName">Table name.</param>
        /// <param name="columnName">Column name.</param>
        /// <returns>Full name.</returns>
        /// <remarks>
        /// <para>If <see paramref="columnName" /> is a full name itself,
        /// then it is returned unchanged.</para>
        /// </remarks>
        public static String GetFullName(String tableName, String columnName)
        {
            if (IsFullName(columnName))
            {
                return columnName;
            }
            // No dot is added when columnName already holds one; a null tableName yields
            // ".column".
            return tableName + "." + columnName;
        }

        /// <summary>
        /// Gets short column name (any preixes are removed).
        /// </summary>
        /// <param name="fullName">
        /// Column name in form table.column or column.
        /// </param>
        /// <returns>Coumn name.</returns>		
        public static string GetShortColumnName(string fullName)
        {
            if (fullName == null) return String.Empty;
            int index = fullName.LastIndexOf(".");
            // A trailing dot as in "table." returns the whole input rather than an empty name.
            if (index < 0 || index >= fullName.Length - 1)
            {
                return fullName;
            }
            return fullName.Substring(index + 1);
        }

        /// <summary>
        /// Extracts the very first name component from <see paramref="fullName" />.
        /// </summary>
        /// <param name="fullName">Full name.</param>
        public static string GetFirstNameComponent(string fullName)
        {
            // Throws on null, unlike GetShortColumnName; "a.b.c" gives "a".
            int index = fullName.IndexOf(".");
            if (index >= 0 && index < fullName.Length - 1)
            {
                return fullName.Substring(0, index);
            }
            return fullName;
        }

        /// <summary>
        /// Extracts the last name component from <see paramref="fullName" />.
        /// </summary>
        /// <param name="fullName">Full name.</param>
        public static string GetLastNameComponent(string fullName)
        {
            int index = fullName.LastIndexOf(".");
            // "a.b.c" gives "c"; a trailing dot returns the input unchanged.
            if (index >= 0 && index < fullName.Length - 1)
            {
                return fullName.Substring(index + 1, fullName.Length - index - 1);
            }
            return fullName;
        }

		public static StringHashedList AutoDisplayNamePostfixesToRemove
		{
			get { return autoDisplayNamePostfixesToRemove; }			
		}
		
		#region Private Part

        private static StringHashedList autoDisplayNamePostfixesToRemove;
		#endregion
	}
}
