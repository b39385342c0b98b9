/*
 * Handles settlement kinds and the payment state of document headers. RodzajeRozrachunkow holds
 * numeric kind codes, builds a pick list filtered to incoming, outgoing or all kinds, and sorts
 * codes into classes. DodajRozliczenie creates or refreshes a header's initial ROZRACHUNKI/SPLATA
 * pair (marked WPLATA_POCZATKOWA), or deletes it, and then recomputes paid and remaining amounts,
 * the ROZLICZONY flag and dates. PrzeliczSplaty recomputes the same values from the existing
 * SPLATA rows alone and reports whether the header is still underpaid. Both methods then sync the
 * matching _KSEF_DOCUMENT row, set DATA_REJESTR, post the header and may run Ksiegowanie.
 * NadajNumer builds the next sequential number per kind, per month or per year.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace TalroVia.Faktura
{
    /// <summary>
    /// KP through DowodWyplaty (1–8) are kind ids. TylkoWplaty, TylkoWyplaty and Wszystkie are a
    /// separate filter argument for the constructor and reuse the values 1–3, so they must not be
    /// compared with kind ids.
    /// </summary>
    public class RodzajeRozrachunkow : Collection<DataFieldListItem>
    {
        public const long KP = 1;
        public const long KW = 2;
        public const long BP = 3;
        public const long BW = 4;
        public const long OplaconyDokumentSprzedazy = 5;
        public const long OplaconyDokumentZakupu = 6;
        public const long DowodWplaty = 7;
        public const long DowodWyplaty = 8;
        public const long TylkoWplaty = 1;
        public const long TylkoWyplaty = 2;
        public const long Wszystkie = 3;

        /// <summary>
        /// Wszystkie yields KP, KW, BP, BW in that order. TylkoWplaty yields KP, BP, and
        /// TylkoWyplaty yields KW, BW. Any other value yields an empty list, and kinds 5–8 are
        /// never offered.
        /// </summary>
        public RodzajeRozrachunkow(long typ)
        {
            if (typ == TylkoWplaty || typ == Wszystkie)
                this.Add(new DataFieldListItem(KP, "Wpłata gotówkowa"));

            if (typ == TylkoWyplaty || typ == Wszystkie)
                this.Add(new DataFieldListItem(KW, "Wypłata gotówkowa"));

            if (typ == TylkoWplaty || typ == Wszystkie)
                this.Add(new DataFieldListItem(BP, "Przelew przychodzący"));

            if (typ == TylkoWyplaty || typ == Wszystkie)
                this.Add(new DataFieldListItem(BW, "Przelew wychodzący"));
        }

        /// <summary>
        /// Wplata matches the odd codes 1, 3, 5 and 7, and Wyplata matches the even codes 2, 4, 6
        /// and 8, so each code from 1 to 8 falls in exactly one of the two.
        /// </summary>
        public static bool Wplata(object idRozrachunkiRodzaj)
        {
            long rodzaj = Utils.ToLong(idRozrachunkiRodzaj);
            return (rodzaj == KP || rodzaj == BP || rodzaj == OplaconyDokumentSprzedazy || rodzaj == DowodWplaty);
        }

        public static bool Wyplata(object idRozrachunkiRodzaj)
        {
            long rodzaj = Utils.ToLong(idRozrachunkiRodzaj);
            return (rodzaj == KW || rodzaj == BW || rodzaj == OplaconyDokumentZakupu || rodzaj == DowodWyplaty);
        }

        /// <summary>
        /// Only BP and BW count as transfers and only KP and KW as cash; codes 5–8 are neither.
        /// </summary>
        public static bool Przelew(object idRozrachunkiRodzaj)
        {
            long rodzaj = Utils.ToLong(idRozrachunkiRodzaj);
            return (rodzaj == BW || rodzaj == BP);
        }

        public static bool Gotowka(object idRozrachunkiRodzaj)
        {
            long rodzaj = Utils.ToLong(idRozrachunkiRodzaj);
            return (rodzaj == KW || rodzaj == KP);
        }

        public static bool Oplacony(object idRozrachunkiRodzaj)
        {
            long rodzaj = Utils.ToLong(idRozrachunkiRodzaj);
            return (rodzaj == OplaconyDokumentSprzedazy || rodzaj == OplaconyDokumentZakupu);
        }
    }

    public class Rozrachunki
    {
        public void DodajRozliczenie(long idNaglowek)
        {
            // The header row is loaded for editing, and every change below is saved by the single
            // Post near the end.
            DataRow naglowek = DataBase.Update("NAGLOWEK", idNaglowek);

            // An initial payment record is kept only when the document type allows partial
            // payment, WPLATA is nonzero and ZAPLACONO is false. Otherwise any existing one is
            // removed.
            if (Dokument.JestPlatnoscCzesciowa(naglowek["ID_DOKUMENT"]) && (Utils.ToDecimal(naglowek["WPLATA"]) != 0) && !Utils.ToBool(naglowek["ZAPLACONO"]))
            {
                // The lookup matches the ROZRACHUNKI row that a SPLATA row marked
                // WPLATA_POCZATKOWA links to this header, and the delegate fills that row's
                // fields.
                DataRow rozrachunki = DataFunctions.InsertUpdateIfExists("ROZRACHUNKI R LEFT OUTER JOIN SPLATA S ON S.ID_ROZRACHUNKI = R.ID_ROZRACHUNKI", "S.WPLATA_POCZATKOWA = TRUE AND R.ID_NAGLOWEK = " + idNaglowek.ToString(), delegate (DataRow rozrachunek)
                {
                    // A sale document gets KP and a purchase gets KW; a document that is neither
                    // leaves the kind untouched.
                    if (Dokument.Sprzedaz(naglowek["ID_DOKUMENT"]))
                    {
                        if (!Utils.ToBool(naglowek["ZAPLACONO"]))
                            rozrachunek["ID_ROZRACHUNKI_RODZAJ"] = RodzajeRozrachunkow.KP;
                        else
                            rozrachunek["ID_ROZRACHUNKI_RODZAJ"] = RodzajeRozrachunkow.OplaconyDokumentSprzedazy;
                    }
                    else if (Dokument.Zakup(naglowek["ID_DOKUMENT"]))
                    {
                        if (!Utils.ToBool(naglowek["ZAPLACONO"]))
                            rozrachunek["ID_ROZRACHUNKI_RODZAJ"] = RodzajeRozrachunkow.KW;
                        else
                            rozrachunek["ID_ROZRACHUNKI_RODZAJ"] = RodzajeRozrachunkow.OplaconyDokumentZakupu;
                    }

                    rozrachunek["ID_NAGLOWEK"] = idNaglowek;
                    rozrachunek["DATA"] = naglowek["DATA_SPRZEDAZY"];
                    // The number is assigned after the kind and DATA are set because NadajNumer
                    // reads both. The row's own id is passed so that, on an update, its current
                    // number is left out of the search for the highest number.
                    rozrachunek["NUMER"] = new Rozrachunki().NadajNumer(Utils.ToLong(rozrachunek["ID_ROZRACHUNKI"]), Utils.ToLong(rozrachunek["ID_ROZRACHUNKI_RODZAJ"]), Utils.ToDateTime(rozrachunek["DATA"]));
                    // Contractor fields come from the header's PLATNIK_* payer columns, and
                    // currency fields are copied unchanged.
                    rozrachunek["ID_KONTRAHENT"] = naglowek["ID_KONTRAHENT"];
                    rozrachunek["KONTRAHENT_NAZWA"] = naglowek["PLATNIK_NAZWA"];
                    rozrachunek["KONTRAHENT_ADRES"] = naglowek["PLATNIK_ADRES"];
                    rozrachunek["KONTRAHENT_KOD"] = naglowek["PLATNIK_KOD"];
                    rozrachunek["KONTRAHENT_MIEJSCOWOSC"] = naglowek["PLATNIK_MIEJSCOWOSC"];
                    rozrachunek["KONTRAHENT_NIP"] = naglowek["PLATNIK_NIP"];
                    rozrachunek["KONTRAHENT_KRAJ"] = naglowek["PLATNIK_KRAJ"];
                    rozrachunek["WALUTA_IDENTYFIKATOR"] = naglowek["WALUTA_IDENTYFIKATOR"];
                    rozrachunek["WALUTA_SYMBOL"] = naglowek["WALUTA_SYMBOL"];
                    rozrachunek["WALUTA_KURS"] = naglowek["WALUTA_KURS"];
                    rozrachunek["WALUTA_DATA"] = naglowek["WALUTA_DATA"];
                    rozrachunek["WALUTA_PRZELICZNIK"] = naglowek["WALUTA_PRZELICZNIK"];
                    rozrachunek["WALUTA_TABELA"] = naglowek["WALUTA_TABELA"];

                    // A sale puts the amount in PRZYCHOD and zeroes ROZCHOD, and a purchase does
                    // the reverse. For example, a sale with WPLATA 100 gives PRZYCHOD 100 and
                    // ROZCHOD 0.
                    if (Dokument.Sprzedaz(naglowek["ID_DOKUMENT"]))
                    {
                        if (!Utils.ToBool(naglowek["ZAPLACONO"]))
                        {
                            rozrachunek["PRZYCHOD"] = naglowek["WPLATA"];
                            rozrachunek["PRZYCHOD_PLN"] = naglowek["WPLATA_PLN"];
                        }
                        else
                        {
                            rozrachunek["PRZYCHOD"] = naglowek["DO_ZAPLATY"];
                            rozrachunek["PRZYCHOD_PLN"] = naglowek["DO_ZAPLATY_PLN"];
                        }

                        rozrachunek["ROZCHOD"] = 0;
                        rozrachunek["ROZCHOD_PLN"] = 0;
                    }
                    else if (Dokument.Zakup(naglowek["ID_DOKUMENT"]))
                    {
                        rozrachunek["PRZYCHOD"] = 0;
                        rozrachunek["PRZYCHOD_PLN"] = 0;

                        if (!Utils.ToBool(naglowek["ZAPLACONO"]))
                        {
                            rozrachunek["ROZCHOD"] = naglowek["WPLATA"];
                            rozrachunek["ROZCHOD_PLN"] = naglowek["WPLATA_PLN"];
                        }
                        else
                        {
                            rozrachunek["ROZCHOD"] = naglowek["DO_ZAPLATY"];
                            rozrachunek["ROZCHOD_PLN"] = naglowek["DO_ZAPLATY_PLN"];
                        }
                    }

                    // The initial record always counts as fully settled: SUMA_SPLAT equals WPLATA
                    // and nothing remains.
                    rozrachunek["SUMA_SPLAT"] = naglowek["WPLATA"];
                    rozrachunek["SUMA_SPLAT_PLN"] = naglowek["WPLATA_PLN"];
                    rozrachunek["POZOSTALO"] = 0;
                    rozrachunek["POZOSTALO_PLN"] = 0;
                    rozrachunek["ROZLICZONY"] = true;
                    rozrachunek["ZA_DOKUMENTY"] = true;
                });

                // The ROZRACHUNKI row is posted first, and the SPLATA row below then copies its
                // ID_ROZRACHUNKI, DATA and NUMER.
                DataBase.Post(rozrachunki);

                DataBase.Post(DataFunctions.InsertUpdateIfExists("SPLATA", "WPLATA_POCZATKOWA = TRUE AND ID_NAGLOWEK = " + idNaglowek.ToString(), delegate (DataRow splata)
                {
                    splata["ID_NAGLOWEK"] = idNaglowek;
                    splata["ID_ROZRACHUNKI"] = rozrachunki["ID_ROZRACHUNKI"];
                    splata["DATA"] = rozrachunki["DATA"];
                    splata["NUMER"] = rozrachunki["NUMER"];
                    if (!Utils.ToBool(naglowek["ZAPLACONO"]))
                    {
                        splata["KWOTA"] = naglowek["WPLATA"];
                        splata["KWOTA_PLN"] = naglowek["WPLATA_PLN"];
                    }
                    else
                    {
                        splata["KWOTA"] = naglowek["DO_ZAPLATY"];
                        splata["KWOTA_PLN"] = naglowek["DO_ZAPLATY_PLN"];
                    }
                    splata["WALUTA_KURS"] = naglowek["WALUTA_KURS"];
                    splata["WALUTA_PRZELICZNIK"] = naglowek["WALUTA_PRZELICZNIK"];
                    splata["WALUTA_TABELA"] = naglowek["WALUTA_TABELA"];
                    splata["WALUTA_DATA"] = naglowek["WALUTA_DATA"];
                    splata["WPLATA_POCZATKOWA"] = true;
                }));
            }
            else
            {
                // These amounts are provisional, since both branches of the ZAPLACONO block below
                // overwrite them.
                naglowek["KWOTA_ZAPLACONO"] = 0;
                naglowek["KWOTA_POZOSTALO"] = Utils.ToDecimal(naglowek["DO_ZAPLATY"]);
                naglowek["KWOTA_ZAPLACONO_PLN"] = 0;
                naglowek["KWOTA_POZOSTALO_PLN"] = Utils.ToDecimal(naglowek["DO_ZAPLATY_PLN"]);

                long idRozrachunki = Utils.ToLong(DataBase.SimpleSelect("ID_ROZRACHUNKI", "SPLATA", "WPLATA_POCZATKOWA = TRUE AND ID_NAGLOWEK = " + idNaglowek.ToString(), "", ""));
                // SPLATA rows are deleted before the ROZRACHUNKI row they point to.
                DataBase.Command("DELETE FROM SPLATA WHERE ID_ROZRACHUNKI = " + idRozrachunki.ToString());
                DataBase.Command("DELETE FROM ROZRACHUNKI WHERE ID_ROZRACHUNKI = " + idRozrachunki.ToString());
            }

            if (!Utils.ToBool(naglowek["ZAPLACONO"]))
            {
                // Paid totals are summed over all SPLATA rows of the header, rounded to 2 places.
                // For example, DO_ZAPLATY 500 with payments of 200 and 300 gives paid 500 and
                // remaining 0.
                DataRow splaty = DataBase.TopSelect("ROUND(SUM(KWOTA), 2) AS ZAPLACONO, ROUND(SUM(KWOTA_PLN), 2) AS ZAPLACONO_PLN", "SPLATA", "ID_NAGLOWEK = " + idNaglowek.ToString(), "", "");
                naglowek["KWOTA_ZAPLACONO"] = Utils.ToDecimal(splaty["ZAPLACONO"]);
                naglowek["KWOTA_POZOSTALO"] = Utils.ToDecimal(naglowek["DO_ZAPLATY"]) - Utils.ToDecimal(splaty["ZAPLACONO"]);
                naglowek["KWOTA_ZAPLACONO_PLN"] = Utils.ToDecimal(splaty["ZAPLACONO_PLN"]);
                naglowek["KWOTA_POZOSTALO_PLN"] = Utils.ToDecimal(naglowek["DO_ZAPLATY_PLN"]) - Utils.ToDecimal(splaty["ZAPLACONO_PLN"]);
                // A non-currency document is settled when KWOTA_POZOSTALO is exactly 0. A currency
                // document tests KWOTA_POZOSTALO, or KWOTA_POZOSTALO_PLN when PLN_NA_WALUTOWYCH is
                // set. Overpayment leaves a negative remainder and counts as unsettled: 500 owed
                // with 600 paid gives -100.
                naglowek["ROZLICZONY"] = (!Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && (Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"]) == 0)) || (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && (Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"]) == 0) && !Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"])) || (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && (Utils.ToDecimal(naglowek["KWOTA_POZOSTALO_PLN"]) == 0) && Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"]));

                if (Utils.ToBool(naglowek["ROZLICZONY"]))
                    naglowek["DATA_ROZLICZENIA"] = DataBase.SimpleSelect("MAX(DATA)", "SPLATA", "ID_NAGLOWEK = " + idNaglowek.ToString(), "", "");
                else
                    naglowek["DATA_ROZLICZENIA"] = DBNull.Value;
            }
            else
            {
                // A paid document counts as fully paid on its advance date for advance documents,
                // and on its issue date otherwise.
                naglowek["KWOTA_ZAPLACONO"] = Utils.ToDecimal(naglowek["DO_ZAPLATY"]);
                naglowek["KWOTA_POZOSTALO"] = 0;
                naglowek["KWOTA_ZAPLACONO_PLN"] = Utils.ToDecimal(naglowek["DO_ZAPLATY_PLN"]);
                naglowek["KWOTA_POZOSTALO_PLN"] = 0;

                if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
                    naglowek["DATA_ROZLICZENIA"] = naglowek["DATA_ZALICZKI"];
                else
                    naglowek["DATA_ROZLICZENIA"] = naglowek["DATA_WYSTAWIENIA"];

                naglowek["ROZLICZONY"] = true;
            }

            // RozliczKSeF and ZaksiegujVAT read ROZLICZONY and DATA_ROZLICZENIA, so they must run
            // after these are computed. ZaksiegujVAT only writes DATA_REJESTR, so it must run
            // before the Post that saves it.
            RozliczKSeF(naglowek);
            ZaksiegujVAT(naglowek);
            DataBase.Post(naglowek);

            // Automatic posting to Ksiegowanie runs only after the header is saved, and only when
            // Ksiegowanie/AutomatycznaKsiegowanie is true (default false).
            if (Settings.ReadBool("Ksiegowanie", "AutomatycznaKsiegowanie", false))
                Ksiegowanie.Zaksieguj(Utils.ToLong(naglowek["ID_NAGLOWEK"]));
        }

        public bool PrzeliczSplaty(long idNaglowek)
        {
            // The header is fetched with TopSelect and edited directly; ROZRACHUNKI and SPLATA
            // rows are not changed here.
            DataRow naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + idNaglowek.ToString(), "", "");

            naglowek.BeginEdit();
            if (Utils.ToBool(naglowek["ZAPLACONO"]))
            {
                naglowek["KWOTA_ZAPLACONO"] = naglowek["DO_ZAPLATY"];
                naglowek["KWOTA_POZOSTALO"] = 0;
                naglowek["KWOTA_ZAPLACONO_PLN"] = naglowek["DO_ZAPLATY_PLN"];
                naglowek["KWOTA_POZOSTALO_PLN"] = 0;
                naglowek["ROZLICZONY"] = true;
            }
            else
            {
                DataRow splaty = DataBase.TopSelect("ROUND(SUM(KWOTA), 2) AS SUMA, ROUND(SUM(KWOTA_PLN), 2) AS SUMA_PLN", "SPLATA", "ID_NAGLOWEK = " + idNaglowek.ToString(), "", "");
                naglowek["KWOTA_ZAPLACONO"] = splaty["SUMA"];
                naglowek["KWOTA_POZOSTALO"] = Utils.ToDecimal(naglowek["DO_ZAPLATY"]) - Utils.ToDecimal(splaty["SUMA"]);
                naglowek["KWOTA_ZAPLACONO_PLN"] = Utils.ToDecimal(splaty["SUMA_PLN"]);
                naglowek["KWOTA_POZOSTALO_PLN"] = Utils.ToDecimal(naglowek["DO_ZAPLATY_PLN"]) - Utils.ToDecimal(splaty["SUMA_PLN"]);
                // This uses the same settled rule as DodajRozliczenie, so the two methods agree
                // for the same payments.
                naglowek["ROZLICZONY"] = (!Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && (Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"]) == 0)) || (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && (Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"]) == 0) && !Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"])) || (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && (Utils.ToDecimal(naglowek["KWOTA_POZOSTALO_PLN"]) == 0) && Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"]));
            }

            // A paid document takes its advance or issue date, the same as in DodajRozliczenie.
            // Otherwise the settlement date is the latest repayment date.
            if (Utils.ToBool(naglowek["ZAPLACONO"]))
                naglowek["DATA_ROZLICZENIA"] = Dokument.Zaliczka(naglowek["ID_DOKUMENT"]) ? naglowek["DATA_ZALICZKI"] : naglowek["DATA_WYSTAWIENIA"];
            else if (Utils.ToBool(naglowek["ROZLICZONY"]))
                naglowek["DATA_ROZLICZENIA"] = DataBase.SimpleSelect("MAX(DATA)", "SPLATA", "ID_NAGLOWEK = " + idNaglowek.ToString(), "", "");
            else
                naglowek["DATA_ROZLICZENIA"] = DBNull.Value;

            // The same order is kept as in DodajRozliczenie: KSeF sync and DATA_REJESTR first,
            // then the Post.
            RozliczKSeF(naglowek);
            ZaksiegujVAT(naglowek);
            DataBase.Post(naglowek);

            if (Settings.ReadBool("Ksiegowanie", "AutomatycznaKsiegowanie", false))
                Ksiegowanie.Zaksieguj(Utils.ToLong(naglowek["ID_NAGLOWEK"]));

            // The method returns true while the paid amount is below the amount due, using the
            // same currency or PLN choice as ROZLICZONY. Magnitudes are compared, so a negative
            // DO_ZAPLATY of -200 with -150 paid gives 150 < 200, which is true. Exact payment or
            // overpayment gives false, and so does a ZAPLACONO header, because its paid amount
            // equals the amount due.
            return (!Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && (Math.Abs(Utils.ToDecimal(naglowek["KWOTA_ZAPLACONO"])) < Math.Abs(Utils.ToDecimal(naglowek["DO_ZAPLATY"])))) || (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && (Math.Abs(Utils.ToDecimal(naglowek["KWOTA_ZAPLACONO"])) < Math.Abs(Utils.ToDecimal(naglowek["DO_ZAPLATY"]))) && !Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"])) || (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && (Math.Abs(Utils.ToDecimal(naglowek["KWOTA_ZAPLACONO_PLN"])) < Math.Abs(Utils.ToDecimal(naglowek["DO_ZAPLATY_PLN"]))) && Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"]));
        }

        private void RozliczKSeF(DataRow naglowek)
        {
            // The _KSEF_DOCUMENT row is matched by KSEF_NUMBER against the header's
            // KSEF_REFERENCE_NUMBER. When nothing matches, nothing is written.
            DataRow ksefDocument = DataBase.TopSelect("*", "_KSEF_DOCUMENT", DataFunctions.WhereEquals("KSEF_NUMBER", naglowek["KSEF_REFERENCE_NUMBER"].ToString()), "", "");
            if (ksefDocument != null)
            {
                ksefDocument.BeginEdit();
                ksefDocument["PAID"] = naglowek["ROZLICZONY"];
                ksefDocument["DATE_PAID"] = naglowek["DATA_ROZLICZENIA"];
                DataBase.Post(ksefDocument);
            }
        }
        private void ZaksiegujVAT(DataRow naglowek)
        {
            // Under MetodaKasowaVAT, the VAT register date follows settlement and is null until
            // the document is settled. Otherwise it is DATA_ZALICZKI for advance documents and
            // DATA_SPRZEDAZY for the rest.
            if (Dokument.MetodaKasowaVAT(naglowek["ID_DOKUMENT"]))
            {
                if (Utils.ToBool(naglowek["ROZLICZONY"]))
                    naglowek["DATA_REJESTR"] = naglowek["DATA_ROZLICZENIA"];
                else
                    naglowek["DATA_REJESTR"] = DBNull.Value;
            }
            else
            {
                if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
                    naglowek["DATA_REJESTR"] = naglowek["DATA_ZALICZKI"];
                else
                    naglowek["DATA_REJESTR"] = naglowek["DATA_SPRZEDAZY"];
            }
        }
        public string NadajNumer(long idRozrachunki, long idRozrachunkiRodzaj, DateTime data)
        {
            // Transfers (BP, BW) get an empty number.
            if (RodzajeRozrachunkow.Przelew(idRozrachunkiRodzaj))
                return "";

            // When no other row of this kind exists, the user chooses the starting number in
            // EditorWyborNumeracjiRozrachunkow, and its Rozrachunki.Numer field is returned as is.
            if (DataFunctions.Count("ROZRACHUNKI", "ID_ROZRACHUNKI <> " + idRozrachunki.ToString() + " AND ID_ROZRACHUNKI_RODZAJ = " + idRozrachunkiRodzaj.ToString()) == 0)
            {
                EditorWyborNumeracjiRozrachunkow editor = new EditorWyborNumeracjiRozrachunkow(idRozrachunkiRodzaj);

                Controller.Update(editor, 0);
                return editor["Rozrachunki.Numer"].AsString;
            }

            // Under Miesieczna, only rows from the same month and year are searched; otherwise
            // rows from the whole year.
            Int32 numeracja = Settings.ReadInt("Rozrachunki", "Numeracja");

            string prefix;
            // Only Wplata kinds use PrzedrostekKP; every other kind uses PrzedrostekKW.
            if (RodzajeRozrachunkow.Wplata(idRozrachunkiRodzaj))
                prefix = Settings.ReadString("Rozrachunki", "PrzedrostekKP");
            else
                prefix = Settings.ReadString("Rozrachunki", "PrzedrostekKW");

            DataTable rozrachunki;
            if (numeracja == RodzajNumeracji.Miesieczna)
            {
                rozrachunki = DataBase.Select("NUMER", "ROZRACHUNKI", "ID_ROZRACHUNKI <> " + idRozrachunki.ToString() + " AND ID_ROZRACHUNKI_RODZAJ = " + idRozrachunkiRodzaj.ToString() + " AND YEAR(DATA) = " + data.Year.ToString() + " AND MONTH(DATA) = " + data.Month.ToString(), "", "", 0, 0);
            }
            else
            {
                rozrachunki = DataBase.Select("NUMER", "ROZRACHUNKI", "ID_ROZRACHUNKI <> " + idRozrachunki.ToString() + " AND ID_ROZRACHUNKI_RODZAJ = " + idRozrachunkiRodzaj.ToString() + " AND YEAR(DATA) = " + data.Year.ToString(), "", "", 0, 0);
            }

            Int32 numer = 0;
            // Numbers without "/" are skipped. For the rest, the prefix is removed and the text
            // before the first "/" is parsed. For example, "KP 7 / 3 / …" with prefix "KP" leaves
            // " 7 ", which gives 7, and the highest such value is kept.
            foreach (DataRow rozrachunek in rozrachunki.Rows)
            {
                string numerRozrachunku = rozrachunek["NUMER"].ToString();
                if (numerRozrachunku.IndexOf("/") >= 0)
                {
                    if (!string.IsNullOrEmpty(prefix))
                        numerRozrachunku = numerRozrachunku.Replace(prefix, "");
                    numerRozrachunku = numerRozrachunku.Substring(0, numerRozrachunku.IndexOf("/"));
                    Int32 value = Utils.ToInt(numerRozrachunku);

                    if (value > numer)
                        numer = value;
                }
            }

            // The new number is the highest found plus 1, formatted "prefix N / month / year"
            // under monthly numbering or "prefix N / year" otherwise. With a highest number of 7
            // in March, the result is "KP 8 / 3 / " followed by the year.
            prefix = prefix + " " + (numer = numer + 1).ToString();
            if (numeracja == RodzajNumeracji.Miesieczna)
                prefix = prefix + " / " + data.Month.ToString();

            prefix = prefix + " / " + data.Year.ToString();

            return prefix;
        }
    }
}
