using System;
using System.Data.Common;

namespace LorvoNo.Infrastructure.Utils
{
	/// <summary>
	/// 表示进行日志显示的时候将采取一些什么些特别的操作。
	/// </summary>
	/// <remarks>使用此类来完成动作的控制的假设前提是希望得到
	/// 对象的<see cref="ToString"/>方法来得到能体现产生的改变的内容。
	/// </remarks>
	public class ChangeUnitSettings
	{
		private string tableName;
		private string customDescription;
		private bool descriptionOnly;
		/// <summary>
		/// Null and false both mean the old value is shown; see ChangeUnit.AppendXmlPresentation.
		/// </summary>
		private bool? skipOldValue;
		/// <summary>
		/// No constructor sets this; it stays null until it is assigned.
		/// </summary>
		private object createdBy;
		private DbParameter[] parameters;

		/// <summary>
		/// 构造函数。只用参数列表初始化对象的其他属性为默认值。
		/// </summary>
		/// <param name="parameters">参数列表。</param>
		public ChangeUnitSettings(params DbParameter[] parameters)
			: this(null, null, false, null, parameters)
		{ }

		/// <summary>
		/// 构造函数。指定表名称，其他属性为默认值，参数列表为空。
		/// </summary>
		/// <param name="tableName">表名称。</param>
		public ChangeUnitSettings(string tableName)
			: this(tableName, null, false, null)
		{ }

		/// <summary>
		/// 构造函数。使用表名称，自定义描述及参数列表初始化对象。
		/// </summary>
		/// <param name="tableName">表名称。</param>
		/// <param name="customDescription">自定义描述。</param>
		/// <param name="parameters">参数列表。</param>
		public ChangeUnitSettings(string tableName, string customDescription, params DbParameter[] parameters)
			: this(tableName, customDescription, false, null, parameters)
		{ }

		/// <summary>
		/// 构造函数。使用表名称，自定义描述，操作描述，忽略旧值设置及参数列表初始化对象。
		/// </summary>
		/// <param name="tableName">表名称。</param>
		/// <param name="customDescription">自定义描述。</param>
		/// <param name="descriptionOnly">是否仅显示描述信息。</param>
		/// <param name="skipOldValue">是否忽略旧值。</param>
		/// <param name="parameters">参数列表。</param>
		public ChangeUnitSettings(string tableName, string customDescription, bool descriptionOnly,
			bool? skipOldValue, params DbParameter[] parameters)
		{
			this.tableName = tableName;
			this.customDescription = customDescription;
			this.descriptionOnly = descriptionOnly;
			this.skipOldValue = skipOldValue;
			// The constructors store the array as given; only the Parameters setter rejects null.
			this.parameters = parameters;
		}

		/// <summary>
		/// 待查询的表实际名称。
		/// </summary>
		public string TableName
		{
			get { return tableName; }
			set { tableName = value; }
		}

		/// <summary>
		/// 自定义描述信息。
		/// </summary>
		public string CustomDescription
		{
			get { return customDescription; }
			set { customDescription = value; }
		}

		/// <summary>
		/// 是否仅仅显示描述信息，而不显示其他东西。
		/// </summary>
		/// <remarks>
		/// <para>缺省值为<c>false</c>，详细显示操作记录。  </para>
		/// <para>若此值为<c>true</c>则表示只显示描述信息。</para>
		/// </remarks>
		public bool DescriptionOnly
		{
			get { return descriptionOnly; }
			set { descriptionOnly = value; }
		}

		/// <summary>
		/// 是否忽略旧值的问题。
		/// </summary>
		public bool? SkipOldValue
		{
			get { return skipOldValue; }
			set { skipOldValue = value; }
		}

		/// <summary>
		/// 操作人。
		/// </summary>
		public object CreatedBy
		{
			get { return createdBy; }
			set { createdBy = value; }
		}

		/// <summary>
		/// 生成参数的数组。
		/// </summary>
		/// <remarks>
		/// <para>此属性被设置时需要指定不为null的值的数组。</para>
		/// </remarks>
		/// <exception cref="ArgumentNullException">
		/// 如果此属性试图设置一个值为null，则抛出此异常。
		/// </exception>
		public DbParameter[] Parameters
		{
			get { return parameters; }
			set
			{
				// Checked so that Parameters, once set through the property, is never null.
				if (value == null)
					throw new ArgumentNullException(Messages.ExceptionSettingNullValue);
				parameters = value;
			}
		}
	}
}
