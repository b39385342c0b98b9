/*
 * Builds the edit form for ZDARZENIE rows: OPIS text, which is also the row description, plus the
 * DLAPRZYCHODU and DLAROZCHODU flags. OPIS is the column EditorKartoteka reads for its KSIEGA_OPIS
 * field.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class EditorZdarzenieGospodarcze : Editor
    {
        public EditorZdarzenieGospodarcze()
        {
            TableName = "ZDARZENIE";
            DescriptionColumnName = "OPIS";
            ImageFileName = "zdarzeniagospodarcze.png";

            // Zdefiniowanie okna edycji
            AddSection("Dane podstawowe");
            AddDataField("Opis zdarzenia gospodarczego", "OPIS", EditorFieldType.TextBox, true, 0, "");
            AddDataField("Dla przychodu", "DLAPRZYCHODU", EditorFieldType.CheckBox, false, 0, "");
            AddDataField("Dla rozchodu", "DLAROZCHODU", EditorFieldType.CheckBox, false, 0, "");
        }
    }
}
