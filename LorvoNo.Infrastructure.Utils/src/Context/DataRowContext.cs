using System;
using System.Data;

namespace LorvoNo.Infrastructure.Utils.Context
{
    /// <summary>
    /// 基于 DataRow 的参数环境。
    /// </summary>
    public class DataRowContext : AbstractContext
    {
        private readonly DataRow dataRow;
        private readonly DataRowView dataRowView;
        /// <summary>
        /// 创建一个 DataRow 实例的上下文参数环境。
        /// </summary>
        /// <param name="dataRow">DataRow 实例。</param>
        public DataRowContext(DataRow dataRow)
            : this((IContext)null, dataRow)
        {}

        /// <summary>
        /// 创建一个 DataRowView 实例的上下文参数环境。
        /// </summary>
        /// <param name="dataRowView">DataRowView 实例。</param>
        public DataRowContext(DataRowView dataRowView)
            : this((IContext)null, dataRowView)
        {}


        /// <summary>
        /// 跟目标 DataRowView 实例创建一个参数环境，同时指定一个作为父参数环境。
        /// </summary>
        /// <param name="parent">父参数环境</param>
        /// <param name="dataRowView">DataRowView 实例。</param>
        public DataRowContext(IContext parent, DataRowView dataRowView)
            : base(parent)
        {
            this.dataRowView = dataRowView;
        }

        /// <summary>
        /// 跟父参数环境创建一个参数环境，同时指定一个作为父参数环境。
        /// </summary>
        /// <param name="parent">父参数环境</param>
        public DataRowContext(IContext parent)
            : this(parent, (DataRow)null)
        {}

        /// <summary>
        /// 跟目标 DataRow 实例创建一个参数环境，同时指定一个作为父参数环境。
        /// </summary>
        /// <param name="parent">父参数环境</param>
        /// <param name="dataRow">DataRow 实例。</param>
        public DataRowContext(IContext parent, DataRow dataRow)
            : base(parent)
        {
            this.dataRow = dataRow;
        }


        /// <summary>
        /// 返回当前参数环境所对应的 DataRow 实例。
        /// </summary>
        protected DataRow DataRow
        {
            get { return dataRow; }
        }

        /// <summary>
        /// 返回当前参数环境所对应的 DataRowView 实例。
        /// </summary>
        protected  DataRowView DataRowView
        {
            get { return dataRowView; }
        }
        
        /// <summary> 
        /// 从 DataRowView 或 DataRow 中取得指定列的值。
        /// </summary> 
        /// <param name="key">参数关键字。</param> 
        /// <returns> 
        /// 指定列的值；若不存在该列则返回 null。
        /// </returns> 
        protected override object GetInternal(string key)
        {
            // The view is checked first; each constructor sets only one of the view and the row.
            if (DataRowView != null && DataRowView.Row.Table.Columns.Contains(key))
            {
                // A DBNull cell is returned as DBNull, not null, so it counts as present and the
                // parent is not consulted.
                return DataRowView[key];
            }
            else if(DataRow != null && DataRow.Table.Columns.Contains(key))
            {
                return DataRow[key];                
            }
            return null;
        }
    }
}
