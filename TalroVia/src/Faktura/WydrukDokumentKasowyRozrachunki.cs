/*
 * Prepares a cash slip for a settlement entry identified by the module Id; the constructor reads
 * the entry and passes it to PrzypiszDane. Ids of real ROZRACHUNKI rows are read directly. Other
 * ids of 1000000 or more are treated as 1000000 plus a header id and turned into a synthetic
 * settlement row built from that paid header. When neither path finds a row, the constructor
 * returns before PrzypiszDane and the base fields keep their defaults.
 */
using System;
using System.Data;
using System.Text;

namespace TalroVia.Faktura 
{	
	public class WydrukDokumentKasowyRozrachunki
		: WydrukDokumentKasowy
	{
		public WydrukDokumentKasowyRozrachunki(Galnevex.Library.PrintManager printManager, System.Collections.ObjectModel.Collection<DataRow> dataRows)
			: base(printManager, dataRows)
		{
			string zaCo = "";
			// Looks for the Id among settlement rows of kinds 1 to 4. A hit keeps the direct path
			// even for ids of 1000000 or more.
			DataRow drow = Galnevex.Library.DataBase.TopSelect("*",
				"ROZRACHUNKI", 
				String.Format("ID_ROZRACHUNKI_RODZAJ IN (1, 2, 3, 4) AND " +
					"ID_ROZRACHUNKI = {0}",
					base.Id), "", "");

            // Ids below 1000000 always take the direct path. The row is reread by Id alone, so any
            // kind is accepted here.
            if (base.Id < 1000000 || drow != null)
			{
				drow = Galnevex.Library.DataBase.TopSelect("*",
					"ROZRACHUNKI",
					String.Format("ID_ROZRACHUNKI = {0}", base.Id), "", "");

				// Builds the description from every document linked to this settlement through its
				// payments, one "name nr number" per line. With no payments it stays empty.
				foreach (DataRow drow1 in Galnevex.Library.DataBase.Select(
					"D.NAZWA, N.NUMER AS NUMER_DOKUMENTU",
					"(((SPLATA S " +
					"LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = S.ID_NAGLOWEK) " +
					"LEFT OUTER JOIN ROZRACHUNKI R ON R.ID_ROZRACHUNKI = S.ID_ROZRACHUNKI) " +
					"LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT)",
					String.Format("S.ID_ROZRACHUNKI = {0}", base.Id), "", "", 0, 0).Rows)
				{
					if (zaCo.Length > 0)
						zaCo += "\r\n";
					zaCo += drow1["NAZWA"].ToString() + " nr " + drow1["NUMER_DOKUMENTU"].ToString();
				}
			}
			else
			{
				// Builds one row shaped like a ROZRACHUNKI row from a paid header. Sale documents
				// yield kind 5 with the gross sum as income, and purchase documents yield kind 6
				// with it as expense. For Id 1000042 both halves filter on header 42, and the
				// returned id is 1000042 again.
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("SELECT");
				sb.AppendLine("1000000 + N.ID_NAGLOWEK AS ID_ROZRACHUNKI,");
				sb.AppendLine("5 AS ID_ROZRACHUNKI_RODZAJ,");
				sb.AppendLine("N.ID_KONTRAHENT,");
				sb.AppendLine("N.DATA_SPRZEDAZY AS DATA,");
				sb.AppendLine("D.NAZWA_WYDRUK + ' nr ' + N.NUMER AS SPLATA_NUMER,");
				sb.AppendLine("'' AS NUMER,");
				sb.AppendLine("N.PLATNIK_NAZWA AS KONTRAHENT_NAZWA,");
				sb.AppendLine("N.PLATNIK_NIP AS KONTRAHENT_NIP,");
				sb.AppendLine("N.PLATNIK_ADRES AS KONTRAHENT_ADRES,");
				sb.AppendLine("N.PLATNIK_KOD AS KONTRAHENT_KOD,");
				sb.AppendLine("N.PLATNIK_MIEJSCOWOSC AS KONTRAHENT_MIEJSCOWOSC,");
				sb.AppendLine("N.PLATNIK_KRAJ AS KONTRAHENT_KRAJ,");
				sb.AppendLine("N.SUMA_BRUTTO AS PRZYCHOD,");
				sb.AppendLine("0 AS ROZCHOD,");
				sb.AppendLine("N.SUMA_BRUTTO_PLN AS PRZYCHOD_PLN,");
				sb.AppendLine("0 AS ROZCHOD_PLN,");
				sb.AppendLine("N.WALUTA_IDENTYFIKATOR,");
				sb.AppendLine("N.WALUTA_SYMBOL");
				sb.AppendLine("FROM");
				sb.AppendLine("(((NAGLOWEK N");
				sb.AppendLine("LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT)");
				sb.AppendLine("LEFT OUTER JOIN KONTRAHENT T1321367715 ON N.ID_KONTRAHENT = T1321367715.ID_KONTRAHENT)");
				sb.AppendLine("LEFT OUTER JOIN ROZRACHUNKI_RODZAJ T42723491 ON T42723491.ID_ROZRACHUNKI_RODZAJ = N.ID_DOKUMENT)");
				sb.AppendLine("WHERE");
				sb.AppendLine("N.ZAPLACONO = TRUE");
				sb.AppendLine("AND");
				sb.AppendLine("N.ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ")");
				sb.AppendLine("AND");
				sb.AppendLine("N.ID_NAGLOWEK = " + (base.Id - 1000000).ToString());
				sb.AppendLine("UNION");
				sb.AppendLine("SELECT");
				sb.AppendLine("1000000 + N.ID_NAGLOWEK AS ID_ROZRACHUNKI,");
				sb.AppendLine("6 AS ID_ROZRACHUNKI_RODZAJ,");
				sb.AppendLine("N.ID_KONTRAHENT,");
				sb.AppendLine("N.DATA_SPRZEDAZY AS DATA,");
				sb.AppendLine("D.NAZWA_WYDRUK + ' nr ' + N.NUMER AS SPLATA_NUMER,");
				sb.AppendLine("'' AS NUMER,");
				sb.AppendLine("N.PLATNIK_NAZWA AS KONTRAHENT_NAZWA,");
				sb.AppendLine("N.PLATNIK_NIP AS KONTRAHENT_NIP,");
				sb.AppendLine("N.PLATNIK_ADRES AS KONTRAHENT_ADRES,");
				sb.AppendLine("N.PLATNIK_KOD AS KONTRAHENT_KOD,");
				sb.AppendLine("N.PLATNIK_MIEJSCOWOSC AS KONTRAHENT_MIEJSCOWOSC,");
				sb.AppendLine("N.PLATNIK_KRAJ AS KONTRAHENT_KRAJ,");
				sb.AppendLine("0 AS PRZYCHOD,");
				sb.AppendLine("N.SUMA_BRUTTO AS ROZCHOD,");
				sb.AppendLine("0 AS PRZYCHOD_PLN,");
				sb.AppendLine("N.SUMA_BRUTTO_PLN AS ROZCHOD_PLN,");
				sb.AppendLine("N.WALUTA_IDENTYFIKATOR,");
				sb.AppendLine("N.WALUTA_SYMBOL");
				sb.AppendLine("FROM");
				sb.AppendLine("(((NAGLOWEK N");
				sb.AppendLine("LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT)");
				sb.AppendLine("LEFT OUTER JOIN KONTRAHENT T1321367715 ON N.ID_KONTRAHENT = T1321367715.ID_KONTRAHENT)");
				sb.AppendLine("LEFT OUTER JOIN ROZRACHUNKI_RODZAJ T42723491 ON T42723491.ID_ROZRACHUNKI_RODZAJ = N.ID_DOKUMENT)");
				sb.AppendLine("WHERE");
				sb.AppendLine("N.ZAPLACONO = TRUE");
				sb.AppendLine("AND");
				sb.AppendLine("N.ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ")");
				sb.AppendLine("AND");
				sb.AppendLine("N.ID_NAGLOWEK = " + (base.Id - 1000000).ToString());
				DataTable rows = Galnevex.Library.DataBase.Select(sb.ToString());
				// Only the first row is used. With no rows, drow keeps the null from the first
				// lookup and the constructor exits below.
				if (rows.Rows.Count > 0)
				{
					drow = rows.Rows[0];
					zaCo = drow["SPLATA_NUMER"].ToString();
				}
			}

            decimal kwota;
			if (drow == null)
				return;
			
			// The amount column is picked by currency and by whether RodzajeRozrachunkow.Wplata
			// treats the kind as a payment in.
			if (drow["WALUTA_IDENTYFIKATOR"].ToString() == "PLN")
			{
				if (RodzajeRozrachunkow.Wplata(drow["ID_ROZRACHUNKI_RODZAJ"]))
					kwota = Galnevex.Library.Utils.ToDecimal(drow["PRZYCHOD_PLN"]);
				else
					kwota = Galnevex.Library.Utils.ToDecimal(drow["ROZCHOD"]);
			}
			else
				if (RodzajeRozrachunkow.Wplata(drow["ID_ROZRACHUNKI_RODZAJ"]))
				kwota = Galnevex.Library.Utils.ToDecimal(drow["PRZYCHOD"]);
			else
				kwota = Galnevex.Library.Utils.ToDecimal(drow["ROZCHOD"]);

			// The slip number comes from the row's NUMER column. The synthetic row sets that
			// column to an empty string, so such slips print without a number.
			PrzypiszDane(drow["ID_ROZRACHUNKI_RODZAJ"], drow["NUMER"], drow["DATA"], 
				drow["KONTRAHENT_NAZWA"], drow["KONTRAHENT_ADRES"], drow["KONTRAHENT_KOD"],
				drow["KONTRAHENT_MIEJSCOWOSC"], drow["KONTRAHENT_NIP"], zaCo, kwota, 
				drow["WALUTA_IDENTYFIKATOR"], drow["WALUTA_SYMBOL"]);
		}
	}
}
