/*
 * Keeps the ordered list of GridColumn objects for one grid, along with that grid's sort column,
 * sort direction, header height and proportional flag. Add numbers each column by its position,
 * and the string indexer finds columns by AliasName. LoadSettings and SaveSettings move these
 * values to and from an XML string that Settings stores under the section "GridColumns" and the
 * key Name. After a load, SortColumns reorders the list by the loaded DisplayIndex values. While
 * SortLocked is true, the sort column and sort direction setters, including the ones LoadSettings
 * calls, leave the sort unchanged.
 */
using System;
using System.Collections;
using System.Data;

namespace Galnevex.Library
{
  public class GridColumns : Base
  {
    /// <summary>
    /// An untyped list whose items are all GridColumn; the loops and casts below rely on that.
    /// </summary>
    private ArrayList gridColumns;
    private string sortColumn;
    private bool sortDescending;
    private bool sortLocked;
    /// <summary>
    /// Set to true only after at least one saved entry matches an existing column.
    /// </summary>
    private bool isLoadSettings;
    private double headerHeight;
    private bool isDefaultVisible;
    private bool isProportional;

    public GridColumns()
    {
      gridColumns = new ArrayList();
      isLoadSettings = false;
      isProportional = false;
      sortColumn = "";
    }

    public void Add(GridColumn gridColumn)
    {
      // The new column's DisplayIndex is its position at insertion time, so the first column gets
      // 0, the second 1, and so on.
      gridColumn.DisplayIndex = gridColumns.Count;
      gridColumns.Add(gridColumn);
    }

    /// <summary>
    /// Hides every column first, then shows only the listed aliases. The argument is a
    /// comma-separated list of AliasName values, each trimmed, and names that match no column are
    /// ignored.
    /// </summary>
    public void SetDefaultVisible(string columns)
    {
      isDefaultVisible = true;
      foreach (GridColumn gridColumn in this) gridColumn.Visible = false;
      foreach (string columnName in columns.Split(','))
      {
        GridColumn gridColumn = this[columnName.Trim()];
        if (gridColumn != null) gridColumn.Visible = true;
      }
    }

    public void SortColumns()
    {
      // Insertion sort by DisplayIndex. The strict > comparison keeps columns with equal indexes
      // in their existing order.
      for (int i = 1; i < gridColumns.Count; i++)
      {
        GridColumn gridColumn = gridColumns[i] as GridColumn;
        int j = i - 1;
        for (; j >= 0 && (gridColumns[j] as GridColumn).DisplayIndex > gridColumn.DisplayIndex; j--)
          gridColumns[j + 1] = gridColumns[j];
        gridColumns[j + 1] = gridColumn;
      }
    }

    public DataTable CreateDataTable(string tableName)
    {
      DataTable dataTable = new DataTable(tableName);
      foreach (GridColumn gridColumn in this)
      {
        Type type = typeof(string);
        // Only Integer, Currency, Float and Boolean get typed data columns; every other type,
        // including Float0 to Float9 and the date types, becomes a string column.
        switch (gridColumn.GridColumnType)
        {
          case GridColumnType.Integer: type = typeof(int); break;
          case GridColumnType.Currency: type = typeof(decimal); break;
          case GridColumnType.Float: type = typeof(float); break;
          case GridColumnType.Boolean: type = typeof(bool); break;
        }
        dataTable.Columns.Add(gridColumn.ColumnName, type);
      }
      return dataTable;
    }

    public IEnumerator GetEnumerator()
    {
      return gridColumns.GetEnumerator();
    }

    /// <summary>
    /// A linear search that returns the first column whose AliasName matches, or null if none does.
    /// </summary>
    public GridColumn this[string aliasName]
    {
      get
      {
        foreach (GridColumn gridColumn in this) if (gridColumn.AliasName == aliasName) return gridColumn;
        return null;
      }
    }

