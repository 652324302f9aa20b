using System.Collections.Generic;

/// <summary>
/// The records a report block is filled from, one template context per record.
/// </summary>
internal interface DataSourceBinding : IEnumerator<ITemplateContext>
{
}
