using System;
using System.Collections.Generic;

/// <summary>
/// Splits a region's cell mask into rectangles, so values can be written block by block without
/// touching formula cells.
/// </summary>
internal static class GridPartitioner
{
	/// <summary>
	/// A new array with the lengths and lower bounds of source.
	/// </summary>
	internal static T[,] CreateMatchingArray<T>(Array source)
	{
		return (T[,])Array.CreateInstance(
			typeof(T)
			, new[] { source.GetLength(0), source.GetLength(1) }
			, new[] { source.GetLowerBound(0), source.GetLowerBound(1) });
	}

	/// <summary>
	/// Gives rectangles that cover every nonEmpty cell and no formula cell (a cell that is neither
	/// nonEmpty nor empty). MinRow and MaxRow index dimension 0, MinColumn and MaxColumn dimension 1.
	/// Each run of non-formula cells along dimension 1 is cut to its first and last nonEmpty cell,
	/// and equal runs on neighbouring lines of dimension 0 share one rectangle.
	/// </summary>
	internal static CellBounds[] SplitIntoRegions(int[,] mask, int nonEmpty, int empty)
	{
		List<CellBounds> result = new List<CellBounds>();
		List<CellBounds> previousLine = new List<CellBounds>();

		for (int i = mask.GetLowerBound(0); i <= mask.GetUpperBound(0); i++)
		{
			List<CellBounds> line = new List<CellBounds>();

			for (int j = mask.GetLowerBound(1); j <= mask.GetUpperBound(1); j++)
			{
				bool found = false;
				int first = 0;
				int last = 0;

				for (; j <= mask.GetUpperBound(1) && (mask[i, j] == nonEmpty || mask[i, j] == empty); j++)
				{
					if (mask[i, j] == nonEmpty)
					{
						if (!found)
							first = j;
						last = j;
						found = true;
					}
				}

				if (!found)
					continue;

				CellBounds bounds = previousLine.Find(b => b.MinColumn == first && b.MaxColumn == last);
				if (bounds == null)
				{
					bounds = new CellBounds { MinRow = i, MinColumn = first, MaxColumn = last };
					result.Add(bounds);
				}

				bounds.MaxRow = i;
				line.Add(bounds);
			}

			previousLine = line;
		}

		return result.ToArray();
	}
}
