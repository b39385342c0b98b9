using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Dialog over a library Editor: one TabPage per EditorSection (named by its caption) holding a
    /// "Label_" + column label and a control named after the column for each field, grid sections
    /// as a DataGridView with their option buttons, and the Save/Cancel buttons below.
    /// </summary>
    public class FormEditor : Form
    {
        protected Button buttonSave;
        private Button buttonCancel;

        private TabControl lastTabControl;
        private Button lastButton;

        private EditorMode flow;
        private bool posted;
        private bool closed;
        private bool refreshing;
        private bool refreshingGrids;

        private readonly Dictionary<EditorField, Control> fieldControls = new Dictionary<EditorField, Control>();
        private readonly Dictionary<Control, EditorField> controlFields = new Dictionary<Control, EditorField>();
        private readonly HashSet<Control> editedControls = new HashSet<Control>();
        private readonly List<DataGridViewManager> dataGridViewManagers = new List<DataGridViewManager>();
        private readonly List<Grid> dataGridViewGrids = new List<Grid>();

        public FormEditor()
        {
            MarginTop = Schemas.Scale(10);
            MarginBottom = Schemas.Scale(10);
            Space = TextBoxHeight + Schemas.Scale(5);

            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            Load += delegate (object sender, EventArgs e) { FormLoad(sender, e); };
            Shown += delegate (object sender, EventArgs e) { FormShown(sender, e); };
            Activated += delegate (object sender, EventArgs e) { FormActivated(sender, e); };
            FormClosing += new FormClosingEventHandler(FormEditorClosing);
            FormClosed += new FormClosedEventHandler(FormEditorClosed);
        }

        /// <summary>
        /// Only stores the editor: subclass constructors replace it, and the controls are built
        /// later by CreateForm.
        /// </summary>
        public Editor Editor { get; set; }

        /// <summary>Top margin of the field rows on a page.</summary>
        protected int MarginTop { get; set; }

        protected int MarginBottom { get; set; }

        /// <summary>Vertical pitch of one field row.</summary>
        protected int Space { get; set; }

        /// <summary>Height of a one-line TextBox in the form's font.</summary>
        protected int TextBoxHeight
        {
            get
            {
                using (TextBox textBox = new TextBox())
                {
                    textBox.Font = Font;
                    return textBox.PreferredHeight;
                }
            }
        }

        /// <summary>Height a TabControl needs beyond its page: the tab strip and the borders.</summary>
        protected int TabsHeight
        {
            get
            {
                using (TabControl tabControl = new TabControl())
                {
                    tabControl.Font = Font;
                    tabControl.Size = new Size(200, 200);
                    tabControl.TabPages.Add(new TabPage("A"));
                    IntPtr handle = tabControl.Handle;
                    return tabControl.Height - tabControl.DisplayRectangle.Height;
                }
            }
        }

        /// <summary>Height of the band with the Save and Cancel buttons at the bottom.</summary>
        protected int ButtonsHeight
        {
            get { return ButtonHeight + 8; }
        }

        /// <summary>Width of the small button beside a field, e.g. the "Button_" + column dictionary button.</summary>
        protected int ButtonWidth
        {
            get { return (int)(Schemas.DPI * 16 / 96.0f) + 10; }
        }

        /// <summary>After CreateForm the TabControl with one page per section; each AddTabControl replaces it.</summary>
        protected TabControl LastTabControl
        {
            get { return lastTabControl; }
        }

        /// <summary>Parent of the controls added by AddSpeedButton and AddPictureBox.</summary>
        protected Control LastParentControl { get; set; }

        /// <summary>The button most recently added by AddSpeedButton.</summary>
        protected Button LastButton
        {
            get { return lastButton; }
        }

        private int ButtonHeight
        {
            get { return Schemas.Scale(23); }
        }

        /// <summary>
        /// A new record: the choice (CreateChoice, FormChoice unless there is one item),
        /// BeforeInsert, Editor.Insert (InsertLink when IdLink is set) and the dialog. The new
        /// record's id, 0 when cancelled.
        /// </summary>
        public long Insert()
        {
            flow = EditorMode.Insert;
            if (!MakeChoice())
            {
                return 0;
            }
            BeforeInsert();
            if (Editor.Aborted)
            {
                ShowAbortMessage();
                return 0;
            }
            // With IdLink set (an InsertLink option) the new record is a copy of the linked one.
            if (Editor.IdLink > 0)
            {
                Editor.InsertLink(Editor.IdLink);
            }
            else
            {
                Editor.Insert();
            }
            if (Editor.Aborted)
            {
                Editor.Rollback();
                ShowAbortMessage();
                return 0;
            }
            ShowEditor();
            return posted ? Editor.Id : 0;
        }

        /// <summary>Editor.Update(id) and the dialog; true when saved. Configuration editors use id 0.</summary>
        public bool Update(long id)
        {
            flow = EditorMode.Update;
            Editor.Update(id);
            if (Editor.Aborted)
            {
                Editor.Rollback();
                ShowAbortMessage();
                return false;
            }
            ShowEditor();
            return posted;
        }

        /// <summary>Editor.Open and the dialog, without a transaction; true when confirmed and valid.</summary>
        public bool Open()
        {
            flow = EditorMode.Open;
            Editor.Open();
            if (Editor.Aborted)
            {
                ShowAbortMessage();
                return false;
            }
            ShowEditor();
            return posted;
        }

        /// <summary>
        /// The choice step of an insert: CreateChoice, then the one item or the user's pick from
        /// FormChoice, remembered in settings. False when the user cancelled the choice.
        /// </summary>
        private bool MakeChoice()
        {
            // A record added in a grid of another editor's section knows its master before its
            // choice is made (EditorSplata reads its document there), as Editor.Insert links it.
            Galnevex.Library.View owner = Editor.OwnerView;
            if (owner != null && owner.FilterId > 0 && !string.IsNullOrEmpty(owner.MasterTableName))
            {
                Editor[DataFunctions.Identity(owner.MasterTableName)].Value = owner.FilterId;
            }
            Editor.CreateChoice();
            Choice choice = Editor.Choice;
            if (choice == null)
            {
                return true;
            }
            // Nothing to choose from: nothing is chosen, whatever was chosen last time.
            if (!choice.IsChoice)
            {
                choice.Id = 0;
                return true;
            }
            Editor.BeforeChoice();
            long id = choice.OneChoiceId;
            if (id != -1)
            {
                choice.Id = id;
                choice.SaveSettings();
            }
            else
            {
                using (FormChoice formChoice = new FormChoice(choice))
                {
                    // Id 0 may be a real choice (a stock-take at price 1), so the answer decides.
                    if (formChoice.ShowDialog() != DialogResult.OK)
                    {
                        return false;
                    }
                }
            }
            Editor.AfterChoice();
            return true;
        }

        private void ShowAbortMessage()
        {
            if (!string.IsNullOrEmpty(Editor.AbortMessage))
            {
                Controller.Warning(Editor.AbortMessage);
            }
        }

        private void ShowEditor()
        {
            posted = false;
            closed = false;
            CreateForm();
            // A form that stacks more tab controls below the first (FormEditorInwentaryzacja) is
            // made tall enough for them; its Resize handler then lays them out.
            int bottom = 0;
            foreach (Control control in Controls)
            {
                if (control is TabControl)
                {
                    bottom = Math.Max(bottom, control.Bottom);
                }
            }
            if (bottom + 8 + ButtonsHeight > ClientSize.Height)
            {
                ClientSize = new Size(ClientSize.Width, bottom + 8 + ButtonsHeight);
            }
            ShowDialog();
            // Disposing destroys the handle, which subclasses watch (HandleDestroyed) to act after
            // the editor has gone.
            Dispose();
        }

        /// <summary>
        /// Builds the controls from Editor.Sections. Runs after the library Insert/Update/Open;
        /// overrides call it first and then rearrange what it built.
        /// </summary>
        protected virtual void CreateForm()
        {
            Name = Editor.GetType().Name;
            Text = Editor.Title;

            int labelWidth = LabelWidth();
            int pageWidth = MarginTop + labelWidth + Schemas.Scale(280) + ButtonWidth + 4 + MarginTop;
            int rows = 0;
            bool grid = false;
            foreach (EditorSection section in Editor.Sections)
            {
                if (section.IsFields)
                {
                    rows = Math.Max(rows, RowCount(section));
                }
                else
                {
                    grid = true;
                }
            }
            int tabHeight = TabsHeight + rows * Space + MarginTop + MarginBottom;
            if (grid)
            {
                tabHeight = Math.Max(tabHeight, Schemas.Scale(320));
                pageWidth = Math.Max(pageWidth, Schemas.Scale(640));
            }
            ClientSize = new Size(pageWidth + 24, tabHeight + 16 + ButtonsHeight);
            if (Editor.Width > 0 && Editor.Height > 0)
            {
                ClientSize = new Size(Schemas.Scale(Editor.Width) < pageWidth + 24 - labelWidth ? pageWidth + 24 : Schemas.Scale(Editor.Width), Schemas.Scale(Editor.Height));
            }
            // A set size narrower than the captions (JPK_V7's long ones) still leaves the fields
            // their room; the captions are cut. One too narrow for the fields themselves (the pay
            // calculator's 320) opens as wide as its captions and fields need.
            labelWidth = Math.Min(labelWidth, ClientSize.Width - (pageWidth + 24 - labelWidth));
            if (Editor.Resize)
            {
                FormBorderStyle = FormBorderStyle.Sizable;
                MaximizeBox = true;
            }

            AddTabControl(8, 8, ClientSize.Width - 16, ClientSize.Height - 16 - ButtonsHeight);
            LastTabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            foreach (EditorSection section in Editor.Sections)
            {
                TabPage tabPage = new TabPage(section.Caption);
                tabPage.Name = section.Caption;
                tabPage.UseVisualStyleBackColor = true;
                LastTabControl.TabPages.Add(tabPage);
                if (section.IsGrid)
                {
                    CreateGrid(tabPage, section.Grid);
                }
                else if (section.IsWebBrowser)
                {
                    CreateLink(tabPage, section.URL);
                }
                else
                {
                    // A page with more fields than the form's height (JPK_V7's) scrolls.
                    tabPage.AutoScroll = true;
                    CreateFields(tabPage, section, labelWidth);
                }
            }
            if (LastTabControl.TabPages.Count > 0)
            {
                LastParentControl = LastTabControl.TabPages[0];
            }

            buttonCancel = new Button();
            buttonCancel.Text = "Anuluj";
            buttonCancel.Size = new Size(Schemas.Scale(90), ButtonHeight);
            buttonCancel.Location = new Point(ClientSize.Width - 8 - buttonCancel.Width, ClientSize.Height - 8 - ButtonHeight);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Click += delegate { Close(); };
            Controls.Add(buttonCancel);

            buttonSave = new Button();
            buttonSave.Text = Editor.ButtonText ?? "&Zapisz";
            buttonSave.Size = buttonCancel.Size;
            buttonSave.Location = new Point(buttonCancel.Left - 8 - buttonSave.Width, buttonCancel.Top);
            buttonSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonSave.Click += new EventHandler(SaveClick);
            Controls.Add(buttonSave);
            CancelButton = buttonCancel;

            Editor.OnRefresh = new EventDelegate(EditorRefresh);
            Editor.OnRebuild = new EventDelegate(EditorRebuild);
            foreach (EditorField field in Editor.Fields)
            {
                field.EnabledChanged = new EditorFieldChanged(FieldEnabledChanged);
            }

            RefreshFields(true);
        }

        /// <summary>Width of the label column: the widest caption of the field sections.</summary>
        private int LabelWidth()
        {
            int width = Schemas.Scale(100);
            foreach (EditorSection section in Editor.Sections)
            {
                foreach (EditorField field in section.Fields)
                {
                    if (!field.IsSeparator && field.EditorFieldType != EditorFieldType.BooleanLongText && field.Caption != null)
                    {
                        width = Math.Max(width, TextRenderer.MeasureText(field.Caption.Trim(), Font).Width + Schemas.Scale(12));
                    }
                }
            }
            return width;
        }

        private int RowCount(EditorSection section)
        {
            int rows = 0;
            foreach (EditorField field in section.Fields)
            {
                rows += FieldRows(field);
            }
            return rows;
        }

        private static int FieldRows(EditorField field)
        {
            if (!field.IsSeparator && field.EditorFieldType == EditorFieldType.Hidden)
            {
                return 0;
            }
            return field.EditorFieldType == EditorFieldType.LongText ? 4 : 1;
        }

        private void CreateFields(TabPage tabPage, EditorSection section, int labelWidth)
        {
            int row = 0;
            int left = MarginTop + labelWidth;
            int width = tabPage.ClientSize.Width - left - MarginTop;
            foreach (EditorField field in section.Fields)
            {
                int rows = FieldRows(field);
                if (rows == 0)
                {
                    continue;
                }
                int top = MarginTop + row * Space;
                row += rows;

                if (field.IsSeparator || field.EditorFieldType == EditorFieldType.Separator)
                {
                    Label separator = new Label();
                    separator.Text = field.Caption;
                    separator.UseMnemonic = false;
                    separator.Font = new Font(Font, FontStyle.Bold);
                    separator.TextAlign = ContentAlignment.BottomLeft;
                    separator.SetBounds(MarginTop, top, tabPage.ClientSize.Width - 2 * MarginTop, TextBoxHeight);
                    tabPage.Controls.Add(separator);
                    continue;
                }

                if (string.IsNullOrEmpty(field.ColumnName))
                {
                    Button button = new Button();
                    button.Text = field.Caption;
                    button.SetBounds(left, top, width, TextBoxHeight + 2);
                    if (!string.IsNullOrEmpty(field.ImageFileName))
                    {
                        button.Image = Schemas.Image(field.ImageFileName, 16, 16);
                        button.ImageAlign = ContentAlignment.MiddleLeft;
                        button.TextImageRelation = TextImageRelation.ImageBeforeText;
                    }
                    button.Enabled = field.Enabled;
                    EditorField buttonField = field;
                    button.Click += delegate (object sender, EventArgs e)
                    {
                        if (buttonField.OnClick != null)
                        {
                            buttonField.OnClick(sender, e);
                            RefreshFields(true);
                        }
                    };
                    tabPage.Controls.Add(button);
                    fieldControls[field] = button;
                    continue;
                }

                if (field.EditorFieldType == EditorFieldType.BooleanLongText)
                {
                    CheckBox longCheckBox = new CheckBox();
                    longCheckBox.Name = field.ColumnName;
                    longCheckBox.Text = field.Caption.Trim();
                    longCheckBox.UseMnemonic = false;
                    longCheckBox.SetBounds(MarginTop, top, tabPage.ClientSize.Width - 2 * MarginTop, TextBoxHeight);
                    AddFieldControl(tabPage, field, longCheckBox);
                    continue;
                }

                Label label = new Label();
                label.Name = "Label_" + field.ColumnName;
                label.Text = field.Caption == null ? "" : field.Caption.Trim();
                label.UseMnemonic = false;
                label.AutoEllipsis = true;
                label.TextAlign = ContentAlignment.MiddleLeft;
                int labelHeight = Math.Max(TextBoxHeight, TextRenderer.MeasureText(label.Text, Font).Height + 2);
                // As wide as its own caption, so that a label brought to the front does not cover
                // a field that a subclass moved into the label column.
                label.SetBounds(MarginTop, top - (labelHeight - TextBoxHeight) / 2, Math.Min(labelWidth, TextRenderer.MeasureText(label.Text, Font).Width + Schemas.Scale(12)), labelHeight);
                tabPage.Controls.Add(label);

                bool hasButton = field.Dictionary != null || IsFileField(field);
                Control control = CreateFieldControl(field);
                control.Name = field.ColumnName;
                if (field.EditorFieldType == EditorFieldType.LongText && section.Fields.Count == 1)
                {
                    // A long text alone on its page takes the whole width; the page's caption is its own.
                    label.Visible = false;
                    control.SetBounds(MarginTop, top, tabPage.ClientSize.Width - 2 * MarginTop, (rows - 1) * Space + TextBoxHeight);
                }
                else
                {
                    control.SetBounds(left, top, hasButton ? width - ButtonWidth - 4 : width, field.EditorFieldType == EditorFieldType.LongText ? (rows - 1) * Space + TextBoxHeight : TextBoxHeight);
                }
                AddFieldControl(tabPage, field, control);
                // Behind the fields, which subclasses may move over the label column.
                label.SendToBack();

                if (hasButton)
                {
                    Button dictionaryButton = new Button();
                    dictionaryButton.Name = "Button_" + field.ColumnName;
                    dictionaryButton.Text = "...";
                    // A smaller font, so that the text fits the one-line height.
                    dictionaryButton.Font = new Font(Font.FontFamily, Font.SizeInPoints * 0.85f);
                    dictionaryButton.Padding = Padding.Empty;
                    dictionaryButton.SetBounds(left + width - ButtonWidth, top, ButtonWidth, TextBoxHeight);
                    dictionaryButton.Enabled = field.Enabled;
                    EditorField buttonField = field;
                    if (field.Dictionary != null)
                    {
                        dictionaryButton.Click += delegate { DictionaryClick(buttonField); };
                    }
                    else
                    {
                        dictionaryButton.Click += delegate { FileClick(buttonField); };
                    }
                    tabPage.Controls.Add(dictionaryButton);
                }
            }
        }

        private static bool IsFileField(EditorField field)
        {
            return field.EditorFieldType == EditorFieldType.File || field.EditorFieldType == EditorFieldType.FileOpen
                || field.EditorFieldType == EditorFieldType.Path || field.EditorFieldType == EditorFieldType.Directory
                || field.EditorFieldType == EditorFieldType.Input || field.EditorFieldType == EditorFieldType.Output;
        }

        /// <summary>The control for one field kind; its value is set by RefreshFields.</summary>
        private Control CreateFieldControl(EditorField field)
        {
            switch (field.EditorFieldType)
            {
                case EditorFieldType.Date:
                case EditorFieldType.Time:
                case EditorFieldType.DateTime:
                    DateTimePicker dateTimePicker = new DateTimePicker();
                    dateTimePicker.Format = DateTimePickerFormat.Custom;
                    dateTimePicker.CustomFormat = field.EditorFieldType == EditorFieldType.Date ? "yyyy-MM-dd" : field.EditorFieldType == EditorFieldType.Time ? "HH:mm" : "yyyy-MM-dd HH:mm";
                    dateTimePicker.ShowUpDown = field.EditorFieldType == EditorFieldType.Time;
                    // A required date still empty shows so (unticked) rather than a date it lacks.
                    dateTimePicker.ShowCheckBox = !field.Requiered || field.IsNull;
                    dateTimePicker.ValueChanged += new EventHandler(ControlChanged);
                    // Mono's picker raises no ValueChanged when its check box is ticked or cleared: a click or a key
                    // that changed the tick is stored; one that did not changes nothing.
                    dateTimePicker.MouseUp += (s, e) => { if (dateTimePicker.Checked == field.IsNull) ControlChanged(s, e); };
                    dateTimePicker.KeyUp += (s, e) => { if (dateTimePicker.Checked == field.IsNull) ControlChanged(s, e); };
                    return dateTimePicker;
                case EditorFieldType.Boolean:
                    CheckBox checkBox = new CheckBox();
                    checkBox.CheckedChanged += new EventHandler(ControlChanged);
                    return checkBox;
                case EditorFieldType.List:
                    ComboBox comboBox = new ComboBox();
                    comboBox.DropDownStyle = field.IsEditable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                    comboBox.MaxDropDownItems = 16;
                    comboBox.SelectedIndexChanged += new EventHandler(ControlChanged);
                    if (field.IsEditable)
                    {
                        comboBox.TextChanged += new EventHandler(ControlEdited);
                        comboBox.Validated += new EventHandler(ControlValidated);
                    }
                    return comboBox;
                default:
                    TextBox textBox = new TextBox();
                    if (field.EditorFieldType == EditorFieldType.LongText)
                    {
                        textBox.Multiline = true;
                        textBox.AcceptsReturn = true;
                        textBox.ScrollBars = ScrollBars.Vertical;
                    }
                    else if (field.EditorFieldType == EditorFieldType.Password)
                    {
                        textBox.UseSystemPasswordChar = true;
                    }
                    else if (field.IsNumeric)
                    {
                        textBox.TextAlign = HorizontalAlignment.Right;
                    }
                    if (field.EditorFieldType == EditorFieldType.Output)
                    {
                        textBox.ReadOnly = true;
                    }
                    if (field.MaxLength > 0)
                    {
                        textBox.MaxLength = field.MaxLength;
                    }
                    textBox.TextChanged += new EventHandler(ControlEdited);
                    textBox.Validated += new EventHandler(ControlValidated);
                    return textBox;
            }
        }

        private void AddFieldControl(TabPage tabPage, EditorField field, Control control)
        {
            tabPage.Controls.Add(control);
            fieldControls[field] = control;
            controlFields[control] = field;
        }

        /// <summary>
        /// A grid section: the DataGridView of a DataGridViewManager over the section's grid, with
        /// the Dodaj/Popraw/Usuń and option buttons in a row below it on the same page.
        /// </summary>
        private void CreateGrid(TabPage tabPage, Grid grid)
        {
            DataGridViewManager dataGridViewManager = new DataGridViewManager(grid, tabPage);
            dataGridViewManagers.Add(dataGridViewManager);
            dataGridViewGrids.Add(grid);
            // A change made in a grid of the shown form (a document's item added or deleted) shows
            // in the editor's fields and other grids, whose totals the editor has recomputed.
            dataGridViewManager.ViewManagerDataChange += delegate
            {
                if (!Visible || refreshingGrids)
                {
                    return;
                }
                refreshingGrids = true;
                try
                {
                    RefreshFields();
                    foreach (Grid other in dataGridViewGrids)
                    {
                        if (other != grid)
                        {
                            other.Open();
                        }
                    }
                }
                finally
                {
                    refreshingGrids = false;
                }
            };

            int buttonTop = tabPage.ClientSize.Height - MarginTop - ButtonHeight;
            int left = MarginTop;
            Action refreshSums = null;
            if (grid.IsInsert)
            {
                left = AddGridButton(tabPage, left, buttonTop, "Dodaj", "insert.png", null, new EventHandler(dataGridViewManager.InsertClick));
            }
            if (grid.IsUpdate)
            {
                left = AddGridButton(tabPage, left, buttonTop, "Popraw", "update.png", null, new EventHandler(dataGridViewManager.UpdateClick));
            }
            if (grid.IsDelete)
            {
                left = AddGridButton(tabPage, left, buttonTop, "Usuń", "delete.png", null, new EventHandler(dataGridViewManager.DeleteClick));
            }
            foreach (Option option in grid.Options)
            {
                if (option.IsSeparator || !option.IsButton)
                {
                    continue;
                }
                if (option.IsOptions)
                {
                    Options options = option.Options;
                    left = AddGridButton(tabPage, left, buttonTop, option.Caption, option.ImageFileName, option, delegate (object sender, EventArgs e)
                    {
                        Control button = (Control)sender;
                        ContextMenuStrip menu = new ContextMenuStrip();
                        dataGridViewManager.AddOptionMenuItems(menu.Items, options, false);
                        menu.Show(button, new Point(0, button.Height));
                    });
                }
                else
                {
                    // An option may change the editor's fields (a JPK form's totals after "Wczytaj").
                    left = AddGridButton(tabPage, left, buttonTop, option.Caption, option.ImageFileName, option, delegate (object sender, EventArgs e)
                    {
                        dataGridViewManager.OptionClick(sender, e);
                        RefreshFields();
                        refreshSums?.Invoke();
                    });
                }
            }

            if (grid.GridSums.Count > 0)
            {
                // The grid's sums right of the buttons, as the status bar of a browser shows them.
                Label sumsLabel = new Label();
                sumsLabel.TextAlign = ContentAlignment.MiddleRight;
                sumsLabel.SetBounds(left, buttonTop, tabPage.ClientSize.Width - MarginTop - left, ButtonHeight);
                sumsLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tabPage.Controls.Add(sumsLabel);
                refreshSums = delegate
                {
                    string sums = "";
                    foreach (GridSum gridSum in grid.GridSums)
                    {
                        sums += (sums != "" ? "   " : "") + gridSum.Caption.TrimEnd(':') + ": " + Utils.ToCurrencyString(gridSum.Value, 2) + (gridSum.Unit != "" ? " " + gridSum.Unit : "");
                    }
                    sumsLabel.Text = sums;
                };
                dataGridViewManager.ViewManagerDataChange += delegate { refreshSums(); };
            }

            DataGridView dataGridView = dataGridViewManager.DataGridView;
            int bottom = left == MarginTop && grid.GridSums.Count == 0 ? tabPage.ClientSize.Height - MarginBottom : buttonTop - Schemas.Scale(6);
            dataGridView.SetBounds(MarginTop, MarginTop, tabPage.ClientSize.Width - 2 * MarginTop, bottom - MarginTop);
            dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            grid.Open();
        }

        /// <summary>A button of a grid page (Tag = its Option, if any); returns the left of the next one.</summary>
        private int AddGridButton(TabPage tabPage, int left, int top, string text, string imageFileName, Option option, EventHandler onClick)
        {
            Button button = new Button();
            button.Text = text;
            button.Tag = option;
            button.UseMnemonic = false;
            if (!string.IsNullOrEmpty(imageFileName))
            {
                button.Image = Schemas.Image(imageFileName, 16, 16);
                button.ImageAlign = ContentAlignment.MiddleLeft;
                button.TextImageRelation = TextImageRelation.ImageBeforeText;
            }
            int width = Math.Max(Schemas.Scale(75), TextRenderer.MeasureText(text, Font).Width + Schemas.Scale(button.Image != null ? 40 : 20));
            button.SetBounds(left, top, width, ButtonHeight);
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button.Click += onClick;
            tabPage.Controls.Add(button);
            return left + width + Schemas.Scale(6);
        }

        private void CreateLink(TabPage tabPage, string url)
        {
            LinkLabel linkLabel = new LinkLabel();
            linkLabel.Text = url;
            linkLabel.SetBounds(MarginTop, MarginTop, tabPage.ClientSize.Width - 2 * MarginTop, TextBoxHeight);
            linkLabel.LinkClicked += delegate { Controller.WebBrowser(url); };
            tabPage.Controls.Add(linkLabel);
        }

        protected virtual void FormLoad(object sender, EventArgs e)
        {
            // Resizable editors come back at the size they were closed with.
            if (FormBorderStyle == FormBorderStyle.Sizable)
            {
                int width = Settings.ReadInt(Name, "Width", 0);
                int height = Settings.ReadInt(Name, "Height", 0);
                if (width > 0 && height > 0)
                {
                    Width = Schemas.Scale(width);
                    Height = Schemas.Scale(height);
                }
            }
        }

        /// <summary>
        /// Focuses the first field and, on a new record, runs the dictionary of the editor's
        /// AutoActionFieldName.
        /// </summary>
        protected virtual void FormShown(object sender, EventArgs e)
        {
            foreach (EditorField field in Editor.Fields)
            {
                Control control;
                if (fieldControls.TryGetValue(field, out control) && controlFields.ContainsKey(control) && control.Enabled && control.Visible)
                {
                    control.Focus();
                    break;
                }
            }
            if (flow == EditorMode.Insert && !string.IsNullOrEmpty(Editor.AutoActionFieldName))
            {
                EditorField field = Editor[Editor.AutoActionFieldName];
                if (field.Dictionary != null)
                {
                    DictionaryClick(field);
                }
            }
        }

        protected virtual void FormActivated(object sender, EventArgs e)
        {
        }

        /// <summary>Runs in Insert mode after the choice is made and before Editor.Insert; Editor.Abort cancels the insert.</summary>
        protected virtual void BeforeInsert()
        {
        }

        /// <summary>
        /// Validates the editor (a failure is shown and its field focused), then commits it; an
        /// opened editor (Open) only validates. Returns true on success.
        /// </summary>
        protected virtual bool Post()
        {
            StoreActiveControl();
            string message;
            string columnName;
            if (!Editor.Validate(out message, out columnName))
            {
                Controller.Warning(message);
                Control control = GetControl(columnName);
                if (control != null)
                {
                    TabPage tabPage = control.Parent as TabPage;
                    if (tabPage != null && tabPage.Parent is TabControl)
                    {
                        ((TabControl)tabPage.Parent).SelectedTab = tabPage;
                    }
                    control.Focus();
                }
                return false;
            }
            // The business rules: an absolute one refuses the save, a conditional one asks.
            if (!Editor.AbsoluteValidation(out message))
            {
                if (message != "")
                {
                    Controller.Warning(message);
                }
                return false;
            }
            if (!Editor.ConditionalValidation(out message) && !Controller.QuestionYesNo(message))
            {
                return false;
            }
            if (flow != EditorMode.Open)
            {
                Editor.Commit();
            }
            posted = true;
            return true;
        }

        private void SaveClick(object sender, EventArgs e)
        {
            if (Post())
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void FormEditorClosing(object sender, FormClosingEventArgs e)
        {
            if (closed || Editor == null)
            {
                return;
            }
            if (!posted && flow != EditorMode.Open)
            {
                StoreActiveControl();
                if (Editor.Modified)
                {
                    Result result = Controller.QuestionYesNoCancel("Czy zapisać wprowadzone zmiany?");
                    if (result == Result.Cancel || (result == Result.Yes && !Post()))
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            closed = true;
            if (!posted && flow != EditorMode.Open)
            {
                Editor.Rollback();
            }
            Editor.BeforeClose();
        }

        private void FormEditorClosed(object sender, FormClosedEventArgs e)
        {
            if (FormBorderStyle == FormBorderStyle.Sizable && WindowState == FormWindowState.Normal)
            {
                // Stored unscaled, as Settings.ReadInt(Name, "Width", ...) readers scale it.
                double scale = Schemas.Scale(1000) / 1000.0;
                Settings.WriteInt(Name, "Width", (int)Math.Round(Width / scale));
                Settings.WriteInt(Name, "Height", (int)Math.Round(Height / scale));
            }
            if (Editor != null)
            {
                Editor.OnRefresh = null;
                Editor.OnRebuild = null;
            }
        }

        /// <summary>The control with that Name anywhere on the form, optionally of that type; null if none.</summary>
        protected Control GetControl(string name, Type type = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (Control control in Controls.Find(name, true))
            {
                if (type == null || type.IsInstanceOfType(control))
                {
                    return control;
                }
            }
            return null;
        }

        protected void AddPictureBox(int left, int top, string imageFileName, int width, int height)
        {
            PictureBox pictureBox = new PictureBox();
            pictureBox.Image = Schemas.Image(imageFileName, width, height);
            pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBox.SetBounds(left, top, Schemas.Scale(width), Schemas.Scale(height));
            pictureBox.BackColor = Color.Transparent;
            (LastParentControl ?? this).Controls.Add(pictureBox);
        }

        /// <summary>Adds an empty TabControl to the form and makes it LastTabControl.</summary>
        protected void AddTabControl(int left, int top, int width, int height)
        {
            TabControl tabControl = new TabControl();
            tabControl.SetBounds(left, top, width, height);
            Controls.Add(tabControl);
            // With its handle created the TabControl sizes the pages added to it at once, so
            // callers can lay out by TabPage.Width/Height before the form is shown.
            IntPtr handle = tabControl.Handle;
            lastTabControl = tabControl;
        }

        /// <summary>Adds a button to LastParentControl and makes it LastButton; an empty image name means no image.</summary>
        protected void AddSpeedButton(int left, int top, int width, int height, string text, string imageFileName, EventHandler onClick)
        {
            Button button = new Button();
            button.SetBounds(left, top, width, height);
            button.Text = text;
            if (!string.IsNullOrEmpty(imageFileName))
            {
                button.Image = Schemas.Image(imageFileName, 16, 16);
            }
            if (onClick != null)
            {
                button.Click += onClick;
            }
            (LastParentControl ?? this).Controls.Add(button);
            lastButton = button;
        }

        /// <summary>Sets Left and Width of the named control; a name not on the form is ignored.
        /// A field's "..." button moves along, at the right end of the given width.</summary>
        protected void MoveControl(string name, int left, int width)
        {
            Control control = GetControl(name);
            if (control != null)
            {
                Control button = GetControl("Button_" + name, typeof(Button));
                bool hasButton = button != null && button.Parent == control.Parent && button.Text == "...";
                control.Left = left;
                control.Width = hasButton ? width - ButtonWidth - 4 : width;
                if (hasButton)
                {
                    button.Left = left + width - ButtonWidth;
                }
            }
        }

        /// <summary>
        /// Copies the editor's field values into their controls. With all, the list items and
        /// Enabled states are read again and the title too.
        /// </summary>
        protected void RefreshFields(bool all = false)
        {
            if (Editor == null)
            {
                return;
            }
            bool wasRefreshing = refreshing;
            refreshing = true;
            try
            {
                foreach (EditorField field in Editor.Fields)
                {
                    Control control;
                    if (!fieldControls.TryGetValue(field, out control) || control.IsDisposed)
                    {
                        continue;
                    }
                    if (all)
                    {
                        SetEnabled(field, control);
                    }
                    ShowValue(field, control, all);
                }
                if (all)
                {
                    Text = Editor.Title;
                }
            }
            finally
            {
                refreshing = wasRefreshing;
            }
        }

        private void ShowValue(EditorField field, Control control, bool all)
        {
            if (control is TextBox)
            {
                object value = field.Value;
                string text = value == DBNull.Value || value == null ? "" : value.ToString();
                if (control.Text != text)
                {
                    control.Text = text;
                }
                editedControls.Remove(control);
            }
            else if (control is CheckBox)
            {
                ((CheckBox)control).Checked = field.AsBoolean;
            }
            else if (control is DateTimePicker)
            {
                DateTimePicker dateTimePicker = (DateTimePicker)control;
                if (field.IsNull)
                {
                    if (dateTimePicker.ShowCheckBox)
                    {
                        dateTimePicker.Checked = false;
                    }
                }
                else
                {
                    DateTime date = field.AsDateTime;
                    if (date >= dateTimePicker.MinDate && date <= dateTimePicker.MaxDate)
                    {
                        dateTimePicker.Value = date;
                    }
                    if (dateTimePicker.ShowCheckBox)
                    {
                        dateTimePicker.Checked = true;
                    }
                }
            }
            else if (control is ComboBox)
            {
                ComboBox comboBox = (ComboBox)control;
                if (all || comboBox.Items.Count == 0)
                {
                    object[] items = ListItems(field);
                    if (!SameItems(comboBox, items))
                    {
                        comboBox.Items.Clear();
                        comboBox.Items.AddRange(items);
                    }
                }
                int index = -1;
                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    DataFieldListItem item = comboBox.Items[i] as DataFieldListItem;
                    if (item != null && item.Key == field.AsString)
                    {
                        index = i;
                        break;
                    }
                }
                comboBox.SelectedIndex = index;
                if (index == -1 && comboBox.DropDownStyle == ComboBoxStyle.DropDown)
                {
                    comboBox.Text = field.AsString;
                }
                editedControls.Remove(control);
            }
        }

        /// <summary>The field's list items; a list field given neither items nor a table has none.</summary>
        private static object[] ListItems(EditorField field)
        {
            if (field.DataFieldListItems == null)
            {
                try
                {
                    return field.List;
                }
                catch (ArgumentNullException)
                {
                    return new object[0];
                }
                catch (NullReferenceException)
                {
                    return new object[0];
                }
            }
            return field.List;
        }

        private static bool SameItems(ComboBox comboBox, object[] items)
        {
            if (comboBox.Items.Count != items.Length)
            {
                return false;
            }
            for (int i = 0; i < items.Length; i++)
            {
                DataFieldListItem a = comboBox.Items[i] as DataFieldListItem;
                DataFieldListItem b = items[i] as DataFieldListItem;
                if (a == null || b == null || a.Key != b.Key || a.Value != b.Value)
                {
                    return false;
                }
            }
            return true;
        }

        private void SetEnabled(EditorField field, Control control)
        {
            control.Enabled = field.Enabled;
            if (!string.IsNullOrEmpty(field.ColumnName) && control.Parent != null)
            {
                Control label = control.Parent.Controls["Label_" + field.ColumnName];
                if (label != null)
                {
                    label.Enabled = field.Enabled;
                }
                Control button = control.Parent.Controls["Button_" + field.ColumnName];
                if (button != null)
                {
                    button.Enabled = field.Enabled;
                }
            }
        }

        private void FieldEnabledChanged(EditorField field)
        {
            Control control;
            if (fieldControls.TryGetValue(field, out control) && !control.IsDisposed)
            {
                SetEnabled(field, control);
            }
        }

        private void ControlEdited(object sender, EventArgs e)
        {
            if (!refreshing)
            {
                editedControls.Add((Control)sender);
            }
        }

        private void ControlValidated(object sender, EventArgs e)
        {
            if (editedControls.Contains((Control)sender))
            {
                StoreControl((Control)sender);
            }
        }

        private void ControlChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null && comboBox.SelectedIndex == -1)
            {
                return;
            }
            StoreControl((Control)sender);
        }

        /// <summary>
        /// Writes the control's value into its field (the editor's ValueChanged runs there) and
        /// shows the fields the editor changed in return.
        /// </summary>
        private void StoreControl(Control control)
        {
            EditorField field;
            if (refreshing || !controlFields.TryGetValue(control, out field))
            {
                return;
            }
            editedControls.Remove(control);
            refreshing = true;
            try
            {
                field.Value = ControlValue(control);
            }
            finally
            {
                refreshing = false;
            }
            RefreshFields();
        }

        private static object ControlValue(Control control)
        {
            if (control is CheckBox)
            {
                return ((CheckBox)control).Checked;
            }
            if (control is DateTimePicker)
            {
                DateTimePicker dateTimePicker = (DateTimePicker)control;
                if (dateTimePicker.ShowCheckBox && !dateTimePicker.Checked)
                {
                    return "";
                }
                // A date field keeps the day only: the picker holds the time it was opened at.
                return dateTimePicker.CustomFormat == "yyyy-MM-dd" ? dateTimePicker.Value.Date : dateTimePicker.Value;
            }
            if (control is ComboBox)
            {
                ComboBox comboBox = (ComboBox)control;
                DataFieldListItem item = comboBox.SelectedItem as DataFieldListItem;
                if (item != null && (comboBox.DropDownStyle == ComboBoxStyle.DropDownList || comboBox.Text == item.Value))
                {
                    return item.Key;
                }
                return comboBox.Text;
            }
            return control.Text;
        }

        /// <summary>Stores a text edit still pending in the focused control, as leaving it would.</summary>
        private void StoreActiveControl()
        {
            Control control = ActiveControl;
            while (control is ContainerControl && ((ContainerControl)control).ActiveControl != null)
            {
                control = ((ContainerControl)control).ActiveControl;
            }
            if (control != null && editedControls.Contains(control))
            {
                StoreControl(control);
            }
        }

        /// <summary>
        /// The field's dictionary: on a picked row the field takes its DictionaryField value and the
        /// editor's DictionaryChoice runs.
        /// </summary>
        private void DictionaryClick(EditorField field)
        {
            FormBrowser formBrowser = FormController.ShowDictionary(field.Dictionary) as FormBrowser;
            if (formBrowser != null && formBrowser.DialogResult == DialogResult.OK && formBrowser.Browser.Row != null)
            {
                field.Value = formBrowser.Browser.Row[string.IsNullOrEmpty(field.DictionaryField) ? field.ColumnName : field.DictionaryField];
                Editor.DictionaryChoice(field, formBrowser.Browser);
                // The dictionary may have gained entries that a list field shows.
                field.Refresh = true;
                RefreshFields(true);
                Control control;
                if (fieldControls.TryGetValue(field, out control) && !control.IsDisposed)
                {
                    control.Focus();
                }
            }
        }

        private void FileClick(EditorField field)
        {
            string fileName;
            switch (field.EditorFieldType)
            {
                case EditorFieldType.Directory:
                    using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
                    {
                        folderBrowserDialog.SelectedPath = field.AsString;
                        if (folderBrowserDialog.ShowDialog(this) != DialogResult.OK)
                        {
                            return;
                        }
                        field.Value = folderBrowserDialog.SelectedPath;
                    }
                    break;
                case EditorFieldType.File:
                case EditorFieldType.Input:
                    fileName = Controller.OpenFileBox(field.Caption.Trim(), "Wszystkie pliki (*.*)|*.*", "", "");
                    if (fileName == "")
                    {
                        return;
                    }
                    // An Input field holds the file's text; the editor may read the file too.
                    if (field.EditorFieldType == EditorFieldType.Input)
                    {
                        field.LoadFromFile(fileName);
                    }
                    Editor.LoadFromFile(field.ColumnName, fileName);
                    break;
                case EditorFieldType.Output:
                    fileName = Controller.SaveFileBox(field.Caption.Trim(), "Wszystkie pliki (*.*)|*.*", "", "");
                    if (fileName == "")
                    {
                        return;
                    }
                    field.SaveToFile(fileName);
                    Editor.SaveToFile(field.ColumnName, fileName);
                    break;
                default:
                    fileName = Controller.OpenFileBox(field.Caption.Trim(), "Wszystkie pliki (*.*)|*.*", "", field.AsString);
                    if (fileName == "")
                    {
                        return;
                    }
                    field.Value = fileName;
                    // A path is also handed to the editor, which may read the file (KSeF certificate and key).
                    if (field.EditorFieldType == EditorFieldType.Path)
                    {
                        Editor.LoadFromFile(field.ColumnName, fileName);
                    }
                    break;
            }
            RefreshFields(true);
        }

        private void EditorRefresh()
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { RefreshFields(true); }));
            }
            else
            {
                RefreshFields(true);
            }
        }

        private void EditorRebuild()
        {
            if (IsDisposed)
            {
                return;
            }
            // Deferred, as the editor asks for it from inside a control's own event.
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(RebuildForm));
            }
            else
            {
                RebuildForm();
            }
        }

        private void RebuildForm()
        {
            if (IsDisposed)
            {
                return;
            }
            int selectedIndex = LastTabControl != null ? LastTabControl.SelectedIndex : 0;
            SuspendLayout();
            List<Control> controls = new List<Control>();
            foreach (Control control in Controls)
            {
                controls.Add(control);
            }
            Controls.Clear();
            foreach (Control control in controls)
            {
                control.Dispose();
            }
            fieldControls.Clear();
            controlFields.Clear();
            editedControls.Clear();
            dataGridViewManagers.Clear();
            dataGridViewGrids.Clear();
            lastTabControl = null;
            lastButton = null;
            LastParentControl = null;
            CreateForm();
            if (LastTabControl != null && selectedIndex >= 0 && selectedIndex < LastTabControl.TabCount)
            {
                LastTabControl.SelectedIndex = selectedIndex;
            }
            ResumeLayout();
        }

        /// <summary>The index-th manager among the grid sections whose Grid.Name is gridName; null if none.</summary>
        protected DataGridViewManager GetDataGridViewManager(string gridName, int index)
        {
            for (int i = 0; i < dataGridViewGrids.Count; i++)
            {
                if (dataGridViewGrids[i].Name == gridName)
                {
                    if (index == 0)
                    {
                        return dataGridViewManagers[i];
                    }
                    index--;
                }
            }
            return null;
        }

        /// <summary>Adds an item to the menu; shortcut is a Keys text such as "Control,N", "" for none.</summary>
        protected ToolStripMenuItem AddToolStripMenuItem(ContextMenuStrip menu, string text, string imageFileName, EventHandler onClick, string shortcut)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, string.IsNullOrEmpty(imageFileName) ? null : Schemas.Image(imageFileName, 16, 16), onClick);
            item.ShortcutKeys = ViewManager.ParseShortcut(shortcut);
            menu.Items.Add(item);
            return item;
        }
    }
}
