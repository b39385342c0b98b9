/*
 * Shows a Choice as a modal pick list: each section is a bold top node with its items as child
 * nodes, and the first item whose id equals the current Choice.Id starts selected. Choosing an
 * item with the button, a double click or Enter, or picking a row in the ViewMore list, goes
 * through Pick. Pick stores the id in the Choice, saves its settings and closes with OK, after
 * which Choose returns that id.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Pick list of a Choice: its sections with their items, and the "more" button that opens
    /// Choice.ViewMore to pick from the full list.
    /// </summary>
    public class FormChoice : Form
    {
        private readonly Choice choice;
        private TreeView treeView;
        private Button buttonChoose;

        public FormChoice(Choice choice)
        {
            this.choice = choice;

            Text = string.IsNullOrEmpty(choice.Title) ? "Wybierz" : choice.Title;
            // The name is unique per column of the Choice.
            Name = "FormChoice." + choice.ColumnName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(Schemas.Scale(440), Schemas.Scale(380));

            int buttonHeight = Schemas.Scale(23);
            int buttonWidth = Schemas.Scale(90);
            // The left margin of the tree; it moves to the right of the picture when the Choice
            // has an image.
            int left = 8;
            if (!string.IsNullOrEmpty(choice.ImageFileName))
            {
                PictureBox pictureBox = new PictureBox();
                pictureBox.Image = Schemas.Image(choice.ImageFileName, 48, 48);
                pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
                pictureBox.SetBounds(8, 8, Schemas.Scale(48), Schemas.Scale(48));
                Controls.Add(pictureBox);
                left = pictureBox.Right + 8;
            }

            treeView = new TreeView();
            treeView.Name = "Choice";
            treeView.HideSelection = false;
            treeView.FullRowSelect = true;
            treeView.ShowLines = false;
            // The tree's height leaves room below it for the button row: an 8 margin above, 8
            // between the tree and the buttons, and 8 below the buttons.
            treeView.SetBounds(left, 8, ClientSize.Width - left - 8, ClientSize.Height - 24 - buttonHeight);
            treeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            foreach (ChoiceSection section in choice.Sections)
            {
                TreeNode sectionNode = treeView.Nodes.Add(section.Title);
                sectionNode.NodeFont = new Font(Font, FontStyle.Bold);
                foreach (DataFieldListItem item in section.DataFieldListItems)
                {
                    TreeNode node = sectionNode.Nodes.Add(item.Value);
                    node.Tag = item;
                    // Only the first matching item is selected, so an id listed in two sections
                    // selects the one in the earlier section.
                    if (item.Id == choice.Id && treeView.SelectedNode == null)
                    {
                        treeView.SelectedNode = node;
                    }
                }
            }
            treeView.ExpandAll();
            // Wybierz is enabled only on item nodes; section nodes have no Tag, so ChosenItem is
            // null for them.
            treeView.AfterSelect += delegate { buttonChoose.Enabled = ChosenItem != null; };
            treeView.NodeMouseDoubleClick += delegate (object sender, TreeNodeMouseClickEventArgs e)
            {
                // A double click on a section node does not pick anything.
                if (e.Node.Tag is DataFieldListItem)
                {
                    treeView.SelectedNode = e.Node;
                    ChooseClick(sender, e);
                }
            };
            treeView.KeyDown += delegate (object sender, KeyEventArgs e)
            {
                // Enter picks only on an item node; Handled keeps the key from being processed
                // further.
                if (e.KeyCode == Keys.Enter && ChosenItem != null)
                {
                    e.Handled = true;
                    ChooseClick(sender, e);
                }
            };
            Controls.Add(treeView);

            Button buttonCancel = new Button();
            buttonCancel.Text = "Anuluj";
            buttonCancel.SetBounds(ClientSize.Width - 8 - buttonWidth, ClientSize.Height - 8 - buttonHeight, buttonWidth, buttonHeight);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(buttonCancel);
            CancelButton = buttonCancel;

            buttonChoose = new Button();
            buttonChoose.Text = "&Wybierz";
            buttonChoose.SetBounds(buttonCancel.Left - 8 - buttonWidth, buttonCancel.Top, buttonWidth, buttonHeight);
            buttonChoose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // The initial state follows the preselected node, if there is one.
            buttonChoose.Enabled = ChosenItem != null;
            buttonChoose.Click += new EventHandler(ChooseClick);
            Controls.Add(buttonChoose);

            if (choice.isViewMore)
            {
                Button buttonMore = new Button();
                buttonMore.Text = string.IsNullOrEmpty(choice.MoreCaption) ? "Więcej..." : choice.MoreCaption;
                // The button is at least as wide as the others and grows to fit a longer caption:
                // the measured text plus 20, scaled.
                int moreWidth = Math.Max(buttonWidth, TextRenderer.MeasureText(buttonMore.Text, Font).Width + Schemas.Scale(20));
                buttonMore.SetBounds(8, buttonCancel.Top, moreWidth, buttonHeight);
                buttonMore.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                buttonMore.Click += new EventHandler(MoreClick);
                Controls.Add(buttonMore);
            }

            // Focus and scrolling wait until the form is shown, so the preselected node is in view
            // even in a long list.
            Shown += delegate
            {
                treeView.Focus();
                if (treeView.SelectedNode != null)
                {
                    treeView.SelectedNode.EnsureVisible();
                }
            };
        }

        /// <summary>
        /// Shows the list and returns the chosen id, or 0 when cancelled. A pick (DialogResult.OK)
        /// sets Choice.Id and remembers it in settings.
        /// </summary>
        public long Choose()
        {
            // Returns choice.Id only after Pick has set it; Anuluj or Escape give 0.
            return ShowDialog() == DialogResult.OK ? choice.Id : 0;
        }

        private DataFieldListItem ChosenItem
        {
            // Null when nothing is selected or the selected node is a section.
            get { return treeView.SelectedNode == null ? null : treeView.SelectedNode.Tag as DataFieldListItem; }
        }

        private void ChooseClick(object sender, EventArgs e)
        {
            if (ChosenItem == null)
            {
                return;
            }
            Pick(ChosenItem.Id);
        }

        /// <summary>Opens the ViewMore list as a picking dialog; its picked row's id is the choice.</summary>
        private void MoreClick(object sender, EventArgs e)
        {
            // ViewMore is a type created with its parameterless constructor. A Browser opens
            // through BrowserOpen and any other View through ViewOpen, both as picking windows
            // that return whether a row was picked.
            Galnevex.Library.View view = (Galnevex.Library.View)Activator.CreateInstance(choice.ViewMore);
            bool picked = view is Browser ? Controller.BrowserOpen((Browser)view, true) : Controller.ViewOpen(view, true);
            if (picked && view.Row != null)
            {
                // The first column of the picked row is taken as the id.
                Pick(Utils.ToLong(view.Row[0]));
            }
        }

        private void Pick(long id)
        {
            // The id is set before SaveSettings, so the saved value is the new pick; setting
            // DialogResult then closes the modal form.
            choice.Id = id;
            choice.SaveSettings();
            DialogResult = DialogResult.OK;
        }
    }
}
