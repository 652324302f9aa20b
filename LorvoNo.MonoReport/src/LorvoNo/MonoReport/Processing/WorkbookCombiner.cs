/*
 * Builds one workbook from several files by using the first input file as the base. The base is
 * copied to the output path and opened there. Every worksheet of each later input is then appended
 * after the output's last sheet, and the output is saved once at the end. An Excel instance is
 * borrowed from a pool and the thread culture is forced to en-US; both are restored in the outer
 * finally. A null or empty input collection returns at once without creating an output file.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;

using Microsoft.Office.Interop.Excel;

namespace LorvoNo.MonoReport.Processing {
	public static class WorkbookCombiner {
		public static void Combine(string outputFile, ICollection<string> inputFiles) {
			if (inputFiles == null || inputFiles.Count == 0)
				return;

			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;

			Application application = null;
			Workbook input = null;
			Workbook output = null;
			try {
				Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");

				application = ExcelApplicationPool.Instance.Get();

				foreach (string inputFile in inputFiles) {
					try {
						// The first file becomes the output itself, so its sheets are never copied
						// a second time.
						if (output == null) {
							output = ExcelAutomation.CopyAndOpenWorkbook(application, inputFile, outputFile);
							continue;
						}

						// input file
						input = ExcelAutomation.OpenWorkbook(application, inputFile);
						foreach (Worksheet wa in input.Worksheets) {
							// Passing the last sheet as the After argument appends; Count is read
							// again on each pass, so each copy lands after the previous one.
							wa.Copy(Missing.Value, output.Worksheets[output.Worksheets.Count]);
						}
					} finally {
						// Each input is closed without saving and reset to null, so the next
						// iteration starts clean even if copying threw.
						if (input != null) {
							input.Close(false, Missing.Value, Missing.Value);
							ComReleaser.ReleaseCom(input);
							input = null;
						}
					}
				}

				// output file
				if (output != null)
					output.Save();
			} finally {
				// On the success path Save already ran, so closing without saving loses nothing;
				// after an exception any unsaved changes are discarded.
				if (output != null) {
					output.Close(false, Missing.Value, Missing.Value);
					ComReleaser.ReleaseCom(output);
				}

				Thread.CurrentThread.CurrentCulture = currentCulture;

				if (application != null)
					ExcelApplicationPool.Instance.Return(application);
			}
		}
	}
}
