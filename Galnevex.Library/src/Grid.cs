/*
 * Grid is a view that loads rows into a DataTable and presents them through a list of column
 * definitions and a list of sums. Subclasses override Create, which the constructor calls, to
 * register columns with AddColumn and totals with AddSum. Open fills DataTable from one of four
 * sources, tried in this order: an XML file, an XML stream, a SELECT built from the columns, or a
 * caller-supplied SQL text with the filter, grouping and sort appended. Two of these sources also
 * recalculate the sums. After every load, unused columns can be hidden, then AfterOpen and OnOpen
 * run. Clipboard copy and printing both output only columns that are visible and not of the Hidden
 * type, in the order the GridColumns getter returns.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;

namespace Galnevex.Library
{
	public class Grid : View
	{
		private GridColumns gridColumns;
		private bool hideUnusedColumns;
		private GridSums gridSums;
		private bool attachments;
		private EventDelegate synchronizeOpen;
		private int limit;

		public Grid()
		{
			gridColumns = new GridColumns();
			// Name is copied again in LoadSettings, so a name assigned after construction still
			// reaches the column settings.
			gridColumns.Name = Name;
			gridSums = new GridSums();
			hideUnusedColumns = false;
			attachments = false;
			limit = 0;
			// Create is virtual and runs from this constructor, so a subclass override runs before
			// the subclass's own constructor body.
			Create();
			AddPrintSeparator();
			// The print entry is registered after Create, so it sits after any entries that Create
			// adds.
			AddPrint("Aktualny widok tabeli", CreatePrint, true, false);
		}

		protected virtual void Create()
		{
		}

		/// <summary>
		/// True only when Utils.IsUnit accepts the caption and the type is one of the numeric types
		/// listed; every other combination returns false.
		/// </summary>
		private bool PossibleViewSummary(string caption, GridColumnType gridColumnType)
		{
			if (Utils.IsUnit(caption))
			{
				switch(gridColumnType)
				{
					case GridColumnType.Integer:
					case GridColumnType.Float:
					case GridColumnType.Currency:
					case GridColumnType.Float0:
					case GridColumnType.Float1:
					case GridColumnType.Float2:
					case GridColumnType.Float3:
					case GridColumnType.Float4:
					case GridColumnType.Float5:
					case GridColumnType.Float6:
					case GridColumnType.Float7:
					case GridColumnType.Float8:
					case GridColumnType.Float9:
					case GridColumnType.CurrencyIfNotZero:
					case GridColumnType.IntegerIfNotZero:
						return true;
				}
			}

			return false;
		}

		public virtual void AddColumn(string columnName)
		{
			gridColumns.Add(new GridColumn(columnName));
		}

		public virtual void AddColumn(string caption, string columnName, GridColumnType gridColumnType = GridColumnType.Text)
		{
			gridColumns.Add(new GridColumn(caption, columnName, gridColumnType));
			// The OR keeps IsViewSummary sticky: once any column qualifies, later columns cannot
			// turn it off.
			IsViewSummary = IsViewSummary || PossibleViewSummary(caption, gridColumnType);
			AddDetail(caption, columnName, gridColumnType);
		}

		public virtual void AddColumn(string caption, string columnName, GridColumnType gridColumnType, bool visible)
		{
			GridColumn gridColumn = new GridColumn(caption, columnName, gridColumnType);
			gridColumn.Visible = visible;
			gridColumns.Add(gridColumn);
			IsViewSummary = IsViewSummary || PossibleViewSummary(caption, gridColumnType);
			AddDetail(caption, columnName, gridColumnType);
		}

		public virtual void AddColumn(string caption, string columnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text)
		{
			gridColumns.Add(new GridColumn(caption, columnName, joinTableName, gridColumnType));
			IsViewSummary = IsViewSummary || PossibleViewSummary(caption, gridColumnType);
			AddDetail(caption, columnName, joinTableName, gridColumnType);
		}

		/// <summary>
		/// Only the joined table name is passed to AddDetail; the join column is stored on the grid
		/// column alone.
		/// </summary>
		public virtual void AddColumn(string caption, string columnName, string joinColumnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text)
		{
			gridColumns.Add(new GridColumn(caption, columnName, joinColumnName, joinTableName, gridColumnType));
			IsViewSummary = IsViewSummary || PossibleViewSummary(caption, gridColumnType);
			AddDetail(caption, columnName, joinTableName, gridColumnType);
		}

		/// <summary>
		/// The int argument is not read; 0 is passed on instead. The sql text becomes the column's
		/// SQL, which Open wraps as "(sql) AS alias" in the select list.
		/// </summary>
		public virtual void AddColumn(int a, string caption, string sql, string columnName, GridColumnType gridColumnType = GridColumnType.Text)
		{
			gridColumns.Add(new GridColumn(0, caption, sql, columnName, gridColumnType));
			IsViewSummary = IsViewSummary || PossibleViewSummary(caption, gridColumnType);
			AddDetail(0, caption, sql, columnName, gridColumnType);
		}		

		/// <summary>
		/// List-item columns neither set IsViewSummary nor take a column type.
		/// </summary>
		public virtual void AddColumn(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems)
		{
			gridColumns.Add(new GridColumn(caption, columnName, dataFieldListItems));
			AddDetail(caption, columnName, dataFieldListItems);
		}

		public virtual void AddColumn(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems, bool visible)
		{
			GridColumn gridColumn = new GridColumn(caption, columnName, dataFieldListItems);
			gridColumn.Visible = visible;
			gridColumns.Add(gridColumn);
			AddDetail(caption, columnName, dataFieldListItems);
		}

		public virtual void SetDefaultVisible(string columns)
		{
			gridColumns.SetDefaultVisible(columns);
		}

		public virtual void AddSum(string caption, string columnName, string postFix = "", string where = "")
		{
			gridSums.Add(new GridSum(caption, columnName, postFix, where));
		}

		/// <summary>
		/// The base implementation returns empty strings for both colors. Overrides can pick colors
		/// from the row's values.
		/// </summary>
		public virtual void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
		{
			backColor = "";
			foreColor = "";
		}

		public virtual DataTable CreateDataTable(string tableName)
		{
			return gridColumns.CreateDataTable(tableName);
		}

		public override void Open()
		{
			StartTimer();
			// The sources are exclusive and checked in order: a file name wins over a stream, and
			// a stream wins over SQL text. In the file and stream branches no sums are calculated.
			if (FileName.Length > 0)
			{
				DataSet ds = new DataSet();
				ds.ReadXml(FileName);
				BeforeOpen();
				// The DataSet's table indexer returns null when no table has this name.
				DataTable = ds.Tables[TableName];
			}
			else if(Stream != null)
			{
				// Columns are created from ColumnName with the default string type. Merge then
				// matches the stream's table to them by column name.
				DataTable = new DataTable(TableName);
				foreach(GridColumn gridColumn in GridColumns)
				{
					DataTable.Columns.Add(gridColumn.ColumnName);
				}
				// An empty stream leaves a table that has columns but no rows, and BeforeOpen is
				// not called.
				if (Stream.Length > 0)
				{
					Stream.Position = 0;
					DataSet ds = new DataSet();
					Stream.Position = 0;
					BeforeOpen();
					ds.ReadXml(Stream);
					if (ds.Tables[TableName] != null)
					{
						DataTable.Merge(ds.Tables[TableName]);
						if (SortColumn != "")
						{
							if (SortDescending)
							{
								// Only the default view is sorted; the order of DataTable.Rows is
								// unchanged.
								DataTable.DefaultView.Sort = $"{SortColumn} DESC";
							}
							else
							{
								DataTable.DefaultView.Sort = $"{SortColumn} ASC";
							}
						}
					}						
				}
			}
			else if (SQL.Length == 0)
			{
				// The select list always starts with the main table's identity column, and every
				// grid column then appends ", ...".
				string sqlText = DataFunctions.ColumnAlias(TableName, DataFunctions.Identity(TableName));
				string tableNameText = DataFunctions.TableAlias(TableName);
				string outerText = "";
				foreach (GridColumn gridColumn in gridColumns)
				{
					if (gridColumn.SQL.Length > 0)
					{
						sqlText += ", (" + gridColumn.SQL + ") AS " + gridColumn.AliasName;
					}
					else if (gridColumn.IsJoinTable)
					{
						sqlText += ", " + DataFunctions.ColumnAlias(gridColumn.JoinTableName, gridColumn.ColumnName) + " AS " + gridColumn.AliasName;
						// Each join appends a closing bracket and adds one "(" to outerText, so
						// the brackets balance. With joins A and B, the FROM text reads "((T LEFT
						// OUTER JOIN A ON ...) LEFT OUTER JOIN B ON ...)".
						tableNameText += " LEFT OUTER JOIN " + DataFunctions.TableAlias(gridColumn.JoinTableName) + " ON " + DataFunctions.ColumnAlias(gridColumn.JoinTableName, DataFunctions.Identity(gridColumn.JoinTableName)) + " = " + DataFunctions.ColumnAlias(TableName, gridColumn.JoinColumnName) + ") ";
						outerText += "(";
					}
					else
					{
						sqlText += ", " + DataFunctions.ColumnAlias(TableName, gridColumn.ColumnName);
					}
				}

				if (SortColumn.Length == 0)
				{
					BeforeOpen();
					DataTable = DataBase.Select(sqlText, outerText + tableNameText, Where, "", "", limit);
				}
				else
				{
					string orderText;
					// A locked sort, or a name that matches no column, is passed to ORDER BY as
					// raw text.
					if (!SortLocked && GridColumns[SortColumn] != null)
					{
						if (GridColumns[SortColumn].SQL != null && GridColumns[SortColumn].SQL != "")
						{
							orderText = DataFunctions.OrderByAlias(sqlText, SortColumn);
						}
						else if(GridColumns[SortColumn].IsJoinTable)
						{
							orderText = DataFunctions.ColumnAlias(GridColumns[SortColumn].JoinTableName, GridColumns[SortColumn].ColumnName);
						}
						else
						{
							orderText = DataFunctions.ColumnAlias(TableName, GridColumns[SortColumn].ColumnName);
						}
					}
					else
					{
						orderText = SortColumn;
					}
					BeforeOpen();
					// When the order text already contains " DESC", it is used as is. Otherwise a
					// descending sort also orders by the ID_ column of the table as a tiebreaker.
					// Ascending sorts get no tiebreaker.
					if (SortDescending && orderText.IndexOf(" DESC") < 0)
					{
						DataTable = DataBase.Select(sqlText, outerText + tableNameText, Where, orderText + " DESC, ID_" + TableName + " DESC", "", limit);
					}
					else
					{
						DataTable = DataBase.Select(sqlText, outerText + tableNameText, Where, orderText, "", limit);
					}
				}
				// The sums use the same FROM text and filter as the select.
				gridSums.TableName = outerText + tableNameText;
				gridSums.Where = Where;
				gridSums.Calculate();
			}
			else
			{
				// The unexpanded text is kept so it can be restored after the query runs.
				string sqlTextEx = SQL.ToString();
				string sqlText = sqlTextEx;
				if (Where != "")
				{
					// && binds tighter than ||, so the rewrite happens either for text containing
					// both WHERE and UNION, or for text containing the literal shown. IndexOf > 0
					// ignores a match at position 0, and the search is case-sensitive.
					if (sqlText.IndexOf("WHERE") > 0 && sqlText.IndexOf("UNION") > 0 || sqlText.IndexOf("123 <> 456") > 0)
					{
						// Replace hits every occurrence, so each branch of a UNION gets the same
						// filter, e.g. "A WHERE x UNION B WHERE y" becomes "A WHERE f AND (x)
						// UNION B WHERE f AND (y)"; the brackets keep an OR in x or y under f.
						sqlText = sqlText.Replace("UNION", ") UNION").Replace("WHERE", "WHERE " + Where + " AND (") + ")";
					}								
					else
					{
						sqlText += " WHERE " + Where;
					}
				}
				if(!string.IsNullOrEmpty(GroupBy))
				{
					sqlText += " GROUP BY " + GroupBy;
				}
				if (!string.IsNullOrEmpty(SortColumn))
				{
					sqlText += " ORDER BY " + DataFunctions.OrderByAlias(sqlText, SortColumn);
					if(SortDescending)
					{
						sqlText += " DESC";
					}
				}
				// SQL holds the expanded text while BeforeOpen and the select run.
				SQL = new StringBuilder(sqlText);
				BeforeOpen();
				DataTable = DataBase.Select(SQL.ToString());
				// Here the sums take the loaded table's name, unlike the built-query branch, which
				// passes the FROM text.
				gridSums.TableName = DataTable.TableName;
				gridSums.Where = Where;
				gridSums.Calculate();
				// Restoring the original text means a later Open does not append WHERE, GROUP BY
				// or ORDER BY a second time.
				SQL = new StringBuilder(sqlTextEx);
			}
			HideColumns();
			AfterOpen();
			OnOpen?.Invoke();
		}

		/// <summary>
		/// The output is tab-separated: a caption line, then one line per selected row. Each row is
		/// preceded by CRLF, so there is no trailing newline. Only SelectedRows are copied.
		/// </summary>
		public override void CopyToTextClipboard()
		{
			TextClipboard = "";
			bool first = true;
			foreach (GridColumn gridColumn in GridColumns)
			{
				if (gridColumn.Visible && gridColumn.GridColumnType != GridColumnType.Hidden)
				{
					if (!first)
					{
						TextClipboard += "\t";
					}
					TextClipboard += gridColumn.Caption;
					first = false;
				}
			}
			foreach (DataRow row in SelectedRows)
			{
				TextClipboard += "\r\n";
				first = true;
				foreach (GridColumn gridColumn in GridColumns)
				{
					if (gridColumn.Visible && gridColumn.GridColumnType != GridColumnType.Hidden)
					{
						if (!first)
						{
							TextClipboard += "\t";
						}
						if (gridColumn.IsNumeric)
						{
							// Non-breaking spaces are removed from numeric text, so pasted numbers
							// carry no grouping characters.
							TextClipboard += RowValueAsString(row, gridColumn.AliasName).Replace("\u00A0", "");
						}
						else
						{
							// Line breaks inside text become spaces, so each row stays on one
							// line.
							TextClipboard += RowValueAsString(row, gridColumn.AliasName).Replace("\r\n", " ");
						}
						first = false;
					}
				}
			}
		}

		/// <summary>
		/// When enabled, this overrides any visibility set by AddColumn or by settings. A column is
		/// shown only if at least one row holds a non-empty value, and a Boolean column only if at
		/// least one row holds a true value. With no rows, every column stays hidden.
		/// </summary>
		protected void HideColumns()
		{
			if (hideUnusedColumns)
			{
				foreach (GridColumn gridColumn in GridColumns)
				{
					gridColumn.Visible = false;
				}
				foreach (DataRow dataRow in DataTable.Rows)
				{
					foreach (GridColumn gridColumn in GridColumns)
					{
						if (!gridColumn.Visible)
						{
							// DBNull turns into an empty string, so database nulls count as
							// unused.
							if (dataRow[gridColumn.ColumnName] != null && dataRow[gridColumn.ColumnName].ToString() != "")
							{
								if (gridColumn.GridColumnType != GridColumnType.Boolean || gridColumn.GridColumnType == GridColumnType.Boolean && Utils.ToBool(dataRow[gridColumn.ColumnName]))
								{
									gridColumn.Visible = true;
								}
							}
						}
					}
				}
			}
		}

		public override void LoadSettings()
		{
			// Base settings load first, and column order is rebuilt after the column settings are
			// read.
			base.LoadSettings();
			gridColumns.Name = Name;
			gridColumns.LoadSettings();
			gridColumns.SortColumns();
		}

		public override void SaveSettings()
		{
			base.SaveSettings();
			gridColumns.SaveSettings();
		}

		/// <summary>
		/// Returns "" when the table has no such column. A non-null attribute value from
		/// GetAttribute takes precedence over the row's own value.
		/// </summary>
		public override string RowValueAsString(DataRow dataRow, string columnName)
		{
			if (dataRow.Table.Columns.Contains(columnName))
			{
				string atr = GetAttribute(dataRow, columnName);
				if (atr != null)
				{
					return ValueAsString(atr, gridColumns[columnName]);
				}
				return ValueAsString(dataRow[columnName], gridColumns[columnName]);
			}
			return "";
		}

		public GridColumns GridColumns
		{
			get 
			{ 
				// Every read re-sorts the collection, so all loops over this property see the
				// current column order.
				gridColumns.SortColumns(); 
				return gridColumns; 
			}
		}

		public GridColumn this[string aliasName]
		{
			get { return gridColumns[aliasName]; }
		}

		public string this[int rowIndex, string columnName]
		{
			get 
			{
				object o = DataTable.Rows[rowIndex][columnName];
				// A DBNull value also converts to "".
				return o == null ? "" : o.ToString();
			}
		}

		/// <summary>
		/// The sort state lives on the column collection rather than on the grid.
		/// </summary>
		public string SortColumn
		{
			get { return gridColumns.SortColumn; }
			set { gridColumns.SortColumn = value; }
		}

		public bool SortDescending
		{
			get { return gridColumns.SortDescending; }
			set { gridColumns.SortDescending = value; }
		}

		public bool SortLocked
		{
			get { return gridColumns.SortLocked; }
			set { gridColumns.SortLocked = value; }
		}

		/// <summary>
		/// The limit is passed only to the built-query select in Open; the other sources ignore it.
		/// </summary>
		public int Limit
		{
			get { return limit; }
			set { limit = value; }
		}

		public bool HideUnusedColumns
		{
			get { return hideUnusedColumns; }
			set { hideUnusedColumns = value; }
		}

		public double HeaderHeight
		{
			get { return gridColumns.HeaderHeight; }
			set { gridColumns.HeaderHeight = value; }
		}

		public GridSums GridSums
		{
			get { return gridSums; }
		}

		public bool Attachments
		{
			get { return attachments; }
			set { attachments = value; }
		}

		public override string SubTitle
		{
			get
			{
				// Tokens are expanded only when a master table and a positive FilterId are set.
				// Without them, the base subtitle is returned only if it contains a date token,
				// and otherwise the result is "".
				string s = base.SubTitle;
				if (MasterTableName != null && MasterTableName != "" && FilterId > 0)
				{
					DataRow row = DataBase.TopSelect("*", MasterTableName, DataFunctions.WhereIdentity(MasterTableName, FilterId), "", "");
					foreach (DataColumn dataColumn in row.Table.Columns)
					{
						string val;
						// Date columns go through Utils.ToDateString; every other value uses
						// ToString.
						if (row.Table.Columns[dataColumn.ColumnName].DataType.Name == "DateTime")
						{
							val = Utils.ToDateString(row[dataColumn.ColumnName]);
						}
						else
						{
							val = row[dataColumn.ColumnName].ToString();
						}
						s = s.Replace("@" + dataColumn.ColumnName, val);
					}
					// %DATETIME must be replaced before %DATE. If the order were reversed,
					// "%DATETIME" would become the date followed by "TIME".
					s = s.Replace("%DATETIME", Utils.ToDateTimeString(DateTime.Now));
					s = s.Replace("%DATE", Utils.ToDateString(DateTime.Now));
					return s;
				}	
				else if(s.IndexOf("%DATE") >= 0 || s.IndexOf("%DATETIME") >= 0)
				{
					s = s.Replace("%DATETIME", Utils.ToDateTimeString(DateTime.Now));
					s = s.Replace("%DATE", Utils.ToDateString(DateTime.Now));
					return s;
				}
				return "";
			}
		}

		public EventDelegate SynchronizeOpen
		{
			get { return synchronizeOpen; }
			set { synchronizeOpen = value; }
		}

		public override void EnableAttributes()
		{
			IsAttributes = true;
			// The ATTRIBUTES column is Hidden, so it never appears in the clipboard or in print.
			AddColumn("Atrybuty", "ATTRIBUTES", GridColumnType.Hidden);
			Attributes = DataBase.Select("*", "_ATTRIBUTE", $"VISIBLE = TRUE AND TABLE_NAME = '{TableName}'");
			foreach (DataRow dataRow in Attributes.Rows)
			{
				// Each attribute gets a column whose SQL is an empty literal named ATTR_ plus the
				// attribute id. Its displayed value comes from RowValueAsString, which prefers
				// GetAttribute's result.
				AddColumn(0, dataRow["IDENTYFIER"].ToString(), "''", $"ATTR_{dataRow["ID__ATTRIBUTE"]}", AttributeType.GetGridColumnType(dataRow["DATA_TYPE"]));
			}
		}

		public override void CreatePrint(PrintManager printManager)
		{			
			printManager.BeginDocument(Title, "", "");
			PrintFunctions prf = CreatePrintFunctions(printManager);
			printManager.Title = Title;

			// Widths are scaled to percentages of the visible total: widths 100 and 300 print as
			// 25 and 75.
			double widthSum = 0;
			foreach (GridColumn gridColumn in GridColumns)
			{
				if (gridColumn.Visible && gridColumn.GridColumnType != GridColumnType.Hidden)
				{
					widthSum += gridColumn.Width;
				}
			}

			PrintTable printTableHeader = prf.Table();
			printTableHeader.NewRow();
			foreach (GridColumn gridColumn in GridColumns)
			{
				if (gridColumn.Visible && gridColumn.GridColumnType != GridColumnType.Hidden)
				{
					printTableHeader.Add(prf.Text(gridColumn.Caption, (float)(gridColumn.Width * 100 / widthSum), 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.All, prf.Fill);
				}
			}
			printTableHeader.Close();

			PrintTable printTableData = prf.Table();
			DataRow[] dataRows;
			// With fewer than two rows selected, the whole default view is printed, in its sort
			// and row filter. Otherwise only the selected rows are printed.
			if (SelectedCount < 2)
			{
				dataRows = DataTable.DefaultView.ToTable().Rows.Cast<DataRow>().ToArray();
			}
			else
			{
				dataRows = SelectedRows.ToArray();
			}
			string pattern = FilterPattern.ToUpper();
			foreach (DataRow dataRow in dataRows)
			{
				// A row prints only if some Text or LongText column, visible or not, contains the
				// pattern in any letter case. An empty pattern matches any row that has such a
				// column. A grid with no text columns prints no rows.
				bool any = false;
				foreach (GridColumn gridColumn in GridColumns)
				{
					if (gridColumn.GridColumnType == GridColumnType.Text || gridColumn.GridColumnType == GridColumnType.LongText)
					{
						if (dataRow[gridColumn.AliasName].ToString().ToUpper().IndexOf(pattern) >= 0)
						{
							any = true;
							break;
						}
					}
				}
				if (any)
				{
					printTableData.NewRow();
					foreach (GridColumn gridColumn in GridColumns)
					{
						if (gridColumn.Visible && gridColumn.GridColumnType != GridColumnType.Hidden)
						{
							if (gridColumn.IsNumeric)
							{
								printTableData.Add(prf.Text(RowValueAsString(dataRow, gridColumn.AliasName), (float)(gridColumn.Width * 100 / widthSum), 0.5f, StringAlignment.Far, false, FontStyle.Regular, 8), PrintCellBorders.All);
							}
							else
							{
								printTableData.Add(prf.Text(RowValueAsString(dataRow, gridColumn.AliasName), (float)(gridColumn.Width * 100 / widthSum), 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.All);
							}
						}
					}
				}
			}
			printTableData.Close();

			PrintTable printTableFooter = null;
			// Sums are switched on for the print and recalculated if they were off. The original
			// setting is restored afterwards.
			bool enabled = GridSums.Enabled;
			GridSums.Enabled = true;
			if (GridSums.Count > 0)
			{
				if (!enabled)
				{
					GridSums.Calculate();
				}
				printTableFooter = prf.Table();
				printTableFooter.NewRow();
				printTableFooter.Add(prf.Text("Kolumna", 25, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.All, prf.Fill);
				printTableFooter.Add(prf.Text("Suma", 25, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.All, prf.Fill);
				for (int sn = 0; sn < GridSums.Count; sn++)
				{
					GridSum gridSum;
					// With two or three sums, the first one is printed last. With two sums the
					// order is second, then first; with three it is second, third, then first. Any
					// other count keeps its stored order.
					if (GridSums.Count == 2)
					{
						if (sn == 0)
						{
							gridSum = GridSums[1];
						}
						else
						{
							gridSum = GridSums[0];
						}
					}
					else if (GridSums.Count == 3)
					{
						if (sn == 0)
						{
							gridSum = GridSums[1];
						}
						else if (sn == 1)
						{
							gridSum = GridSums[2];
						}
						else
						{
							gridSum = GridSums[0];
						}
					}
					else
					{
						gridSum = GridSums[sn];
					}
					printTableFooter.NewRow();
					printTableFooter.Add(prf.Text(gridSum.Caption, 25, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.All);
					// The unit is appended only when it is non-empty. Values are formatted with
					// two decimals.
					if (gridSum.Unit != "")
					{
						// The value shown follows the row choice above: SelectedValue for two or
						// more selected rows, otherwise FilteredValue when the sums are filtered,
						// otherwise Value.
						if (SelectedCount < 2)
						{
							if (GridSums.Filtered)
							{
								printTableFooter.Add(prf.Text($"{Utils.ToCurrencyString(gridSum.FilteredValue, 2)} {gridSum.Unit}", 25, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.All);
							}
							else
							{
								printTableFooter.Add(prf.Text($"{Utils.ToCurrencyString(gridSum.Value, 2)} {gridSum.Unit}", 25, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.All);
							}
						}

						else
						{
							printTableFooter.Add(prf.Text($"{Utils.ToCurrencyString(gridSum.SelectedValue, 2)} {gridSum.Unit}", 25, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.All);
						}
					}
					else
					{
						if (SelectedCount < 2)
						{
							if (GridSums.Filtered)
							{
								printTableFooter.Add(prf.Text($"{Utils.ToCurrencyString(gridSum.FilteredValue, 2)}", 25, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.All);
							}
							else
							{
								printTableFooter.Add(prf.Text($"{Utils.ToCurrencyString(gridSum.Value, 2)}", 25, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.All);
							}
						}
						else
						{
							printTableFooter.Add(prf.Text($"{Utils.ToCurrencyString(gridSum.SelectedValue, 2)}", 25, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.All);
						}
					}
				}
				printTableFooter.Close();
			}
			GridSums.Enabled = enabled;

			if (SubTitle != "")
			{
				printManager.AddHeader(prf.HeaderLarge(Title + " - " + SubTitle, 100));
			}
			else
			{
				printManager.AddHeader(prf.HeaderLarge(Title, 100));
			}
			// The header line is built from the DaneFirmy settings and appears only when its
			// NazwaFirmy entry is non-empty.
			if(Settings.ReadString("DaneFirmy", "NazwaFirmy", "") != "")
			{
				printManager.AddHeader(prf.HeaderSmall(Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 100));
			}
			printManager.AddHeader(prf.Space());
			if (this is Browser)
			{
				Browser browser = this as Browser;
				// The filter table appears only when at least one enabled tree has a selected
				// condition. Once it appears, it lists every enabled tree, including trees with no
				// selection.
				if (browser.IsTreeLeftTop && !string.IsNullOrEmpty(browser.TreeLeftTop.SelectedConditional) ||
					browser.IsTreeLeftBottom && !string.IsNullOrEmpty(browser.TreeLeftBottom.SelectedConditional) ||
					browser.IsTreeRightTop && !string.IsNullOrEmpty(browser.TreeRightTop.SelectedConditional) ||
					browser.IsTreeRightBottom && !string.IsNullOrEmpty(browser.TreeRightBottom.SelectedConditional))
				{
					PrintTable printTableFilter = prf.Table();
					printTableFilter.NewRow();
					printTableFilter.Add(prf.Text("Filtr", 25, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.All, prf.Fill);
					printTableFilter.Add(prf.Text("Element", 25, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintCellBorders.All, prf.Fill);
					if (browser.IsTreeLeftTop)
					{
						printTableFilter.NewRow();
						printTableFilter.Add(prf.Text(browser.TreeLeftTop.Title, 25, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.All);
						printTableFilter.Add(prf.Text(browser.TreeLeftTop.SelectedText, 25, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.All);
					}
					if (browser.IsTreeLeftBottom)
					{
						printTableFilter.NewRow();
						printTableFilter.Add(prf.Text(browser.TreeLeftBottom.Title, 25, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.All);
						printTableFilter.Add(prf.Text(browser.TreeLeftBottom.SelectedText, 25, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.All);
					}
					if (browser.IsTreeRightTop)
					{
						printTableFilter.NewRow();
						printTableFilter.Add(prf.Text(browser.TreeRightTop.Title, 25, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.All);
						printTableFilter.Add(prf.Text(browser.TreeRightTop.SelectedText, 25, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.All);
					}
					if (browser.IsTreeRightBottom)
					{
						printTableFilter.NewRow();
						printTableFilter.Add(prf.Text(browser.TreeRightBottom.Title, 25, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.All);
						printTableFilter.Add(prf.Text(browser.TreeRightBottom.SelectedText, 25, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.All);
					}
					printTableFilter.Close();
					printManager.Add(printTableFilter);
					printManager.Add(prf.Space());
				}
			}
			// The blocks are placed in this order: the filter table, the column header, the data
			// rows, then the spaced sums table.
			printManager.Add(printTableHeader);
			printManager.Add(printTableData);
			if (printTableFooter != null)
			{
				printManager.Add(prf.Space());
				printManager.Add(printTableFooter);
			}
			printManager.EndDocument(null);
		}	
	}
}
