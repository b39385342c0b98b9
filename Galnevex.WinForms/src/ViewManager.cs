using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using View = Galnevex.Library.View;

namespace Galnevex.WinForms
{
    public delegate void ViewManagerDataChange(ViewManager viewManager);

    /// <summary>
    /// Binds a library View to a control and runs what the View allows: the standard actions
    /// (Dodaj, Popraw, Usuń, Kopiuj, Wytnij, Wklej, Drukuj, Podsumowanie, Opcje), chosen by its Is...
    /// flags, and its own Options. The menus and tool bars built here keep their texts, checks and
    /// enabled states in step with the View.
    /// </summary>
    public class ViewManager
    {
        private readonly View view;
        private readonly List<ItemState> itemStates = new List<ItemState>();

        /// <summary>
        /// A menu or tool bar item and what it follows: an Option (text and check) or a standard
        /// action (enabled state).
        /// </summary>
        private class ItemState
        {
            public ToolStripItem Item;
            public Option Option;
            public bool IsDescription;
            public Func<bool> Enabled;
        }

        public ViewManager(View view)
        {
            this.view = view;
        }

        public View View
        {
            get { return view; }
        }

        /// <summary>
        /// The control that shows the view; null until the subclass has made it.
        /// </summary>
        public virtual Control Control
        {
            get { return null; }
        }

        /// <summary>
        /// Called when the window closes: the view no longer calls back into the control, and the
        /// control no longer changes the view (its selection, Row, stays for the caller).
        /// </summary>
        public virtual void Detach()
        {
        }

        /// <summary>
        /// Opens (reloads) the view; the control is rebound by the view's OnOpen.
        /// </summary>
        public void Open()
        {
            view.Open();
        }

        /// <summary>
        /// Reloads the view and selects the given record again.
        /// </summary>
        protected void Reopen(long id)
        {
            view.Open();
            view.Id = id;
        }

        /// <summary>
        /// Runs the action on the UI thread of the control (background callbacks of the library).
        /// </summary>
        protected void Synchronize(Action action)
        {
            Control control = Control;
            if (control != null && control.IsHandleCreated && control.InvokeRequired)
            {
                control.BeginInvoke(action);
            }
            else if (control == null || !control.IsDisposed)
            {
                action();
            }
        }

        #region Actions

        public void InsertClick(object sender, EventArgs e)
        {
            if (!view.IsInsert)
            {
                return;
            }
            Editor editor = (Editor)Activator.CreateInstance(view.Editor);
            editor.OwnerView = view;
            long id = Controller.Insert(editor);
            if (id > 0)
            {
                Reopen(id);
            }
        }

        public void UpdateClick(object sender, EventArgs e)
        {
            if (!view.IsUpdate || view.Row == null)
            {
                return;
            }
            long id = view.Id;
            Editor editor = (Editor)Activator.CreateInstance(view.Editor);
            editor.OwnerView = view;
            if (Controller.Update(editor, id))
            {
                Reopen(id);
            }
        }

        public void DeleteClick(object sender, EventArgs e)
        {
            if (!view.IsDelete || view.Row == null)
            {
                return;
            }
            string question = view.SelectedCount > 1 ? "Czy na pewno usunąć zaznaczone wpisy (" + view.SelectedCount + ")?" : "Czy na pewno usunąć zaznaczony wpis?";
            if (Controller.QuestionYesNo(question))
            {
                view.Delete();
            }
        }

        public void CopyClick(object sender, EventArgs e)
        {
            if (view.Row == null)
            {
                return;
            }
            view.Copy();
            SetTextClipboard();
        }

        public void CutClick(object sender, EventArgs e)
        {
            if (!view.IsPaste || view.Row == null)
            {
                return;
            }
            view.Cut();
            SetTextClipboard();
        }

        public void PasteClick(object sender, EventArgs e)
        {
            if (!view.IsPaste || Galnevex.Library.Clipboard.IsEmpty)
            {
                return;
            }
            view.Paste();
        }

        private void SetTextClipboard()
        {
            if (!string.IsNullOrEmpty(view.TextClipboard))
            {
                System.Windows.Forms.Clipboard.SetText(view.TextClipboard);
            }
        }

        /// <summary>
        /// Prints the item in the sender's Tag (a menu item of the Drukuj list), else the main print.
        /// The item gets the selected rows and reloads the view when the print changes its rows.
        /// </summary>
        public void PrintClick(object sender, EventArgs e)
        {
            PrintItem printItem = (sender as ToolStripItem)?.Tag as PrintItem ?? view.PrintItems.MainPrint;
            if (!view.IsPrint || printItem == null)
            {
                return;
            }
            printItem.Rows = new Collection<DataRow>(view.SelectedRows.ToList());
            printItem.RefreshView = view.Open;
            new FormPrint(printItem).Open();
        }

