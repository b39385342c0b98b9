using System;

namespace Galnevex.Library
{
    /// <summary>
    /// Formularz przypomnienia.
    /// </summary>

    public class EditorReminder : Editor
	{
        // Metoda tworząca obiekt

        public EditorReminder()
		{
            TableName            = "_REMINDER";
            DescriptionColumnName = "DESCRIPTION";
            ImageFileName        = "przypomnienia.png";

            // Ustawia wszystkie kontrolki na formularzu

            AddSection("Dane podstawowe");
            AddDataField("Data przypomnienia", "DATE_START", EditorFieldType.Date, true);
            AddDataField("Treść przypomnienia", "DESCRIPTION", EditorFieldType.LongText, true);
            AddDataField("Aktywne", "ENABLED", EditorFieldType.Boolean);
        }

        // Metoda wywoływana podczas otworzenia okna

        protected override void SetDefault()
        {
            // A new reminder is dated now, so Reminder picks it up on its next query once it is
            // enabled, unless the date is moved forward.
            this["DATE_START"].Value = Now;
        }
    }
}
