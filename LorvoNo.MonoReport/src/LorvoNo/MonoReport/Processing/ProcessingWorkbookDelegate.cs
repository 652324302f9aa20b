/*
 * Signature of the before and after workbook hooks; the workbook arrives typed as object.
 */
namespace LorvoNo.MonoReport.Processing
{
	public delegate void ProcessingWorkbookDelegate(ProcessingOptions options, object workbook);
}
