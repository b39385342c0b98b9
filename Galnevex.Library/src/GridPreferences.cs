/*
 * Builds the "view" preferences dialog for a GridColumns set. EditorGridPreferences is a
 * Configuration form whose Create adds a column-editing section and, in Grid mode, sort fields.
 * GridGridPreferences is an embedded grid with one row per column, loaded from generated XML,
 * where the user ticks visibility and moves rows. Its DISPLAY_INDEX values are offset by 15000
 * while editing and shifted back on Save. Saving copies the sort choice, then the row data, back
 * into the GridColumns and persists it through SaveSettings.
 */
using System.Collections.ObjectModel;
using System.Data;

namespace Galnevex.Library
{
  /// <summary>
  /// The two choices map false to ascending and true to descending, the same meaning as
  /// GridColumns.SortDescending.
  /// </summary>
  public class GridSortDirection : Collection<DataFieldListItem>
  {
    public GridSortDirection()
    {
      Add(new DataFieldListItem(false, "Rosnąco"));
      Add(new DataFieldListItem(true, "Malejąco"));
    }
  }

  public class EditorGridPreferences : Configuration
  {
    private GridGridPreferences gridGridPreferences;
    private EditorGridPreferencesMode editorGridPreferencesMode;
    private GridColumns gridColumns;

    public EditorGridPreferences(EditorGridPreferencesMode editorGridPreferencesMode, GridColumns gridColumns)
    {
      ImageFileName = "windowpreferences.png";

      this.editorGridPreferencesMode = editorGridPreferencesMode;
      this.gridColumns = gridColumns;
    }

    public override void Create()
    {
      Collection<DataFieldListItem> columnNames = new Collection<DataFieldListItem>();
      // Offers every non-Hidden column as a sort choice, keyed by AliasName, which matches the
      // value SortColumn holds.
      foreach (GridColumn gridColumn in gridColumns) if (gridColumn.GridColumnType != GridColumnType.Hidden) columnNames.Add(new DataFieldListItem(gridColumn.AliasName, gridColumn.Caption));

      gridGridPreferences = new GridGridPreferences(this);
      // Details mode shows only the column grid under "Pola". Other modes use "Kolumny", and only
      // Grid mode adds the sorting section and its two fields.
      if (editorGridPreferencesMode == EditorGridPreferencesMode.Details) AddSection("Pola", gridGridPreferences, false);
      else
      {
        AddSection("Kolumny", gridGridPreferences, false);
        if (editorGridPreferencesMode == EditorGridPreferencesMode.Grid)
        {
          AddSection("Sortowanie");
          AddDataField("Kolumna sortująca", "SORT_COLUMN", columnNames, true);
          AddDataField("Kierunek sortowania", "SORT_DESCENDING", new GridSortDirection());
        }
      }
    }

    public override void Update(long identity)
    {
      // The identity is ignored and 0 is passed on, because the form edits the in-memory column
      // set rather than a stored record.
      base.Update(0);

      this["SORT_COLUMN"].Value = gridColumns.SortColumn;
      this["SORT_DESCENDING"].Value = gridColumns.SortDescending;

      // Filling the fields from the column set must not count as a user edit, so Modified is
      // cleared after they are set.
      Modified = false;
    }

    protected override void SaveData()
    {
      // The sort values are assigned before the saves below so the stored XML includes them; when
      // the set is sort-locked these assignments change nothing.
      gridColumns.SortColumn = this["SORT_COLUMN"].AsString;
      gridColumns.SortDescending = this["SORT_DESCENDING"].AsBoolean;
      gridGridPreferences.Save();
      gridColumns.SaveSettings();
    }

    public override string Title
    {
      get { return "Widok"; }
    }

    public GridColumns GridColumns
    {
      get { return gridColumns; }
    }
  }

  public class GridGridPreferences : Grid
  {
    private EditorGridPreferences editorGridPreferences;
    private Option hideDisabled;

    public GridGridPreferences(EditorGridPreferences editorGridPreferences) : base()
    {
      this.editorGridPreferences = editorGridPreferences;

      TableName = "GRID_COLUMN";
      Title = "Szczegóły";

      // The rows here are ordered only by DISPLAY_INDEX, and inserting, deleting, pasting and
      // printing are switched off, so rows can only be reordered or re-ticked.
      SortLocked = true;
      IsInsert = false;
      IsDelete = false;
      IsSettings = false;
      IsPaste = false;
      IsSelectAll = false;
      IsPrint = false;
    }

