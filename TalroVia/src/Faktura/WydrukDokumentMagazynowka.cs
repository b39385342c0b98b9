/*
 * Warehouse document printout that adds nothing to WydrukDokument; construction passes straight to
 * its base.
 */
using Galnevex.Library;
using System.Data;

namespace TalroVia.Faktura
{
    public class WydrukDokumentMagazynowka : WydrukDokument
	{
		public WydrukDokumentMagazynowka(PrintManager printManager, System.Collections.ObjectModel.Collection<System.Data.DataRow> dataRows) : base(printManager, dataRows)
		{
		}
	}
}
