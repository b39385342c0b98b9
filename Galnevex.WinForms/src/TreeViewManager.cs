/*
 * Shows a library Tree as a WinForms TreeView and keeps the two in step both ways. Build turns the
 * flat TreeElements list into nodes, restores the expand states and selects the saved element. A
 * user's selection goes through SelectElement into Tree.Id and Tree.Select. The Tree's OnOpen and
 * OnSelect callbacks come back through Synchronize into Build and SelectFromView. The building
 * flag stops these two paths from re-entering each other, and detached stops both once the control
 * is gone.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Shows a library Tree in a TreeView: the nodes come from TreeElements after every Open
    /// (OnOpen), expanded as IsExpand says, the saved element (Tree.Id) selected. Selecting a node
    /// sets Tree.Id and calls Tree.Select, whose AfterSelect refilters the browser's grid.
    /// </summary>
    public class TreeViewManager : ViewManager
    {
        private readonly Tree tree;
        private readonly TreeView treeView;
        /// <summary>
        /// Kept so Detach can tell whether the Tree's callbacks are still this manager's own
        /// delegates.
        /// </summary>
        private readonly EventDelegate onOpen;
        private readonly EventDelegate onSelect;
        /// <summary>
        /// True while nodes are rebuilt or Tree.Id is written. AfterSelect and SelectFromView then
        /// do nothing.
        /// </summary>
        private bool building;
        private bool detached;

        public TreeViewManager(Tree tree, Control parent)
            : base(tree)
        {
            this.tree = tree;
            treeView = new TreeView();
            treeView.Name = tree.Name;
            // Keeps the selected element highlighted when the tree loses focus.
            treeView.HideSelection = false;
            treeView.FullRowSelect = true;
            treeView.AfterSelect += TreeViewAfterSelect;
            treeView.AfterExpand += (s, e) => { if (e.Node.Tag is TreeElement treeElement) treeElement.IsExpand = true; };
            treeView.AfterCollapse += (s, e) => { if (e.Node.Tag is TreeElement treeElement) treeElement.IsExpand = false; };
            // A right click selects the node first, so the context menu acts on that element.
            treeView.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) treeView.SelectedNode = e.Node; };
            treeView.NodeMouseDoubleClick += (s, e) => UpdateClick(s, e);

            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            // The context menu gets only the IsContext options, with real shortcut keys.
            AddMenuItems(contextMenuStrip.Items, true, true);
            // Enabled states and separators are refreshed on each opening, because the row or
            // selection may have changed since the menu was built.
            contextMenuStrip.Opening += (s, e) => { RefreshItems(); TidySeparators(contextMenuStrip.Items); };
            treeView.ContextMenuStrip = contextMenuStrip;

            // The library may call back from another thread; Synchronize runs the work on the
            // control's thread.
            onOpen = () => Synchronize(Build);
            onSelect = () => Synchronize(SelectFromView);
            tree.OnOpen = onOpen;
            tree.OnSelect = onSelect;
            // Disposing the control unhooks the Tree, so callbacks stop reaching a dead control.
            treeView.Disposed += (s, e) => Detach();

            parent.Controls.Add(treeView);
            // If the Tree was already opened, its elements are shown now instead of waiting for
            // the next OnOpen.
            if (tree.TreeElements != null)
            {
                Build();
            }
        }

        public override void Detach()
        {
            detached = true;
            // The callbacks are cleared only if they are still this manager's. A newer manager
            // that replaced them keeps working.
            if (tree.OnOpen == onOpen)
            {
                tree.OnOpen = null;
            }
            if (tree.OnSelect == onSelect)
            {
                tree.OnSelect = null;
            }
        }

        public TreeView TreeView
        {
            get { return treeView; }
        }

        public Tree Tree
        {
            get { return tree; }
        }

        public override Control Control
        {
            get { return treeView; }
        }

        /// <summary>
        /// A hidden tree filters nothing: when reopened its first (all) element is selected.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Id 0 is looked up as an empty string, any other as its decimal text, e.g. 42 as "42".
        /// </summary>
        private static string IdOf(long id)
        {
            return id == 0 ? "" : id.ToString();
        }

        /// <summary>
        /// Depth-first search that returns the first node whose element Id matches, or null.
        /// </summary>
        private TreeNode FindNode(TreeNodeCollection nodes, string id)
        {
            foreach (TreeNode node in nodes)
            {
                if (((TreeElement)node.Tag).Id == id)
                {
                    return node;
                }
                TreeNode found = FindNode(node.Nodes, id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the nodes (elements hang under their Parent, in the order of TreeElements) and
        /// selects the element of Tree.Id, or the first one; Tree.Select then sets the filter.
        /// </summary>
        private void Build()
        {
            if (detached || treeView.IsDisposed || tree.TreeElements == null)
            {
                return;
            }
            building = true;
            try
            {
                treeView.BeginUpdate();
                treeView.Nodes.Clear();
                Dictionary<TreeElement, TreeNode> nodes = new Dictionary<TreeElement, TreeNode>();
                // Every node is created before any is attached, so a child listed before its
                // parent still finds it. An element whose Parent is not in the list becomes a
                // root.
                foreach (TreeElement treeElement in tree.TreeElements)
                {
                    nodes[treeElement] = new TreeNode(treeElement.Text) { Tag = treeElement };
                }
                foreach (TreeElement treeElement in tree.TreeElements)
                {
                    if (treeElement.Parent != null && nodes.ContainsKey(treeElement.Parent))
                    {
                        nodes[treeElement.Parent].Nodes.Add(nodes[treeElement]);
                    }
                    else
                    {
                        treeView.Nodes.Add(nodes[treeElement]);
                    }
                }
                // Expanding happens after all nodes are attached. AfterExpand then sets IsExpand
                // to true again, which matches the stored value.
                foreach (KeyValuePair<TreeElement, TreeNode> pair in nodes)
                {
                    if (pair.Key.IsExpand)
                    {
                        pair.Value.Expand();
                    }
                }
                TreeNode selected = IsHidden ? null : FindNode(treeView.Nodes, IdOf(tree.Id));
                if (selected == null && treeView.Nodes.Count > 0)
                {
                    selected = treeView.Nodes[0];
                }
                treeView.SelectedNode = selected;
                treeView.EndUpdate();
            }
            finally
            {
                building = false;
            }
            if (treeView.SelectedNode != null)
            {
                // Called once, outside the building block, so the filter is set a single time
                // after the whole rebuild.
                SelectElement((TreeElement)treeView.SelectedNode.Tag);
            }
        }

        private void TreeViewAfterSelect(object sender, TreeViewEventArgs e)
        {
            if (!building && !detached && e.Node != null)
            {
                SelectElement((TreeElement)e.Node.Tag);
            }
        }

        private void SelectElement(TreeElement treeElement)
        {
            // Exactly one element ends up Selected, or none if treeElement is not in the list.
            foreach (TreeElement element in tree.TreeElements)
            {
                element.Selected = element == treeElement;
            }
            // Writing Tree.Id under building keeps SelectFromView from acting on it while this
            // selection is already in progress.
            building = true;
            try
            {
                tree.Id = Utils.ToLong(treeElement.Id);
            }
            finally
            {
                building = false;
            }
            tree.Select(treeElement);
            // Popraw and Usuń depend on the new selection, so the menu states follow it.
            RefreshItems();
        }

        /// <summary>
        /// The OnSelect of the tree (its Id was set elsewhere): shows that element.
        /// </summary>
        private void SelectFromView()
        {
            if (building || detached || treeView.IsDisposed)
            {
                return;
            }
            TreeNode node = FindNode(treeView.Nodes, IdOf(tree.Id));
            // Tree.Open sets Id (its saved element) before OnOpen builds the new nodes.
            if (node != null && node != treeView.SelectedNode && tree.TreeElements.Contains((TreeElement)node.Tag))
            {
                // Setting SelectedNode raises AfterSelect, which runs SelectElement for the node.
                treeView.SelectedNode = node;
            }
        }

        /// <summary>
        /// Shows everything (the first element) and filters nothing.
        /// </summary>
        public void SelectAll()
        {
            if (treeView.Nodes.Count > 0)
            {
                // Reselecting the node that is already selected raises no AfterSelect, so the
                // element is selected directly here.
                if (treeView.SelectedNode == treeView.Nodes[0])
                {
                    SelectElement((TreeElement)treeView.Nodes[0].Tag);
                }
                else
                {
                    treeView.SelectedNode = treeView.Nodes[0];
                }
            }
        }
    }
}
