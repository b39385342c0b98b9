/*
 * Keeps an ordered list of column totals for one table and works out their values in three ways.
 * Calculate strips alias prefixes from the shared filter, then sends one summing query per
 * distinct combined filter, so sums that share a filter are fetched together. CalculateRows
 * instead adds up a given set of in-memory rows into each SelectedValue. FilteredReset zeroes
 * FilteredValue. Enabled blocks only Calculate and Count, while the indexers and the enumerator
 * still reach every item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Galnevex.Library
{
    public class GridSums
    {
        /// <summary>
        /// Positions matter: Calculate names each query column SUM plus the list index and reads it
        /// back by that same index.
        /// </summary>
        private Collection<GridSum> gridSums;
        private string tableName;
        private string where;
        /// <summary>
        /// Only stored and exposed here; nothing in this class reads it.
        /// </summary>
        private bool filtered;
        private bool enabled;

        public GridSums()
        {
            gridSums = new Collection<GridSum>();
            enabled = true;
        }

        public void Add(GridSum gridSum)
        {
            gridSums.Add(gridSum);
        }

        public void Clear()
        {
            gridSums.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return gridSums.GetEnumerator();
        }

        public GridSum this[int index]
        {
            get
            {
                return gridSums[index];
            }
        }

        /// <summary>
        /// Returns the first match in list order, using a case-sensitive string comparison, or null
        /// if no sum has that column.
        /// </summary>
        public GridSum this[string columnName]
        {
            get
            {
                foreach (GridSum gridSum in gridSums)
                {
                    if (gridSum.ColumnName == columnName)
                    {
                        return gridSum;
                    }
                }
                return null;
            }
        }

        public void Calculate()
        {
            // Newlines become spaces so the word-start search below, which looks for the previous
            // space, also finds words that begin a line; the change is made on a local copy, so
            // the Where property keeps its text.
            string where = Where.Replace("\n", " ");

            if ((gridSums.Count > 0) && (enabled))
            {
                // Strips every "alias." qualifier from the filter, so "t.ID = 5 AND (x.A > 0)"
                // becomes "ID = 5 AND (A > 0)" and the columns resolve against the bare table name
                // used in the query. The loop ends when no dot is left after searchIndex; a dot in
                // a number or inside a quoted text is stepped over and kept.
                int searchIndex = 0;
                while (true)
                {
                    int indexLeft;

                    int dotIndex = where.IndexOf('.', searchIndex);
                    if (dotIndex < 0)
                    {
                        break;
                    }

                    // For "(x.A > 0)" the dot is at 2, the '(' gives 1 and the missing space gives
                    // 0, so indexLeft is 1 and "x." is cut out. When neither character exists,
                    // both values are 0 and indexLeft falls to 0.
                    int startExpressionIndex = where.LastIndexOf('(', dotIndex) + 1;
                    int startWordIndex = where.LastIndexOf(' ', dotIndex) + 1;
                    if ((startExpressionIndex > startWordIndex) && (startExpressionIndex >= 0))
                    {
                        indexLeft = startExpressionIndex;
                    }
                    else if ((startWordIndex > startExpressionIndex) && (startWordIndex >= 0))
                    {
                        indexLeft = startWordIndex;
                    }
                    else
                    {
                        indexLeft = 0;
                    }

                    // Splitting on the apostrophe gives an even number of parts when an odd number
                    // of quotes come before the dot, which means the dot sits inside an open
                    // literal. A word that does not start with a letter or an underscore, such as
                    // "1.5", is also skipped.
                    if (!(char.IsLetter(where[indexLeft]) || where[indexLeft] == '_') || where.Substring(0, dotIndex).Split('\'').Length % 2 == 0)
                    {
                        searchIndex = dotIndex + 1;
                        continue;
                    }
                    where = where.Substring(0, indexLeft) + where.Substring(dotIndex + 1);
                    // Cutting the text moves later characters left, so the scan restarts at the
                    // start of the shortened word and finds any further dot in it.
                    searchIndex = indexLeft;
                }

                // Flag marks sums already filled in this pass; clearing it first makes every sum
                // eligible again.
                foreach (GridSum gridSum in gridSums)
                {
                    gridSum.Flag = false;
                }

                for (int i1 = 0; i1 < gridSums.Count; i1++)
                {
                    if ((!gridSums[i1].Flag) && (gridSums[i1].ColumnName != string.Empty))
                    {
                        string columns = "";
                        // Filters are compared as plain strings, so two filters that mean the same
                        // but are written differently lead to separate queries.
                        string filter1 = DataFunctions.And(DataFunctions.Bracket(where), DataFunctions.Bracket(gridSums[i1].Where));
                        for (int i2 = 0; i2 < gridSums.Count; i2++)
                        {
                            string filter2 = DataFunctions.And(DataFunctions.Bracket(where), DataFunctions.Bracket(gridSums[i2].Where));
                            if ((filter1 == filter2) && (!gridSums[i2].Flag) && (gridSums[i2].ColumnName != string.Empty))
                            {
                                if (columns.Length > 0)
                                {
                                    columns += ", ";
                                }
                                // With sums 0 and 2 sharing a filter, the select list becomes
                                // "SUM(c0) AS SUM0, SUM(c2) AS SUM2".
                                columns = columns + $"SUM({gridSums[i2].ColumnName}) AS SUM{i2}";
                            }
                        }

                        if (columns.Length > 0)
                        {
                            DataRow dataRow = DataBase.TopSelect(columns, DataFunctions.TableName(tableName), filter1, "", "");
                            // Fills every sum with a column that has the same filter, including
                            // ones already flagged in this pass. The select list is built from
                            // unflagged ones only, but sums that share a filter are grouped and
                            // flagged together, so a matching sum is always present as a column;
                            // a sum without a column is left to its view (e.g. a balance).
                            for (int i3 = 0; i3 < gridSums.Count; i3++)
                            {
                                string filter3 = DataFunctions.And(DataFunctions.Bracket(where), DataFunctions.Bracket(gridSums[i3].Where));
                                if ((filter1 == filter3) && (gridSums[i3].ColumnName != string.Empty))
                                {
                                    // The alias built from i3 matches the one built from i2 above,
                                    // because both use the sum's list index.
                                    gridSums[i3].Value = Utils.ToDecimal(dataRow["SUM" + i3]);
                                    gridSums[i3].Flag = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only FilteredValue is reset; Value and SelectedValue keep their values.
        /// </summary>
        public void FilteredReset()
        {
            foreach (GridSum gridSum in gridSums)
            {
                gridSum.FilteredValue = decimal.Zero;
            }
        }

        /// <summary>
        /// Does not apply the shared Where and does not check Enabled. For rows with amounts 10, 20
        /// and 30 and a Where of "amount &gt; 15", SelectedValue becomes 50.
        /// </summary>
        public void CalculateRows(Collection<DataRow> dataRows)
        {
            foreach (GridSum gridSum in gridSums)
            {
                gridSum.SelectedValue = decimal.Zero;
                IEnumerable<DataRow> filteredRows;
                if ((!string.IsNullOrWhiteSpace(gridSum.Where)) && (dataRows.Count > 0))
                {
                    // The filter runs on the table of the first row passed in; with no rows, each
                    // SelectedValue stays 0.
                    DataTable parent = dataRows.First().Table;
                    string where = gridSum.Where;
                    // Intersect keeps only rows that were both passed in and matched by the
                    // filter; a DataRow is matched as the same object.
                    filteredRows = parent.Select(where).Intersect(dataRows);
                }
                else
                {
                    filteredRows = dataRows;
                }

                foreach (DataRow dataRow in filteredRows)
                {
                    // A sum with an empty column name keeps a SelectedValue of 0.
                    if (gridSum.ColumnName != string.Empty)
                    {
                        gridSum.SelectedValue += Utils.ToDecimal(dataRow[gridSum.ColumnName]);
                    }
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        public int Count
        {
            get
            {
                if (enabled)
                {
                    return gridSums.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public string TableName
        {
            get
            {
                return tableName;
            }
            set
            {
                tableName = value;
            }
        }

        public string Where
        {
            get
            {
                return where;
            }
            set
            {
                where = value;
            }
        }

        public bool Filtered
        {
            get
            {
                return filtered;
            }
            set
            {
                filtered = value;
            }
        }
    }
}
