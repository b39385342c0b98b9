/*
 * Shows each row of the loaded table as a single-level list under the root and turns a selected
 * row into an equality condition. If FilterColumnName is set, the condition compares that column
 * with the row's id; otherwise it compares the table's identity column with it. Selecting several
 * rows joins their conditions with OR, and selecting the root clears the filter.
 */
using System.Collections.Generic;
using System.Data;

namespace Galnevex.Library
{
    /// <summary>
    /// Drzewo list.
    /// </summary>
    public class TreeList : Tree
    {
        // Construktor

        /// <summary>
        /// Konstruktor drzewa.
        /// </summary>
        /// 
        public TreeList()
        {
        }

        /// <summary>
        /// Buduj strukturę drzewa.
        /// </summary>
        /// <param name="parent">
        /// Element-rodzic.
        /// </param>
        /// <param name="level">
        /// Poziom.
        /// </param>
        /// 
        protected override void Build(TreeElement parent, int level)
        {
            foreach (DataRow dataRow in DataTable.Rows)
            {
                // Only the root, whose Value is null, gets children, so every row becomes a
                // level-1 element and there are no deeper levels.
                if (parent != null && parent.Value == null)
                {
                    // Labels come from ColumnName; the element Id is the value of the row's first
                    // column.
                    TreeElement treeElement = new TreeElement(dataRow[ColumnName].ToString(), dataRow, parent, level);
                    TreeElements.Add(treeElement);
                }
            }
        }

        /// <summary>
        /// Zaznaczenie elementu.
        /// </summary>
        /// <param name="treeElement">
        /// Element.
        /// </param>
        /// 
        public override void Select(TreeElement treeElement)
        {
            // SelectedRows is cleared before each selection, so only the current element's row
            // remains in it.
            SelectedRows.Clear();

            if (treeElement.Level == 0)
            {
                (SelectedConditional) = "";
                SelectedText = "";
            }
            else if (treeElement.Level == 1)
            {
                if (treeElement.Value is System.Data.DataRow)
                {
                    (SelectedRows).Add(treeElement.Value as System.Data.DataRow);
                }

                // A non-empty FilterColumnName filters another column by the selected id,
                // converted to a number; the empty default filters the table's own identity
                // column.
                if (FilterColumnName != "")
                {
                    SelectedConditional = DataFunctions.WhereEquals(FilterColumnName, Utils.ToLong(treeElement.Id));
                    (SelectedText) = treeElement.Text;
                }
                else
                {
                    // Here the Id text is added to the condition without conversion.
                    SelectedConditional = DataFunctions.ColumnAlias(TableName, DataFunctions.Identity(TableName)) + " = " + treeElement.Id;
                    SelectedText = treeElement.Text;
                }
            }

            if (AfterSelect != null) AfterSelect();
        }

        /// <summary>
        /// Zaznaczenie elementów drzewa
        /// </summary>
        /// <param name="treeElements">
        /// Lista wszystkich elementów drzewa.
        /// </param>
        /// 
        public override void Select(List<TreeElement> treeElements)
        {
            // Everything is reset first, so the result reflects only the list passed in.
            SelectedRows.Clear();
            SelectedConditional = "";
            SelectedText = "";

            foreach (TreeElement item in treeElements)
            {
                // If the root is in the selection, the filter and the rows are cleared and the
                // remaining elements are ignored.
                if (item.Level == 0)
                {
                    SelectedConditional = "";
                    SelectedText = "";
                    SelectedRows.Clear();
                    break;
                }
                else if (item.Level == 1)
                {
                    // " OR " and ", " are added only between entries, never before the first one.
                    if (!string.IsNullOrEmpty(SelectedConditional))
                    {
                        SelectedConditional += " OR ";
                        SelectedText += ", ";
                    }

                    if (item.Value is System.Data.DataRow)
                    {
                        (SelectedRows).Add(item.Value as System.Data.DataRow);
                    }

                    if (FilterColumnName != "")
                    {
                        SelectedConditional += DataFunctions.WhereEquals(FilterColumnName, Utils.ToLong(item.Id));
                        SelectedText += item.Text;
                    }
                    else
                    {
                        SelectedConditional += DataFunctions.ColumnAlias(TableName, DataFunctions.Identity(TableName)) + " = " + item.Id;
                        SelectedText += item.Text;
                    }
                }
            }

            if (AfterSelect != null) AfterSelect();
        }
    }
}
