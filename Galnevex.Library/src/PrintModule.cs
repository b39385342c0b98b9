using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Galnevex.Library
{
    /// <summary>
    /// Base of the report modules. A module gets the print manager and the rows chosen in a view.
    /// On construction it loads its data, declares its parameters, reads back their saved values
    /// and sets its defaults; CreatePrint then lays out its documents on the print manager.
    /// Parameters are fields of one section named "Section.Key"; with SaveParameters on, each one is
    /// kept in Settings under that section and key.
    /// </summary>
    public class PrintModule : Base
    {
        private PrintManager printManager;
        private PrintFunctions printFunctions;
        private Collection<DataRow> dataRows;
        private int rowIndex;
        private long id;
        private EditorSection parameters;
        private Collection<PrintModuleAction> actions;
        private string actionsCaption;
        private string recipient;
        private string message;
        private string fileNamePattern;
        private bool saveParameters;
        private bool separate;
        private bool isMailPossible;
        private EventDelegate refreshView;

        public PrintModule(PrintManager printManager)
            : this(printManager, null)
        {
        }

        /// <summary>
        /// The first column of the first row is the Id of the printed record. The print manager may
        /// be null while the parameter window builds the module; it is given before printing.
        /// </summary>
        public PrintModule(PrintManager printManager, Collection<DataRow> dataRows)
        {
            this.dataRows = dataRows ?? new Collection<DataRow>();
            this.rowIndex = 0;
            if (this.dataRows.Count > 0)
                this.id = Utils.ToLong(this.dataRows[0][0]);
            this.parameters = new EditorSection("Parametry wydruku");
            this.actions = new Collection<PrintModuleAction>();
            this.actionsCaption = "";
            this.recipient = "";
            this.message = "";
            this.fileNamePattern = "";
            this.separate = true;
            this.isMailPossible = true;
            PrintManager = printManager;

            // Each step may abort the module, and the later steps are then skipped.
            LoadData();
            if (Aborted)
                return;
            CreateParameters();
            if (Aborted)
                return;
            if (saveParameters)
                LoadParameters();
            SetDefault();
        }

        /// <summary>
        /// Giving a print manager passes it the title, recipient, message and file name pattern the
        /// module has set so far. A title still equal to the class name is not passed on.
        /// </summary>
        public PrintManager PrintManager
        {
            get { return printManager; }
            set
            {
                printManager = value;
                printFunctions = null;
                if (printManager != null)
                {
                    if (Title != Name)
                        printManager.Title = Title;
                    if (recipient.Length > 0)
                        printManager.Recipient = recipient;
                    if (message.Length > 0)
                        printManager.Message = message;
                    if (fileNamePattern.Length > 0)
                        printManager.FileNamePattern = fileNamePattern;
                }
            }
        }

        /// <summary>
        /// Built on first use with the printer settings of Base.CreatePrintFunctions, so the print
        /// manager must have its printer by then.
        /// </summary>
        public PrintFunctions PrintFunctions
        {
            get
            {
                if (printFunctions == null)
                    printFunctions = CreatePrintFunctions(printManager);
                return printFunctions;
            }
        }

        public override string Title
        {
            get { return base.Title; }
            set
            {
                base.Title = value;
                if (printManager != null)
                    printManager.Title = value;
            }
        }

        public string Recipient
        {
            get { return recipient; }
            set
            {
                recipient = value ?? "";
                if (printManager != null)
                    printManager.Recipient = recipient;
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value ?? "";
                if (printManager != null)
                    printManager.Message = message;
            }
        }

        public string FileNamePattern
        {
            get { return fileNamePattern; }
            set
            {
                fileNamePattern = value ?? "";
                if (printManager != null)
                    printManager.FileNamePattern = fileNamePattern;
            }
        }

        /// <summary>
        /// True while the print is made for an e-mail attachment.
        /// </summary>
        public bool IsMail
        {
            get { return printManager != null && printManager.IsMail; }
        }

        /// <summary>
        /// Whether the print may be sent by e-mail, for instance only when it has one recipient.
        /// </summary>
        public bool IsMailPossible
        {
            get { return isMailPossible; }
            set { isMailPossible = value; }
        }

        public bool SaveParameters
        {
            get { return saveParameters; }
            set { saveParameters = value; }
        }

        /// <summary>
        /// When on, several chosen rows are printed one by one, each by its own module given that
        /// single row. When off, the module prints all the rows itself.
        /// </summary>
        public bool Separate
        {
            get { return separate; }
            set { separate = value; }
        }

        public long Id
        {
            get { return id; }
        }

        public Collection<DataRow> DataRows
        {
            get { return dataRows; }
        }

        /// <summary>
        /// The rows the view shows, in its order and filter: the default view of the table the
        /// chosen rows come from. Empty when no row was given.
        /// </summary>
        public Collection<DataRow> VisibleRows
        {
            get
            {
                Collection<DataRow> rows = new Collection<DataRow>();
                if (dataRows.Count > 0 && dataRows[0].Table != null)
                {
                    foreach (DataRowView dataRowView in dataRows[0].Table.DefaultView)
                        rows.Add(dataRowView.Row);
                }
                return rows;
            }
        }

        public EditorSection Parameters
        {
            get { return parameters; }
        }

        public Collection<PrintModuleAction> Actions
        {
            get { return actions; }
        }

        public string ActionsCaption
        {
            get { return actionsCaption; }
        }

        /// <summary>
        /// Refreshes the view the print was started from; set by the parameter window.
        /// </summary>
        public EventDelegate RefreshView
        {
            get { return refreshView; }
            set { refreshView = value; }
        }

        public virtual void RefreshParentView()
        {
            if (refreshView != null)
                refreshView();
        }

        public void AddAction(string caption, EventHandler onClick)
        {
            actions.Add(new PrintModuleAction(caption, onClick));
        }

        public void SetActionsCaption(string caption)
        {
            actionsCaption = caption;
        }

        protected EditorField AddParameter(string caption, string section, string key, EditorFieldType editorFieldType, object defaultValue, bool required = false)
        {
            return parameters.AddDataField(caption, section + "." + key, editorFieldType, required, 0, "", defaultValue);
        }

        protected EditorField AddParameter(string caption, string section, string key, Collection<DataFieldListItem> dataFieldListItems, object defaultValue, bool required = false)
        {
            return parameters.AddDataField(caption, section + "." + key, dataFieldListItems, required, defaultValue);
        }

        /// <summary>
        /// A hidden parameter: not shown in the parameter window and never saved.
        /// </summary>
        protected EditorField AddParameter(string section, string key, object value)
        {
            return parameters.AddDataField("", section + "." + key, EditorFieldType.Hidden, false, 0, "", value);
        }

        public EditorField GetParameter(string section, string key)
        {
            return parameters[section + "." + key];
        }

        /// <summary>
        /// Takes the whole column name, "Section.Key".
        /// </summary>
        public EditorField GetParameter(string columnName)
        {
            return parameters[columnName];
        }

        public void SetParameter(string section, string key, object value)
        {
            GetParameter(section, key).Value = value;
        }

        public bool ParameterExists(string section, string key)
        {
            return parameters.Exists(section + "." + key);
        }

        /// <summary>
        /// Splits a column name at its first dot, e.g. "Dokument.JestKopia" into "Dokument" and
        /// "JestKopia". Hidden fields and separators give false.
        /// </summary>
        private static bool IsStored(EditorField field, out string section, out string key)
        {
            section = "";
            key = "";
            if (field.IsSeparator || field.EditorFieldType == EditorFieldType.Hidden || field.ColumnName == null || field.ColumnName.IndexOf('.') <= 0)
                return false;
            section = field.ColumnName.Substring(0, field.ColumnName.IndexOf('.'));
            key = field.ColumnName.Substring(field.ColumnName.IndexOf('.') + 1);
            return true;
        }

        /// <summary>
        /// Values are read as text and converted by each field, as the configuration window does.
        /// A parameter never saved keeps its default.
        /// </summary>
        private void LoadParameters()
        {
            foreach (EditorField field in parameters.Fields)
            {
                if (IsStored(field, out string section, out string key) && Settings.Exists(section, key))
                    field.Value = Settings.ReadString(section, key, "");
            }
        }

        /// <summary>
        /// Writes the parameters back to Settings when SaveParameters is on; called when the print
        /// is made.
        /// </summary>
        internal void StoreParameters()
        {
            if (!saveParameters)
                return;
            foreach (EditorField field in parameters.Fields)
            {
                if (IsStored(field, out string section, out string key))
                    Settings.Write(section, key, field.IsNull ? "" : field.Value);
            }
        }

        /// <summary>
        /// Fills "%COLUMN%" tags of the pattern with the values of the row's columns, dates as date
        /// text; tags of other names stay for the caller. A null row leaves the pattern as it is.
        /// </summary>
        public string SetMetaData(string pattern, DataRow row)
        {
            string text = pattern ?? "";
            if (row == null)
                return text;
            foreach (DataColumn column in row.Table.Columns)
            {
                string tag = "%" + column.ColumnName + "%";
                if (text.IndexOf(tag) < 0)
                    continue;
                object value = row[column];
                if (value is DateTime)
                    text = text.Replace(tag, Utils.ToDateString(value));
                else
                    text = text.Replace(tag, Convert.ToString(value));
            }
            return text;
        }

        /// <summary>
        /// Opens a document with the module's title, recipient and message.
        /// </summary>
        public void BeginDocument()
        {
            printManager.BeginDocument(Title, Recipient, Message);
        }

        /// <summary>
        /// Closes the document; its file name comes from Replace when the page is laid out.
        /// </summary>
        public void EndDocument()
        {
            printManager.EndDocument(Replace);
        }

        /// <summary>
        /// Moves on to the next of the given rows, if there is one, for the next document: Id and the
        /// row the default Replace reads follow it.
        /// </summary>
        public void NextDocument()
        {
            if (rowIndex + 1 < dataRows.Count)
            {
                rowIndex++;
                id = Utils.ToLong(dataRows[rowIndex][0]);
            }
        }

        public virtual void CreatePrint()
        {
        }

        protected virtual void LoadData()
        {
        }

        protected virtual void CreateParameters()
        {
        }

        /// <summary>
        /// Sets parameters that must not keep their saved values.
        /// </summary>
        protected virtual void SetDefault()
        {
        }

        /// <summary>
        /// Gives the file name of a finished document: by default the file name pattern filled from
        /// the current row.
        /// </summary>
        protected virtual void Replace(out string fileName)
        {
            fileName = SetMetaData(printManager.FileNamePattern, rowIndex < dataRows.Count ? dataRows[rowIndex] : null);
        }

        /// <summary>
        /// Called by the parameter window after each change of a parameter.
        /// </summary>
        public virtual void ParameterChanged(EditorField editorField)
        {
        }

        /// <summary>
        /// Called after the print was sent by e-mail.
        /// </summary>
        public virtual void AfterSendMail()
        {
        }
    }
}
