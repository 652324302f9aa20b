/*
 * Builds a DataSet with a two-row "Orders" table and prints the first row through a format
 * template. It then asks the Excel engine to fill OrdersTemplate.xlsx, taken from the program
 * folder, into a new temporary file, and prints either the output path or the engine's innermost
 * error.
 */
using System;
using System.Data;
using System.IO;
using LorvoNo.Infrastructure.Utils;
using LorvoNo.Infrastructure.Utils.Context;
using LorvoNo.MonoReport.Processing;

/// <summary>
/// Formats one order through the named format library, then fills OrdersTemplate.xlsx with the
/// orders through the Excel engine and prints what the engine answers.
/// </summary>
internal static class Program
{
	private static void Main()
	{
		DataSet data = new DataSet();
		DataTable orders = data.Tables.Add("Orders");
		orders.Columns.Add("Customer", typeof(string));
		orders.Columns.Add("Amount", typeof(decimal));
		orders.Columns.Add("Shipped", typeof(DateTime));
		orders.Rows.Add("Smith & Sons", 1234.5m, new DateTime(2026, 12, 1));
		orders.Rows.Add("Jones Ltd", 99m, new DateTime(2026, 12, 3));

		// Each placeholder names a column of the row and may add a format key and its arguments
		// after the colon.
		Console.WriteLine(NameFormatProcessor.Format("{Customer}: {Amount:money|c2}, shipped {Shipped:date}",
			FormatLibrary.Default, new DataRowContext(orders.Rows[0])));

		string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OrdersTemplate.xlsx");
		// The "N" format gives 32 hex digits without hyphens, so every run writes a new file.
		string output = Path.Combine(Path.GetTempPath(), "Orders-" + Guid.NewGuid().ToString("N") + ".xlsx");
		ProcessingOptions options = new ProcessingOptions(template, output, data);
		options.TemplateProcessor = TemplateProcessorType.MicrosoftOfficeExcel;
		try
		{
			TemplateProcessor.Process(options);
			Console.WriteLine("Report written to " + output);
		}
		catch (Exception ex)
		{
			// GetBaseException removes all wrapping exceptions, so the root cause is printed.
			Console.WriteLine("Engine refused: " + ex.GetBaseException().GetType().Name + ": " + ex.GetBaseException().Message);
		}
	}
}
