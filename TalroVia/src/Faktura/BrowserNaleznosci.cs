/*
 * Specializes the shared receivables/payables browser for receivables. The base constructor first
 * builds the query, columns and options; this one then relabels the view and resets where slot 2
 * and the document-type tree to non-cancelled sales documents that are not offers.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class BrowserNaleznosci: BrowserWszystkieNaleznosciZobowiazania
    {
        public BrowserNaleznosci()
        {
            Title = "Należności";
            SubTitle = "stan na %DATE";
            ImageFileName = "naleznosci.png";

            SetWhere(2, "(ANULOWANY IS NULL OR ANULOWANY = FALSE) AND " + DataFunctions.Alias("DOKUMENT") + ".ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ") AND NOT " + DataFunctions.Alias("DOKUMENT") + ".ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + ")");

            SetLeftBottomTreeList("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE AND ID_DOKUMENT < 1000 AND ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + ")", "", "dokumenty.png", null);
        }
    }
}
