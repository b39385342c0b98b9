/*
 * Builds a data-entry form over one database table and runs the transaction that reads, edits and
 * saves one record. Update, Insert and InsertLink each begin a transaction and load the record's
 * values into a temporary field set. They then call Create, which lays out the visible sections,
 * and CopyTempToData, which moves those values onto the fields Create built. Open does the same
 * steps without a transaction or a row. The isCreated flag decides where the string indexer looks:
 * before Create it uses the temporary fields, afterwards the visible sections plus a hidden set.
 * Validate checks the fields; Commit writes them back through SaveData and CopyDataToDataRow,
 * while Rollback undoes the transaction and deletes any record that Insert or InsertLink created.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Galnevex.Library;

/// <summary>
/// Subclasses override Create to declare sections and fields, and may override the other virtual
/// hooks to fill defaults, load extra data or validate. The AddSection, AddDataField and Choice
/// methods are meant to be called from those overrides.
/// </summary>
public class Editor : Base
    {
        /// <summary>
        /// Visible sections, in the order they were added. Fields, Validate and CopyDataToDataRow
        /// walk them in this order.
        /// </summary>
        private Collection<EditorSection> editorSections;

        private Choice? choice;
        /// <summary>
        /// The section that AddDataField, AddButton and AddSeparator write into. It stays null
        /// until an AddSection or AddWebBrowser call, so one of those must come first.
        /// </summary>
        private EditorSection? lastEditorSection;
        /// <summary>
        /// Fields the string indexer creates after Create for columns that no section shows.
        /// CopyDataToDataRow saves them, skipping read-only columns.
        /// </summary>
        private EditorSection hiddenEditorSection;
        /// <summary>
        /// Holds values written through the indexer before Create, such as the loaded row, Choice
        /// ids and defaults. CopyTempToData later moves them onto the built fields.
        /// </summary>
        private EditorSection tempEditorSection;

        private string tableName;
        private string descriptionColumnName;
        /// <summary>
        /// Key of the record being edited. It is 0 in Open mode or after Update(0), and
        /// SetIdentityInSections does nothing while it is 0.
        /// </summary>
        private long identity;
        /// <summary>
        /// Row returned by DataBase.Update or DataBase.Insert. It stays null in Open mode, and the
        /// copy methods return early on null.
        /// </summary>
        private DataRow? dataRow;

        private EditorMode editorMode;

        private bool modified;

        private string imageFileName;

        private string title;

        /// <summary>
        /// Comma-separated column names whose values are remembered in Settings under "SaveFields."
        /// + TableName. They are written on a committed insert and read back at the next Insert.
        /// </summary>
        private string saveFields;

        /// <summary>
        /// Set by every entry point right after Create. It switches the indexer and FieldExist from
        /// the temporary fields to the visible and hidden ones.
        /// </summary>
        private bool isCreated;

        /// <summary>
        /// Key of the record that InsertLink cloned; IsLinked is true when it is above 0.
        /// </summary>
        private long identityLink;

        private View ownerView;

        private string autoActionFieldName;

        /// <summary>
        /// The original row that InsertLink copied, kept so overrides can compare or read it. It is
        /// null in the other modes.
        /// </summary>
        private DataRow? source;

        private string buttonText;

        /// <summary>
        /// Passed unchanged to Clipboard.Clone in InsertLink.
        /// </summary>
        private string insertLinkExludedTables;

        private EventDelegate onRefresh;
        private EventDelegate onRebuild;

        /// <summary>
        /// Rows from _ATTRIBUTE for this table, set only by AddSectionAttributes. While it is
        /// non-null, CopyTempToData unpacks the ATTRIBUTES column into ATTR_ fields and SaveData
        /// packs them back.
        /// </summary>
        private DataTable? attributes;

        /// <summary>
        /// Text fields start as "" so that Split and the IsNullOrEmpty checks work without null
        /// tests. buttonText is left null so each entry point can pick its own default caption.
        /// </summary>
        public Editor()
        {
            editorSections = new Collection<EditorSection>();
            hiddenEditorSection = new EditorSection("Hidden fields");
            tempEditorSection = new EditorSection("Temp fields");
            insertLinkExludedTables = "";
            title = "";
            saveFields = "";
            isCreated = false;
            autoActionFieldName = "";
            identityLink = 0;
        }

        /// <summary>
        /// Declares the form layout. Each entry point calls it after the row has reached the
        /// temporary fields, so the indexer can already read record values here, and before
        /// CopyTempToData.
        /// </summary>
        public virtual void Create()
        {
        }

        public virtual void CreateChoice()
        {
        }

        /// <summary>
        /// Appends the given section and makes it the target for later fields, even when an equal
        /// section is already listed.
        /// </summary>
        public void AddSection(EditorSection editorSection)
        {
            lastEditorSection = editorSection;

            editorSections.Add(editorSection);
        }

        /// <summary>
        /// Reuses the first section whose caption matches, so calling this twice with one caption
        /// adds all fields to a single section.
        /// </summary>
        public void AddSection(string caption)
        {
            foreach (EditorSection editorSection in editorSections)
            {
                if (editorSection.Caption == caption)
                {
                    lastEditorSection = editorSection;
                    return;
                }
            }

            lastEditorSection = new EditorSection(caption);

            editorSections.Add(lastEditorSection);
        }

        /// <summary>
        /// A section backed by a grid; when required is true, Validate rejects it while the grid
        /// has no rows.
        /// </summary>
        public void AddSection(string caption, Grid grid, bool required = false)
        {
            lastEditorSection = new EditorSection(caption, grid, required);

            editorSections.Add(lastEditorSection);
        }

        public void AddSection(string caption, string imageFileName)
        {
            lastEditorSection = new EditorSection(caption, imageFileName);

            editorSections.Add(lastEditorSection);
        }

        public void AddSection(string caption, string imageFileName, Grid grid, bool required = false)
        {
            lastEditorSection = new EditorSection(caption, imageFileName, grid, required);

            editorSections.Add(lastEditorSection);
        }

        /// <summary>
        /// Uses the three-argument EditorSection constructor with false as its last argument, and
        /// makes the new section the target.
        /// </summary>
        public void AddWebBrowser(string caption, string url)
        {
            lastEditorSection = new EditorSection(caption, url, false);

            editorSections.Add(lastEditorSection);
        }

        /// <summary>
        /// A grid section for attachments. SetIdentityInSections gives grids with Attachments set
        /// the master name "KEY" instead of TableName.
        /// </summary>
        public void AddSectionAttachments()
        {
            AddSection("Załączniki", (Grid)new GridAttachment(), false);
        }

        /// <summary>
        /// Single quotes in the table name are doubled so the name stays one SQL literal, and a
        /// null TableName becomes an empty literal.
        /// </summary>
        public void AddSectionAttributes()
        {
            attributes = DataBase.Select("*", "_ATTRIBUTE", "VISIBLE = TRUE AND TABLE_NAME = '" + (TableName ?? "").Replace("'", "''") + "'", "", "", 0, 0);

            // With no visible attributes no section is added, but attributes still holds the empty
            // table. SaveData then sets ATTRIBUTES to "".
            if (attributes.Rows.Count > 0)
            {
                AddSection("Pola dodatkowe");

                foreach (DataRow attribute in attributes.Rows)
                {
                    string identifier = attribute["IDENTYFIER"].ToString();
                    // Unless Main.Subtitle equals "Rachunek", the caption is left-padded to 80
                    // characters, so "Kolor" becomes 75 spaces followed by "Kolor". Validate trims
                    // captions, so the padding never reaches its messages.
                    if (Main.Subtitle != "Rachunek")
                    {
                        identifier = identifier.PadLeft(80);
                    }
                    // Each attribute becomes the column ATTR_<id>, for example ATTR_7. Its editor
                    // type is mapped from DATA_TYPE, and REQUIRED decides whether Validate demands
                    // a value.
                    AddDataField(identifier, "ATTR_" + attribute["ID__ATTRIBUTE"], AttributeType.GetEditorFieldType(attribute["DATA_TYPE"]), Utils.ToBool(attribute["REQUIRED"]));
                }
            }
        }

        public void AddDataField(EditorField editorField)
        {
            lastEditorSection.AddDataField(editorField);
        }

        /// <summary>
        /// A Label type adds nothing to the current section. It only hooks ValueChanged on the
        /// indexer's field for columnName, which is a temporary field before Create and a visible
        /// or hidden one after it.
        /// </summary>
        public void AddDataField(string caption, string columnName, EditorFieldType editorFieldType = EditorFieldType.Text, bool required = false, int maxLength = 0, string pattern = "", object? defaultValue = null)
        {

            if (editorFieldType == EditorFieldType.Label)
            {
                this[columnName].ValueChanged = new EditorFieldChanged(ValueChanged);
            }
            else
            {
                lastEditorSection.AddDataField(caption, columnName, editorFieldType, required, maxLength, pattern, defaultValue);
            }
        }

        /// <summary>
        /// This overload and the ones below pass their arguments unchanged to the current section.
        /// </summary>
        public void AddDataField(string caption, string columnName, Type dictionary, string dictionaryField, EditorFieldType editorFieldType = EditorFieldType.Button, bool required = false)
        {
            lastEditorSection.AddDataField(caption, columnName, dictionary, dictionaryField, editorFieldType, required);
        }

        public void AddDataField(string caption, string columnName, string? fieldListKey, string? fieldListText, string? tableList, string? whereList = "", string? orderByList = "", bool required = false, Type? dictionary = null, string dictionaryField = "", bool isEditable = false)
        {
            lastEditorSection.AddDataField(caption, columnName, fieldListKey, fieldListText, tableList, whereList, orderByList, required, dictionary, dictionaryField, isEditable);
        }

        public void AddDataField(string caption, string columnName, Collection<DataFieldListItem>? dataFieldListItems, bool required = false, object? defaultValue = null, bool isEditable = false)
        {

            lastEditorSection.AddDataField(caption, columnName, dataFieldListItems, required, defaultValue, isEditable);
        }

        public void AddDataField(string caption, string columnName, string[] items, bool required = false, object? defaultValue = null)
        {

            lastEditorSection.AddDataField(caption, columnName, items, required, defaultValue);
        }

        public void AddButton(string caption, string imageFileName, EventHandler? onClick)
        {
            lastEditorSection.AddButton(caption, imageFileName, onClick);
        }

        public void AddSeparator(string caption)
        {
            lastEditorSection.AddSeparator(caption);
        }

        /// <summary>
        /// Takes a list such as "A, B"; LoadSaveFields trims each name and skips empty ones.
        /// </summary>
        public void SetSaveFields(string saveFields)
        {
            this.saveFields = saveFields;
        }



        /// <summary>
        /// Replaces any earlier choice. AddChoiceSection and AddChoiceOption need this call first
        /// because they use choice directly.
        /// </summary>
        public void SetChoice(string title, string columnName, string imageFileName, Type? viewMore = null, string moreCaption = "")
        {
            choice = new Choice(title, columnName, imageFileName, viewMore, moreCaption);
        }

        public void AddChoiceSection(string title)
        {
            choice.AddSection(title);
        }

        public void AddChoiceSection(string title, string fields, string? tableName, string where = "", string orderBy = "")
        {
            choice.AddSection(title, fields, tableName, where, orderBy);
        }

        public void AddChoiceSection(string title, Collection<DataFieldListItem> dataFieldListItems)
        {
            choice.AddSection(title, dataFieldListItems);
        }



        public void AddChoiceOption(long id, string text = "")
        {
            choice.AddChoice(id, text);
        }





        public virtual void OpenFile(string columnName)
        {
        }

        public virtual void LoadFromFile(string columnName, string fileName)
        {
        }

        public virtual void SaveToFile(string columnName, string fileName)
        {
        }

    /// <summary>
    /// Points each grid section at the current record: attachment grids use the master name "KEY",
    /// the others TableName, and all use FilterId = Id. It is skipped in Open mode, so grids keep
    /// their earlier master settings there.
    /// </summary>
    private void SetIdentityInSections()
    {
        if (identity == 0)
        {
            return;
        }
        foreach (EditorSection editorSection in Sections)
        {
            if (editorSection.Grid != null)
            {
                if (editorSection.Grid.Attachments)
                {
                    editorSection.Grid.MasterTableName = "KEY";
                }
                else
                {
                    editorSection.Grid.MasterTableName = TableName;
                }
                editorSection.Grid.FilterId = Id;
            }
        }
    }

    public virtual void BeforeChoice()
    {
    }

    public virtual void AfterChoice()
    {
    }

        /// <summary>
        /// Runs inside Insert's row initializer, after the Choice id, the master link and the
        /// remembered fields have been set. Values assigned here therefore override those and go
        /// into the new row.
        /// </summary>
        protected virtual void SetDefault()
    {
    }

    /// <summary>
    /// Runs in InsertLink after the clone is loaded and the Choice id is set, before Create. Values
    /// assigned here reach the visible fields through CopyTempToData.
    /// </summary>
    protected virtual void SetDefaultLink()
    {
    }

    /// <summary>
    /// The base version only sets modified; an override that skips it leaves Modified unchanged on
    /// edits.
    /// </summary>
    protected virtual void ValueChanged(EditorField editorField)
    {
        modified = true;
    }

    public virtual void DictionaryChoice(EditorField editorField, View view)
    {
    }

    /// <summary>
    /// Runs last in every entry point, so values loaded earlier are not counted as edits. Visible
    /// fields get the ValueChanged handler, while hidden fields only have their Changed flags
    /// cleared.
    /// </summary>
    private void SetChangeNotify()
    {
        foreach (EditorField editorField in Fields)
        {
            editorField.ValueChanged = new EditorFieldChanged(ValueChanged);
            editorField.Changed = false;
        }
        foreach (EditorField editorField in Hiddens)
        {
            editorField.Changed = false;
        }
        modified = false;
    }

    /// <summary>
    /// Called by Update and InsertLink after CopyTempToData, when the built fields already hold the
    /// row; Insert and Open do not call it.
    /// </summary>
    protected virtual void LoadData()
    {
    }

    /// <summary>
    /// Runs before Create, so FieldExist and the indexer both refer to the temporary fields. A
    /// column already present there keeps the value set before the call rather than the row's
    /// value.
    /// </summary>
    private void CopyDataRowToTemp()
    {
        if (dataRow == null)
        {
            return;
        }
        foreach (DataColumn dataColumn in dataRow.Table.Columns)
        {
            if (!FieldExist(dataColumn.ColumnName))
            {
                this[dataColumn.ColumnName].Value = dataRow[dataColumn.ColumnName];
            }
        }
    }

    /// <summary>
    /// Fills the remembered fields from Settings; for example "A,,B" reads A and B. Insert calls it
    /// before SetDefault, so defaults win over remembered values.
    /// </summary>
    private void LoadSaveFields()
    {
        foreach (string x in saveFields.Split(new char[] { ',' }))
        {
            string columnName = x.Trim();
            if (columnName != "")
            {
                this[columnName].Value = Settings.ReadString("SaveFields." + TableName, columnName);
            }
        }
    }

    /// <summary>
    /// For each row column, the built field takes the temporary field's value, Enabled state and
    /// change handler. Dictionary settings are copied only when set, so ones that Create assigned
    /// are not cleared. Columns that no section shows become hidden fields through the indexer.
    /// </summary>
    public void CopyTempToData()
    {
        if (dataRow == null)
        {
            return;
        }
        foreach (DataColumn dataColumn in dataRow.Table.Columns)
        {
            this[dataColumn.ColumnName].Value = tempEditorSection[dataColumn.ColumnName].Value;
            this[dataColumn.ColumnName].Enabled = tempEditorSection[dataColumn.ColumnName].Enabled;
            this[dataColumn.ColumnName].ValueChanged = tempEditorSection[dataColumn.ColumnName].ValueChanged;
            if (tempEditorSection[dataColumn.ColumnName].Dictionary != null)
            {
                this[dataColumn.ColumnName].Dictionary = tempEditorSection[dataColumn.ColumnName].Dictionary;
            }
            if (tempEditorSection[dataColumn.ColumnName].DictionaryField != null && tempEditorSection[dataColumn.ColumnName].DictionaryField != "")
            {
                this[dataColumn.ColumnName].DictionaryField = tempEditorSection[dataColumn.ColumnName].DictionaryField;
            }
        }
        // Each ATTR_<id> field is read back from the A<id> tag of the ATTRIBUTES column, the form
        // SaveData writes; for example id 7 reads tag A7.
        if (attributes != null)
        {
            foreach (DataRow row in attributes.Rows)
            {
                this["ATTR_" + row["ID__ATTRIBUTE"]].Value = Utils.GetXMLTag(this["ATTRIBUTES"].AsString, "A" + row["ID__ATTRIBUTE"], true);
            }
        }
    }

    /// <summary>
    /// Opens a transaction that stays open until Commit or Rollback. With identity 0 no row is
    /// fetched, and the temporary copy uses whatever dataRow already holds.
    /// </summary>
    public virtual void Update(long identity)
    {
        if (ButtonText == null)
        {
            ButtonText = "&Zapisz";
        }

        DataBase.BeginTransaction();
        if (identity != 0)
        {
            dataRow = DataBase.Update(tableName, identity);
        }
        // Must come before Create so that code inside Create can read record values through the
        // indexer.
        CopyDataRowToTemp();
        this.identity = identity;
        editorMode = EditorMode.Update;

        Create();
        // Must be set before CopyTempToData, otherwise the indexer would copy the temporary fields
        // onto themselves.
        isCreated = true;
        CopyTempToData();

        LoadData();
        SetIdentityInSections();
        SetChangeNotify();
        modified = false;
    }

    /// <summary>
    /// The delegate fills the new row before DataBase.Insert stores it. While it runs, isCreated is
    /// false, so every this[...] is a temporary field that CopyTempToData later moves to the form.
    /// </summary>
    public virtual void Insert()
    {
        if (ButtonText == null)
        {
            ButtonText = "&Zapisz";
        }

        DataBase.BeginTransaction();
        dataRow = DataBase.Insert(tableName, delegate (DataRow dataRow)
        {
            editorMode = EditorMode.Insert;
            if (Choice != null)
            {
                this[Choice.ColumnName].Value = Choice.Id;
            }
            // A record added in a grid filtered by its master (a section of another editor) is
            // linked to that master, as Paste links the rows it copies.
            if (ownerView != null && ownerView.FilterId > 0 && !string.IsNullOrEmpty(ownerView.MasterTableName))
            {
                // DataFunctions.Identity gives the master's key column, which receives the owner
                // grid's FilterId.
                this[DataFunctions.Identity(ownerView.MasterTableName)].Value = ownerView.FilterId;
            }
            LoadSaveFields();
            SetDefault();
            foreach (DataColumn dataColumn in dataRow.Table.Columns)
            {
                // On SQLite a field whose text is exactly "True" or "False" is stored as 1 or 0
                // and the column-type conversion below is skipped for it.
                if (DataBase.DataBaseEngine == DataBaseEngine.SQLite)
                {
                    if (this[dataColumn.ColumnName].AsString == "True" || this[dataColumn.ColumnName].AsString == "False")
                    {
                        if (this[dataColumn.ColumnName].AsString == "True")
                        {
                            dataRow[dataColumn.ColumnName] = 1;
                        }
                        else
                        {
                            dataRow[dataColumn.ColumnName] = 0;
                        }
                        continue;
                    }
                }

                // Each column is filled through the field's typed accessor for its type. Only
                // MySQL boolean columns use AsBoolean, and every other type takes the raw Value.
                if (dataColumn.DataType == typeof(decimal))
                {
                    dataRow[dataColumn.ColumnName] = this[dataColumn.ColumnName].AsDecimal;
                }
                else if (dataColumn.DataType == typeof(double))
                {
                    dataRow[dataColumn.ColumnName] = this[dataColumn.ColumnName].AsDouble;
                }
                else if (dataColumn.DataType == typeof(float))
                {
                    dataRow[dataColumn.ColumnName] = this[dataColumn.ColumnName].AsFloat;
                }
                else if (DataBase.DataBaseEngine == DataBaseEngine.MySQL && dataColumn.DataType == typeof(bool))
                {
                    dataRow[dataColumn.ColumnName] = this[dataColumn.ColumnName].AsBoolean;
                }
                else
                {
                    dataRow[dataColumn.ColumnName] = this[dataColumn.ColumnName].Value;
                }
            }
            CopyTempToData();
        }
    );
        // Column 0 holds the key of the inserted record, which SetIdentityInSections and Rollback
        // then use.
        identity = Utils.ToLong(dataRow[0]);

        // Create runs only after the row exists, then CopyTempToData moves the initialized values
        // onto the built fields. LoadData is not called in this mode.
        Create();
        isCreated = true;
        CopyTempToData();

        SetIdentityInSections();
        SetChangeNotify();
        modified = false;
        }

    /// <summary>
    /// Clones the record identityLink with Clipboard.Clone, skipping insertLinkExludedTables, and
    /// edits the clone. Because the mode is InsertLink, Rollback deletes the clone with
    /// DeleteCascade.
    /// </summary>
    public virtual void InsertLink(long identityLink)
    {
        if (ButtonText == null)
        {
            ButtonText = "&Zapisz";
        }

        DataBase.BeginTransaction();
        identity = Clipboard.Clone(TableName, identityLink, false, false, "", 0, insertLinkExludedTables);

        // Keeps the original row in Source while the clone is loaded for editing.
        source = DataBase.TopSelect("*", TableName, DataFunctions.WhereIdentity(TableName, identityLink), "", "");
        dataRow = DataBase.Update(tableName, identity);
        CopyDataRowToTemp();
        editorMode = EditorMode.InsertLink;
        // The key is read again from column 0 of the loaded clone, replacing the value Clone
        // returned.
        identity = Utils.ToLong(dataRow[0]);
        this.identityLink = identityLink;
        if (Choice != null)
        {
            this[Choice.ColumnName].Value = Choice.Id;
        }
        SetDefaultLink();

        Create();
        isCreated = true;
        CopyTempToData();

        LoadData();
        SetIdentityInSections();
        SetChangeNotify();
        modified = false;
    }

    /// <summary>
    /// Opens a form without a record: no transaction, no row, identity 0, and no LoadData or
    /// SetIdentityInSections. Its default button caption differs from the other entry points.
    /// </summary>
    public virtual void Open()
    {
        if (ButtonText == null)
        {
            ButtonText = "&Zamknij";
        }

        editorMode = EditorMode.Open;
        identity = 0;

        if (Choice != null)
        {
            this[Choice.ColumnName].Value = Choice.Id;
        }

        Create();
        isCreated = true;
        SetChangeNotify();
        modified = false;
    }


    /// <summary>
    /// Only fields whose column name starts with '#' are filled. "#Name" reads tag Name from
    /// content, while "#Group|Name" first takes tag Group and reads Name inside it.
    /// CopyDataToDataRow skips '#' fields, so these values never reach table columns.
    /// </summary>
    public virtual void BindingXML(string content)
    {
        foreach (EditorField editorField in Fields)
        {
            if (editorField.ColumnName != null && editorField.ColumnName[0] == '#')
            {
                string tag = editorField.ColumnName.Substring(1, editorField.ColumnName.Length - 1);
                string source = content;
                // The test is greater than 0, so a '|' right after '#', as in "#|X", is not a
                // separator and the whole "|X" is used as the tag.
                if (tag.IndexOf("|") > 0)
                {
                    string groupTag = tag.Substring(0, tag.IndexOf("|"));
                    tag = tag.Substring(tag.IndexOf("|") + 1);
                    source = Utils.GetXMLTag(content, groupTag, true);
                }
                string value = Utils.GetXMLTag(source, tag, true);
                // When the tag is absent and GetXMLTag returns an empty text, the field keeps its
                // current value.
                if (!string.IsNullOrEmpty(value))
                {
                    editorField.Value = value;
                }
            }
        }
    }

    /// <summary>
    /// Defaults accept everything; overrides return false with a message to refuse.
    /// </summary>
    public virtual bool AbsoluteValidation(out string message)
    {
        message = "";
        return true;
    }

    public virtual bool ConditionalValidation(out string message)
    {
        message = "";
        return true;
    }

    /// <summary>
    /// Stops at the first failure and returns its message and the column name that failed. Only
    /// enabled visible fields are checked, in section order: required, then length, then pattern,
    /// then type. Hidden fields are never checked.
    /// </summary>
    public bool Validate(out string message, out string columnName)
    {
        message = "";
        columnName = "";

        foreach (EditorField editorField in Fields)
        {
            if(editorField.Enabled)
            {
                if (editorField.Requiered && editorField.AsString.Length == 0)
                {
                    message = "Pole \"" + editorField.Caption.Trim() + "\" jest wymagane.";
                    columnName = editorField.ColumnName;
                    return false;
                }

                if (editorField.MaxLength > 0)
                {
                    if (editorField.AsString.Length > editorField.MaxLength)
                    {
                        message = "Pole \"" + editorField.Caption.Trim() + "\" może zawierać maksymalnie " + editorField.MaxLength + " znaków.";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                }

                // Required fields with no text have already returned, so the pattern in effect
                // applies only to non-empty text. An empty optional field with pattern ^\d+$
                // passes.
                if (editorField.Requiered || (!editorField.Requiered && editorField.AsString.Length > 0))
                {
                    if (editorField.Pattern != null && editorField.Pattern.Length > 0)
                    {
                        if (!Regex.IsMatch(editorField.AsString, editorField.Pattern))
                        {
                            message = "Niewłaściwy format danych w polu \"" + editorField.Caption.Trim() + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                    }
                }

            // Type checks skip null values and parse with the current culture. Every Float variant
            // uses float.TryParse whatever its digit count, and Integer uses long, so "12.5" fails
            // there.
            switch (editorField.EditorFieldType)
            {
                case EditorFieldType.Currency:
                    if(!editorField.IsNull && !decimal.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format kwoty w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.Float:
                    if (!editorField.IsNull && !float.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.Float0:
                    if (!editorField.IsNull && !float.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.Float1:
                    if (!editorField.IsNull && !float.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.Float2:
                    if (!editorField.IsNull && !float.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.Float3:
                    if (!editorField.IsNull && !float.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.Float4:
                    if (!editorField.IsNull && !float.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.Float5:
                    if (!editorField.IsNull && !float.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.Float6:
                    if (!editorField.IsNull && !float.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.Float7:
                    if (!editorField.IsNull && !float.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.Float8:
                    if (!editorField.IsNull && !float.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                    case EditorFieldType.Integer:
                        if (!editorField.IsNull && !long.TryParse(editorField.AsString, out _))
                        {
                            message = "Nieprawidłowy format liczby całkowitej w polu \"" + editorField.Caption.Trim() + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                case EditorFieldType.Numeric:
                    // Amounts and prices too (EditorRozrachunki, EditorAllegro), not only whole numbers.
                    if (!editorField.IsNull && !decimal.TryParse(editorField.AsString, out _))
                    {
                        message = "Nieprawidłowy format liczby rzeczywistej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.Date:
                    if(!editorField.IsNull && !DateTime.TryParse(editorField.AsString, out DateTime value))
                    {
                        message = "Nieprawidłowy format daty w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.NIP:
                        if (!editorField.IsNull && !Utils.IsNIP(editorField.AsString))
                        {
                            message = "Nieprawidłowy numer NIP w polu \"" + editorField.Caption.Trim() + "\".";
                            columnName = editorField.ColumnName;
                            return false;
                        }
                        break;
                case EditorFieldType.PrefixUE:
                    if (!editorField.IsNull && !Utils.IsUECountry(editorField.AsString))
                    {
                        message = "Nieprawidłowy prefiks kraju Unii Europejskiej w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.EMail:
                    if (!editorField.IsNull && !Utils.IsEmail(editorField.AsString))
                    {
                        message = "Nieprawidłowy format adresu e-mail w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.EMails:
                    if (!editorField.IsNull && !Utils.IsEmails(editorField.AsString))
                    {
                        message = "Nieprawidłowy format adresu w jednym z e-maili w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.REGON:
                    if (!editorField.IsNull && !Utils.IsREGON(editorField.AsString))
                    {
                        message = "Nieprawidłowy numer REGON w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.PESEL:
                    if (!editorField.IsNull && !Utils.IsPESEL(editorField.AsString))
                    {
                        message = "Nieprawidłowy numer PESEL w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                case EditorFieldType.IBAN:
                    if (!editorField.IsNull && !Utils.IsIBAN(editorField.AsString))
                    {
                        message = "Nieprawidłowy numer rachunku bankowego w polu \"" + editorField.Caption.Trim() + "\".";
                        columnName = editorField.ColumnName;
                        return false;
                    }
                    break;
                default:
                    break;
            }
            }
            }

            // A required grid that is not loaded yet is opened first so its Count is real. An
            // empty grid fails and reports the grid's TableName as the column.
            foreach (EditorSection editorSection in Sections)
            {
                if (editorSection.Required && editorSection.IsGrid)
                {
                    if (editorSection.Grid.DataTable == null)
                    {
                        editorSection.Grid.Open();
                    }
                    if (editorSection.Grid.Count == 0)
                    {
                        message = "Lista \"" + editorSection.Caption + "\" nie może być pusta.";
                        columnName = editorSection.Grid.TableName;
                        return false;
                    }
                }
            }

            return true;
        }

    /// <summary>
    /// Needs dataRow, so it cannot run after Open. Visible fields are written only to existing
    /// columns that are not AutoIncrement and do not start with '#'. With Utils.IsCocoa, booleans
    /// are stored as 1 or 0 and other values raw; otherwise the typed conversion used in Insert
    /// applies.
    /// </summary>
    public virtual void CopyDataToDataRow()
    {
        foreach (EditorField editorField in Fields)
        {
            if (editorField.ColumnName != null && dataRow.Table.Columns[editorField.ColumnName] != null && !dataRow.Table.Columns[editorField.ColumnName].AutoIncrement && editorField.ColumnName[0] != '#')
            {
                if (Utils.IsCocoa)
                {
                    if (editorField.EditorFieldType == EditorFieldType.Boolean || editorField.EditorFieldType == EditorFieldType.BooleanLongText)
                    {
                        if (editorField.AsBoolean)
                        {
                            dataRow[editorField.ColumnName] = 1;
                        }
                        else
                        {
                            dataRow[editorField.ColumnName] = 0;
                        }
                    }
                    else
                    {
                        dataRow[editorField.ColumnName] = editorField.Value;
                    }
                    continue;
                }

                DataColumn dataColumn = dataRow.Table.Columns[editorField.ColumnName];
                if (dataColumn.DataType == typeof(decimal))
                {
                    dataRow[dataColumn.ColumnName] = editorField.AsDecimal;
                }
                else if (dataColumn.DataType == typeof(double))
                {
                    dataRow[dataColumn.ColumnName] = editorField.AsDouble;
                }
                else if(dataColumn.DataType == typeof(float))
                {
                    dataRow[dataColumn.ColumnName] = editorField.AsFloat;
                }
                else if (DataBase.DataBaseEngine == DataBaseEngine.MySQL && dataColumn.DataType == typeof(bool))
                {
                    dataRow[dataColumn.ColumnName] = editorField.AsBoolean;
                }
                else
                {
                    dataRow[editorField.ColumnName] = editorField.Value;
                }
            }
        }
        // Hidden fields also skip read-only columns. Under Cocoa, non-boolean hidden fields get
        // the typed conversion that visible ones do not.
        foreach (EditorField editorField in hiddenEditorSection.Fields)
        {
            if (editorField.ColumnName != null && dataRow.Table.Columns[editorField.ColumnName] != null && !dataRow.Table.Columns[editorField.ColumnName].AutoIncrement && editorField.ColumnName[0] != '#' && !dataRow.Table.Columns[editorField.ColumnName].ReadOnly)
            {
                if (Utils.IsCocoa)
                {
                    if (editorField.EditorFieldType == EditorFieldType.Boolean || editorField.EditorFieldType == EditorFieldType.BooleanLongText)
                    {
                        if (editorField.AsBoolean)
                        {
                            dataRow[editorField.ColumnName] = 1;
                        }
                        else
                        {
                            dataRow[editorField.ColumnName] = 0;
                        }
                    }
                    else
                    {
                        DataColumn dataColumn = dataRow.Table.Columns[editorField.ColumnName];
                        if (dataColumn.DataType == typeof(decimal))
                        {
                            dataRow[dataColumn.ColumnName] = editorField.AsDecimal;
                        }
                        else if (dataColumn.DataType == typeof(double))
                        {
                            dataRow[dataColumn.ColumnName] = editorField.AsDouble;
                        }
                        else if(dataColumn.DataType == typeof(float))
                        {
                            dataRow[dataColumn.ColumnName] = editorField.AsFloat;
                        }
                        else if (DataBase.DataBaseEngine == DataBaseEngine.MySQL && dataColumn.DataType == typeof(bool))
                        {
                            dataRow[dataColumn.ColumnName] = editorField.AsBoolean;
                        }
                        else
                        {
                            dataRow[editorField.ColumnName] = editorField.Value;
                        }
                    }
                }
                else
                {
                    // An amount shown as text ("1 234,50", as BrowserSplaty sets the totals) is
                    // read as visible fields are, whatever the culture.
                    dataRow[editorField.ColumnName] = editorField.Value is string && dataRow.Table.Columns[editorField.ColumnName].DataType == typeof(decimal) ? editorField.AsDecimal : editorField.Value;
                }
            }
        }
        // When the key column is not AutoIncrement, it is made writable and set to identity, so
        // the saved key matches Id.
        if (!dataRow.Table.Columns[0].AutoIncrement)
        {
            if (dataRow.Table.Columns[0].ReadOnly)
            {
                dataRow.Table.Columns[0].ReadOnly = false;
            }
            dataRow[0] = identity;
        }
    }

    /// <summary>
    /// Packs every ATTR_ field into ATTRIBUTES; for ids 3 and 7 holding "x" and "" it writes
    /// "&lt;A3&gt;x&lt;/A3&gt;&lt;A7&gt;&lt;/A7&gt;". Each ATTR_ field is then deleted from all
    /// sections, the hidden set and the temporary set.
    /// </summary>
    protected virtual void SaveData()
    {
        if (attributes != null)
        {
            string attributesXML = "";
            foreach (DataRow row in attributes.Rows)
            {
                string columnName = "ATTR_" + row["ID__ATTRIBUTE"];
                attributesXML += string.Format("<A{0}>{1}</A{2}>", row["ID__ATTRIBUTE"], this[columnName].Value, row["ID__ATTRIBUTE"]);
                Delete(columnName);
            }
            this["ATTRIBUTES"].Value = attributesXML;
        }

        CopyDataToDataRow();
        // Only a new record updates the remembered values. Booleans are stored as int 1 or 0 under
        // Cocoa and as bool otherwise; all other types are stored as Value.ToString().
        if (editorMode == EditorMode.Insert)
        {
            foreach (string x in saveFields.Split(new char[] { ',' }))
            {
                string columnName = x.Trim();
                if (this[columnName].EditorFieldType == EditorFieldType.Boolean || this[columnName].EditorFieldType == EditorFieldType.BooleanLongText)
                {
                    if (Utils.IsCocoa)
                    {
                        if (this[columnName].AsBoolean)
                        {
                            Settings.WriteInt("SaveFields." + TableName, columnName, 1);
                        }
                        else
                        {
                            Settings.WriteInt("SaveFields." + TableName, columnName, 0);
                        }
                    }
                    else
                    {
                        Settings.WriteBool("SaveFields." + TableName, columnName, this[columnName].AsBoolean);
                    }
                }
                else
                {
                    Settings.WriteString("SaveFields." + TableName, columnName, this[columnName].Value.ToString());
                }
            }
        }

        // Sets the table name on the row's table before Post hands the row to the database.
        dataRow.Table.TableName = tableName;
        DataBase.Post(dataRow);
    }

    protected virtual void Cancel()
    {
    }

    public virtual void BeforeClose()
    {
    }

    /// <summary>
    /// Does not call Validate; Validate must pass before this is called if its rules are to hold.
    /// </summary>
    public virtual void Commit()
    {
        SaveData();
        DataBase.Commit();

        editorMode = EditorMode.Commited;
        modified = false;
    }

    /// <summary>
    /// Without a table name it does nothing. After Insert or InsertLink the created record and its
    /// dependents are deleted, then the transaction is rolled back and the Cancel hook runs.
    /// </summary>
    public virtual void Rollback()
    {
        if (TableName == null || tableName.Length == 0)
        {
            return;
        }

        if (editorMode == EditorMode.Insert || editorMode == EditorMode.InsertLink)
        {
            DataBase.DeleteCascade(TableName, Id);
        }
        DataBase.Rollback();
        Cancel();
        editorMode = EditorMode.Rollbacked;
    }



    public string DescriptionColumnName
    {
        get { return descriptionColumnName; }
        set { descriptionColumnName = value; }
    }

    /// <summary>
    /// Chosen by mode. In Update with title "Klient" and DescriptionColumnName NAME = "ABC" it
    /// gives Klient: "ABC". Open capitalizes the first letter, so "raport" becomes "Raport", and
    /// any other mode gives "Nieznany". Reading the description column through the indexer adds a
    /// hidden field when no field has that name.
    /// </summary>
    public override string Title
    {
        get
        {
            switch (editorMode)
            {
                case EditorMode.Insert:
                    if (!string.IsNullOrEmpty(title))
                    {
                        return title;
                    }
                    return "Dodawanie nowego wpisu";
                case EditorMode.InsertLink:
                    if (!string.IsNullOrEmpty(title))
                    {
                        return title;
                    }
                    return "Dodawanie nowego wpisu";
                case EditorMode.Update:
                    if (!string.IsNullOrEmpty(title))
                    {
                        if (descriptionColumnName != null && descriptionColumnName.Length > 0)
                        {
                            return title + ": \"" + this[descriptionColumnName].AsString + "\"";
                        }
                        return title;
                    }
                    else if (!string.IsNullOrEmpty(descriptionColumnName) && descriptionColumnName.Length > 0)
                    {
                        return "Edycja: \"" + this[descriptionColumnName].AsString + "\"";
                    }
                    return "Edycja";
                case EditorMode.View:
                    if (!string.IsNullOrEmpty(title))
                    {
                        if (!string.IsNullOrEmpty(descriptionColumnName) && descriptionColumnName.Length > 0)
                        {
                            return "Podgląd " + title + ": \"" + this[descriptionColumnName].AsString + "\"";
                        }
                        return "Podgląd " + title;
                    }
                    else if (descriptionColumnName != null && descriptionColumnName.Length > 0)
                    {
                        return "Podgląd: \"" + this[descriptionColumnName].AsString + "\"";
                    }
                    return "Podgląd";
                case EditorMode.Open:
                    if (!string.IsNullOrEmpty(title))
                    {
                        return title.Substring(0, 1).ToUpper() + title.Substring(1, title.Length - 1);
                    }
                    return "Nieznany";
                default:
                    return "Nieznany";
            }
        }
        set { title = value; }
    }

    public EditorMode EditorMode
    {
        get
        {
            return editorMode;
        }
        set
        {
            editorMode = value;
        }
    }

    /// <summary>
    /// Looks up a name without creating a field, unlike the indexer. Before Create it searches the
    /// temporary fields; after Create it searches the visible sections, then the hidden set.
    /// </summary>
    public bool FieldExist(string columnName)
    {
        if (isCreated)
        {
            foreach (EditorSection editorSection in editorSections)
            {
                if (editorSection[columnName] != null)
                {
                    return true;
                }
            }
            foreach (EditorField editorField in hiddenEditorSection.Fields)
            {
                if (editorField.ColumnName == columnName)
                {
                    return true;
                }
            }
        }
        else
        {
            foreach (EditorField editorField in tempEditorSection.Fields)
            {
                if (editorField.ColumnName == columnName)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a new flat list of visible fields on every call, so adding to it does not change the
    /// editor.
    /// </summary>
    public Collection<EditorField> Fields
    {
        get
        {
            Collection<EditorField> fields = new Collection<EditorField>();
            foreach (EditorSection editorSection in editorSections)
            {
                foreach (EditorField editorField2 in editorSection.Fields)
                {
                    fields.Add(editorField2);
                }
            }
            return fields;
        }
    }

    public Collection<EditorField> Hiddens
    {
        get
        {
            Collection<EditorField> fields = new Collection<EditorField>();

            foreach (EditorField editorField2 in hiddenEditorSection.Fields)
            {
                fields.Add(editorField2);
            }
            return fields;
        }
    }

    public Collection<EditorSection> Sections
    {
        get { return editorSections; }
    }

    /// <summary>
    /// Returns the first section with the caption, or null when none matches.
    /// </summary>
    public EditorSection GetSection(string caption)
    {
        foreach (EditorSection editorSection in Sections)
        {
            if (editorSection.Caption == caption)
            {
                return editorSection;
            }
        }
        return null;
    }

    public Choice? Choice
    {
        get { return choice; }
        set { choice = value; }
    }

    /// <summary>
    /// Removes the column from every section, the hidden set and the temporary set.
    /// </summary>
    public void Delete(string columnsName)
    {
        foreach (EditorSection editorSection in Sections)
        {
            editorSection.Delete(columnsName);
        }
        hiddenEditorSection.Delete(columnsName);
        tempEditorSection.Delete(columnsName);
    }

    /// <summary>
    /// Calls ValueChanged as if the user had edited the field, which sets Modified in the base
    /// version.
    /// </summary>
    public void ForceChange(EditorField editorField)
    {
        ValueChanged(editorField);
    }

    /// <summary>
    /// Never returns null: a missing name creates a Hidden field, in the temporary set before
    /// Create and in the hidden set after it. A misspelled name therefore gives a new empty field,
    /// which is saved only if the row has such a column.
    /// </summary>
    public EditorField this[string columnName]
    {
        get
        {
            if (isCreated)
            {
                foreach (EditorSection editorSection in editorSections)
                {
                    EditorField editorField = editorSection[columnName];
                    if (editorField != null)
                    {
                        return editorField;
                    }
                }
                foreach (EditorField editorField in hiddenEditorSection.Fields)
                {
                    if (editorField.ColumnName == columnName)
                    {
                        return editorField;
                    }
                }
                EditorField editorField2 = new EditorField(columnName, columnName, EditorFieldType.Hidden, false, 0, "", null);
                hiddenEditorSection.AddDataField(editorField2);
                return editorField2;
            }
            else
            {
                foreach (EditorField editorField in tempEditorSection.Fields)
                {
                    if (editorField.ColumnName == columnName)
                    {
                        return editorField;
                    }
                }
                EditorField editorField3 = new EditorField(columnName, columnName, EditorFieldType.Hidden, false, 0, "", null);
                tempEditorSection.AddDataField(editorField3);
                return editorField3;
            }
        }
    }

    /// <summary>
    /// Positional access into the visible sections; indexes out of range throw from Collection.
    /// </summary>
    public EditorField this[int sectionIndex, int fieldIndex]
    {
        get { return Sections[sectionIndex].Fields[fieldIndex]; }
    }

    /// <summary>
    /// Sets LockNotify on visible fields only; hidden fields are not affected.
    /// </summary>
    public void LockNotify()
    {
        foreach (EditorField editorField in Fields)
        {
            editorField.LockNotify = true;
        }
    }

    public void UnlockNotify()
    {
        foreach (EditorField editorField in Fields)
        {
            editorField.LockNotify = false;
        }
    }

    /// <summary>
    /// Calls the registered callback if there is one; with none, this and Rebuild do nothing.
    /// </summary>
    public void Refresh()
    {
        if (onRefresh != null)
        {
            onRefresh();
        }
    }
    public void Rebuild()
    {
        if (onRebuild != null)
        {
            onRebuild();
        }
    }
    public string TableName
    {
        get { return tableName; }
        set { tableName = value; }
    }

    public long Id
    {
        get { return identity; }
    }

    /// <summary>
    /// Left null, the entry points set "&amp;Zapisz" or "&amp;Zamknij"; set before the call, the
    /// custom caption is kept.
    /// </summary>
    public string ButtonText
    {
        get { return buttonText; }
        set { buttonText = value; }
    }

    protected string Now
    {
        get { return Utils.Now; }
    }
    public bool Modified
    {
        get { return modified; }
        set { modified = value; }
    }

    public string ImageFileName
    {
        get { return imageFileName; }
        set { imageFileName = value; }
    }

    /// <summary>
    /// When Insert runs, a FilterId above 0 plus a master table name make the new record point at
    /// that master.
    /// </summary>
    public View OwnerView
    {
        get { return ownerView; }
        set { ownerView = value; }
    }

    public string AutoActionFieldName
    {
        get { return autoActionFieldName; }
        set { autoActionFieldName = value; }
    }

    public string InsertLinkExludedTables
    {
        get { return insertLinkExludedTables; }
        set { insertLinkExludedTables = value; }
    }

public long IdLink
    {
        get { return identityLink; }
        set { identityLink = value; }
    }

    public bool IsLinked
    {
        get { return IdLink > 0; }
    }

    public bool IsCreated
    {
        get { return isCreated; }
    }

    /// <summary>
    /// Set only by InsertLink; null otherwise.
    /// </summary>
    public DataRow Source
    {
        get { return source; }
    }

    /// <summary>
    /// Null in Open mode and before any entry point has loaded a row.
    /// </summary>
    public DataRow? DataRow
    {
        get { return dataRow; }
    }

    public EventDelegate? OnRefresh
    {
        set { onRefresh = value; }
        get { return onRefresh; }
    }

    public EventDelegate? OnRebuild
    {
        set { onRebuild = value; }
        get { return onRebuild; }
    }
}
