/*
 * Writes DataSet and DataTable contents to the console as tab-separated text for debugging. Each
 * table gets a header line with its name and full row count. When details are requested, the
 * header adds primary key columns, foreign key constraint names and column types. The column names
 * come next, then at most topRows data rows. The overloads without options show up to 100 rows and
 * no details.
 */
using System;
using System.Data;

namespace LorvoNo.Infrastructure.Utils
{
	/// <summary>
	/// Helper class for constructing debug messages.
	/// </summary>
	public class DebugHelper
	{
		/// <summary>
		/// All members are static, so the private constructor keeps the class from being
		/// instantiated.
		/// </summary>
		private DebugHelper() {}
		
		/// <summary>
		/// Prints <see paramref="result"/>'s content.
		/// </summary>
		public static void PrintDataSetToConsole(DataSet result)
		{
			PrintDataSetToConsole(result, false, 100);
		}
		
		/// <summary>
		/// Prints <see paramref="result" />'s content.
		/// </summary>
		public static void PrintDataSetToConsole(DataSet result, bool detailedTableInfo, int topRows)
		{
			if (result == null)
			{
				return;
			}
			foreach (DataTable table in result.Tables)
			{
				PrintDataTableToConsole(table, detailedTableInfo, topRows);
			}
		}
		
		/// <summary>
		/// Prints <see paramref="table"/>'s content.
		/// </summary>
		public static void PrintDataTableToConsole(DataTable table)
		{
			PrintDataTableToConsole(table, false, 100);
		}

		/// <summary>
		/// Prints <see paramref="table" />'s content.
		/// </summary>
		public static void PrintDataTableToConsole(DataTable table, bool detailedTableInfo, int topRows)
		{
			if (table == null)
			{
				return;
			}
			
			PrintTableHeaderToConsole(table, detailedTableInfo);
			// A topRows of -1 prints every row; otherwise the smaller of the row count and topRows
			// is used, so 100 on a 3-row table prints 3. Zero or any other negative value leaves
			// the loop empty, and only the header is printed.
			int rowCount = topRows == -1 ? table.Rows.Count : (table.Rows.Count < topRows ? table.Rows.Count : topRows);		
			for (int i = 0; i < rowCount; i++)
			{
				object[] row = table.Rows[i].ItemArray;

				for (int j = 0; j < row.Length; j++)
				{
					object item = row[j];
					object stringValue;
					// Missing values print as the <DBNull> marker so they stand apart from empty
					// strings; other values print through their own ToString.
					if (DBNull.Value == item)
					{
						stringValue = "<DBNull>";
					}
					else
					{
						stringValue = item;
					}
					Console.Write("{0}\t", stringValue);
				}
				Console.WriteLine();
			}			
		}
		
		private static void PrintTableHeaderToConsole(DataTable dataTable, bool withTypeInformation)
		{
			// The count shown is the table's full row count, even when topRows cuts the rows
			// printed below.
			Console.WriteLine("DataTable: name = [{0}], rows = [{1}]", dataTable.TableName, dataTable.Rows.Count);
			
			if (withTypeInformation == true)
			{
				PrintTablePrimaryKeysToConsole(dataTable);
				PrintTableConstraintsListToConsole(dataTable);
				
				Console.WriteLine("Type information follows.");
				Console.WriteLine("----------------------------------------");					
				foreach (DataColumn column in dataTable.Columns)
				{
					Console.WriteLine("{0} (type='{1}')", column.ColumnName, column.DataType);
				}
				Console.WriteLine("----------------------------------------");
			}

			PrintColumnNamesToConsole(dataTable);
		}
		
		private static void PrintColumnNamesToConsole(DataTable dataTable)
		{
			Console.WriteLine("Column names follow.");
			Console.WriteLine("----------------------------------------");
			
			foreach (DataColumn column in dataTable.Columns)
			{
				Console.Write("{0}\t", column.ColumnName);
			}
			
			Console.WriteLine();
			Console.WriteLine("----------------------------------------");
		}
		
		private static void PrintTableConstraintsListToConsole(DataTable dataTable)
		{
			Console.Write("Foreign keys: ");

			if (dataTable.Constraints.Count == 0)
			{
				Console.Write("<N/A>");
			}
			else
			{
				//Keeps only FK constraints.
				System.Collections.ArrayList keys = new System.Collections.ArrayList(dataTable.Constraints.Count);
				// Only foreign key constraints are kept, so a table whose constraints are all
				// unique constraints still prints <N/A>.
				foreach (Constraint item in dataTable.Constraints)
				{
					if (item is ForeignKeyConstraint)
					{
						keys.Add(item);
					}
				}
				if (keys.Count == 0)
				{
					Console.Write("<N/A>");
				}
				else
				{
					Console.Write("#{0}, list follows | ", keys.Count);
						
					// The index is advanced inside the body so " | " goes only between names: two
					// keys print "A | B" with no trailing separator.
					for (int i = 0; i < keys.Count; )
					{
						ForeignKeyConstraint key = (keys[i] as ForeignKeyConstraint);
						Console.Write(key.ConstraintName);
		
						if (++ i < keys.Count)
						{
							Console.Write(" | ");
						}					
					}
				}
			}
			Console.WriteLine();
		}
		
		private static void PrintTablePrimaryKeysToConsole(DataTable dataTable)
		{
			Console.Write("Primary keys: ");

			if (dataTable.PrimaryKey.Length == 0)
			{
				Console.WriteLine("<N/A>");
			}
			else
			{
				// Composite key columns are joined the same way, with " | " only between them.
				for (int i = 0; i < dataTable.PrimaryKey.Length; )
				{
					DataColumn column = dataTable.PrimaryKey[i];
					Console.Write(column.ColumnName);
	
					if (++ i < dataTable.PrimaryKey.Length)
					{
						Console.Write(" | ");
					}					
				}
			}
			Console.WriteLine();
		}
	}
}
