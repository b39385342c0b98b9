/*
 * Recalculates and stores stock quantities and purchase prices for KARTOTEKA records that are
 * flagged neither USLUGA nor SKLADNIKI, and derives cost and margin for a document header. A
 * record's stock is a base quantity plus the sum of signed movement quantities from
 * POZYCJA/NAGLOWEK. The base is the counted quantity from the latest closed stocktake, if that
 * stocktake is not older than the record's DATA and contains the item; otherwise it is
 * STAN_POCZATKOWY. Several methods repeat this rule, and ObliczStanNaDzien is the date-limited
 * form that PodajCenyNaDzien builds on. NaliczNarzutMarza reads costs through PodajCenyNaDzien and
 * then refreshes each referenced record through ObliczSrednieCeny. Rows are changed between
 * BeginEdit and DataBase.Post, one write per row.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// All members are static and share no fields, so the only state passed between calls is what
    /// one method posts to the database and another reads back.
    /// </summary>
    public class Magazyn
    {
        // funkcje magazynowe

        public static void UstawDatyInwentaryzacji()
        {
            // Copies, for every stock record, the date and counted quantity of the newest closed
            // stocktake containing it into DATA_INWENTARYZACJI and STAN_INWENTARYZACJA.
            DateTime start = DateTime.Now;

            StringBuilder select = new StringBuilder();
            select.AppendLine("SELECT");
            select.AppendLine("K.*,");
            // Correlated subquery: among closed stocktakes (ZAMKNIETA = TRUE) that list this
            // record, the one with the latest N.DATA wins. The next subquery uses the same filter
            // and ordering so that the quantity matches the date.
            select.AppendLine("(SELECT TOP 1 N.DATA FROM INWENTARYZACJA_POZYCJA P LEFT OUTER JOIN INWENTARYZACJA_NAGLOWEK N ON N.ID_INWENTARYZACJA_NAGLOWEK = P.ID_INWENTARYZACJA_NAGLOWEK WHERE P.ID_KARTOTEKA = K.ID_KARTOTEKA AND N.ZAMKNIETA = TRUE ORDER BY N.DATA DESC) AS INWENTARYZACJA_DATA,");
            select.AppendLine("(SELECT TOP 1 P.ILOSC_SPISANA FROM INWENTARYZACJA_POZYCJA P LEFT OUTER JOIN INWENTARYZACJA_NAGLOWEK N ON N.ID_INWENTARYZACJA_NAGLOWEK = P.ID_INWENTARYZACJA_NAGLOWEK WHERE P.ID_KARTOTEKA = K.ID_KARTOTEKA AND N.ZAMKNIETA = TRUE ORDER BY N.DATA DESC) AS INWENTARYZACJA_STAN");
            select.AppendLine("FROM");
            select.AppendLine("KARTOTEKA K");
            select.AppendLine("WHERE");
            // Rows whose USLUGA or SKLADNIKI flag is TRUE are skipped, and a NULL flag counts as
            // not set. The same filter is repeated throughout the class.
            select.AppendLine("(USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL)");

            var tKartoteka = DataBase.Select(select.ToString());

            DateTime start2 = DateTime.Now;

            foreach (DataRow d in tKartoteka.Rows)
            {
                // A record that appears in no closed stocktake gets NULL from both subqueries, so
                // both stored fields are cleared for it.
                d.BeginEdit();
                d["DATA_INWENTARYZACJI"] = d["INWENTARYZACJA_DATA"];
                d["STAN_INWENTARYZACJA"] = d["INWENTARYZACJA_STAN"];
                DataBase.Post(d);
            }
        }

        /// <summary>
        /// Sets STAN_AKTUALNY of every stock record to the quantity MagazynNaDzien reports for the
        /// current moment, either as one batched UPDATE or row by row depending on the engine.
        /// </summary>
        public static void UstawStanyMagazynowe()
        {
            var t = DataBase.Select("*", "KARTOTEKA", "(USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL)", "", "", 0, 0);
            // One MagazynNaDzien object is built up front and asked per record through
            // Kartoteka(id).Ilosc, instead of querying per record here.
            MagazynNaDzien m = new MagazynNaDzien(DateTime.Now, null, 0, 0);

            // On MSSQL2008 all quantities go into a single UPDATE ... CASE statement; on any other
            // engine each row is edited and posted separately.
            if (DataBase.DataBaseEngine == DataBaseEngine.MSSQL2008)
            {
                string id = "";
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("UPDATE KARTOTEKA SET STAN_AKTUALNY = CASE");
                foreach (DataRow d in t.Rows)
                {
                    if (id.Length > 0)
                    {
                        id += ", ";
                    }
                    id += d["ID_KARTOTEKA"];
                    // Each record adds one WHEN branch, and its id is appended to the IN list. For
                    // ids 5 and 7 with quantities 3 and -1.5, the result is "WHEN ID_KARTOTEKA = 5
                    // THEN 3", "WHEN ID_KARTOTEKA = 7 THEN -1.5" and "WHERE ID_KARTOTEKA IN (5,
                    // 7)".
                    sql.AppendLine(string.Format("WHEN ID_KARTOTEKA = {0} THEN {1}", d["ID_KARTOTEKA"], Utils.ToDoubleStringDot(m.Kartoteka(Utils.ToLong(d["ID_KARTOTEKA"])).Ilosc, 10)));
                }
                // The ELSE branch keeps the existing value for any row the WHERE clause reaches
                // but no WHEN branch matches.
                sql.AppendLine("ELSE STAN_AKTUALNY END");
                sql.AppendLine("WHERE ID_KARTOTEKA IN (" + id + ")");
                // With no records, id stays empty and the statement would end in "IN ()", which is
                // invalid SQL, so the command is not run.
                if (id.Length > 0)
                    DataBase.Command(sql.ToString());
            }
            else
            {
                foreach (DataRow d in t.Rows)
                {
                    d.BeginEdit();
                    d["STAN_AKTUALNY"] = m.Kartoteka(Utils.ToLong(d["ID_KARTOTEKA"])).Ilosc;
                    DataBase.Post(d);
                }
            }
        }

        /// <summary>
        /// Adjusts the stored stock by a delta instead of recomputing it: STAN_AKTUALNY grows by
        /// mnoznikPozycja * przeliczany * ilosc. For example, stock 10 with mnoznikPozycja -1,
        /// przeliczany 1 and ilosc 4 becomes 6.
        /// </summary>
        public static void KorygujStanMagazynowy(long idKartoteka, int mnoznikNaglowek, int mnoznikPozycja, int przeliczany, double ilosc, bool ustawDaty, long idDokument, DateTime data)
        {
            DataRow tKartoteka = DataBase.TopSelect("*", "KARTOTEKA", "(USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL) AND ID_KARTOTEKA = " + idKartoteka.ToString());
            // Nothing happens when the record is missing, is filtered out as USLUGA or SKLADNIKI,
            // or its id does not match the one requested.
            if ((tKartoteka != null) && (idKartoteka == Utils.ToLong(tKartoteka["ID_KARTOTEKA"])))
            {
                tKartoteka.BeginEdit();
                tKartoteka["STAN_AKTUALNY"] = Utils.ToDouble(tKartoteka["STAN_AKTUALNY"]) + (double)mnoznikPozycja * (double)przeliczany * ilosc;
                // DATA_UZYCIA is stamped with the current time on every adjustment, whether or not
                // dates are requested.
                tKartoteka["DATA_UZYCIA"] = DateTime.Now;
                if (ustawDaty)
                {
                    // Dokument.Rozchod is tested first, so a document type for which both checks
                    // return true sets only DATA_SPRZEDAZY. If neither is true, no date field
                    // changes.
                    if (Dokument.Rozchod(idDokument))
                    {
                        tKartoteka["DATA_SPRZEDAZY"] = data;
                    }
                    else if (Dokument.Przychod(idDokument))
                    {
                        tKartoteka["DATA_ZAKUPU"] = data;
                    }
                }

                DataBase.Post(tKartoteka);
            }
        }

        /// <summary>
        /// Recomputes STAN_AKTUALNY from scratch for a comma-separated list of record ids, using
        /// the stocktake-or-opening-balance rule, and optionally stamps sale or purchase dates.
        /// </summary>
        public static void PrzeliczStanyMagazynowe(string idKartoteki, bool ustawDaty, long idDokument, DateTime data)
        {
            if (!Faktura.JestSprzedazMagazyn) // jeśli sprzedaż
                return;

            // An empty string or "0" means no record and ends the call before any query.
            if (string.IsNullOrEmpty(idKartoteki) || (idKartoteki == "0"))
                return;

            // The list is pasted directly into an IN (...) clause, so only digits, whitespace and
            // commas are accepted. "12, 15" passes, while anything containing other characters
            // returns without work.
            if (!Regex.IsMatch(idKartoteki, @"^[\d\s,]+$"))
                return;

            // The newest closed stocktake is read once and applied to every record in the list; a
            // null result sends every record to the opening-balance branch.
            DataRow tInwentaryzacja = DataBase.TopSelect("ID_INWENTARYZACJA_NAGLOWEK, DATA", "INWENTARYZACJA_NAGLOWEK", "ZAMKNIETA = TRUE", "DATA DESC");

            foreach (DataRow tKartoteka in DataBase.Select("*", "KARTOTEKA", "(USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL) AND ID_KARTOTEKA IN (" + idKartoteki + ")", "", "", 0, 0).Rows)
            {
                float stanPlus; 
                float stanMinus;

                // The stocktake is used as the base only when its date is on or after the record's
                // own DATA. A record dated after the stocktake starts from STAN_POCZATKOWY.
                if ((tInwentaryzacja != null) && (Utils.ToDateTime(tInwentaryzacja["DATA"]) >= Utils.ToDateTime(tKartoteka["DATA"])))
                {
                    DataRow tPozycja = DataBase.TopSelect("ILOSC_SPISANA", "INWENTARYZACJA_POZYCJA", "ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString() + " AND ID_INWENTARYZACJA_NAGLOWEK = " + tInwentaryzacja["ID_INWENTARYZACJA_NAGLOWEK"].ToString());
                    if (tPozycja != null)
                    {
                        stanPlus = Utils.ToFloat(tPozycja["ILOSC_SPISANA"]);
                        // Movements dated on or after the stocktake are summed as ILOSC * MNOZNIK,
                        // multiplied by the header's PRZELICZANY, grouped per PRZELICZANY and
                        // ordered by it descending. For example, a count of 20 with later lines +5
                        // (MNOZNIK 1) and 8 (MNOZNIK -1), all with PRZELICZANY 1, gives 20 + (5 -
                        // 8) = 17.
                        stanMinus = Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", "P.ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString() + " AND N.ID_NAGLOWEK = P.ID_NAGLOWEK AND N.DATA_SPRZEDAZY >= " + Utils.ToOADateString(tInwentaryzacja["DATA"]) + " GROUP BY N.PRZELICZANY", "N.PRZELICZANY DESC"));
                    }
                    else
                    {
                        // The record is missing from that stocktake, so the opening balance plus
                        // all of its movements is used, the same as when there is no usable
                        // stocktake.
                        stanPlus = Utils.ToFloat(DataBase.SimpleSelect("STAN_POCZATKOWY", "KARTOTEKA", "ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString()));
                        stanMinus = Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", "N.ID_NAGLOWEK = P.ID_NAGLOWEK AND P.ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString() + " GROUP BY N.PRZELICZANY", "N.PRZELICZANY DESC"));
                    }
                }
                else
                {
                    stanPlus = Utils.ToFloat(DataBase.SimpleSelect("STAN_POCZATKOWY", "KARTOTEKA", "ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString()));
                    stanMinus = Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", "N.ID_NAGLOWEK = P.ID_NAGLOWEK AND P.ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString() + " GROUP BY N.PRZELICZANY", "N.PRZELICZANY DESC"));
                }

                tKartoteka.BeginEdit();
                // The stored stock is the float sum of the base and the movement total, and
                // DATA_UZYCIA records when it was recomputed.
                tKartoteka["STAN_AKTUALNY"] = stanPlus + stanMinus;
                tKartoteka["DATA_UZYCIA"] = DateTime.Now;
                if (ustawDaty)
                {
                    // As in KorygujStanMagazynowy, the Rozchod check takes precedence over the
                    // Przychod check.
                    if (Dokument.Rozchod(idDokument))
                    {
                        tKartoteka["DATA_SPRZEDAZY"] = data;
                    }
                    else if (Dokument.Przychod(idDokument))
                    {
                        tKartoteka["DATA_ZAKUPU"] = data;
                    }
                }

                DataBase.Post(tKartoteka);
            }
        }

        /// <summary>
        /// Single-record form of the list recomputation. It applies the same base rule and movement
        /// sum and has the same optional date stamping.
        /// </summary>
        public static void PrzeliczStanMagazynowy(long idKartoteka, bool ustawDaty, long idDokument, DateTime data)
        {
            if (!Faktura.JestSprzedazMagazyn) // jeśli sprzedaż
                return;

            // Id 0 means no record, so the method returns before reading the stocktake.
            if (idKartoteka == 0)
                return;

            DataRow tInwentaryzacja = DataBase.TopSelect("ID_INWENTARYZACJA_NAGLOWEK, DATA", "INWENTARYZACJA_NAGLOWEK", "ZAMKNIETA = TRUE", "DATA DESC");
            DataRow tKartoteka = DataBase.TopSelect("*", "KARTOTEKA", "(USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL) AND ID_KARTOTEKA = " + idKartoteka.ToString());
            // Nothing is written when the record is absent, is filtered out or does not carry the
            // requested id.
            if ((tKartoteka != null) && (idKartoteka == Utils.ToLong(tKartoteka["ID_KARTOTEKA"])))
            {
                float stanPlus;
                float stanMinus;

                if ((tInwentaryzacja != null) && (Utils.ToDateTime(tInwentaryzacja["DATA"]) >= Utils.ToDateTime(tKartoteka["DATA"])))
                {
                    DataRow tPozycja = DataBase.TopSelect("ILOSC_SPISANA", "INWENTARYZACJA_POZYCJA", "ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString() + " AND ID_INWENTARYZACJA_NAGLOWEK = " + tInwentaryzacja["ID_INWENTARYZACJA_NAGLOWEK"].ToString());
                    if (tPozycja != null)
                    {
                        stanPlus = Utils.ToFloat(tPozycja["ILOSC_SPISANA"]);
                        stanMinus = Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", "P.ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString() + " AND N.ID_NAGLOWEK = P.ID_NAGLOWEK AND N.DATA_SPRZEDAZY >= " + Utils.ToOADateString(tInwentaryzacja["DATA"]) + " GROUP BY N.PRZELICZANY", "N.PRZELICZANY DESC"));
                    }
                    else
                    {
                        stanPlus = Utils.ToFloat(DataBase.SimpleSelect("STAN_POCZATKOWY", "KARTOTEKA", "ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString()));
                        stanMinus = Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", "N.ID_NAGLOWEK = P.ID_NAGLOWEK AND P.ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString() + " GROUP BY N.PRZELICZANY", "N.PRZELICZANY DESC"));
                    }
                }
                else
                {
                    stanPlus = Utils.ToFloat(DataBase.SimpleSelect("STAN_POCZATKOWY", "KARTOTEKA", "ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString()));
                    stanMinus= Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", "N.ID_NAGLOWEK = P.ID_NAGLOWEK AND P.ID_KARTOTEKA = " + tKartoteka["ID_KARTOTEKA"].ToString() + " GROUP BY N.PRZELICZANY", "N.PRZELICZANY DESC"));
                }
  
                tKartoteka.BeginEdit();
                tKartoteka["STAN_AKTUALNY"] = stanPlus + stanMinus;
                tKartoteka["DATA_UZYCIA"] = DateTime.Now;
                if (ustawDaty)
                {
                    if (Dokument.Rozchod(idDokument))
                    {
                        tKartoteka["DATA_SPRZEDAZY"] = data;
                    }
                    else if (Dokument.Przychod(idDokument))
                    {
                        tKartoteka["DATA_ZAKUPU"] = data;
                    }
                }

                DataBase.Post(tKartoteka);
            }
        }

        /// <summary>
        /// Recomputes stock for every stock record. Unlike the other two recomputations, it writes
        /// only changed values, never touches DATA_UZYCIA or the sale and purchase dates, and then
        /// clears stock fields on USLUGA or SKLADNIKI records.
        /// </summary>
        public static void PrzeliczStanyMagazynowe()
        {
            if (!Faktura.JestSprzedazMagazyn) // jeśli sprzedaż
                return;

            DataRow tInwentaryzacja = DataBase.TopSelect("ID_INWENTARYZACJA_NAGLOWEK, DATA", "INWENTARYZACJA_NAGLOWEK", "ZAMKNIETA = TRUE", "DATA DESC");

            foreach (DataRow tKartoteka in DataBase.Select("*", "KARTOTEKA", "(USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL)", "", "", 0, 0).Rows)
            {
                float stanPlus;
                float stanMinus;

                if ((tInwentaryzacja != null) && (Utils.ToDateTime(tInwentaryzacja["DATA"]) >= Utils.ToDateTime(tKartoteka["DATA"])))
                {
                    // Same base rule as above. Here the opening balance is read from the already
                    // loaded row instead of a second query.
                    DataRow tPozycja = DataBase.TopSelect("ILOSC_SPISANA", "INWENTARYZACJA_POZYCJA", string.Format("ID_KARTOTEKA = {0} AND ID_INWENTARYZACJA_NAGLOWEK = {1}", tKartoteka["ID_KARTOTEKA"], tInwentaryzacja["ID_INWENTARYZACJA_NAGLOWEK"]));
                    if (tPozycja != null)
                    {
                        stanPlus = Utils.ToFloat(tPozycja["ILOSC_SPISANA"]);
                        // This overload of SimpleSelect receives the ordering and the grouping as
                        // separate arguments instead of embedding GROUP BY in the condition text.
                        stanMinus = Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", string.Format("P.ID_KARTOTEKA = {0} AND N.ID_NAGLOWEK = P.ID_NAGLOWEK AND N.DATA_SPRZEDAZY >= {1}", tKartoteka["ID_KARTOTEKA"], Utils.ToOADateString(tInwentaryzacja["DATA"])), "N.PRZELICZANY DESC", "N.PRZELICZANY"));
                    }
                    else
                    {
                        stanPlus = Utils.ToFloat(tKartoteka["STAN_POCZATKOWY"]);
                        stanMinus = Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", string.Format("N.ID_NAGLOWEK = P.ID_NAGLOWEK AND P.ID_KARTOTEKA = {0}", tKartoteka["ID_KARTOTEKA"]), "N.PRZELICZANY DESC", "N.PRZELICZANY"));
                    }
                }
                else
                {
                    stanPlus = Utils.ToFloat(tKartoteka["STAN_POCZATKOWY"]);
                    stanMinus = Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", string.Format("N.ID_NAGLOWEK = P.ID_NAGLOWEK AND P.ID_KARTOTEKA = {0}", tKartoteka["ID_KARTOTEKA"]), "N.PRZELICZANY DESC", "N.PRZELICZANY"));
                }

                // A row is posted only when the recomputed float differs from the stored value, so
                // an unchanged record costs no write.
                if ((stanPlus + stanMinus) != Utils.ToFloat(tKartoteka["STAN_AKTUALNY"]))
                {               
                    tKartoteka.BeginEdit();
                    tKartoteka["STAN_AKTUALNY"] = stanPlus + stanMinus;

                    DataBase.Post(tKartoteka);
                }
            }

            // Records excluded by the USLUGA/SKLADNIKI filter get both STAN_POCZATKOWY and
            // STAN_AKTUALNY set to NULL in one statement after the loop.
            DataBase.Command("UPDATE KARTOTEKA SET STAN_POCZATKOWY = NULL, STAN_AKTUALNY = NULL WHERE USLUGA = TRUE OR SKLADNIKI = TRUE");
        }

        /// <summary>
        /// Derives three net and gross price pairs for one record and stores them.
        /// CENA_ZAKUPU_SREDNIA* holds the plain average over qualifying lines,
        /// CENA_ZAKUPU_OSTATNIA* the newest line's unit price, and CENA_ZAKUPU_SREDNIA_OSTATNIA*
        /// the cost of current stock valued from the newest lines backwards.
        /// </summary>
        public static void ObliczSrednieCeny(long idKartoteka, DateTime data)
        {
            if (!Faktura.JestSprzedazMagazyn) // jeśli sprzedaż
                return;

            DataRow tKartoteka = DataBase.TopSelect("*", "KARTOTEKA", "ID_KARTOTEKA = " + idKartoteka.ToString() + " AND (USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL)");
            if (tKartoteka != null)
            {
                decimal sredniaNetto = 0;
                decimal sredniaBrutto = 0;
                decimal ostatniaNetto = 0;
                decimal ostatniaBrutto = 0;

                // Only lines whose header has PRZELICZANY = 1 and MNOZNIK = 1, and whose own
                // MNOZNIK is 1, take part. They are sorted newest sale date first, which the stock
                // walk below depends on.
                DataTable tPozycje = DataBase.Select("P.WARTOSC_NETTO_PLN, P.WARTOSC_BRUTTO_PLN, P.ILOSC, P.CENA, P.CENA_BRUTTO, P.MNOZNIK, N.WALUTA_KURS, N.ID_DOKUMENT, K.STAN_AKTUALNY", "((POZYCJA P LEFT OUTER JOIN KARTOTEKA K ON P.ID_KARTOTEKA = K.ID_KARTOTEKA) LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK)", "N.PRZELICZANY = 1 AND P.MNOZNIK = 1 AND N.MNOZNIK = 1 AND P.ID_KARTOTEKA = " + idKartoteka.ToString(), "N.DATA_SPRZEDAZY DESC", "", 0, 0);

                if (tPozycje.Rows.Count > 0)
                {
                    DataRow tPozycja = tPozycje.Rows[0];
                    // The newest line's unit price is value divided by quantity in PLN. A zero
                    // quantity leaves both prices at 0, which later clears the "last price"
                    // fields.
                    if (Utils.ToDecimal(tPozycja["ILOSC"]) != 0)
                    {
                        ostatniaNetto = Utils.ToDecimal(tPozycja["WARTOSC_NETTO_PLN"]) / Utils.ToDecimal(tPozycja["ILOSC"]);
                        ostatniaBrutto = Utils.ToDecimal(tPozycja["WARTOSC_BRUTTO_PLN"]) / Utils.ToDecimal(tPozycja["ILOSC"]);
                    }
                }

                decimal csredniaNetto = 0;
                decimal csredniaBrutto = 0;
                // pozycja starts at the current stock and is consumed line by line; calkowita
                // keeps the starting stock as the divisor.
                decimal pozycja = Utils.ToDecimal(tKartoteka["STAN_AKTUALNY"]);
                decimal calkowita = pozycja;
                decimal csumaIlosc = 0;
                bool pPrzeliczany = false;
                bool flaga = true;

                // Every line feeds the plain-average sums, but only lines reached before stock
                // runs out feed the delivery-cost sum.
                foreach (DataRow tPozycja in tPozycje.Rows)
                {
                    sredniaNetto = sredniaNetto + Utils.ToDecimal(tPozycja["WARTOSC_NETTO_PLN"]);
                    sredniaBrutto = sredniaBrutto + Utils.ToDecimal(tPozycja["WARTOSC_BRUTTO_PLN"]);
                    csumaIlosc = csumaIlosc + Utils.ToDecimal(tPozycja["ILOSC"]);

                    if (flaga)
                    {
                        decimal rsredniaNetto = 0;
                        decimal rsredniaBrutto = 0;
                        int mnoznik = Utils.ToInt(tPozycja["MNOZNIK"]);

                        if (Utils.ToDecimal(tPozycja["ILOSC"]) != 0)
                        {
                            rsredniaNetto = Utils.ToDecimal(tPozycja["WARTOSC_NETTO_PLN"]) / Utils.ToDecimal(tPozycja["ILOSC"]);
                            rsredniaBrutto = Utils.ToDecimal(tPozycja["WARTOSC_BRUTTO_PLN"]) / Utils.ToDecimal(tPozycja["ILOSC"]);
                        }

                        // When a line holds more than the stock left, only the remaining pieces
                        // are valued at its unit price and the walk stops. For example, with stock
                        // 10, a newest line of 6 units worth 60 and the next of 8 units worth 96,
                        // the cost is 60 + 4 * 12 = 108.
                        if ((pozycja - Utils.ToDecimal(tPozycja["ILOSC"]) * mnoznik) < 0)
                        {
                            csredniaNetto = csredniaNetto + pozycja * rsredniaNetto * mnoznik;
                            csredniaBrutto = csredniaBrutto + pozycja * rsredniaBrutto * mnoznik;
                            pPrzeliczany = true;
                        }
                        else
                        {
                            csredniaNetto = csredniaNetto + Utils.ToDecimal(tPozycja["ILOSC"]) * rsredniaNetto * mnoznik;
                            csredniaBrutto = csredniaBrutto + Utils.ToDecimal(tPozycja["ILOSC"]) * rsredniaBrutto * mnoznik;
                        }

                        pozycja = pozycja - Utils.ToDecimal(tPozycja["ILOSC"]) * mnoznik;

                        // Once a partial line has been taken, flaga turns off, so older lines
                        // still add to the plain average but not to the delivery cost.
                        if (pPrzeliczany)
                            flaga = false;
                    }
                }

                decimal csredniaDostaw = 0;
                decimal csredniaDostawBrutto = 0;

                if (calkowita != 0)
                {
                    // Continuing the example, 108 / 10 gives a delivery-weighted unit cost of
                    // 10.8, while the plain average below is (60 + 96) / 14 ≈ 11.14.
                    csredniaDostaw = csredniaNetto / calkowita;
                    csredniaDostawBrutto = csredniaBrutto / calkowita;
                }

                tKartoteka.BeginEdit();

                // With no quantity on qualifying lines, the averages are stored as NULL rather
                // than divided by zero.
                if (csumaIlosc != 0)
                {
                    tKartoteka["CENA_ZAKUPU_SREDNIA"] = sredniaBrutto / csumaIlosc;
                    tKartoteka["CENA_ZAKUPU_SREDNIA_NETTO"] = sredniaNetto / csumaIlosc;
                }
                else
                {
                    tKartoteka["CENA_ZAKUPU_SREDNIA"] = DBNull.Value;
                    tKartoteka["CENA_ZAKUPU_SREDNIA_NETTO"] = DBNull.Value;
                }

                if (ostatniaBrutto != 0)
                {
                    tKartoteka["CENA_ZAKUPU_OSTATNIA"] = ostatniaBrutto;
                    tKartoteka["CENA_ZAKUPU_OSTATNIA_NETTO"] = ostatniaNetto;
                }
                else
                {
                    tKartoteka["CENA_ZAKUPU_OSTATNIA"] = DBNull.Value;
                    tKartoteka["CENA_ZAKUPU_OSTATNIA_NETTO"] = DBNull.Value;
                }

                // Zero stock, which leaves calkowita at 0, or a zero delivery total also stores
                // NULL here.
                if (csredniaDostawBrutto != 0)
                {
                    tKartoteka["CENA_ZAKUPU_SREDNIA_OSTATNIA_BRUTTO"] = csredniaDostawBrutto;
                    tKartoteka["CENA_ZAKUPU_SREDNIA_OSTATNIA_NETTO"] = csredniaDostaw;
                }
                else
                {
                    tKartoteka["CENA_ZAKUPU_SREDNIA_OSTATNIA_BRUTTO"] = DBNull.Value;
                    tKartoteka["CENA_ZAKUPU_SREDNIA_OSTATNIA_NETTO"] = DBNull.Value;
                }

                DataBase.Post(tKartoteka);
            }
        }

        /// <summary>
        /// Computes as of a date the same quantities ObliczSrednieCeny stores, but returns them
        /// through out parameters and writes nothing. Up to two headers and one stocktake can be
        /// left out, so that a document can be valued without counting itself.
        /// </summary>
        public static void PodajCenyNaDzien(long idKartoteka, DateTime data, out decimal ilosc, out decimal ostatniaNetto, out decimal ostatniaBrutto, out decimal sredniaNetto, out decimal sredniaBrutto, out decimal sredniaDostawNetto, out decimal sredniaDostawBrutto, long idNaglowekPomin1, long idNaglowekPomin2, long idInwentaryzacjaPomin)
        {
            DataRow tKartoteka = DataBase.TopSelect("*", "KARTOTEKA", "ID_KARTOTEKA = " + idKartoteka.ToString() + " AND (USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL)");
            if (tKartoteka != null)
            {
                decimal sumaNetto = 0;
                decimal sumaBrutto = 0;
                decimal csumaIlosc = 0;
                string warunek = "";

                // A nonzero id adds an N.ID_NAGLOWEK <> id clause. A zero id adds nothing, so
                // passing 0 excludes no header.
                if (idNaglowekPomin1 != 0)
                {
                    warunek += string.Format(" AND N.ID_NAGLOWEK <> {0}", idNaglowekPomin1);
                }

                if (idNaglowekPomin2 != 0)
                {
                    warunek += string.Format(" AND N.ID_NAGLOWEK <> {0}", idNaglowekPomin2);
                }

                // Price lines must be dated strictly before data, while the stock on the day from
                // ObliczStanNaDzien includes movements dated on data itself.
                DataTable tPozycje = DataBase.Select("P.WARTOSC_NETTO_PLN, P.WARTOSC_BRUTTO_PLN, P.ILOSC, P.CENA, P.CENA_BRUTTO, P.MNOZNIK, N.WALUTA_KURS, N.ID_DOKUMENT, K.STAN_AKTUALNY", "((POZYCJA P LEFT OUTER JOIN KARTOTEKA K ON P.ID_KARTOTEKA = K.ID_KARTOTEKA) LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK)", "N.DATA_SPRZEDAZY < " + Utils.ToOADateString(data) + " AND N.PRZELICZANY = 1 AND P.MNOZNIK = 1 AND N.MNOZNIK = 1 AND P.ID_KARTOTEKA = " + idKartoteka.ToString() + warunek, "N.DATA_SPRZEDAZY DESC", "", 0, 0);
                decimal sredniaNetto1 = 0;
                decimal sredniaBrutto1 = 0;

                if (tPozycje.Rows.Count > 0)
                {
                    DataRow tPozycja = tPozycje.Rows[0];
                    if (Utils.ToDecimal(tPozycja["ILOSC"]) != 0)
                    {
                        sredniaNetto1 = Utils.ToDecimal(tPozycja["WARTOSC_NETTO_PLN"]) / Utils.ToDecimal(tPozycja["ILOSC"]);
                        sredniaBrutto1 = Utils.ToDecimal(tPozycja["WARTOSC_BRUTTO_PLN"]) / Utils.ToDecimal(tPozycja["ILOSC"]);
                    }
                    else
                    {
                        sredniaNetto1 = 0;
                        sredniaBrutto1 = 0;
                    }
                }
                else
                {
                    sredniaNetto1 = 0;
                    sredniaBrutto1 = 0;
                }

                // The stock on the day is computed with the same header and stocktake exclusions,
                // converted from float to decimal, and used as the starting amount for the walk
                // below.
                ilosc = (decimal)ObliczStanNaDzien(idKartoteka, data, idNaglowekPomin1, idNaglowekPomin2, idInwentaryzacjaPomin);
                decimal csredniaNetto = 0;
                decimal csredniaBrutto = 0;
                decimal pozycja = ilosc;
                decimal calkowita = pozycja;
                bool pPrzeliczany = false;
                bool flaga = true;

                foreach (DataRow tPozycja in tPozycje.Rows)
                {
                    csumaIlosc = csumaIlosc + Utils.ToDecimal(tPozycja["ILOSC"]);
                    sumaNetto = sumaNetto + Utils.ToDecimal(tPozycja["WARTOSC_NETTO_PLN"]);
                    sumaBrutto = sumaBrutto + Utils.ToDecimal(tPozycja["WARTOSC_BRUTTO_PLN"]);

                    if (flaga)
                    {
                        decimal rsredniaNetto = 0;
                        decimal rsredniaBrutto = 0;

                        int mnoznik = Utils.ToInt(tPozycja["MNOZNIK"]);

                        if (Utils.ToDecimal(tPozycja["ILOSC"]) != 0)
                        {
                            rsredniaNetto = Utils.ToDecimal(tPozycja["WARTOSC_NETTO_PLN"]) / Utils.ToDecimal(tPozycja["ILOSC"]);
                            rsredniaBrutto = Utils.ToDecimal(tPozycja["WARTOSC_BRUTTO_PLN"]) / Utils.ToDecimal(tPozycja["ILOSC"]);
                        }
                        else
                        {
                            rsredniaNetto = 0;
                            rsredniaBrutto = 0;
                        }

                        // Same backward valuation as in ObliczSrednieCeny. Lines are taken newest
                        // first until the stock on the day is used up, and the last one is taken
                        // partially.
                        if ((pozycja - Utils.ToDecimal(tPozycja["ILOSC"]) * mnoznik) < 0)
                        {
                            csredniaNetto = csredniaNetto + pozycja * rsredniaNetto * mnoznik;
                            csredniaBrutto = csredniaBrutto + pozycja * rsredniaBrutto * mnoznik;
                            pPrzeliczany = true;
                        }
                        else
                        {
                            csredniaNetto = csredniaNetto + Utils.ToDecimal(tPozycja["ILOSC"]) * rsredniaNetto * mnoznik;
                            csredniaBrutto = csredniaBrutto + Utils.ToDecimal(tPozycja["ILOSC"]) * rsredniaBrutto * mnoznik;
                        }

                        pozycja = pozycja - Utils.ToDecimal(tPozycja["ILOSC"]) * mnoznik;

                        if (pPrzeliczany)
                            flaga = false;
                    }
                }

                decimal csredniaDostaw;
                decimal csredniaDostawBrutto;

                // Unlike ObliczSrednieCeny, zero stock on the day does not clear the delivery
                // cost. It falls back to the newest line's unit price, or to 0 if there is none.
                if (calkowita != 0)
                {
                    csredniaDostaw = csredniaNetto / calkowita;
                    csredniaDostawBrutto = csredniaBrutto / calkowita;
                }
                else
                {
                    csredniaDostaw = sredniaNetto1;
                    csredniaDostawBrutto = sredniaBrutto1;
                }

                if (csumaIlosc != 0)
                {
                    sredniaBrutto = sumaBrutto / csumaIlosc;
                    sredniaNetto = sumaNetto / csumaIlosc;
                }
                else
                {
                    sredniaBrutto = 0;
                    sredniaNetto = 0;
                }

                if (sredniaBrutto1 != 0)
                {
                    ostatniaBrutto = sredniaBrutto1;
                    ostatniaNetto = sredniaNetto1;
                }
                else
                {
                    ostatniaBrutto = 0;
                    ostatniaNetto = 0;
                }

                if (csredniaDostawBrutto != 0)
                {
                    sredniaDostawBrutto = csredniaDostawBrutto;
                    sredniaDostawNetto = csredniaDostaw;
                }
                else
                {
                    sredniaDostawBrutto = 0;
                    sredniaDostawNetto = 0;
                }
            }
            else
            {
                // A missing or filtered record yields 0 in every out parameter, including the
                // quantity.
                ilosc = 0;
                ostatniaNetto = 0;
                ostatniaBrutto = 0;
                sredniaNetto = 0;
                sredniaBrutto = 0;
                sredniaDostawNetto = 0;
                sredniaDostawBrutto = 0;
            }
        }

        /// <summary>
        /// Returns the stock quantity as of data, using the latest closed stocktake dated no later
        /// than data, optionally skipping one stocktake and up to two headers. It returns 0 when
        /// the record does not exist or is filtered out.
        /// </summary>
        public static float ObliczStanNaDzien(long idKartoteka, DateTime data, long idNaglowekPomin1 = 0, long idNaglowekPomin2 = 0, long idInwentaryzacjaPomin = 0)
        {
            DataRow tKartoteka = DataBase.TopSelect("*", "KARTOTEKA", "(USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL) AND ID_KARTOTEKA = " + idKartoteka.ToString());
            if (tKartoteka == null)
                return 0;

            string warunek = "";

            if (idNaglowekPomin1 != 0)
            {
                warunek += string.Format(" AND N.ID_NAGLOWEK <> {0}", idNaglowekPomin1);
            }

            if (idNaglowekPomin2 != 0)
            {
                warunek += string.Format(" AND N.ID_NAGLOWEK <> {0}", idNaglowekPomin2);
            }

            DataRow tInwentaryzacja;

            // With a stocktake to skip, its id is excluded, and otherwise the newest closed
            // stocktake on or before data is chosen. A stocktake dated after data is not
            // considered.
            if (idInwentaryzacjaPomin != 0)
                tInwentaryzacja = DataBase.TopSelect("ID_INWENTARYZACJA_NAGLOWEK, DATA", "INWENTARYZACJA_NAGLOWEK", string.Format("ID_INWENTARYZACJA_NAGLOWEK <> {0} AND DATA <= {1} AND ZAMKNIETA = TRUE", idInwentaryzacjaPomin, Utils.ToOADateString(data)), "DATA DESC");
            else
                tInwentaryzacja = DataBase.TopSelect("ID_INWENTARYZACJA_NAGLOWEK, DATA", "INWENTARYZACJA_NAGLOWEK", "ZAMKNIETA = TRUE AND DATA <= " + Utils.ToOADateString(data) + " AND ZAMKNIETA = TRUE", "DATA DESC");

            float stanPlus;
            float stanMinus;

            // As elsewhere, the stocktake becomes the base only if it is not older than the
            // record's DATA; otherwise the base is STAN_POCZATKOWY.
            if ((tInwentaryzacja != null) && (Utils.ToDateTime(tInwentaryzacja["DATA"]) >= Utils.ToDateTime(tKartoteka["DATA"])))
            {
                DataRow tPozycja = DataBase.TopSelect("ILOSC_SPISANA", "INWENTARYZACJA_POZYCJA", string.Format("ID_KARTOTEKA = {0} AND ID_INWENTARYZACJA_NAGLOWEK = {1}", tKartoteka["ID_KARTOTEKA"], tInwentaryzacja["ID_INWENTARYZACJA_NAGLOWEK"]));
                if (tPozycja != null)
                {
                    stanPlus = Utils.ToFloat(tPozycja["ILOSC_SPISANA"]);
                    // Movements dated from the stocktake date to data inclusive are summed. The
                    // exclusion text is appended to the formatted date argument, so clauses such
                    // as " AND N.ID_NAGLOWEK <> 42" end up inside the WHERE condition.
                    stanMinus = Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", string.Format("P.ID_KARTOTEKA = {0} AND N.ID_NAGLOWEK = P.ID_NAGLOWEK AND N.DATA_SPRZEDAZY >= {1} AND N.DATA_SPRZEDAZY <= {2}", tKartoteka["ID_KARTOTEKA"], Utils.ToOADateString(tInwentaryzacja["DATA"]), Utils.ToOADateString(data) + warunek), "N.PRZELICZANY DESC", "N.PRZELICZANY"));
                }
                else
                {
                    stanPlus = Utils.ToFloat(tKartoteka["STAN_POCZATKOWY"]);
                    // The record has no line in the chosen stocktake, so every movement up to and
                    // including data counts on top of the opening balance.
                    stanMinus = Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", string.Format("N.ID_NAGLOWEK = P.ID_NAGLOWEK AND P.ID_KARTOTEKA = {0} AND N.DATA_SPRZEDAZY <= {1}", tKartoteka["ID_KARTOTEKA"], Utils.ToOADateString(data) + warunek), "N.PRZELICZANY DESC", "N.PRZELICZANY"));
                }
            }
            else
            {
                stanPlus = Utils.ToFloat(tKartoteka["STAN_POCZATKOWY"]);
                stanMinus = Utils.ToFloat(DataBase.SimpleSelect("SUM(P.ILOSC * P.MNOZNIK) * N.PRZELICZANY", "POZYCJA P, NAGLOWEK N", string.Format("N.ID_NAGLOWEK = P.ID_NAGLOWEK AND P.ID_KARTOTEKA = {0} AND N.DATA_SPRZEDAZY <= {1}", tKartoteka["ID_KARTOTEKA"], Utils.ToOADateString(data) + warunek), "N.PRZELICZANY DESC", "N.PRZELICZANY"));
            }

            return stanPlus + stanMinus;
        }

        public static void NaliczNarzutMarza(EditorDokument naglowek)
        {
            if (!Faktura.JestSprzedazMagazyn) // jeśli sprzedaż
                return;

            DataTable tPozycje = null;

            // Cost and margin are computed only when Dokument.Sprzedaz is true for the document
            // type or the type id is 24. Other documents skip straight to the price refresh below.
            if (Dokument.Sprzedaz(naglowek["ID_DOKUMENT"].AsLong) || (naglowek["ID_DOKUMENT"].AsLong == 24))
            {
                DateTime data;

                // A header that has a linked header and PRZELICZANY 0 is valued at the linked
                // header's sale date; any other header uses its own DATA_SPRZEDAZY.
                if ((naglowek["ID_NAGLOWEK_POWIAZANY"].AsLong != 0) && (naglowek["PRZELICZANY"].AsInt == 0))
                    data = Utils.ToDateTime(DataBase.SimpleSelect("DATA_SPRZEDAZY", "NAGLOWEK", "ID_NAGLOWEK = " + naglowek["ID_NAGLOWEK_POWIAZANY"].AsLong.ToString()));
                else
                    data = naglowek["DATA_SPRZEDAZY"].AsDateTime;

                decimal csredniaBrutto = 0;
                decimal csredniaNetto = 0;

                // The header's lines with a nonzero, non-null record are loaded in LP order, again
                // without USLUGA or SKLADNIKI lines.
                tPozycje = DataBase.Select("ID_KARTOTEKA, ID_POZYCJA, NAZWA, ID_KARTOTEKA, CENA_ZAKUPU, CENA_BRUTTO, CENA, MNOZNIK, ILOSC", "POZYCJA", "(USLUGA = FALSE OR USLUGA IS NULL) AND (SKLADNIKI = FALSE OR SKLADNIKI IS NULL) AND ID_KARTOTEKA <> 0 AND NOT ID_KARTOTEKA IS NULL AND ID_NAGLOWEK = " + naglowek.Id.ToString(), "LP", "", 0, 0);

                foreach (DataRow tPozycja in tPozycje.Rows)
                {
                    decimal sredniaNetto;
                    decimal sredniaBrutto;

                    // A line named "Koszt dostawy" is costed at its own net and gross price rather
                    // than at a purchase price.
                    if (tPozycja["NAZWA"].ToString() != "Koszt dostawy")
                    {
                        if (!Dokument.Marza(naglowek["ID_DOKUMENT"].AsLong))
                        {
                            decimal q;

                            // For a linked header with PRZELICZANY 0, both this header and the
                            // linked one are kept out of the valuation; otherwise only this header
                            // is. q only discards the outputs that are not needed, and the unit
                            // cost is the delivery-weighted average.
                            if ((naglowek["ID_NAGLOWEK_POWIAZANY"].AsLong != 0) && (naglowek["PRZELICZANY"].AsInt == 0))
                                PodajCenyNaDzien(Utils.ToLong(tPozycja["ID_KARTOTEKA"]), data, out q, out q, out q, out q, out q, out sredniaNetto, out sredniaBrutto, naglowek.Id, naglowek["ID_NAGLOWEK_POWIAZANY"].AsLong, 0);
                            else
                                PodajCenyNaDzien(Utils.ToLong(tPozycja["ID_KARTOTEKA"]), naglowek["DATA_SPRZEDAZY"].AsDateTime, out q, out q, out q, out q, out q, out sredniaNetto, out sredniaBrutto, naglowek.Id, 0, 0);
                        }
                        else
                        {
                            // When Dokument.Marza is true, the line's CENA_ZAKUPU serves as both
                            // the net and the gross unit cost.
                            sredniaNetto = Utils.ToDecimal(tPozycja["CENA_ZAKUPU"]);
                            sredniaBrutto = Utils.ToDecimal(tPozycja["CENA_ZAKUPU"]);
                        }
                    }
                    else
                    {
                        sredniaBrutto = Utils.ToDecimal(tPozycja["CENA_BRUTTO"]);
                        sredniaNetto = Utils.ToDecimal(tPozycja["CENA"]);
                    }

                    // Each line adds quantity * unit cost * -MNOZNIK, and the running total passes
                    // through Utils.Round2 after each line. For example, a line with MNOZNIK -1,
                    // quantity 3 and cost 10 adds +30.
                    csredniaBrutto = Utils.Round2(csredniaBrutto + sredniaBrutto * Utils.ToDecimal(tPozycja["ILOSC"]) * -(Utils.ToInt(tPozycja["MNOZNIK"])));
                    csredniaNetto = Utils.Round2(csredniaNetto + sredniaNetto * Utils.ToDecimal(tPozycja["ILOSC"]) * -(Utils.ToInt(tPozycja["MNOZNIK"])));
                }

                // When Dokument.Zaliczka is true, all six margin and cost fields are cleared
                // instead of computed.
                if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"].AsLong))
                {
                    naglowek["MARZA"].Clear();
                    naglowek["MARZA_NETTO"].Clear();
                    naglowek["KOSZT_ZAKUPU_NETTO"].Clear();
                    naglowek["KOSZT_ZAKUPU_BRUTTO"].Clear();
                    naglowek["MARZA_PROCENT"].Clear();
                    naglowek["NARZUT_PROCENT"].Clear();
                }
                else if (Dokument.Koncowa(naglowek["ID_DOKUMENT"].AsLong))
                {
                    // When Dokument.Koncowa is true, the margin uses the SUMA_*_PRZED_PLN totals
                    // instead of SUMA_*_PLN.
                    naglowek["MARZA"].Value = naglowek["SUMA_BRUTTO_PRZED_PLN"].AsDecimal - csredniaBrutto;
                    naglowek["MARZA_NETTO"].Value = naglowek["SUMA_NETTO_PRZED_PLN"].AsDecimal - csredniaNetto;
                    naglowek["KOSZT_ZAKUPU_NETTO"].Value = csredniaNetto;
                    naglowek["KOSZT_ZAKUPU_BRUTTO"].Value = csredniaBrutto;

                    // Margin percent is the net margin * 100 / the net total, times the total's
                    // sign. With net 200 and cost 150, margin 50 gives 25%; with net -200 and cost
                    // -150 the formula gives -25%. It is cleared when a total is zero or the
                    // margin equals the whole net total.
                    if ((naglowek["SUMA_BRUTTO_PRZED_PLN"].AsDecimal != 0) && (naglowek["SUMA_NETTO_PRZED_PLN"].AsDecimal != 0) && (naglowek["MARZA_NETTO"].AsDecimal != naglowek["SUMA_NETTO_PRZED_PLN"].AsDecimal))
                        naglowek["MARZA_PROCENT"].Value = (naglowek["MARZA_NETTO"].AsDecimal * 100 / naglowek["SUMA_NETTO_PRZED_PLN"].AsDecimal) * Math.Sign(naglowek["SUMA_NETTO_PRZED_PLN"].AsDecimal);
                    else
                        naglowek["MARZA_PROCENT"].Clear();

                    // Markup percent is the net total * 100 / the cost, minus 100, times the
                    // total's sign. With net 200 and cost 150 this is 200 * 100 / 150 - 100 ≈
                    // 33.33%. A zero cost clears it.
                    if (csredniaNetto != 0)
                        naglowek["NARZUT_PROCENT"].Value = ((naglowek["SUMA_NETTO_PRZED_PLN"].AsDecimal * 100 / csredniaNetto) - 100) * Math.Sign(naglowek["SUMA_NETTO_PRZED_PLN"].AsDecimal);
                    else
                        naglowek["NARZUT_PROCENT"].Clear();
                }
                else if (Dokument.Marza(naglowek["ID_DOKUMENT"].AsLong))
                {
                    // When Dokument.Marza is true, the net margin is taken from gross minus VAT,
                    // and both percentages are based on SUMA_BRUTTO_PLN instead of the net total.
                    naglowek["MARZA"].Value = naglowek["SUMA_BRUTTO_PLN"].AsDecimal - csredniaBrutto;
                    naglowek["MARZA_NETTO"].Value = naglowek["SUMA_BRUTTO_PLN"].AsDecimal - naglowek["SUMA_VAT_PLN"].AsDecimal - csredniaNetto;
                    naglowek["KOSZT_ZAKUPU_NETTO"].Value = csredniaNetto;
                    naglowek["KOSZT_ZAKUPU_BRUTTO"].Value = csredniaBrutto;

                    if ((naglowek["SUMA_BRUTTO_PLN"].AsDecimal != 0) && (naglowek["SUMA_NETTO_PLN"].AsDecimal != 0) && (naglowek["SUMA_NETTO_PLN"].AsDecimal != 0))
                        naglowek["MARZA_PROCENT"].Value = (naglowek["MARZA"].AsDecimal * 100 / naglowek["SUMA_BRUTTO_PLN"].AsDecimal) * Math.Sign(naglowek["SUMA_BRUTTO_PLN"].AsDecimal);
                    else
                        naglowek["MARZA_PROCENT"].Clear();

                    if (csredniaNetto != 0)
                        naglowek["NARZUT_PROCENT"].Value = ((naglowek["SUMA_BRUTTO_PLN"].AsDecimal * 100 / csredniaNetto) - 100) * Math.Sign(naglowek["SUMA_BRUTTO_PLN"].AsDecimal);
                    else
                        naglowek["NARZUT_PROCENT"].Clear();
                }
                else
                {
                    // Every other document type computes margin and markup from SUMA_NETTO_PLN and
                    // SUMA_BRUTTO_PLN against the accumulated cost.
                    naglowek["MARZA"].Value = naglowek["SUMA_BRUTTO_PLN"].AsDecimal - csredniaBrutto;
                    naglowek["MARZA_NETTO"].Value = naglowek["SUMA_NETTO_PLN"].AsDecimal - csredniaNetto;
                    naglowek["KOSZT_ZAKUPU_NETTO"].Value = csredniaNetto;
                    naglowek["KOSZT_ZAKUPU_BRUTTO"].Value = csredniaBrutto;

                    if ((naglowek["SUMA_BRUTTO_PLN"].AsDecimal != 0) && (naglowek["SUMA_NETTO_PLN"].AsDecimal != 0) && (naglowek["MARZA_NETTO"].AsDecimal != naglowek["SUMA_NETTO_PLN"].AsDecimal))
                        naglowek["MARZA_PROCENT"].Value = (naglowek["MARZA_NETTO"].AsDecimal * 100 / naglowek["SUMA_NETTO_PLN"].AsDecimal) * Math.Sign(naglowek["SUMA_NETTO_PLN"].AsDecimal);
                    else
                        naglowek["MARZA_PROCENT"].Clear();

                    if (csredniaNetto != 0)
                        naglowek["NARZUT_PROCENT"].Value = ((naglowek["SUMA_NETTO_PLN"].AsDecimal * 100 / csredniaNetto) - 100) * Math.Sign(naglowek["SUMA_NETTO_PLN"].AsDecimal);
                    else
                        naglowek["NARZUT_PROCENT"].Clear();
                }
            }

            // Documents that skipped the margin calculation still need their lines for the
            // refresh, so all columns of all their lines are loaded.
            if (tPozycje == null)
            {
                tPozycje = DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + naglowek.Id.ToString(), "LP", "", 0, 0);
            }

            string id = "";

            foreach (DataRow tPozycja in tPozycje.Rows)
            {
                if (Utils.ToLong(tPozycja["ID_KARTOTEKA"]) != 0)
                {
                    if (id != "")
                    {
                        id = id + ", ";
                    }
                    id = id + tPozycja["ID_KARTOTEKA"].ToString();
                    // Price statistics are refreshed for each line that carries a record. A record
                    // that appears on several lines is recomputed once per line.
                    ObliczSrednieCeny(Utils.ToLong(tPozycja["ID_KARTOTEKA"]), naglowek["DATA_SPRZEDAZY"].AsDateTime);
                }
            }
        }
    }
}
