/*
 * Sets the purchase VAT register browser's title; everything else comes from BrowserRejestrVAT.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
	public class BrowserRejestrVATZakupy : BrowserRejestrVAT
	{
		public BrowserRejestrVATZakupy()
		{
			Title = "Rejestr VAT zakupy";
		}
	}
}
