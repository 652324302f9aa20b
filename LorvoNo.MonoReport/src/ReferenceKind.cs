/// <summary>
/// Template markers that ReferenceParser reads. The engine names them by their use (Columns, Rows,
/// Data, HeaderRow, Break); each of those names is the same marker as the parser's own name.
/// </summary>
internal enum ReferenceKind
{
	RepeatCol,
	VerticalRepeatCol,
	RepeatRow,
	VerticalRepeatRow,
	RepeatContainer,
	Columns = RepeatCol,
	Rows = VerticalRepeatCol,
	Data = RepeatRow,
	HeaderRow = VerticalRepeatRow,
	Break = RepeatContainer
}
