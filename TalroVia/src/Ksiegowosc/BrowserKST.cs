/*
 * Sets up the grid listing rows of the KST table, sorted by KOD, and opens EditorKST for editing.
 * Four columns are registered, and ID_KST_ID is left out of the default-visible list.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class BrowserKST : Browser
    {
        public BrowserKST()
        {
            TableName = "KST";
            SortColumn = "KOD";
            Title = "Klasyfikacja Środków Trwałych";
            ImageFileName = "ksiega.png";
            Editor = typeof(EditorKST);

            // Zdefiniowanie kolumn w rejestrze
            AddColumn("Kod", "KOD", GridColumnType.Integer);
            AddColumn("Nazwa", "NAZWA", GridColumnType.Memo);
            AddColumn("Stawka amortyzacji [%]", "STAWKA", GridColumnType.Double);
            // This column has a matching numeric field on the EditorKST form.
            AddColumn("Identyfikator nadrzędny", "ID_KST_ID", GridColumnType.Integer);

            // Ustawienie widoczności domyślne kolumn
            SetDefaultVisible("KOD, NAZWA, STAWKA");
        }
    }
}
