/*
 * Empty sealed WorkbookExporter subclass that TemplateProcessor loads by name for Calc processing.
 */
namespace LorvoNo.MonoReport.Processing.OpenOffice
{
	internal sealed class CalcTemplateProcessorWrapper : WorkbookExporter
	{
	}
}
