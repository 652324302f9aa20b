/*
 * Entry point that picks the spreadsheet engine and delegates the whole run to it. The chosen
 * wrapper is loaded by name and run through ITemplateProcessor.
 */
using System;
using System.Data;

namespace LorvoNo.MonoReport.Processing {
	public static class TemplateProcessor {
		public static void Process(string templateFileName, string outputFileName, DataSet data) {
			Process(new ProcessingOptions(templateFileName, outputFileName, data));
		}
		public static void Process(ProcessingOptions options) {
			if (options == null)
				throw new ArgumentNullException("options");

			string extension = System.IO.Path.GetExtension(options.TemplateFileName);

			string s;
			// && binds tighter than ||, so Calc is used when requested explicitly or when Auto
			// meets ".ots"; the comparison is case-sensitive, so "report.OTS" or "report.xlt"
			// under Auto go to Excel.
			if (options.TemplateProcessor == TemplateProcessorType.OpenOfficeCalc ||
					options.TemplateProcessor == TemplateProcessorType.Auto && extension == ".ots") {
				s = "LorvoNo.MonoReport.Processing.OpenOffice.CalcTemplateProcessorWrapper, LorvoNo.MonoReport.OpenOffice";
			} else {
				s = "LorvoNo.MonoReport.Processing.MicrosoftOffice.ExcelTemplateProcessorWrapper, LorvoNo.MonoReport.MicrosoftOffice";
			}

			// GetType with throwOnError true raises if the engine assembly or type cannot be
			// loaded, and the cast fails if the type does not implement ITemplateProcessor.
			var processor = (ITemplateProcessor)Activator.CreateInstance(Type.GetType(s, true, false));
			processor.Process(options);
		}
	}
}
