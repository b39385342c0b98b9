/*
 * Prepares a cash slip for a whole document header whose id is the module Id. The constructor
 * reads the header and its payments and hands the result to PrzypiszDane. Amount, date, number and
 * description depend on whether the header is marked as paid: a paid header uses the amount due
 * and the issue date, while an unpaid one sums its recorded payments. The constructor also sets
 * the mail recipient and message from the header row.
 */
using System;
using System.Data;

namespace TalroVia.Faktura
{
	public class WydrukDokumentKasowyDokument
		: WydrukDokumentKasowy
	{
		public WydrukDokumentKasowyDokument(Galnevex.Library.PrintManager printManager, System.Collections.ObjectModel.Collection<DataRow> dataRows)
			: base(printManager, dataRows)
		{
			DataRow nagl = Galnevex.Library.DataBase.TopSelect("N.*, D.NAZWA AS DOKUMENT", "NAGLOWEK N " +
				"LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT",
				"N.ID_NAGLOWEK = " + base.Id.ToString(), "", "");

			DataTable splaty = Galnevex.Library.DataBase.Select("RR.NAZWA, S.NUMER, S.KWOTA, S.KWOTA_PLN, " +
				"S.DATA", "((((SPLATA S " +
				"LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = S.ID_NAGLOWEK) " +
				"LEFT OUTER JOIN ROZRACHUNKI R ON R.ID_ROZRACHUNKI = S.ID_ROZRACHUNKI) " +
				"LEFT OUTER JOIN ROZRACHUNKI_RODZAJ RR ON RR.ID_ROZRACHUNKI_RODZAJ = R.ID_ROZRACHUNKI_RODZAJ) " +
				"LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT)",
				"S.ID_NAGLOWEK = " + base.Id.ToString(), "", "", 0, 0);

			string zaCo;
			DateTime data = DateTime.Now;
			string numer = "";
			decimal kwota = 0;
			long rozrachunku;
			// Kind 7 is passed for sale documents and 8 for all others; the base class only feeds
			// this value to RodzajeRozrachunkow.Wplata.
			if (Dokument.Sprzedaz(nagl["ID_DOKUMENT"]))
				rozrachunku = 7;
			else
				rozrachunku = 8;

			string waluta;
			string symbol;
			// A foreign-currency document flagged PLN_NA_WALUTOWYCH is printed in PLN with "zł".
			// The same test picks the PLN payment column further down.
			if (Dokument.Walutowy(nagl["ID_DOKUMENT"]) && Galnevex.Library.Utils.ToBool(nagl["PLN_NA_WALUTOWYCH"]))
			{
				waluta = "PLN";
				symbol = "zł";
			}
			else
			{
				waluta = nagl["WALUTA_IDENTYFIKATOR"].ToString();
				symbol = nagl["WALUTA_SYMBOL"].ToString();
			}

			// Unpaid header: the payments are totalled. With two payments of 100 and 50 the amount
			// is 150, and the description lists each payment on its own line after a colon. With
			// one payment, its number and date are used. With none, the amount is 0, the number is
			// empty and the date is now.
			if (!Galnevex.Library.Utils.ToBool(nagl["ZAPLACONO"]))
			{
				zaCo = nagl["DOKUMENT"].ToString() + " nr " + nagl["NUMER"].ToString();
				if (splaty.Rows.Count > 1)
					zaCo += ":";
				foreach (DataRow drow in splaty.Rows)
				{
					decimal platnosc;
					if (Dokument.Walutowy(nagl["ID_DOKUMENT"]) && Galnevex.Library.Utils.ToBool(nagl["PLN_NA_WALUTOWYCH"]))
						platnosc = Galnevex.Library.Utils.ToDecimal(drow["KWOTA_PLN"]);
					else
						platnosc = Galnevex.Library.Utils.ToDecimal(drow["KWOTA"]);

					if (splaty.Rows.Count > 1)
					{
						zaCo += "\r\n";
						zaCo += " - " + drow["NAZWA"].ToString();
						if (drow["NUMER"].ToString() != "")
							zaCo += " nr " + drow["NUMER"].ToString();
						zaCo += " z dnia " + Galnevex.Library.Utils.ToDateString(drow["DATA"]) +
							" na " + Galnevex.Library.Utils.ToCurrencyString(platnosc, 2) + " " + symbol;
					}

					kwota += platnosc;
				}

				if (splaty.Rows.Count == 1)
				{
					numer = splaty.Rows[0]["NUMER"].ToString();
					data = Galnevex.Library.Utils.ToDate(splaty.Rows[0]["DATA"]);
				}
			}
			else
			{
				// Paid header: the slip uses the amount due and the issue date, with an empty slip
				// number.
				zaCo = nagl["DOKUMENT"].ToString() + " nr " + nagl["NUMER"].ToString();
				if (Dokument.Walutowy(nagl["ID_DOKUMENT"]) && Galnevex.Library.Utils.ToBool(nagl["PLN_NA_WALUTOWYCH"]))
					kwota = Galnevex.Library.Utils.ToDecimal(nagl["DO_ZAPLATY_PLN"]);
				else
					kwota = Galnevex.Library.Utils.ToDecimal(nagl["DO_ZAPLATY"]);
				data = Galnevex.Library.Utils.ToDate(nagl["DATA_WYSTAWIENIA"]);
			}

			this.Recipient = nagl["ADRESAT_EMAIL"].ToString();
			this.Message = Galnevex.Library.DefaultMails.GetContent(300, nagl);
			this.Message = this.Message.Replace("%DOKUMENT_NAZWA%", nagl["DOKUMENT"].ToString());

			PrzypiszDane(rozrachunku, numer, data, nagl["PLATNIK_NAZWA"], nagl["PLATNIK_ADRES"],
				nagl["PLATNIK_KOD"], nagl["PLATNIK_MIEJSCOWOSC"], nagl["PLATNIK_NIP"], zaCo, kwota, waluta, symbol);
		}
	}
}
