/*
 * Empty sealed ComExcelExporter subclass that TemplateProcessor loads by name for Excel
 * processing.
 */
namespace LorvoNo.MonoReport.Processing.MicrosoftOffice
{
	internal sealed class ExcelTemplateProcessorWrapper : ComExcelExporter
	{
	}
}
