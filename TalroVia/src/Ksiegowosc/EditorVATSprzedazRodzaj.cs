/*
 * Builds the edit form for VATSPRZEDAZ_RODZAJ rows with the three fields BrowserVATSprzedazRodzaje
 * shows. IDENTYFIKATOR is captioned Nazwa rejestru and doubles as the row description. It matches
 * EditorVATZakupyRodzaj apart from table and icon.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class EditorVATSprzedazRodzaj : Editor
    {
        public EditorVATSprzedazRodzaj()
        {
            TableName = "VATSPRZEDAZ_RODZAJ";
            DescriptionColumnName = "IDENTYFIKATOR";
            ImageFileName = "rejestrvatsprzedazy.png";

            // Zdefiniowanie okna edycji
            AddSection("Dane podstawowe");
            AddDataField("Nazwa rejestru", "IDENTYFIKATOR", EditorFieldType.TextBox, true, 0, "");
            AddDataField("Opis", "OPIS", EditorFieldType.TextBox, false, 0, "");
            AddDataField("Dostępny", "WIDOCZNY", EditorFieldType.CheckBox, false, 0, "");
        }
    }
}