        public void ViewSummaryClick(object sender, EventArgs e)
        {
            Grid grid = view as Grid;
            if (grid == null || grid.DataTable == null)
            {
                return;
            }
            Controller.Open(new EditorViewSummary(grid));
        }

        /// <summary>
        /// "Opcje": the columns (order, visibility) and the sorting of the grid.
        /// </summary>
        public void SettingsClick(object sender, EventArgs e)
        {
            Grid grid = view as Grid;
            if (grid == null || !view.IsSettings)
            {
                return;
            }
            EditorGridPreferencesMode mode = grid.SortLocked ? EditorGridPreferencesMode.GridWithotSort : EditorGridPreferencesMode.Grid;
            if (Controller.Update(new EditorGridPreferences(mode, grid.GridColumns), 0))
            {
                Reopen(view.Id);
            }
        }

        public void RefreshClick(object sender, EventArgs e)
        {
            Reopen(view.Id);
        }

        public virtual void SelectAllClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The click of a menu item or button made for an Option (the Option is in its Tag).
        /// </summary>
        public void OptionClick(object sender, EventArgs e)
        {
            Option option = (sender as ToolStripItem)?.Tag as Option ?? (sender as Control)?.Tag as Option;
            if (option != null)
            {
                ExecuteOption(option, sender, e);
            }
        }

        /// <summary>
        /// Runs an Option of the view. A click handler is called. An editor type is run by its
        /// action through the Controller with the view as its OwnerView: Insert, InsertLink of the
        /// selected row, Open, and any other action updates the selected row; the view is then
        /// reloaded. A browser, grid or tree type gets a window, a Reports type its reports.
        /// </summary>
        public void ExecuteOption(Option option, object sender, EventArgs e)
        {
            if (option.OnClick != null)
            {
                // The handlers read the clicked Option (its Tag) from the sender.
                option.OnClick(option, e);
            }
            else if (option.Type != null)
            {
                if (typeof(Editor).IsAssignableFrom(option.Type))
                {
                    RunEditor(option);
                }
                else if (typeof(Browser).IsAssignableFrom(option.Type))
                {
                    Controller.BrowserOpen((Browser)Activator.CreateInstance(option.Type), false);
                }
                else if (typeof(View).IsAssignableFrom(option.Type))
                {
                    Controller.ViewOpen((View)Activator.CreateInstance(option.Type), false);
                }
                else if (typeof(Reports).IsAssignableFrom(option.Type))
                {
                    Controller.Reports((Reports)Activator.CreateInstance(option.Type));
                }
            }
            RefreshItems();
        }

        private void RunEditor(Option option)
        {
            Editor editor = (Editor)Activator.CreateInstance(option.Type);
            editor.OwnerView = view;
            long id = view.Id;
            switch (option.OptionAction)
            {
                case OptionActions.Insert:
                case OptionActions.InsertLink:
                    if (option.OptionAction == OptionActions.InsertLink)
                    {
                        if (view.Row == null)
                        {
                            return;
                        }
                        // The Controller inserts a copy of the linked record when IdLink is set.
                        editor.IdLink = id;
                    }
                    long newId = Controller.Insert(editor);
                    if (newId > 0)
                    {
                        // A record of another table (e.g. a settlement) keeps the current row.
                        Reopen(editor.TableName == view.TableName ? newId : id);
                    }
                    break;
                case OptionActions.Open:
                    if (Controller.Open(editor))
                    {
                        Reopen(id);
                    }
                    break;
                default:
                    if (view.Row == null)
                    {
                        return;
                    }
                    if (Controller.Update(editor, id))
                    {
                        Reopen(id);
                    }
                    break;
            }
        }

        #endregion

        #region Menus and tool bars

        /// <summary>
        /// Parses an Option short cut such as "M, Control" or "Control,N"; Keys.None when there is none
        /// or it is not a valid menu short cut.
        /// </summary>
        public static Keys ParseShortcut(string shortcut)
        {
            if (string.IsNullOrEmpty(shortcut))
            {
                return Keys.None;
            }
            try
            {
                Keys keys = (Keys)Enum.Parse(typeof(Keys), shortcut.Replace("+", ","), true);
                return ToolStripManager.IsValidShortcut(keys) ? keys : Keys.None;
            }
            catch (ArgumentException)
            {
                return Keys.None;
            }
        }

        private static System.Drawing.Image Image(string imageFileName)
        {
            return string.IsNullOrEmpty(imageFileName) ? null : Schemas.Image(imageFileName, 16, 16);
        }

