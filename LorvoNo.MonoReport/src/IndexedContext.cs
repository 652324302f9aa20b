/*
 * A context node that stores an optional start row index and resolves no names itself, since
 * GetInternal returns null for every name.
 */
using LorvoNo.Infrastructure.Utils.Context;

internal sealed class IndexedContext : AbstractContext, IContext, ITemplateContext
{
    private int? _index;

    public IndexedContext(IContext parent) : base(parent)
    {
    }

    public int? GetStartRow()
    {
        return _index;
    }

    public void SetOptionalIndex(int? value)
    {
        _index = value;
    }

    protected override object GetInternal(string name)
    {
        return null;
    }
}
