/*
 * Rebuilds, for each stock item, its quantity and purchase prices as of a given date from three
 * sources: invoice lines, closed stock counts and the item's opening stock. Oblicz fetches all
 * three as one row set sorted by item and then newest first. It does this either with one UNION
 * query or, on other database engines, with three queries merged and sorted in memory. A single
 * pass then groups the rows by item and sums quantities back to the most recent count or opening
 * stock. At each change of item it values the stock against the newest deliveries. The results
 * replace the kartoteki collection, which Kartoteka(id) and Kartoteki read.
 */
using System;
using System.Text;
using System.Data;
using System.Linq;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class MagazynNaDzien
    {
        /// <summary>
        /// Results of the latest Oblicz run: one entry per item that has rows, in ascending item id
        /// order.
        /// </summary>
        private System.Collections.ObjectModel.Collection<Kartoteka> kartoteki;

        /// <summary>
        /// Leaves the collection null, so Kartoteki and Kartoteka(id) return null until Oblicz is
        /// called.
        /// </summary>
        public MagazynNaDzien() { }

        /// <summary>
        /// Computes at construction; a null or empty row collection removes the item filter, so
        /// every item is computed. A zero for either skip id leaves nothing out.
        /// </summary>
        public MagazynNaDzien(DateTime data, DataRowCollection tylkoKartoteki, long idNaglowekPomin, long idInwentaryzacjaPomin)
        {
            if (tylkoKartoteki != null && tylkoKartoteki.Count > 0)
            {
                Oblicz(data, DataFunctions.GetIdentities(tylkoKartoteki), idNaglowekPomin, idInwentaryzacjaPomin);
            }
            else
            {
                Oblicz(data, null, idNaglowekPomin, idInwentaryzacjaPomin);
            }
        }

        /// <summary>
        /// Recomputes for a single item with no stock count excluded, replacing any earlier
        /// results; returns null when the item has no rows as of the date.
        /// </summary>
        public Kartoteka Oblicz(DateTime data, long idKartoteka, long idNaglowekPomin)
        {
            Oblicz(data, idKartoteka.ToString(), idNaglowekPomin, 0);
            return Kartoteka(idKartoteka);
        }

        /// <summary>
        /// A null id list means all items, while an empty string returns at once and leaves the
        /// previous results in place. The ids are written into the SQL text as given.
        /// </summary>
        private void Oblicz(DateTime data, string idsKartoteki, long idNaglowekPomin, long idInwentaryzacjaPomin)
        {
            if (idsKartoteki == "") { return; }

            DataTable zapytanie;

            // Both branches produce the same columns and row order; this one lets the database
            // union and sort the three sources.
            if (DataBase.DataBaseEngine == DataBaseEngine.SQLite || DataBase.DataBaseEngine == DataBaseEngine.MsSQL)
            {
                StringBuilder zapytaniePobierzPozycje = new StringBuilder();

                zapytaniePobierzPozycje.AppendLine("SELECT");
                zapytaniePobierzPozycje.AppendLine("P.ID_KARTOTEKA,");
                zapytaniePobierzPozycje.AppendLine("P.ID_POZYCJA MOD 1000000 + 1000001 AS ID,");
                zapytaniePobierzPozycje.AppendLine("N.DATA_SPRZEDAZY AS DATA,");
                zapytaniePobierzPozycje.AppendLine("1 AS RODZAJ,");
                zapytaniePobierzPozycje.AppendLine("P.ILOSC,");
                zapytaniePobierzPozycje.AppendLine("P.MNOZNIK,");
                zapytaniePobierzPozycje.AppendLine("P.WARTOSC_NETTO_PLN,");
                zapytaniePobierzPozycje.AppendLine("P.WARTOSC_BRUTTO_PLN,");
                // Marks a delivery only when both the line and the header multiplier equal 1; only
                // these rows feed the last, average and remaining-stock prices.
                zapytaniePobierzPozycje.AppendLine("P.MNOZNIK = 1 AND N.MNOZNIK = 1 AS DOSTAWA");
                zapytaniePobierzPozycje.AppendLine("FROM POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK");
                zapytaniePobierzPozycje.AppendLine("WHERE");
                // The cutoff is midnight after the given day, so all of that day's invoices count.
                // Conditions on N in WHERE drop lines without a matching header despite the outer
                // join. Zero quantities are excluded, which keeps the later divisions by ILOSC
                // nonzero.
                zapytaniePobierzPozycje.AppendLine("NOT P.ID_KARTOTEKA IS NULL AND N.PRZELICZANY = 1 AND P.ILOSC <> 0 AND P.MNOZNIK <> 0 AND N.DATA_SPRZEDAZY < " + Utils.ToOADateString(data.Date.AddDays(1)));
                if (idNaglowekPomin != 0)
                {
                    // Leaves one invoice header out of the figures.
                    zapytaniePobierzPozycje.AppendLine("AND N.ID_NAGLOWEK <> " + idNaglowekPomin.ToString());
                }
                if (!string.IsNullOrEmpty(idsKartoteki))
                {
                    zapytaniePobierzPozycje.AppendLine("AND P.ID_KARTOTEKA IN (" + idsKartoteki + ")");
                }
                zapytaniePobierzPozycje.AppendLine("UNION");
                zapytaniePobierzPozycje.AppendLine("SELECT");
                zapytaniePobierzPozycje.AppendLine("P.ID_KARTOTEKA,");
                zapytaniePobierzPozycje.AppendLine("P.ID_INWENTARYZACJA_POZYCJA MOD 1000000 + 2000002 AS ID,");
                zapytaniePobierzPozycje.AppendLine("N.DATA,");
                zapytaniePobierzPozycje.AppendLine("2 AS RODZAJ,");
                // The counted quantity becomes the row's quantity with multiplier 1, so it acts as
                // an absolute base rather than a movement.
                zapytaniePobierzPozycje.AppendLine("P.ILOSC_SPISANA AS ILOSC,");
                zapytaniePobierzPozycje.AppendLine("1 AS MNOZNIK,");
                zapytaniePobierzPozycje.AppendLine("P.WARTOSC_SPISANA AS WARTOSC_NETTO_PLN,");
                zapytaniePobierzPozycje.AppendLine("P.WARTOSC_SPISANA AS WARTOSC_BRUTTO_PLN,");
                zapytaniePobierzPozycje.AppendLine("FALSE AS DOSTAWA");
                zapytaniePobierzPozycje.AppendLine("FROM INWENTARYZACJA_POZYCJA P LEFT OUTER JOIN INWENTARYZACJA_NAGLOWEK N ON N.ID_INWENTARYZACJA_NAGLOWEK = P.ID_INWENTARYZACJA_NAGLOWEK");
                zapytaniePobierzPozycje.AppendLine("WHERE");
                // Counts must be closed and dated before the exact given moment, time included,
                // unlike the day-wide cutoff for invoices.
                zapytaniePobierzPozycje.AppendLine("NOT P.ID_KARTOTEKA IS NULL AND N.ZAMKNIETA = TRUE AND N.DATA < " + Utils.ToOADateString(data));
                if (idInwentaryzacjaPomin != 0)
                {
                    zapytaniePobierzPozycje.AppendLine("AND N.ID_INWENTARYZACJA_NAGLOWEK <> " + idInwentaryzacjaPomin.ToString());
                }
                if (!string.IsNullOrEmpty(idsKartoteki))
                {
                    zapytaniePobierzPozycje.AppendLine("AND P.ID_KARTOTEKA IN (" + idsKartoteki + ")");
                }
                zapytaniePobierzPozycje.AppendLine("UNION ");
                zapytaniePobierzPozycje.AppendLine("SELECT");
                zapytaniePobierzPozycje.AppendLine("ID_KARTOTEKA,");
                zapytaniePobierzPozycje.AppendLine("0 AS ID,");
                // SQLite and SQL Server both order NULL below any value, so with DATA DESC the
                // opening row comes last in its item's group.
                zapytaniePobierzPozycje.AppendLine("NULL AS DATA,");
                zapytaniePobierzPozycje.AppendLine("3 AS RODZAJ,");
                zapytaniePobierzPozycje.AppendLine("STAN_POCZATKOWY AS ILOSC,");
                zapytaniePobierzPozycje.AppendLine("1 AS MNOZNIK,");
                zapytaniePobierzPozycje.AppendLine("0 AS WARTOSC_NETTO_PLN,");
                zapytaniePobierzPozycje.AppendLine("0 AS WARTOSC_BRUTTO_PLN,");
                zapytaniePobierzPozycje.AppendLine("FALSE AS DOSTAWA");
                zapytaniePobierzPozycje.AppendLine("FROM KARTOTEKA");
                zapytaniePobierzPozycje.AppendLine("WHERE");
                // Only goods with a recorded date get an opening stock row; items flagged USLUGA
                // or SKLADNIKI get none, though their invoice lines still appear.
                zapytaniePobierzPozycje.AppendLine("(USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL) AND NOT DATA IS NULL");
                if (!string.IsNullOrEmpty(idsKartoteki))
                {
                    zapytaniePobierzPozycje.AppendLine("AND ID_KARTOTEKA IN (" + idsKartoteki + ")");
                }
                // The pass below depends on this order: rows grouped by item and, inside each
                // group, newest first.
                zapytaniePobierzPozycje.AppendLine("ORDER BY ID_KARTOTEKA, DATA DESC, ID DESC");

                zapytanie = DataBase.Select(zapytaniePobierzPozycje.ToString());
            }
            else
            {
                // Other engines run three separate queries and merge and sort the results in
                // memory.
                StringBuilder zapytaniePobierzPozycje = new StringBuilder();

                zapytaniePobierzPozycje.AppendLine("SELECT");
                zapytaniePobierzPozycje.AppendLine("P.ID_KARTOTEKA,");
                zapytaniePobierzPozycje.AppendLine("P.ID_POZYCJA MOD 1000000 + 1000001 AS ID,");
                zapytaniePobierzPozycje.AppendLine("N.DATA_SPRZEDAZY AS DATA,");
                zapytaniePobierzPozycje.AppendLine("1 AS RODZAJ,");
                zapytaniePobierzPozycje.AppendLine("P.ILOSC,");
                zapytaniePobierzPozycje.AppendLine("P.MNOZNIK,");
                zapytaniePobierzPozycje.AppendLine("P.WARTOSC_NETTO_PLN,");
                zapytaniePobierzPozycje.AppendLine("P.WARTOSC_BRUTTO_PLN,");
                zapytaniePobierzPozycje.AppendLine("P.MNOZNIK = 1 AND N.MNOZNIK = 1 AS DOSTAWA");
                zapytaniePobierzPozycje.AppendLine("FROM POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK");
                zapytaniePobierzPozycje.AppendLine("WHERE");
                zapytaniePobierzPozycje.AppendLine("NOT P.ID_KARTOTEKA IS NULL AND N.PRZELICZANY = 1 AND P.ILOSC <> 0 AND P.MNOZNIK <> 0 AND N.DATA_SPRZEDAZY < " + Utils.ToOADateString(data.Date.AddDays(1)));
                if (idNaglowekPomin != 0)
                {
                    zapytaniePobierzPozycje.AppendLine("AND N.ID_NAGLOWEK <> " + idNaglowekPomin.ToString());
                }
                if (!string.IsNullOrEmpty(idsKartoteki))
                {
                    zapytaniePobierzPozycje.AppendLine("AND P.ID_KARTOTEKA IN (" + idsKartoteki + ")");
                }

                StringBuilder zapytaniePobierzPozycjeInwentaryzacji = new StringBuilder();

                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("SELECT");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("P.ID_KARTOTEKA,");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("P.ID_INWENTARYZACJA_POZYCJA MOD 1000000 + 2000002 AS ID,");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("N.DATA,");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("2 AS RODZAJ,");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("P.ILOSC_SPISANA AS ILOSC,");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("1 AS MNOZNIK,");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("P.WARTOSC_SPISANA AS WARTOSC_NETTO_PLN,");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("P.WARTOSC_SPISANA AS WARTOSC_BRUTTO_PLN,");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("FALSE AS DOSTAWA");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("FROM INWENTARYZACJA_POZYCJA P LEFT OUTER JOIN INWENTARYZACJA_NAGLOWEK N ON N.ID_INWENTARYZACJA_NAGLOWEK = P.ID_INWENTARYZACJA_NAGLOWEK");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("WHERE");
                zapytaniePobierzPozycjeInwentaryzacji.AppendLine("NOT P.ID_KARTOTEKA IS NULL AND N.ZAMKNIETA = TRUE AND N.DATA < " + Utils.ToOADateString(data));
                if (idInwentaryzacjaPomin != 0)
                {
                    zapytaniePobierzPozycjeInwentaryzacji.AppendLine("AND N.ID_INWENTARYZACJA_NAGLOWEK <> " + idInwentaryzacjaPomin.ToString());
                }
                if (!string.IsNullOrEmpty(idsKartoteki))
                {
                    zapytaniePobierzPozycjeInwentaryzacji.AppendLine("AND P.ID_KARTOTEKA IN (" + idsKartoteki + ")");
                }

                StringBuilder zapytaniePobierzKartoteki = new StringBuilder();

                zapytaniePobierzKartoteki.AppendLine("SELECT");
                zapytaniePobierzKartoteki.AppendLine("ID_KARTOTEKA,");
                zapytaniePobierzKartoteki.AppendLine("0 AS ID,");
                // The fixed date gives the opening row a value that sorts after every movement
                // dated later. CCUR keeps the zero values currency-typed, matching the other
                // tables' columns for the merge.
                zapytaniePobierzKartoteki.AppendLine("CDATE('1980-01-01') AS DATA,");
                zapytaniePobierzKartoteki.AppendLine("3 AS RODZAJ,");
                zapytaniePobierzKartoteki.AppendLine("STAN_POCZATKOWY AS ILOSC,");
                zapytaniePobierzKartoteki.AppendLine("1 AS MNOZNIK,");
                zapytaniePobierzKartoteki.AppendLine("CCUR(0.00) AS WARTOSC_NETTO_PLN,");
                zapytaniePobierzKartoteki.AppendLine("CCUR(0.00) AS WARTOSC_BRUTTO_PLN,");
                zapytaniePobierzKartoteki.AppendLine("FALSE AS DOSTAWA");
                zapytaniePobierzKartoteki.AppendLine("FROM KARTOTEKA");
                zapytaniePobierzKartoteki.AppendLine("WHERE");
                zapytaniePobierzKartoteki.AppendLine("(USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL) AND NOT DATA IS NULL");

                if (!string.IsNullOrEmpty(idsKartoteki))
                {
                    zapytaniePobierzKartoteki.AppendLine("AND ID_KARTOTEKA IN (" + idsKartoteki + ")");
                }

                DataTable pozycje = DataBase.Select(zapytaniePobierzPozycje.ToString());
                DataTable pozycjeInwentaryzacji = DataBase.Select(zapytaniePobierzPozycjeInwentaryzacji.ToString());
                DataTable kartoteki = DataBase.Select(zapytaniePobierzKartoteki.ToString());

                // Merging into an empty table takes its columns from the first table merged.
                zapytanie = new DataTable();
                zapytanie.Merge(pozycje);
                zapytanie.Merge(pozycjeInwentaryzacji);
                zapytanie.Merge(kartoteki);

                // Same order as the ORDER BY in the other branch; ToTable copies the rows in the
                // view's sorted order.
                zapytanie.DefaultView.Sort = "ID_KARTOTEKA ASC, DATA DESC, ID DESC";
                zapytanie = zapytanie.DefaultView.ToTable();
            }

            // Replaces the results of any earlier run.
            this.kartoteki = new System.Collections.ObjectModel.Collection<Kartoteka>();

            // Sits before the first group; zepsuteId starting true keeps it from being finalised.
            Kartoteka kartoteka = new Kartoteka();

            // koniecLiczenia stops quantity summing at a count or opening row, and
            // ustalonoCeneOstatnia stops the last price after the newest delivery.
            bool koniecLiczenia = true;
            bool ustalonoCeneOstatnia = true;

            // sumaMnoznikow totals delivered quantities for the average, and startInd is the index
            // of the current group's first row.
            decimal sumaMnoznikow = 0;
            int startInd = 0;
            // Stays true until the open group has summed a row; only a group that has done so is
            // finalised.
            bool zepsuteId = true;

            // One pass after the last row, over an empty row, closes the last item's group.
            for (int i = 0; i <= zapytanie.Rows.Count; i++)
            {
                DataRow row = i < zapytanie.Rows.Count ? zapytanie.Rows[i] : zapytanie.NewRow();

                int rodzaj = Utils.ToInt(row["RODZAJ"]);

                // On the extra pass the short-circuit skips reading the empty row's id; otherwise
                // a change of id closes the previous group and opens a new one.
                if (i == zapytanie.Rows.Count || Utils.ToLong(row["ID_KARTOTEKA"]) != kartoteka.Id)
                {
                    if (!zepsuteId)
                    {
                        decimal sumaWartosNettoPLN = 0;
                        decimal sumaWartoscBruttoPLN = 0;
                        // Values the current stock at the newest deliveries. The walk takes
                        // delivery rows newest first, each in full while stock remains, and only
                        // the remainder of the one that would exceed it. Example: stock 12 with
                        // deliveries of 10 at 5.00, then 5 at 6.00, gives 50.00 + 2 × 6.00 =
                        // 62.00, and 62/12 ≈ 5.17. Stock beyond all deliveries adds nothing, and
                        // negative stock takes the newest delivery's price.
                        decimal pozostalaIlosc = kartoteka.Ilosc;

                        for (int j = startInd; j < i; j++)
                        {
                            DataRow row2 = zapytanie.Rows[j];

                            if (Utils.ToBool(row2["DOSTAWA"]))
                            {
                                decimal cenaNetto = 0;
                                decimal cenaBrutto = 0;

                                // A delivery row's line multiplier is 1 by the DOSTAWA condition,
                                // so this factor leaves the values unchanged.
                                int mnoznik = Utils.ToInt(row2["MNOZNIK"]);

                                if (Utils.ToDecimal(row2["ILOSC"]) != 0)
                                {
                                    cenaNetto = Utils.ToDecimal(row2["WARTOSC_NETTO_PLN"]) / Utils.ToDecimal(row2["ILOSC"]);
                                    cenaBrutto = Utils.ToDecimal(row2["WARTOSC_BRUTTO_PLN"]) / Utils.ToDecimal(row2["ILOSC"]);
                                }

                                // Exact exhaustion passes this test and leaves zero, so the next
                                // delivery adds nothing and ends the walk.
                                if (pozostalaIlosc - Utils.ToDecimal(row2["ILOSC"]) * mnoznik < 0)
                                {
                                    sumaWartosNettoPLN += pozostalaIlosc * cenaNetto * mnoznik;
                                    sumaWartoscBruttoPLN += pozostalaIlosc * cenaBrutto * mnoznik;
                                    break;
                                }

                                sumaWartosNettoPLN += Utils.ToDecimal(row2["ILOSC"]) * cenaNetto * mnoznik;
                                sumaWartoscBruttoPLN += Utils.ToDecimal(row2["ILOSC"]) * cenaBrutto * mnoznik;
                                pozostalaIlosc -= Utils.ToDecimal(row2["ILOSC"]) * mnoznik;
                            }
                        }

                        // With zero stock, the two remaining-stock averages keep the zero set when
                        // the group opened.
                        if (kartoteka.Ilosc != 0)
                        {
                            kartoteka.SredniaDostawNetto = sumaWartosNettoPLN / kartoteka.Ilosc;
                            kartoteka.SredniaDostawBrutto = sumaWartoscBruttoPLN / kartoteka.Ilosc;
                        }

                        // The sum of rounded delivery values divided by the sum of delivered
                        // quantities gives a quantity-weighted average, whatever the stock.
                        // Example: 10 pcs for 50.00 and 5 pcs for 30.00 give 80.00/15 = 5.33 each.
                        if (sumaMnoznikow != 0)
                        {
                            kartoteka.SredniaNetto = kartoteka.SredniaNetto / sumaMnoznikow;
                            kartoteka.SredniaBrutto = kartoteka.SredniaBrutto / sumaMnoznikow;
                        }
                        else
                        {
                            kartoteka.SredniaNetto = 0;
                            kartoteka.SredniaBrutto = 0;
                        }
                    }

                    // The extra pass only closes the last group; it opens none.
                    if (i == zapytanie.Rows.Count)
                        break;

                    // Each new id gets a fresh record added at once, so the collection follows the
                    // sorted id order.
                    kartoteka = new Kartoteka();
                    this.kartoteki.Add(kartoteka);

                    kartoteka.Id = Utils.ToLong(row["ID_KARTOTEKA"]);
                    kartoteka.Ilosc = 0;
                    kartoteka.SredniaNetto = 0;
                    kartoteka.SredniaBrutto = 0;
                    kartoteka.SredniaDostawNetto = 0;
                    kartoteka.SredniaDostawBrutto = 0;
                    kartoteka.BylPrzychod = false;

                    koniecLiczenia = false;
                    ustalonoCeneOstatnia = false;

                    sumaMnoznikow = 0;

                    // Marks where the finalisation walk for this group begins.
                    startInd = i;

                    zepsuteId = true;
                }

                if (!koniecLiczenia)
                {
                    // Sums quantity times multiplier newest first, and the first row of a group is
                    // always counted. Summing stops after a count or opening row, which acts as
                    // the base. Example: rows newest first worth -2, then +5, then a count of 10,
                    // then an older +7 yield 10 + 5 - 2 = 13; the +7 is ignored.
                    kartoteka.Ilosc += Utils.ToDecimal(row["ILOSC"]) * Utils.ToDecimal(row["MNOZNIK"]);

                    koniecLiczenia = rodzaj == 2 || rodzaj == 3;

                    zepsuteId = false;
                }

                // The first delivery met is the newest, so its unit price becomes the last
                // purchase price; ILOSC is nonzero for invoice rows by the query filter.
                if (!ustalonoCeneOstatnia && rodzaj == 1 && Utils.ToBool(row["DOSTAWA"]))
                {
                    kartoteka.OstatniaNetto = Utils.ToDecimal(row["WARTOSC_NETTO_PLN"]) / Utils.ToDecimal(row["ILOSC"]);
                    kartoteka.OstatniaBrutto = Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]) / Utils.ToDecimal(row["ILOSC"]);
                    kartoteka.BylPrzychod = true;

                    ustalonoCeneOstatnia = true;
                }

                // Unlike the quantity sum, these totals take every delivery in the group,
                // including ones older than the count or opening stock. Each value is rounded to
                // two places before it is added.
                if (rodzaj == 1 && Utils.ToBool(row["DOSTAWA"]))
                {
                    kartoteka.SredniaNetto += Utils.Round2(row["WARTOSC_NETTO_PLN"]);
                    kartoteka.SredniaBrutto += Utils.Round2(row["WARTOSC_BRUTTO_PLN"]);

                    sumaMnoznikow += Utils.ToDecimal(row["ILOSC"]);
                }
            }
        }

        /// <summary>
        /// Linear search. First throws when no record matches, and the catch turns that into null,
        /// as for an empty or missing collection.
        /// </summary>
        public Kartoteka Kartoteka(long id)
        {
            try
            {
                if (kartoteki != null && kartoteki.Count > 0)
                {
                    return kartoteki.First(kartoteka => kartoteka.Id == id);
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Null before the first Oblicz run; otherwise the list built by the latest run.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Kartoteka> Kartoteki
        {
            get { return kartoteki; }
        }
    }
}
