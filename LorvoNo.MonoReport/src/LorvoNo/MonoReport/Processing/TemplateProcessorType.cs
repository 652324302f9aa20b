/*
 * Engine selector; Auto lets TemplateProcessor decide from the template's extension.
 */
namespace LorvoNo.MonoReport.Processing
{
	public enum TemplateProcessorType : byte
	{
		Auto = 0,
		MicrosoftOfficeExcel = 1,
		OpenOfficeCalc = 2,
	}
}
