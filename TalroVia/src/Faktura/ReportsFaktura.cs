/*
 * Builds the full set of grouped statistics once, at construction time, and registers them with
 * the Reports base class through AddReport. Each entry is a title, a two-column Jet SQL text and
 * two headers. The SQL is put together by string concatenation. It takes the document-type list
 * from TalroVia.Faktura.Dokument.DokumentyHandlowe() and the feature name from the "Ogolne/Cecha"
 * setting at the moment each call runs, while the date bounds stay as markers for whatever later
 * runs the query. Sales reports, with header multiplier -1, are always registered. Purchase
 * reports, with multiplier 1, are added only when the Faktura.JestSprzedazMagazyn flag is set or a
 * database count finds matching headers, and margin and profit reports sit between the two groups,
 * gated on the flag alone. Value reports sum either header totals or position lines scaled by the
 * exchange rate and both sign multipliers; frequency reports count position rows and quantity
 * reports sum signed quantities.
 */
using System;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Registers the fixed catalogue of sales and purchase statistics. Each AddReport call takes a
    /// title, a Jet/Access SQL query and the two column headers, in that order. The query must
    /// return exactly two columns: a group label and a value. Titles and headers are shown to
    /// users, so they stay in Polish.
    /// </summary>
    public class ReportsFaktura : Reports
    {
        /// <summary>
        /// Every report is registered inside this constructor, so building an instance is what
        /// fills the catalogue. The calls run from top to bottom, which fixes the order: sales
        /// values, settled, outstanding, frequency and quantity reports first, then margin and
        /// profit, then purchases. DokumentyHandlowe() and Settings.ReadString are evaluated again
        /// for each call, and the resulting strings are frozen into this instance. If any of those
        /// calls or the database count throws, the exception leaves the constructor partway through
        /// and no instance is returned.
        /// </summary>
        public ReportsFaktura()
        {
            // Every sales report shares the same core filter. N.MNOZNIK = -1 selects the sales
            // side; the purchase reports further down use N.MNOZNIK = 1. The date range is
            // half-open: rows dated on %BEGIN_DATE% are included and rows dated on %END_DATE% are
            // excluded. The %BEGIN_DATE% and %END_DATE% markers stay in the text as literal
            // placeholders, and nothing in this class fills them in. A NULL in ANULOWANY counts as
            // not cancelled. ID_DOKUMENT 15 is excluded even when the document list from
            // DokumentyHandlowe() contains it.
            AddReport("Sprzedaż netto wg dni",
                "SELECT DATEVALUE(N.DATA_SPRZEDAZY), CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY DATEVALUE(N.DATA_SPRZEDAZY)",
                "Data", "Suma [zł]");
            // Gross version of the daily net report. The WHERE and GROUP BY text is identical and
            // only SUMA_NETTO_PLN becomes SUMA_BRUTTO_PLN, so a filter change in one has to be
            // copied to the other or the two stop covering the same documents. DATEVALUE drops the
            // time of day, so a sale at 09:00 and one at 17:30 on the same day fall into one
            // group. Headers with a NULL DATA_SPRZEDAZY fail the range test and never appear.
            AddReport("Sprzedaż brutto wg dni",
                "SELECT DATEVALUE(N.DATA_SPRZEDAZY), CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY DATEVALUE(N.DATA_SPRZEDAZY)",
                "Data", "Suma [zł]");

            // The month key is YEAR * 100 + MONTH, so a March sale gives YYYY03. Format with
            // '####-##' then shows it as YYYY-03. The GROUP BY must repeat the numeric expression
            // exactly, because Jet does not allow grouping by a SELECT alias.
            AddReport("Sprzedaż netto wg miesięcy",
                "SELECT Format(YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY),'####-##'), CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY)",
                "Miesiąc", "Suma [zł]");
            // Gross version of the monthly report, with the same key. Because MONTH is at most 12,
            // the key cannot collide between months: month 12 of one year gives year*100 + 12, and
            // month 1 of the next year gives (year+1)*100 + 1, which is 89 higher. Without the
            // '####-##' mask the label would be the bare six-digit number.
            AddReport("Sprzedaż brutto wg miesięcy",
                "SELECT Format(YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY),'####-##'), CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY)",
                "Miesiąc", "Suma [zł]");

            // YEAR returns a whole number, so this label column is numeric, unlike the monthly
            // reports, where Format returns text. A range that crosses one new year gives two
            // rows. A range with no matching headers gives no rows at all, because GROUP BY over
            // an empty set produces no groups.
            AddReport("Sprzedaż netto wg lat",
                "SELECT YEAR(N.DATA_SPRZEDAZY), CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY YEAR(N.DATA_SPRZEDAZY)",
                "Rok", "Suma [zł]");
            // Gross version of the yearly report. Its filter must stay identical to the net
            // version so that the two columns can be compared year by year; the only difference is
            // the summed column, SUMA_BRUTTO_PLN.
            AddReport("Sprzedaż brutto wg lat",
                "SELECT YEAR(N.DATA_SPRZEDAZY), CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY YEAR(N.DATA_SPRZEDAZY)",
                "Rok", "Suma [zł]");

            // Groups by the payer name exactly as stored on each header. One customer written in
            // two ways therefore gives two rows, and two different customers with the same name
            // share one row. Headers with a NULL payer name form a single group with a NULL label.
            AddReport("Sprzedaż netto wg kontrahentów",
                "SELECT N.PLATNIK_NAZWA, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNIK_NAZWA",
                "Nazwa kontrahenta", "Suma [zł]");
            // Gross version of the per-customer report. It groups on the same stored PLATNIK_NAZWA
            // text, so the splitting and merging of identically or differently spelled names works
            // the same way as in the net version.
            AddReport("Sprzedaż brutto wg kontrahentów",
                "SELECT N.PLATNIK_NAZWA, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNIK_NAZWA",
                "Nazwa kontrahenta", "Suma [zł]");

            // With &, a NULL NIP is treated as empty text, so a customer with no NIP is labelled
            // "Name - ". Such customers do not merge with customers that have a NIP. The SELECT
            // and GROUP BY expressions must stay identical.
            AddReport("Sprzedaż netto wg kontrahentów z NIP",
                "SELECT N.PLATNIK_NAZWA & ' - ' & N.PLATNIK_NIP, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNIK_NAZWA & ' - ' & N.PLATNIK_NIP",
                "Nazwa kontrahenta i NIP", "Suma [zł]");
            // Gross version of the name-and-NIP report, with the same concatenated key in SELECT
            // and GROUP BY. For example, a payer named 'A' with NIP '123' is labelled 'A - 123'.
            // The same name with a different NIP gives its own row.
            AddReport("Sprzedaż brutto wg kontrahentów z NIP",
                "SELECT N.PLATNIK_NAZWA & ' - ' & N.PLATNIK_NIP, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNIK_NAZWA & ' - ' & N.PLATNIK_NIP",
                "Nazwa kontrahenta i NIP", "Suma [zł]");

            // Groups by the tax number alone. Headers whose payer names differ but whose NIP
            // matches add up in one row, and every header without a NIP falls into one NULL group,
            // whatever the payer's name.
            AddReport("Sprzedaż netto wg NIP",
                "SELECT N.PLATNIK_NIP, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNIK_NIP",
                "NIP", "Suma [zł]");
            // Gross version of the per-NIP report. It groups on the same PLATNIK_NIP value and
            // keeps the same single NULL group for headers without a NIP.
            AddReport("Sprzedaż brutto wg NIP",
                "SELECT N.PLATNIK_NIP, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNIK_NIP",
                "NIP", "Suma [zł]");

            // Groups by PLATNIK_KRAJ, the payer country stored on the header. A document is
            // counted under the payer's country even when its ADRESAT fields name another
            // recipient. Headers with no country form a NULL group.
            AddReport("Sprzedaż netto wg krajów",
                "SELECT N.PLATNIK_KRAJ, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNIK_KRAJ",
                "Miesiąc", "Suma [zł]");
            // Gross version of the per-country report. The filter and the PLATNIK_KRAJ grouping
            // are the same as in the net version; only the summed column changes to
            // SUMA_BRUTTO_PLN.
            AddReport("Sprzedaż brutto wg krajów",
                "SELECT N.PLATNIK_KRAJ, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNIK_KRAJ",
                "Miesiąc", "Suma [zł]");

            // IIF uses ADRESAT_NAZWA only when it is non-empty. When ADRESAT_NAZWA is NULL, the
            // comparison is NULL and IIF takes the false branch, so the row falls back to the
            // payer name.
            AddReport("Sprzedaż netto wg odbiorców",
                "SELECT IIF(N.ADRESAT_NAZWA<>'',ADRESAT_NAZWA,PLATNIK_NAZWA), CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY IIF(N.ADRESAT_NAZWA<>'',ADRESAT_NAZWA,PLATNIK_NAZWA)",
                "Nazwa odbiorcy", "Suma [zł]");
            // Gross version of the recipient report. The IIF expression in SELECT and in GROUP BY
            // must stay identical. For example, ADRESAT_NAZWA 'X' with payer 'Y' is labelled 'X',
            // and an empty ADRESAT_NAZWA with payer 'Y' is labelled 'Y', so that row joins the
            // group for direct sales to 'Y'. The unqualified column names inside IIF resolve to
            // NAGLOWEK, because it is the only table in the query.
            AddReport("Sprzedaż brutto wg odbiorców",
                "SELECT IIF(N.ADRESAT_NAZWA<>'',ADRESAT_NAZWA,PLATNIK_NAZWA), CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY IIF(N.ADRESAT_NAZWA<>'',ADRESAT_NAZWA,PLATNIK_NAZWA)",
                "Nazwa odbiorcy", "Suma [zł]");

            // Unlike the other sales reports, this one sums SUMA_NETTO / SUMA_BRUTTO in the
            // document currency, not in PLN. Grouping by currency keeps each sum in a single
            // currency, which is why the value column is "Suma" without "[zł]".
            AddReport("Sprzedaż netto wg walut",
                "SELECT N.WALUTA_IDENTYFIKATOR, CCUR(SUM(N.SUMA_NETTO)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.WALUTA_IDENTYFIKATOR",
                "Waluta", "Suma");
            // Gross version of the per-currency report, again summed in the document currency. For
            // example, two EUR invoices of 100.00 and 50.00 gross give EUR 150.00, whatever
            // exchange rate each header carries, because WALUTA_KURS is not used here.
            AddReport("Sprzedaż brutto wg walut",
                "SELECT N.WALUTA_IDENTYFIKATOR, CCUR(SUM(N.SUMA_BRUTTO)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.WALUTA_IDENTYFIKATOR",
                "Waluta", "Suma");

            // Groups by the payment-form identifier stored on the header. Every distinct
            // PLATNOSC_IDENTYFIKATOR text gives its own row, and headers without one form a NULL
            // group.
            AddReport("Sprzedaż netto wg form płatności",
                "SELECT N.PLATNOSC_IDENTYFIKATOR, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNOSC_IDENTYFIKATOR",
                "Forma płatności", "Suma [zł]");
            // Gross version of the payment-form report. It uses the same filter and
            // PLATNOSC_IDENTYFIKATOR grouping; only the summed column is SUMA_BRUTTO_PLN.
            AddReport("Sprzedaż brutto wg form płatności",
                "SELECT N.PLATNOSC_IDENTYFIKATOR, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNOSC_IDENTYFIKATOR",
                "Forma płatności", "Suma [zł]");

            // Groups by the payer's town text. Names are matched exactly as stored, so the same
            // town written in two ways gives two rows, and headers without a town form a NULL
            // group.
            AddReport("Sprzedaż netto wg miejscowości",
                "SELECT N.PLATNIK_MIEJSCOWOSC, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNIK_MIEJSCOWOSC",
                "Miejscowość", "Suma [zł]");
            // Gross version of the per-town report. It groups on the same PLATNIK_MIEJSCOWOSC text
            // as the net version.
            AddReport("Sprzedaż brutto wg miejscowości",
                "SELECT N.PLATNIK_MIEJSCOWOSC, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.PLATNIK_MIEJSCOWOSC",
                "Miejscowość", "Suma [zł]");

            // Groups by the stored name of the person who issued the document. Each distinct
            // OSOBA_WYSTAWIAJACA value gives one row, and headers with no issuer recorded form a
            // NULL group.
            AddReport("Sprzedaż netto wg osoby wystawiającej",
                "SELECT N.OSOBA_WYSTAWIAJACA, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.OSOBA_WYSTAWIAJACA",
                "Wystawca dokumentu", "Suma [zł]");
            // Gross version of the issuer report. It uses the same filter and grouping; only the
            // summed column is SUMA_BRUTTO_PLN.
            AddReport("Sprzedaż brutto wg osoby wystawiającej",
                "SELECT N.OSOBA_WYSTAWIAJACA, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.OSOBA_WYSTAWIAJACA",
                "Wystawca dokumentu", "Suma [zł]");

            // These two reports return a plain SUM without CCUR, so the value keeps the column's
            // own numeric type instead of Currency.
            AddReport("Sprzedaż netto wg osoby odbierającej",
                "SELECT N.OSOBA_ODBIERAJACA, SUM(N.SUMA_NETTO_PLN) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.OSOBA_ODBIERAJACA",
                "Odbiorca dokumentu", "Suma [zł]");
            // Gross version of the receiving-person report. It groups on OSOBA_ODBIERAJACA, and
            // headers with no receiving person recorded form a NULL group.
            AddReport("Sprzedaż brutto wg osoby odbierającej",
                "SELECT N.OSOBA_ODBIERAJACA, SUM(N.SUMA_BRUTTO_PLN) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY N.OSOBA_ODBIERAJACA",
                "Odbiorca dokumentu", "Suma [zł]");

            // Position values are converted to PLN and signed as WARTOSC * WALUTA_KURS * N.MNOZNIK
            // * P.MNOZNIK. For example, 100.00 at a rate of 4.30 with both multipliers at -1 gives
            // 100 * 4.3 * -1 * -1 = 430.00. A position whose own multiplier is 1 on a sales header
            // gives -430.00 and reduces its group.
            AddReport("Sprzedaż netto wg towarów i usług",
                "SELECT LEFT(P.NAZWA,250), CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND P.NAZWA <> '' AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "(P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY LEFT(P.NAZWA,250)",
                "Nazwa towaru lub usługi", "Suma [zł]");
            // Gross version of the per-product report. P.NAZWA <> '' also removes the all-NULL
            // rows that the LEFT JOIN produces for headers without positions, so only named
            // positions contribute. Grouping on LEFT(P.NAZWA,250) merges names that share their
            // first 250 characters. For example, a foreign-currency line of 123.00 gross at a rate
            // of 4.50 counts as 553.50 before the two signs are applied.
            AddReport("Sprzedaż brutto wg towarów i usług",
                "SELECT LEFT(P.NAZWA,250), CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND P.NAZWA <> '' AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "(P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY LEFT(P.NAZWA,250)",
                "Nazwa towaru lub usługi", "Suma [zł]");

            // Rows whose position has no KARTOTEKA record get a NULL K.IDENTYFIKATOR. Such rows
            // fail "<> ''" and are left out, so only positions linked to a card are counted.
            AddReport("Sprzedaż netto wg identyfikatorów towarów i usług",
                "SELECT K.IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM ((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                    "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND K.IDENTYFIKATOR <> '' AND " +
                    "(P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY K.IDENTYFIKATOR",
                "Identyfikator towaru lub usługi", "Suma [zł]");
            // Gross version of the per-identifier report. Grouping by the card identifier merges
            // positions that carry different names but point to the same KARTOTEKA record, which
            // the name-based report would keep apart.
            AddReport("Sprzedaż brutto wg identyfikatorów towarów i usług",
                "SELECT K.IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM ((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                    "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND K.IDENTYFIKATOR <> '' AND " +
                    "(P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY K.IDENTYFIKATOR",
                "Identyfikator towaru lub usługi", "Suma [zł]");

            // Uses the net position formula but groups by barcode. P.EAN <> '' skips positions
            // without a barcode and also the all-NULL rows from headers without positions.
            // Positions with different names but the same EAN share one row.
            AddReport("Sprzedaż netto wg kodu kreskowego",
                "SELECT EAN, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "P.EAN <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.EAN",
                "Kod kreskowy", "Suma [zł]");
            // Gross version of the barcode report. It uses the same P.EAN filter and grouping, so
            // positions without a barcode are left out here as well.
            AddReport("Sprzedaż brutto wg kodu kreskowego",
                "SELECT EAN, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "P.EAN <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.EAN",
                "Kod kreskowy", "Suma [zł]");

            // Groups position values by the PKWIU code. P.PKWIU <> '' drops uncoded positions and
            // headers without positions, so the total across all rows can be lower than the
            // per-product report for the same range.
            AddReport("Sprzedaż netto wg PKWiU / CN",
                "SELECT PKWIU, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "P.PKWIU <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.PKWIU",
                "PKWiU / CN", "Suma [zł]");
            // Gross version of the PKWIU report. It uses the same code filter and grouping; only
            // the position column changes to WARTOSC_BRUTTO.
            AddReport("Sprzedaż brutto wg PKWiU / CN",
                "SELECT PKWIU, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "P.PKWIU <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.PKWIU",
                "PKWiU / CN", "Suma [zł]");

            // This report has no P.NAZWA or code filter. A header without positions still passes
            // the DOTYCZY_DOKUMENTU IS NULL test and produces a group with a NULL label and a NULL
            // sum.
            AddReport("Sprzedaż netto wg stawek VAT",
                "SELECT P.VAT_IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.VAT_IDENTYFIKATOR",
                "Stawka VAT", "Suma [zł]");
            // Gross version of the per-VAT-rate report. Each distinct VAT_IDENTYFIKATOR text gives
            // a row, so two spellings of one rate stay apart. Headers without positions add the
            // NULL group described above.
            AddReport("Sprzedaż brutto wg stawek VAT",
                "SELECT P.VAT_IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.VAT_IDENTYFIKATOR",
                "Stawka VAT", "Suma [zł]");

            // Groups by unit of measure, but the filter tests P.NAZWA, not the unit. A named
            // position with no JM_IDENTYFIKATOR is still counted, in a NULL group.
            AddReport("Sprzedaż netto wg JM",
                "SELECT P.JM_IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.JM_IDENTYFIKATOR",
                "JM", "Suma [zł]");
            // Gross version of the per-unit report. It uses the same P.NAZWA filter, so named
            // positions with no unit still fall into the NULL group.
            AddReport("Sprzedaż brutto wg JM",
                "SELECT P.JM_IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.JM_IDENTYFIKATOR",
                "JM", "Suma [zł]");

            // The report title, the group header and the meaning of P.KOD all come from the
            // "Ogolne/Cecha" setting, which is read once per call. With the empty default, the
            // title ends in "" and the first column header is blank. The setting is read at
            // construction time, so a later change to it only shows up in a newly built instance.
            AddReport("Sprzedaż netto wg cechy \"" + Settings.ReadString("Ogolne", "Cecha", "") + "\"",
                "SELECT P.KOD, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE P.NAZWA <> '' AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.KOD",
                Settings.ReadString("Ogolne", "Cecha", ""), "Suma [zł]");
            // Gross version of the report by the configurable feature. It uses the same P.KOD
            // grouping, and positions that have a name but no KOD gather in a NULL group. The
            // title and the first header come from separate Settings.ReadString calls made at this
            // point.
            AddReport("Sprzedaż brutto wg cechy \"" + Settings.ReadString("Ogolne", "Cecha", "") + "\"",
                "SELECT P.KOD, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE P.NAZWA <> '' AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.KOD",
                Settings.ReadString("Ogolne", "Cecha", ""), "Suma [zł]");

            // The category label comes through two LEFT joins. Positions whose card has no
            // category form a NULL group, but they still pass the filter, because the filter tests
            // P.NAZWA, not KK.
            AddReport("Sprzedaż netto wg kategorii",
                "SELECT KK.IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                        "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                       "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY KK.IDENTYFIKATOR",
                "Kategoria", "Suma [zł]");
            // Gross version of the per-category report. It uses the same three LEFT joins and the
            // same P.NAZWA filter, so positions whose card has no category still count, in the
            // NULL group.
            AddReport("Sprzedaż brutto wg kategorii",
                "SELECT KK.IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                        "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                       "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY KK.IDENTYFIKATOR",
                "Kategoria", "Suma [zł]");

            // Here the filter is K.NAZWA <> '', so positions without a card are dropped. When KK
            // is NULL, & yields " (card name)" with an empty category prefix.
            AddReport("Sprzedaż netto towarów i usług z uwzględnieniem kategorii",
                "SELECT KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')', CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                        "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                       "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "K.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')'",
                "Nazwa towaru i usługi oraz kategoria", "Suma [zł]");
            // Gross version of the product-with-category report. For example, category 'A' and
            // card name 'B' give the label 'A (B)'. The SELECT and GROUP BY expressions must stay
            // identical for Jet to accept the query.
            AddReport("Sprzedaż brutto towarów i usług z uwzględnieniem kategorii",
                "SELECT KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')', CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                    "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                        "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                       "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "K.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND " +
                    "N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')'",
                "Nazwa towaru i usługi oraz kategoria", "Suma [zł]");

            // Settled amounts are grouped and filtered by the sale date. The outstanding reports
            // below use the due date instead.
            AddReport("Sprzedaż rozliczona wg dni",
                "SELECT DATEVALUE(N.DATA_SPRZEDAZY), CCUR(SUM(N.KWOTA_ZAPLACONO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY DATEVALUE(N.DATA_SPRZEDAZY)",
                "Data", "Suma [zł]");

            // There is no ROZLICZONY condition, so fully settled, partly paid and unpaid documents
            // all add their KWOTA_ZAPLACONO_PLN. A NULL paid amount is ignored by SUM. Months are
            // keyed with the same YEAR * 100 + MONTH expression as the net and gross monthly
            // reports.
            AddReport("Sprzedaż rozliczona wg miesięcy",
                "SELECT Format(YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY),'####-##'), CCUR(SUM(N.KWOTA_ZAPLACONO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY)",
                "Miesiąc", "Suma [zł]");

            // Yearly form of the settled report. It sums the paid PLN amount per sale year under
            // the same filter, so for one range its rows add up to the same total as the daily and
            // monthly settled reports.
            AddReport("Sprzedaż rozliczona wg lat",
                "SELECT YEAR(N.DATA_SPRZEDAZY), CCUR(SUM(N.KWOTA_ZAPLACONO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                    "N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY YEAR(N.DATA_SPRZEDAZY)",
                "Rok", "Suma [zł]");

            // Outstanding reports filter and group by DATA_TERMIN, so the chosen range applies to
            // due dates. "NOT N.ROZLICZONY = TRUE" is NULL when ROZLICZONY is NULL, so such
            // documents are left out.
            AddReport("Sprzedaż do rozliczenia wg dni",
                "SELECT DATEVALUE(N.DATA_TERMIN), CCUR(SUM(N.KWOTA_POZOSTALO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND N.DATA_TERMIN >= %BEGIN_DATE% AND N.DATA_TERMIN < %END_DATE% AND " +
                    "NOT N.ROZLICZONY = TRUE AND N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY DATEVALUE(N.DATA_TERMIN)",
                "Data", "Suma [zł]");
            // Monthly outstanding amounts keyed by the due date, not the sale date. A document
            // sold in one month but due in the next shows up under the later month. Headers with a
            // NULL DATA_TERMIN fail the range test.
            AddReport("Sprzedaż do rozliczenia wg miesięcy",
                "SELECT Format(YEAR(N.DATA_TERMIN) * 100 + MONTH(N.DATA_TERMIN),'####-##'), CCUR(SUM(N.KWOTA_POZOSTALO_PLN)) " +
                    "FROM NAGLOWEK N " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND N.DATA_TERMIN >= %BEGIN_DATE% AND N.DATA_TERMIN < %END_DATE% AND " +
                    "NOT N.ROZLICZONY = TRUE AND N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY YEAR(N.DATA_TERMIN) * 100 + MONTH(N.DATA_TERMIN)",
                "Miesiąc", "Suma [zł]");

            // COUNT(*) counts matching position rows, not documents. The same product appearing
            // twice on one invoice counts as 2.
            AddReport("Częstotliwość sprzedaży wg towarów i usług",
                "SELECT LEFT(P.NAZWA,250), COUNT(*) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.NAZWA <> '' AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY LEFT(P.NAZWA,250)",
                "Nazwa towaru lub usługi", "Suma [zł]");
            // Counts position rows per category-and-card label. K.NAZWA <> '' drops positions
            // without a card. Each row counts 1 whatever its quantity, so 10 units on one line add
            // 1 and two lines of the same card on one invoice add 2.
            AddReport("Częstotliwość sprzedaży wg kategorii",
                "SELECT KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')', COUNT(*) FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                        "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                       "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                    "K.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')'",
                "Nazwa towaru lub usługi", "Częstotliwość");
            // Counts named positions per P.KOD value, with the title and header rebuilt from the
            // Cecha setting at this call. Positions without a KOD are counted in a NULL group.
            AddReport("Częstotliwość sprzedaży wg cechy \"" + Settings.ReadString("Ogolne", "Cecha", "") + "\"",
                "SELECT P.KOD, COUNT(*) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                    "(P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.KOD",
                Settings.ReadString("Ogolne", "Cecha", ""), "Częstotliwość");
            // Counts named positions per unit of measure. The filter is P.NAZWA, so positions with
            // no unit are counted in a NULL group.
            AddReport("Częstotliwość sprzedaży wg JM",
                "SELECT P.JM_IDENTYFIKATOR, COUNT(*) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.NAZWA <> '' AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.ID_DOKUMENT <> 15 AND " +
                    "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                "GROUP BY P.JM_IDENTYFIKATOR",
                "JM", "Częstotliwość");

            // Quantity reports have no ID_DOKUMENT filter at all. Every non-cancelled,
            // recalculated document on the given side is counted. The sign comes from P.MNOZNIK *
            // N.MNOZNIK, so with N.MNOZNIK = -1, 3 units on a position with P.MNOZNIK -1 give +3.
            AddReport("Ilościowe wydania wg towarów i usług",
                "SELECT LEFT(P.NAZWA,250), CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.NAZWA <> '' AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.PRZELICZANY = 1 " +
                "GROUP BY LEFT(P.NAZWA,250)",
                "Nazwa towaru lub usługi", "Ilość");
            // This report sums raw P.ILOSC without either multiplier or CCUR, so quantities keep
            // their stored sign.
            AddReport("Ilościowe wydania wg identyfikatorów towarów i usług",
                "SELECT K.IDENTYFIKATOR, SUM(P.ILOSC) FROM ((NAGLOWEK N " +
                    "LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                        "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND K.IDENTYFIKATOR <> '' AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.PRZELICZANY = 1 " +
                "GROUP BY K.IDENTYFIKATOR",
                "Identyfikator towaru lub usługi", "Ilość");

            // Unlike the per-product quantity report, this one has no DOTYCZY_DOKUMENTU condition.
            // K.NAZWA <> '' keeps only positions linked to a card. For example, 4 units with
            // P.MNOZNIK -1 on a header with -1 give +4, and with P.MNOZNIK 1 they give -4. CCUR
            // turns the sum into a Currency value, which keeps four decimal places.
            AddReport("Ilościowe wydania wg kategorii",
                "SELECT KK.IDENTYFIKATOR, CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) " +
                    "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                        "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                       "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND K.NAZWA <> '' AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.PRZELICZANY = 1 " +
                "GROUP BY KK.IDENTYFIKATOR",
                "Kategoria", "Ilość");
            // Sums signed quantities per 'category (card name)' label. When a card has no
            // category, the label starts with ' (' and holds only the card name, so every
            // uncategorised card gets its own row.
            AddReport("Ilościowe wydania wg towarów i usług z uwzględnieniem kategorii",
                "SELECT KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')', CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) " +
                    "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                         "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                         "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND K.NAZWA <> '' AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.PRZELICZANY = 1 " +
                "GROUP BY KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')'",
                "Nazwa towaru lub usługi oraz kategoria", "Ilość");
            // Sums signed quantities per unit of measure. The filter tests P.NAZWA, so named
            // positions without a unit gather in a NULL group; no card is needed.
            AddReport("Ilościowe wydania wg JM",
                "SELECT P.JM_IDENTYFIKATOR, CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND P.NAZWA <> '' AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.PRZELICZANY = 1 " +
                "GROUP BY P.JM_IDENTYFIKATOR",
                "JM", "Ilość");

            // Sums signed quantities per P.KOD value. The title and header are taken from the
            // Cecha setting at this call, as in the value and frequency reports by the same
            // feature.
            AddReport("Ilościowe wydania wg cechy \"" + Settings.ReadString("Ogolne", "Cecha", "") + "\"",
                "SELECT P.KOD, CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND P.NAZWA <> '' AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.PRZELICZANY = 1 " +
                "GROUP BY P.KOD",
                Settings.ReadString("Ogolne", "Cecha", ""), "Ilość");
            // Groups by P.EAN, but the filter is P.NAZWA <> '', not P.EAN <> '' as in the barcode
            // value reports. Named positions without a barcode therefore add their quantity to a
            // NULL group.
            AddReport("Ilościowe wydania wg kodu kreskowego",
                "SELECT P.EAN, CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = -1 AND N.PRZELICZANY = 1 " +
                "GROUP BY P.EAN",
                "Kod kreskowy", "Ilość");

            // The count query runs against the database every time this constructor executes.
            // Purchase reports are added when the flag is set or when any header with ID_DOKUMENT
            // 16 or 90 exists. Margin and profit reports additionally require
            // Faktura.JestSprzedazMagazyn.
            if (Faktura.JestSprzedazMagazyn || DataFunctions.Count("NAGLOWEK", "ID_DOKUMENT IN (16, 90)") > 0)
            {
                // Reached once the outer test has passed. If it passed only through the count,
                // this block is skipped and only the purchase reports below are added. Margin and
                // profit reports are registered before any purchase report.
                if (Faktura.JestSprzedazMagazyn)
                {
                    // Margin reports read the stored MARZA / MARZA_NETTO header columns without
                    // aliases or joins. Rows with a NULL margin are skipped explicitly so they
                    // cannot blank the group. Document types are excluded by a fixed NOT IN list
                    // instead of DokumentyHandlowe(), so a header with a NULL ID_DOKUMENT is also
                    // excluded.
                    AddReport("Marża netto wg dni",
                        "SELECT DATEVALUE(DATA_SPRZEDAZY), CCUR(" +
                                "SUM(MARZA_NETTO)" +
                            ") FROM NAGLOWEK WHERE NOT MARZA_NETTO IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                                "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                                "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                            " GROUP BY DATEVALUE(DATA_SPRZEDAZY)",
                        "Data", "Suma [zł]");
                    // Gross margin per day from the stored MARZA column, with the same fixed NOT
                    // IN list and the same NULL guard as the net version. DATEVALUE drops the
                    // time, so all of one day's documents form one row.
                    AddReport("Marża brutto wg dni",
                        "SELECT DATEVALUE(DATA_SPRZEDAZY), CCUR(" +
                                "SUM(MARZA)" +
                            ") FROM NAGLOWEK WHERE NOT MARZA IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                                "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                                "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                            " GROUP BY DATEVALUE(DATA_SPRZEDAZY)",
                        "Data", "Suma [zł]");

                    // Monthly net margin, using the same YEAR * 100 + MONTH key and '####-##'
                    // label as the sales reports. The unqualified columns resolve to NAGLOWEK, the
                    // only table in the query.
                    AddReport("Marża netto wg miesięcy",
                        "SELECT Format(YEAR(DATA_SPRZEDAZY) * 100 + MONTH(DATA_SPRZEDAZY),'####-##'), CCUR(" +
                                "SUM(MARZA_NETTO)" +
                            ") FROM NAGLOWEK WHERE NOT MARZA_NETTO IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                                "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                                "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                            " GROUP BY YEAR(DATA_SPRZEDAZY) * 100 + MONTH(DATA_SPRZEDAZY)",
                        "Miesiąc", "Suma [zł]");
                    // Gross version of the monthly margin report. It checks MARZA for NULL instead
                    // of MARZA_NETTO, so a header with only one of the two margins filled appears
                    // in just one of the pair.
                    AddReport("Marża brutto wg miesięcy",
                        "SELECT Format(YEAR(DATA_SPRZEDAZY) * 100 + MONTH(DATA_SPRZEDAZY),'####-##'), CCUR(" +
                                "SUM(MARZA)" +
                            ") FROM NAGLOWEK WHERE NOT MARZA IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                                "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                                "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                            " GROUP BY YEAR(DATA_SPRZEDAZY) * 100 + MONTH(DATA_SPRZEDAZY)",
                        "Miesiąc", "Suma [zł]");

                    // Yearly net margin. YEAR gives a numeric label, and when no header matches
                    // the result has no rows.
                    AddReport("Marża netto wg lat",
                        "SELECT YEAR(DATA_SPRZEDAZY), CCUR(" +
                                "SUM(MARZA_NETTO)" +
                            ") FROM NAGLOWEK WHERE NOT MARZA_NETTO IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                                "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                                "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                            " GROUP BY YEAR(DATA_SPRZEDAZY)",
                        "Rok", "Suma [zł]");
                    // Gross version of the yearly margin report. It uses the MARZA column and the
                    // same document-type exclusion list.
                    AddReport("Marża brutto wg lat",
                        "SELECT YEAR(DATA_SPRZEDAZY), CCUR(" +
                                "SUM(MARZA)" +
                            ") FROM NAGLOWEK WHERE NOT MARZA IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                                "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                                "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                            " GROUP BY YEAR(DATA_SPRZEDAZY)",
                        "Rok", "Suma [zł]");

                    // Net margin per payer name as stored. The name-matching behaviour is the same
                    // as in the sales-by-customer reports: different spellings split and identical
                    // names merge.
                    AddReport("Marża netto wg kontrahentów",
                        "SELECT PLATNIK_NAZWA, CCUR(" +
                                "SUM(MARZA_NETTO)" +
                            ") FROM NAGLOWEK WHERE NOT MARZA_NETTO IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                                "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                                "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                            " GROUP BY PLATNIK_NAZWA",
                        "Nazwa kontrahenta", "Suma [zł]");
                    // Gross version of the per-customer margin report. It groups on the same
                    // PLATNIK_NAZWA text.
                    AddReport("Marża brutto wg kontrahentów",
                        "SELECT PLATNIK_NAZWA, CCUR(" +
                                "SUM(MARZA)" +
                            ") FROM NAGLOWEK WHERE NOT MARZA IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                                "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                                "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                            " GROUP BY PLATNIK_NAZWA",
                        "Nazwa kontrahenta", "Suma [zł]");

                    // Net margin per payer town. Only headers with a non-NULL MARZA_NETTO count,
                    // so the towns listed can differ from those in the sales-by-town report for
                    // the same range.
                    AddReport("Marża netto wg miejscowości",
                        "SELECT PLATNIK_MIEJSCOWOSC, CCUR(" +
                            "SUM(MARZA_NETTO)" +
                        ") FROM NAGLOWEK WHERE NOT MARZA_NETTO IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                            "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                            "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                        " GROUP BY PLATNIK_MIEJSCOWOSC",
                        "Miejscowość", "Suma [zł]");
                    // Gross version of the per-town margin report. It uses the MARZA column and
                    // the same exclusion list.
                    AddReport("Marża brutto wg miejscowości",
                        "SELECT PLATNIK_MIEJSCOWOSC, CCUR(" +
                            "SUM(MARZA)" +
                        ") FROM NAGLOWEK WHERE NOT MARZA IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                            "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                            "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                        " GROUP BY PLATNIK_MIEJSCOWOSC",
                        "Miejscowość", "Suma [zł]");

                    // Net margin per issuing person, taken from OSOBA_WYSTAWIAJACA. Headers
                    // without an issuer gather in a NULL group.
                    AddReport("Marża netto wg os. wystawiającej",
                        "SELECT OSOBA_WYSTAWIAJACA, CCUR(" +
                            "SUM(MARZA_NETTO)" +
                        ") FROM NAGLOWEK WHERE NOT MARZA_NETTO IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                            "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                            "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                        " GROUP BY OSOBA_WYSTAWIAJACA",
                        "Wystawca dokumentu", "Suma [zł]");
                    // Gross version of the per-issuer margin report. It uses the MARZA column and
                    // the same filters.
                    AddReport("Marża brutto wg os. wystawiającej",
                        "SELECT OSOBA_WYSTAWIAJACA, CCUR(" +
                            "SUM(MARZA)" +
                       ") FROM NAGLOWEK WHERE NOT MARZA IS NULL AND (ANULOWANY = FALSE OR ANULOWANY IS NULL) AND " +
                            "DATA_SPRZEDAZY >= %BEGIN_DATE% AND DATA_SPRZEDAZY < %END_DATE% AND " +
                            "MNOZNIK = -1 AND NOT ID_DOKUMENT IN (4, 24, 15, 60, 110, 120, 170, 180, 190)" +
                        " GROUP BY OSOBA_WYSTAWIAJACA",
                        "Wystawca dokumentu", "Suma [zł]");

                    // Profit is computed from the line price, not from WARTOSC: -P.MNOZNIK * ILOSC
                    // * CENA * WALUTA_KURS * (1 - RABAT / 100), with a NULL RABAT treated as 0.
                    // For example, a multiplier of -1, 2 units at 50.00, a rate of 1 and a 10%
                    // discount give 1 * 2 * 50 * 0.9 = 90.00. There is no N.MNOZNIK filter, so
                    // both sides are included and each line's sign depends only on P.MNOZNIK.
                    AddReport("Ogólny zysk netto wg towarów i usług",
                        "SELECT LEFT(P.NAZWA,250), CCUR(SUM(-P.MNOZNIK * P.ILOSC * P.CENA * N.WALUTA_KURS * (1 - IIF(P.RABAT IS NULL, 0, P.RABAT) / 100))) " +
                            "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                            "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                                "NOT N.ID_DOKUMENT IN (4, 15, 21, 110, 120, 170, 180, 190, 12, 14, 83, 85, 24, 15, 25, 26, 27, 60, 70) " +
                            "GROUP BY LEFT(P.NAZWA,250)",
                        "Nazwa towaru", "Suma [zł]");
                    // The gross variant also multiplies by (1 + VAT_STAWKA / 100). With 23, the
                    // previous example becomes 90 * 1.23 = 110.70. A NULL VAT_STAWKA makes the
                    // whole line NULL, and SUM ignores it.
                    AddReport("Ogólny zysk brutto wg towarów i usług",
                        "SELECT LEFT(P.NAZWA,250), CCUR(SUM(-P.MNOZNIK * P.ILOSC * P.CENA * (1 + P.VAT_STAWKA / 100) * N.WALUTA_KURS * (1 - IIF(P.RABAT IS NULL, 0, P.RABAT) / 100))) " +
                            "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                            "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                                "NOT N.ID_DOKUMENT IN (4, 15, 21, 110, 120, 170, 180, 190, 12, 14, 83, 85, 24, 15, 25, 26, 27, 60, 70) " +
                            "GROUP BY LEFT(P.NAZWA,250)",
                        "Nazwa towaru", "Suma [zł]");

                    // The aliases are swapped here compared with the rest of the file: T is the
                    // card (KARTOTEKA) and K is the category (KARTOTEKA_KATEGORIA).
                    // K.IDENTYFIKATOR is therefore the category code.
                    AddReport("Ogólny zysk netto wg według kategorii",
                        "SELECT K.IDENTYFIKATOR, CCUR(SUM(-P.MNOZNIK * P.ILOSC * P.CENA * N.WALUTA_KURS * (1 - IIF(P.RABAT IS NULL, 0, P.RABAT) / 100))) " +
                            "FROM ((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA T ON T.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                                "LEFT OUTER JOIN KARTOTEKA_KATEGORIA K ON K.ID_KARTOTEKA_KATEGORIA = T.ID_KARTOTEKA_KATEGORIA " +
                            "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND K.IDENTYFIKATOR <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                                "NOT N.ID_DOKUMENT IN (4, 15, 21, 110, 120, 170, 180, 190, 12, 14, 83, 85, 24, 15, 25, 26, 27, 60, 70) " +
                            "GROUP BY K.IDENTYFIKATOR",
                        "Nazwa", "Suma [zł]");
                    // Gross profit per category code, reusing the swapped aliases. K.IDENTYFIKATOR
                    // <> '' drops positions without a card and cards without a category. With the
                    // earlier numbers and a 23% rate, -(-1) * 2 * 50 * 1.23 * 1 * 0.9 = 110.70.
                    AddReport("Ogólny zysk brutto wg według kategorii",
                        "SELECT K.IDENTYFIKATOR, CCUR(SUM(-P.MNOZNIK * P.ILOSC * P.CENA * (1 + P.VAT_STAWKA / 100) * N.WALUTA_KURS * (1 - IIF(P.RABAT IS NULL, 0, P.RABAT) / 100))) " +
                            "FROM ((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA T ON T.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                                "LEFT OUTER JOIN KARTOTEKA_KATEGORIA K ON K.ID_KARTOTEKA_KATEGORIA = T.ID_KARTOTEKA_KATEGORIA " +
                            "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND K.IDENTYFIKATOR <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                                "NOT N.ID_DOKUMENT IN (4, 15, 21, 110, 120, 170, 180, 190, 12, 14, 83, 85, 24, 15, 25, 26, 27, 60, 70) " +
                            "GROUP BY K.IDENTYFIKATOR",
                        "Nazwa", "Suma [zł]");
                }

                // The purchase reports mirror the sales reports with N.MNOZNIK = 1. They still
                // read the sale-date column DATA_SPRZEDAZY for the range and grouping.
                AddReport("Zakupy netto wg dni",
                    "SELECT DATEVALUE(N.DATA_SPRZEDAZY), CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY DATEVALUE(N.DATA_SPRZEDAZY)",
                    "Data", "Suma [zł]");
                // Gross daily purchases. Apart from N.MNOZNIK = 1 and the summed column
                // SUMA_BRUTTO_PLN, the text matches the daily sales reports, and DATEVALUE again
                // merges different times on one day.
                AddReport("Zakupy brutto wg dni",
                    "SELECT DATEVALUE(N.DATA_SPRZEDAZY), CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY DATEVALUE(N.DATA_SPRZEDAZY)",
                    "Data", "Suma [zł]");

                // Net monthly purchases, keyed by YEAR * 100 + MONTH of the sale date and labelled
                // through the '####-##' mask.
                AddReport("Zakupy netto wg miesięcy",
                    "SELECT Format(YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY),'####-##'), CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY)",
                    "Miesiąc", "Suma [zł]");
                // Gross version of the monthly purchase report. It uses the same month key and
                // filter as the net version.
                AddReport("Zakupy brutto wg miesięcy",
                    "SELECT Format(YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY),'####-##'), CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY)",
                    "Miesiąc", "Suma [zł]");

                // Net purchases per year, with a numeric YEAR label. A range without matching
                // purchase headers gives no rows.
                AddReport("Zakupy netto wg lat",
                    "SELECT YEAR(N.DATA_SPRZEDAZY), CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY YEAR(N.DATA_SPRZEDAZY)",
                    "Rok", "Suma [zł]");
                // Gross version of the yearly purchase report, under the same filter.
                AddReport("Zakupy brutto wg lat",
                    "SELECT YEAR(N.DATA_SPRZEDAZY), CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY YEAR(N.DATA_SPRZEDAZY)",
                    "Rok", "Suma [zł]");

                // Net purchases per stored supplier name, held in PLATNIK_NAZWA. Differently
                // spelled names give separate rows.
                AddReport("Zakupy netto wg kontrahentów",
                    "SELECT N.PLATNIK_NAZWA, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNIK_NAZWA",
                    "Nazwa kontrahenta", "Suma [zł]");
                // Gross version of the per-supplier report. It uses the same PLATNIK_NAZWA
                // grouping.
                AddReport("Zakupy brutto wg kontrahentów",
                    "SELECT N.PLATNIK_NAZWA, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNIK_NAZWA",
                    "Nazwa kontrahenta", "Suma [zł]");

                // Net purchases per 'name - NIP' label. A supplier without a NIP is labelled 'name
                // - ' and kept apart from entries for the same name that have a NIP.
                AddReport("Zakupy netto wg kontrahentów z NIP",
                    "SELECT N.PLATNIK_NAZWA & ' - ' & N.PLATNIK_NIP, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNIK_NAZWA & ' - ' & N.PLATNIK_NIP",
                    "Nazwa kontrahenta i NIP", "Suma [zł]");
                // Gross version of the name-and-NIP purchase report. The concatenated expression
                // in SELECT and GROUP BY must stay identical.
                AddReport("Zakupy brutto wg kontrahentów z NIP",
                    "SELECT N.PLATNIK_NAZWA & ' - ' & N.PLATNIK_NIP, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNIK_NAZWA & ' - ' & N.PLATNIK_NIP",
                    "Nazwa kontrahenta i NIP", "Suma [zł]");

                // Net purchases per NIP alone. All suppliers without a NIP collapse into one NULL
                // group.
                AddReport("Zakupy netto wg NIP",
                    "SELECT N.PLATNIK_NIP, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNIK_NIP",
                    "NIP", "Suma [zł]");
                // Gross version of the per-NIP purchase report. It uses the same grouping.
                AddReport("Zakupy brutto wg NIP",
                    "SELECT N.PLATNIK_NIP, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNIK_NIP",
                    "NIP", "Suma [zł]");

                // Net purchases per PLATNIK_KRAJ, the counterparty country stored on the header.
                // Headers with no country form a NULL group.
                AddReport("Zakupy netto wg krajów",
                    "SELECT N.PLATNIK_KRAJ, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNIK_KRAJ",
                    "Miesiąc", "Suma [zł]");
                // Gross version of the per-country purchase report, with the same filter and
                // grouping.
                AddReport("Zakupy brutto wg krajów",
                    "SELECT N.PLATNIK_KRAJ, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNIK_KRAJ",
                    "Miesiąc", "Suma [zł]");

                // Net purchases per recipient. The IIF falls back to PLATNIK_NAZWA when
                // ADRESAT_NAZWA is empty or NULL, exactly as on the sales side.
                AddReport("Zakupy netto wg odbiorców",
                    "SELECT IIF(N.ADRESAT_NAZWA<>'',ADRESAT_NAZWA,PLATNIK_NAZWA), CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY IIF(N.ADRESAT_NAZWA<>'',ADRESAT_NAZWA,PLATNIK_NAZWA)",
                    "Nazwa odbiorcy", "Suma [zł]");
                // Gross version of the recipient purchase report. The IIF expression in SELECT and
                // GROUP BY must stay identical.
                AddReport("Zakupy brutto wg odbiorców",
                    "SELECT IIF(N.ADRESAT_NAZWA<>'',ADRESAT_NAZWA,PLATNIK_NAZWA), CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY IIF(N.ADRESAT_NAZWA<>'',ADRESAT_NAZWA,PLATNIK_NAZWA)",
                    "Nazwa odbiorcy", "Suma [zł]");

                // Unlike the sales version, purchases by currency sum the PLN columns, so every
                // group is in złoty.
                AddReport("Zakupy netto wg walut",
                    "SELECT N.WALUTA_IDENTYFIKATOR, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.WALUTA_IDENTYFIKATOR",
                    "Waluta", "Suma [zł]");
                // Gross version of the per-currency purchase report. Because it sums
                // SUMA_BRUTTO_PLN, groups in different currencies can be added together directly,
                // unlike the sales version.
                AddReport("Zakupy brutto wg walut",
                    "SELECT N.WALUTA_IDENTYFIKATOR, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.WALUTA_IDENTYFIKATOR",
                    "Waluta", "Suma [zł]");

                // Net purchases per payment-form identifier. Headers without one form a NULL
                // group.
                AddReport("Zakupy netto wg form płatności",
                    "SELECT N.PLATNOSC_IDENTYFIKATOR, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNOSC_IDENTYFIKATOR",
                    "Forma płatności", "Suma [zł]");
                // Gross version of the payment-form purchase report. Only the summed column
                // differs.
                AddReport("Zakupy brutto wg form płatności",
                    "SELECT N.PLATNOSC_IDENTYFIKATOR, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNOSC_IDENTYFIKATOR",
                    "Forma płatności", "Suma [zł]");

                // Net purchases per counterparty town as stored. Different spellings give
                // different rows.
                AddReport("Zakupy netto wg miejscowości",
                    "SELECT N.PLATNIK_MIEJSCOWOSC, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNIK_MIEJSCOWOSC",
                    "Miejscowość", "Suma [zł]");
                // Gross version of the per-town purchase report.
                AddReport("Zakupy brutto wg miejscowości",
                    "SELECT N.PLATNIK_MIEJSCOWOSC, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.PLATNIK_MIEJSCOWOSC",
                    "Miejscowość", "Suma [zł]");

                // Net purchases per issuing person, taken from OSOBA_WYSTAWIAJACA.
                AddReport("Zakupy netto wg osoby wystawiającej",
                    "SELECT N.OSOBA_WYSTAWIAJACA, CCUR(SUM(N.SUMA_NETTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.OSOBA_WYSTAWIAJACA",
                    "Wystawca dokumentu", "Suma [zł]");
                // Gross version of the per-issuer purchase report.
                AddReport("Zakupy brutto wg osoby wystawiającej",
                    "SELECT N.OSOBA_WYSTAWIAJACA, CCUR(SUM(N.SUMA_BRUTTO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.OSOBA_WYSTAWIAJACA",
                    "Wystawca dokumentu", "Suma [zł]");

                // Like its sales counterpart, this report sums without CCUR, so the value keeps
                // the column's own numeric type rather than Currency.
                AddReport("Zakupy netto wg osoby odbierającej",
                    "SELECT N.OSOBA_ODBIERAJACA, SUM(N.SUMA_NETTO_PLN) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.OSOBA_ODBIERAJACA",
                    "Odbiorca dokumentu", "Suma [zł]");
                // Gross version of the receiving-person purchase report. It also sums without CCUR
                // and groups headers without a receiving person into a NULL group.
                AddReport("Zakupy brutto wg osoby odbierającej",
                    "SELECT N.OSOBA_ODBIERAJACA, SUM(N.SUMA_BRUTTO_PLN) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY N.OSOBA_ODBIERAJACA",
                    "Odbiorca dokumentu", "Suma [zł]");

                // Purchase lines are signed as WARTOSC * WALUTA_KURS * 1 * P.MNOZNIK. For example,
                // 200.00 at a rate of 1 with P.MNOZNIK 1 gives +200.00, and the same line with
                // P.MNOZNIK -1 gives -200.00. P.NAZWA <> '' removes headers without positions.
                AddReport("Zakupy netto wg towarów i usług",
                    "SELECT LEFT(P.NAZWA,250), CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.NAZWA <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY LEFT(P.NAZWA,250)",
                    "Nazwa towaru lub usługi", "Suma [zł]");
                // Gross version of the per-product purchase report. It uses the same sign rule and
                // the same 250-character name key.
                AddReport("Zakupy brutto wg towarów i usług",
                    "SELECT LEFT(P.NAZWA,250), CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.NAZWA <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY LEFT(P.NAZWA,250)",
                    "Nazwa towaru lub usługi", "Suma [zł]");

                // Net purchases per card identifier. K.IDENTYFIKATOR <> '' drops positions with no
                // linked card, so the total can be lower than the per-product purchase report.
                AddReport("Zakupy netto wg identyfikatorów towarów i usług",
                    "SELECT K.IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM ((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                            "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND K.IDENTYFIKATOR <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY K.IDENTYFIKATOR",
                    "Identyfikator towaru lub usługi", "Suma [zł]");
                // Gross version of the per-identifier purchase report. It uses the same join and
                // filter.
                AddReport("Zakupy brutto wg identyfikatorów towarów i usług",
                    "SELECT K.IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM ((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                        "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND K.IDENTYFIKATOR <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY K.IDENTYFIKATOR",
                    "Identyfikator towaru lub usługi", "Suma [zł]");

                // Net purchases per barcode. P.EAN <> '' skips positions without a barcode and
                // headers without positions.
                AddReport("Zakupy netto wg kodu kreskowego",
                    "SELECT EAN, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.EAN <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.EAN",
                    "Kod kreskowy", "Suma [zł]");
                // Gross version of the barcode purchase report.
                AddReport("Zakupy brutto wg kodu kreskowego",
                    "SELECT EAN, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.EAN <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.EAN",
                    "Kod kreskowy", "Suma [zł]");

                // Net purchases per PKWIU code. Uncoded positions are left out by P.PKWIU <> ''.
                AddReport("Zakupy netto wg PKWiU / CN",
                    "SELECT PKWIU, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.PKWIU <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.PKWIU",
                    "PKWiU / CN", "Suma [zł]");
                // Gross version of the PKWIU purchase report.
                AddReport("Zakupy brutto wg PKWiU / CN",
                    "SELECT PKWIU, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.PKWIU <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.PKWIU",
                    "PKWiU / CN", "Suma [zł]");

                // Net purchases per VAT identifier. With no name or code filter, headers without
                // positions produce a NULL label with a NULL sum, as on the sales side.
                AddReport("Zakupy netto wg stawek VAT",
                    "SELECT P.VAT_IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.VAT_IDENTYFIKATOR",
                    "Stawka VAT", "Suma [zł]");
                // Gross version of the VAT-rate purchase report.
                AddReport("Zakupy brutto wg stawek VAT",
                    "SELECT P.VAT_IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.VAT_IDENTYFIKATOR",
                    "Stawka VAT", "Suma [zł]");

                // Net purchases per unit of measure. The P.NAZWA filter lets named positions
                // without a unit through into a NULL group.
                AddReport("Zakupy netto wg JM",
                    "SELECT P.JM_IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.NAZWA <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.JM_IDENTYFIKATOR",
                    "JM", "Suma [zł]");
                // Gross version of the per-unit purchase report.
                AddReport("Zakupy brutto wg JM",
                    "SELECT P.JM_IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.NAZWA <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.JM_IDENTYFIKATOR",
                    "JM", "Suma [zł]");

                // These two reports omit the DOTYCZY_DOKUMENTU and PRZELICZANY conditions that the
                // other purchase position reports use.
                AddReport("Zakupy netto wg cechy \"" + Settings.ReadString("Ogolne", "Cecha", "") + "\"",
                    "SELECT P.KOD, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.KOD",
                    Settings.ReadString("Ogolne", "Cecha", ""), "Suma [zł]");
                // Gross version of the feature-based purchase report. It groups by P.KOD, with the
                // title and header read from the Cecha setting at this call, and likewise has no
                // DOTYCZY_DOKUMENTU or PRZELICZANY condition.
                AddReport("Zakupy brutto wg cechy \"" + Settings.ReadString("Ogolne", "Cecha", "") + "\"",
                    "SELECT P.KOD, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.KOD",
                    Settings.ReadString("Ogolne", "Cecha", ""), "Suma [zł]");

                // Net purchases per category code through the three LEFT joins. The filter tests
                // P.NAZWA, so positions whose card has no category still count in a NULL group.
                AddReport("Zakupy netto wg kategorii",
                    "SELECT KK.IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                            "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                            "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                        "P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY KK.IDENTYFIKATOR",
                    "Kategoria", "Suma [zł]");
                // Gross version of the per-category purchase report.
                AddReport("Zakupy brutto wg kategorii",
                    "SELECT KK.IDENTYFIKATOR, CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                            "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                            "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                        "P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY KK.IDENTYFIKATOR",
                    "Kategoria", "Suma [zł]");

                // Net purchases per 'category (card name)' label. K.NAZWA <> '' drops positions
                // without a card.
                AddReport("Zakupy netto towarów i usług z uwzględnieniem kategorii",
                    "SELECT KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')', CCUR(SUM(P.WARTOSC_NETTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                            "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                            "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                        "K.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')'",
                    "Nazwa towaru i usługi oraz kategoria", "Suma [zł]");
                // Gross version of the product-with-category purchase report. The SELECT and GROUP
                // BY expressions must stay identical.
                AddReport("Zakupy brutto towarów i usług z uwzględnieniem kategorii",
                    "SELECT KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')', CCUR(SUM(P.WARTOSC_BRUTTO * N.WALUTA_KURS * N.MNOZNIK * P.MNOZNIK)) " +
                        "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                            "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                            "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND " +
                        "K.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')'",
                    "Nazwa towaru i usługi oraz kategoria", "Suma [zł]");

                // Settled purchases per sale day. As on the sales side there is no ROZLICZONY
                // condition, so every matching header adds its KWOTA_ZAPLACONO_PLN.
                AddReport("Zakupy rozliczone wg dni",
                    "SELECT DATEVALUE(N.DATA_SPRZEDAZY), CCUR(SUM(N.KWOTA_ZAPLACONO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY DATEVALUE(N.DATA_SPRZEDAZY)",
                    "Data", "Suma [zł]");
                // Settled purchases per month of the sale date. It uses the same key and label as
                // the other monthly reports.
                AddReport("Zakupy rozliczone wg miesięcy",
                    "SELECT Format(YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY),'####-##'), CCUR(SUM(N.KWOTA_ZAPLACONO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY YEAR(N.DATA_SPRZEDAZY) * 100 + MONTH(N.DATA_SPRZEDAZY)",
                    "Miesiąc", "Suma [zł]");

                // Settled purchases per year of the sale date. For one range its rows add up to
                // the same total as the daily settled purchase report.
                AddReport("Zakupy rozliczone wg lat",
                    "SELECT YEAR(N.DATA_SPRZEDAZY), CCUR(SUM(N.KWOTA_ZAPLACONO_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY YEAR(N.DATA_SPRZEDAZY)",
                    "Rok", "Suma [zł]");
                // Outstanding purchases sum DO_ZAPLATY_PLN, whereas the sales side uses
                // KWOTA_POZOSTALO_PLN.
                AddReport("Zakupy do rozliczenia wg dni",
                    "SELECT DATEVALUE(N.DATA_TERMIN), CCUR(SUM(N.DO_ZAPLATY_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND N.DATA_TERMIN >= %BEGIN_DATE% AND N.DATA_TERMIN < %END_DATE% AND " +
                        "NOT N.ROZLICZONY = TRUE AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY DATEVALUE(N.DATA_TERMIN)",
                    "Data", "Suma [zł]");
                // Monthly outstanding purchases keyed by the due date, summing DO_ZAPLATY_PLN.
                // Headers with NULL ROZLICZONY or NULL DATA_TERMIN are left out.
                AddReport("Zakupy do rozliczenia wg miesięcy",
                    "SELECT Format(YEAR(N.DATA_TERMIN) * 100 + MONTH(N.DATA_TERMIN),'####-##'), CCUR(SUM(N.DO_ZAPLATY_PLN)) " +
                        "FROM NAGLOWEK N " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND N.DATA_TERMIN >= %BEGIN_DATE% AND N.DATA_TERMIN < %END_DATE% AND " +
                        "NOT N.ROZLICZONY = TRUE AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY YEAR(N.DATA_TERMIN) * 100 + MONTH(N.DATA_TERMIN)",
                    "Miesiąc", "Suma [zł]");

                // Counts purchase position rows per 250-character name. Each line counts 1
                // whatever its quantity.
                AddReport("Częstotliwość zakupów wg towarów i usług",
                    "SELECT LEFT(P.NAZWA,250), COUNT(*) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.NAZWA <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY LEFT(P.NAZWA,250)",
                    "Nazwa towaru lub usługi", "Suma [zł]");
                // Counts purchase position rows per 'category (card name)' label. Positions
                // without a card are dropped by K.NAZWA <> ''.
                AddReport("Częstotliwość zakupów wg kategorii",
                    "SELECT KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')', COUNT(*) FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                            "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                            "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND K.NAZWA <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')'",
                    "Nazwa towaru lub usługi", "Częstotliwość");
                // Counts named purchase positions per P.KOD. Like the feature-based purchase value
                // reports, it has no DOTYCZY_DOKUMENTU or PRZELICZANY condition.
                AddReport("Częstotliwość zakupów wg cechy \"" + Settings.ReadString("Ogolne", "Cecha", "") + "\"",
                    "SELECT P.KOD, COUNT(*) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND " +
                        "N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.KOD",
                    Settings.ReadString("Ogolne", "Cecha", ""), "Częstotliwość");
                // Counts named purchase positions per unit of measure. Positions without a unit
                // are counted in a NULL group.
                AddReport("Częstotliwość zakupów wg JM",
                    "SELECT P.JM_IDENTYFIKATOR, COUNT(*) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.NAZWA <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.ID_DOKUMENT <> 15 AND " +
                        "N.ID_DOKUMENT IN (" + TalroVia.Faktura.Dokument.DokumentyHandlowe() + ") " +
                    "GROUP BY P.JM_IDENTYFIKATOR",
                    "JM", "Częstotliwość");

                // Purchase quantities are signed as ILOSC * P.MNOZNIK * 1. For example, 5 units
                // with P.MNOZNIK 1 give +5. There is no ID_DOKUMENT filter, so every
                // non-cancelled, recalculated header with multiplier 1 counts.
                AddReport("Ilościowe przyjęcia wg towarów i usług",
                    "SELECT LEFT(P.NAZWA,250), CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND N.PRZELICZANY = 1 AND P.NAZWA <> '' AND " +
                         "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.PRZELICZANY = 1 " +
                    "GROUP BY LEFT(P.NAZWA,250)",
                    "Nazwa towaru lub usługi", "Ilość");
                // Like the other reports, this one leaves out cancelled documents. It sums raw
                // P.ILOSC without multipliers.
                AddReport("Ilościowe przyjęcia wg identyfikatorów towarów i usług",
                    "SELECT K.IDENTYFIKATOR, SUM(P.ILOSC) FROM ((NAGLOWEK N " +
                        "LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                            "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND (P.DOTYCZY_DOKUMENTU = FALSE OR P.DOTYCZY_DOKUMENTU IS NULL) AND K.IDENTYFIKATOR <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.PRZELICZANY = 1 " +
                    "GROUP BY K.IDENTYFIKATOR",
                    "Identyfikator towaru lub usługi", "Ilość");

                // Signed purchase quantities per category code. K.NAZWA <> '' keeps only positions
                // with a card, and cards without a category fall into a NULL group. CCUR keeps
                // four decimal places.
                AddReport("Ilościowe przyjęcia wg kategorii",
                    "SELECT KK.IDENTYFIKATOR, CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) " +
                        "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                            "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                            "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND K.NAZWA <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.PRZELICZANY = 1 " +
                    "GROUP BY KK.IDENTYFIKATOR",
                    "Kategoria", "Ilość");
                // Signed purchase quantities per 'category (card name)' label. A card without a
                // category is labelled with an empty prefix.
                AddReport("Ilościowe przyjęcia wg towarów i usług z uwzględnieniem kategorii",
                    "SELECT KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')', CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) " +
                        "FROM (((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) " +
                            "LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) " +
                            "LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON (KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)) " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND K.NAZWA <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.PRZELICZANY = 1 " +
                    "GROUP BY KK.IDENTYFIKATOR & ' (' & K.NAZWA & ')'",
                    "Nazwa towaru lub usługi oraz kategoria", "Ilość");
                // Signed purchase quantities per unit of measure. The P.NAZWA filter lets named
                // positions without a unit into a NULL group.
                AddReport("Ilościowe przyjęcia wg JM",
                    "SELECT P.JM_IDENTYFIKATOR, CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND P.NAZWA <> '' AND " +
                        "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.PRZELICZANY = 1 " +
                    "GROUP BY P.JM_IDENTYFIKATOR",
                    "JM", "Ilość");

                // Signed purchase quantities per P.KOD. The title and header come from the Cecha
                // setting at this call.
                AddReport("Ilościowe przyjęcia wg cechy \"" + Settings.ReadString("Ogolne", "Cecha", "") + "\"",
                    "SELECT P.KOD, CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND P.NAZWA <> '' AND " +
                    "N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.PRZELICZANY = 1 " +
                    "GROUP BY P.KOD",
                    Settings.ReadString("Ogolne", "Cecha", ""), "Ilość");
                // Groups by P.EAN while filtering on P.NAZWA, so named positions without a barcode
                // add their quantity to a NULL group, as in the matching sales report.
                AddReport("Ilościowe przyjęcia wg kodu kreskowego",
                    "SELECT P.EAN, CCUR(SUM(P.ILOSC * P.MNOZNIK * N.MNOZNIK)) FROM NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON N.ID_NAGLOWEK = P.ID_NAGLOWEK " +
                    "WHERE (N.ANULOWANY = FALSE OR N.ANULOWANY IS NULL) AND P.NAZWA <> '' AND N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% AND N.MNOZNIK = 1 AND N.PRZELICZANY = 1 " +
                    "GROUP BY P.EAN",
                    "Kod kreskowy", "Ilość");
            }
        }
    }
}
