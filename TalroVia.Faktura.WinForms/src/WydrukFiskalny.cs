/*
 * Sends a stored document to a fiscal printer. Fiskalizuj refuses documents not subject to
 * fiscalisation, asks before reprinting one already marked as printed, and refuses first prints of
 * net-priced documents. It then checks that every item's VAT rate has a PTU mark and picks the
 * printer driver from settings. Advance and final documents print one line per VAT summary row;
 * other documents print one line per item, followed by payment and totals. The header is flagged
 * as printed, and true returned, only when printing ends without an exception.
 */
using Galnevex.WinForms;
using System;
using Galnevex.Library;
using System.Data;

namespace TalroVia.Faktura.WinForms
{
	/// <summary>
	/// Klasa używana do wydrukowania danych na drukarce fiskalnej.
	/// </summary>
#pragma warning disable 1591
	public class WydrukFiskalny
#pragma warning restore 1591
	{
		public bool Fiskalizuj(long idNaglowek)
		{
			DataRow rowNaglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + idNaglowek.ToString(), "", "");
			if (!Dokument.PodlegaFiskalizacji(rowNaglowek["ID_DOKUMENT"]))
			{
				Controller.Information("Dokument nie podlega fiskalizacji");
				return false;
			}
			// On a reprint only the user's confirmation is needed; the net-price check applies to
			// first prints only.
			if (Galnevex.Library.Utils.ToBool(rowNaglowek["DRUKOWANY"]))
			{
				if (!Controller.QuestionYesNo("Paragon był już wysłany wcześniej do drukarki fiskalnej. Jeśli transakcja nie została anulowana na poziomie drukarki to ponowne wysłanie paragonu będzie skutkowało ponownym naliczeniem podatku w module fiskalnym drukarki. Czy na pewno chcesz ponownie wydrukować paragon?"))
				{
					return false;
				}
			}
			else
			{
				// The warning text shows that 1 marks a document computed from net prices.
				if (Galnevex.Library.Utils.ToInt(rowNaglowek["WYLICZANIE"]) == 1)
				{
					Controller.Warning("Fiskalizować można dokumenty wyliczane wyłącznie od w cen brutto. Ten dokument wyliczony jest od cen netto. Aby zmienić sposób wyliczania dokumentu otwórz dokument i spod prawego przycisku myszy wybierz opcję: Sposób wyliczania cen - Wyliczanie cen od brutto.");
					return false;
				}
				if (!Controller.QuestionYesNo("Czy na pewno fiskalizować dokument?"))
				{
					return false;
				}
			}
			// Only items whose rate has a non-empty PTU are kept; comparing with the count of all
			// items catches gaps. For example, 5 items with 4 marked gives 4 ≠ 5, so the document
			// is refused.
			DataTable tablePozycja = DataBase.Select("P.*, V.PTU", "POZYCJA P LEFT OUTER JOIN VAT V ON P.VAT_IDENTYFIKATOR = V.IDENTYFIKATOR", "V.PTU <> '' AND P.ID_NAGLOWEK = " + idNaglowek.ToString(), "", "", 0);
			if (tablePozycja.Rows.Count != DataFunctions.Count("POZYCJA P LEFT OUTER JOIN VAT V ON P.VAT_IDENTYFIKATOR = V.IDENTYFIKATOR", "P.ID_NAGLOWEK = " + idNaglowek.ToString()))
			{
				Controller.Warning("Nie dla wszystkich użytych w dokumencie stawek VAT zdefiniowano oznaczenia PTU stawek VAT dla drukarki fiskalnej. Aby fiskalizować dokument uzupełnij niezbędne oznaczenia PTU w: Słowniki - Stawki VAT.");
				return false;
			}
			int precyzjaJM = Settings.ReadInt("Ogolne", "PrecyzjaJM", 2);
			DrukarkaFiskalna wydruk;
			// Protocol 2 selects Posnet; any other value, including the default 0, selects
			// Thermal.
			if (Settings.ReadInt("DrukarkaFiskalna", "Protokol", 0) == 2)
			{
				wydruk = new Posnet();
			}
			else
			{
				wydruk = new Thermal();
			}
			// Advance and final documents print one line per VAT rate of their summary, and the
			// receipt announces that many lines.
			DataTable tableZestVAT = DataBase.Select("Z.*, V.PTU", "ZESTAWIENIE_VAT Z LEFT OUTER JOIN VAT V ON V.IDENTYFIKATOR = Z.VAT_IDENTYFIKATOR", "Z.RODZAJ = 1 AND Z.ID_NAGLOWEK = " + rowNaglowek["ID_NAGLOWEK"].ToString(), "", "", 0);
			// For example, an advance invoice with 3 items in 2 VAT rates announces 2 lines.
			int liczbaLinii = (Dokument.Zaliczka(rowNaglowek["ID_DOKUMENT"]) || Dokument.Koncowa(rowNaglowek["ID_DOKUMENT"])) ? tableZestVAT.Rows.Count : tablePozycja.Rows.Count;
			// Otworz is outside the try, so if it throws, Zamknij is not called and the document
			// stays unmarked.
			wydruk.Otworz();
			try
			{
			if (Settings.ReadBool("DrukarkaFiskalna", "NumerySystemowe", false))
			{
				wydruk.Start(rowNaglowek["NUMER"].ToString(), rowNaglowek["PLATNIK_NIP"].ToString(), liczbaLinii);
			}
			else
			{
				// When system numbers are off, an empty number is sent instead of the document's
				// NUMER.
				wydruk.Start("", rowNaglowek["PLATNIK_NIP"].ToString(), liczbaLinii);
			}
			if (Dokument.Zaliczka(rowNaglowek["ID_DOKUMENT"]) || Dokument.Koncowa(rowNaglowek["ID_DOKUMENT"]))
			{
				// Summary lines are numbered 1, 2, … here, while item lines use their stored LP.
				int lp = 1;
				foreach (DataRow rowZestVAT in tableZestVAT.Rows)
				{
					string nazwa =null;
					if (Dokument.Zaliczka(rowNaglowek["ID_DOKUMENT"]))
					{
						nazwa = "Zaliczka";
					}
					else
					{
						nazwa = "Rozliczenie końcowe";
					}
					nazwa = nazwa + " w stawce VAT " + rowZestVAT["VAT_IDENTYFIKATOR"].ToString();
					// Each summary line has quantity 1, no unit and no discount, and its price and
					// value both equal the rate's gross PLN total; the precision passed is 0.
					wydruk.Linia(Convert.ToInt32(lp++), nazwa, (float)1, "", rowZestVAT["PTU"].ToString(), Galnevex.Library.Utils.ToDecimal(rowZestVAT["WARTOSC_BRUTTO_PLN"]), Galnevex.Library.Utils.ToDecimal(rowZestVAT["WARTOSC_BRUTTO_PLN"]), decimal.Zero, 0);
				}
			}
			else
			{
				foreach (DataRow rowPozycja in tablePozycja.Rows)
				{
					wydruk.Linia(Galnevex.Library.Utils.ToInt(rowPozycja["LP"]), rowPozycja["NAZWA"].ToString(), Galnevex.Library.Utils.ToFloat(rowPozycja["ILOSC"]), rowPozycja["JM_IDENTYFIKATOR"].ToString(), rowPozycja["PTU"].ToString(), Galnevex.Library.Utils.ToDecimal(rowPozycja["CENA_BRUTTO"]), Galnevex.Library.Utils.ToDecimal(rowPozycja["WARTOSC_BRUTTO_PLN"]), Galnevex.Library.Utils.ToDecimal(rowPozycja["RABAT"]), precyzjaJM);
				}
			}
			wydruk.FormaPlatnosci(rowNaglowek["PLATNOSC_IDENTYFIKATOR"].ToString(), Galnevex.Library.Utils.ToDecimal(rowNaglowek["SUMA_BRUTTO_PLN"]));
			// The gross total is passed as both arguments.
			wydruk.Stop(Galnevex.Library.Utils.ToDecimal(rowNaglowek["SUMA_BRUTTO_PLN"]), Galnevex.Library.Utils.ToDecimal(rowNaglowek["SUMA_BRUTTO_PLN"]));
			}
			finally
			{
				wydruk.Zamknij();
			}
			// This is reached only after the printer is closed and no exception escaped. After a
			// failure DRUKOWANY stays unset, so the next attempt is treated as a first print.
			DataBase.Command("UPDATE NAGLOWEK SET DRUKOWANY = TRUE WHERE ID_NAGLOWEK = " + idNaglowek.ToString());
			return true;
		}
	}
}