    protected override void Create()
    {
      AddColumn("ID_GRID_COLUMN");
      AddColumn("DISPLAY_INDEX");
      AddColumn("COLUMN_NAME");
      AddColumn("Nazwa kolumny", "CAPTION", GridColumnType.LongText);
      // TEMP_VISIBLE is the checkbox the user edits. VISIBLE holds a copy that HideDisabled
      // refreshes, and HIDDEN marks Hidden-type columns, which are always filtered out.
      AddColumn("Widoczność", "TEMP_VISIBLE", GridColumnType.CheckBox);
      AddColumn("VISIBLE");
      AddColumn("HIDDEN");

      AddOption(MoveTop, "", "arrowtop.png", "Przesuń na samą górę", "Control, Home", "Przesuń kolumnę na samą górę");
      AddOption(MoveUp, "", "arrowup.png", "Przesuń o jedno w górę", "Control, Up", "Przesuń kolumnę o jedną pozycję w górę");
      AddOption(MoveDown, "", "arrowdown.png", "Przesuń o jedno w dół", "Control, Down", "Przesuń kolumnę o jedną pozycję w dół");
      AddOption(MoveBottom, "", "arrowbottom.png", "Przesuń na sam dół", "Control, End", "Przesuń kolumnę na sam dół");
      hideDisabled = AddOption(HideDisabled, "Ukryj niewidoczne", "hide.png", "Ukryj niewidoczne", "Control, H", "Ukryj kolumny z wyłączoną widocznością");
    }

    /// <summary>
    /// Serializes the current columns to XML and opens the grid from that stream. The ID is a
    /// running counter starting at 1, and the view is sorted by DISPLAY_INDEX.
    /// </summary>
    public override void Open()
    {
      int i = 0;

      XMLBuilder xmlBuilder = new XMLBuilder();
      xmlBuilder.Open("GRID_COLUMNS");
      foreach (GridColumn gridColumn in editorGridPreferences.GridColumns)
      {
        i++;
        xmlBuilder.Open("GRID_COLUMN");
        xmlBuilder.Add("ID_GRID_COLUMN", i);
        // Example: a column with DisplayIndex 3 is shown as 15003. Save subtracts the same 15000.
        xmlBuilder.Add("DISPLAY_INDEX", 15000 + gridColumn.DisplayIndex);
        xmlBuilder.Add("COLUMN_NAME", gridColumn.AliasName);
        xmlBuilder.Add("CAPTION", gridColumn.Caption);
        xmlBuilder.Add("TEMP_VISIBLE", Utils.ToBoolString(gridColumn.Visible));
        xmlBuilder.Add("VISIBLE", Utils.ToBoolString(gridColumn.Visible));
        xmlBuilder.Add("HIDDEN", Utils.ToBoolString(gridColumn.GridColumnType == GridColumnType.Hidden));
        xmlBuilder.Close("GRID_COLUMN");
      }
      xmlBuilder.Close("GRID_COLUMNS");

      Stream = xmlBuilder.ToStream();

      base.Open();
      DataTable.DefaultView.Sort = "DISPLAY_INDEX";
      // Which rows are shown depends on the current state of the hide option.
      if (hideDisabled.Check) DataTable.DefaultView.RowFilter = "TEMP_VISIBLE = TRUE AND HIDDEN = FALSE";
      else DataTable.DefaultView.RowFilter = "HIDDEN = FALSE";
    }

    /// <summary>
    /// Writes every row, including rows filtered out of view, back to the column with the same
    /// AliasName, then persists the set.
    /// </summary>
    public void Save()
    {
      foreach (DataRow dataRow in DataTable.Rows)
      {
        GridColumn gridColumn = editorGridPreferences.GridColumns[dataRow["COLUMN_NAME"].ToString()];
        gridColumn.Visible = Utils.ToBool(dataRow["TEMP_VISIBLE"]);
        gridColumn.DisplayIndex = Utils.ToInt(dataRow["DISPLAY_INDEX"]) - 15000;
      }
      editorGridPreferences.GridColumns.SaveSettings();
    }

    /// <summary>
    /// Toggles the option and snapshots each row's checkbox into VISIBLE. The filter then uses that
    /// snapshot, so a row unticked afterwards stays listed until the next toggle.
    /// </summary>
    private void HideDisabled(object sender, System.EventArgs e)
    {
      hideDisabled.Check = !hideDisabled.Check;
      foreach (DataRow dataRow in DataTable.Rows)
      {
        dataRow.BeginEdit();
        dataRow["VISIBLE"] = dataRow["TEMP_VISIBLE"];
        dataRow.EndEdit();
      }
      DataTable.AcceptChanges();
      if (hideDisabled.Check) DataTable.DefaultView.RowFilter = "VISIBLE = TRUE AND HIDDEN = FALSE";
      else DataTable.DefaultView.RowFilter = "HIDDEN = FALSE";
      if (OnRefresh != null) OnRefresh();
    }

