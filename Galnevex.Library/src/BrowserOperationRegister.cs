/*
 * Configures a read-only browser of the _REGISTER table joined to user names, showing the newest
 * operations first and filtered by a date tree and a user list.
 */
using System;

namespace Galnevex.Library
{
    /// <summary>
    /// Rejestr operacji.
    /// </summary>
    public class BrowserOperationRegister : Browser
    {
        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// 
        public BrowserOperationRegister()
        {
            TableName = "_REGISTER";

            // Sorting on DT descending puts the most recent entries at the top.
            SortColumn = "DT";
            SortDescending = true;

            Title = "Rejestr operacji";
            ImageFileName = "operations.png";

            // The NAME column comes from the _USER table, not from _REGISTER itself.
            AddColumn("Użytkownik", "NAME", "_USER", GridColumnType.Text);
            AddColumn("Data i czas", "DT", GridColumnType.DateTime);
            AddColumn("Operacja", "OPERATION", GridColumnType.LongText);
            AddColumn("Okno", "WINDOW", GridColumnType.LongText);

            // The date tree groups entries by the DT column, and the user list filters by user
            // name; neither can change the data.
            SetLeftTopTreeDate("Data operacji", "DT", "_REGISTER");
            SetLeftBottomTreeList("Użytkownik", "NAME", "_USER", "", "", "user.png").IsReadOnly = true;

            IsReadOnly = true;
        }
    }
}
