/*
 * Context that can also report a start row, which may be null.
 */
using LorvoNo.Infrastructure.Utils.Context;

internal interface ITemplateContext : IContext
{
	int? GetStartRow();
}
