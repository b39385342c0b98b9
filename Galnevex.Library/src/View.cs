/*
 * Provides the shared list behaviour that concrete views build on, plus two small grids that show
 * data built in memory. Filter conditions live in 32 string slots that the Where property joins
 * with AND, and the FilterId setter writes slot 15 from TableName and MasterTableName. Setting Id
 * fires the OnSelect delegate and the AfterSelect hook, while Delete and Paste change data and
 * then call Open so the subclass reloads. Display text goes from RowValueAsString through
 * GetAttribute, which reads an XML attribute value when attributes are enabled, into
 * ValueAsString, which formats by the matching Details column. GridViewSummary and GridViewValues
 * each build an XML document with XMLBuilder and assign it to Stream instead of using a list
 * query, and the two editor classes place them as a section.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Text;
using System.Timers;

namespace Galnevex.Library
{
    /// <summary>
    /// Base for a browsable list. It holds query parts, selection, detail columns, options, print
    /// entries and the permission flags.
    /// </summary>
    public class View : Base
    {
        /// <summary>
        /// The loaded rows. A null table means nothing is open: Active reports false, Row returns
        /// null and VisibleRows returns an empty collection.
        /// </summary>
        private DataTable dataTable;
        /// <summary>
        /// Query text for the list. SetQuery replaces its content, and the SQL setter can swap in a
        /// different builder object.
        /// </summary>
        private StringBuilder sql;
        /// <summary>
        /// When FileName is non-empty or Stream is set, Delete works on the in-memory table instead
        /// of calling the database.
        /// </summary>
        private string fileName;
        private Stream stream;
        private GridPreview gridPreview;
        private GridColumns gridColumnsDetails;
        private GridInformations gridInformations;
        private PrintItems printItems;
        private Options options;
        private string tableName;
        private string masterTableName;
        /// <summary>
        /// Fixed array of filter slots. SetWhere indexes it directly, so an index outside 0 to 31
        /// throws, and each slot must hold a non-null string because the Where getter reads its
        /// Length.
        /// </summary>
        private string[] where;
        private string groupBy;
        /// <summary>
        /// Current record id. It is written through Id, whose setter also runs the selection hooks.
        /// </summary>
        private long identity;
        private long filterId;
        /// <summary>
        /// Editor type. While it is null, IsInsert and IsUpdate report false whatever their flags
        /// hold.
        /// </summary>
        private Type editor;
        private bool isReadOnly;
        private bool isInsert;
        private bool isUpdate;
        private bool isDelete;
        private bool isPrint;
        private bool isSelectAll;
        private bool isPaste;
        private bool isSettings;
        private bool isViewSummary;
        private string imageFileName;
        private string subTitle;
        private EventDelegate onOpen;
        private EventDelegate onRefresh;
        private EventDelegate onSelect;
        private EventDelegate onInformation;
        private string textClipboard;
        /// <summary>
        /// Selected rows in selection order. The first entry is what Row returns, and Cut, Copy,
        /// Delete and SelectedRowsIds all read this collection.
        /// </summary>
        private Collection<DataRow> selectedRows;
        private string filterPattern;
        /// <summary>
        /// Holds only the timer from the latest SetTimer call.
        /// </summary>
        private Timer timer;
        private bool isAttributes;
        /// <summary>
        /// Attribute definition rows loaded by EnableAttributes. Each row supplies one ATTR_ detail
        /// column.
        /// </summary>
        private DataTable attributes;

        public View()
            : base()
        {
            where = new string[32];
            // Fills every slot with "" so the Where getter can read each slot's Length. A slot
            // left null would make that getter throw.
            ClearWhere();
            sql = new StringBuilder();
            // Starts as "" rather than null because Delete reads FileName.Length to decide between
            // memory and database.
            fileName = "";
            subTitle = "";
            filterPattern = "";
            options = new Options();
            gridPreview = new GridPreview();
            gridColumnsDetails = new GridColumns();
            // Name comes from the Base constructor, so this is the type's short name plus
            // ".Details".
            gridColumnsDetails.Name = Name + ".Details";
            gridInformations = new GridInformations();
            printItems = new PrintItems();
            // Editing permissions start enabled, so a subclass switches off what it does not
            // allow. Insert and update still need an Editor type to report true.
            isInsert = true;
            isUpdate = true;
            isDelete = true;
            isViewSummary = false;
            isPrint = true;
            isPaste = true;
            isSelectAll = true;
            isSettings = true;
            isAttributes = false;
            // An empty selection makes Row return null and SelectedCount 0 until the grid fills
            // it.
            selectedRows = new Collection<DataRow>();
        }

        /// <summary>
        /// Only the details columns have stored settings here. The null check is needed because the
        /// Details setter accepts null.
        /// </summary>
        public virtual void LoadSettings()
        {
            if (gridColumnsDetails != null)
            {
                gridColumnsDetails.LoadSettings();
            }
        }

        /// <summary>
        /// Mirrors LoadSettings: only the details columns are written, and a null Details is
        /// skipped.
        /// </summary>
        public virtual void SaveSettings()
        {
            if (gridColumnsDetails != null)
            {
                gridColumnsDetails.SaveSettings();
            }
        }

        /// <summary>
        /// Reshapes the grid into a preview of this view before adding it, so the grid is changed
        /// in place and should not be shared with another view.
        /// </summary>
        public void AddGridPreview(Grid grid, string subTitle = "")
        {
            // Prefixing with this view's name keeps a preview grid's stored settings apart from
            // the same grid used elsewhere.
            grid.Name = Name + "." + grid.Name + ".Preview";
            grid.GridColumns.Name = Name + "." + grid.GridColumns.Name + ".Preview";
            // Copies TableName at this moment, so the view's TableName must be set before previews
            // are added. A later change does not reach the grid.
            grid.MasterTableName = TableName;
            if (subTitle != "")
            {
                // The subtitle is replaced only when one is given. An empty argument keeps
                // whatever the grid already had.
                grid.subTitle = subTitle;
            }
            // Previews show no totals, previews of their own, or details.
            grid.GridSums.Enabled = false;
            grid.Preview.Clear();
            grid.Details = null;
            gridPreview.Add(grid);
        }

        public void AddGridPreviewAttachments(string subTitle = "")
        {
            // Shorthand for a preview of attachments. It goes through the same renaming and
            // stripping as any other preview grid.
            AddGridPreview(new GridAttachment(), subTitle);
        }

        public virtual void AddDetail(string caption, string columnName, GridColumnType gridColumnType = GridColumnType.Text)
        {
            // Adds a plain detail column. Details must not be null here, since Add is called on it
            // directly.
            Details.Add(new GridColumn(caption, columnName, gridColumnType));
        }

        public virtual void AddDetail(string caption, string columnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text)
        {
            Details.Add(new GridColumn(caption, columnName, joinTableName, gridColumnType));
        }

        /// <summary>
        /// The variant for a column whose value is an SQL expression. It always builds the column
        /// with 0 as the first argument, and EnableAttributes uses it with the expression "''".
        /// </summary>
        public virtual void AddDetail(int a, string caption, string sql, string columnName, GridColumnType gridColumnType = GridColumnType.Text)
        {
            Details.Add(new GridColumn(0, caption, sql, columnName, gridColumnType));
        }

        public virtual void AddDetail(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems)
        {
            Details.Add(new GridColumn(caption, columnName, dataFieldListItems));
        }

        /// <summary>
        /// Stores the entry first and then raises the OnInformation delegate, so its handler
        /// already sees the new value. Nothing is raised when no delegate is set.
        /// </summary>
        public virtual void SetInformation(string text, string value, string imageFileName = "")
        {
            gridInformations.Set(text, value, imageFileName);
            if (onInformation != null)
            {
                OnInformation();
            }
        }

        /// <summary>
        /// Options created from a type get this view as Parent, so the action they open can reach
        /// the view.
        /// </summary>
        public virtual Option AddOption(Type type, OptionActions optionAction, string text, string imageFileName = "", string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
        {
            Option option = options.Add(type, optionAction, text, imageFileName, description, shortCut, toolTip, isContext);
            option.Parent = this;
            return option;
        }

        /// <summary>
        /// The click-handler variant returns the option without setting its Parent.
        /// </summary>
        public virtual Option AddOption(EventHandler onClick, string text, string imageFileName = "", string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
        {
            return options.Add(onClick, text, imageFileName, description, shortCut, toolTip, isContext);
        }

        /// <summary>
        /// Every option in the group gets this view as Parent before the group is added as one
        /// entry. The parameter hides the field, hence this.options.
        /// </summary>
        public virtual Option AddOption(Options options, string text, string imageFileName = "", string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
        {
            foreach (Option option in options)
            {
                option.Parent = this;
            }
            return this.options.Add(options, text, imageFileName, description, shortCut, toolTip, isContext);
        }

        /// <summary>
        /// Skips a second separator in a row. Options must not be empty here, since the last item
        /// is read straight by index.
        /// </summary>
        public virtual void AddOptionSeparator()
        {
            // Throws when no option exists yet, because Count - 1 is then -1.
            if (!options[options.Count - 1].IsSeparator)
            {
                options.AddSeparator();
            }
        }

        /// <summary>
        /// Registers a print by module type. The isMain and isLandscape flags are passed through to
        /// PrintItems unchanged.
        /// </summary>
        public virtual void AddPrint(string title, Type printModuleType, bool isMain = false, bool isLandscape = false)
        {
            printItems.Add(title, printModuleType, isMain, isLandscape);
        }

        /// <summary>
        /// Same as the type variant, but the print is created by the given delegate.
        /// </summary>
        public virtual void AddPrint(string title, CreatePrintDelegate createPrintDelegate, bool isMain = false, bool isLandscape = false)
        {
            printItems.Add(title, createPrintDelegate, isMain, isLandscape);
        }

        public virtual void AddPrint(PrintItem printItem, bool isMain = false)
        {
            printItems.Add(printItem, isMain);
        }

        public virtual void AddPrintSeparator()
        {
            // Adds a divider to the print list, without the duplicate check that
            // AddOptionSeparator does.
            printItems.AddSeparator();
        }

        /// <summary>
        /// Empty hook that subclasses fill to load data. Delete and Paste call it to reload after
        /// changing records.
        /// </summary>
        public virtual void Open()
        {
        }

        public virtual void SaveData()
        {
        }

        /// <summary>
        /// A file or stream source deletes only the row whose first column equals Id, in memory. A
        /// database source deletes Id alone when at most one row is selected. Otherwise it deletes
        /// each selected row's first column value inside one transaction.
        /// </summary>
        public virtual void Delete()
        {
            // Any failure below, including the one rethrown after a rollback, is caught and shown
            // as one fixed message, whatever its cause. AfterDelete and Open still run afterwards.
            try
            {
                // A file or stream source has no database table to delete from, so the change is
                // made only in the loaded DataTable.
                if ((FileName.Length > 0) || (Stream != null))
                {
                    // Matches on the first column by name. Delete marks each matching row as
                    // deleted in the table, and nothing here writes the table back to the file or
                    // stream.
                    foreach (DataRow dataRow in dataTable.Select(DataFunctions.WhereEquals(dataTable.Columns[0].ColumnName, Id)))
                    {
                        dataRow.Delete();
                    }
                }
                else
                {
                    // With zero or one selected row it deletes by Id rather than by the selected
                    // row, so the current record is used even when nothing is selected.
                    if (SelectedCount <= 1)
                    {
                        DataBase.DeleteCascade(tableName, Id);
                    }
                    else
                    {
                        // Several deletions share one transaction, so either every selected row
                        // goes or none does.
                        DataBase.BeginTransaction();
                        try
                        {
                            foreach (DataRow dataRow in selectedRows)
                            {
                                // The first column of each selected row is taken as its id. With
                                // rows 4 and 9 selected, DeleteCascade runs for 4, then for 9.
                                DataBase.DeleteCascade(tableName, Utils.ToLong(dataRow[0]));
                            }
                            DataBase.Commit();
                        }
                        catch (Exception)
                        {
                            // Rolls back before rethrowing, so the outer catch shows the message
                            // with no partial deletion left in the database.
                            DataBase.Rollback();
                            throw;
                        }
                    }
                }
            }
            catch (Exception)
            {
                Controller.Error("Nie można usunąć wpisu ponieważ jest on powiązany z innymi wpisami.");
            }

            // Runs after the try block, so it is called whether or not the deletion succeeded.
            AfterDelete();
            Open();
        }

        /// <summary>
        /// Empty hook called by Cut and Copy after the rows are placed on the clipboard, for
        /// subclasses that also put text there.
        /// </summary>
        public virtual void CopyToTextClipboard()
        {
        }

        public virtual void Cut()
        {
            // Hands the table name with the live selection to Clipboard, so the rows selected at
            // this moment are the ones cut.
            Clipboard.Cut(TableName, selectedRows);
            CopyToTextClipboard();
        }

        public virtual void Copy()
        {
            Clipboard.Copy(TableName, selectedRows);
            CopyToTextClipboard();
        }

        public virtual void Paste()
        {
            // Null means nothing was pasted. In that case the view is neither reloaded nor
            // re-selected.
            Collection<long> identities = Clipboard.Paste(TableName, MasterTableName, FilterId, "");
            if (identities != null)
            {
                // The hook gets the new ids before Open reloads the list.
                AfterPaste(identities);
                Open();
                // Set after Open so the reload does not lose the selection of the last pasted
                // record.
                Id = Clipboard.LastInsertedId;
            }
        }

        public void SetQuery(string sql)
        {
            // Clears and then appends a line, so SQL holds exactly this text followed by a
            // newline.
            SQL.Clear();
            SQL.AppendLine(sql);
        }

        /// <summary>
        /// Each call creates and starts a new timer and replaces the field. The earlier timer is
        /// not stopped here.
        /// </summary>
        public void SetTimer(double interval, ElapsedEventHandler elapsedEventHandler)
        {
            timer = new Timer();
            timer.Interval = interval;
            // System.Timers.Timer raises Elapsed on a thread-pool thread unless a
            // SynchronizingObject is set, so the handler does not run on the thread that created
            // the timer.
            timer.Elapsed += elapsedEventHandler;
            timer.Start();
        }

        /// <summary>
        /// True once a DataTable has been assigned, whether or not it has any rows.
        /// </summary>
        public bool Active
        {
            get
            {
                return dataTable != null;
            }
        }

        public DataTable DataTable
        {
            get
            {
                return dataTable;
            }
            set
            {
                dataTable = value;
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        public Stream Stream
        {
            get
            {
                return stream;
            }
            set
            {
                stream = value;
            }
        }

        public string TableName
        {
            get
            {
                return tableName;
            }
            set
            {
                tableName = value;
            }
        }

        public string MasterTableName
        {
            get
            {
                return masterTableName;
            }
            set
            {
                masterTableName = value;
            }
        }

        public void ClearWhere()
        {
            // Resets every slot, including slot 15 written by FilterId, so the list filter is lost
            // as well.
            for (int i = 0; i < where.Length; i++)
            {
                where[i] = "";
            }
        }

        public void SetWhere(int index, string where)
        {
            // The parameter hides the field, so this.where is the slot array. The value replaces
            // whatever the slot held.
            this.where[index] = where;
        }

        /// <summary>
        /// Joins the non-empty slots with " AND ", so {"A=1", "", "B=2"} gives "A=1 AND B=2". When
        /// every slot is empty the result is "".
        /// </summary>
        public string Where
        {
            get
            {
                string result = "";

                for (int i = 0; i < where.Length; i++)
                {
                    // The separator is added only when there is text before it and the slot itself
                    // has text, so empty slots leave no stray AND.
                    if ((result.Length > 0) && (where[i].Length > 0))
                    {
                        result += " AND ";
                    }
                    result += where[i];
                }

                return result;
            }
        }

        public string GroupBy
        {
            get
            {
                return groupBy;
            }
            set
            {
                groupBy = value;
            }
        }

        public long Id
        {
            get
            {
                return this.identity;
            }
            // Setting Id always fires OnSelect, when one is set, and then AfterSelect, even if the
            // value did not change.
            set
            {
                // The new value is stored before the hooks run, so OnSelect and AfterSelect read
                // the new Id.
                this.identity = value;
                if (onSelect != null)
                {
                    OnSelect();
                }
                AfterSelect();
            }
        }

        public long FilterId
        {
            get
            {
                return filterId;
            }
            set
            {
                filterId = value;
                // Builds "alias." plus the identity condition of the master table and stores it in
                // slot 15. The setter reads TableName and MasterTableName, so both should be set
                // before FilterId.
                SetWhere(15, DataFunctions.Alias(TableName) + "." + DataFunctions.WhereIdentity(MasterTableName, filterId));
            }
        }

        public virtual string SubTitle
        {
            get
            {
                return subTitle;
            }
            set
            {
                subTitle = value;
            }
        }

        public Type Editor
        {
            get
            {
                return editor;
            }
            set
            {
                editor = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            // A single switch that turns off insert, update, delete and paste together. Setting
            // false turns them all back on.
            set
            {
                isReadOnly = value;
                // IsPrint, IsSelectAll and IsSettings are left as they were.
                isInsert = !value;
                isUpdate = !value;
                isDelete = !value;
                isPaste = !value;
            }
        }

        public bool IsInsert
        {
            get
            {
                // Insert and update also need an editor type, whatever the flag says.
                return isInsert && (editor != null);
            }
            set
            {
                isInsert = value;
            }
        }

        public bool IsUpdate
        {
            get
            {
                // Like IsInsert, update is reported only when an editor type exists.
                return isUpdate && (editor != null);
            }
            set
            {
                isUpdate = value;
            }
        }

        public bool IsDelete
        {
            get
            {
                // Unlike insert and update, delete needs no editor type.
                return isDelete;
            }
            set
            {
                isDelete = value;
            }
        }

        public bool IsPrint
        {
            get
            {
                return isPrint;
            }
            set
            {
                isPrint = value;
            }
        }

        public bool IsViewSummary
        {
            get
            {
                return isViewSummary;
            }
            set
            {
                isViewSummary = value;
            }
        }

        public bool IsPaste
        {
            get
            {
                return isPaste;
            }
            set
            {
                isPaste = value;
            }
        }

        public bool IsSelectAll
        {
            get
            {
                return isSelectAll;
            }
            set
            {
                isSelectAll = value;
            }
        }

        public bool IsSettings
        {
            get
            {
                return isSettings;
            }
            set
            {
                isSettings = value;
            }
        }

        public EventDelegate OnOpen
        {
            get
            {
                return onOpen;
            }
            set
            {
                onOpen = value;
            }
        }

        public EventDelegate OnRefresh
        {
            get
            {
                return onRefresh;
            }
            set
            {
                onRefresh = value;
            }
        }

        public EventDelegate OnSelect
        {
            get
            {
                return onSelect;
            }
            set
            {
                onSelect = value;
            }
        }

        public EventDelegate OnInformation
        {
            get
            {
                return onInformation;
            }
            set
            {
                onInformation = value;
            }
        }

        /// <summary>
        /// Read-only: the list itself cannot be replaced, so options are added through AddOption
        /// and AddOptionSeparator.
        /// </summary>
        public Options Options
        {
            get
            {
                return options;
            }
        }

        public PrintItems PrintItems
        {
            get
            {
                return printItems;
            }
        }

        public GridPreview Preview
        {
            get
            {
                return gridPreview;
            }
        }

        public GridInformations Informations
        {
            get
            {
                return gridInformations;
            }
        }

        /// <summary>
        /// The setter accepts null, which LoadSettings and SaveSettings allow for, but AddDetail
        /// and RowValueAsString use the collection without a check.
        /// </summary>
        public GridColumns Details
        {
            get
            {
                return gridColumnsDetails;
            }
            set
            {
                gridColumnsDetails = value;
            }
        }

        public string TextClipboard
        {
            get
            {
                return textClipboard;
            }
            set
            {
                textClipboard = value;
            }
        }

        /// <summary>
        /// The current row is the first selected one. It is null when no data is loaded or nothing
        /// is selected.
        /// </summary>
        public DataRow Row
        {
            get
            {
                if (dataTable == null)
                {
                    return null;
                }
                // Only the first selected row counts, so with several rows selected Row and
                // RowValueAsString(columnName) see just the first.
                if (selectedRows.Count > 0)
                {
                    return selectedRows[0];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Throws when no data is loaded, unlike Row and VisibleRows.
        /// </summary>
        public int Count
        {
            get
            {
                // Rows.Count includes rows marked deleted by Delete on a file or stream source
                // until changes are accepted.
                return dataTable.Rows.Count;
            }
        }

        public Collection<DataRow> SelectedRows
        {
            get
            {
                // Returns the live collection, not a copy, so changes made by a caller affect Row,
                // SelectedCount and Delete.
                return selectedRows;
            }
        }

        /// <summary>
        /// Rows in the order and filter of the default view, meaning what the list shows, not the
        /// whole table.
        /// </summary>
        public Collection<DataRow> VisibleRows
        {
            get
            {
                // A new collection is built on each call, so changing it does not affect the table
                // or its view.
                Collection<DataRow> filteredDataRows = new Collection<DataRow>();

                if (dataTable != null)
                {
                    foreach (DataRowView dataRowView in dataTable.DefaultView)
                    {
                        filteredDataRows.Add(dataRowView.Row);
                    }
                }
                return filteredDataRows;
            }
        }

        /// <summary>
        /// The first-column values of the selected rows, joined with ", ", for example "4, 9, 12".
        /// </summary>
        public string SelectedRowsIds
        {
            get
            {
                string result = "";

                foreach (DataRow dataRow in SelectedRows)
                {
                    if (result.Length > 0)
                    {
                        result += ", ";
                    }
                    // Takes the first column by position. A DBNull value adds an empty entry, as
                    // in "4, , 12".
                    result += dataRow[0].ToString();
                }

                return result;
            }
        }

        public int SelectedCount
        {
            get
            {
                return selectedRows.Count;
            }
        }

        public string ImageFileName
        {
            get
            {
                return imageFileName;
            }
            set
            {
                imageFileName = value;
            }
        }

        public StringBuilder SQL
        {
            get
            {
                return sql;
            }
            set
            {
                // Replacing the builder discards what SetQuery wrote into the old one.
                sql = value;
            }
        }

        public string FilterPattern
        {
            get
            {
                return filterPattern;
            }
            set
            {
                filterPattern = value;
            }
        }

        /// <summary>
        /// Attribute columns are named "ATTR_" plus an id. The value is read from the XML tag "A"
        /// plus that id in the ATTRIBUTES text, so "ATTR_7" reads tag "A7". It returns null for
        /// other columns or when attributes are off, which callers take as "use the column itself".
        /// </summary>
        public string GetAttribute(string values, string columnName)
        {
            // IndexOf equal to 0 means the column name starts with "ATTR_".
            if (IsAttributes && columnName.IndexOf("ATTR_") == 0)
            {
                // Skips the five characters of "ATTR_", so "ATTR_12" leaves "12" and the tag read
                // is "A12".
                string id_atribbute = columnName.Substring(5);
                return Utils.GetXMLTag(values, $"A{id_atribbute}", true);
            }
            else
            {
                return null;
            }
        }

        public string GetAttribute(DataRow dataRow, string columnName)
        {
            if (IsAttributes)
            {
                // Needs an ATTRIBUTES column in the row, which EnableAttributes provides as a
                // hidden detail. The name check happens in the text overload, so any column name
                // may be passed here.
                return GetAttribute(dataRow["ATTRIBUTES"].ToString(), columnName);
            }
            else
            {
                return null;
            }
        }

        public string GetAttribute(DataRowView dataRowView, string columnName)
        {
            if (IsAttributes)
            {
                // Same as the DataRow overload, reading the ATTRIBUTES text through the row view.
                return GetAttribute(dataRowView["ATTRIBUTES"].ToString(), columnName);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Formats a value for display by the column type. It returns "" when no column is known.
        /// The List, Date, DateTime and default branches call value.ToString(), so a null value
        /// throws there.
        /// </summary>
        public string ValueAsString(object value, GridColumn gridColumn)
        {
            if (gridColumn == null)
            {
                return "";
            }

            // List columns show the matching item's text rather than the stored key.
            if (gridColumn.GridColumnType == GridColumnType.List)
            {
                foreach (DataFieldListItem dataFieldListItem in gridColumn.DataFieldListItems)
                {
                    // The stored key is matched as text. An unmatched key shows as "".
                    if (dataFieldListItem.Key == value.ToString())
                    {
                        return dataFieldListItem.ToString();
                    }
                }
                return "";
            }
            else if (gridColumn.GridColumnType == GridColumnType.Boolean)
            {
                // Boolean values show as the fixed words "Tak" and "Nie" rather than true or
                // false.
                if (Utils.ToBool(value))
                {
                    return "Tak";
                }
                else
                {
                    return "Nie";
                }
            }
            else if (gridColumn.GridColumnType == GridColumnType.Float0)
            {
                // Float0 to Float9 pass 0 to 9 as the second argument to ToFloatString, one branch
                // per count.
                return Utils.ToFloatString(value, 0);
            }
            else if (gridColumn.GridColumnType == GridColumnType.Float1)
            {
                return Utils.ToFloatString(value, 1);
            }
            else if (gridColumn.GridColumnType == GridColumnType.Float2)
            {
                return Utils.ToFloatString(value, 2);
            }
            else if (gridColumn.GridColumnType == GridColumnType.Float3)
            {
                return Utils.ToFloatString(value, 3);
            }
            else if (gridColumn.GridColumnType == GridColumnType.Float4)
            {
                return Utils.ToFloatString(value, 4);
            }
            else if (gridColumn.GridColumnType == GridColumnType.Float5)
            {
                return Utils.ToFloatString(value, 5);
            }
            else if (gridColumn.GridColumnType == GridColumnType.Float6)
            {
                return Utils.ToFloatString(value, 6);
            }
            else if (gridColumn.GridColumnType == GridColumnType.Float7)
            {
                return Utils.ToFloatString(value, 7);
            }
            else if (gridColumn.GridColumnType == GridColumnType.Float8)
            {
                return Utils.ToFloatString(value, 8);
            }
            else if (gridColumn.GridColumnType == GridColumnType.Float9)
            {
                return Utils.ToFloatString(value, 9);
            }
            else if (gridColumn.GridColumnType == GridColumnType.Currency)
            {
                // Currency uses two as the second argument, whatever the value holds.
                return Utils.ToCurrencyString(value, 2);
            }
            else if (gridColumn.GridColumnType == GridColumnType.CurrencyIfNotZero)
            {
                // A zero amount shows as empty text, so lists with many zero entries stay
                // readable.
                if (Utils.ToDecimal(value) != decimal.Zero)
                {
                    return Utils.ToCurrencyString(value, 2);
                }
                else
                {
                    return "";
                }
            }
            else if (gridColumn.GridColumnType == GridColumnType.Hours || gridColumn.GridColumnType == GridColumnType.Time && int.TryParse(value.ToString(), out _))
            {
                // Every Hours value reaches this branch, but a Time value does so only when its
                // text parses as an int, because && binds tighter than ||. A Time value such as
                // "08:30" falls through to the final ToString branch.
                if ((value != DBNull.Value) && (value != null))
                {
                    // The value counts minutes, so 135 shows as "02:15", also in a Time column that
                    // holds a number. The hours are padded to two digits and are not wrapped at 24.
                    int hours = Utils.ToInt(value) / 60;
                    int minutes = Utils.ToInt(value) % 60;
                    return Utils.IntToStringLeadingZeros(hours, 2) + ":" + Utils.IntToStringLeadingZeros(minutes, 2);
                }
                else
                {
                    return "";
                }
            }
            else if (gridColumn.GridColumnType == GridColumnType.Date)
            {
                // DBNull.ToString() gives "", so a database null shows as empty text instead of
                // being parsed as a date.
                if (value.ToString() != "")
                {
                    return Utils.ToDateString(value);
                }
                else
                {
                    return "";
                }
            }
            else if (gridColumn.GridColumnType == GridColumnType.DateTime)
            {
                if (value.ToString() != "")
                {
                    return Utils.ToDateTimeString(value);
                }
                else
                {
                    return "";
                }
            }
            else
            {
                // Text, Integer and any type not listed above show the value's own ToString().
                return value.ToString();
            }
        }

        public virtual string RowValueAsString(DataRow dataRow, string columnName)
        {
            // A column the row does not have gives "" rather than throwing, so callers can ask for
            // any detail name.
            if (dataRow.Table.Columns.Contains(columnName))
            {
                // An attribute value takes precedence over the column's own value. Attribute
                // columns come from EnableAttributes, which adds them as details with the SQL text
                // "''", so the row column itself holds nothing useful.
                string attribute = GetAttribute(dataRow, columnName);
                if (attribute != null)
                {
                    // ValueAsString returns "" whenever the looked-up column is null.
                    return ValueAsString(attribute, gridColumnsDetails[columnName]);
                }
                else
                {
                    return ValueAsString(dataRow[columnName], gridColumnsDetails[columnName]);
                }
            }
            else
            {
                return "";
            }
        }

        public virtual string RowValueAsString(DataRowView dataRowView, string columnName)
        {
            // Checks the underlying table's columns, since a DataRowView has no column list of its
            // own.
            if (dataRowView.DataView.Table.Columns.Contains(columnName))
            {
                string attribute = GetAttribute(dataRowView, columnName);
                if (attribute != null)
                {
                    return ValueAsString(attribute, gridColumnsDetails[columnName]);
                }
                else
                {
                    return ValueAsString(dataRowView[columnName], gridColumnsDetails[columnName]);
                }
            }
            else
            {
                return "";
            }
        }

        public string RowValueAsString(string columnName)
        {
            if (Row != null)
            {
                // Formats the first selected row. With nothing selected, or no data loaded, the
                // result is "".
                return RowValueAsString(Row, columnName);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Matches on the numeric Id, unlike the List branch of ValueAsString, which compares the
        /// text Key. It returns null, not "", when no item matches.
        /// </summary>
        public string GetDataFieldListItemValue(Collection<DataFieldListItem> dataFieldListItems, long id)
        {
            foreach (DataFieldListItem dataFieldListItem in dataFieldListItems)
            {
                if (dataFieldListItem.Id == id)
                {
                    return dataFieldListItem.ToString();
                }
            }

            return null;
        }

        public virtual void CreatePrint(PrintManager printManager)
        {
        }

        /// <summary>
        /// Called by the Id setter on every assignment, after OnSelect.
        /// </summary>
        public virtual void AfterSelect()
        {
        }

        public virtual void BeforeOpen()
        {
        }

        public virtual void AfterOpen()
        {
        }

        public virtual void BeforeSort(string columnName)
        {
        }

        public virtual void AfterSort()
        {
        }

        /// <summary>
        /// Called by Delete after each attempt, including one that failed and showed the error
        /// message.
        /// </summary>
        public virtual void AfterDelete()
        {
        }

        public virtual void AfterPaste(Collection<long> identities)
        {
        }

        /// <summary>
        /// Adds entries only with a multi-database license. The user entry is added only when more
        /// than one user context exists, and each entry may raise OnInformation separately.
        /// </summary>
        public virtual void SetInformation()
        {
            if (License.IsMultiDataBase)
            {
                SetInformation("Identyfikator firmy", DataBaseManager.CurrentDataBase.Name, "database.png");
                if (UserContext.Count > 1)
                {
                    SetInformation("Użytkownik", UserContext.Login, "user.png");
                }
            }
        }

        /// <summary>
        /// TableName must be set first, since it picks which attribute definitions are loaded.
        /// Single quotes are doubled so the name can sit inside the SQL literal.
        /// </summary>
        public virtual void EnableAttributes()
        {
            // The flag is set first, since GetAttribute returns null while it is off.
            IsAttributes = true;
            // The hidden ATTRIBUTES column brings each row's XML attribute text into the data,
            // where GetAttribute reads it.
            AddDetail("Atrybuty", "ATTRIBUTES", GridColumnType.Hidden);

            // A null TableName becomes "", which matches no definition rows.
            string tableNameLiteral = (TableName ?? "").Replace("'", "''");
            Attributes = DataBase.Select("*", "_ATTRIBUTE", "VISIBLE = TRUE AND TABLE_NAME = '" + tableNameLiteral + "'", "", "", 0, 0);
            foreach (DataRow dataRow in Attributes.Rows)
            {
                // Each visible definition becomes a detail named "ATTR_" plus its id, which is the
                // form GetAttribute looks for. The "''" expression makes the query return empty
                // text, and the real value comes from the XML.
                AddDetail(0, dataRow["IDENTYFIER"].ToString(), "''", "ATTR_" + dataRow["ID__ATTRIBUTE"], AttributeType.GetGridColumnType(dataRow["DATA_TYPE"]));
            }

        }

        public DataTable Attributes
        {
            get
            {
                return attributes;
            }
            set
            {
                attributes = value;
            }
        }

        public bool IsAttributes
        {
            get
            {
                return isAttributes;
            }
            set
            {
                isAttributes = value;
            }
        }
    }

    /// <summary>
    /// A read-only list with one row per numeric column, holding its total over the rows currently
    /// shown in the grid, plus a final row with the count of those rows.
    /// </summary>
    public class GridViewSummary : Grid
    {
        public GridViewSummary(Grid grid)
            : base()
        {
            // The same "Column" string is used below as the element name of each row in the XML.
            TableName = "Column";
            Title = "Podsumowanie wartości";
            ImageFileName = "calculator.png";
            AddColumn("Nazwa kolumny", "Caption", GridColumnType.Text);
            // Both values go into a Currency column. Sums are written as already formatted
            // strings, while the row count is written as a number.
            AddColumn("Wartość", "Value", GridColumnType.Currency);
            XMLBuilder xMLBuilder = new XMLBuilder();
            xMLBuilder.Open("_Sums");
            foreach (GridColumn gridColumn in grid.GridColumns)
            {
                // Sums numeric columns whose caption carries a unit, except the exchange-rate
                // column. ILOSC is added only for the named grid.
                if (((gridColumn.IsNumeric && Utils.IsUnit(gridColumn.Caption)) && (gridColumn.Caption != "Kurs walutowy [zł]")) ||
                    ((gridColumn.ColumnName == "ILOSC") && (grid.Name == "BrowserZestawieniePozycji")))
                {
                    // The total is a double and is reset for each column that qualifies.
                    double value = 0;
                    // Walks the default view, so totals follow the user's current filter and not
                    // the full table.
                    foreach (DataRowView dataRowView in grid.DataTable.DefaultView)
                    {
                        value += Utils.ToDouble(dataRowView[gridColumn.AliasName]);
                    }
                    xMLBuilder.Open("Column");
                    xMLBuilder.Add("Caption", gridColumn.Caption);
                    xMLBuilder.Add2("Value", Utils.ToCurrencyString(value, 2));
                    xMLBuilder.Close("Column");
                }
            }
            xMLBuilder.Open("Column");
            xMLBuilder.Add("Caption", "Liczba podsumowanych wierszy");
            // The count is taken from the default view, so it matches the rows that were summed.
            xMLBuilder.Add("Value", grid.DataTable.DefaultView.Count);
            xMLBuilder.Close("Column");
            xMLBuilder.Close("_Sums");
            // Assigning Stream makes this grid work on in-memory data, so Delete on it would take
            // the in-memory branch.
            Stream = xMLBuilder.ToStream();
            // The summary is read-only apart from printing, and it offers no summary of itself.
            IsInsert = false;
            IsDelete = false;
            IsUpdate = false;
            IsPaste = false;
            IsPrint = true;
            IsViewSummary = false;
        }
    }

    public class EditorViewSummary : Editor
    {
        public EditorViewSummary(Grid grid)
            : base()
        {
            ImageFileName = "calculator.png";
            Title = "Podsumowanie wartości";
            // The summary grid is built at this moment, so it shows the totals from when the
            // editor was created.
            AddSection("Dane", new GridViewSummary(grid), false);
        }
    }

    /// <summary>
    /// Shows one record as rows of column name, value, type, size and read-only flag.
    /// </summary>
    public class GridViewValues : Grid
    {
        /// <summary>
        /// Id of the record whose values are listed. It is separate from the list's own Id, which
        /// counts column rows.
        /// </summary>
        private long id;

        public GridViewValues(string tableName, long id)
            : base()
        {
            this.id = id;
            // TableName must be set before PrepareData, since the query and element names use it.
            TableName = tableName;
            // An editor type is set, but insert and update are switched off below, so values are
            // changed only through the "Zmień" option.
            Editor = typeof(EditorUser);
            Title = tableName;
            ImageFileName = "sql.png";
            AddColumn("Nazwa kolumny", "ColumnName", GridColumnType.Text);
            AddColumn("Wartość", "Value", GridColumnType.Text);
            AddColumn("Typ", "DataType", GridColumnType.Text);
            AddColumn("Rozmiar", "MaxLength", GridColumnType.Integer);
            AddColumn("Tylko do odczytu", "ReadOnly", GridColumnType.Boolean);
            PrepareData();
            IsInsert = false;
            IsDelete = false;
            IsUpdate = false;
            IsPaste = false;
            IsPrint = true;
            IsViewSummary = false;
            // Lists four of the five columns, leaving out ReadOnly.
            SetDefaultVisible("ColumnName, Value, DataType, MaxLength");
            // "F2" is passed as the shortcut text of the option that runs UpdateClick.
            AddOption(UpdateClick, "Zmień", "update.png", "", "F2");
        }

        /// <summary>
        /// The per-column ids are just 1, 2, 3… in column order. They identify rows of this list,
        /// not anything in the database.
        /// </summary>
        private void PrepareData()
        {
            // The counter that numbers the column rows starts at 0 and is pre-incremented, so the
            // first row gets 1.
            long identity = 0;
            XMLBuilder xmlBuilder = new XMLBuilder();
            xmlBuilder.Open("Values");
            // TopSelect is expected to return the record. A missing id is not handled before its
            // columns are read.
            DataRow dataRow = DataBase.TopSelect("*", TableName, DataFunctions.WhereIdentity(TableName, id));
            // One XML element per column of the record, in the table's column order.
            foreach (DataColumn dataColumn in dataRow.Table.Columns)
            {
                xmlBuilder.Open(TableName);
                xmlBuilder.Add("ID_" + TableName, ++identity);
                xmlBuilder.Add("ColumnName", dataColumn.ColumnName);
                // The raw cell value is written. How XMLBuilder renders nulls or dates is left to
                // it.
                xmlBuilder.Add("Value", dataRow[dataColumn.ColumnName]);
                xmlBuilder.Add("DataType", dataColumn.DataType.Name);
                // DataColumn.MaxLength is -1 for columns with no length limit, such as numeric
                // ones.
                xmlBuilder.Add("MaxLength", dataColumn.MaxLength);
                xmlBuilder.Add("ReadOnly", dataColumn.ReadOnly);
                xmlBuilder.Close(TableName);
            }
            xmlBuilder.Close("Values");
            Stream = xmlBuilder.ToStream();
        }

        private void UpdateClick(object sender, EventArgs e)
        {
            // Needs a selected row, since Row is null when nothing is selected.
            if (Utils.ToBool(Row["ReadOnly"]))
            {
                Controller.Warning("Pole jest tylko do odczytu.");
            }
            else
            {
                Editor editor = new Editor();
                editor.TableName = TableName;
                editor.ImageFileName = "update.png";
                // The editor is titled with the column name being changed.
                editor.Title = Row["ColumnName"].ToString();
                editor.AddSection("Dane");
                EditorFieldType editorFieldType;
                // The type is matched on the CLR type name. Anything other than these four is
                // edited as long text.
                if (Row["DataType"].ToString() == "Int32")
                {
                    editorFieldType = EditorFieldType.Integer;
                }
                else if (Row["DataType"].ToString() == "Decimal")
                {
                    editorFieldType = EditorFieldType.Float;
                }
                else if (Row["DataType"].ToString() == "DateTime")
                {
                    editorFieldType = EditorFieldType.DateTime;
                }
                else if (Row["DataType"].ToString() == "Boolean")
                {
                    editorFieldType = EditorFieldType.Boolean;
                }
                else
                {
                    editorFieldType = EditorFieldType.LongText;
                }
                // The field is bound to the real column name, so the editor changes that one
                // column of the record.
                editor.AddDataField(Row["ColumnName"].ToString(), Row["ColumnName"].ToString(), editorFieldType);
                // Kept before the update so the same column row can be selected again after
                // PrepareData and Open rebuild the list.
                long currentId = Utils.ToLong(Row[DataFunctions.Identity(TableName)]);
                try
                {
                    // The editor updates the record with this grid's id, not the row's own
                    // column-list id.
                    if (Controller.Update(editor, id))
                    {
                        PrepareData();
                        Open();
                        // Setting Id runs OnSelect and AfterSelect, so the same column row is
                        // selected again after the rebuild.
                        Id = currentId;
                    }
                }
                catch (Exception)
                {
                    // Any failure during the update or the rebuild is shown as one fixed message,
                    // and the list keeps its state.
                    Controller.Error("Nie można zmienić wartości.");
                }
            }
        }
    }

    public class EditorViewValues : Editor
    {
        public EditorViewValues(string tableName)
            : base()
        {
            ImageFileName = "sql.png";
            TableName = tableName;
        }

        public override void Create()
        {
            // The base Create runs first, so Id and TableName are ready when the title and the
            // grid are built.
            base.Create();
            Title = "Tabela: " + TableName + ", Id: " + Id;
            // The grid is built inside Create rather than in the constructor, so it loads the
            // record for the Id the editor holds at this point.
            AddSection("Dane", new GridViewValues(TableName, Id), false);
        }
    }
}
