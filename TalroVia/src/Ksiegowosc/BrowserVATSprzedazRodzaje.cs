/*
 * Configures the grid of sales VAT register kinds over VATSPRZEDAZ_RODZAJ, sorted by
 * IDENTYFIKATOR, which is captioned Nazwa rejestru. It mirrors BrowserVATZakupyRodzaje column for
 * column and differs only in table, title, icon and editor.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class BrowserVATSprzedazRodzaje : Browser
    {
        public BrowserVATSprzedazRodzaje()
        {
            TableName = "VATSPRZEDAZ_RODZAJ";
            SortColumn = "IDENTYFIKATOR";
            Title = "Rodzaje rejestrów VAT sprzedaży";
            ImageFileName = "rejestrvatsprzedazy.png";
            Editor = typeof(EditorVATSprzedazRodzaj);

            // Zdefiniowanie kolumn w rejestrze
            AddColumn("Nazwa rejestru", "IDENTYFIKATOR", GridColumnType.String);
            AddColumn("Opis", "OPIS", GridColumnType.Memo);
            AddColumn("Dostępny", "WIDOCZNY", GridColumnType.Boolean);
        }
    }
}
