/*
 * Shows URZAD_SKARBOWY records sorted by NAZWA in a ten-column grid, and names EditorUrzadSkarbowy
 * as the editor for its rows.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class BrowserUrzedySkarbowe : Browser
    {
		public BrowserUrzedySkarbowe()
		{
            TableName = "URZAD_SKARBOWY";
            SortColumn = "NAZWA";
            Title = "Urzędy skarbowe";
            ImageFileName = "urzedy.png";
            Editor = typeof(EditorUrzadSkarbowy);

            // Each of the ten columns has a field with the same column name in
            // EditorUrzadSkarbowy, so the grid shows what the editor lets users change. Only the
            // name and address columns use GridColumnType.DESC.
            AddColumn("Kod", "KOD", GridColumnType.Default);
            AddColumn("Typ", "TYP", GridColumnType.Default);
            AddColumn("Nazwa urzędu skarbowego", "NAZWA", GridColumnType.DESC);
            AddColumn("Adres", "ADRES", GridColumnType.DESC);
            AddColumn("Kod pocztowy", "KOD_POCZTOWY", GridColumnType.Default);
            AddColumn("Miejscowość", "MIEJSCOWOSC", GridColumnType.Default);
            AddColumn("Województwo", "WOJEWODZTWO", GridColumnType.Default);
            AddColumn("Telefon", "TELEFON", GridColumnType.Default);
            AddColumn("Faks", "FAX", GridColumnType.Default);
            AddColumn("E-mail", "EMAIL", GridColumnType.Default);
        }
	}
}
