/*
 * Limits the inherited document browser to proforma documents by filtering on document IDs.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
	public class BrowserDokumentyProforma : BrowserDokumenty
	{
    public BrowserDokumentyProforma()
      : base()
		{
      Title = "Dokumenty proforma";
      SetWhere(16, "T730393937.ID_DOKUMENT IN (" + Dokument.DokumentyProforma() + ")");
		}
	}
}
