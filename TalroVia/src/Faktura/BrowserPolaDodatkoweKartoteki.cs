/*
 * Both classes only pass a table name and a title to BrowserAttributes, one for goods and services
 * and one for contractors.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
	public class BrowserPolaDodatkoweKartoteki : BrowserAttributes
	{
        public BrowserPolaDodatkoweKartoteki()
			: base("KARTOTEKA", "Pola dodatkowe dla towarów i usług")
		{
		}
	}

	public class BrowserPolaDodatkoweKontrahenci : BrowserAttributes
	{
        public BrowserPolaDodatkoweKontrahenci()
			: base("KONTRAHENT", "Pola dodatkowe dla kontrahentów")
		{
		}
	}
}
