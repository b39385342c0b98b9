/*
 * Edits one weekday of the schedule in GridHarmonogramCzasuPracy. It takes the minute counts from
 * the grid's current row and shows them as times of day on a fixed date. ValueChanged keeps the
 * start, end and duration consistent.
 */
using Galnevex.Library;

namespace TalroVia.Classes.KadryPlace
{
    public class EditorHarmonogramCzasuPracy : Editor
    {
        public EditorHarmonogramCzasuPracy()
        {
            ImageFileName = "czas.png";
            ButtonText = "&Zapisz";
        }

        public override void Create()
        {
            // OwnerView must be a GridHarmonogramCzasuPracy before Create runs. Each minute count
            // is split into hours and minutes, so 450 gives 7:30, and a count of 1440 or more
            // makes the DateTime constructor throw.
            GridHarmonogramCzasuPracy grid = OwnerView as GridHarmonogramCzasuPracy;
            AddSection("Czas pracy");
            AddDataField("Godzina rozpoczęcia pracy", "ROZPOCZECIE", EditorFieldType.Time, true, 0, "", new System.DateTime(2000, 1, 1, Utils.ToInt(grid.Row["ROZPOCZECIE"]) / 60, Utils.ToInt(grid.Row["ROZPOCZECIE"]) % 60, 0));
            AddDataField("Godzina zakończenia pracy", "ZAKONCZENIE", EditorFieldType.Time, true, 0, "", new System.DateTime(2000, 1, 1, Utils.ToInt(grid.Row["ZAKONCZENIE"]) / 60, Utils.ToInt(grid.Row["ZAKONCZENIE"]) % 60, 0));
            AddDataField("Liczba godzin czasu pracy", "LICZBA_GODZIN", EditorFieldType.Time, true, 0, "", new System.DateTime(2000, 1, 1, Utils.ToInt(grid.Row["LICZBA_GODZIN"]) / 60, Utils.ToInt(grid.Row["LICZBA_GODZIN"]) % 60, 0));
        }

        protected override void ValueChanged(EditorField editorField)
        {
            LockNotify();
            if (editorField.ColumnName == "ROZPOCZECIE" || editorField.ColumnName == "ZAKONCZENIE")
            {
                // The duration is the end minus the start, added to the fixed date, so 7:30 to
                // 15:45 gives 8:15. When the end is before the start the span is negative, so
                // 22:00 to 6:00 lands on the previous day at 8:00.
                this["LICZBA_GODZIN"].Value = new System.DateTime(2000, 1, 1).Add(this["ZAKONCZENIE"].AsDateTime - this["ROZPOCZECIE"].AsDateTime);
            }
            // The end is the start plus the duration's hours and minutes, so 7:30 plus 8:15 gives
            // 15:45.
            if (editorField.ColumnName == "LICZBA_GODZIN")
                this["ZAKONCZENIE"].Value = this["ROZPOCZECIE"].AsDateTime.AddHours(this["LICZBA_GODZIN"].AsDateTime.Hour).AddMinutes(this["LICZBA_GODZIN"].AsDateTime.Minute);
            UnlockNotify();
        }
    }
}
