/*
 * Runs the template processor on a Calc template (.ots) written to a fresh temp folder and checks
 * what happens up to the expected failure. The output file is created, and the
 * BeforeProcessingWorkbook callback gets a spreadsheet document and a sender whose date format
 * library is the Excel one. The run then ends in a TypeInitializationException wrapping a
 * LicenseException, and the folder is deleted with its contents in finally.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using LorvoNo.MonoReport.Processing;
using NUnit.Framework;
using unoidl.com.sun.star.sheet;

namespace LorvoNo.MonoReport.Tests
{
    [TestFixture]
    public class CalcEngineTests
    {
        [Test]
        public void ProcessOnOtsTemplateLoadsTheCopyCallsBackAndEndsInTheLicenceRefusal()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                // Calc templates are .ots files; the stand-in reads xlsx content whatever the name.
                var template = ExcelEngineTests.CreateTemplate(Path.Combine(folder, "template.ots"));
                var options = new ProcessingOptions(template, Path.Combine(folder, "report.ods"), new DataSet());
                object document = null;
                bool dateLibrarySet = false;
                // The callback only records the workbook and the sender's library, so they can be
                // checked after the throw.
                options.BeforeProcessingWorkbook = (sender, workbook) =>
                {
                    document = workbook;
                    dateLibrarySet = sender.GetDateFormatLibrary() is ExcelDateFormatLibrary;
                };

                var refusal = Assert.Throws<TypeInitializationException>(() => TemplateProcessor.Process(options));

                Assert.IsInstanceOf<LicenseException>(refusal.InnerException);
                Assert.IsTrue(File.Exists(options.OutputFileName));
                Assert.IsInstanceOf<XSpreadsheetDocument>(document);
                Assert.IsTrue(dateLibrarySet);
                // After processing, the options report no date format library, although the sender
                // had one during the callback.
                Assert.IsNull(options.GetDateFormatLibrary());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
