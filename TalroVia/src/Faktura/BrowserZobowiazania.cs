/*
 * Narrows the shared receivables/payables browser to payables. It keeps the base query, columns,
 * options and sums, but relabels the view and points where slot 2 and the document-type tree at
 * purchase document types.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class BrowserZobowiazania: BrowserWszystkieNaleznosciZobowiazania
    {
        public BrowserZobowiazania()
        {
            Title = "Zobowiązania";
            SubTitle = "stan na %DATE";
            ImageFileName = "zobowiazania.png";

            SetWhere(2, "(ANULOWANY IS NULL OR ANULOWANY = FALSE) AND " + DataFunctions.Alias("DOKUMENT") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ")");

            SetLeftBottomTreeList("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE AND ID_DOKUMENT < 1000 AND ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ")", "", "dokumenty.png", null);
        }
    }
}
