/*
 * Shows a library Grid in a DataGridView and keeps the two in step. The constructor builds the
 * columns, wires the view's events and hands the grid four callbacks (bind, refresh, select,
 * open), all run through Synchronize; Detach takes them back when the view is disposed. Bind
 * rebuilds the columns, reapplies the filter, sets the DataSource, restores the selected record
 * and widens the columns once. Every selection change ends in UpdateSelection, which fills
 * grid.SelectedRows, the sums and grid.Id. The binding and selecting flags stop the events raised
 * by these steps from running the same work again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Shows a library Grid (or Browser) in a DataGridView: the columns come from GridColumns, the rows
    /// from Grid.DataTable after every Open (OnOpen), the selection goes to SelectedRows and Id, a click
    /// on a header sorts, and the context menu holds the standard actions and the IsContext options.
    /// new DataGridViewManager(grid, parent) adds the DataGridView to parent; the caller places it
    /// (Dock or bounds) and opens the grid (grid.Open() or Open()).
    /// </summary>
    public class DataGridViewManager : ViewManager
    {
        private readonly Grid grid;
        private readonly GridView dataGridView;
        /// <summary>
        /// Colours per DataRow, filled on first use by RowColors during CellFormatting, so
        /// SetRowColor is asked once per row until Bind or RefreshData clears the cache.
        /// </summary>
        private readonly Dictionary<DataRow, Color[]> rowColors = new Dictionary<DataRow, Color[]>();
        /// <summary>
        /// The delegates given to the grid are kept so that Detach can tell whether the grid still
        /// holds these or has been given another view's.
        /// </summary>
        private readonly EventDelegate onOpen;
        private readonly EventDelegate onRefresh;
        private readonly EventDelegate onSelect;
        private readonly EventDelegate synchronizeOpen;
        /// <summary>
        /// True while columns, DataSource or RowFilter are being changed. The SelectionChanged,
        /// DataBindingComplete, width and display index handlers ignore the events raised
        /// meanwhile.
        /// </summary>
        private bool binding;
        /// <summary>
        /// True while SelectRow moves the selection and while UpdateSelection sets grid.Id.
        /// SelectionChanged and SelectFromView return at once then, so neither comes back into the
        /// selection code.
        /// </summary>
        private bool selecting;
        private bool detached;
        /// <summary>
        /// Set by FitColumns, so the widening to the texts happens once per manager.
        /// </summary>
        private bool fitted;
        /// <summary>
        /// The Id taken when Bind starts. RestoreSelection uses it either in Bind itself or later
        /// from DataBindingComplete, when the rows had not been created yet.
        /// </summary>
        private bool pendingSelect;
        private long pendingId;
        /// <summary>
        /// The RowFilter the view had when it was bound. ApplyFilter joins the pattern onto it, so
        /// repeated Filter calls replace the pattern condition instead of piling up.
        /// </summary>
        private string baseRowFilter = "";

        /// <summary>
        /// Enter and the row double click: Popraw unless set (a picking window sets its own).
        /// </summary>
        public EventHandler DefaultAction { get; set; }

        /// <summary>
        /// Raised after every (re)bind of the data.
        /// </summary>
        public event ViewManagerDataChange ViewManagerDataChange;

        /// <summary>
        /// Raised when the selection (SelectedRows, Id) has changed.
        /// </summary>
        public event ViewManagerDataChange ViewManagerSelect;

        /// <summary>
        /// Enter is taken before the DataGridView moves to the next row.
        /// </summary>
        private class GridView : DataGridView
        {
            public EventHandler EnterPressed;

            public GridView()
            {
                // DoubleBuffered is protected, so it is set from inside the subclass.
                DoubleBuffered = true;
            }

            /// <summary>
            /// Returning true marks Enter as handled, so the base class does not move to the next
            /// row. Without a handler or a current row, Enter keeps its usual behaviour.
            /// </summary>
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                if (keyData == Keys.Enter && EnterPressed != null && CurrentRow != null)
                {
                    EnterPressed(this, EventArgs.Empty);
                    return true;
                }
                return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        /// <summary>
        /// A tick for any yes/no value (bool, "true"/"false", 0/1): Mono's check box cell takes only a
        /// bool value and does not ask CellFormatting.
        /// </summary>
        private class LogicCell : DataGridViewCheckBoxCell
        {
            /// <summary>
            /// The raw value (a bool, "true"/"false" or 0/1) is turned into a bool before the check
            /// box cell uses it.
            /// </summary>
            protected override object GetValue(int rowIndex)
            {
                return Utils.ToBool(base.GetValue(rowIndex));
            }

            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
            {
                // The same conversion on the formatting path, for when a value is passed in rather
                // than read from the row.
                return base.GetFormattedValue(Utils.ToBool(value), rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            }
        }

        /// <summary>
        /// The columns exist as soon as this returns. Data is bound here only if the grid already
        /// has a DataTable; otherwise it comes with the grid's OnOpen.
        /// </summary>
        public DataGridViewManager(Grid grid, Control parent)
            : base(grid)
        {
            this.grid = grid;
            dataGridView = new GridView();
            dataGridView.Name = grid.Name;
            // The columns come only from GridColumns. Without this, the DataSource would add one
            // column for each DataTable column.
            dataGridView.AutoGenerateColumns = false;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.AllowUserToResizeRows = false;
            dataGridView.AllowUserToOrderColumns = true;
            // Cells are not edited in place; only CheckBox columns change a value, through
            // CellContentClick.
            dataGridView.ReadOnly = true;
            dataGridView.MultiSelect = true;
            dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView.RowHeadersVisible = false;
            dataGridView.BackgroundColor = SystemColors.Window;
            dataGridView.EnterPressed = (s, e) => RunDefaultAction();
            // A RowIndex of -1 is the header row, so a double click on a header does not run the
            // action.
            dataGridView.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) RunDefaultAction(); };
            // A right click on an unselected row selects that row alone. On a row that is already
            // selected, a multi-row selection is kept for the menu.
            dataGridView.CellMouseDown += (s, e) => { if (e.Button == MouseButtons.Right && e.RowIndex >= 0 && !dataGridView.Rows[e.RowIndex].Selected) SelectRowAndUpdate(e.RowIndex); };
            dataGridView.CellContentClick += CellContentClick;
            dataGridView.CellFormatting += CellFormatting;
            // Binding and SelectRow call UpdateSelection themselves, so the events they raise are
            // skipped here.
            dataGridView.SelectionChanged += (s, e) => { if (!binding && !selecting) UpdateSelection(true); };
            // Covers a Bind whose rows did not exist yet. Once the view has built them, the record
            // kept in pendingId is selected.
            dataGridView.DataBindingComplete += (s, e) => { if (!binding && pendingSelect) RestoreSelection(); };
            dataGridView.ColumnHeaderMouseClick += ColumnHeaderMouseClick;
            // User widths are written back to the GridColumn. Widths set by CreateColumns while
            // binding is true are not.
            dataGridView.ColumnWidthChanged += (s, e) => { if (!binding && e.Column.Tag is GridColumn gridColumn) gridColumn.Width = e.Column.Width; };
            dataGridView.ColumnDisplayIndexChanged += (s, e) => { if (!binding) StoreDisplayIndexes(); };

            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            AddMenuItems(contextMenuStrip.Items, true, true);
            // The items are brought up to date and the separators tidied each time the menu opens.
            contextMenuStrip.Opening += (s, e) => { RefreshItems(); TidySeparators(contextMenuStrip.Items); };
            dataGridView.ContextMenuStrip = contextMenuStrip;

            onOpen = () => Synchronize(Bind);
            onRefresh = () => Synchronize(RefreshData);
            onSelect = () => Synchronize(SelectFromView);
            synchronizeOpen = () => Synchronize(grid.Open);
            grid.OnOpen = onOpen;
            grid.OnRefresh = onRefresh;
            grid.OnSelect = onSelect;
            grid.SynchronizeOpen = synchronizeOpen;
            // Once the view is disposed, the grid no longer calls into this manager.
            dataGridView.Disposed += (s, e) => Detach();

            parent.Controls.Add(dataGridView);
            // The columns are there before the first Open (a form may size them at once).
            binding = true;
            CreateColumns();
            binding = false;
            if (grid.DataTable != null)
            {
                Bind();
            }
        }

        public DataGridView DataGridView
        {
            get { return dataGridView; }
        }

        public override Control Control
        {
            get { return dataGridView; }
        }

        public Grid Grid
        {
            get { return grid; }
        }

        /// <summary>
        /// The DataGridViewColumns, one per GridColumn (Name and DataPropertyName = AliasName).
        /// </summary>
        public IEnumerable Columns
        {
            get { return dataGridView.Columns; }
        }

        /// <summary>
        /// Each callback is cleared only while it is still this manager's own. A grid already
        /// handed to a newer manager keeps that manager's hooks. From here on IsClosed is true.
        /// </summary>
        public override void Detach()
        {
            detached = true;
            if (grid.OnOpen == onOpen)
            {
                grid.OnOpen = null;
            }
            if (grid.OnRefresh == onRefresh)
            {
                grid.OnRefresh = null;
            }
            if (grid.OnSelect == onSelect)
            {
                grid.OnSelect = null;
            }
            if (grid.SynchronizeOpen == synchronizeOpen)
            {
                grid.SynchronizeOpen = null;
            }
        }

        /// <summary>
        /// Disposing is checked as well, so that callbacks arriving while the control is being
        /// disposed do nothing.
        /// </summary>
        private bool IsClosed
        {
            get { return detached || dataGridView.IsDisposed || dataGridView.Disposing; }
        }

        private void RunDefaultAction()
        {
            if (DefaultAction != null)
            {
                DefaultAction(this, EventArgs.Empty);
            }
            else
            {
                // With no DefaultAction set, Enter and a double click fall back to UpdateClick.
                UpdateClick(this, EventArgs.Empty);
            }
        }

        public override void SelectAllClick(object sender, EventArgs e)
        {
            // When the grid does not allow selecting all rows, the request is ignored.
            if (grid.IsSelectAll)
            {
                dataGridView.SelectAll();
            }
        }

        #region Binding

        /// <summary>
        /// Rebuilds the columns and binds the grid's DataTable, keeping the selected record; then
        /// raises ViewManagerDataChange.
        /// </summary>
        private void Bind()
        {
            if (IsClosed)
            {
                return;
            }
            // The record to reselect is taken from the grid before the source is dropped.
            pendingId = grid.Id;
            pendingSelect = true;
            binding = true;
            try
            {
                rowColors.Clear();
                // The old source is dropped before the columns are rebuilt. The new one is set
                // after ApplyFilter, so the rows are built from the already filtered DefaultView.
                dataGridView.DataSource = null;
                CreateColumns();
                if (grid.DataTable != null)
                {
                    baseRowFilter = grid.DataTable.DefaultView.RowFilter;
                    ApplyFilter();
                    dataGridView.DataSource = grid.DataTable;
                }
                ShowSortGlyph();
            }
            finally
            {
                binding = false;
            }
            // The selection is restored now when the rows exist or there is nothing to show.
            // Otherwise the rows appear later and DataBindingComplete restores it through
            // pendingSelect. For example, a view with 10 rows while Rows.Count is still 0 waits.
            if (grid.DataTable == null || grid.DataTable.DefaultView.Count == 0 || dataGridView.Rows.Count > 0)
            {
                RestoreSelection();
            }
            if (!fitted)
            {
                // Measured once the rows are on screen.
                if (dataGridView.IsHandleCreated)
                {
                    // Measuring needs the handle and laid-out rows, so FitColumns is queued
                    // instead of run now.
                    dataGridView.BeginInvoke((Action)FitColumns);
                }
                else
                {
                    // Removing before adding keeps a single subscription when Bind runs several
                    // times before the handle exists.
                    dataGridView.HandleCreated -= FitColumnsLater;
                    dataGridView.HandleCreated += FitColumnsLater;
                }
            }
            // Raised after the selection has been restored, so handlers see the current
            // SelectedRows and Id.
            ViewManagerDataChange?.Invoke(this);
        }

        private void CreateColumns()
        {
            dataGridView.Columns.Clear();
            foreach (GridColumn gridColumn in grid.GridColumns)
            {
                // Logic columns become check boxes with LogicCell; every other column is text.
                DataGridViewColumn column = gridColumn.IsLogic ? (DataGridViewColumn)new DataGridViewCheckBoxColumn { CellTemplate = new LogicCell() } : new DataGridViewTextBoxColumn();
                column.Name = gridColumn.AliasName;
                column.DataPropertyName = gridColumn.AliasName;
                column.HeaderText = gridColumn.Caption;
                column.ToolTipText = gridColumn.Hint;
                // A Hidden column is never shown, whatever its Visible flag says.
                column.Visible = gridColumn.Visible && gridColumn.GridColumnType != GridColumnType.Hidden;
                // A width of 5 or less counts as unset, so 0 gives 100 and 80 stays 80.
                column.Width = gridColumn.Width > 5 ? (int)gridColumn.Width : 100;
                // The view does not sort by itself. Sorting goes through ColumnHeaderMouseClick
                // and grid.Open, and ShowSortGlyph draws the arrow.
                column.SortMode = DataGridViewColumnSortMode.Programmatic;
                // The Tag links the column back to its GridColumn for formatting, widths, display
                // indexes and the check box click.
                column.Tag = gridColumn;
                if (gridColumn.IsNumeric || gridColumn.GridColumnType == GridColumnType.IntegerIfNotZero ||
                    gridColumn.GridColumnType == GridColumnType.CurrencyIfNotZero || gridColumn.GridColumnType == GridColumnType.Hours)
                {
                    column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
                else if (gridColumn.IsLogic)
                {
                    column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                }
                dataGridView.Columns.Add(column);
            }
        }

        /// <summary>
        /// Without saved column settings the columns are widened once to the texts of the first rows
        /// (at most 300 points); the user's widths are kept from then on. The texts are measured
        /// here, as Mono's DataGridViewColumn.GetPreferredWidth gives no width.
        /// </summary>
        private void FitColumns()
        {
            // With no rows, fitted stays false, so a later Bind tries again. Saved settings keep
            // their widths.
            if (fitted || IsClosed || grid.GridColumns.IsLoadSettings || dataGridView.Rows.Count == 0)
            {
                return;
            }
            fitted = true;
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (column.Visible && !(column is DataGridViewCheckBoxColumn))
                {
                    int width = 0;
                    // Only the first 50 rows are measured, with 10 scaled points of padding, a cap
                    // of 300 scaled points, and widening only. At scale 1, texts of 180 give 190,
                    // 400 gives 300, and a column already 200 wide that measures 150 stays 200.
                    for (int i = 0; i < Math.Min(dataGridView.Rows.Count, 50); i++)
                    {
                        string text = Convert.ToString(dataGridView.Rows[i].Cells[column.Index].FormattedValue);
                        width = Math.Max(width, TextRenderer.MeasureText(text, dataGridView.Font).Width + Schemas.Scale(10));
                    }
                    width = Math.Min(width, Schemas.Scale(300));
                    if (width > column.Width)
                    {
                        column.Width = width;
                    }
                }
            }
        }

        private void FitColumnsLater(object sender, EventArgs e)
        {
            // Unsubscribed first so the fit is queued only once.
            dataGridView.HandleCreated -= FitColumnsLater;
            dataGridView.BeginInvoke((Action)FitColumns);
        }

        private void ShowSortGlyph()
        {
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // Names equal AliasName, so the column named in grid.SortColumn gets the arrow for
                // SortDescending and every other column none.
                column.HeaderCell.SortGlyphDirection = column.Name == grid.SortColumn ? (grid.SortDescending ? SortOrder.Descending : SortOrder.Ascending) : SortOrder.None;
            }
        }

        /// <summary>
        /// The OnRefresh of the grid: its rows changed in place.
        /// </summary>
        private void RefreshData()
        {
            if (IsClosed)
            {
                return;
            }
            // The rows stay the same and only their values changed, so there is no rebind. The
            // colours are dropped, and the repaint runs CellFormatting again.
            rowColors.Clear();
            dataGridView.Invalidate();
        }

        private void StoreDisplayIndexes()
        {
            // Every column is written back, since moving one column shifts the display indexes of
            // others.
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (column.Tag is GridColumn gridColumn)
                {
                    gridColumn.DisplayIndex = column.DisplayIndex;
                }
            }
        }

        #endregion

        #region Selection

        private DataRow RowAt(int index)
        {
            // Null for an index out of range or a row not backed by a DataRowView.
            if (index < 0 || index >= dataGridView.Rows.Count)
            {
                return null;
            }
            return (dataGridView.Rows[index].DataBoundItem as DataRowView)?.Row;
        }

        /// <summary>
        /// The record id is the first column of the DataRow. The rows are scanned in view order,
        /// and -1 means the record is not shown.
        /// </summary>
        private int IndexOf(long id)
        {
            for (int i = 0; i < dataGridView.Rows.Count; i++)
            {
                DataRow dataRow = RowAt(i);
                if (dataRow != null && Utils.ToLong(dataRow[0]) == id)
                {
                    return i;
                }
            }
            return -1;
        }

        private void SelectRow(int index)
        {
            selecting = true;
            try
            {
                dataGridView.ClearSelection();
                DataGridViewRow row = dataGridView.Rows[index];
                // The current cell is set on the first visible cell, since the DataGridView does
                // not accept a hidden cell as current.
                DataGridViewCell cell = row.Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
                if (cell != null)
                {
                    dataGridView.CurrentCell = cell;
                }
                row.Selected = true;
                // The view scrolls only when it shows rows at all and the chosen row is off
                // screen.
                if (dataGridView.DisplayedRowCount(false) > 0 && !row.Displayed)
                {
                    dataGridView.FirstDisplayedScrollingRowIndex = index;
                }
            }
            finally
            {
                selecting = false;
            }
        }

        /// <summary>
        /// A right click selects the row under the mouse before the context menu opens.
        /// </summary>
        private void SelectRowAndUpdate(int index)
        {
            SelectRow(index);
            UpdateSelection(true);
        }

        /// <summary>
        /// After a bind: the record selected before, else the first row.
        /// </summary>
        private void RestoreSelection()
        {
            // Cleared first, so DataBindingComplete does not restore a second time. When the
            // record is gone, row 0 is selected; with no rows, Id becomes 0.
            pendingSelect = false;
            if (dataGridView.Rows.Count > 0)
            {
                int index = IndexOf(pendingId);
                SelectRow(index >= 0 ? index : 0);
            }
            UpdateSelection(true);
        }

        /// <summary>
        /// The OnSelect of the grid (its Id was set): shows that record. AfterSelect runs after this,
        /// so SelectedRows is brought up to date here and Id is not set again.
        /// </summary>
        private void SelectFromView()
        {
            // While selecting is set, this is the grid answering UpdateSelection's own setting of
            // Id, so nothing is done.
            if (selecting || binding || IsClosed)
            {
                return;
            }
            int index = IndexOf(grid.Id);
            if (index >= 0)
            {
                SelectRow(index);
            }
            // With setId false, the Id just set by the caller stays, even when that record is not
            // in the view.
            UpdateSelection(false);
        }

        /// <summary>
        /// Copies the selection into SelectedRows (the current row first), totals the selected rows
        /// and, with setId, sets Id to the first column of the current row (0 with none), which runs
        /// the view's OnSelect and AfterSelect.
        /// </summary>
        private void UpdateSelection(bool setId)
        {
            if (IsClosed)
            {
                return;
            }
            // The grid's own collection is cleared and refilled in place, never replaced.
            Collection<DataRow> selectedRows = grid.SelectedRows;
            selectedRows.Clear();
            DataGridViewRow current = dataGridView.CurrentRow;
            if (current != null && current.Selected && RowAt(current.Index) != null)
            {
                selectedRows.Add(RowAt(current.Index));
            }
            // The other selected rows follow in view order. With rows 2, 5 and 7 selected and 5
            // current, the list is 5, 2, 7.
            foreach (DataGridViewRow row in dataGridView.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index))
            {
                DataRow dataRow = RowAt(row.Index);
                if (row != current && dataRow != null)
                {
                    selectedRows.Add(dataRow);
                }
            }
            grid.GridSums.CalculateRows(selectedRows);
            if (setId)
            {
                // Setting Id runs the grid's OnSelect, and selecting makes SelectFromView return
                // at once.
                selecting = true;
                try
                {
                    // Id comes from the first column of the first selected row, which is the
                    // current row when it is selected.
                    grid.Id = selectedRows.Count > 0 ? Utils.ToLong(selectedRows[0][0]) : 0;
                }
                finally
                {
                    selecting = false;
                }
            }
            RefreshItems();
            ViewManagerSelect?.Invoke(this);
        }

        #endregion

        #region Formatting

        private void CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataRow dataRow = RowAt(e.RowIndex);
            GridColumn gridColumn = dataGridView.Columns[e.ColumnIndex].Tag as GridColumn;
            if (dataRow == null || gridColumn == null)
            {
                return;
            }
            // Colours are applied before the column check, so a coloured row is coloured in every
            // cell.
            Color[] colors = RowColors(dataRow);
            if (!colors[0].IsEmpty)
            {
                e.CellStyle.BackColor = colors[0];
            }
            if (!colors[1].IsEmpty)
            {
                e.CellStyle.ForeColor = colors[1];
                // The fore colour also holds while the row is selected. The back colour is not set
                // for the selection, so the selection highlight still shows.
                e.CellStyle.SelectionForeColor = colors[1];
            }
            if (!dataRow.Table.Columns.Contains(gridColumn.AliasName))
            {
                return;
            }
            if (gridColumn.IsLogic)
            {
                // A value from GetAttribute, when not null, takes precedence over the column's
                // value.
                e.Value = Utils.ToBool(grid.GetAttribute(dataRow, gridColumn.AliasName) ?? dataRow[gridColumn.AliasName]);
            }
            else
            {
                e.Value = ValueText(gridColumn, dataRow);
            }
            // Marks the value as final, so the view does not convert it any further.
            e.FormattingApplied = true;
        }

        /// <summary>
        /// The text of a cell: by the column type as the grid formats it (lists show the item text,
        /// numbers their decimals, dates the date), zeros hidden where the type says so, one line.
        /// </summary>
        private string ValueText(GridColumn gridColumn, DataRow dataRow)
        {
            object value = dataRow[gridColumn.AliasName];
            switch (gridColumn.GridColumnType)
            {
                case GridColumnType.IntegerIfNotZero:
                    // A zero shows as an empty cell: 0 gives "" and 12 gives "12".
                    return Utils.ToLong(value) == 0 ? "" : value.ToString();
                // Only a DateTime value is shown as a time; any other value goes to the default
                // case.
                case GridColumnType.Time when value is DateTime dateTime:
                    return dateTime.ToString("HH:mm");
                default:
                    // Line breaks become spaces, so "a\r\nb" shows as "a b" on one line.
                    return grid.RowValueAsString(dataRow, gridColumn.AliasName).Replace("\r\n", " ").Replace('\n', ' ');
            }
        }

        /// <summary>
        /// The colours SetRowColor gives the row (names such as "red" or "#RRGGBB"), kept until the
        /// next bind.
        /// </summary>
        private Color[] RowColors(DataRow dataRow)
        {
            if (!rowColors.TryGetValue(dataRow, out Color[] colors))
            {
                grid.SetRowColor(dataRow, out string backColor, out string foreColor);
                colors = new Color[] { ToColor(backColor), ToColor(foreColor) };
                rowColors[dataRow] = colors;
            }
            return colors;
        }

        private static Color ToColor(string name)
        {
            // An empty or null name gives Color.Empty, which CellFormatting treats as no colour.
            return string.IsNullOrEmpty(name) ? Color.Empty : ColorTranslator.FromHtml(name);
        }

        /// <summary>
        /// A CheckBox column is ticked by a click (the row's value becomes its opposite).
        /// </summary>
        private void CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataRow dataRow = RowAt(e.RowIndex);
            GridColumn gridColumn = e.ColumnIndex >= 0 ? dataGridView.Columns[e.ColumnIndex].Tag as GridColumn : null;
            // Only CheckBox columns change their value; other logic columns only show it.
            if (dataRow == null || gridColumn == null || gridColumn.GridColumnType != GridColumnType.CheckBox || !dataRow.Table.Columns.Contains(gridColumn.AliasName))
            {
                return;
            }
            bool value = !Utils.ToBool(dataRow[gridColumn.AliasName]);
            // A string column keeps its text form through ToBoolString, and any other column gets
            // a bool.
            if (dataRow.Table.Columns[gridColumn.AliasName].DataType == typeof(string))
            {
                dataRow[gridColumn.AliasName] = Utils.ToBoolString(value);
            }
            else
            {
                dataRow[gridColumn.AliasName] = value;
            }
            // Repainted so that the tick shows the new value.
            dataGridView.InvalidateRow(e.RowIndex);
        }

        #endregion

        #region Sorting and filtering

        /// <summary>
        /// A header click sorts by that column, a second click the other way: BeforeSort (which may
        /// do its own ordering, e.g. when the sort is locked), SortColumn/SortDescending, Open, AfterSort.
        /// </summary>
        private void ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || e.ColumnIndex < 0)
            {
                return;
            }
            string columnName = dataGridView.Columns[e.ColumnIndex].Name;
            // BeforeSort runs before the sort settings change, so it sees the previous column and
            // direction.
            grid.BeforeSort(columnName);
            // Clicking the same column again flips the direction; a new column always starts
            // ascending.
            if (grid.SortColumn == columnName)
            {
                grid.SortDescending = !grid.SortDescending;
            }
            else
            {
                grid.SortColumn = columnName;
                grid.SortDescending = false;
            }
            // The grid is reloaded in the new order, and its OnOpen rebinds the view before
            // AfterSort runs.
            grid.Open();
            grid.AfterSort();
        }

        /// <summary>
        /// Shows only the rows that have the pattern in one of their text columns (FilterPattern).
        /// </summary>
        public void Filter(string pattern)
        {
            // Null counts as no pattern. Without a table, the pattern is only stored, and the next
            // Bind applies it through ApplyFilter.
            grid.FilterPattern = pattern ?? "";
            if (grid.DataTable == null)
            {
                return;
            }
            binding = true;
            try
            {
                ApplyFilter();
            }
            finally
            {
                binding = false;
            }
            // If the current row was filtered out or is not selected, the first remaining row is
            // selected. When no row is left, UpdateSelection sets Id to 0.
            if (dataGridView.Rows.Count > 0 && (dataGridView.CurrentRow == null || !dataGridView.CurrentRow.Selected))
            {
                SelectRow(0);
            }
            UpdateSelection(true);
        }

        private void ApplyFilter()
        {
            DataTable dataTable = grid.DataTable;
            string filter = baseRowFilter ?? "";
            string pattern = grid.FilterPattern;
            grid.GridSums.Filtered = pattern != "";
            grid.GridSums.FilteredReset();
            if (pattern != "")
            {
                string like = "";
                foreach (char c in pattern)
                {
                    // Quotes are doubled, and *, %, [ and ] are put in brackets so LIKE reads them
                    // as plain characters. For example, 50% becomes 50[%] and O'Neil becomes
                    // O''Neil.
                    like += c == '\'' ? "''" : (c == '*' || c == '%' || c == '[' || c == ']') ? "[" + c + "]" : c.ToString();
                }
                List<string> conditions = new List<string>();
                foreach (GridColumn gridColumn in grid.GridColumns)
                {
                    // Only Text and LongText columns whose table column holds strings are
                    // searched.
                    if ((gridColumn.GridColumnType == GridColumnType.Text || gridColumn.GridColumnType == GridColumnType.LongText) &&
                        dataTable.Columns.Contains(gridColumn.AliasName) && dataTable.Columns[gridColumn.AliasName].DataType == typeof(string))
                    {
                        conditions.Add("[" + gridColumn.AliasName + "] LIKE '%" + like + "%'");
                    }
                }
                // With no such column the pattern matches nothing. With a base filter "Active = 1"
                // and a Name column, "ab" gives "(Active = 1) AND ([Name] LIKE '%ab%')".
                string patternFilter = conditions.Count > 0 ? string.Join(" OR ", conditions) : "FALSE";
                filter = filter == "" ? patternFilter : "(" + filter + ") AND (" + patternFilter + ")";
            }
            // RowFilter is set only when it changes, so an unchanged filter does not rebuild the
            // view.
            if (dataTable.DefaultView.RowFilter != filter)
            {
                dataTable.DefaultView.RowFilter = filter;
            }
            if (pattern != "")
            {
                // Filtered sums are taken over the rows still shown. A sum with its own Where
                // condition counts only the rows that match it among those shown.
                List<DataRow> visibleRows = dataTable.DefaultView.Cast<DataRowView>().Select(r => r.Row).ToList();
                foreach (GridSum gridSum in grid.GridSums)
                {
                    if (gridSum.ColumnName != "" && dataTable.Columns.Contains(gridSum.ColumnName))
                    {
                        IEnumerable<DataRow> rows = string.IsNullOrWhiteSpace(gridSum.Where) ? visibleRows : dataTable.Select(gridSum.Where).Intersect(visibleRows);
                        gridSum.FilteredValue = rows.Sum(r => Utils.ToDecimal(r[gridSum.ColumnName]));
                    }
                }
            }
        }

        #endregion
    }
}