        private ToolStripMenuItem AddMenuItem(ToolStripItemCollection items, string text, string imageFileName, EventHandler onClick, Keys keys, bool shortcuts, bool visible, Func<bool> enabled)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, Image(imageFileName));
            if (onClick != null)
            {
                item.Click += onClick;
            }
            if (keys != Keys.None)
            {
                if (shortcuts)
                {
                    item.ShortcutKeys = keys;
                }
                else
                {
                    item.ShortcutKeyDisplayString = new KeysConverter().ConvertToString(keys);
                }
            }
            item.Available = visible;
            items.Add(item);
            itemStates.Add(new ItemState { Item = item, Enabled = enabled });
            return item;
        }

        /// <summary>
        /// The Drukuj list: one item per print of the view (Tag = the PrintItem), the main print first
        /// in bold, separators where the view has them.
        /// </summary>
        private void AddPrintItems(ToolStripItemCollection items)
        {
            foreach (PrintItem printItem in view.PrintItems)
            {
                if (printItem.IsSeparator)
                {
                    items.Add(new ToolStripSeparator());
                }
                else
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(printItem.Title + "...", null, PrintClick);
                    item.Tag = printItem;
                    if (printItem == view.PrintItems.MainPrint)
                    {
                        item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold);
                    }
                    items.Add(item);
                }
            }
            TidySeparators(items);
        }

        /// <summary>
        /// The standard actions and the options as menu items: Dodaj, Popraw, Usuń, a separator and
        /// Drukuj come first (callers insert their own items at 5), then Podsumowanie, the clipboard,
        /// the options (only the IsContext ones when contextOnly), Odśwież and Opcje. Items the view
        /// does not allow are kept but not shown, so the positions stay. With shortcuts off the keys
        /// are only displayed (a main menu must not take Delete or Ctrl+C from a text box).
        /// </summary>
        public void AddMenuItems(ToolStripItemCollection items, bool contextOnly, bool shortcuts)
        {
            bool isGrid = view is Grid;
            AddMenuItem(items, "Dodaj...", "insert.png", InsertClick, Keys.Insert, true, view.IsInsert, () => view.IsInsert);
            ToolStripMenuItem update = AddMenuItem(items, "Popraw...", "update.png", UpdateClick, Keys.None, shortcuts, view.IsUpdate, () => view.IsUpdate && view.Row != null);
            update.ShortcutKeyDisplayString = "Enter";
            AddMenuItem(items, "Usuń", "delete.png", DeleteClick, Keys.Delete, shortcuts, view.IsDelete, () => view.IsDelete && view.Row != null);
            items.Add(new ToolStripSeparator());
            ToolStripMenuItem print = AddMenuItem(items, "Drukuj", "print.png", null, Keys.None, shortcuts, view.IsPrint && view.PrintItems.Count > 0, () => view.IsPrint);
            AddPrintItems(print.DropDownItems);
            AddMenuItem(items, "Podsumowanie wartości...", "calculator.png", ViewSummaryClick, Keys.None, shortcuts, isGrid && view.IsViewSummary, () => view.IsViewSummary);
            items.Add(new ToolStripSeparator());
            AddMenuItem(items, "Kopiuj", null, CopyClick, Keys.Control | Keys.C, shortcuts, true, () => view.Row != null);
            AddMenuItem(items, "Wytnij", null, CutClick, Keys.Control | Keys.X, shortcuts, view.IsPaste, () => view.IsPaste && view.Row != null);
            AddMenuItem(items, "Wklej", null, PasteClick, Keys.Control | Keys.V, shortcuts, view.IsPaste, () => view.IsPaste && !Galnevex.Library.Clipboard.IsEmpty);
            AddMenuItem(items, "Zaznacz wszystko", null, SelectAllClick, Keys.Control | Keys.A, shortcuts, isGrid && view.IsSelectAll, () => view.IsSelectAll);
            items.Add(new ToolStripSeparator());
            AddOptionMenuItems(items, view.Options, contextOnly);
            items.Add(new ToolStripSeparator());
            AddMenuItem(items, "Odśwież", "refresh.png", RefreshClick, Keys.F5, true, true, null);
            AddMenuItem(items, "Opcje", "windowpreferences.png", SettingsClick, Keys.None, shortcuts, isGrid && view.IsSettings, () => view.IsSettings);
            TidySeparators(items);
        }

        /// <summary>
        /// One menu item per option (its description as text), a submenu for a group of options,
        /// separators where the options have them.
        /// </summary>
        public void AddOptionMenuItems(ToolStripItemCollection items, Options options, bool contextOnly)
        {
            foreach (Option option in options)
            {
                if (option.IsSeparator)
                {
                    items.Add(new ToolStripSeparator());
                }
                else if (!contextOnly || option.IsContext)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(option.Description, Image(option.ImageFileName));
                    item.Tag = option;
                    item.ToolTipText = option.ToolTip;
                    if (option.IsOptions)
                    {
                        AddOptionMenuItems(item.DropDownItems, option.Options, false);
                        TidySeparators(item.DropDownItems);
                    }
                    else
                    {
                        item.ShortcutKeys = ParseShortcut(option.ShortCut);
                        item.Click += OptionClick;
                    }
                    items.Add(item);
                    itemStates.Add(new ItemState { Item = item, Option = option, IsDescription = true });
                }
            }
        }

        private ToolStripButton AddButton(ToolStrip toolStrip, string text, string imageFileName, EventHandler onClick, bool visible, Func<bool> enabled)
        {
            ToolStripButton button = new ToolStripButton(text, Image(imageFileName), onClick);
            button.Available = visible;
            toolStrip.Items.Add(button);
            itemStates.Add(new ItemState { Item = button, Enabled = enabled });
            return button;
        }

        /// <summary>
        /// The tool bar: Dodaj, Popraw, Usuń, Drukuj (main print, the list on the arrow), the options
        /// that are buttons (their caption as text) and "Zestawienie" (the summary of values).
        /// </summary>
        public void AddToolStripItems(ToolStrip toolStrip)
        {
            AddButton(toolStrip, "Dodaj", "insert.png", InsertClick, view.IsInsert, () => view.IsInsert);
            AddButton(toolStrip, "Popraw", "update.png", UpdateClick, view.IsUpdate, () => view.IsUpdate && view.Row != null);
            AddButton(toolStrip, "Usuń", "delete.png", DeleteClick, view.IsDelete, () => view.IsDelete && view.Row != null);
            toolStrip.Items.Add(new ToolStripSeparator());
            ToolStripSplitButton print = new ToolStripSplitButton("Drukuj", Image("print.png"));
            print.ButtonClick += PrintClick;
            print.Available = view.IsPrint && view.PrintItems.MainPrint != null;
            AddPrintItems(print.DropDownItems);
            toolStrip.Items.Add(print);
            itemStates.Add(new ItemState { Item = print, Enabled = () => view.IsPrint });
            toolStrip.Items.Add(new ToolStripSeparator());
            foreach (Option option in view.Options)
            {
                if (option.IsSeparator)
                {
                    toolStrip.Items.Add(new ToolStripSeparator());
                }
                else if (option.IsButton)
                {
                    ToolStripItem item;
                    if (option.IsOptions)
                    {
                        ToolStripDropDownButton dropDown = new ToolStripDropDownButton(option.Caption, Image(option.ImageFileName));
                        AddOptionMenuItems(dropDown.DropDownItems, option.Options, false);
                        TidySeparators(dropDown.DropDownItems);
                        item = dropDown;
                    }
                    else
                    {
                        item = new ToolStripButton(option.Caption, Image(option.ImageFileName), OptionClick);
                    }
                    item.Tag = option;
                    item.ToolTipText = option.ToolTip;
                    toolStrip.Items.Add(item);
                    itemStates.Add(new ItemState { Item = item, Option = option });
                }
            }
            toolStrip.Items.Add(new ToolStripSeparator());
            AddButton(toolStrip, "Zestawienie", "calculator.png", ViewSummaryClick, view is Grid && view.IsViewSummary, () => view.IsViewSummary).ToolTipText = "Podsumowanie wartości";
            TidySeparators(toolStrip.Items);
        }

        /// <summary>
        /// Hides the separators that would stand first, last or next to another one.
        /// </summary>
        public static void TidySeparators(ToolStripItemCollection items)
        {
            ToolStripItem last = null;
            foreach (ToolStripItem item in items)
            {
                if (item is ToolStripSeparator)
                {
                    item.Available = last != null && !(last is ToolStripSeparator);
                    if (item.Available)
                    {
                        last = item;
                    }
                }
                else if (item.Available)
                {
                    last = item;
                }
            }
            if (last is ToolStripSeparator)
            {
                last.Available = false;
            }
        }

        /// <summary>
        /// Follows the View: option captions (descriptions in menus) and checks, and the enabled
        /// state of the standard actions (Popraw and Usuń need a selected row).
        /// </summary>
        public void RefreshItems()
        {
            foreach (ItemState state in itemStates)
            {
                if (state.Item.IsDisposed)
                {
                    continue;
                }
                if (state.Option != null)
                {
                    string text = state.IsDescription ? state.Option.Description : state.Option.Caption;
                    if (state.Item.Text != text)
                    {
                        state.Item.Text = text;
                    }
                    if (state.Item is ToolStripMenuItem menuItem)
                    {
                        menuItem.Checked = state.Option.Check;
                    }
                    else if (state.Item is ToolStripButton button)
                    {
                        button.Checked = state.Option.Check;
                    }
                }
                else if (state.Enabled != null)
                {
                    state.Item.Enabled = state.Enabled();
                }
            }
        }

        #endregion
    }
}
