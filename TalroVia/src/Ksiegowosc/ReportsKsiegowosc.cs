/*
 * Builds the catalogue of accounting summary reports, each registered by one AddReport call with a
 * title, a query and two column captions. Every query returns two columns, a grouping key and a
 * sum rounded to two decimal places, and limits rows to the half-open range between the
 * %BEGIN_DATE% and %END_DATE% placeholders (>= start, < end), so a row dated exactly at the end is
 * left out. The reports come in families over the book table KSIEGA, income tax and VAT payments,
 * the VAT sales and purchase registers, mileage and vehicle cost records, and VAT-OSS lines.
 * Within a family, the day, month, year, description, counterparty and address variants differ
 * only in the grouping expression. Any change to a family's filter therefore has to be repeated in
 * every variant to keep their totals equal.
 */
namespace TalroVia.Ksiegowosc
{
	/// <summary>
	/// Raporty
	/// </summary>
	public class ReportsKsiegowosc : Galnevex.Library.Reports
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		public ReportsKsiegowosc()
		{
			// Income is summed from RAZEM_PRZYCHOD for rows whose RODZAJ is in the first code set.
			// Rows are selected by DATA_UJECIA but bucketed by DATA, so a day key can fall outside
			// the chosen range. The INWENTARYZACJA <> TRUE test also drops rows whose flag is
			// NULL, because a comparison with NULL is never true.
			AddReport("Przychody według dni", "SELECT DATEVALUE(K.DATA), ROUND(SUM(K.RAZEM_PRZYCHOD), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70) AND K.INWENTARYZACJA <> TRUE GROUP BY DATEVALUE(K.DATA)", "Data", "Suma [zł]");
			// The month key is YEAR * 100 + MONTH, so March 2024 becomes 202403; as a plain number
			// it still sorts in calendar order and keeps equal months of different years apart.
			AddReport("Przychody według miesięcy", "SELECT YEAR(K.DATA) * 100 + MONTH(K.DATA), ROUND(SUM(K.RAZEM_PRZYCHOD), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70) AND K.INWENTARYZACJA <> TRUE GROUP BY YEAR(K.DATA) * 100 + MONTH(K.DATA)", "Miesiąc", "Suma [zł]");
			// Uses the same filter as the day and month variants, with only the year as key, so
			// the yearly totals add up to the same grand total.
			AddReport("Przychody według lat", "SELECT YEAR(K.DATA), ROUND(SUM(K.RAZEM_PRZYCHOD), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70) AND K.INWENTARYZACJA <> TRUE GROUP BY YEAR(K.DATA)", "Rok", "Suma [zł]");
			// Groups by the raw OPIS text, so descriptions that differ only in case or spacing
			// form separate rows.
			AddReport("Przychody według zdarzeń", "SELECT K.OPIS, ROUND(SUM(K.RAZEM_PRZYCHOD), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70) AND K.INWENTARYZACJA <> TRUE GROUP BY K.OPIS", "Opis", "Suma [zł]");
			// UCASE(TRIM(...)) folds case and outer spaces before grouping, so ' Abc ' and 'ABC'
			// count as one counterparty; the same expression appears in SELECT and GROUP BY so the
			// selected key is a grouped value.
			AddReport("Przychody według kontrahentów", "SELECT UCASE(TRIM(K.FIRMA)), ROUND(SUM(K.RAZEM_PRZYCHOD), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70) AND K.INWENTARYZACJA <> TRUE GROUP BY UCASE(TRIM(K.FIRMA))", "Firma", "Suma [zł]");
			// Groups by the whole normalised ADRES value rather than by a separate town column.
			AddReport("Przychody według miejscowości", "SELECT UCASE(TRIM(K.ADRES)), ROUND(SUM(K.RAZEM_PRZYCHOD), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70) AND K.INWENTARYZACJA <> TRUE GROUP BY UCASE(TRIM(K.ADRES))", "Adres", "Suma [zł]");
			// Expenses add ZAKUP, ZAKUP_KOSZTY and RAZEM_WYDATKI per row before summing, over the
			// second RODZAJ set. Code 60 is in both sets, so such a row counts in both the income
			// and the expense reports. A row where any of the three columns is NULL adds nothing,
			// since NULL plus a number is NULL and SUM skips NULLs.
			AddReport("Rozchody według dni", "SELECT DATEVALUE(K.DATA), ROUND(SUM(K.ZAKUP + K.ZAKUP_KOSZTY + K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY DATEVALUE(K.DATA)", "Data", "Suma [zł]");
			AddReport("Rozchody według miesięcy", "SELECT YEAR(K.DATA) * 100 + MONTH(K.DATA), ROUND(SUM(K.ZAKUP + K.ZAKUP_KOSZTY + K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY YEAR(K.DATA) * 100 + MONTH(K.DATA)", "Miesiąc", "Suma [zł]");
			AddReport("Rozchody według lat", "SELECT YEAR(K.DATA), ROUND(SUM(K.ZAKUP + K.ZAKUP_KOSZTY + K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY YEAR(K.DATA)", "Rok", "Suma [zł]");
			// Like the income family, the six expense variants share one WHERE clause and differ
			// only in their grouping key.
			AddReport("Rozchody według zdarzeń", "SELECT K.OPIS, ROUND(SUM(K.ZAKUP + K.ZAKUP_KOSZTY + K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY K.OPIS", "Opis", "Suma [zł]");
			AddReport("Rozchody według kontrahentów", "SELECT UCASE(TRIM(K.FIRMA)), ROUND(SUM(K.ZAKUP + K.ZAKUP_KOSZTY + K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY UCASE(TRIM(K.FIRMA))", "Firma", "Suma [zł]");
			AddReport("Rozchody według miejscowości", "SELECT UCASE(TRIM(K.ADRES)), ROUND(SUM(K.ZAKUP + K.ZAKUP_KOSZTY + K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY UCASE(TRIM(K.ADRES))", "Adres", "Suma [zł]");
			// Income minus the three expense columns, per row, over the union of both RODZAJ sets.
			// A row with 1000 income, 300 purchases, 50 purchase costs and 150 other outlays
			// yields 500. Code 60 appears twice in the IN list, but IN matches each row once, so
			// no row is counted twice.
			AddReport("Dochód według dni", "SELECT DATEVALUE(K.DATA), ROUND(SUM(K.RAZEM_PRZYCHOD - K.ZAKUP - K.ZAKUP_KOSZTY - K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70,  2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY DATEVALUE(K.DATA)", "Data", "Suma [zł]");
			AddReport("Dochód według miesięcy", "SELECT YEAR(K.DATA) * 100 + MONTH(K.DATA), ROUND(SUM(K.RAZEM_PRZYCHOD - K.ZAKUP - K.ZAKUP_KOSZTY - K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70,  2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY YEAR(K.DATA) * 100 + MONTH(K.DATA)", "Miesiąc", "Suma [zł]");
			AddReport("Dochód według lat", "SELECT YEAR(K.DATA), ROUND(SUM(K.RAZEM_PRZYCHOD - K.ZAKUP - K.ZAKUP_KOSZTY - K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70,  2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY YEAR(K.DATA)", "Rok", "Suma [zł]");
			AddReport("Dochód według zdarzeń", "SELECT K.OPIS, ROUND(SUM(K.RAZEM_PRZYCHOD - K.ZAKUP - K.ZAKUP_KOSZTY - K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70,  2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY K.OPIS", "Opis", "Suma [zł]");
			// Uses the same normalised FIRMA key as the income and expense counterparty reports,
			// so a counterparty gets the same label in all three.
			AddReport("Dochód według kontrahentów", "SELECT UCASE(TRIM(K.FIRMA)), ROUND(SUM(K.RAZEM_PRZYCHOD - K.ZAKUP - K.ZAKUP_KOSZTY - K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70,  2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY UCASE(TRIM(K.FIRMA))", "Firma", "Suma [zł]");
			AddReport("Dochód według miejscowości", "SELECT UCASE(TRIM(K.ADRES)), ROUND(SUM(K.RAZEM_PRZYCHOD - K.ZAKUP - K.ZAKUP_KOSZTY - K.RAZEM_WYDATKI), 2) FROM KSIEGA K WHERE K.DATA_UJECIA >= %BEGIN_DATE% AND K.DATA_UJECIA < %END_DATE% AND K.RODZAJ IN (1, 40, 60, 70,  2, 10, 11, 12, 13, 20, 30, 41, 50, 60, 61) AND K.INWENTARYZACJA <> TRUE GROUP BY UCASE(TRIM(K.ADRES))", "Adres", "Suma [zł]");
			// Income tax payments are filtered and grouped by DATA_WPLATY itself, so every bucket
			// lies inside the chosen range.
			AddReport("Zapłacony podatek doch. według miesięcy", "SELECT YEAR(P.DATA_WPLATY) * 100 + MONTH(P.DATA_WPLATY), ROUND(SUM(P.KWOTA), 2) FROM PODATEK_DOCHODOWY P WHERE P.DATA_WPLATY >= %BEGIN_DATE% AND P.DATA_WPLATY < %END_DATE% GROUP BY YEAR(P.DATA_WPLATY) * 100 + MONTH(P.DATA_WPLATY)", "Miesiąc", "Suma [zł]");
			AddReport("Zapłacony podatek doch. według lat", "SELECT YEAR(P.DATA_WPLATY), ROUND(SUM(P.KWOTA), 2) FROM PODATEK_DOCHODOWY P WHERE P.DATA_WPLATY >= %BEGIN_DATE% AND P.DATA_WPLATY < %END_DATE% GROUP BY YEAR(P.DATA_WPLATY)", "Rok", "Suma [zł]");
			// The IS NULL branch keeps rows with no OZNACZENIE_SPRZEDAZY mark. Without it, NULL <>
			// 'FP' would be unknown and those rows would be dropped, leaving only rows marked with
			// another value. Rows are selected by DATA_UJECIA but bucketed by DATA_SPRZEDAZY.
			AddReport("Podatek VAT należny według dni", "SELECT DATEVALUE(DATA_SPRZEDAZY), ROUND(SUM(PODATEK_NALEZNY), 2) FROM VATSPRZEDAZ WHERE DATA_UJECIA >= %BEGIN_DATE% AND DATA_UJECIA < %END_DATE% AND (OZNACZENIE_SPRZEDAZY <> 'FP' OR OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY DATEVALUE(DATA_SPRZEDAZY)", "Data", "Suma [zł]");
			AddReport("Podatek VAT należny według miesięcy", "SELECT YEAR(DATA_SPRZEDAZY) * 100 + MONTH(DATA_SPRZEDAZY), ROUND(SUM(PODATEK_NALEZNY), 2) FROM VATSPRZEDAZ WHERE DATA_UJECIA >= %BEGIN_DATE% AND DATA_UJECIA < %END_DATE% AND (OZNACZENIE_SPRZEDAZY <> 'FP' OR OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY YEAR(DATA_SPRZEDAZY) * 100 + MONTH(DATA_SPRZEDAZY)", "Miesiąc", "Suma [zł]");
			// Unqualified column names resolve to VATSPRZEDAZ, the only table in the query, so
			// mixing them with V. prefixes does not change the result.
			AddReport("Podatek VAT należny według lat", "SELECT YEAR(V.DATA_SPRZEDAZY), ROUND(SUM(V.PODATEK_NALEZNY), 2) FROM VATSPRZEDAZ V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND (OZNACZENIE_SPRZEDAZY <> 'FP' OR OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY YEAR(V.DATA_SPRZEDAZY)", "Rok", "Suma [zł]");
			// Input VAT sums ODLICZENIE, selected by DATA_UJECIA but bucketed by DATA_OTRZYMANIA;
			// the purchase register queries carry no marker exclusion like the 'FP' test on sales.
			AddReport("Podatek VAT naliczony według dni", "SELECT DATEVALUE(V.DATA_OTRZYMANIA), ROUND(SUM(V.ODLICZENIE), 2) FROM VATZAKUPY V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% GROUP BY DATEVALUE(V.DATA_OTRZYMANIA)", "Data", "Suma [zł]");
			AddReport("Podatek VAT naliczony według miesięcy", "SELECT YEAR(V.DATA_OTRZYMANIA) * 100 + MONTH(V.DATA_OTRZYMANIA), ROUND(SUM(V.ODLICZENIE), 2) FROM VATZAKUPY V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% GROUP BY YEAR(V.DATA_OTRZYMANIA) * 100 + MONTH(V.DATA_OTRZYMANIA)", "Miesiąc", "Suma [zł]");
			AddReport("Podatek VAT naliczony według lat", "SELECT YEAR(V.DATA_OTRZYMANIA), ROUND(SUM(V.ODLICZENIE), 2) FROM VATZAKUPY V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% GROUP BY YEAR(V.DATA_OTRZYMANIA)", "Rok", "Suma [zł]");
			// VAT payments follow the income tax payment reports, reading PODATEK_VAT and keyed on
			// its own payment date.
			AddReport("Zapłacony podatek VAT według miesięcy", "SELECT YEAR(V.DATA_WPLATY) * 100 + MONTH(V.DATA_WPLATY), ROUND(SUM(V.KWOTA), 2) FROM PODATEK_VAT V WHERE V.DATA_WPLATY >= %BEGIN_DATE% AND V.DATA_WPLATY < %END_DATE% GROUP BY YEAR(V.DATA_WPLATY) * 100 + MONTH(V.DATA_WPLATY)", "Miesiąc", "Suma [zł]");
			AddReport("Zapłacony podatek VAT według lat", "SELECT YEAR(V.DATA_WPLATY), ROUND(SUM(V.KWOTA), 2) FROM PODATEK_VAT V WHERE V.DATA_WPLATY >= %BEGIN_DATE% AND V.DATA_WPLATY < %END_DATE% GROUP BY YEAR(V.DATA_WPLATY)", "Rok", "Suma [zł]");
			// Mileage rows have one date column, DATA, which both filters and groups them.
			AddReport("Ilość przejechanych kilometrów według dni", "SELECT DATEVALUE(K.DATA), ROUND(SUM(DROGA), 2) FROM KILOMETROWKA K WHERE K.DATA >= %BEGIN_DATE% AND K.DATA < %END_DATE% GROUP BY DATEVALUE(K.DATA)", "Data", "Suma [km]");
			AddReport("Ilość przejechanych kilometrów według miesięcy", "SELECT YEAR(Data) * 100 + MONTH(Data), ROUND(SUM(DROGA), 2) FROM KILOMETROWKA WHERE DATA >= %BEGIN_DATE% AND DATA < %END_DATE% GROUP BY YEAR(DATA) * 100 + MONTH(DATA)", "Miesiąc", "Suma [km]");
			AddReport("Ilość przejechanych kilometrów według lat", "SELECT YEAR(Data), ROUND(SUM(DROGA), 2) FROM KILOMETROWKA WHERE DATA >= %BEGIN_DATE% AND DATA < %END_DATE% GROUP BY YEAR(DATA)", "Rok", "Suma [km]");
			// Cost is computed per trip as DROGA * STAWKA before summing, so 120 km at a rate of
			// 0.5 gives 60; rounding applies only to the final sum, not to each trip.
			AddReport("Koszt przejazdów według dni", "SELECT DATEVALUE(K.Data), ROUND(SUM(K.DROGA * STAWKA), 2) FROM KILOMETROWKA K WHERE K.DATA >= %BEGIN_DATE% AND K.DATA < %END_DATE% GROUP BY DATEVALUE(K.DATA)", "Data", "Suma [zł]");
			AddReport("Koszt przejazdów według miesięcy", "SELECT YEAR(Data) * 100 + MONTH(Data), ROUND(SUM(DROGA * STAWKA), 2) FROM KILOMETROWKA WHERE DATA >= %BEGIN_DATE% AND DATA < %END_DATE% GROUP BY YEAR(DATA) * 100 + MONTH(DATA)", "Miesiąc", "Suma [zł]");
			AddReport("Koszt przejazdów według lat", "SELECT YEAR(Data), ROUND(SUM(DROGA * STAWKA), 2) FROM KILOMETROWKA WHERE DATA >= %BEGIN_DATE% AND DATA < %END_DATE% GROUP BY YEAR(DATA)", "Rok", "Suma [zł]");
			// Vehicle running costs come from KILOMETROWKA_KOSZTY and sum WARTOSC, independent of
			// the distance records.
			AddReport("Koszty eksploatacji pojazdu według dni", "SELECT DATEVALUE(K.Data), ROUND(SUM(K.WARTOSC), 2) FROM KILOMETROWKA_KOSZTY K WHERE K.DATA >= %BEGIN_DATE% AND K.DATA < %END_DATE% GROUP BY DATEVALUE(K.DATA)", "Data", "Suma [zł]");
			AddReport("Koszty eksploatacji pojazdu według miesięcy", "SELECT YEAR(Data) * 100 + MONTH(Data), ROUND(SUM(WARTOSC), 2) FROM KILOMETROWKA_KOSZTY WHERE DATA >= %BEGIN_DATE% AND DATA < %END_DATE% GROUP BY YEAR(DATA) * 100 + MONTH(DATA)", "Miesiąc", "Suma [zł]");
			AddReport("Koszty eksploatacji pojazdu według lat", "SELECT YEAR(Data), ROUND(SUM(WARTOSC), 2) FROM KILOMETROWKA_KOSZTY WHERE DATA >= %BEGIN_DATE% AND DATA < %END_DATE% GROUP BY YEAR(DATA)", "Rok", "Suma [zł]");
			// The per-rate sales reports are yearly only. NOT V.NETTO23 IS NULL keeps only rows
			// with an amount at that rate; if no row matches, the query returns no row rather than
			// a zero. The 'FP' rule matches the output VAT reports.
			AddReport("Sprzedaż netto wg stawki 23%", "SELECT YEAR(V.DATA_SPRZEDAZY), ROUND(SUM(V.NETTO23), 2) FROM VATSPRZEDAZ V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND NOT V.NETTO23 IS NULL AND (V.OZNACZENIE_SPRZEDAZY <> 'FP' OR V.OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY YEAR(V.DATA_SPRZEDAZY)", "Rok", "Suma [zł]");
			AddReport("Sprzedaż netto wg stawki 8%", "SELECT YEAR(V.DATA_SPRZEDAZY), ROUND(SUM(V.NETTO8), 2) FROM VATSPRZEDAZ V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND NOT V.NETTO8 IS NULL AND (V.OZNACZENIE_SPRZEDAZY <> 'FP' OR V.OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY YEAR(V.DATA_SPRZEDAZY)", "Rok", "Suma [zł]");
			AddReport("Sprzedaż netto wg stawki 5%", "SELECT YEAR(V.DATA_SPRZEDAZY), ROUND(SUM(V.NETTO5), 2) FROM VATSPRZEDAZ V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND NOT V.NETTO5 IS NULL AND (V.OZNACZENIE_SPRZEDAZY <> 'FP' OR V.OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY YEAR(V.DATA_SPRZEDAZY)", "Rok", "Suma [zł]");
			// Sums SPRZEDAZ_ZWOLNIONA, with the same NULL and 'FP' filters as the per-rate net
			// reports.
			AddReport("Sprzedaż wg stawki zw.", "SELECT YEAR(V.DATA_SPRZEDAZY), ROUND(SUM(V.SPRZEDAZ_ZWOLNIONA), 2) FROM VATSPRZEDAZ V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND NOT V.SPRZEDAZ_ZWOLNIONA IS NULL AND (V.OZNACZENIE_SPRZEDAZY <> 'FP' OR V.OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY YEAR(V.DATA_SPRZEDAZY)", "Rok", "Suma [zł]");
			AddReport("Sprzedaż wg stawki 0% (eksport)", "SELECT YEAR(V.DATA_SPRZEDAZY), ROUND(SUM(V.EKSPORT0), 2) FROM VATSPRZEDAZ V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND NOT V.EKSPORT0 IS NULL AND (V.OZNACZENIE_SPRZEDAZY <> 'FP' OR V.OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY YEAR(V.DATA_SPRZEDAZY)", "Rok", "Suma [zł]");
			AddReport("Sprzedaż wg stawki 0% (kraj)", "SELECT YEAR(V.DATA_SPRZEDAZY), ROUND(SUM(V.KRAJOWA0), 2) FROM VATSPRZEDAZ V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND NOT V.KRAJOWA0 IS NULL AND (V.OZNACZENIE_SPRZEDAZY <> 'FP' OR V.OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY YEAR(V.DATA_SPRZEDAZY)", "Rok", "Suma [zł]");
			AddReport("Sprzedaż z odwrotnym obciążeniem", "SELECT YEAR(V.DATA_SPRZEDAZY), ROUND(SUM(V.ODWROTNE_OBCIAZENIE), 2) FROM VATSPRZEDAZ V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND NOT V.ODWROTNE_OBCIAZENIE IS NULL AND (V.OZNACZENIE_SPRZEDAZY <> 'FP' OR V.OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY YEAR(V.DATA_SPRZEDAZY)", "Rok", "Suma [zł]");
			// The LEFT OUTER JOINs attach VAT-OSS lines and their rate. V.KRAJ <> '' then drops
			// sales with no OSS line or rate, where KRAJ is NULL, as well as rates with an empty
			// country. The key joins the two values with &, so KRAJ 'DE' and IDENTYFIKATOR 'A'
			// yield 'DE (A)'. A sale with several OSS lines contributes each line to its own key.
			AddReport("Sprzedaż netto wg VAT-OSS wg krajów i stawek", "SELECT V.KRAJ & ' (' & V.IDENTYFIKATOR & ')', ROUND(SUM(S.NETTO), 2) FROM ((VATSPRZEDAZ R LEFT OUTER JOIN VAT_OSS S ON S.ID_VATSPRZEDAZ = R.ID_VATSPRZEDAZ) LEFT OUTER JOIN STAWKA_VAT V ON V.ID_STAWKA_VAT = S.ID_STAWKA_VAT) WHERE R.DATA_UJECIA >= %BEGIN_DATE% AND R.DATA_UJECIA < %END_DATE% AND V.KRAJ <> '' GROUP BY V.KRAJ & ' (' & V.IDENTYFIKATOR & ')' ", "Kraj i stawka", "Suma [zł]");
			// Uses the same joins, filter and key as the net OSS report; only the summed column,
			// S.BRUTTO, differs.
			AddReport("Sprzedaż brutto wg VAT-OSS wg krajów i stawek", "SELECT V.KRAJ & ' (' & V.IDENTYFIKATOR & ')', ROUND(SUM(S.BRUTTO), 2) FROM ((VATSPRZEDAZ R LEFT OUTER JOIN VAT_OSS S ON S.ID_VATSPRZEDAZ = R.ID_VATSPRZEDAZ) LEFT OUTER JOIN STAWKA_VAT V ON V.ID_STAWKA_VAT = S.ID_STAWKA_VAT) WHERE R.DATA_UJECIA >= %BEGIN_DATE% AND R.DATA_UJECIA < %END_DATE% AND V.KRAJ <> '' GROUP BY V.KRAJ & ' (' & V.IDENTYFIKATOR & ')' ", "Kraj i stawka", "Suma [zł]");
			// Sums S.VAT over the same OSS lines. Unlike the domestic output VAT reports, the OSS
			// reports have no 'FP' test.
			AddReport("Podatek VAT należny wg VAT-OSS wg krajów i stawek", "SELECT V.KRAJ & ' (' & V.IDENTYFIKATOR & ')', ROUND(SUM(S.VAT), 2) FROM ((VATSPRZEDAZ R LEFT OUTER JOIN VAT_OSS S ON S.ID_VATSPRZEDAZ = R.ID_VATSPRZEDAZ) LEFT OUTER JOIN STAWKA_VAT V ON V.ID_STAWKA_VAT = S.ID_STAWKA_VAT) WHERE R.DATA_UJECIA >= %BEGIN_DATE% AND R.DATA_UJECIA < %END_DATE% AND V.KRAJ <> '' GROUP BY V.KRAJ & ' (' & V.IDENTYFIKATOR & ')' ", "Kraj i stawka", "Suma [zł]");
			// Net per counterparty is derived as gross minus output VAT, so 123.00 gross with
			// 23.00 VAT counts as 100.00. FIRMA is grouped as stored, without the case folding
			// used by the book reports.
			AddReport("Sprzedaż netto wg kontrahentów", "SELECT V.FIRMA, ROUND(SUM(V.SPRZEDAZ_BRUTTO - V.PODATEK_NALEZNY), 2) FROM VATSPRZEDAZ V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND NOT V.SPRZEDAZ_BRUTTO IS NULL AND (V.OZNACZENIE_SPRZEDAZY <> 'FP' OR V.OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY V.FIRMA", "Firma", "Suma [zł]");
			AddReport("Sprzedaż brutto wg kontrahentów", "SELECT V.FIRMA, ROUND(SUM(V.SPRZEDAZ_BRUTTO), 2) FROM VATSPRZEDAZ V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND NOT V.SPRZEDAZ_BRUTTO IS NULL AND (V.OZNACZENIE_SPRZEDAZY <> 'FP' OR V.OZNACZENIE_SPRZEDAZY IS NULL) GROUP BY V.FIRMA", "Firma", "Suma [zł]");
			// Net purchases at a rate add that rate's NETTO and NETTOZW columns per row before
			// summing. They are filtered by DATA_UJECIA and grouped by the year of
			// DATA_OTRZYMANIA.
			AddReport("Zakupy netto wg stawki 23%", "SELECT YEAR(V.DATA_OTRZYMANIA), ROUND(SUM(V.NETTO23 + V.NETTOZW23), 2) FROM VATZAKUPY V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% GROUP BY YEAR(V.DATA_OTRZYMANIA)", "Rok", "Suma [zł]");
			AddReport("Zakupy netto wg stawki 8%", "SELECT YEAR(V.DATA_OTRZYMANIA), ROUND(SUM(V.NETTO8 + V.NETTOZW8), 2) FROM VATZAKUPY V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% GROUP BY YEAR(V.DATA_OTRZYMANIA)", "Rok", "Suma [zł]");
			AddReport("Zakupy netto wg stawki 5%", "SELECT YEAR(V.DATA_OTRZYMANIA), ROUND(SUM(V.NETTO5 + V.NETTOZW5), 2) FROM VATZAKUPY V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% GROUP BY YEAR(V.DATA_OTRZYMANIA)", "Rok", "Suma [zł]");
			// One column, ZAKUPY0, supplies the single total for the three categories named in the
			// title.
			AddReport("Zakupy wg stawek 0%, zw, np", "SELECT YEAR(V.DATA_OTRZYMANIA), ROUND(SUM(V.ZAKUPY0), 2) FROM VATZAKUPY V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% GROUP BY YEAR(V.DATA_OTRZYMANIA)", "Rok", "Suma [zł]");
			// Net per supplier is WARTOSC_BRUTTO minus ODLICZENIE, so 246 gross with 46 deducted
			// counts as 200; rows without a gross value are skipped.
			AddReport("Zakupy netto wg kontrahentów", "SELECT V.FIRMA, ROUND(SUM(V.WARTOSC_BRUTTO - V.ODLICZENIE), 2) FROM VATZAKUPY V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND NOT V.WARTOSC_BRUTTO IS NULL GROUP BY V.FIRMA", "Firma", "Suma [zł]");
			// Gross per supplier, grouped by FIRMA as stored, so spelling variants of one name
			// stay separate.
			AddReport("Zakupy brutto wg kontrahentów", "SELECT V.FIRMA, ROUND(SUM(V.WARTOSC_BRUTTO), 2) FROM VATZAKUPY V WHERE V.DATA_UJECIA >= %BEGIN_DATE% AND V.DATA_UJECIA < %END_DATE% AND NOT V.WARTOSC_BRUTTO IS NULL GROUP BY V.FIRMA", "Firma", "Suma [zł]");
		}
	}
}