    /// <summary>
    /// Swaps DISPLAY_INDEX with the nearest row in the given direction among the rows the current
    /// filter shows. Example: moving 15003 up when 15001 and 15002 are visible picks 15002 (first
    /// in descending order) and swaps the two values.
    /// </summary>
    private void Move(int direction)
    {
      long identity = Id;
      int displayIndex = Utils.ToInt(Row["DISPLAY_INDEX"]);
      DataRow[] dataRows;
      if (direction < 0) dataRows = DataTable.Select(string.Format("{0} AND DISPLAY_INDEX < {1}", DataTable.DefaultView.RowFilter, displayIndex), "DISPLAY_INDEX DESC");
      else dataRows = DataTable.Select(string.Format("{0} AND DISPLAY_INDEX > {1}", DataTable.DefaultView.RowFilter, displayIndex), "DISPLAY_INDEX");
      // At the first or last shown row there is no neighbour and nothing is swapped, but the form
      // is still marked modified and refreshed.
      if (dataRows.Length != 0)
      {
        DataRow dataRow = dataRows[0];
        int displayIndexNew = Utils.ToInt(dataRow["DISPLAY_INDEX"]);
        Row.BeginEdit();
        Row["DISPLAY_INDEX"] = displayIndexNew;
        Row.EndEdit();
        dataRow.BeginEdit();
        dataRow["DISPLAY_INDEX"] = displayIndex;
        dataRow.EndEdit();
      }
      DataTable.AcceptChanges();
      editorGridPreferences.Modified = true;
      if (OnRefresh != null) OnRefresh();
      // The current row id is restored after the refresh so the moved row stays selected.
      Id = identity;
    }

    public void MoveUp(object sender, System.EventArgs e)
    {
      Move(-1);
    }

    public void MoveDown(object sender, System.EventArgs e)
    {
      Move(1);
    }

    /// <summary>
    /// Renumbers all non-Hidden rows from 15000 upward in their current order, closing gaps left by
    /// MoveTop or MoveBottom.
    /// </summary>
    private void SetIndexes()
    {
      int displayIndex = 15000;
      foreach (DataRow dataRow in DataTable.Select("HIDDEN = FALSE", "DISPLAY_INDEX"))
      {
        dataRow.BeginEdit();
        dataRow["DISPLAY_INDEX"] = displayIndex++;
        dataRow.EndEdit();
      }
      DataTable.AcceptChanges();
      editorGridPreferences.Modified = true;
      if (OnRefresh != null) OnRefresh();
    }

    /// <summary>
    /// Scans all rows, including Hidden ones, for the lowest and highest DISPLAY_INDEX.
    /// </summary>
    private void MinMax(out int min, out int max)
    {
      min = int.MaxValue;
      max = int.MinValue;
      foreach (DataRow dataRow in DataTable.Rows)
      {
        int displayIndex = Utils.ToInt(dataRow["DISPLAY_INDEX"]);
        if (displayIndex < min) min = displayIndex;
        if (displayIndex > max) max = displayIndex;
      }
    }

    public void MoveTop(object sender, System.EventArgs e)
    {
      int min, max;
      MinMax(out min, out max);
      Row.BeginEdit();
      // Putting the row one below the minimum and then renumbering makes it first; for example,
      // with a minimum of 15000 it gets 14999 and is then renumbered to 15000.
      Row["DISPLAY_INDEX"] = min - 1;
      Row.EndEdit();
      SetIndexes();
      OnOpen();
      if (OnRefresh != null) OnRefresh();
      // Selects the first row of the refreshed view, which is now the moved row.
      Id = Utils.ToInt(DataTable.DefaultView[0]["ID_GRID_COLUMN"]);
    }

    public void MoveBottom(object sender, System.EventArgs e)
    {
      int min, max;
      MinMax(out min, out max);
      Row.BeginEdit();
      Row["DISPLAY_INDEX"] = max + 1;
      Row.EndEdit();
      SetIndexes();
      OnOpen();
      if (OnRefresh != null) OnRefresh();
      // Selects the last row of the view, reading its id from the row's first field.
      Id = Utils.ToInt(DataTable.DefaultView[DataTable.DefaultView.Count-1][0]);
    }
  }
}
