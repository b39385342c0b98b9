/*
 * Shows a Browser in a window: the tool bar and filter box, the menu, up to four trees, the main
 * grid with a details list, preview grids and a status bar. Setting Browser and then showing the
 * form runs FormLoad, which loads settings, builds the controls with CreateLayout before the tool
 * bar and menu (both use what it builds), opens the data, and places the splitters once the window
 * has its final size. Every selection in the main grid goes through AfterSelect, which updates the
 * counts and details and restarts a short timer that refreshes the previews. On close, Detach
 * saves the settings at most once and detaches every view manager. The user's choices are stored
 * in user settings under the browser's name: which trees, details and sums are shown, splitter
 * distances, the preview tab, and the window's bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// The window of a Browser: tool bar and menu from its actions and options, the trees in split
    /// panes left and right, the grid with the details beside it, the preview grids below, the sums
    /// and informations in the status bar. As a picking window (IsDictionary) it has Wybierz/Anuluj
    /// and closes with DialogResult.OK and Browser.Row set. It also works inside another window
    /// (TopLevel = false, no border, Dock Fill).
    /// </summary>
    public class FormBrowser : Form
    {
        /// <summary>
        /// Settings key suffixes by tree position 0 to 3, in the same order as TreeAt,
        /// treeViewManagers, treePanels and the tree parents in CreateLayout; position 2, for
        /// example, is stored as "IsTreeViewRightTop".
        /// </summary>
        private static readonly string[] treePositions = { "LeftTop", "LeftBottom", "RightTop", "RightBottom" };

        protected ToolStrip toolStrip;
        private Browser browser;
        private DataGridViewManager dataGridViewManager;
        /// <summary>
        /// One manager per preview grid, in the order of browser.Preview and of the tabs.
        /// </summary>
        private readonly List<DataGridViewManager> previewManagers = new List<DataGridViewManager>();
        /// <summary>
        /// A slot stays null where the browser has no tree at that position; ArrangeTrees, the
        /// Widok menu and Detach all check for that null.
        /// </summary>
        private readonly TreeViewManager[] treeViewManagers = new TreeViewManager[4];
        private readonly Panel[] treePanels = new Panel[4];
        private SplitContainer splitLeft;
        private SplitContainer splitLeftMiddle;
        private SplitContainer splitRight;
        private SplitContainer splitRightMiddle;
        private SplitContainer splitBottom;
        private TabControl previewTabControl;
        private Panel detailsPanel;
        private Splitter detailsSplitter;
        private ListView detailsListView;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel countLabel;
        private ToolStripStatusLabel sumsLabel;
        private readonly List<ToolStripStatusLabel> informationLabels = new List<ToolStripStatusLabel>();
        private TextBox filterTextBox;
        private Button buttonSelect;
        private Button buttonCancel;
        /// <summary>
        /// Created only when the browser has previews, so it stays null otherwise.
        /// </summary>
        private Timer previewTimer;
        /// <summary>
        /// Kept so that SaveSettings clears browser.OnInformation only while it still holds this
        /// form's delegate.
        /// </summary>
        private EventDelegate onInformation;
        /// <summary>
        /// Set only at the end of FormLoad; SaveSettings does nothing while it is false, so a
        /// window closed before it was built writes no settings.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Makes SaveSettings run at most once.
        /// </summary>
        private bool settingsSaved;

        public FormBrowser()
        {
            // FormLoad reads the browser, so Browser must be set before the form is shown.
            StartPosition = FormStartPosition.CenterParent;
            Load += FormLoad;
            // Every close, whatever its DialogResult, saves settings and detaches the managers.
            FormClosed += (s, e) => Detach();
        }

        /// <summary>
        /// Setting it runs AfterSetBrowser, which may add options to the new browser.
        /// </summary>
        public Browser Browser
        {
            get { return browser; }
            set
            {
                // Assigning null clears the field but does not run AfterSetBrowser.
                browser = value;
                if (browser != null)
                {
                    AfterSetBrowser();
                }
            }
        }

        /// <summary>Picking mode: Wybierz/Anuluj, a double click or Enter picks the row (DialogResult.OK).</summary>
        public bool IsDictionary { get; set; }

        /// <summary>
        /// The manager of the main grid; its DataGridView has the context menu.
        /// </summary>
        protected DataGridViewManager DataGridViewManager
        {
            get { return dataGridViewManager; }
        }

        /// <summary>
        /// Subclass hook that runs on each non-null assignment of Browser; the base version does
        /// nothing.
        /// </summary>
        protected virtual void AfterSetBrowser()
        {
        }

        /// <summary>
        /// Builds the window (layout, tool bar, menu, context menu), loads the settings and opens the
        /// data. Subclasses call it first and then change what it built.
        /// </summary>
        protected virtual void FormLoad(object sender, EventArgs e)
        {
            // Name comes from the browser, so the window keys read by LoadWindowSettings and
            // written by SaveSettings share its section; it must be set before those calls.
            Name = browser.Name;
            // For example, Title "Faktury" with SubTitle "Sprzedaż" gives "Faktury - Sprzedaż"; an
            // empty SubTitle gives the Title alone.
            Text = browser.SubTitle != "" ? browser.Title + " - " + browser.SubTitle : browser.Title;
            browser.LoadSettings();

            // Layout is suspended while the many docked controls are added, so docking is computed
            // once at ResumeLayout.
            SuspendLayout();
            CreateLayout();
            CreateToolStrip();
            CreateMainMenu();
            ResumeLayout(true);

            // Runs after the layout is built and Name is set, and before the form is shown at its
            // saved size.
            LoadWindowSettings();

            // The browser calls this delegate when its informations change; it is also called once
            // right away to show the current ones.
            onInformation = () => ShowInformations();
            browser.OnInformation = onInformation;
            ShowInformations();

            // Opening binds the rows; the ViewManagerDataChange handler then updates the count.
            browser.Open();
            // The splitters are placed once the window has its final size (also inside another one).
            BeginInvoke((Action)LoadSplitterSettings);
            ShowCount();
            dataGridViewManager.DataGridView.Select();
            // From here on, closing saves settings.
            loaded = true;
        }

        #region Layout

        /// <summary>
        /// Fills its parent. The fixed panel keeps its size when the window is resized, so the
        /// other panel takes the change.
        /// </summary>
        private static SplitContainer NewSplitContainer(Control parent, Orientation orientation, FixedPanel fixedPanel)
        {
            SplitContainer splitContainer = new SplitContainer();
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Orientation = orientation;
            splitContainer.FixedPanel = fixedPanel;
            parent.Controls.Add(splitContainer);
            return splitContainer;
        }

        /// <summary>
        /// Maps a position to the browser's tree; the default case covers position 3.
        /// </summary>
        private Tree TreeAt(int position)
        {
            switch (position)
            {
                case 0: return browser.TreeLeftTop;
                case 1: return browser.TreeLeftBottom;
                case 2: return browser.TreeRightTop;
                default: return browser.TreeRightBottom;
            }
        }

        private bool IsTreeShown(int position)
        {
            // Trees are shown until the user hides one.
            return Settings.ReadUserBool(browser.Name, "IsTreeView" + treePositions[position], true);
        }

        private void CreateLayout()
        {
            statusStrip = new StatusStrip();
            countLabel = new ToolStripStatusLabel();
            sumsLabel = new ToolStripStatusLabel();
            // The sums label starts hidden if the user switched sums off in the Widok menu.
            sumsLabel.Visible = Settings.ReadUserBool(browser.Name, "ShowSums", true);
            statusStrip.Items.Add(countLabel);
            statusStrip.Items.Add(sumsLabel);
            // This spring label takes up the free width, so the information labels that
            // ShowInformations adds after it sit at the right end.
            statusStrip.Items.Add(new ToolStripStatusLabel { Spring = true });

            // The nesting is as follows: splitLeft's Panel1 holds the left trees (splitLeftMiddle,
            // top and bottom), and its Panel2 holds splitRight. splitRight's Panel2 holds the
            // right trees (splitRightMiddle), and its Panel1 holds splitBottom, with the grid
            // above and the previews below. The tree columns and the preview area have fixed
            // sizes, so resizing changes only the grid.
            splitLeft = NewSplitContainer(this, Orientation.Vertical, FixedPanel.Panel1);
            splitLeftMiddle = NewSplitContainer(splitLeft.Panel1, Orientation.Horizontal, FixedPanel.None);
            splitRight = NewSplitContainer(splitLeft.Panel2, Orientation.Vertical, FixedPanel.Panel2);
            splitRightMiddle = NewSplitContainer(splitRight.Panel2, Orientation.Horizontal, FixedPanel.None);
            splitBottom = NewSplitContainer(splitRight.Panel1, Orientation.Horizontal, FixedPanel.Panel2);

            Control[] treeParents = { splitLeftMiddle.Panel1, splitLeftMiddle.Panel2, splitRightMiddle.Panel1, splitRightMiddle.Panel2 };
            for (int i = 0; i < 4; i++)
            {
                Tree tree = TreeAt(i);
                if (tree != null)
                {
                    treePanels[i] = new Panel { Dock = DockStyle.Fill };
                    treeParents[i].Controls.Add(treePanels[i]);
                    treeViewManagers[i] = new TreeViewManager(tree, treePanels[i]);
                    treeViewManagers[i].TreeView.Dock = DockStyle.Fill;
                    // Only the hidden flag is set here; ArrangeTrees below collapses the panes to
                    // match it.
                    treeViewManagers[i].IsHidden = !IsTreeShown(i);
                }
            }
            ArrangeTrees();

            dataGridViewManager = new DataGridViewManager(browser, splitBottom.Panel1);
            dataGridViewManager.DataGridView.Dock = DockStyle.Fill;
            // Again once the Open that bound the rows has ended: a browser's OpenGrid may set its
            // sums after its base has bound them (BrowserRozrachunki).
            dataGridViewManager.ViewManagerDataChange += manager => { ShowCount(); if (IsHandleCreated) BeginInvoke((Action)ShowCount); };
            // Each change of the current row in the main grid refreshes the count, the details and
            // the previews.
            dataGridViewManager.ViewManagerSelect += manager => AfterSelect();

            detailsListView = new ListView();
            detailsListView.Dock = DockStyle.Fill;
            detailsListView.View = System.Windows.Forms.View.Details;
            detailsListView.FullRowSelect = true;
            detailsListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            detailsListView.Columns.Add("Pole", Schemas.Scale(110));
            detailsListView.Columns.Add("Wartość", Schemas.Scale(150));
            detailsPanel = new Panel { Dock = DockStyle.Right, Width = Schemas.Scale(240) };
            detailsPanel.Controls.Add(detailsListView);
            // The splitter and then the panel are added after the grid. The panel, added last,
            // docks first at the right edge, and the splitter docks beside it. BringToFront makes
            // the grid dock last, so its Fill takes what remains.
            detailsSplitter = new Splitter { Dock = DockStyle.Right };
            splitBottom.Panel1.Controls.Add(detailsSplitter);
            splitBottom.Panel1.Controls.Add(detailsPanel);
            dataGridViewManager.DataGridView.BringToFront();
            // Details are shown only when at least one detail column is visible and the user has
            // not switched them off.
            ShowDetails(browser.Details.VisibleCount > 0 && Settings.ReadUserBool(browser.Name, "ShowDetails", true));

            if (browser.Preview.Count > 0)
            {
                previewTabControl = new TabControl { Dock = DockStyle.Fill };
                splitBottom.Panel2.Controls.Add(previewTabControl);
                foreach (Grid grid in browser.Preview)
                {
                    TabPage tabPage = new TabPage(grid.Title);
                    previewTabControl.TabPages.Add(tabPage);
                    grid.LoadSettings();
                    DataGridViewManager previewManager = new DataGridViewManager(grid, tabPage);
                    previewManager.DataGridView.Dock = DockStyle.Fill;
                    previewManagers.Add(previewManager);
                }
                int selectedIndex = Settings.ReadUserInt(browser.Name, "TabControl.SelectedIndex", 0);
                // A saved index out of range is ignored; for example, 3 with two previews leaves
                // the first tab selected.
                if (selectedIndex >= 0 && selectedIndex < previewTabControl.TabCount)
                {
                    previewTabControl.SelectedIndex = selectedIndex;
                }
                // AfterSelect restarts this timer on every selection. Moving quickly through rows
                // therefore refreshes the previews once, 150 ms after the last move, not once per
                // row.
                previewTimer = new Timer { Interval = 150 };
                previewTimer.Tick += (s, e) =>
                {
                    // Stopped first, so each restart gives a single tick.
                    previewTimer.Stop();
                    // Without a current row the previews have no record to show: they are emptied,
                    // not opened for id 0 (a preview built as XML has no document then).
                    if (!IsDisposed && browser.Id > 0)
                    {
                        browser.Preview.Refresh(browser.Id);
                    }
                    else if (!IsDisposed)
                    {
                        previewManagers.ForEach(previewManager => previewManager.DataGridView.DataSource = null);
                    }
                };
            }
            else
            {
                // Without previews the bottom pane is collapsed. AfterSelect then never starts a
                // timer, and SaveSettings skips the bottom splitter and the tab index.
                splitBottom.Panel2Collapsed = true;
            }

            if (IsDictionary)
            {
                // The buttons are placed from the right: Anuluj 8 units from the edge and Wybierz
                // 8 units to its left. The Top|Right anchor keeps that distance when the docked
                // panel widens.
                Panel buttonsPanel = new Panel { Dock = DockStyle.Bottom, Height = Schemas.Scale(40) };
                buttonSelect = new Button { Text = "&Wybierz", Anchor = AnchorStyles.Top | AnchorStyles.Right, Size = new Size(Schemas.Scale(90), Schemas.Scale(26)) };
                buttonCancel = new Button { Text = "Anuluj", Anchor = AnchorStyles.Top | AnchorStyles.Right, Size = buttonSelect.Size, DialogResult = DialogResult.Cancel };
                buttonCancel.Location = new Point(buttonsPanel.Width - buttonCancel.Width - Schemas.Scale(8), Schemas.Scale(7));
                buttonSelect.Location = new Point(buttonCancel.Left - buttonSelect.Width - Schemas.Scale(8), Schemas.Scale(7));
                buttonSelect.Click += (s, e) => Pick();
                buttonsPanel.Controls.Add(buttonSelect);
                buttonsPanel.Controls.Add(buttonCancel);
                Controls.Add(buttonsPanel);
                // Escape closes the window with DialogResult.Cancel.
                CancelButton = buttonCancel;
                // In picking mode the grid's default action picks the row instead of running the
                // browser's own action.
                dataGridViewManager.DefaultAction = (s, e) => Pick();
            }
            Controls.Add(statusStrip);
            // Docking follows reverse z-order. Bringing the Fill container to the front makes it
            // dock after the status strip, the buttons panel, and the tool panel and menu added
            // later, so it gets only the space they leave.
            splitLeft.BringToFront();
        }

        /// <summary>
        /// Shows the split panes of the trees that exist and are shown.
        /// </summary>
        private void ArrangeTrees()
        {
            // A position counts as shown only if it has a tree and the tree is not hidden.
            bool[] shown = new bool[4];
            for (int i = 0; i < 4; i++)
            {
                shown[i] = treeViewManagers[i] != null && !treeViewManagers[i].IsHidden;
            }
            // The left column is splitLeft's Panel1 (first = true); the right column is
            // splitRight's Panel2.
            ArrangePair(splitLeft, true, splitLeftMiddle, shown[0], shown[1]);
            ArrangePair(splitRight, false, splitRightMiddle, shown[2], shown[3]);
        }

        private static void ArrangePair(SplitContainer outer, bool first, SplitContainer middle, bool top, bool bottom)
        {
            if (first)
            {
                // The outer pane is collapsed only when neither tree of the pair is shown.
                outer.Panel1Collapsed = !top && !bottom;
            }
            else
            {
                outer.Panel2Collapsed = !top && !bottom;
            }
            // With neither tree shown, the middle container is left alone, since its whole pane is
            // already collapsed. For example, only LeftBottom shown keeps the left pane and
            // collapses only splitLeftMiddle's Panel1.
            if (top || bottom)
            {
                middle.Panel1Collapsed = !top;
                middle.Panel2Collapsed = !bottom;
            }
        }

        /// <summary>
        /// Values are filled only when showing; while hidden, AfterSelect does not refresh them
        /// either.
        /// </summary>
        private void ShowDetails(bool show)
        {
            detailsPanel.Visible = show;
            detailsSplitter.Visible = show;
            if (show)
            {
                ShowDetailValues();
            }
        }

        #endregion

        #region Menus

        /// <summary>
        /// The tool bar, and beside it the filter box (a plain TextBox: a text box hosted in a
        /// ToolStrip gets no width under Mono).
        /// </summary>
        private void CreateToolStrip()
        {
            toolStrip = new ToolStrip();
            toolStrip.Dock = DockStyle.Fill;
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.ImageScalingSize = new Size(Schemas.Scale(16), Schemas.Scale(16));
            // The grid manager adds the buttons for the browser's actions.
            dataGridViewManager.AddToolStripItems(toolStrip);

            // The text box, added last, docks first at the far right, and the label docks to its
            // left. toolStrip.BringToFront makes the strip dock last, filling the rest.
            filterTextBox = new TextBox { Dock = DockStyle.Right, Width = Schemas.Scale(150) };
            // Every keystroke filters the grid by the trimmed text.
            filterTextBox.TextChanged += (s, e) => dataGridViewManager.Filter(filterTextBox.Text.Trim());
            Label filterLabel = new Label { Text = "Szukaj:", Dock = DockStyle.Right, AutoSize = true, TextAlign = ContentAlignment.MiddleRight, BackColor = toolStrip.BackColor, Font = toolStrip.Font };
            // The panel is as tall as the taller of the strip and the text box, plus 2.
            Panel toolPanel = new Panel { Dock = DockStyle.Top, Height = Math.Max(toolStrip.PreferredSize.Height, filterTextBox.PreferredHeight) + 2, BackColor = toolStrip.BackColor };
            toolPanel.Controls.Add(toolStrip);
            toolPanel.Controls.Add(filterLabel);
            toolPanel.Controls.Add(filterTextBox);
            toolStrip.BringToFront();
            Controls.Add(toolPanel);
        }

        private void CreateMainMenu()
        {
            MenuStrip menuStrip = new MenuStrip();
            ToolStripMenuItem edit = new ToolStripMenuItem("&Edycja");
            dataGridViewManager.AddMenuItems(edit.DropDownItems, false, false);
            // On each opening, the items are refreshed first and then the separators are tidied,
            // so the separators match the items shown this time.
            edit.DropDownOpening += (s, e) => { dataGridViewManager.RefreshItems(); ViewManager.TidySeparators(edit.DropDownItems); };
            menuStrip.Items.Add(edit);

            ToolStripMenuItem view = new ToolStripMenuItem("&Widok");
            for (int i = 0; i < 4; i++)
            {
                if (treeViewManagers[i] != null)
                {
                    // A copy is needed because the C# for variable is shared by all iterations;
                    // without it, every click handler would see the final value 4.
                    int position = i;
                    ToolStripMenuItem treeItem = new ToolStripMenuItem(TreeAt(i).Title);
                    treeItem.Checked = !treeViewManagers[i].IsHidden;
                    treeItem.Click += (s, e) =>
                    {
                        // Checked is toggled by hand and then applied through ShowTree, which also
                        // stores it.
                        treeItem.Checked = !treeItem.Checked;
                        ShowTree(position, treeItem.Checked);
                    };
                    view.DropDownItems.Add(treeItem);
                }
            }
            // The separator is added only when the menu has tree items above it.
            if (view.DropDownItems.Count > 0)
            {
                view.DropDownItems.Add(new ToolStripSeparator());
            }
            // The item is hidden when the browser has no visible detail column.
            ToolStripMenuItem detailsItem = new ToolStripMenuItem("Szczegóły") { Checked = detailsPanel.Visible, Available = browser.Details.VisibleCount > 0 };
            detailsItem.Click += (s, e) =>
            {
                detailsItem.Checked = !detailsItem.Checked;
                Settings.WriteUserBool(browser.Name, "ShowDetails", detailsItem.Checked);
                ShowDetails(detailsItem.Checked);
            };
            view.DropDownItems.Add(detailsItem);
            // The item is hidden when the browser defines no sums.
            ToolStripMenuItem sumsItem = new ToolStripMenuItem("Podsumowania") { Checked = sumsLabel.Visible, Available = browser.GridSums.Count > 0 };
            sumsItem.Click += (s, e) =>
            {
                sumsItem.Checked = !sumsItem.Checked;
                Settings.WriteUserBool(browser.Name, "ShowSums", sumsItem.Checked);
                sumsLabel.Visible = sumsItem.Checked;
            };
            view.DropDownItems.Add(sumsItem);
            menuStrip.Items.Add(view);

            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
        }

        /// <summary>
        /// Shows or hides a tree; a hidden tree is set to all its elements, so it filters nothing.
        /// </summary>
        private void ShowTree(int position, bool show)
        {
            // The setting is written before the panes are rearranged, so the choice holds for the
            // next opening.
            Settings.WriteUserBool(browser.Name, "IsTreeView" + treePositions[position], show);
            treeViewManagers[position].IsHidden = !show;
            ArrangeTrees();
            if (!show)
            {
                // A hidden tree is selected in full so it no longer narrows the rows.
                treeViewManagers[position].SelectAll();
            }
        }

        #endregion

        #region Selection, details, sums, informations

        private void AfterSelect()
        {
            ShowCount();
            if (detailsPanel.Visible)
            {
                ShowDetailValues();
            }
            // The previews are refreshed only when the preview pane is shown; otherwise the timer
            // is not started.
            if (previewTimer != null && !splitBottom.Panel2Collapsed)
            {
                previewTimer.Stop();
                previewTimer.Start();
            }
        }

        /// <summary>
        /// Rebuilds the list with one row per visible, non-hidden detail column. The value is left
        /// empty when there is no current row or the table has no column of that alias.
        /// </summary>
        private void ShowDetailValues()
        {
            detailsListView.BeginUpdate();
            detailsListView.Items.Clear();
            System.Data.DataRow dataRow = browser.Row;
            foreach (GridColumn gridColumn in browser.Details)
            {
                if (gridColumn.Visible && gridColumn.GridColumnType != GridColumnType.Hidden)
                {
                    string value = "";
                    if (dataRow != null && dataRow.Table.Columns.Contains(gridColumn.AliasName))
                    {
                        value = browser.RowValueAsString(dataRow, gridColumn.AliasName);
                    }
                    detailsListView.Items.Add(new ListViewItem(new string[] { gridColumn.Caption, value }));
                }
            }
            detailsListView.EndUpdate();
        }

        /// <summary>
        /// The number of rows (and of the selected ones) and the sums: of the selection when more than
        /// one row is selected, else of the filtered rows or of all.
        /// </summary>
        private void ShowCount()
        {
            // Data-change events can arrive before the layout exists or before the table is
            // opened; nothing is counted then.
            if (countLabel == null || browser.DataTable == null)
            {
                return;
            }
            // DefaultView counts the rows left after filtering, for example "Wierszy: 120,
            // zaznaczonych: 5". The selected part appears only when more than one row is selected.
            countLabel.Text = "Wierszy: " + browser.DataTable.DefaultView.Count + (browser.SelectedCount > 1 ? ", zaznaczonych: " + browser.SelectedCount : "");
            string sums = "";
            // A disabled GridSums counts 0 but still lists its sums.
            if (browser.GridSums.Count > 0)
            {
                foreach (GridSum gridSum in browser.GridSums)
                {
                    // The selection wins when more than one row is selected, then the filtered
                    // value, then the total. With one row selected and a filter on, FilteredValue
                    // is shown.
                    decimal value = browser.SelectedCount > 1 ? gridSum.SelectedValue : browser.GridSums.Filtered ? gridSum.FilteredValue : gridSum.Value;
                    // Entries are separated by three spaces, each being the caption, the value
                    // with 2 decimals and the unit when it has one.
                    sums += (sums != "" ? "   " : "") + gridSum.Caption + ": " + Utils.ToCurrencyString(value, 2) + (gridSum.Unit != "" ? " " + gridSum.Unit : "");
                }
            }
            sumsLabel.Text = sums;
        }

        private void ShowInformations()
        {
            if (statusStrip == null || statusStrip.IsDisposed)
            {
                return;
            }
            // OnInformation may be raised off the UI thread; the call is then queued on the status
            // strip's thread.
            if (statusStrip.InvokeRequired)
            {
                statusStrip.BeginInvoke((Action)ShowInformations);
                return;
            }
            // The labels are rebuilt on every call: the old ones are removed and disposed before
            // the current informations are added.
            foreach (ToolStripStatusLabel label in informationLabels)
            {
                statusStrip.Items.Remove(label);
                label.Dispose();
            }
            informationLabels.Clear();
            foreach (GridInformation gridInformation in browser.Informations)
            {
                ToolStripStatusLabel label = new ToolStripStatusLabel(gridInformation.Text + ": " + gridInformation.Value);
                if (!string.IsNullOrEmpty(gridInformation.ImageFileName))
                {
                    label.Image = Schemas.Image(gridInformation.ImageFileName, 16, 16);
                }
                informationLabels.Add(label);
                statusStrip.Items.Add(label);
            }
        }

        /// <summary>
        /// Picking mode: the selected row is the answer.
        /// </summary>
        private void Pick()
        {
            // With no current row, the window stays open.
            if (browser.Row != null)
            {
                DialogResult = DialogResult.OK;
            }
        }

        #endregion

        /// <summary>
        /// On closing: the settings are saved and the browser is let go, its selection (Row) kept
        /// for the caller.
        /// </summary>
        private void Detach()
        {
            // Settings are saved first, while the controls still hold their sizes. The preview
            // timer is then stopped, so no tick refreshes grids that are already detached.
            SaveSettings();
            previewTimer?.Stop();
            foreach (ViewManager viewManager in treeViewManagers)
            {
                viewManager?.Detach();
            }
            foreach (DataGridViewManager previewManager in previewManagers)
            {
                previewManager.Detach();
            }
            dataGridViewManager?.Detach();
        }

        #region Settings

        /// <summary>
        /// Clamps the distance between Panel1MinSize and size minus Panel2MinSize minus the
        /// splitter width. For example, width 800, Panel2MinSize 25 and splitter 4 give a maximum
        /// of 771, so a saved 900 becomes 771. A container too small for that range is left alone.
        /// </summary>
        private static void SetDistance(SplitContainer splitContainer, int distance)
        {
            int size = splitContainer.Orientation == Orientation.Vertical ? splitContainer.Width : splitContainer.Height;
            int max = size - splitContainer.Panel2MinSize - splitContainer.SplitterWidth;
            if (max > splitContainer.Panel1MinSize)
            {
                splitContainer.SplitterDistance = Math.Max(splitContainer.Panel1MinSize, Math.Min(distance, max));
            }
        }

        private void LoadSplitterSettings()
        {
            SetDistance(splitLeft, Settings.ReadUserInt(browser.Name, "SplitterLeft", Schemas.Scale(220)));
            SetDistance(splitLeftMiddle, Settings.ReadUserInt(browser.Name, "SplitterLeftMiddle", splitLeftMiddle.Height / 2));
            // The right and bottom splitters are stored as the size of Panel2 and turned back into
            // a distance. For example, width 1000, splitter 4 and a saved 220 give 776.
            // SaveSettings does the reverse.
            SetDistance(splitRight, splitRight.Width - splitRight.SplitterWidth - Settings.ReadUserInt(browser.Name, "SplitterRight", Schemas.Scale(220)));
            SetDistance(splitRightMiddle, Settings.ReadUserInt(browser.Name, "SplitterRightMiddle", splitRightMiddle.Height / 2));
            SetDistance(splitBottom, splitBottom.Height - splitBottom.SplitterWidth - Settings.ReadUserInt(browser.Name, "SplitterBottom", Schemas.Scale(180)));
        }

        /// <summary>
        /// The size and place of a window of its own (not of one shown inside another).
        /// </summary>
        private void LoadWindowSettings()
        {
            // A window shown inside another keeps the size its parent gives it.
            if (!TopLevel)
            {
                return;
            }
            // The browser's own size is used as the default when it is set; otherwise 1024 × 700,
            // scaled.
            int width = Settings.ReadUserInt(Name, "Width", browser.Width > 0 ? Schemas.Scale(browser.Width) : Schemas.Scale(1024));
            int height = Settings.ReadUserInt(Name, "Height", browser.Height > 0 ? Schemas.Scale(browser.Height) : Schemas.Scale(700));
            Size = new Size(width, height);
            // A picking window keeps its CenterParent start; only a plain window goes back to its
            // saved place.
            if (Settings.Exists(Name, "Left") && !IsDictionary)
            {
                StartPosition = FormStartPosition.Manual;
                Location = new Point(Settings.ReadUserInt(Name, "Left"), Settings.ReadUserInt(Name, "Top"));
            }
            if (Settings.ReadUserBool(Name, "FullScreen", false))
            {
                WindowState = FormWindowState.Maximized;
            }
        }

        /// <summary>
        /// On closing: the browser's column settings (and its previews'), the window and splitters.
        /// </summary>
        private void SaveSettings()
        {
            if (!loaded || settingsSaved)
            {
                return;
            }
            settingsSaved = true;
            // The delegate is cleared only if it is still this form's, so a handler set on the
            // browser by another window stays.
            if (browser.OnInformation == onInformation)
            {
                browser.OnInformation = null;
            }
            browser.SaveSettings();
            foreach (Grid grid in browser.Preview)
            {
                grid.SaveSettings();
            }
            if (TopLevel)
            {
                Settings.WriteUserBool(Name, "FullScreen", WindowState == FormWindowState.Maximized);
                // Bounds are written only in the normal state, so a maximized or minimized window
                // keeps its last normal bounds.
                if (WindowState == FormWindowState.Normal)
                {
                    Settings.WriteUserInt(Name, "Left", Left);
                    Settings.WriteUserInt(Name, "Top", Top);
                    Settings.WriteUserInt(Name, "Width", Width);
                    Settings.WriteUserInt(Name, "Height", Height);
                }
            }
            // Splitters are saved only while their pane is shown, because a collapsed pane's
            // distance does not reflect the user's layout; the stored value stays as it was.
            if (!splitLeft.Panel1Collapsed)
            {
                Settings.WriteUserInt(browser.Name, "SplitterLeft", splitLeft.SplitterDistance);
                Settings.WriteUserInt(browser.Name, "SplitterLeftMiddle", splitLeftMiddle.SplitterDistance);
            }
            if (!splitRight.Panel2Collapsed)
            {
                Settings.WriteUserInt(browser.Name, "SplitterRight", splitRight.Width - splitRight.SplitterWidth - splitRight.SplitterDistance);
                Settings.WriteUserInt(browser.Name, "SplitterRightMiddle", splitRightMiddle.SplitterDistance);
            }
            if (!splitBottom.Panel2Collapsed)
            {
                Settings.WriteUserInt(browser.Name, "SplitterBottom", splitBottom.Height - splitBottom.SplitterWidth - splitBottom.SplitterDistance);
                // previewTabControl exists here, because the bottom pane is collapsed whenever
                // there are no previews.
                Settings.WriteUserInt(browser.Name, "TabControl.SelectedIndex", previewTabControl.SelectedIndex);
            }
        }

        #endregion
    }
}
