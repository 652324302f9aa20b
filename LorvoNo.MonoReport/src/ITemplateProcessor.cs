/*
 * Contract that TemplateProcessor creates by type name and runs with the caller's options.
 */
using LorvoNo.MonoReport.Processing;

internal interface ITemplateProcessor {
	void Process(ProcessingOptions options);
}
