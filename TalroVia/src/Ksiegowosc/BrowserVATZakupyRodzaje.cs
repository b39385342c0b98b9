/*
 * Configures the grid of purchase VAT register kinds over VATZAKUPY_RODZAJ, sorted by
 * IDENTYFIKATOR, which is captioned Nazwa rejestru. It mirrors BrowserVATSprzedazRodzaje column
 * for column and differs only in table, title, icon and editor.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class BrowserVATZakupyRodzaje : Browser
    {
        public BrowserVATZakupyRodzaje()
        {
            TableName = "VATZAKUPY_RODZAJ";
            SortColumn = "IDENTYFIKATOR";
            Title = "Rodzaje rejestrów VAT zakupów";
            ImageFileName = "rejestrvatzakupow.png";
            Editor = typeof(EditorVATZakupyRodzaj);

            // Zdefiniowanie kolumn w rejestrze
            AddColumn("Nazwa rejestru", "IDENTYFIKATOR", GridColumnType.String);
            AddColumn("Opis", "OPIS", GridColumnType.Memo);
            AddColumn("Dostępny", "WIDOCZNY", GridColumnType.Boolean);
        }
    }
}
