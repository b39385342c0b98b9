/*
 * Grid view over the _REMINDER table that lists the reminder date, text and active flag, and opens
 * EditorReminder for a row; its column names match the fields the editor binds.
 */
using System;

namespace Galnevex.Library
{
    /// <summary>
    /// Podgląd przypomnień.
    /// </summary>

	public class BrowserReminder : Browser
	{
        // Metoda tworząca obiekt

        public BrowserReminder()
		{
            TableName     = "_REMINDER";
            Title         = "Przypomnienia";
            ImageFileName = "przypomnienia.png";

            Editor = typeof(EditorReminder);

            AddColumn("Data przypomnienia", "DATE_START", GridColumnType.Date);
            AddColumn("Treść przypomnienia", "DESCRIPTION", GridColumnType.Text);
            AddColumn("Aktywne", "ENABLED", GridColumnType.Boolean);
        }
 	}
}
