/*
 * Shared logic that turns header-band texts into template regions and expands column regions into
 * per-row copies. In a header column or row, the first non-empty text names the region. Later
 * texts may mark a header-row reference or a break. Neighbouring columns or rows with the same
 * name merge into one region. Row regions also hold children grouped by key. Field names
 * registered by BindTableFields drive the table collapsing and copy count in
 * ExpandTemplateRegions. Subclasses supply region creation and the per-copy cell rewriting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LorvoNo.MonoReport.Processing;

internal abstract class TemplateRegionParser<TSpreadsheet, TRange> where TRange : class
{
	protected abstract ReportBlock<TSpreadsheet, TRange> CreateParsedTemplateRegion(TemplateSheet<TSpreadsheet, TRange> sheet, string templateText, int? headerRow, int row);
	protected abstract void CopyCrossColumnAndReplacePatterns(int index, ReportBlock<TSpreadsheet, TRange> region);

	/// <summary>
	/// The header array's column index is passed as the start position and later extends the region
	/// through SetEndRow. For header names A, A, blank, A in columns 1 to 4, the result is one
	/// region spanning 1 to 2 and another starting at 4, because a blank resets current. Non-string
	/// cells are ignored by the as-cast.
	/// </summary>
	internal ReportBlock<TSpreadsheet, TRange>[] ParseColumnRegions(TemplateSheet<TSpreadsheet, TRange> sheet, object[,] templateTexts) {
		List<ReportBlock<TSpreadsheet, TRange>> result = new List<ReportBlock<TSpreadsheet, TRange>>();

		if (templateTexts != null && templateTexts.Rank == 2) {
			ReportBlock<TSpreadsheet, TRange> current = null;

			for (int column = templateTexts.GetLowerBound(1); column <= templateTexts.GetUpperBound(1); column++) {
				List<string> texts = new List<string>();

				for (int row = templateTexts.GetLowerBound(0); row <= templateTexts.GetUpperBound(0); row++) {
					string text = templateTexts[row, column] as string;
					if (!String.IsNullOrEmpty(text))
						texts.Add(text);
				}

				string templateText;
				int? headerRow;
				bool columnBreak;

				if (!GetTemplateText(texts, out templateText, out headerRow, out columnBreak)) {
					current = null;
				} else {
					if (current == null || current.GetName() != templateText) {
						result.Add(current = CreateParsedTemplateRegion(sheet, templateText, headerRow, column));
					} else {
						current.SetEndRow(column);
					}
				}
			}
		}

		return result.ToArray();
	}
	/// <summary>
	/// Each new row region starts with one child of the same name and start. For later rows with
	/// that name, the child whose key matches the row's header row is extended, a prior child is
	/// reopened, or a new child is added.
	/// </summary>
	internal ReportBlock<TSpreadsheet, TRange>[] ParseRowRegions(TemplateSheet<TSpreadsheet, TRange> sheet, object[,] templateTexts) {
		List<ReportBlock<TSpreadsheet, TRange>> result = new List<ReportBlock<TSpreadsheet, TRange>>();

		if (templateTexts != null && templateTexts.Rank == 2) {
			ReportBlock<TSpreadsheet, TRange> current = null;

			for (int row = templateTexts.GetLowerBound(0); row <= templateTexts.GetUpperBound(0); row++) {
				List<string> texts = new List<string>();

				for (int column = templateTexts.GetLowerBound(1); column <= templateTexts.GetUpperBound(1); column++) {
					string text = templateTexts[row, column] as string;
					if (!String.IsNullOrEmpty(text))
						texts.Add(text);
				}

				string templateText;
				int? headerRow;
				bool columnBreak;

				if (!GetTemplateText(texts, out templateText, out headerRow, out columnBreak)) {
					current = null;
				} else {
					ReportBlock<TSpreadsheet, TRange> next = null;

					if (current == null || current.GetName() != templateText) {
						result.Add(current = CreateParsedTemplateRegion(sheet, templateText, headerRow, row));
						current.GetChildren().Add(next = CreateParsedTemplateRegion(sheet, templateText, headerRow, row));
					} else {
						current.SetEndRow(row);
						ReportBlock<TSpreadsheet, TRange> lastCrossRegion = current.GetChildren()[current.GetChildren().Count - 1];
						if (lastCrossRegion.GetKey() == headerRow) {
							lastCrossRegion.SetEndRow(row);
							next = lastCrossRegion;
						} else {
							bool found = false;
							ReportBlock<TSpreadsheet, TRange> newCrossRegion = CreateParsedTemplateRegion(sheet, templateText, headerRow, row);
							// A higher key than the last child's is also nested under that last
							// child; found stays false, so the block is still added to the parent
							// below.
							if (lastCrossRegion.GetKey() < newCrossRegion.GetKey()) {
								lastCrossRegion.GetChildren().Add(newCrossRegion);
							} else {
								// Searches earlier children backwards for the same key, letting
								// one child cover two separate runs of rows.
								for (int j = current.GetChildren().Count - 2; j >= 0; j--) {
									ReportBlock<TSpreadsheet, TRange> itemCrossRegion = current.GetChildren()[j];
									if (itemCrossRegion.GetKey() == newCrossRegion.GetKey()) {
										// Zero means no second run yet, since array rows start at
										// 1, so only the first reappearance sets the start and
										// later ones extend the end.
										if (itemCrossRegion.GetSecondStart() == 0)
											itemCrossRegion.SetSecondStart(row);
										itemCrossRegion.SetSecondEnd(row);
										found = true;
										next = itemCrossRegion;
										break;
									}
								}
							}
							if (!found) {
								current.GetChildren().Add(newCrossRegion);
								next = newCrossRegion;
							}
						}
					}

					// Every branch above assigns next, so the break is recorded on the block this
					// row went into.
					if (columnBreak) {
						next.AddRowBreak(row);
					}
				}
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Returns false only for an empty list; later texts set headerRow (the last match wins) or the
	/// break flag, and any other text is ignored.
	/// </summary>
	private static bool GetTemplateText(IList<string> texts, out string template, out int? headerRow, out bool columnBreak) {
		template = null;
		headerRow = null;
		columnBreak = false;

		if (texts.Count <= 0)
			return false;

		template = texts[0];

		for (int i = 1; i < texts.Count; i++) {
			int h;
			if (ReferenceParser.TryParseReference(ReferenceKind.HeaderRow, texts[i], out h)) {
				headerRow = h;
			} else if (ReferenceParser.TryParseReference(ReferenceKind.Break, texts[i], out h)) {
				columnBreak = true;
			}
		}

		return true;
	}

	/// <summary>
	/// Regions sharing a Columns index add names to the same binding, so their field lists
	/// accumulate.
	/// </summary>
	protected void BindTableFields(TemplateSheet<TSpreadsheet, TRange> sheet, ProcessingOptions options) {
		int index;

		if (sheet.GetColumnRegions() != null) {
			foreach (ReportBlock<TSpreadsheet, TRange> region in sheet.GetColumnRegions()) {
				if (region.GetFullRegion() == null || !region.TryGetRowIndex(ReferenceKind.Columns, out index)) continue;
				object[,] values = region.GetFullRegion().GetValues();
				if (values == null || values.Rank != 2) continue;

				for (int row = values.GetLowerBound(0); row <= values.GetUpperBound(0); row++)
					for (int col = values.GetLowerBound(1); col <= values.GetUpperBound(1); col++) {
						string text = values[row, col] as string;
						if (String.IsNullOrEmpty(text)) continue;

						// Braced cell texts register field names for the table at that index; a format
						// after the first ',' or ':' is not part of the name.
						if (text.StartsWith("{") && text.EndsWith("}")) {
							options.GetTableBindings().GetOrCreate(index).AddName(text.TrimStart('{').TrimEnd('}').Split(',', ':')[0]);
						}
					}
			}
		}
	}
	/// <summary>
	/// Runs in two passes. The first fixes the copy count from each indexed table, reusing a stored
	/// collapsed table or collapsing the raw one by the bound names. The second shifts the column
	/// offset and writes the copies before deleting each template region's columns.
	/// </summary>
	protected void ExpandTemplateRegions(TemplateSheet<TSpreadsheet, TRange> sheet, ProcessingOptions options) {
		if (options.Data == null || sheet.GetColumnRegions() == null || sheet.GetColumnRegions().Length == 0)
			return;

		foreach (ReportBlock<TSpreadsheet, TRange> region in sheet.GetColumnRegions()) {
			int index;
			// The index is checked against Data.Tables before the raw table is read.
			if (region.TryGetRowIndex(ReferenceKind.Columns, out index) && index >= 0 && index < options.Data.Tables.Count) {
				DataTable dataTable = options.GetTableBindings().GetOrCreate(index).GetTable();
				if (dataTable != null) {
					// A table already collapsed for this index is reused without collapsing again;
					// the sheet keeps one column count, so the last region handled sets it.
					sheet.SetColumnCount(options.GetTableBindings().GetOrCreate(index).GetRowCount());
					continue;
				}
				int rowCount;
				if (DataTableUtil.TryCollapseRowGroups(options.Data.Tables[index], options.GetTableBindings().GetOrCreate(index).GetNames(), out dataTable, out rowCount)) {
					options.GetTableBindings().GetOrCreate(index).SetTable(dataTable);
					options.GetTableBindings().GetOrCreate(index).SetRowCount(rowCount);
					sheet.SetColumnCount(rowCount);
				}
			}
		}

		foreach (ReportBlock<TSpreadsheet, TRange> region in sheet.GetColumnRegions()) {
			// Example: span 3 and count 4 widen the offset by 9 and make copies 0 to 3; a count of
			// 0 leaves the offset unchanged and makes no copies, though the template columns are
			// still deleted.
			sheet.SetColumnOffset(sheet.GetColumnOffset() + region.GetTotalSpan() * Math.Max(0, sheet.GetColumnCount() - 1));
			for (int i = 0; i < sheet.GetColumnCount(); i++)
				CopyCrossColumnAndReplacePatterns(i, region);
			region.GetFullRegion().DeleteColumns();
			region.ReleaseComObjects();
		}
	}

	/// <summary>
	/// Turns "{Name}" into "{" + FormatColumnName(index, "Name") + "}" so each copy points at its
	/// own column; any other text is left unchanged and returns false.
	/// </summary>
	protected static bool TryRewriteTagValue(int index, string templateText, out string result) {
		result = null;
		if (String.IsNullOrEmpty(templateText))
			return false;

		if (!String.IsNullOrEmpty(templateText) && templateText.StartsWith("{") && templateText.EndsWith("}")) {
			string templateName = DataTableUtil.FormatColumnName(index, templateText.Substring(1, templateText.Length - 2));
			result = "{" + templateName + "}";

			return true;
		}

		return false;
	}
}
