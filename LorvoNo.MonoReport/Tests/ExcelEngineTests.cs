/*
 * Runs the Excel engine and the workbook combiner on a one-sheet template that ClosedXML writes
 * into a fresh temporary folder. Both calls are expected to end in a LicenseException. The tests
 * check what has happened by then: the output file, the workbook callback and the thread culture.
 * SetUp switches the thread to de-DE, so the tests can see whether the engine puts the caller's
 * culture back, and TearDown restores it and deletes the folder.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using ClosedXML.Excel;
using LorvoNo.MonoReport.Processing;
using NUnit.Framework;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorvoNo.MonoReport.Tests
{
    [TestFixture]
    public class ExcelEngineTests
    {
        private string folder;
        private string template;
        private CultureInfo culture;

        [SetUp]
        public void SetUp()
        {
            // Each test gets its own random folder, so no files carry over between tests.
            folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            template = CreateTemplate(Path.Combine(folder, "template.xlsx"));

            // Both jobs switch to en-US for the engine and must restore the caller's culture.
            culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        [TearDown]
        public void TearDown()
        {
            Thread.CurrentThread.CurrentCulture = culture;
            Directory.Delete(folder, true);
        }

        [Test]
        public void ProcessOpensTheCopyCallsBackAndEndsInTheLicenceRefusal()
        {
            var options = new ProcessingOptions(template, Path.Combine(folder, "report.xlsx"), new DataSet());
            options.TemplateProcessor = TemplateProcessorType.MicrosoftOfficeExcel;
            object document = null;
            options.BeforeProcessingWorkbook = (sender, workbook) => document = workbook;

            // Assert.Catch accepts an exception of any type, and the helper then checks it.
            AssertLicenceRefusal(Assert.Catch(() => TemplateProcessor.Process(options)));

            // The output copy is left in place even though processing was refused.
            Assert.IsTrue(File.Exists(options.OutputFileName));
            // The callback receives the workbook opened at the output path, not at the template.
            Assert.AreEqual(Path.GetFullPath(options.OutputFileName), ((Excel.Workbook)document).FullName);
            Assert.AreEqual("de-DE", Thread.CurrentThread.CurrentCulture.Name);
        }

        [Test]
        public void CombineDoesNothingWithoutInputsAndEndsInTheLicenceRefusalInThePool()
        {
            var output = Path.Combine(folder, "combined.xlsx");

            // With no input files, the call returns without reaching the refusal.
            WorkbookCombiner.Combine(output, new string[0]);
            AssertLicenceRefusal(Assert.Catch(() => WorkbookCombiner.Combine(output, new[] { template, template })));

            // No combined file is left after the refusal.
            Assert.IsFalse(File.Exists(output));
            Assert.AreEqual("de-DE", Thread.CurrentThread.CurrentCulture.Name);
        }

        /// <summary>
        /// A one-sheet template with a print area, written as xlsx content whatever the file is
        /// named (Calc templates are .ots files).
        /// </summary>
        internal static string CreateTemplate(string path)
        {
            using (var workbook = new XLWorkbook())
            using (var stream = File.Create(path))
            {
                var sheet = workbook.AddWorksheet("Report");
                sheet.Cell("B2").Value = "{Name}";
                // B2:C3 gives the template the print area that the engines read.
                sheet.PageSetup.PrintAreas.Add("B2:C3");
                workbook.SaveAs(stream);
            }
            return path;
        }

        /// <summary>
        /// The licence check refuses in a type initializer, which may sit inside another one.
        /// </summary>
        private static void AssertLicenceRefusal(Exception refusal)
        {
            // Nested type initializers wrap the refusal once per level, so every wrapper is
            // removed.
            while (refusal is TypeInitializationException)
                refusal = refusal.InnerException;
            Assert.IsInstanceOf<LicenseException>(refusal);
        }
    }
}
