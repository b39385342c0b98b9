/*
 * Sets the sales VAT register browser's title; everything else comes from BrowserRejestrVAT.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
	public class BrowserRejestrVATSprzedaz : BrowserRejestrVAT
	{
		public BrowserRejestrVATSprzedaz()
		{
			Title = "Rejestr VAT sprzedaży";
		}
	}
}
