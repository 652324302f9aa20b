/// <summary>
/// Inclusive row and column bounds; each count is max minus min plus one, so rows 3 to 5 count 3.
/// </summary>
internal sealed class CellBounds
{
    public int MinRow;
    public int MinColumn;
    public int MaxRow;
    public int MaxColumn;

    public int GetRowCount()
    {
        return MaxRow - MinRow + 1;
    }

    public int GetColumnCount()
    {
        return MaxColumn - MinColumn + 1;
    }
}
