/*
 * Prepares a cash slip for a single payment whose id is the module Id. One joined query supplies
 * the counterparty from the settlement, the number, date and amount from the payment, and the
 * linked document's name and number as the description. All of these are passed to PrzypiszDane.
 * The constructor also sets the mail recipient and the message, filling the document name into the
 * template.
 */
using System;
using System.Data;

namespace TalroVia.Faktura
{
	public class WydrukDokumentKasowySplata
		: WydrukDokumentKasowy
	{
		public WydrukDokumentKasowySplata(Galnevex.Library.PrintManager printManager, System.Collections.ObjectModel.Collection<DataRow> dataRows)
			: base(printManager, dataRows)
		{
			DataRow drow = Galnevex.Library.DataBase.TopSelect(
				"R.ID_ROZRACHUNKI_RODZAJ, S.NUMER, S.DATA, R.KONTRAHENT_NAZWA, R.KONTRAHENT_ADRES, " +
				"R.KONTRAHENT_KOD, R.KONTRAHENT_MIEJSCOWOSC, R.KONTRAHENT_NIP, S.KWOTA, S.KWOTA_PLN, " +
				"S.WALUTA_IDENTYFIKATOR, S.WALUTA_SYMBOL, N.ADRESAT_EMAIL, D.NAZWA, N.NUMER AS NUMER_DOKUMENTU",
				"(((SPLATA S " +
				"LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = S.ID_NAGLOWEK) " +
				"LEFT OUTER JOIN ROZRACHUNKI R ON R.ID_ROZRACHUNKI = S.ID_ROZRACHUNKI) " +
				"LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT)",
				"S.ID_SPLATA = " + base.Id.ToString(), "", "");

			this.Recipient = drow["ADRESAT_EMAIL"].ToString();
			this.Message = Galnevex.Library.DefaultMails.GetContent(300, drow);
			this.Message = this.Message.Replace("%DOKUMENT_NAZWA%", drow["NAZWA"].ToString());

			decimal kwota;
			// A PLN payment uses the KWOTA_PLN column; any other currency uses KWOTA.
			if (drow["WALUTA_IDENTYFIKATOR"].ToString() == "PLN")
				kwota = Galnevex.Library.Utils.ToDecimal(drow["KWOTA_PLN"]);
			else
				kwota = Galnevex.Library.Utils.ToDecimal(drow["KWOTA"]);

			PrzypiszDane(drow["ID_ROZRACHUNKI_RODZAJ"], drow["NUMER"], drow["DATA"],
				drow["KONTRAHENT_NAZWA"], drow["KONTRAHENT_ADRES"], drow["KONTRAHENT_KOD"],
				drow["KONTRAHENT_MIEJSCOWOSC"], drow["KONTRAHENT_NIP"], drow["NAZWA"].ToString() + " nr " + drow["NUMER_DOKUMENTU"].ToString(),
				kwota, drow["WALUTA_IDENTYFIKATOR"], drow["WALUTA_SYMBOL"]);
		}
	}
}
