/*
 * Prints the "Wyciąg bankowy" report by passing its arguments unchanged to WydrukWyciagRaport,
 * adding nothing else.
 */
using Galnevex.Library;
using System.Collections.ObjectModel;
using System.Data;

namespace TalroVia.Faktura
{
	public class WydrukWyciagBankowy : WydrukWyciagRaport
	{
		public WydrukWyciagBankowy(PrintManager printManager, Collection<DataRow> dataRows)
			: base(printManager, dataRows)
		{
		}
	}
}
