/*
 * Configures the grid of tax offices from URZAD_SKARBOWY, sorted by NAZWA and edited through
 * EditorUrzadSkarbowy. Nine columns are registered, four of them named as default-visible. A tree
 * list at the top left is fed from the WOJEWODZTWO column of the same table.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class BrowserUrzedySkarbowe : Browser
    {
        public BrowserUrzedySkarbowe()
        {
            TableName = "URZAD_SKARBOWY";
            SortColumn = "NAZWA";
            Title = "Urzędy Skarbowe";
            ImageFileName = "urzadskarbowy.png";
            Editor = typeof(EditorUrzadSkarbowy);

            // Zdefiniowanie kolumn w rejestrze
            AddColumn("Województwo", "WOJEWODZTWO", GridColumnType.String);
            AddColumn("Typ", "TYP", GridColumnType.String);
            AddColumn("Nazwa", "NAZWA", GridColumnType.Memo);
            AddColumn("Kod urzędu", "KOD", GridColumnType.String);
            AddColumn("Kod pocztowy", "KOD_POCZTOWY", GridColumnType.String);
            AddColumn("Miejscowość", "MIEJSCOWOSC", GridColumnType.String);
            AddColumn("Adres", "ADRES", GridColumnType.String);
            AddColumn("Telefon", "TELEFON", GridColumnType.String);
            AddColumn("E-mail", "EMAIL", GridColumnType.String);

            // Ustawienie widoczności domyślne kolumn
            SetDefaultVisible("NAZWA, KOD, MIEJSCOWOSC, ADRES");

            // Filtr
            SetLeftTopTreeList("Województwa", "WOJEWODZTWO", "URZAD_SKARBOWY", null, null, null, null);
        }
    }
}
