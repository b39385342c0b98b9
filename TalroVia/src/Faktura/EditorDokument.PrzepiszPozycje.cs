/*
 * Copies position rows (POZYCJA) from other headers into the document being edited, identified by
 * Id, in two ways. The correction path writes each source row twice, and the realization path
 * copies positions once, taking them from one of three queries. Both paths delete this document's
 * existing positions first when wskazany is true. They then insert rows numbered through LP and
 * finish with a recalculation of the document. Two helpers build the text listing the related
 * documents and keep the PRZELICZANY flag in step between the header field and the NAGLOWEK table.
 */
using System;
using System.Data;
using Galnevex.Library;
using TalroVia;
using TalroVia.Faktura;
using System.ServiceModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace TalroVia.Faktura
{
	public partial class EditorDokument : Editor
	{
		/// <summary>
		/// With wskazany true, this document's positions are replaced by the positions of header
		/// id. Otherwise the positions of every header selected in OwnerView are read, and the
		/// existing positions are not deleted. Each source row produces a pair of rows that share
		/// one LP.
		/// </summary>
		private void PrzepiszPozycjeKorekty(long id, bool wskazany)
		{
			DataTable pozycje;
			
			if (wskazany)
			{
				// Clears this document's positions so the copied pairs are not appended to earlier
				// ones.
				DataBase.Delete("POZYCJA", $"ID_NAGLOWEK = {Id}");
				pozycje = DataBase.Select("*", "POZYCJA", $"ID_NAGLOWEK = {id}", "LP");
			}
			else
				pozycje = DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK IN (" + OwnerView.SelectedRowsIds + ")", "ID_NAGLOWEK, LP");

			// A single counter serves both rows of a pair, so source rows 1 and 2 become LP 1,1
			// and 2,2. When several headers are read, ordering by ID_NAGLOWEK, LP makes the
			// numbering run on across headers.
			int lp = 1;

			foreach (DataRow pozycja in pozycje.Rows)
			{
				// Writes the first row of the pair, with ROZNICOWA false and the multiplier
				// negated: a source MNOZNIK of 1 is stored as -1. Quantity, prices and values are
				// copied unchanged, so the sign is carried only by MNOZNIK.
				DataBase.Insert("POZYCJA", roznicowa =>
				{
					roznicowa["ID_NAGLOWEK"] = Id;
					roznicowa["ID_KARTOTEKA"] = pozycja["ID_KARTOTEKA"];
					roznicowa["LP"] = lp;
					roznicowa["NAZWA"] = pozycja["NAZWA"];
					roznicowa["PKWIU"] = pozycja["PKWIU"];
					roznicowa["PKOB"] = pozycja["PKOB"];
					roznicowa["KOD"] = pozycja["KOD"];
					roznicowa["EAN"] = pozycja["EAN"];
					roznicowa["ILOSC"] = pozycja["ILOSC"];
					roznicowa["JM_IDENTYFIKATOR"] = pozycja["JM_IDENTYFIKATOR"];
					roznicowa["MNOZNIK"] = -Utils.ToInt(pozycja["MNOZNIK"]);
					roznicowa["RABAT"] = pozycja["RABAT"];
					roznicowa["CENA"] = pozycja["CENA"];
					roznicowa["CENA_ZAKUPU"] = pozycja["CENA_ZAKUPU"];
					roznicowa["CENA_BRUTTO"] = pozycja["CENA_BRUTTO"];
					roznicowa["VAT_STAWKA"] = pozycja["VAT_STAWKA"];
					roznicowa["VAT_IDENTYFIKATOR"] = pozycja["VAT_IDENTYFIKATOR"];
					roznicowa["WARTOSC_NETTO"] = pozycja["WARTOSC_NETTO"];
					roznicowa["WARTOSC_VAT"] = pozycja["WARTOSC_VAT"];
					roznicowa["WARTOSC_BRUTTO"] = pozycja["WARTOSC_BRUTTO"];
					roznicowa["WARTOSC_NETTO_PLN"] = pozycja["WARTOSC_NETTO_PLN"];
					roznicowa["WARTOSC_VAT_PLN"] = pozycja["WARTOSC_VAT_PLN"];
					roznicowa["WARTOSC_BRUTTO_PLN"] = pozycja["WARTOSC_BRUTTO_PLN"];
					roznicowa["RYCZALT_KOLUMNA"] = pozycja["RYCZALT_KOLUMNA"];
					roznicowa["RYCZALT_UWAGI"] = pozycja["RYCZALT_UWAGI"];
					roznicowa["KSIEGA_KOLUMNA_PRZYCHOD"] = pozycja["KSIEGA_KOLUMNA_PRZYCHOD"];
					roznicowa["KSIEGA_OPIS_PRZYCHOD"] = pozycja["KSIEGA_OPIS_PRZYCHOD"];
					roznicowa["KSIEGA_UWAGI_PRZYCHOD"] = pozycja["KSIEGA_UWAGI_PRZYCHOD"];
					roznicowa["KSIEGA_KOLUMNA_ROZCHOD"] = pozycja["KSIEGA_KOLUMNA_ROZCHOD"];
					roznicowa["KSIEGA_OPIS_ROZCHOD"] = pozycja["KSIEGA_OPIS_ROZCHOD"];
					roznicowa["KSIEGA_UWAGI_ROZCHOD"] = pozycja["KSIEGA_UWAGI_ROZCHOD"];
					roznicowa["KSIEGA_BADANIA_OPIS"] = pozycja["KSIEGA_BADANIA_OPIS"];
					roznicowa["GTU"] = pozycja["GTU"];
					roznicowa["PROCEDURA"] = pozycja["PROCEDURA"];
					roznicowa["USLUGA"] = pozycja["USLUGA"];
					roznicowa["SKLADNIKI"] = pozycja["SKLADNIKI"];
					roznicowa["ID_POTRACENIE"] = pozycja["ID_POTRACENIE"];
					roznicowa["SKLADNIK"] = pozycja["SKLADNIK"];
					roznicowa["CZAS_DODANIA"] = pozycja["CZAS_DODANIA"];
					roznicowa["ROZNICOWA"] = false;
				});

				// Writes the second row of the pair with the same data, but it keeps the source
				// multiplier and is flagged ROZNICOWA true.
				DataBase.Insert("POZYCJA", roznicowa =>
				{
					roznicowa["ID_NAGLOWEK"] = Id;
					roznicowa["ID_KARTOTEKA"] = pozycja["ID_KARTOTEKA"];
					roznicowa["LP"] = lp;
					roznicowa["NAZWA"] = pozycja["NAZWA"];
					roznicowa["PKWIU"] = pozycja["PKWIU"];
					roznicowa["PKOB"] = pozycja["PKOB"];
					roznicowa["KOD"] = pozycja["KOD"];
					roznicowa["EAN"] = pozycja["EAN"];
					roznicowa["ILOSC"] = pozycja["ILOSC"];
					roznicowa["JM_IDENTYFIKATOR"] = pozycja["JM_IDENTYFIKATOR"];
					roznicowa["MNOZNIK"] = Utils.ToInt(pozycja["MNOZNIK"]);
					roznicowa["RABAT"] = pozycja["RABAT"];
					roznicowa["CENA"] = pozycja["CENA"];
					roznicowa["CENA_ZAKUPU"] = pozycja["CENA_ZAKUPU"];
					roznicowa["CENA_BRUTTO"] = pozycja["CENA_BRUTTO"];
					roznicowa["VAT_STAWKA"] = pozycja["VAT_STAWKA"];
					roznicowa["VAT_IDENTYFIKATOR"] = pozycja["VAT_IDENTYFIKATOR"];
					roznicowa["WARTOSC_NETTO"] = pozycja["WARTOSC_NETTO"];
					roznicowa["WARTOSC_VAT"] = pozycja["WARTOSC_VAT"];
					roznicowa["WARTOSC_BRUTTO"] = pozycja["WARTOSC_BRUTTO"];
					roznicowa["WARTOSC_NETTO_PLN"] = pozycja["WARTOSC_NETTO_PLN"];
					roznicowa["WARTOSC_VAT_PLN"] = pozycja["WARTOSC_VAT_PLN"];
					roznicowa["WARTOSC_BRUTTO_PLN"] = pozycja["WARTOSC_BRUTTO_PLN"];
					roznicowa["RYCZALT_KOLUMNA"] = pozycja["RYCZALT_KOLUMNA"];
					roznicowa["RYCZALT_UWAGI"] = pozycja["RYCZALT_UWAGI"];
					roznicowa["KSIEGA_KOLUMNA_PRZYCHOD"] = pozycja["KSIEGA_KOLUMNA_PRZYCHOD"];
					roznicowa["KSIEGA_OPIS_PRZYCHOD"] = pozycja["KSIEGA_OPIS_PRZYCHOD"];
					roznicowa["KSIEGA_UWAGI_PRZYCHOD"] = pozycja["KSIEGA_UWAGI_PRZYCHOD"];
					roznicowa["KSIEGA_KOLUMNA_ROZCHOD"] = pozycja["KSIEGA_KOLUMNA_ROZCHOD"];
					roznicowa["KSIEGA_OPIS_ROZCHOD"] = pozycja["KSIEGA_OPIS_ROZCHOD"];
					roznicowa["KSIEGA_UWAGI_ROZCHOD"] = pozycja["KSIEGA_UWAGI_ROZCHOD"];
					roznicowa["KSIEGA_BADANIA_OPIS"] = pozycja["KSIEGA_BADANIA_OPIS"];
					roznicowa["GTU"] = pozycja["GTU"];
					roznicowa["PROCEDURA"] = pozycja["PROCEDURA"];
					roznicowa["USLUGA"] = pozycja["USLUGA"];
					roznicowa["SKLADNIKI"] = pozycja["SKLADNIKI"];
					roznicowa["ID_POTRACENIE"] = pozycja["ID_POTRACENIE"];
					roznicowa["SKLADNIK"] = pozycja["SKLADNIK"];
					roznicowa["CZAS_DODANIA"] = pozycja["CZAS_DODANIA"];
					roznicowa["ROZNICOWA"] = true;
				});
				// Advances once per source row, after both inserts, which keeps the pair on one
				// LP.
				lp++;
			}
			// Recomputes the VAT summary from the rows just inserted, passing the same wskazany
			// flag on.
			ObliczZestawienieVAT(wskazany);
		}

		/// <summary>
		/// All three queries alias quantity and values as ILOSC1 and WARTOSC_*1, so the insert loop
		/// reads the same column names whichever branch ran.
		/// </summary>
		private void PrzepiszPozycjeRealizowanego(Collection<DataRow> selectedRows, string selectedRowsIds, bool wskazany, bool zgodnoscWaluty)
		{
			DataTable pozycje;

			if (wskazany)
				DataBase.Delete("POZYCJA", "ID_NAGLOWEK = " + Id);

			// Grouping applies only when the GrupujKartoteki setting is on, the document is not a
			// final one (Koncowa) and more than one row is selected. Rows that match on every
			// listed column become one row with summed quantity and values. For example, two
			// headers each holding 2 units of the same item at price 10 give one row with ILOSC1
			// 4.
			if (Settings.ReadBool("Dokumenty", "GrupujKartoteki", false) && !Dokument.Koncowa(this["ID_DOKUMENT"].AsLong) && selectedRows.Count > 1)
				pozycje = DataBase.Select("ID_KARTOTEKA, MNOZNIK, KOD, EAN, PKWIU, PKOB, NAZWA, CENA, CENA_BRUTTO, CENA_ZAKUPU, RABAT, CENA_NETTO_RABAT, CENA_BRUTTO_RABAT, SUM(WARTOSC_NETTO) AS WARTOSC_NETTO1, SUM(WARTOSC_VAT) AS WARTOSC_VAT1, SUM(WARTOSC_BRUTTO) AS WARTOSC_BRUTTO1, SUM(WARTOSC_NETTO_PLN) AS WARTOSC_NETTO_PLN1, SUM(WARTOSC_VAT_PLN) AS WARTOSC_VAT_PLN1, SUM(WARTOSC_BRUTTO_PLN) AS WARTOSC_BRUTTO_PLN1, SUM(ILOSC) AS ILOSC1, VAT_STAWKA, VAT_IDENTYFIKATOR, JM_IDENTYFIKATOR, RYCZALT_KOLUMNA, RYCZALT_UWAGI, KSIEGA_KOLUMNA_PRZYCHOD, KSIEGA_OPIS_PRZYCHOD, KSIEGA_UWAGI_PRZYCHOD, KSIEGA_KOLUMNA_ROZCHOD, KSIEGA_OPIS_ROZCHOD, KSIEGA_UWAGI_ROZCHOD, KSIEGA_BADANIA_OPIS, GTU, PROCEDURA, ID_POTRACENIE, SKLADNIK, SKLADNIKI, USLUGA, ROZNICOWA", "POZYCJA", "ID_NAGLOWEK IN (" + selectedRowsIds + ")", "", "ID_KARTOTEKA, MNOZNIK, KOD, EAN, PKWIU, PKOB, NAZWA, CENA, CENA_BRUTTO, CENA_ZAKUPU, RABAT, CENA_NETTO_RABAT, CENA_BRUTTO_RABAT, VAT_STAWKA, VAT_IDENTYFIKATOR, JM_IDENTYFIKATOR, RYCZALT_KOLUMNA, RYCZALT_UWAGI, KSIEGA_KOLUMNA_PRZYCHOD, KSIEGA_OPIS_PRZYCHOD, KSIEGA_UWAGI_PRZYCHOD, KSIEGA_KOLUMNA_ROZCHOD, KSIEGA_OPIS_ROZCHOD, KSIEGA_UWAGI_ROZCHOD, KSIEGA_BADANIA_OPIS, GTU, PROCEDURA, ID_POTRACENIE, SKLADNIK, SKLADNIKI, USLUGA, ROZNICOWA");
			else if (Dokument.Koncowa(this["ID_DOKUMENT"].AsLong) && selectedRows.Count > 1)
			{
				// For a final document built from several headers, positions come only from the
				// IdLink header and are not summed. Each selected header is then checked against
				// them.
				pozycje = DataBase.Select("*, ILOSC AS ILOSC1, WARTOSC_NETTO AS WARTOSC_NETTO1, WARTOSC_VAT AS WARTOSC_VAT1, WARTOSC_BRUTTO AS WARTOSC_BRUTTO1, WARTOSC_NETTO_PLN AS WARTOSC_NETTO_PLN1, WARTOSC_VAT_PLN AS WARTOSC_VAT_PLN1, WARTOSC_BRUTTO_PLN AS WARTOSC_BRUTTO_PLN1", "POZYCJA", "ID_NAGLOWEK = " + IdLink, "ID_NAGLOWEK, LP");
				bool rozne = false;
				foreach (DataRow faktura in selectedRows)
				{
					DataTable pozycjeFaktury = DataBase.Select("*", "POZYCJA", $"ID_NAGLOWEK = {faktura["ID_NAGLOWEK"]}", "ID_NAGLOWEK, LP");
					// A different number of positions marks the headers as different and stops
					// checking all further headers.
					if (pozycje.Rows.Count != pozycjeFaktury.Rows.Count)
					{
						rozne = true;
						break;
					}
					// Compares rows pairwise in LP order through their string forms, with names
					// and unit identifiers trimmed. The reference row's WARTOSC_*1 aliases are
					// compared with the plain columns of the other header.
					for (int i = 0; i < pozycje.Rows.Count; i++)
					{
						DataRow poz1 = pozycje.Rows[i];
						DataRow poz2 = pozycjeFaktury.Rows[i];
						if (poz1["LP"].ToString() != poz2["LP"].ToString() ||
							poz1["NAZWA"].ToString().Trim() != poz2["NAZWA"].ToString().Trim() ||
							poz1["CENA"].ToString() != poz2["CENA"].ToString() ||
							poz1["CENA_BRUTTO"].ToString() != poz2["CENA_BRUTTO"].ToString() ||
							poz1["RABAT"].ToString() != poz2["RABAT"].ToString() ||
							poz1["JM_IDENTYFIKATOR"].ToString().Trim() != poz2["JM_IDENTYFIKATOR"].ToString().Trim() ||
							poz1["VAT_IDENTYFIKATOR"].ToString() != poz2["VAT_IDENTYFIKATOR"].ToString() ||
							poz1["WARTOSC_NETTO1"].ToString() != poz2["WARTOSC_NETTO"].ToString() ||
							poz1["WARTOSC_VAT1"].ToString() != poz2["WARTOSC_VAT"].ToString() ||
							poz1["WARTOSC_BRUTTO1"].ToString() != poz2["WARTOSC_BRUTTO"].ToString())
						{
							rozne = true;
							// This leaves only the row loop, so the outer loop moves on to the
							// next header even though rozne is already set.
							break;
						}
					}
				}
				if (rozne)
				{
					// Returning here skips the inserts, the stock changes and the recalculation.
					Abort("Nie wszystkie faktury zaliczkowe są takie same. Aby można było utowrzyć fakturę końcową na podstawie wielu zaliczkowych wszystkie one muszą mieć takie same pozycje.");
					return;
				}
			}
			else
				pozycje = DataBase.Select("*, ILOSC AS ILOSC1, WARTOSC_NETTO AS WARTOSC_NETTO1, WARTOSC_VAT AS WARTOSC_VAT1, WARTOSC_BRUTTO AS WARTOSC_BRUTTO1, WARTOSC_NETTO_PLN AS WARTOSC_NETTO_PLN1, WARTOSC_VAT_PLN AS WARTOSC_VAT_PLN1, WARTOSC_BRUTTO_PLN AS WARTOSC_BRUTTO_PLN1", "POZYCJA", "ID_NAGLOWEK IN (" + selectedRowsIds + ")", "ID_NAGLOWEK, LP");

			// Pre-incremented at each use, so the first copied row gets LP 1 and the advance rows
			// added later continue the same sequence.
			int lp = 0;

			foreach (DataRow pozycja in pozycje.Rows)
			{
				DataBase.Insert("POZYCJA", kopia =>
				{
					kopia["ID_NAGLOWEK"] = Id;
					kopia["ID_KARTOTEKA"] = pozycja["ID_KARTOTEKA"];
					kopia["LP"] = ++lp;
					kopia["NAZWA"] = pozycja["NAZWA"];
					kopia["PKWIU"] = pozycja["PKWIU"];
					kopia["PKOB"] = pozycja["PKOB"];
					kopia["KOD"] = pozycja["KOD"];
					kopia["EAN"] = pozycja["EAN"];
					kopia["ILOSC"] = pozycja["ILOSC1"];
					kopia["JM_IDENTYFIKATOR"] = pozycja["JM_IDENTYFIKATOR"];
					// The multiplier comes from this document's header, not from the source row.
					// The source multiplier goes separately to the stock adjustment.
					kopia["MNOZNIK"] = this["MNOZNIK"].AsInt;
					kopia["RABAT"] = pozycja["RABAT"];
					kopia["CENA"] = pozycja["CENA"];
					kopia["CENA_ZAKUPU"] = pozycja["CENA_ZAKUPU"];
					kopia["CENA_BRUTTO"] = pozycja["CENA_BRUTTO"];
					kopia["VAT_STAWKA"] = pozycja["VAT_STAWKA"];
					kopia["VAT_IDENTYFIKATOR"] = pozycja["VAT_IDENTYFIKATOR"];
					// When the currencies do not match, the PLN sums fill the base value columns
					// and the unit prices are derived from them. For example, WARTOSC_NETTO_PLN1
					// 100 with ILOSC1 4 gives CENA 25. With a zero quantity the division is
					// skipped, and the prices copied above remain.
					if (!zgodnoscWaluty)
					{
						kopia["WARTOSC_NETTO"] = pozycja["WARTOSC_NETTO_PLN1"];
						kopia["WARTOSC_VAT"] = pozycja["WARTOSC_VAT_PLN1"];
						kopia["WARTOSC_BRUTTO"] = pozycja["WARTOSC_BRUTTO_PLN1"];
						if (Utils.ToDecimal(pozycja["ILOSC1"]) != 0)
						{
							kopia["CENA"] = Utils.ToDecimal(pozycja["WARTOSC_NETTO_PLN1"]) / Utils.ToDecimal(pozycja["ILOSC1"]);
							kopia["CENA_BRUTTO"] = Utils.ToDecimal(pozycja["WARTOSC_BRUTTO_PLN1"]) / Utils.ToDecimal(pozycja["ILOSC1"]);
						}
					}
					else
					{
						kopia["WARTOSC_NETTO"] = pozycja["WARTOSC_NETTO1"];
						kopia["WARTOSC_VAT"] = pozycja["WARTOSC_VAT1"];
						kopia["WARTOSC_BRUTTO"] = pozycja["WARTOSC_BRUTTO1"];
					}
					// PLN columns are filled from the PLN sums in both cases.
					kopia["WARTOSC_NETTO_PLN"] = pozycja["WARTOSC_NETTO_PLN1"];
					kopia["WARTOSC_VAT_PLN"] = pozycja["WARTOSC_VAT_PLN1"];
					kopia["WARTOSC_BRUTTO_PLN"] = pozycja["WARTOSC_BRUTTO_PLN1"];
					kopia["RYCZALT_KOLUMNA"] = pozycja["RYCZALT_KOLUMNA"];
					kopia["RYCZALT_UWAGI"] = pozycja["RYCZALT_UWAGI"];
					kopia["KSIEGA_KOLUMNA_PRZYCHOD"] = pozycja["KSIEGA_KOLUMNA_PRZYCHOD"];
					kopia["KSIEGA_OPIS_PRZYCHOD"] = pozycja["KSIEGA_OPIS_PRZYCHOD"];
					kopia["KSIEGA_UWAGI_PRZYCHOD"] = pozycja["KSIEGA_UWAGI_PRZYCHOD"];
					kopia["KSIEGA_KOLUMNA_ROZCHOD"] = pozycja["KSIEGA_KOLUMNA_ROZCHOD"];
					kopia["KSIEGA_OPIS_ROZCHOD"] = pozycja["KSIEGA_OPIS_ROZCHOD"];
					kopia["KSIEGA_UWAGI_ROZCHOD"] = pozycja["KSIEGA_UWAGI_ROZCHOD"];
					kopia["KSIEGA_BADANIA_OPIS"] = pozycja["KSIEGA_BADANIA_OPIS"];
					kopia["GTU"] = pozycja["GTU"];
					kopia["PROCEDURA"] = pozycja["PROCEDURA"];
					kopia["USLUGA"] = pozycja["USLUGA"];
					kopia["SKLADNIKI"] = pozycja["SKLADNIKI"];
					kopia["ID_POTRACENIE"] = pozycja["ID_POTRACENIE"];
					kopia["SKLADNIK"] = pozycja["SKLADNIK"];
					// The insertion time is set to now, whereas the correction path copies the
					// source time.
					kopia["CZAS_DODANIA"] = Now;
					kopia["ROZNICOWA"] = false;
					
					// For RR invoices, an item with a card looks up a deduction of this header
					// whose name matches the name of the card's fund. A result replaces the copied
					// ID_POTRACENIE, and null keeps the copy.
					if (Dokument.FakturaRR(this["ID_DOKUMENT"].AsLong) && Utils.ToLong(pozycja["ID_KARTOTEKA"]) != 0)
					{
						object pot = DataBase.SimpleSelect("P.ID_POTRACENIE", "((KARTOTEKA K LEFT OUTER JOIN FUNDUSZ F ON K.ID_FUNDUSZ = F.ID_FUNDUSZ) LEFT OUTER JOIN POTRACENIE P ON P.NAZWA = F.NAZWA)", $"K.ID_KARTOTEKA = {pozycja["ID_KARTOTEKA"]} AND P.ID_NAGLOWEK = {Id}", "", "");
						if (pot != null)
							kopia["ID_POTRACENIE"] = pot;
					}
				});
				// Called after every inserted row, not once after the loop.
				ObliczFPPRS();

				// Adjusts stock for each source row, using this document's multiplier, the source
				// multiplier, this document's PRZELICZANY value and the copied quantity ILOSC1.
				Magazyn.KorygujStanMagazynowy(Utils.ToLong(pozycja["ID_KARTOTEKA"]), this["MNOZNIK"].AsInt, Utils.ToInt(pozycja["MNOZNIK"]), this["PRZELICZANY"].AsInt, Utils.ToDouble(pozycja["ILOSC1"]), false, 0, DateTime.Now);
			}
			// A final document built from several advance invoices receives one deducting row per
			// advance header, in order of issue date.
			if (Dokument.Koncowa(this["ID_DOKUMENT"].AsLong) && selectedRows.Count > 1)
			{
				decimal zaliczka = 0;
				decimal zaliczkaPLN = 0;
				DataTable naglowki = DataBase.Select("*", "NAGLOWEK", "ID_NAGLOWEK IN (" + selectedRowsIds + ")", "DATA_WYSTAWIENIA");
				foreach (DataRow naglowek in naglowki.Rows)
				{
					DataBase.Insert("POZYCJA", pozycja =>
					{
						pozycja["ID_NAGLOWEK"] = Id;
						pozycja["LP"] = ++lp;
						pozycja["NAZWA"] = "Faktura zaliczkowa nr " + naglowek["NUMER"] + " z dnia " + Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]);
						// Sums are negated so the row subtracts the advance. ILOSC is 1, so the
						// price equals the value. MNOZNIK 0 and DOTYCZY_DOKUMENTU mark the row as
						// a document reference rather than goods.
						pozycja["CENA"] = -Utils.ToDecimal(naglowek["SUMA_NETTO"]);
						pozycja["CENA_BRUTTO"] = -Utils.ToDecimal(naglowek["SUMA_BRUTTO"]);
						pozycja["ILOSC"] = 1;
						pozycja["WARTOSC_NETTO"] = -Utils.ToDecimal(naglowek["SUMA_NETTO"]);
						pozycja["WARTOSC_VAT"] = -Utils.ToDecimal(naglowek["SUMA_VAT"]);
						pozycja["WARTOSC_BRUTTO"] = -Utils.ToDecimal(naglowek["SUMA_BRUTTO"]);
						pozycja["WARTOSC_NETTO_PLN"] = -Utils.ToDecimal(naglowek["SUMA_NETTO_PLN"]);
						pozycja["WARTOSC_VAT_PLN"] = -Utils.ToDecimal(naglowek["SUMA_VAT_PLN"]);
						pozycja["WARTOSC_BRUTTO_PLN"] = -Utils.ToDecimal(naglowek["SUMA_BRUTTO_PLN"]);
						pozycja["ROZNICOWA"] = false;
						pozycja["MNOZNIK"] = 0;
						pozycja["DOTYCZY_DOKUMENTU"] = true;
						pozycja["CZAS_DODANIA"] = Now;
						// Gross totals accumulate across headers: advances of 1230 and 615 give
						// ZALICZKA 1845.
						zaliczka += Utils.ToDecimal(naglowek["SUMA_BRUTTO"]);
						zaliczkaPLN += Utils.ToDecimal(naglowek["SUMA_BRUTTO_PLN"]);
					});
				}
				this["ZALICZKA"].Value = zaliczka;
                this["ZALICZKA_PLN"].Value = zaliczkaPLN;
			}
			// Recalculates the document after all rows, advance rows included, are in place.
			PrzeliczDokument(wskazany);
		}

		/// <summary>
		/// Joins the headers into one comma-separated text of the form name, number and date. An
		/// empty collection leaves the text empty.
		/// </summary>
		private void DotyczyDokumentow(Collection<DataRow> naglowki)
		{
			string dotyczyDokumentow = "";
			foreach (DataRow naglowek in naglowki)
			{
				if (dotyczyDokumentow.Length > 0)
					dotyczyDokumentow += ", ";
				dotyczyDokumentow += naglowek["DOKUMENT_NAZWA"] + " nr " + naglowek["NUMER"] + " z " + Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]);
			}

			// The multiple flag depends on OwnerView's selection count, not on the number of
			// headers passed in.
			this["DOTYCZY_WIELU"].Value = OwnerView.SelectedRows.Count > 1;
			this["DOTYCZY_DOKUMENTOW"].Value = dotyczyDokumentow;
		}

		/// <summary>
		/// Writes only on a change, updating both the header field and the NAGLOWEK row directly,
		/// so a repeated call with the same value issues no UPDATE.
		/// </summary>
		private void UstawPrzeliczanieStanow(int przeliczany)
		{
			if (this["PRZELICZANY"].AsInt != przeliczany)
			{
				this["PRZELICZANY"].Value = przeliczany;
				DataBase.Command($"UPDATE NAGLOWEK SET PRZELICZANY = {przeliczany} WHERE ID_NAGLOWEK = {Id}");
			}
		}
	}
}
