/*
 * Base class for trees whose selection becomes a filter condition. Open loads a DataTable
 * (distinct dates for TreeDate, otherwise a database query or an XML file), adds a root element,
 * hands it to the subclass Build at level 1, and then calls LoadSettings. Subclasses keep
 * TreeElements as one flat list linked through Parent and Level. Their Select overrides turn the
 * chosen elements into SelectedConditional and SelectedText and then call AfterSelect.
 * SaveSettings and LoadSettings store which elements were expanded by their Id, and the string
 * indexer matches them back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;

namespace Galnevex.Library
{
    /// <summary>
    /// Drzewo.
    /// </summary>
    public class Tree : View
    {
        /// <summary>
        /// Kontruktor drzewa.
        /// </summary>
        /// 
        public Tree()
        {
            // Expansion state is handled by LoadSettings and SaveSettings below instead.
            IsSettings = false;

            // Registers CreatePrint as the print of the current tree view.
            AddPrint("Aktualny widok drzewa", new CreatePrintDelegate(CreatePrint), true, false);

            SetInformation();
        }

        /// <summary>
        /// Po otwarciu widoku.
        /// </summary>
        public override void Open()
        {
            // A date tree needs one row per distinct date, not the full table, so it builds its
            // own query here.
            if (this is TreeDate)
            {
                try
                {
                    // Strips the time with DATEVALUE, excludes nulls in addition to Where, and
                    // orders and groups by the same expression. The alias adds "_" before the
                    // column name; TreeDate.Build reads the result through row[0], not by name.
                    DataTable = DataBase.Select("DATEVALUE(" + columnName + ") AS _" + columnName, TableName, DataFunctions.And("NOT " + columnName + " IS NULL", Where), "DATEVALUE(" + columnName + ")", "DATEVALUE(" + columnName + ")", 0, 0);
                }
                catch (Exception)
                {
                    // If the DATEVALUE query throws, the same query runs on the raw column, so
                    // values that differ only in time give separate rows.
                    DataTable = DataBase.Select(columnName + " AS _" + columnName, TableName, DataFunctions.And("NOT " + columnName + " IS NULL", Where), columnName, columnName, 0, 0);
                }
            }
            else
            {
                // Without a file name the rows come from the database, ordered by the tree column
                // and grouped by GroupBy.
                if (string.IsNullOrEmpty(FileName))
                {
                    DataTable = DataBase.Select("*", TableName, Where, columnName, GroupBy, 0, 0);
                }
                else
                {
                    // Otherwise the table named TableName is read from an XML file; if that file
                    // has no such table, DataTable becomes null.
                    System.Data.DataSet dataSet = new System.Data.DataSet();
                    dataSet.ReadXml(FileName);
                    DataTable = dataSet.Tables[TableName];
                }
            }

            // Each Open builds a new element list, so elements from an earlier Open are dropped.
            treeElements = new Collection<TreeElement>();

            string title;

            // Only the prefix of the root label depends on Title; the rest is Title in lower case.
            if (Title == "Kontrahenci")
            {
                title = "Wszyscy ";
            }
            else
            {
                title = "Wszystkie ";
            }

            // The root has no value and level 0, so its Id is "". LoadSettings expands it on first
            // use, and the Select overrides treat level 0 as "no filter".
            TreeElement parent = new TreeElement(title + Title.ToLower(), null);
            treeElements.Add(parent);

            // Subclasses add their elements starting at level 1 under the root.
            Build(parent, 1);

            // Must run after Build, because it looks elements up by Id.
            LoadSettings();

            if (OnOpen != null) OnOpen();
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
        protected virtual void Build(TreeElement parent, int level)
        {
        }

        /// <summary>
        /// Zaznaczenie elementu.
        /// </summary>
        /// <param name="treeElement">
        /// Element.
        /// </param>
        /// 
        public virtual void Select(TreeElement treeElement)
        {
        }

        /// <summary>
        /// Zaznaczenie elementów drzewa
        /// </summary>
        /// <param name="treeElements">
        /// Lista wszystkich elementów drzewa.
        /// </param>
        /// 
        public virtual void Select(List<TreeElement> treeElements)
        {
        }

        /// <summary>
        /// Zwraca wszystkie elementy drzewa jako tablica.
        /// </summary>
        /// <returns>
        /// Tablica elementów drzewa.
        /// </returns>
        /// 
        public object[] ToArray()
        {
            // The array is sized from the same list that is enumerated, so the copy keeps the list
            // order and fills every slot.
            object[] result = new object[treeElements.Count];

            int i = 0;

            foreach (var item in TreeElements)
            {
                result[i++] = item;
            }

            return result;
        }

        /// <summary>
        /// Elementy drzewa.
        /// </summary>
        /// 
        public Collection<TreeElement> TreeElements
        {
            get { return treeElements; }
        }

        /// <summary>
        /// Odczytaj ustawienia.
        /// </summary>
        /// 
        public override void LoadSettings()
        {
            // Settings.Exists tells a stored count of zero apart from no stored count at all.
            int expandCount = Settings.ReadUserInt(Name, "ExpandCount");

            // On first use only the root (Id "") is expanded.
            if (expandCount == 0 && !Settings.Exists(Name, "ExpandCount"))
            {
                this[""].IsExpand = true;
            }
            else
            {
                // Stored ids that no longer match any element are skipped.
                for (int i = 0; i < expandCount; i++)
                {
                    string id = Settings.ReadUserString(Name, "IsExpand" + i.ToString());

                    if (this[id] != null)
                    {
                        this[id].IsExpand = true;
                    }
                }
            }

            // The selected id is stored as a long; TreeDate year elements and the root have string
            // ids.
            Id = Settings.ReadUserLong(Name, "SelectedItem");
        }

        /// <summary>
        /// Zapisz ustawienia.
        /// </summary>
        /// 
        public override void SaveSettings()
        {
            // TreeElements is null until Open has run, so there is nothing to save yet.
            if (TreeElements == null)
            {
                return;
            }

            int expandCount = 0;

            // Expanded ids are written under consecutive keys IsExpand0, IsExpand1, and so on.
            // Keys left over from an earlier, larger count are not removed, but LoadSettings reads
            // only ExpandCount of them.
            foreach (TreeElement item in TreeElements)
            {
                if (item.IsExpand)
                {
                    Settings.WriteUserString(Name, "IsExpand" + expandCount.ToString(), item.Id);
                    expandCount++;
                }
            }

            Settings.WriteUserInt(Name, "ExpandCount", expandCount);
            Settings.WriteUserLong(Name, "SelectedItem", Id);
        }

        /// <summary>
        /// Wskaźnik na element drzewa.
        /// </summary>
        /// <param name="Id">
        /// Identyfikator elementu.
        /// </param>
        /// <returns>
        /// Element o podanym identyfikatorze.
        /// </returns>
        /// 
        public TreeElement this[string Id]
        {
            get
            {
                // A linear search that returns the first element with the id, or null if none has
                // it.
                foreach (TreeElement item in TreeElements)
                {
                    if (item.Id == Id)
                    {
                        return item;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Nazwa kolumny, której wartości są pobierane do filtrowania.
        /// </summary>
        /// 
        public string FilterColumnName
        {
            get { return filterColumnName; }
            set { filterColumnName = value; }
        }

        /// <summary>
        /// Nazwa kolumny w tabeli, za której wartości odpowiadają elementy drzewa. 
        /// </summary>
        /// 
        public string ColumnName
        {
            get { return columnName; }
            set { columnName = value; }
        }

        /// <summary>
        /// Warunek zaznaczenia.
        /// </summary>
        /// 
        public string SelectedConditional
        {
            get { return selectedConditional; }
            set { selectedConditional = value; }
        }

        /// <summary>
        /// Opis zaznaczenia.
        /// </summary>
        /// 
        public virtual string SelectedText
        {
            get { return selectedText; }
            set { selectedText = value; }
        }

        /// <summary>
        /// Delegat wywoływany po zaznaczeniu.
        /// </summary>
        /// 
        public EventDelegate AfterSelect
        {
            get { return afterSelect; }
            set { afterSelect = value; }
        }

        /// <summary>
        /// Buduj wydruk.
        /// </summary>
        /// <param name="printManager">
        /// Obsługa wydruku.
        /// </param>
        /// 
        public override void CreatePrint(PrintManager printManager)
        {
            PrintFunctions pf = CreatePrintFunctions(printManager);

            printManager.AddHeader(pf.HeaderLarge(Title, 100F));
            printManager.AddHeader(pf.Space());

            // Only elements backed by a DataRow are printed, so the root and the TreeDate elements
            // (string and number values) are left out.
            foreach (TreeElement item in treeElements)
            {
                if (item.Value is System.Data.DataRow)
                {
                    // PadLeft to the length plus Level*6 adds Level*6 leading spaces; for example,
                    // level 2 is indented by 12 spaces.
                    printManager.Add(pf.Text(item.Text.PadLeft(item.Text.Length + item.Level * 6, ' '), 100F, 0.25F, StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
                }
            }
        }

        // Private

        private Collection<TreeElement> treeElements;
        /// <summary>
        /// columnName has no default and is set through ColumnName; Open builds its queries from
        /// it.
        /// </summary>
        private string columnName;        
        /// <summary>
        /// These start as "" rather than null; TreeList compares FilterColumnName with "" to choose
        /// its filter form.
        /// </summary>
        private string filterColumnName = "";
        private string selectedConditional = "";
        private string selectedText = "";

        private EventDelegate afterSelect;
    }
}
