/*
 * Builds a tree of categories from a table where each row may name a parent row. Rows with no
 * parent, or with a parent id of 0, become level-1 children of the root, and BuildSubcategory
 * recursively adds rows whose parent id matches. Selecting an element collects its own id and the
 * ids of all its descendants into an "IN (...)" condition on the identity column and adds their
 * rows to SelectedRows. Both id column names can be set explicitly or fall back to the
 * DataFunctions defaults for TableName.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galnevex.Library
{
    /// <summary>
    /// Drzewo kategorii.
    /// </summary>
    public class TreeCategory : Tree
    {
        // Construktor

        /// <summary>
        /// Konstruktor drzewa.
        /// </summary>
        /// 
        public TreeCategory()
        {
        }

        /// <summary>
        /// Buduj poddrzewo.
        /// </summary>
        /// <param name="parent">
        /// Element-rodzic.
        /// </param>
        /// <param name="level">
        /// Poziom.
        /// </param>
        /// 
        private void BuildSubcategory(TreeElement parent, int level)
        {
            // Each call scans every row, so building the tree takes one full pass per element.
            foreach (DataRow dataRow in DataTable.Rows)
            {
                // The first clause adds every row when the parent has no value. The calls shown
                // pass elements built from rows, so rows are matched by comparing the parent-id
                // column with the parent row's identity column as strings.
                if (parent != null && parent.Value == null || parent != null && dataRow[ParentIdentityColumnName].ToString() == (parent.Value as System.Data.DataRow)[IdentityColumnName].ToString())
                {
                    TreeElement treeElement = new TreeElement(dataRow[ColumnName].ToString(), dataRow, parent, level);
                    TreeElements.Add(treeElement);

                    // Recursion goes depth first, so each child follows its parent in
                    // TreeElements, before the parent's next sibling.
                    BuildSubcategory(treeElement, level + 1);
}
            }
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
                // A null or zero parent id marks a top-level category; every other row is added
                // only through BuildSubcategory.
                if (dataRow[ParentIdentityColumnName] == DBNull.Value || dataRow[ParentIdentityColumnName].ToString() == "0")
                {
                    TreeElement treeElement = new TreeElement(dataRow[ColumnName].ToString(), dataRow, parent, level);
                    TreeElements.Add(treeElement);

                    BuildSubcategory(treeElement, level + 1);
                }
            }
        }

        /// <summary>
        /// Zaznaczenie elementów poddrzewa.
        /// </summary>
        /// <param name="parent">
        /// Element-rodzic.
        /// </param>
        /// <param name="input">
        /// Ciąg znaków do poszerzenia.
        /// </param>
        /// <param name="output">
        /// Podzbiór identyfikatorów.
        /// </param>
        /// 
        private void SelectSubcategory(TreeElement parent, string input, out string output)
        {
            // output starts from the ids gathered so far, and this element's id is added after a
            // ", " separator when the list is not empty.
            output = input;

            if (output.Length > 0)
            {
                output = output + ", ";
            }

            // Utils.ToLong turns the id from the row's first column into a number, so the list
            // holds plain numbers. For an element 5 with child 7 and grandchild 9, the result is
            // "5, 7, 9".
            output = output + Utils.ToLong(parent.Id).ToString();

            // Children are found by scanning the whole flat list and comparing Parent ids, at any
            // depth, by recursion.
            foreach (TreeElement item in TreeElements)
            {
                if (item.Parent != null && parent.Id == item.Parent.Id)
                {
                    // Descendant rows go into SelectedRows; the element passed in by Select is
                    // added there by Select itself.
                    if (item.Value is System.Data.DataRow)
                    {
                        (SelectedRows).Add(item.Value as System.Data.DataRow);
                    }

                    SelectSubcategory(item, output, out output);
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
            SelectedRows.Clear();

            // Selecting the root removes the filter.
            if (treeElement.Level == 0)
            {
                SelectedConditional = "";
                SelectedText = "";
            }
            else
            {
                string output = "";

                if (treeElement.Value is System.Data.DataRow)
                {
                    SelectedRows.Add(treeElement.Value as System.Data.DataRow);
                }

                // output collects the ids of the element and all its descendants.
                SelectSubcategory(treeElement, output, out output);

                // For the example above this gives "<identity alias> IN (5, 7, 9)".
                SelectedConditional = DataFunctions.ColumnAlias(TableName, DataFunctions.Identity(TableName)) + " IN (" + output + ")";
                SelectedText = treeElement.Text;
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
            // All three values are reset first, so the result depends only on the list passed in.
            SelectedConditional = "";
            SelectedText = "";
            SelectedRows.Clear();

            foreach (TreeElement item in treeElements)
            {
                // If any selected element is the root, the filter is cleared and the loop stops,
                // as for selecting the root alone.
                if (item.Level <= 0)
                {
                    SelectedConditional = "";
                    SelectedText = "";
                    SelectedRows.Clear();
                    break;
                }

                // One condition per selected element, joined with OR; SelectedText gets the
                // element names separated by commas.
                if (!string.IsNullOrEmpty(SelectedConditional))
                {
                    SelectedConditional += " OR ";
                    SelectedText += ", ";
                }

                string output = "";

                if (item.Value is System.Data.DataRow)
                {
                    SelectedRows.Add(item.Value as System.Data.DataRow);
                }

                SelectSubcategory(item, output, out output);

                SelectedConditional += DataFunctions.ColumnAlias(TableName, DataFunctions.Identity(TableName)) + " IN (" + output + ")";
                SelectedText += item.Text;
            }

            if (AfterSelect != null) AfterSelect();
        }

        /// <summary>
        /// Nazwa kolumny, w której zapisany jest identyfikator rodzica. Jeżeli kolumna nie jest zdefiniowana, pobierana jest domyślana nazwa.
        /// </summary>
        /// 
        public string ParentIdentityColumnName
        {
            // An empty or unset name falls back to the default parent-id column for TableName.
            get { return string.IsNullOrEmpty(this.parentIdentityColumnName) ? DataFunctions.ParentIdentity(TableName) : this.parentIdentityColumnName; }
            set { this.parentIdentityColumnName = value; }
        }

        /// <summary>
        /// Nazwa kolumny, która jest identyfikatorem. Jeżeli kolumna nie jest zdefiniowana, pobierana jest domyślna nazwa.
        /// </summary>
        /// 
        public string IdentityColumnName
        {
            // An empty or unset name falls back to the default identity column for TableName.
            get { return string.IsNullOrEmpty(this.identityColumnName) ? DataFunctions.Identity(TableName) : this.identityColumnName; }
            set { this.identityColumnName = value; }
        }

        // Private

        private string parentIdentityColumnName;
        private string identityColumnName;
    }
}
