using System;
using System.Data;

namespace Galnevex.Library
{
    // Klasa obsługuje wyświetlenie przypomnienia

    public class Reminder
    {
        private DataTable dataTable;
        private int counter;

        // Konstruktor tworzy obiekt

        public Reminder()
        {
            dataTable = DataBase.Select("*", "_REMINDER", "ENABLED = TRUE AND DATE_START <= NOW", "", "", 0, 0);
        }

        // Metoda przesuwa wskaźnik na następne przypomnienie

        public bool Next()
        {
            // Post-increment compares the old value. With 2 rows this returns true twice and then
            // false, and Description and Save read row counter - 1.
            return counter++ < dataTable.Rows.Count;
        }

        // Właściwość zwraca treść przypomnienia

        public string Description
        {
            get { return dataTable.Rows[counter - 1]["DESCRIPTION"].ToString(); }
        }

        // Funkcja zapisuje informację o nowej dacie przypomnienia

        public void Save(DateTime dateTime, bool enabled)
        {
            DataRow dataRow = DataBase.Update("_REMINDER", Convert.ToInt64(dataTable.Rows[counter - 1]["ID__REMINDER"]));
            // Only the date part is stored. The time of day is dropped.
            dataRow["DATE_START"] = dateTime.ToString("yyyy-MM-dd");
            dataRow["ENABLED"] = enabled;
            DataBase.Post(dataRow);
        }
    }
}
