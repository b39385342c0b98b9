/*
 * Shows the distinct dates of ColumnName as a year, month and day tree and turns a selected
 * element into YEAR, MONTH and DAY conditions on that column. Open sets GroupBy, so the base query
 * returns one row per date, ordered by date. Build then adds year, month and day elements at
 * levels 1 to 3. Each element's Value encodes its date as digits (year, year*100+month, or
 * year*10000+month*100+day), and Select cuts those digits apart with Substring.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galnevex.Library
{
    /// <summary>
    /// Drzewo dat.
    /// </summary>
    public class TreeDate : Tree
    {
        // Construktor

        /// <summary>
        /// Konstruktor drzewa.
        /// </summary>
        /// 
        public TreeDate()
        {
        }

        /// <summary>
        /// Po otwarciu widoku.
        /// </summary>
        /// 
        public override void Open()
        {
            // Must be set before base.Open, which groups the query by GroupBy.
            GroupBy = ColumnName;

            base.Open();
        }

        /// <summary>
        /// The offsets in these three helpers assume Utils.ToDateString puts the year at positions
        /// 0–3, the month at 5–6 and the day at 8–9.
        /// </summary>
        private string GetYear(string value)
        {
            return Utils.ToDateString(value).Substring(0, 4);
        }

        private string GetMonth(string value)
        {
            return Utils.ToDateString(value).Substring(5, 2);
        }

        private string GetDay(string value)
        {
            return Utils.ToDateString(value).Substring(8, 2);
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
            // These hold the year, month and day of the previous row. Because the rows are sorted,
            // a new element is needed only when one of them changes.
            string year = "";
            string month = "";
            string day = "";

            TreeElement yearTreeElement = null;
            TreeElement monthTreeElement = null;

            foreach (DataRow row in DataTable.Rows)
            {
                // row[0] is the aliased date column from Open.
                string dateValue = Utils.ToDateString(row[0]);

                string yearString = GetYear(dateValue);
                string monthString = GetMonth(dateValue);
                string dayString = GetDay(dateValue);

                int yearInt = Utils.ToInt(yearString);
                int monthInt = Utils.ToInt(monthString);
                int dayInt = Utils.ToInt(dayString);

                // A change of year starts a new year element and resets month and day, so the same
                // month number in the next year gets its own element.
                if (year != yearString)
                {
                    year = yearString;
                    month = "";
                    day = "";

                    yearTreeElement = new TreeElement(yearString.ToString(), yearString, parent, level);
                    // Each new element goes to the front of TreeElements, so the list ends up in
                    // the reverse of the query order, with the root from Open last.
                    TreeElements.Insert(0, yearTreeElement);

                    day = "";
                }

                // yearTreeElement is never null here, because the first row always creates a year.
                if (month != monthString && yearTreeElement != null)
                {
                    month = monthString;
                    day = "";

                    // year*100+month always puts the month in the last two digits, including
                    // single-digit months; for example, year 2021 and month 3 give 202103, so
                    // Select can read the month with Substring(4, 2).
                    monthTreeElement = new TreeElement(Utils.ToMonthString(monthInt), yearInt * 100 + monthInt, yearTreeElement, level + 1);
                    TreeElements.Insert(0, monthTreeElement);

                    day = "";
                }

                if (day != dayString && yearTreeElement != null && monthTreeElement != null)
                {
                    day = dayString;

                    // The value year*10000+month*100+day gives eight digits. The label adds the
                    // weekday name taken from the parsed date.
                    TreeElement dayTreeElement = new TreeElement(dayString.ToString() + ". " + Utils.ToDayInTheWeekString((int)Convert.ToDateTime(dateValue).DayOfWeek), yearInt * 10000 + monthInt * 100 + dayInt, monthTreeElement, level + 2);
                    TreeElements.Insert(0, dayTreeElement);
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
            // The level decides how many digits of Value are used: 4 for a year, 6 for a month, 8
            // for a day.
            if (treeElement.Level == 0)
            {
                SelectedConditional = "";
                SelectedText = "";
            }
            else if (treeElement.Level == 1)
            {
                // Year elements hold the year string itself, so it goes into the condition
                // unchanged.
                SelectedConditional = "YEAR(" + ColumnName + ") = " + treeElement.Value?.ToString();
                SelectedText = "Rok " + treeElement.Value.ToString();
            }
            else if (treeElement.Level == 2)
            {
                string date = treeElement.Value.ToString();
                // Months are matched by both YEAR and MONTH, so the same month in other years is
                // not included.
                SelectedConditional = "YEAR(" + ColumnName + ") = " + date.Substring(0, 4) + " AND MONTH(" + ColumnName + ") = " + date.Substring(4, 2);
                SelectedText = Utils.ToMonthString(Utils.ToInt(date.Substring(4, 2))) + " " + date.Substring(0, 4);
            }
            else if (treeElement.Level == 3)
            {
                string date = treeElement.Value.ToString();
                // Comparing year, month and day separately also matches rows that have a time part
                // on that day.
                SelectedConditional = "YEAR(" + ColumnName + ") = " + date.Substring(0, 4) + " AND MONTH(" + ColumnName + ") = " + date.Substring(4, 2) + " AND DAY(" + ColumnName + ") = " + date.Substring(6, 2);
                SelectedText = date.Substring(6, 2) + ". " + Utils.ToMonthString(Utils.ToInt(date.Substring(4, 2))) + " " + date.Substring(0, 4);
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
            // Unlike the other trees, this one has no SelectedRows to clear, because its elements
            // carry no data rows.
            SelectedConditional = "";
            SelectedText = "";

            foreach (TreeElement item in treeElements)
            {
                // A selected root clears the whole filter and ends the loop.
                if (item.Level == 0)
                {
                    SelectedConditional = "";
                    SelectedText = "";
                    break;
                }
                else if (item.Level == 1)
                {
                    // The conditions of several elements are joined with OR, so any mix of years,
                    // months and days can be chosen together.
                    if (!string.IsNullOrEmpty(SelectedConditional))
                    {
                        SelectedConditional += " OR ";
                        SelectedText += ", ";
                    }

                    SelectedConditional += "YEAR(" + ColumnName + ") = " + item.Value?.ToString();
                    SelectedText += "Rok " + item.Value.ToString();
                }
                else if (item.Level == 2)
                {
                    if (!string.IsNullOrEmpty(SelectedConditional))
                    {
                        SelectedConditional += " OR ";
                        SelectedText += ", ";
                    }

                    string date = item.Value.ToString();
                    SelectedConditional += "YEAR(" + ColumnName + ") = " + date.Substring(0, 4) + " AND MONTH(" + ColumnName + ") = " + date.Substring(4, 2);
                    SelectedText += Utils.ToMonthString(Utils.ToInt(date.Substring(4, 2))) + " " + date.Substring(0, 4);
                }
                else if (item.Level == 3)
                {
                    if (!string.IsNullOrEmpty(SelectedConditional))
                    {
                        SelectedConditional += " OR ";
                        SelectedText += ", ";
                    }

                    string date = item.Value.ToString();
                    SelectedConditional += "YEAR(" + ColumnName + ") = " + date.Substring(0, 4) + " AND MONTH(" + ColumnName + ") = " + date.Substring(4, 2) + " AND DAY(" + ColumnName + ") = " + date.Substring(6, 2);
                    SelectedText += date.Substring(6, 2) + ". " + Utils.ToMonthString(Utils.ToInt(date.Substring(4, 2))) + " " + date.Substring(0, 4);
                }
            }

            if (AfterSelect != null) AfterSelect();
        }
    }
}
