/*
 * Works out the VAT summary of the document open in the editor: for each kind (rodzaj) of summary
 * it groups the document's positions by VAT identifier and rate and derives net, VAT and gross
 * amounts in the document currency and in PLN. For most document types it also writes one
 * ZESTAWIENIE_VAT row per group and kind. It puts the totals into header fields chosen by kind.
 * For advance and final documents it spreads the advance amount over the rate groups in proportion
 * to each group's gross. ObliczFPPRS recomputes deductions on RR invoices into POTRACENIA, which
 * ObliczZestawienieVAT then subtracts when it sets DO_ZAPLATY.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Klasa reprezentuje pojedynczy dokument handlowy otwarty w edytorze dokumentów.
    /// </summary>
    public partial class EditorDokument : Editor
    {
        /// <summary>
        /// Metoda oblicza zestawienie VAT.
        /// </summary>
        public virtual void ObliczZestawienieVAT(bool odswiez)
        {
            // Only the rodzaj 5 pass on a final (Koncowa) document sets this flag. After the loop
            // it starts the merge of kind 5 rows into the kind 1 rows.
            bool reprezentacja = false;
            for (int rodzaj=5;rodzaj>=1;rodzaj--)
            {
                // Kind 1 runs for every document. Kinds 2 and 3 run only for corrections, kind 4
                // only for advance or final documents, and kind 5 only for final documents. Each
                // type check is a static call on Dokument keyed by this["ID_DOKUMENT"].
                if (rodzaj == 1 || (rodzaj == 2 && Dokument.Korekta(this["ID_DOKUMENT"].AsLong)) || (rodzaj == 3 && Dokument.Korekta(this["ID_DOKUMENT"].AsLong)) || (rodzaj == 4 && Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong)) || (rodzaj == 4 && Dokument.Koncowa(this["ID_DOKUMENT"].AsLong)) || (rodzaj == 5 && Dokument.Koncowa(this["ID_DOKUMENT"].AsLong))) //wszystkie, korekty na minusy, korekty na plusy, sumowania przed, reprezentacja podmiotu
                {
                    // The base filter skips position id 0 and positions flagged SKLADNIK; a null
                    // SKLADNIK counts as not flagged. Every kind adds its own conditions to this
                    // string.
                    string warunek_rodzaj = "P.ID_POZYCJA <> 0 AND (P.SKLADNIK = FALSE OR P.SKLADNIK IS NULL)";
                    // On final documents every kind also drops positions with an empty VAT
                    // identifier.
                    if (Dokument.Koncowa(this["ID_DOKUMENT"].AsLong))       warunek_rodzaj += " AND VAT_IDENTYFIKATOR <> ''"; //dotyczy to dokumentów za³¹czników

                    // On corrections the ROZNICOWA flag divides the positions: kind 2 takes the
                    // flagged ones, and kind 3 takes the unflagged or null ones. Kind 4 on a final
                    // document takes only the flagged ones. Kind 1 gets no ROZNICOWA condition and
                    // so sees both sets.
                    if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong))
                    {
                        if (rodzaj == 2) warunek_rodzaj += " AND P.ROZNICOWA = TRUE";
                        if (rodzaj == 3) warunek_rodzaj += " AND (P.ROZNICOWA = FALSE OR P.ROZNICOWA IS NULL)";
                        if (rodzaj == 4 && Dokument.Koncowa(this["ID_DOKUMENT"].AsLong)) warunek_rodzaj += " AND P.ROZNICOWA = TRUE";
                    }

                    // Kind 5 on a final document reads only NIEUWZGLEDNIANY positions. Kind 4 on a
                    // final document reads them together with the others. Every other kind
                    // excludes them, with null treated as false.
                    if (rodzaj == 5 && Dokument.Koncowa(this["ID_DOKUMENT"].AsLong))
                    {
                        warunek_rodzaj += " AND P.NIEUWZGLEDNIANY = TRUE";
                        reprezentacja=true;
                    }
                    else
                    {
                        if (rodzaj != 4 || !Dokument.Koncowa(this["ID_DOKUMENT"].AsLong)) warunek_rodzaj += " AND (P.NIEUWZGLEDNIANY = FALSE OR P.NIEUWZGLEDNIANY IS NULL)";
                    }

                    // Groups by identifier and rate, so there is one result row per pair. Each
                    // amount is multiplied by the position's MNOZNIK and the header's MNOZNIK
                    // before summing: a net of 100 with multipliers -1 and 1 adds -100. Id is the
                    // header id and is formatted straight into the condition.
                    DataTable vat_naglowek = DataBase.Select("P.VAT_IDENTYFIKATOR, P.VAT_STAWKA, SUM(P.WARTOSC_NETTO * P.MNOZNIK * N.MNOZNIK) AS NETTO, SUM(P.WARTOSC_VAT * P.MNOZNIK * N.MNOZNIK) AS VAT, SUM(P.WARTOSC_BRUTTO * P.MNOZNIK * N.MNOZNIK) AS BRUTTO, SUM(P.WARTOSC_NETTO_PLN * P.MNOZNIK * N.MNOZNIK) AS NETTO_PLN, SUM(P.WARTOSC_VAT_PLN * P.MNOZNIK * N.MNOZNIK) AS VAT_PLN, SUM(P.WARTOSC_BRUTTO_PLN * P.MNOZNIK * N.MNOZNIK) AS BRUTTO_PLN", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK", DataFunctions.And(string.Format("N.ID_NAGLOWEK = {0}", Id), warunek_rodzaj), "", "P.VAT_IDENTYFIKATOR, P.VAT_STAWKA", 0, 0);

                    // The totals start again at zero for each kind, because each kind writes to
                    // its own set of header fields.
                    decimal SUMA_NETTO = 0;
                    decimal SUMA_VAT = 0;
                    decimal SUMA_BRUTTO = 0;
                    decimal SUMA_NETTO_PLN = 0;
                    decimal SUMA_VAT_PLN = 0;
                    decimal SUMA_BRUTTO_PLN = 0;
                    decimal OBLICZ_BRUTTO = 0;
                    decimal OBLICZ_BRUTTO_PLN = 0;

                    if ((Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong) || Dokument.Koncowa(this["ID_DOKUMENT"].AsLong)) && this["WYLICZANIE"].AsInt == 1 && !this["ZESTAWIENIEVAT"].AsBoolean) //¿eby liczyã od netto, ignorujemy zaliczki i koñcówki
                    {
                        foreach (DataRow drNaglowek in vat_naglowek.Rows)
                        {
                            OBLICZ_BRUTTO += this.kalkulatorCen.ObliczBruttoOdNetto(Galnevex.Library.Utils.ToDecimal(drNaglowek["NETTO"]), Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_STAWKA"]), 2);
                            OBLICZ_BRUTTO_PLN += this.kalkulatorCen.ObliczBruttoOdNetto(Galnevex.Library.Utils.ToDecimal(drNaglowek["NETTO_PLN"]), Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_STAWKA"]), 2);
                        }
                    }
                    else //w przeciwnym wypadku, liczymy od brutto
                    {
                        foreach (DataRow drNaglowek in vat_naglowek.Rows)
                        {
                            OBLICZ_BRUTTO += Galnevex.Library.Utils.ToDecimal(drNaglowek["BRUTTO"]);
                            OBLICZ_BRUTTO_PLN += Galnevex.Library.Utils.ToDecimal(drNaglowek["BRUTTO_PLN"]);
                        }
                    }

                    // Rachunek documents skip this whole branch. They store no ZESTAWIENIE_VAT
                    // rows and only get the totals from the else branch below.
                    if (!Dokument.Rachunek(this["ID_DOKUMENT"].AsLong))
                    {
                        // Loads the stored rows of every kind for this header. They are used to
                        // match the rows being updated and, at the end, to find rows that are no
                        // longer needed.
                        DataTable zestawienie_vat = DataBase.Select("*", "ZESTAWIENIE_VAT", string.Format("ID_NAGLOWEK = {0}", Id), "", "", 0, 0);
                        foreach (DataRow drNaglowek in vat_naglowek.Rows)
                        {
                            DataRow dr_zestawienie_vat = DataFunctions.InsertUpdateIfExists(zestawienie_vat, string.Format("RODZAJ = {0} AND VAT_IDENTYFIKATOR = '{1}'", rodzaj, drNaglowek["VAT_IDENTYFIKATOR"]), null);
                            dr_zestawienie_vat["ID_NAGLOWEK"] = Id;
                            dr_zestawienie_vat["RODZAJ"] = rodzaj;
                            dr_zestawienie_vat["VAT_IDENTYFIKATOR"] = drNaglowek["VAT_IDENTYFIKATOR"];
                            dr_zestawienie_vat["VAT_STAWKA"] = drNaglowek["VAT_STAWKA"];
                            // Margin documents, and documents with ZESTAWIENIEVAT set that are
                            // neither advance nor final documents, store the grouped sums exactly
                            // as queried.
                            if (Dokument.Marza(this["ID_DOKUMENT"].AsLong) || (this["ZESTAWIENIEVAT"].AsBoolean && !Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong) && !Dokument.Koncowa(this["ID_DOKUMENT"].AsLong))) // dokument marzowy lub mamy zestawienie VAT
                            {
                                dr_zestawienie_vat["WARTOSC_NETTO"] = drNaglowek["NETTO"];
                                dr_zestawienie_vat["WARTOSC_VAT"] = drNaglowek["VAT"];
                                dr_zestawienie_vat["WARTOSC_BRUTTO"] = drNaglowek["BRUTTO"];
                                dr_zestawienie_vat["WARTOSC_NETTO_PLN"] = drNaglowek["NETTO_PLN"];
                                dr_zestawienie_vat["WARTOSC_VAT_PLN"] = drNaglowek["VAT_PLN"];
                                dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"] = drNaglowek["BRUTTO_PLN"];
                            } // dokument zaliczkowy / koñcowy i rodzaj to nie sumowanie przed
                            else if ((Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong) || Dokument.Koncowa(this["ID_DOKUMENT"].AsLong)) && (rodzaj == 1 || rodzaj == 2 || rodzaj == 3))
                            {
                                // This branch handles advance and final documents for kinds 1 to
                                // 3. It splits an advance amount over the rate groups instead of
                                // using the positions' own totals.
                                decimal WARTOSC_BRUTTO = 0;
                                decimal WARTOSC_BRUTTO_PLN = 0;
                                if ((!Dokument.Korekta(this["ID_DOKUMENT"].AsLong) && (rodzaj == 1 || rodzaj == 2 || rodzaj == 3)) || (Dokument.Korekta(this["ID_DOKUMENT"].AsLong) && (rodzaj == 2 || rodzaj == 3))) // dokument zaliczkowy / koñcowy i rodzaj to wszystkie / korekty na minusy, korekty na plusy
                                {
                                    decimal KOREKTA_BRUTTO = 0;
                                    decimal KOREKTA_BRUTTO_PLN = 0;
                                    // KOREKTA_BRUTTO is the gross to be spread. Kind 2 uses
                                    // ZALICZKA_ZWROT, kind 3 uses ZALICZKA negated, and kind 1 on
                                    // a document that is not a correction uses ZALICZKA.
                                    if (rodzaj == 2)
                                    {
                                        KOREKTA_BRUTTO = this["ZALICZKA_ZWROT"].AsDecimal;
                                        KOREKTA_BRUTTO_PLN = this["ZALICZKA_ZWROT_PLN"].AsDecimal;
                                    }
                                    else if (rodzaj == 3)
                                    {
                                        KOREKTA_BRUTTO = (-1) * this["ZALICZKA"].AsDecimal;
                                        KOREKTA_BRUTTO_PLN = (-1) * this["ZALICZKA_PLN"].AsDecimal;
                                    }
                                    else if (rodzaj == 1)
                                    {
                                        if (!Dokument.Korekta(this["ID_DOKUMENT"].AsLong))
                                        {
                                            KOREKTA_BRUTTO = this["ZALICZKA"].AsDecimal;
                                            KOREKTA_BRUTTO_PLN = this["ZALICZKA_PLN"].AsDecimal;
                                        }
                                        else
                                        {
                                            KOREKTA_BRUTTO = (this["ZALICZKA_ZWROT"].AsDecimal - this["ZALICZKA"].AsDecimal);
                                            KOREKTA_BRUTTO_PLN = (this["ZALICZKA_ZWROT_PLN"].AsDecimal - this["ZALICZKA_PLN"].AsDecimal);
                                        }
                                    }

                                    // MNOZNIK_KOREKTY is this group's part of OBLICZ_BRUTTO:
                                    // groups of 123.00 and 54.00 give 123/177 ≈ 0.6949 and 54/177
                                    // ≈ 0.3051. A zero denominator gives 1 instead, so the
                                    // division never sees zero and the whole amount goes to each
                                    // group.
                                    decimal MNOZNIK_KOREKTY;

                                    if (OBLICZ_BRUTTO != 0)
                                    {
                                        if (this["WYLICZANIE"].AsInt == 1 && !this["ZESTAWIENIEVAT"].AsBoolean)
                                        {
                                            MNOZNIK_KOREKTY = kalkulatorCen.ObliczBruttoOdNetto(Galnevex.Library.Utils.ToDecimal(drNaglowek["NETTO"]), Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_STAWKA"]), 2) / OBLICZ_BRUTTO;
                                        }
                                        else
                                        {
                                            MNOZNIK_KOREKTY = Galnevex.Library.Utils.ToDecimal(drNaglowek["BRUTTO"]) / OBLICZ_BRUTTO;
                                        }
                                    }
                                    else
                                    {
                                        MNOZNIK_KOREKTY = 1;
                                    }

                                    // This is the same share as above, taken from the PLN amounts
                                    // and OBLICZ_BRUTTO_PLN, with the same fallback to 1 on zero.
                                    decimal MNOZNIK_KOREKTY_PLN;

                                    if (OBLICZ_BRUTTO_PLN != 0)
                                    {
                                        if (this["WYLICZANIE"].AsInt == 1 && !this["ZESTAWIENIEVAT"].AsBoolean)
                                        {
                                            MNOZNIK_KOREKTY_PLN = kalkulatorCen.ObliczBruttoOdNetto(Galnevex.Library.Utils.ToDecimal(drNaglowek["NETTO_PLN"]), Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_STAWKA"]), 2) / OBLICZ_BRUTTO_PLN;
                                        }
                                        else
                                        {
                                            MNOZNIK_KOREKTY_PLN = Galnevex.Library.Utils.ToDecimal(drNaglowek["BRUTTO_PLN"]) / OBLICZ_BRUTTO_PLN;
                                        }
                                    }
                                    else
                                    {
                                        MNOZNIK_KOREKTY_PLN = 1;
                                    }

                                    // On an advance document the group gets its share of the
                                    // advance, rounded to 2 places. ZALICZKA 1000 with share
                                    // 123/177 gives 694.915… and so 694.92.
                                    if (Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong))
                                    {
                                        // On a final document the group gets its share of what
                                        // remains after the advance. OBLICZ_BRUTTO 177 minus
                                        // ZALICZKA 100 leaves 77, and 77 × 123/177 ≈ 53.508 gives
                                        // 53.51.
                                        WARTOSC_BRUTTO = Galnevex.Library.Utils.Round2(KOREKTA_BRUTTO * MNOZNIK_KOREKTY);
                                    }
                                    else if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong) && !Dokument.Koncowa(this["ID_DOKUMENT"].AsLong))
                                    {
                                        WARTOSC_BRUTTO = this["SUMA_BRUTTO_PRZED"].AsDecimal - Galnevex.Library.Utils.Round2(KOREKTA_BRUTTO * MNOZNIK_KOREKTY);
                                    }
                                    else
                                    {
                                        WARTOSC_BRUTTO = Galnevex.Library.Utils.Round2((OBLICZ_BRUTTO - KOREKTA_BRUTTO) * MNOZNIK_KOREKTY);
                                    }

                                    // The PLN value follows the same three cases as the currency
                                    // value, using the PLN advance fields.
                                    if (Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong))
                                    {
                                        WARTOSC_BRUTTO_PLN = Galnevex.Library.Utils.Round2(KOREKTA_BRUTTO_PLN * MNOZNIK_KOREKTY_PLN);
                                    }
                                    else if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong) && !Dokument.Koncowa(this["ID_DOKUMENT"].AsLong))
                                    {
                                        WARTOSC_BRUTTO_PLN = this["SUMA_BRUTTO_PRZED_PLN"].AsDecimal - Galnevex.Library.Utils.Round2(KOREKTA_BRUTTO_PLN * MNOZNIK_KOREKTY_PLN);
                                    }
                                    else
                                    {
                                        WARTOSC_BRUTTO_PLN = Galnevex.Library.Utils.Round2((OBLICZ_BRUTTO_PLN - KOREKTA_BRUTTO_PLN) * MNOZNIK_KOREKTY);
                                    }
                                    
                                    dr_zestawienie_vat["WARTOSC_BRUTTO"] = WARTOSC_BRUTTO;
                                    // Net comes back from the allocated gross through the rate,
                                    // and VAT is the difference. Net plus VAT therefore equals the
                                    // stored gross exactly, whatever rounding ObliczNettoOdBrutto
                                    // applies.
                                    dr_zestawienie_vat["WARTOSC_NETTO"] = kalkulatorCen.ObliczNettoOdBrutto(Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO"]), Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_STAWKA"]), 2);
                                    dr_zestawienie_vat["WARTOSC_VAT"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO"]) - Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_NETTO"]);
                                    // On corrections the PLN gross depends on the kind. Kind 3
                                    // converts the currency gross at WALUTA_KURS_KOREKTA, kind 2
                                    // converts it at WALUTA_KURS, and kind 1 takes
                                    // WARTOSC_BRUTTO_PLN from above. Net and VAT in PLN are then
                                    // split the same way as in the currency.
                                    if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong))
                                    {
                                        if (rodzaj == 3)
                                            dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"] = Galnevex.Library.Utils.ToDecimal(WARTOSC_BRUTTO * this["WALUTA_KURS_KOREKTA"].AsDecimal);
                                        else if (rodzaj == 2)
                                            dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"] = Galnevex.Library.Utils.ToDecimal(WARTOSC_BRUTTO * this["WALUTA_KURS"].AsDecimal);
                                        else
                                            dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"] = WARTOSC_BRUTTO_PLN;
                                        dr_zestawienie_vat["WARTOSC_NETTO_PLN"] = kalkulatorCen.ObliczNettoOdBrutto(Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"]), Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_STAWKA"]), 2);
                                        dr_zestawienie_vat["WARTOSC_VAT_PLN"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"]) - Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_NETTO_PLN"]);
                                    }
                                    else
                                    {
                                        dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"] = Galnevex.Library.Utils.ToDecimal(WARTOSC_BRUTTO * this["WALUTA_KURS"].AsDecimal);
                                        dr_zestawienie_vat["WARTOSC_NETTO_PLN"] = kalkulatorCen.ObliczNettoOdBrutto(Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"]), Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_STAWKA"]), 2);
                                        dr_zestawienie_vat["WARTOSC_VAT_PLN"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"]) - Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_NETTO_PLN"]);
                                    }
                                }
                                else if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong) && rodzaj == 1)//korekta zaliczki
                                {
                                    // Kind 1 on a corrected advance or final document is the sum
                                    // of the kind 2 and kind 3 rows already posted for this
                                    // identifier earlier in this call. The single quotes in the
                                    // identifier are doubled so that the value stays inside the
                                    // SQL literal.
                                    DataRow dr_zestawienie_vat_korekta_wartosci = DataBase.TopSelect("SUM(WARTOSC_NETTO) AS NETTO, SUM(WARTOSC_VAT) AS VAT, SUM(WARTOSC_BRUTTO) AS BRUTTO, SUM(WARTOSC_NETTO_PLN) AS NETTO_PLN, SUM(WARTOSC_VAT_PLN) AS VAT_PLN, SUM(WARTOSC_BRUTTO_PLN) AS BRUTTO_PLN", "ZESTAWIENIE_VAT", string.Format("ID_NAGLOWEK = {0} AND RODZAJ IN (2, 3) AND VAT_IDENTYFIKATOR = '{1}'", Id, drNaglowek["VAT_IDENTYFIKATOR"].ToString().Replace("'", "''")), "", "");
                                    dr_zestawienie_vat["WARTOSC_NETTO"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat_korekta_wartosci["NETTO"]);
                                    dr_zestawienie_vat["WARTOSC_VAT"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat_korekta_wartosci["VAT"]);
                                    dr_zestawienie_vat["WARTOSC_BRUTTO"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat_korekta_wartosci["BRUTTO"]);
                                    dr_zestawienie_vat["WARTOSC_NETTO_PLN"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat_korekta_wartosci["NETTO_PLN"]);
                                    dr_zestawienie_vat["WARTOSC_VAT_PLN"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat_korekta_wartosci["VAT_PLN"]);
                                    dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat_korekta_wartosci["BRUTTO_PLN"]);
                                }
                            }
                            else if(!this["ZESTAWIENIEVAT"].AsBoolean) // brak zestawienia VAT
                            {
                                // Without ZESTAWIENIEVAT the amounts are rebuilt per group from
                                // the pricing basis. Priced from net, the queried net is kept, VAT
                                // is computed from the rate to 2 places, and gross is their sum: a
                                // net of 100.00 with a VAT of 23.00 gives 123.00.
                                if (this["WYLICZANIE"].AsInt == 1) // wycena od netto
                                {
                                    dr_zestawienie_vat["WARTOSC_NETTO"] = drNaglowek["NETTO"];
                                    dr_zestawienie_vat["WARTOSC_VAT"] = kalkulatorCen.ObliczVATOdNetto(Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_NETTO"]), Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_STAWKA"]), 2);
                                    dr_zestawienie_vat["WARTOSC_BRUTTO"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_NETTO"]) + Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_VAT"]);
                                    dr_zestawienie_vat["WARTOSC_NETTO_PLN"] = drNaglowek["NETTO_PLN"];
                                    dr_zestawienie_vat["WARTOSC_VAT_PLN"] = kalkulatorCen.ObliczVATOdNetto(Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_NETTO_PLN"]), Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_STAWKA"]), 2);
                                    dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_NETTO_PLN"]) + Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_VAT_PLN"]);
                                }
                                else // wycena od brutto
                                {
                                    // Priced from gross, the queried gross is kept, net is derived
                                    // from it through the rate, and VAT is the remainder. The PLN
                                    // amounts are handled the same way.
                                    dr_zestawienie_vat["WARTOSC_BRUTTO"] = drNaglowek["BRUTTO"];
                                    dr_zestawienie_vat["WARTOSC_NETTO"] = kalkulatorCen.ObliczNettoOdBrutto(Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO"]), Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_STAWKA"]), 2);
                                    dr_zestawienie_vat["WARTOSC_VAT"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO"]) - Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_NETTO"]);
                                    dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"] = drNaglowek["BRUTTO_PLN"];
                                    dr_zestawienie_vat["WARTOSC_NETTO_PLN"] = kalkulatorCen.ObliczNettoOdBrutto(Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"]), Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_STAWKA"]), 2);
                                    dr_zestawienie_vat["WARTOSC_VAT_PLN"] = Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"]) - Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_NETTO_PLN"]);
                                }
                            }
                            else
                            {
                                // This is reached for kinds 4 and 5 on advance or final documents
                                // with ZESTAWIENIEVAT set. The grouped sums are copied unchanged.
                                dr_zestawienie_vat["WARTOSC_NETTO"] = drNaglowek["NETTO"];
                                dr_zestawienie_vat["WARTOSC_VAT"] = drNaglowek["VAT"];
                                dr_zestawienie_vat["WARTOSC_BRUTTO"] = drNaglowek["BRUTTO"];
                                dr_zestawienie_vat["WARTOSC_NETTO_PLN"] = drNaglowek["NETTO_PLN"];
                                dr_zestawienie_vat["WARTOSC_VAT_PLN"] = drNaglowek["VAT_PLN"];
                                dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"] = drNaglowek["BRUTTO_PLN"];
                            }

                            // The totals are built from the values just written to the row, not
                            // from the query. The header totals therefore agree with the stored
                            // summary rows.
                            SUMA_NETTO += Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_NETTO"]);
                            SUMA_VAT += Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_VAT"]);
                            SUMA_BRUTTO += Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO"]);
                            SUMA_NETTO_PLN += Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_NETTO_PLN"]);
                            SUMA_VAT_PLN += Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_VAT_PLN"]);
                            SUMA_BRUTTO_PLN += Galnevex.Library.Utils.ToDecimal(dr_zestawienie_vat["WARTOSC_BRUTTO_PLN"]);

                            DataBase.Post(dr_zestawienie_vat);
                        }
                        // Deletes the stored rows of the current kind whose VAT identifier no
                        // longer occurs among this pass's groups. The check looks at the
                        // identifier only. Rows of other kinds are never deleted here, because the
                        // delete condition includes the current rodzaj.
                        foreach (DataRow drZestawienieVAT in zestawienie_vat.Rows)
                        {
                            if (vat_naglowek.Select(string.Format("VAT_IDENTYFIKATOR = '{0}'", drZestawienieVAT["VAT_IDENTYFIKATOR"])).Length == 0) DataBase.Delete("ZESTAWIENIE_VAT", "RODZAJ = " + rodzaj.ToString() + " AND ID_NAGLOWEK = " + Id.ToString() + " AND VAT_IDENTYFIKATOR = '" + drZestawienieVAT["VAT_IDENTYFIKATOR"].ToString().Replace("'", "''") + "'"); //nie dotyczy rachunków - tam nie zapisujemy zestawienia VAT
                        }
                    }
                    else
                    {
                        // Rachunek documents only total the grouped query results, and nothing is
                        // stored.
                        foreach (DataRow drNaglowek in vat_naglowek.Rows)
                        {
                            SUMA_NETTO += Galnevex.Library.Utils.ToDecimal(drNaglowek["NETTO"]);
                            SUMA_VAT += Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT"]);
                            SUMA_BRUTTO += Galnevex.Library.Utils.ToDecimal(drNaglowek["BRUTTO"]);
                            SUMA_NETTO_PLN += Galnevex.Library.Utils.ToDecimal(drNaglowek["NETTO_PLN"]);
                            SUMA_VAT_PLN += Galnevex.Library.Utils.ToDecimal(drNaglowek["VAT_PLN"]);
                            SUMA_BRUTTO_PLN += Galnevex.Library.Utils.ToDecimal(drNaglowek["BRUTTO_PLN"]);
                        }
                    }

                    // The totals of each kind go to their own header fields. Kind 4 on advance or
                    // final documents goes to SUMA_*_PRZED, kind 2 on corrections goes to
                    // ROZNICA_*, and kind 3 on corrections goes to PRZED_*. Every other pass goes
                    // to SUMA_*, including kind 5, which kind 1 then overwrites.
                    if((Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong) || Dokument.Koncowa(this["ID_DOKUMENT"].AsLong)) && rodzaj == 4)
                    {
                        this["SUMA_NETTO_PRZED"].Value = SUMA_NETTO;
                        this["SUMA_VAT_PRZED"].Value = SUMA_VAT;
                        this["SUMA_BRUTTO_PRZED"].Value = SUMA_BRUTTO;
                        this["SUMA_NETTO_PRZED_PLN"].Value = SUMA_NETTO_PLN;
                        this["SUMA_VAT_PRZED_PLN"].Value = SUMA_VAT_PLN;
                        this["SUMA_BRUTTO_PRZED_PLN"].Value = SUMA_BRUTTO_PLN;
                    }
                    else if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong) && rodzaj == 2) //korekta na plusy
                    {
                        this["ROZNICA_NETTO"].Value = SUMA_NETTO;
                        this["ROZNICA_VAT"].Value = SUMA_VAT;
                        this["ROZNICA_BRUTTO"].Value = SUMA_BRUTTO;
                        this["ROZNICA_NETTO_PLN"].Value = SUMA_NETTO_PLN;
                        this["ROZNICA_VAT_PLN"].Value = SUMA_VAT_PLN;
                        this["ROZNICA_BRUTTO_PLN"].Value = SUMA_BRUTTO_PLN;
                    }
                    else if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong) && rodzaj == 3) //korekta na minusy, typ dodatni - bo wartoœci na dokumencie s¹ ujemne, wiêc chcemy je przedstawiaæ dodatnio na zestawieniu
                    {
                        // The sign is flipped, so a SUMA_NETTO of -250.00 is stored as 250.00.
                        this["PRZED_NETTO"].Value = (-1)*SUMA_NETTO;
                        this["PRZED_VAT"].Value = (-1)*SUMA_VAT;
                        this["PRZED_BRUTTO"].Value = (-1)*SUMA_BRUTTO;
                        this["PRZED_NETTO_PLN"].Value = (-1)*SUMA_NETTO_PLN;
                        this["PRZED_VAT_PLN"].Value = (-1)*SUMA_VAT_PLN;
                        this["PRZED_BRUTTO_PLN"].Value = (-1)*SUMA_BRUTTO_PLN;
                    }
                    else
                    {
                        this["SUMA_NETTO"].Value = SUMA_NETTO;
                        this["SUMA_VAT"].Value = SUMA_VAT;
                        this["SUMA_BRUTTO"].Value = SUMA_BRUTTO;
                        this["SUMA_NETTO_PLN"].Value = SUMA_NETTO_PLN;
                        this["SUMA_VAT_PLN"].Value = SUMA_VAT_PLN;
                        this["SUMA_BRUTTO_PLN"].Value = SUMA_BRUTTO_PLN;
                    }
                }
            }
            // Runs after every kind has been posted, so both the kind 1 and the kind 5 rows read
            // here are current. The rodzaj 1 pass left out NIEUWZGLEDNIANY positions on this
            // document type and kind 5 held only those, so the merge brings both sets together
            // under kind 1.
            if(reprezentacja)// dotyczy dokumentów za³¹czników, reprezentacja podmiotu i zbieg paragonów z reprezentacj¹ podmiotu
            {
                decimal SUMA_NETTO = 0;
                decimal SUMA_VAT = 0;
                decimal SUMA_BRUTTO = 0;
                decimal SUMA_NETTO_PLN = 0;
                decimal SUMA_VAT_PLN = 0;
                decimal SUMA_BRUTTO_PLN = 0;
                // The totals are rebuilt from the stored rows and will replace the SUMA_* fields
                // that the loop wrote.
                DataTable vat_naglowek = DataBase.Select("*", "ZESTAWIENIE_VAT", string.Format("ID_NAGLOWEK = {0} AND RODZAJ = 1", Id), "", "", 0, 0);
                DataTable vat_reprezentacja = DataBase.Select("*", "ZESTAWIENIE_VAT", string.Format("ID_NAGLOWEK = {0} AND RODZAJ = 5", Id), "", "", 0, 0);
                foreach (DataRow drNaglowek in vat_naglowek.Rows)
                {
                    SUMA_NETTO += Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_NETTO"]);
                    SUMA_VAT += Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_VAT"]);
                    SUMA_BRUTTO += Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_BRUTTO"]);
                    SUMA_NETTO_PLN += Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_NETTO_PLN"]);
                    SUMA_VAT_PLN += Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_VAT_PLN"]);
                    SUMA_BRUTTO_PLN += Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_BRUTTO_PLN"]);
                    foreach (DataRow drReprezentacja in vat_reprezentacja.Rows)
                    {
                        // A kind 5 row matches when both the identifier and the rate are equal as
                        // strings. Its amounts are then added into the kind 1 row, which is
                        // posted.
                        if (drNaglowek["VAT_IDENTYFIKATOR"].ToString() == drReprezentacja["VAT_IDENTYFIKATOR"].ToString() && drNaglowek["VAT_STAWKA"].ToString() == drReprezentacja["VAT_STAWKA"].ToString())
                        {
                            drNaglowek.BeginEdit();
                            drNaglowek["WARTOSC_NETTO"] = Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_NETTO"]) + Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_NETTO"]);
                            drNaglowek["WARTOSC_VAT"] = Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_VAT"]) + Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_VAT"]);
                            drNaglowek["WARTOSC_BRUTTO"] = Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_BRUTTO"]) + Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_BRUTTO"]);
                            drNaglowek["WARTOSC_NETTO_PLN"] = Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_NETTO_PLN"]) + Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_NETTO_PLN"]);
                            drNaglowek["WARTOSC_VAT_PLN"] = Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_VAT_PLN"]) + Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_VAT_PLN"]);
                            drNaglowek["WARTOSC_BRUTTO_PLN"] = Galnevex.Library.Utils.ToDecimal(drNaglowek["WARTOSC_BRUTTO_PLN"]) + Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_BRUTTO_PLN"]);
                            DataBase.Post(drNaglowek);
                        }
                    }
                }
                // Every kind 5 row adds to the totals. Kind 1 net 100 under identifier A, with
                // kind 5 net 20 under A and 30 under B, gives a merged A row of 120, a new B row
                // of 30 and SUMA_NETTO 150.
                foreach (DataRow drReprezentacja in vat_reprezentacja.Rows)
                {
                    SUMA_NETTO += Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_NETTO"]);
                    SUMA_VAT += Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_VAT"]);
                    SUMA_BRUTTO += Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_BRUTTO"]);
                    SUMA_NETTO_PLN += Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_NETTO_PLN"]);
                    SUMA_VAT_PLN += Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_VAT_PLN"]);
                    SUMA_BRUTTO_PLN += Galnevex.Library.Utils.ToDecimal(drReprezentacja["WARTOSC_BRUTTO_PLN"]);
                    // wystepuje stays true only when no kind 1 row has the same identifier and
                    // rate. In that case a new kind 1 row is created below.
                    bool wystepuje = true;
                    foreach (DataRow drNaglowek in vat_naglowek.Rows)
                    {
                        if (drNaglowek["VAT_IDENTYFIKATOR"].ToString() == drReprezentacja["VAT_IDENTYFIKATOR"].ToString() && drNaglowek["VAT_STAWKA"].ToString() == drReprezentacja["VAT_STAWKA"].ToString())
                        {
                            wystepuje = false;
                            break;
                        }
                    }
                    if (wystepuje)
                    {
                        // The new kind 1 row copies the identifier, the rate and all six amounts
                        // of the kind 5 row and is posted at once.
                        DataRow dodaj = DataBase.Insert("ZESTAWIENIE_VAT", null);
                        dodaj["ID_NAGLOWEK"] = Id;
                        dodaj["RODZAJ"] = 1;
                        dodaj["VAT_STAWKA"] = drReprezentacja["VAT_STAWKA"];
                        dodaj["VAT_IDENTYFIKATOR"] = drReprezentacja["VAT_IDENTYFIKATOR"];
                        dodaj["WARTOSC_NETTO"] = drReprezentacja["WARTOSC_NETTO"];
                        dodaj["WARTOSC_VAT"] = drReprezentacja["WARTOSC_VAT"];
                        dodaj["WARTOSC_BRUTTO"] = drReprezentacja["WARTOSC_BRUTTO"];
                        dodaj["WARTOSC_NETTO_PLN"] = drReprezentacja["WARTOSC_NETTO_PLN"];
                        dodaj["WARTOSC_VAT_PLN"] = drReprezentacja["WARTOSC_VAT_PLN"];
                        dodaj["WARTOSC_BRUTTO_PLN"] = drReprezentacja["WARTOSC_BRUTTO_PLN"];
                        DataBase.Post(dodaj);
                    }
                }
                // These values replace the SUMA_* that the loop wrote for kind 1.
                this["SUMA_NETTO"].Value = SUMA_NETTO;
                this["SUMA_VAT"].Value = SUMA_VAT;
                this["SUMA_BRUTTO"].Value = SUMA_BRUTTO;
                this["SUMA_NETTO_PLN"].Value = SUMA_NETTO_PLN;
                this["SUMA_VAT_PLN"].Value = SUMA_VAT_PLN;
                this["SUMA_BRUTTO_PLN"].Value = SUMA_BRUTTO_PLN;
            }
            // Subtracts the value currently held in POTRACENIA, which ObliczFPPRS writes. If the
            // deductions have changed, ObliczFPPRS has to run first for the amount due to reflect
            // them: 1230.00 − 30.00 gives 1200.00.
            this["DO_ZAPLATY"].Value = this["SUMA_BRUTTO"].AsDecimal - this["POTRACENIA"].AsDecimal;
            this["DO_ZAPLATY_PLN"].Value = this["SUMA_BRUTTO_PLN"].AsDecimal - this["POTRACENIA"].AsDecimal;

            // Refreshing is optional. The currency grid is reopened only for currency documents,
            // while the PLN grid is reopened whenever it exists.
            if (odswiez)
            {
                if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong) && this.browserZestawienieVAT != null) this.browserZestawienieVAT.Open();
                if (this.browserZestawienieVATPLN != null) this.browserZestawienieVATPLN.Open();
            }
        }
        /// <summary>
        /// Metoda oblicza FPPRS.
        /// </summary>
        public void ObliczFPPRS()
        {
            // Only RR invoices are processed. For any other document this method does nothing and
            // leaves POTRACENIA as it was.
            decimal POTRACENIA = 0;

            if(Dokument.FakturaRR(this["ID_DOKUMENT"].AsLong))
            {
                // All deductions and positions of the header are loaded once. They are then
                // matched in memory through ID_POTRACENIE.
                DataTable potracenie_wszystkie = DataBase.Select("*", "POTRACENIE", "ID_NAGLOWEK = " + Id.ToString(), "", "", 0, 0);
                DataTable pozycja_wszystkie = DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + Id.ToString(), "", "", 0, 0);
                foreach (DataRow potraceniaRow in potracenie_wszystkie.Rows)
                {
                    // For each deduction, this sums the net value and the quantity of the
                    // positions linked to it.
                    decimal WARTOSC_NETTO_SUMA = 0;
                    decimal ILOSC = 0;
                    foreach (DataRow pozycjaRow in pozycja_wszystkie.Rows)
                    {
                        if(Galnevex.Library.Utils.ToLong(pozycjaRow["ID_POTRACENIE"]) == Galnevex.Library.Utils.ToLong(potraceniaRow["ID_POTRACENIE"]))
                        {
                            WARTOSC_NETTO_SUMA += Galnevex.Library.Utils.ToDecimal(pozycjaRow["WARTOSC_NETTO"]);
                            ILOSC += Galnevex.Library.Utils.ToDecimal(pozycjaRow["ILOSC"]);
                        }
                    }
                    potraceniaRow.BeginEdit();
                    // A positive PROCENT takes priority and applies that percentage of the linked
                    // net, rounded to a whole number. A net of 1234.50 at 2 gives 24.69, stored as
                    // 25. Math.Round on a decimal rounds a half to the even neighbour, so 2.5
                    // becomes 2.
                    if(Galnevex.Library.Utils.ToDecimal(potraceniaRow["PROCENT"]) > 0)
                    {
                        potraceniaRow["WARTOSC"] = System.Math.Round(WARTOSC_NETTO_SUMA * Galnevex.Library.Utils.ToDecimal(potraceniaRow["PROCENT"]) / 100);
                    }
                    else if(Galnevex.Library.Utils.ToDecimal(potraceniaRow["KWOTA"]) > 0)
                    {
                        potraceniaRow["WARTOSC"] = System.Math.Round(ILOSC * Galnevex.Library.Utils.ToDecimal(potraceniaRow["KWOTA"]));
                    }
                    // Every deduction row is posted and adds to POTRACENIA, which
                    // ObliczZestawienieVAT then subtracts from the gross.
                    POTRACENIA += Galnevex.Library.Utils.ToDecimal(potraceniaRow["WARTOSC"]);
                    DataBase.Post(potraceniaRow);
                }
                this["POTRACENIA"].Value = POTRACENIA;
            }
        }
        /// <summary>
        /// Prefix konta.
        /// </summary>
        /// <returns>Prefix.</returns>
        private string PrefixKonto()
        {
            // Currency documents get ".PLN" appended to the key prefix "SaveFields." plus the
            // table name. All other documents get the prefix without a suffix.
            if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong))
            {
                return "SaveFields." + this.TableName + ".PLN";
            }
            return "SaveFields." + this.TableName;
        }
    }
}
