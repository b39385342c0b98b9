/*
 * Sets up the grid listing for WYPOSAZENIE rows: the constructor names the table, sort column,
 * title, icon and the editor type opened for a row, then declares nine columns, the subset shown
 * by default, a date tree on DATA_NABYCIA and a total of WARTOSC.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class BrowserWyposazenie : Browser
    {
        public BrowserWyposazenie()
        {
            TableName = "WYPOSAZENIE";
            SortColumn = "LP";
            Title = "Wyposażenie";
            ImageFileName = "ksiega.png";
            Editor = typeof(EditorWyposazenie);

            AddColumn("LP", "LP", GridColumnType.Integer);
            AddColumn("Data nabycia", "DATA_NABYCIA", GridColumnType.Date);
            AddColumn("Dokument", "DOKUMENT", GridColumnType.String);
            AddColumn("Nazwa", "NAZWA", GridColumnType.Text);
            AddColumn("Wartość [zł]", "WARTOSC", GridColumnType.Currency);
            AddColumn("Miejsce użytkowania", "MIEJSCE", GridColumnType.String);
            AddColumn("Zlikwidowany", "ZLIKWIDOWANY", GridColumnType.Boolean);
            AddColumn("Data likwidacji", "DATA_LIKWIDACJI", GridColumnType.Date);
            AddColumn("Przyczyna likwidacji", "PRZYCZYNA", GridColumnType.Text);

            // DATA_LIKWIDACJI and PRZYCZYNA are left out of this list, so only seven of the nine
            // declared columns appear by default.
            SetDefaultVisible("LP, DATA_NABYCIA, DOKUMENT, NAZWA, WARTOSC, MIEJSCE, ZLIKWIDOWANY");
            
            SetLeftTopTreeDate("Daty nabycia", "DATA_NABYCIA", "WYPOSAZENIE", null, null);

            AddSum("Razem wyposażenie", "WARTOSC", "zł", "");
        }
    }
}
