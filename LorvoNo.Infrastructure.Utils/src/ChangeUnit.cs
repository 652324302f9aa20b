/*
 * Records one column's value before and after an update, plus optional display names for those
 * values, and appends it as a single changeUnit XML element. The alias falls back to a name
 * derived from the column name, every text is HTML-encoded for use in an attribute, and
 * ChangeUnitSettings.SkipOldValue can drop the old side. The NeedQuery properties tell a caller
 * which values still need a name looked up, which it then stores through OldName and NewName.
 */
using System;
using System.Text;
using System.Web;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// 一个修改单位对应数据库的一个字段，本类详细描述字段的修改前后情况。
    /// 由于这里只记录修改，对于新增与删除记录均不作记录。
    /// </summary>
    public class ChangeUnit
    {
        private readonly string columnName;
        private string alias;
        private Object oldValue;
        private Object newValue;
		private string oldName;
		private string newName;

        public ChangeUnit(string columnName, string alias, object oldValue, object newValue)
        {
            this.columnName = columnName;
            // A null or empty alias is replaced only here in the constructor; setting Alias later
            // stores the given value as is.
            this.alias = String.IsNullOrEmpty(alias) ? DbNamingUtil.GetAutoDispalyName(columnName) : alias;
            this.oldValue = oldValue;
            this.newValue = newValue;
			this.oldName = null;
			this.newName = null;
        }

        public StringBuilder AppendXmlPresentation(ChangeUnitSettings settings, StringBuilder builder)
        {
			builder
				.Append("<changeUnit columnName=\"")
				.Append(HttpUtility.HtmlEncode(columnName))
				.Append("\" alias=\"")
				.Append(HttpUtility.HtmlEncode(alias))
				.Append("\"");

			// The old value and old name are written unless SkipOldValue is explicitly true; null
			// counts as not skipping.
			bool writeOldValue = !settings.SkipOldValue.HasValue || !settings.SkipOldValue.Value;
			if (writeOldValue)
                builder.Append(" oldValue=\"").Append(Encode(oldValue)).Append("\"");

			// newValue is always written; a null value gives an empty attribute.
			builder.Append(" newValue=\"").Append(Encode(newValue)).Append("\"");
			
			if (writeOldValue && !String.IsNullOrEmpty(oldName))
			{
				builder.Append(" oldName=\"").Append(HttpUtility.HtmlEncode(oldName)).Append("\"");
			}

			if (!String.IsNullOrEmpty(newName))
            {
                builder.Append(" newName=\"").Append(HttpUtility.HtmlEncode(newName)).Append("\"");
			}

			builder.Append("/>");
			return builder;
        }

		private static string Encode(object value)
		{
			string actualValue;
			// Arrays are written as the placeholder text <array/>, which HtmlEncode then escapes;
			// other values go through Convert.ToString, so null becomes an empty string.
			if (value != null && value is Array)
				actualValue = "<array/>";
			else
				actualValue = Convert.ToString(value);

			return HttpUtility.HtmlEncode(actualValue);
		}

        /// <summary>
        /// 是否有新值或旧值需要通过代码表查询相应的名称。
        /// </summary>
        public bool NeedQueryNames
        {
            get
            {
                return NeedQueryNewName || NeedQueryOldName;
            }
        }

        /// <summary>
        /// 是否需要查询新值的代码名称，若修改后的值不为空且尚无对应的名称，则返回true。
        /// </summary>
		public bool NeedQueryNewName
        {
            get 
            {
				// Only a null name counts as unresolved, so an empty-string name stops any further
				// lookup; null and DBNull values need no name.
				return NewName == null && !StringUtil.IsDBNullOrNull(NewValue);
            }
        }

        /// <summary>
        /// 是否查询旧值的代码名称，若修改前的值不为空且尚无对应的名称，则返回true。
        /// </summary>
        public bool NeedQueryOldName
        {
            get
            {
                return OldName == null && !StringUtil.IsDBNullOrNull(OldValue);
            }
        }

        public string ColumnName
        {
            get { return this.columnName; }
        }

        public string Alias
        {
            get { return this.alias; }
            set { this.alias = value; }
        }

        public Object OldValue
        {
            get { return this.oldValue; }
            set { this.oldValue = value; }
        }

        public Object NewValue
        {
            get { return this.newValue; }
            set { this.newValue = value; }
        }

		/// <summary>
		/// 获取或设置修改前的值对应的名称。
		/// </summary>
		public string OldName
        {
            get { return oldName; }
            set { oldName = value; }
        }

		/// <summary>
		/// 获取或设置修改后的值对应的名称。
		/// </summary>
		public string NewName
        {
            get { return newName; }
            set { newName = value; }
        }
    }
}
