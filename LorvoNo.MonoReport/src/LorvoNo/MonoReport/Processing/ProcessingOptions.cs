/*
 * Holds the inputs for one template run: file names, the DataSet, a context, the engine choice and
 * workbook callbacks. It also holds state the run builds up, namely per-table-index bindings and a
 * format provider. Parsers fill the bindings with field names, collapsed tables and row counts.
 * CreateDataSource then reads those bindings to decide which rows a region iterates, preferring a
 * collapsed table over the raw DataSet table.
 */
using System;
using System.Data;
using LorvoNo.Infrastructure.Utils.Context;

namespace LorvoNo.MonoReport.Processing
{
	public class ProcessingOptions {
		public const string PathMemberName = "__path";
		public const string LevelMemberName = "__level";

		/// <summary>
		/// Keyed by table index; because it lives on the options object, names and collapsed tables
		/// persist across every call that receives this instance.
		/// </summary>
		private readonly ColumnSetCache tableBindings = new ColumnSetCache();
		private IFormatProvider formatProvider;

		public ProcessingOptions(string templateFileName, string outputFileName, DataSet data)
			: this(templateFileName, outputFileName, data, null) {
		}
		public ProcessingOptions(string templateFileName, string outputFileName, DataSet data, IContext context) {
			TemplateFileName = templateFileName;
			OutputFileName = outputFileName;
			Data = data;
			Context = context;

			// SegmentRanges defaults to true, and TemplateProcessor stays Auto (0) unless set.
			SegmentRanges = true;
		}

		internal ColumnSetCache GetTableBindings() {
			return tableBindings;
		}

		public string TemplateFileName { get; set; }
		public string OutputFileName { get; set; }
		public IContext Context { get; set; }
		public DataSet Data { get; set; }
		public bool SegmentRanges { get; set; }
		public TemplateProcessorType TemplateProcessor { get; set; }
		public ProcessingWorkbookDelegate BeforeProcessingWorkbook { get; set; }
		public ProcessingWorkbookDelegate AfterProcessingWorkbook { get; set; }

		internal IFormatProvider GetDateFormatLibrary() {
			return formatProvider;
		}
		internal void SetDateFormatLibrary(IFormatProvider value) {
			formatProvider = value;
		}

		/// <summary>
		/// Does nothing when no handler is set; handlers receive these options as the first
		/// argument.
		/// </summary>
		internal void CallProcessEvent(ProcessingWorkbookDelegate d, object workbook) {
			if (d != null)
				d(this, workbook);
		}

		internal DataSourceBinding CreateDataSource<TSpreadsheet, TRange>(ReportBlock<TSpreadsheet, TRange> region) where TRange : class {
			int index;
			if (Data != null) {
				// A Rows reference takes precedence, and for it only a collapsed table is used;
				// without one the method falls through to null rather than using the raw DataSet
				// table.
				if (region.TryGetRowIndex(ReferenceKind.Rows, out index)) {
					DataTable table = GetTableBindings().GetOrCreate(index).GetTable();
					if (table != null) {
						return new DataRowEnumerator(Context, table, 1);
					}
				} else {
					// A Data reference is only considered when the region has no Rows reference.
					if (region.TryGetRowIndex(ReferenceKind.Data, out index)) {
						DataTable table = GetTableBindings().GetOrCreate(index).GetTable();
						if (table != null) {
							return new DataRowEnumerator(Context, table);
						}

						// The raw DataSet table is the fallback, guarded so an out-of-range index
						// yields null instead of throwing.
						if (index >= 0 && index < Data.Tables.Count) {
							return new DataRowEnumerator(Context, Data.Tables[index]);
						}
					}
				}
			}

			return null;
		}
	}
}
