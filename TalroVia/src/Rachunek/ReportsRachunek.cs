/*
 * Registers the sales reports, each a name, an SQL query over NAGLOWEK headers (joined to POZYCJA
 * lines and their catalogue and category tables for item-level reports) and two column captions.
 * Every query keeps sales dated from %BEGIN_DATE% inclusive to %END_DATE% exclusive, with the
 * placeholders left in the text. Settings are read once in the constructor, so the pro forma
 * filter and the Cecha captions stay as they were when the object was built.
 */
using Galnevex.Library;

namespace TalroVia.Rachunek
{
	public class ReportsRachunek : Reports
	{
		public ReportsRachunek()
		{
			string warunekProforma = "";
			// With SumaProforma off, documents whose type is listed by Dokument.Proformy() are
			// left out of all totals; with it on, warunekProforma stays empty and they count.
			if (!Settings.ReadBool("Dokumenty", "SumaProforma", defaultValue: false))
			{
				// The leading AND relies on each query placing warunekProforma directly after its last
				// date condition and before GROUP BY.
				warunekProforma = warunekProforma + "AND NOT N.ID_DOKUMENT IN (" + Dokument.Proformy() + ")";
			}
			// DATEVALUE drops the time part, so the sales of one calendar day form one group; the
			// other reports compare DATA_SPRZEDAZY directly.
			AddReport("Wartościowa sprzedaż według dni", "SELECT DATEVALUE(N.DATA_SPRZEDAZY), ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE DATEVALUE(N.DATA_SPRZEDAZY) >= %BEGIN_DATE% AND DATEVALUE(N.DATA_SPRZEDAZY) < %END_DATE% " + warunekProforma + " GROUP BY DATEVALUE(N.DATA_SPRZEDAZY)", "Data", "Suma [zł]");
			// The key is year * 100 + month, for example 2024 * 100 + 3 = 202403, which the
			// '####-##' format shows as 2024-03 so months sort and read in order.
			AddReport("Wartościowa sprzedaż według miesięcy", "SELECT Format(YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY),'####-##'), ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY Format(YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY),'####-##')", "Miesiąc", "Suma [zł]");
			AddReport("Wartościowa sprzedaż według lat", "SELECT YEAR(N.DATA_SPRZEDAZY), ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY YEAR(N.DATA_SPRZEDAZY)", "Rok", "Suma [zł]");
			// Grouped by the payer name text saved on the header, so one contractor saved under
			// different names gives several rows.
			AddReport("Wartościowa sprzedaż według kontrahentów", "SELECT N.PLATNIK_NAZWA, ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY N.PLATNIK_NAZWA", "Nazwa kontrahenta", "Suma [zł]");
			// The addressee name is used when it is not empty, otherwise the payer name.
			AddReport("Wartościowa sprzedaż według odbiorców", "SELECT IIF(N.ADRESAT_NAZWA <> '',ADRESAT_NAZWA,PLATNIK_NAZWA), ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY IIF(N.ADRESAT_NAZWA <> '',ADRESAT_NAZWA,PLATNIK_NAZWA)", "Odbiorca", "Suma [zł]");
			AddReport("Wartość sprzedaży według NIP kontrahenta", "SELECT N.PLATNIK_NIP, ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY N.PLATNIK_NIP", "NIP", "Suma [zł]");
			AddReport("Wartościowa sprzedaż według miejscowości", "SELECT N.PLATNIK_MIEJSCOWOSC, ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY N.PLATNIK_MIEJSCOWOSC", "Miejscowość", "Suma [zł]");
			// Values are summed per currency without conversion, so this caption carries no zł
			// unit.
			AddReport("Wartościowa sprzedaż według walut", "SELECT N.WALUTA_IDENTYFIKATOR, ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY N.WALUTA_IDENTYFIKATOR", "Waluta", "Suma");
			AddReport("Wartościowa sprzedaż według form płatności", "SELECT N.PLATNOSC_IDENTYFIKATOR, ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY N.PLATNOSC_IDENTYFIKATOR", "Forma płatności", "Suma [zł]");
			AddReport("Wartościowa sprzedaż według osoby wystawiajacej", "SELECT N.OSOBA_WYSTAWIAJACA, ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY N.OSOBA_WYSTAWIAJACA", "Osoba wystawiająca", "Suma [zł]");
			// Item-level reports sum each line's value times the header and line multipliers.
			// Because of the LEFT OUTER JOINs, a line without a catalogue entry still counts,
			// under a NULL key.
			AddReport("Wartościowa sprzedaż według identyfikatorów towarów i usług", "SELECT K.IDENTYFIKATOR, ROUND(SUM(P.WARTOSC * N.MNOZNIK * P.MNOZNIK), 2) FROM ((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON (N.ID_NAGLOWEK = P.ID_NAGLOWEK)) LEFT OUTER JOIN KARTOTEKA K ON (K.ID_KARTOTEKA = P.ID_KARTOTEKA)) WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY K.IDENTYFIKATOR", "Identyfikator towaru lub usługi", "Suma [zł]");
			// Names are grouped on their first 255 characters, so two names that match up to there
			// fall into one row.
			AddReport("Wartościowa sprzedaż według towarów i usług", "SELECT LEFT(P.NAZWA,255), ROUND(SUM(P.WARTOSC * N.MNOZNIK * P.MNOZNIK), 2) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON (N.ID_NAGLOWEK = P.ID_NAGLOWEK) WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY LEFT(P.NAZWA,255)", "Nazwa towaru lub usługi", "Suma [zł]");
			// P.NAZWA <> '' is not true for NULL, so this condition also drops headers that have
			// no lines at all.
			AddReport("Wartościowa sprzedaż według kategorii", "SELECT KK.IDENTYFIKATOR, ROUND(SUM(P.WARTOSC * N.MNOZNIK * P.MNOZNIK), 2) FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON (N.ID_NAGLOWEK = P.ID_NAGLOWEK)) LEFT OUTER JOIN KARTOTEKA K ON (K.ID_KARTOTEKA = P.ID_KARTOTEKA)) LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) WHERE P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY KK.IDENTYFIKATOR", "Kategoria towaru lub usługi", "Suma [zł]");
			AddReport("Wartościowa sprzedaż według rodzajów kontrahentów", "SELECT KK.IDENTYFIKATOR, ROUND(SUM(N.WARTOSC), 2) FROM ((NAGLOWEK N LEFT OUTER JOIN KONTRAHENT K ON K.ID_KONTRAHENT = N.ID_KONTRAHENT) LEFT OUTER JOIN KONTRAHENT_KATEGORIA KK ON KK.ID_KONTRAHENT_KATEGORIA = K.ID_KONTRAHENT_KATEGORIA) WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY KK.IDENTYFIKATOR", "Rodzaj kontrahenta", "Suma [zł]");
			AddReport("Wartościowa sprzedaż według jednostek miar", "SELECT P.JM_IDENTYFIKATOR, ROUND(SUM(P.WARTOSC * N.MNOZNIK * P.MNOZNIK), 2) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON (N.ID_NAGLOWEK = P.ID_NAGLOWEK) WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY P.JM_IDENTYFIKATOR", "JM", "Suma [zł]");
			// The Cecha setting gives both the report title and its first caption.
			AddReport("Wartościowa sprzedaż według cechy \"" + Settings.ReadString("Ogolne", "Cecha", "") + "\"", "SELECT P.KOD, ROUND(SUM(P.WARTOSC * N.MNOZNIK * P.MNOZNIK), 2) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON (N.ID_NAGLOWEK = P.ID_NAGLOWEK) WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY P.KOD", Settings.ReadString("Ogolne", "Cecha", ""), "Suma [zł]");
			// The quantity reports by name, unit and Cecha keep only headers with multiplier -1
			// and leave out rows with N.ID_DOKUMENT 4, so each sum is minus every line's quantity
			// times its own multiplier.
			AddReport("Ilościowa sprzedaż według towarów i usług", "SELECT LEFT(P.NAZWA,255), SUM(P.ILOSC * N.MNOZNIK * P.MNOZNIK) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK WHERE P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 4 " + warunekProforma + " GROUP BY LEFT(P.NAZWA,255)", "Nazwa towaru lub usługi", "Ilość");
			AddReport("Ilościowa sprzedaż według jednostek miar", "SELECT P.JM_IDENTYFIKATOR, SUM(P.ILOSC * N.MNOZNIK * P.MNOZNIK) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK WHERE P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 4 " + warunekProforma + " GROUP BY P.JM_IDENTYFIKATOR", "JM", "Ilość");
			AddReport("Ilościowa sprzedaż według cechy \"" + Settings.ReadString("Ogolne", "Cecha", "") + "\"", "SELECT P.KOD, SUM(P.ILOSC * N.MNOZNIK * P.MNOZNIK) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON (N.ID_NAGLOWEK = P.ID_NAGLOWEK) WHERE P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 4 " + warunekProforma + " GROUP BY P.KOD", Settings.ReadString("Ogolne", "Cecha", ""), "Ilość");
			// Unlike the three quantity reports above, this one rounds to 2 places and has no
			// multiplier -1 or N.ID_DOKUMENT 4 condition.
			AddReport("Ilościowa sprzedaż według kategorii", "SELECT KK.IDENTYFIKATOR, ROUND(SUM(P.ILOSC * N.MNOZNIK * P.MNOZNIK), 2) FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON (N.ID_NAGLOWEK = P.ID_NAGLOWEK)) LEFT OUTER JOIN KARTOTEKA K ON (K.ID_KARTOTEKA = P.ID_KARTOTEKA)) LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) WHERE P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% " + warunekProforma + " GROUP BY KK.IDENTYFIKATOR", "Kategoria towaru lub usługi", "Ilość");
		}
	}
}
