using System;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// The window of a Grid or a Tree that is not a Browser (ViewOpen, BrowserOpen of a grid, the
    /// dictionary trees of the menu): the tool bar of its actions and options, the grid or tree with
    /// its context menu, the row count and sums. As a picking window (IsDictionary) it has
    /// Wybierz/Anuluj and closes with DialogResult.OK and View.Row set.
    /// </summary>
    public class FormView : Form
    {
        private readonly Galnevex.Library.View view;
        private ViewManager viewManager;
        protected ToolStrip toolStrip;
        private ToolStripStatusLabel countLabel;
        private bool loaded;
        private bool settingsSaved;

        public FormView(Galnevex.Library.View view)
        {
            this.view = view;
            StartPosition = FormStartPosition.CenterParent;
            Load += FormLoad;
            // Settings are saved before the manager detaches. The selection (Row) stays for the
            // caller.
            FormClosed += (s, e) =>
            {
                SaveSettings();
                // The selection (Row) stays for the caller.
                viewManager?.Detach();
            };
        }

        public Galnevex.Library.View View
        {
            get { return view; }
        }

        /// <summary>Picking mode: Wybierz/Anuluj, a double click or Enter picks the row (DialogResult.OK).</summary>
        public bool IsDictionary { get; set; }

        protected ViewManager ViewManager
        {
            get { return viewManager; }
        }

        protected virtual void FormLoad(object sender, EventArgs e)
        {
            Name = view.Name;
            Text = view.Title;
            SuspendLayout();
            Control control;
            if (view is Tree tree)
            {
                TreeViewManager treeViewManager = new TreeViewManager(tree, this);
                if (IsDictionary)
                {
                    // Only in picking mode does a double click pick.
                    treeViewManager.TreeView.NodeMouseDoubleClick += (s, a) => Pick();
                }
                viewManager = treeViewManager;
                control = treeViewManager.TreeView;
            }
            else
            {
                Grid grid = (Grid)view;
                grid.LoadSettings();
                DataGridViewManager dataGridViewManager = new DataGridViewManager(grid, this);
                if (IsDictionary)
                {
                    dataGridViewManager.DefaultAction = (s, a) => Pick();
                }
                // The count and sums follow both data changes and the selection, because the sums
                // cover the selection when it has more than one row.
                dataGridViewManager.ViewManagerDataChange += manager => ShowCount();
                dataGridViewManager.ViewManagerSelect += manager => ShowCount();
                viewManager = dataGridViewManager;
                control = dataGridViewManager.DataGridView;
            }
            control.Dock = DockStyle.Fill;

            toolStrip = new ToolStrip();
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.ImageScalingSize = new Size(Schemas.Scale(16), Schemas.Scale(16));
            viewManager.AddToolStripItems(toolStrip);
            Controls.Add(toolStrip);

            if (IsDictionary)
            {
                Panel buttonsPanel = new Panel { Dock = DockStyle.Bottom, Height = Schemas.Scale(40) };
                Button buttonCancel = new Button { Text = "Anuluj", Anchor = AnchorStyles.Top | AnchorStyles.Right, Size = new Size(Schemas.Scale(90), Schemas.Scale(26)), DialogResult = DialogResult.Cancel };
                Button buttonSelect = new Button { Text = "&Wybierz", Anchor = AnchorStyles.Top | AnchorStyles.Right, Size = buttonCancel.Size };
                // The buttons are placed from the panel's width before docking; the Right anchor
                // keeps the same gap once docking widens the panel.
                buttonCancel.Location = new Point(buttonsPanel.Width - buttonCancel.Width - Schemas.Scale(8), Schemas.Scale(7));
                buttonSelect.Location = new Point(buttonCancel.Left - buttonSelect.Width - Schemas.Scale(8), Schemas.Scale(7));
                // Wybierz has no DialogResult, so the window closes only when Pick finds a row.
                buttonSelect.Click += (s, a) => Pick();
                buttonsPanel.Controls.Add(buttonSelect);
                buttonsPanel.Controls.Add(buttonCancel);
                Controls.Add(buttonsPanel);
                CancelButton = buttonCancel;
            }

            if (view is Grid)
            {
                StatusStrip statusStrip = new StatusStrip();
                countLabel = new ToolStripStatusLabel();
                statusStrip.Items.Add(countLabel);
                Controls.Add(statusStrip);
            }
            // Brought to the front, the grid or tree docks last and fills what the tool strip,
            // buttons and status bar leave.
            control.BringToFront();
            ResumeLayout(true);

            // Only a top-level window is sized: from the saved size, else the view's own size
            // scaled, else 700 x 500.
            if (TopLevel)
            {
                Size = new Size(Settings.ReadUserInt(Name, "Width", view.Width > 0 ? Schemas.Scale(view.Width) : Schemas.Scale(700)),
                    Settings.ReadUserInt(Name, "Height", view.Height > 0 ? Schemas.Scale(view.Height) : Schemas.Scale(500)));
            }
            view.Open();
            control.Select();
            // Set last, so a load that failed never saves settings on close.
            loaded = true;
        }

        /// <summary>
        /// The number of rows and the sums of the grid (of the selection when more than one row is
        /// selected).
        /// </summary>
        private void ShowCount()
        {
            Grid grid = view as Grid;
            // countLabel is null for a tree, so a tree never reaches the grid below.
            if (countLabel == null || grid.DataTable == null)
            {
                return;
            }
            string text = "Wierszy: " + grid.DataTable.DefaultView.Count;
            if (grid.GridSums.Count > 0)
            {
                foreach (GridSum gridSum in grid.GridSums)
                {
                    decimal value = grid.SelectedCount > 1 ? gridSum.SelectedValue : gridSum.Value;
                    text += "   " + gridSum.Caption + ": " + Utils.ToCurrencyString(value, 2) + (gridSum.Unit != "" ? " " + gridSum.Unit : "");
                }
            }
            countLabel.Text = text;
        }

        private void Pick()
        {
            if (view.Row != null)
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void SaveSettings()
        {
            // Settings are saved once, and only after a full load.
            if (!loaded || settingsSaved)
            {
                return;
            }
            settingsSaved = true;
            view.SaveSettings();
            // Only a top-level window in the Normal state stores its size.
            if (TopLevel && WindowState == FormWindowState.Normal)
            {
                Settings.WriteUserInt(Name, "Width", Width);
                Settings.WriteUserInt(Name, "Height", Height);
            }
        }
    }
}
