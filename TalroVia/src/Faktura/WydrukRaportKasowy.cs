/*
 * A cash-report printout that reuses its base report print unchanged and only forwards the
 * constructor arguments.
 */
namespace TalroVia.Faktura
{
	using System.Collections.ObjectModel;
	using System.Data;
	using Galnevex.Library;
	
	
	public class WydrukRaportKasowy : WydrukWyciagRaport
	{
		
		public WydrukRaportKasowy(PrintManager printManager, Collection<DataRow> dataRows) : 
				base(printManager, dataRows)
		{
		}
	}
}