    public void LoadSettings()
    {
      // Without stored settings for this Name the method returns and the current values are kept.
      if (!Settings.Exists("GridColumns", Name)) return;
      XMLParser xmlParser = new XMLParser(Settings.ReadUserString("GridColumns", Name, ""));
      SortColumn = Utils.ToString(xmlParser["SortColumn"]);
      SortDescending = Utils.ToBool(xmlParser["SortDescending"]);
      HeaderHeight = Utils.ToDouble(xmlParser["HeaderHeight"]);
      IsProportional = Utils.ToBool(xmlParser["IsProportional"]);
 
      // Each saved GridColumn part is matched to a column by the AliasName that SaveSettings wrote
      // under "ColumnName". Parts with no matching column are skipped.
      while (xmlParser.GetNextPart("GridColumn"))
      {
        GridColumn gridColumn = this[Utils.ToString(xmlParser["ColumnName"])];
        if (gridColumn != null)
        {
          // Only DisplayIndex changes here and the list itself is not reordered; SortColumns does
          // the reordering.
          gridColumn.DisplayIndex = Utils.ToInt(xmlParser["DisplayIndex"]);
          gridColumn.Width = Utils.ToDouble(xmlParser["Width"]);
          gridColumn.Visible = Utils.ToBool(xmlParser["Visible"]);
          gridColumn.Proportion = Utils.ToDouble(xmlParser["Proportion"]);
          isLoadSettings = true;
        }
      }
    }

    public void SaveSettings()
    {
      XMLBuilder xmlBuilder = new XMLBuilder(); xmlBuilder.IsWhiteSpace = false;
      xmlBuilder.Add("Name", Name);
      xmlBuilder.Add("SortColumn", SortColumn);
      xmlBuilder.Add("SortDescending", SortDescending);
      xmlBuilder.Add("HeaderHeight", HeaderHeight);
      xmlBuilder.Add("IsProportional", IsProportional);

      xmlBuilder.Open("GridColumns");
      foreach (GridColumn gridColumn in gridColumns)
      {
        // Hidden columns are left out, so their settings are never stored or restored.
        if (gridColumn.GridColumnType == GridColumnType.Hidden) continue;
        xmlBuilder.Open("GridColumn");
          xmlBuilder.Add("ColumnName", gridColumn.AliasName);
          xmlBuilder.Add("DisplayIndex", gridColumn.DisplayIndex);
          xmlBuilder.Add("Width", gridColumn.Width);
          // Proportion is written as a dot-decimal string with 8 digits, unlike the other values,
          // which go through Add.
          xmlBuilder.Add2("Proportion", Utils.ToDoubleStringDot(gridColumn.Proportion, 8));
          xmlBuilder.Add("Visible", gridColumn.Visible);
        xmlBuilder.Close("GridColumn");
      }
      xmlBuilder.Close("GridColumns");
      // The stored value is written only when the new XML differs from what is already stored.
      if (Settings.ReadUserString("GridColumns", Name, "") != xmlBuilder.ToString()) Settings.WriteUserString("GridColumns", Name, xmlBuilder.ToString());
    }

    public double HeaderHeight
    {
      get { return headerHeight; }
      set { headerHeight = value; }
    }

    public string SortColumn
    {
      get { return sortColumn; }
      // Assignments made while SortLocked is true are silently dropped.
      set { if (!sortLocked) sortColumn = value; }
    }

    public bool SortDescending
    {
      get { return sortDescending; }
      set { if (!sortLocked) sortDescending = value; }
    }

    public bool SortLocked
    {
      get { return sortLocked; }
      set { sortLocked = value; }
    }

    public bool IsDefaultVisible
    {
      get { return isDefaultVisible; }
    }

    public int Count
    {
      get { return gridColumns.Count;}
    }

    /// <summary>
    /// Counts the columns flagged Visible, including Hidden-type columns whose flag is true.
    /// </summary>
    public int VisibleCount
    {
      get
      {
        int count = 0;
        foreach (GridColumn gridColumn in gridColumns) if (gridColumn.Visible) count++;
        return count;
      }
    }

    public bool IsLoadSettings
    {
      get { return isLoadSettings; }
    }

    public bool IsProportional
    {
      get { return isProportional; }
      set { isProportional = value; }
    }
  }
}
