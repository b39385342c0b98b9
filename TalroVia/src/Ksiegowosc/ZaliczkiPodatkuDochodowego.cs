/*
 * Computes the fields of a PODATEK_DOCHODOWY record held in an Editor, with one path for KSIEGA
 * data (WyliczKsiega, then ObliczPodatekKsiega) and one for RYCZALT data (WyliczRyczalt, then
 * ObliczPodatekRyczalt). Each Wylicz method first normalizes the period with UstawOkres and
 * UstawZera. It then sums ledger rows, ZUS or SKLADKA_ZUS contributions, earlier PODATEK_DOCHODOWY
 * records and year-keyed settings, scales them by the WLASCICIEL share and writes them into editor
 * fields. Last, it calls its Oblicz method, which reads those fields back to derive
 * PODSTAWA_OPODATKOWANIA and KWOTA. Per-owner columns override global Settings only when more than
 * one WLASCICIEL row exists, and many lookups check that their table or column is present first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    internal static class ZaliczkiPodatkuDochodowego
    {
        /// <summary>
        /// Values compared against the Ksiega/RodzajPodatku setting or the RODZAJ_PODATKU column.
        /// Only a match with PodatekProgresywny counts as progressive, so any other stored number
        /// takes the linear path.
        /// </summary>
        private const int PodatekProgresywny = 0;
        private const int PodatekLiniowy = 1;

        /// <summary>
        /// Editor fields that UstawZera rewrites before each calculation, so every amount the
        /// Oblicz methods read has already been passed through AsDecimal.
        /// </summary>
        private static readonly string[] PolaPodatku = new string[] {
            "PRZYCHOD", "KOSZTY", "STRATA", "DOCHOD", "PODSTAWA_UJEMNA",
            "SKLADKI_ZUS", "ODLICZENIE_ZUS", "ZDROWOTNE_KOSZTY", "PODSTAWA_OPODATKOWANIA",
            "ULGA_DLA_KLASY_SREDNIEJ", "ODLICZENIE_ZDROWOTNEJ", "SUMA_ZALICZEK",
            "INNE_ODLICZENIA", "SUMA_ODLICZEN", "DOCHOD_NETTO", "KWOTA",
            "PRZENIESIENIE_PODSTAWY_Z_POPRZEDNIEGO", "PRZENIESIENIE_Z_POPRZEDNIEGO",
            "PRZENIESIENIE_PODSTAWY_NA_NASTEPNY", "PRZENIESIENIE_NA_NASTEPNY" };

        /// <summary>
        /// Returns 0 when the WLASCICIEL table is absent from the DataSet. Callers treat 0 as "no
        /// shares" (share 1) and a count above 1 as the signal to filter or read settings per
        /// owner.
        /// </summary>
        internal static int IloscWlascicieli()
        {
            if (!TabelaIstnieje("WLASCICIEL"))
                return 0;
            return Utils.ToInt(DataFunctions.Count("WLASCICIEL", ""));
        }

        /// <summary>
        /// The id stored in the Ksiega/Wlasciciel setting is returned only if that WLASCICIEL row
        /// still exists. Otherwise the query orders owners by UDZIALY descending, then by
        /// ID_WLASCICIEL, so the owner with the largest share, lowest id first on ties, is the
        /// fallback.
        /// </summary>
        internal static long DomyslnyWlasciciel()
        {
            if (!TabelaIstnieje("WLASCICIEL"))
                return 0;

            long idWlasciciela = Settings.ReadLong("Ksiega", "Wlasciciel", 0);
            if (idWlasciciela > 0 && DataBase.TopSelect("*", "WLASCICIEL", String.Format("ID_WLASCICIEL = {0}", idWlasciciela), "", "") != null)
                return idWlasciciela;

            return Utils.ToLong(DataBase.SimpleSelect("ID_WLASCICIEL", "WLASCICIEL", "", "UDZIALY DESC, ID_WLASCICIEL", ""));
        }

        /// <summary>
        /// Returns an empty string for a non-positive id or a missing table, without querying.
        /// </summary>
        internal static string NazwaWlasciciela(long idWlasciciel)
        {
            if (idWlasciciel <= 0 || !TabelaIstnieje("WLASCICIEL"))
                return "";

            return Utils.ToString(DataBase.SimpleSelect("NAZWISKOIMIE", "WLASCICIEL", String.Format("ID_WLASCICIEL = {0}", idWlasciciel), "", ""));
        }

        /// <summary>
        /// Casts the stored integer straight to OkresKsiegowy with default 0. Every period helper
        /// below branches on this value, so changing the setting changes how ROK/MIESIAC/KWARTAL
        /// are read.
        /// </summary>
        internal static OkresKsiegowy RodzajOkresu()
        {
            return (OkresKsiegowy)Settings.ReadInt("Ksiega", "Rodzaj", 0);
        }

        /// <summary>
        /// In quarterly mode the quarter is clamped to 1..4 and mapped to its first month: kwartal
        /// 3 gives 3*3-2 = 7, so July 1. In monthly mode the month is clamped to 1..12, so 0
        /// becomes January.
        /// </summary>
        internal static DateTime PoczatekOkresu(int rok, int miesiac, int kwartal)
        {
            if (RodzajOkresu() == OkresKsiegowy.Kwartalny)
                return new DateTime(rok, Math.Max(1, Math.Min(4, kwartal)) * 3 - 2, 1);

            return new DateTime(rok, Math.Max(1, Math.Min(12, miesiac)), 1);
        }

        /// <summary>
        /// Adds the period length to the start and steps back one day. Example: quarterly start
        /// July 1 gives October 1 minus one day, so September 30. Monthly February 2024 gives
        /// February 29.
        /// </summary>
        internal static DateTime KoniecOkresu(int rok, int miesiac, int kwartal)
        {
            DateTime poczatek = PoczatekOkresu(rok, miesiac, kwartal);
            if (RodzajOkresu() == OkresKsiegowy.Kwartalny)
                return poczatek.AddMonths(3).AddDays(-1);

            return poczatek.AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// Returns the last month of the clamped quarter in quarterly mode (kwartal 2 gives 6),
        /// else the clamped month.
        /// </summary>
        internal static int MiesiacDlaOkresu(int miesiac, int kwartal)
        {
            if (RodzajOkresu() == OkresKsiegowy.Kwartalny)
                return Math.Max(1, Math.Min(4, kwartal)) * 3;

            return Math.Max(1, Math.Min(12, miesiac));
        }

        /// <summary>
        /// Proposes the next period to calculate. The date source is the day after the latest
        /// stored OKRES_DO, or today when there is none. It moves forward to the latest sales date
        /// if that is later. Example: last OKRES_DO 2023-03-31 and MAX(DATA_UJECIA) 2023-05-14 give
        /// 2023-05-14, so MIESIAC 5 and KWARTAL from MonthToQuarter(5).
        /// </summary>
        internal static void UstawDomyslnyOkres(Editor editor, RodzajZaliczkiPodatkowej rodzaj)
        {
            string tabelaSprzedazy = rodzaj == RodzajZaliczkiPodatkowej.Ksiega ? "KSIEGA" : "RYCZALT";
            string polaDaty = rodzaj == RodzajZaliczkiPodatkowej.Ksiega ? "DATA_UJECIA" : "DATA_PRZYCHODU";
            long idWlasciciel = editor["ID_WLASCICIEL"].AsLong;
            // Stored periods are filtered by owner only when several owners exist and one is
            // selected. The sales-date lookup below is never filtered by owner.
            string warunekWlasciciela = IloscWlascicieli() > 1 && idWlasciciel > 0 ? String.Format("ID_WLASCICIEL = {0}", idWlasciciel) : "";
            DateTime? maxOkres = Data(DataBase.SimpleSelect("MAX(OKRES_DO)", "PODATEK_DOCHODOWY", warunekWlasciciela, "", ""));
            DateTime? maxSprzedaz = TabelaIstnieje(tabelaSprzedazy) ? Data(DataBase.SimpleSelect("MAX(" + polaDaty + ")", tabelaSprzedazy, "", "", "")) : null;
            DateTime dataOd = maxOkres.HasValue ? maxOkres.Value.AddDays(1) : DateTime.Now.Date;
            if (maxSprzedaz.HasValue && maxSprzedaz.Value > dataOd)
                dataOd = maxSprzedaz.Value;

            int rok = dataOd.Year;
            int miesiac = dataOd.Month;
            int kwartal = Utils.MonthToQuarter(miesiac);
            Ustaw(editor, "ROK", rok);
            Ustaw(editor, "MIESIAC", miesiac);
            Ustaw(editor, "KWARTAL", kwartal);
            // UstawOkres turns the ROK/MIESIAC/KWARTAL just written into OKRES_OD, OKRES_DO and
            // DATA_WPLATY. Without this call those date fields would keep their old values.
            UstawOkres(editor);
        }

        /// <summary>
        /// Reads ROK, MIESIAC and KWARTAL before overwriting them. ROK 0 falls back to the current
        /// year. All three are then rewritten from the end date, so in quarterly mode MIESIAC
        /// becomes the quarter's last month and in monthly mode KWARTAL follows the month.
        /// </summary>
        internal static void UstawOkres(Editor editor)
        {
            int rok = editor["ROK"].AsInt > 0 ? editor["ROK"].AsInt : DateTime.Now.Year;
            int miesiac = editor["MIESIAC"].AsInt;
            int kwartal = editor["KWARTAL"].AsInt;
            DateTime od = PoczatekOkresu(rok, miesiac, kwartal);
            DateTime doData = KoniecOkresu(rok, miesiac, kwartal);
            Ustaw(editor, "ROK", doData.Year);
            Ustaw(editor, "MIESIAC", doData.Month);
            Ustaw(editor, "KWARTAL", Utils.MonthToQuarter(doData.Month));
            Ustaw(editor, "OKRES_OD", od);
            Ustaw(editor, "OKRES_DO", doData);
            // Always the 20th of the month after OKRES_DO. Example: an end of 2023-12-31 gives
            // 2024-01-20, because AddMonths carries the year over.
            Ustaw(editor, "DATA_WPLATY", new DateTime(doData.AddMonths(1).Year, doData.AddMonths(1).Month, 20));
        }

        /// <summary>
        /// Fills the KSIEGA fields cumulatively from January of OKRES_DO's year, not just for the
        /// period itself, then hands off to ObliczPodatekKsiega. Already paid advances for earlier
        /// months reach SUMA_ZALICZEK, so the computed KWOTA covers only what remains for the year
        /// so far.
        /// </summary>
        internal static void WyliczKsiega(Editor editor)
        {
            UstawOkres(editor);
            UstawZera(editor);
            DateTime okresOd = editor["OKRES_OD"].AsDateTime;
            DateTime okresDo = editor["OKRES_DO"].AsDateTime;
            long idWlasciciel = editor["ID_WLASCICIEL"].AsLong;
            decimal udzial = UdzialWlasciciela(idWlasciciel);
            bool zusOdPodatku = Settings.ReadBool("Ksiega", "ZusOdPodatku", false);

            decimal przychod = 0;
            decimal koszty = 0;
            if (TabelaIstnieje("KSIEGA"))
            {
                // Year-to-date totals of non-inventory rows from January through OKRES_DO's month.
                // Each row is rounded to 2 places before summing, so the total matches the sum of
                // the displayed amounts.
                DataRow wKsiedze = DataBase.TopSelect("SUM(ROUND(RAZEM_PRZYCHOD, 2)) AS PRZYCHOD, SUM(ROUND(ZAKUP, 2)) AS ZAKUP, SUM(ROUND(ZAKUP_KOSZTY, 2)) AS ZAKUP_KOSZTY, SUM(ROUND(RAZEM_WYDATKI, 2)) AS WYDATKI_RAZEM, SUM(ROUND(BADANIA_KOSZT, 2)) AS BADANIA_KOSZT", "KSIEGA", String.Format("INWENTARYZACJA = FALSE AND YEAR(DATA_UJECIA) = {0} AND MONTH(DATA_UJECIA) <= {1}", okresDo.Year, okresDo.Month), "", "");
                przychod = Wartosc(wKsiedze, "PRZYCHOD") + UstawienieRoczne("Ksiega", okresDo.Year, "WartoscSprzedanychTowarowUslug") + UstawienieRoczne("Ksiega", okresDo.Year, "PozostalePrzychody");

                // Opening stock is the earliest SpisZNatury inventory row in January, ordered by
                // DATA then ID_KSIEGA.
                DataRow spisPocz = DataBase.TopSelect("ZAKUP", "KSIEGA", String.Format("YEAR(DATA_UJECIA) = {0} AND MONTH(DATA_UJECIA) = 1 AND INWENTARYZACJA = TRUE AND RODZAJ_ZDARZENIA = {1}", okresDo.Year, RodzajZdarzenia.SpisZNatury), "DATA, ID_KSIEGA", "");
                // Closing stock is the latest inventory row of any RODZAJ_ZDARZENIA up to
                // OKRES_DO's month. If the January opening row is the only one, it is selected
                // here too, and the two cancel in koszty.
                DataRow spisKon = DataBase.TopSelect("ZAKUP", "KSIEGA", String.Format("YEAR(DATA_UJECIA) = {0} AND MONTH(DATA_UJECIA) <= {1} AND INWENTARYZACJA = TRUE", okresDo.Year, okresDo.Month), "DATA DESC, ID_KSIEGA DESC", "");
                koszty = Wartosc(spisPocz, "ZAKUP") + Wartosc(wKsiedze, "ZAKUP") + Wartosc(wKsiedze, "ZAKUP_KOSZTY") + Wartosc(wKsiedze, "WYDATKI_RAZEM") + Wartosc(wKsiedze, "BADANIA_KOSZT") - Wartosc(spisKon, "ZAKUP") + UstawienieRoczne("Ksiega", okresDo.Year, "ZakupTowarowHandlowychMaterialowWgCenZakupu") + UstawienieRoczne("Ksiega", okresDo.Year, "KosztyUboczneZakupu") + UstawienieRoczne("Ksiega", okresDo.Year, "WynagrodzeniaGotowceNaturze") + UstawienieRoczne("Ksiega", okresDo.Year, "PozostaleWydatki");
            }

            // The share is applied after summing and rounded away from zero. Example: 12345.67 ×
            // 0.5 = 6172.835, which becomes 6172.84.
            przychod = Round2(przychod * udzial);
            koszty = Round2(koszty * udzial);
            decimal dochod = przychod - koszty;
            // For January this is last year's negative result; for later months it is the STRATA
            // stored on the latest earlier record of the year (see StrataZLat).
            decimal strata = StrataZLat(editor, okresOd, idWlasciciel, udzial);
            Skladki skladki = SkladkiPIT(okresOd, okresDo, idWlasciciel, udzial);
            // editor.Id is excluded so a record being recalculated never counts its own KWOTA as
            // already paid.
            decimal sumaZaliczek = SumaZaplaconychZaliczek(okresDo, idWlasciciel, editor.Id);

            Ustaw(editor, "PRZYCHOD", przychod);
            Ustaw(editor, "KOSZTY", koszty);
            // A negative result is split off rather than kept signed. Example: dochod -500 gives
            // DOCHOD 0 and PODSTAWA_UJEMNA 500.
            Ustaw(editor, "DOCHOD", dochod > 0 ? dochod : 0);
            Ustaw(editor, "PODSTAWA_UJEMNA", dochod < 0 ? -dochod : 0);
            Ustaw(editor, "STRATA", strata);
            Ustaw(editor, "SUMA_ZALICZEK", sumaZaliczek);
            // Both health fields are written as 0 when the ZUS/Zdrowotne setting is off, so
            // ObliczPodatekKsiega needs no separate check.
            Ustaw(editor, "ODLICZENIE_ZDROWOTNEJ", Settings.ReadBool("ZUS", "Zdrowotne", true) ? skladki.ZdrowotneOdliczenie : 0);
            Ustaw(editor, "ZDROWOTNE_KOSZTY", Settings.ReadBool("ZUS", "Zdrowotne", true) ? skladki.ZdrowotneKoszty : 0);
            // The social contributions go into exactly one of SKLADKI_ZUS or ODLICZENIE_ZUS,
            // chosen by ZusOdPodatku. ObliczPodatekKsiega reads only the field that matches the
            // same setting, so the amount is subtracted from the base once either way.
            if (zusOdPodatku)
            {
                Ustaw(editor, "SKLADKI_ZUS", skladki.Spoleczne);
                Ustaw(editor, "ODLICZENIE_ZUS", 0);
            }
            else
            {
                Ustaw(editor, "SKLADKI_ZUS", 0);
                Ustaw(editor, "ODLICZENIE_ZUS", skladki.Spoleczne);
            }

            ObliczPodatekKsiega(editor);
        }

        /// <summary>
        /// Works only from the editor fields, so it can be rerun after a user edits amounts without
        /// requerying the ledger. Example: PRZYCHOD 50000, KOSZTY 20000, STRATA 1000, ZUS 3000 and
        /// no health costs give a base of 26000.
        /// </summary>
        internal static void ObliczPodatekKsiega(Editor editor)
        {
            DateTime okresDo = editor["OKRES_DO"].AsDateTime;
            long idWlasciciel = editor["ID_WLASCICIEL"].AsLong;
            bool progresywny = CzyPodatekProgresywny(idWlasciciel);
            bool kwotaWolna = CzyKwotaWolna(idWlasciciel);
            bool emeryt = CzyEmeryt(idWlasciciel, false);
            bool zusOdPodatku = Settings.ReadBool("Ksiega", "ZusOdPodatku", false);
            decimal przychod = editor["PRZYCHOD"].AsDecimal;
            decimal koszty = editor["KOSZTY"].AsDecimal;
            decimal strata = editor["STRATA"].AsDecimal;
            // Each contribution field is read only when it matches the current ZusOdPodatku value,
            // so a stale value left in the other field is ignored.
            decimal skladkiZus = zusOdPodatku ? editor["SKLADKI_ZUS"].AsDecimal : 0;
            decimal odliczenieZus = zusOdPodatku ? 0 : editor["ODLICZENIE_ZUS"].AsDecimal;
            decimal kosztyZdrowotne = editor["ZDROWOTNE_KOSZTY"].AsDecimal;
            decimal podstawa = Round0(przychod - koszty - strata - skladkiZus - odliczenieZus - kosztyZdrowotne);
            if (podstawa < 0)
                podstawa = 0;
            Ustaw(editor, "PODSTAWA_OPODATKOWANIA", podstawa);

            decimal ulgaKlSrednia = 0;
            // Applies only on the progressive path, with the setting on and OKRES_DO in 2022
            // before July. Example: a base of 80000 gives (5344 - 4566) / 0.17 = 4576.47, and the
            // new base is Round0(75423.53) = 75424.
            if (progresywny && Settings.ReadBool("Ksiega", "UlgaDlaKlasySredniej", true) && editor["OKRES_DO"].AsDateTime.Year == 2022 && editor["OKRES_DO"].AsDateTime.Month < 7)
            {
                if (podstawa >= 68412 && podstawa <= 102588)
                    ulgaKlSrednia = Round2(((podstawa * (decimal)0.0668) - (decimal)4566) / (decimal)0.17);
                else if (podstawa > 102588 && podstawa <= 133692)
                    ulgaKlSrednia = Round2(((podstawa * (decimal)-0.0735) + (decimal)9829) / (decimal)0.17);

                podstawa = Round0(podstawa - ulgaKlSrednia);
                if (podstawa < 0)
                    podstawa = 0;
                Ustaw(editor, "PODSTAWA_OPODATKOWANIA", podstawa);
            }
            Ustaw(editor, "ULGA_DLA_KLASY_SREDNIEJ", ulgaKlSrednia);

            // The total includes SUMA_ZALICZEK, so the cumulative tax minus this total is what is
            // still due for the current period.
            decimal sumaOdliczen = editor["ODLICZENIE_ZDROWOTNEJ"].AsDecimal + editor["SUMA_ZALICZEK"].AsDecimal + editor["INNE_ODLICZENIA"].AsDecimal;
            Ustaw(editor, "SUMA_ODLICZEN", sumaOdliczen);
            decimal podatek = progresywny ?
                PodatekProgresywnyNarastajaco(podstawa, sumaOdliczen, okresDo, kwotaWolna, emeryt) :
                PodatekLiniowyNarastajaco(podstawa, sumaOdliczen, emeryt);
            // A negative result, meaning more already paid or deducted than owed, yields KWOTA 0
            // rather than a refund; otherwise the amount is rounded to whole units.
            decimal kwota = podatek > 0 ? Round0(podatek) : 0;
            Ustaw(editor, "KWOTA", kwota);
            Ustaw(editor, "DOCHOD_NETTO", Math.Max(0, przychod - koszty - kwota));
        }

        /// <summary>
        /// Unlike the KSIEGA path, PRZYCHOD here covers only the months of the period itself. The
        /// social contributions are stored in KOSZTY, and earlier periods reach the result only
        /// through the carried-over PRZENIESIENIE fields.
        /// </summary>
        internal static void WyliczRyczalt(Editor editor)
        {
            UstawOkres(editor);
            UstawZera(editor);
            DateTime okresOd = editor["OKRES_OD"].AsDateTime;
            DateTime okresDo = editor["OKRES_DO"].AsDateTime;
            long idWlasciciel = editor["ID_WLASCICIEL"].AsLong;
            decimal udzial = UdzialWlasciciela(idWlasciciel);
            // The rate breakdown is kept in memory and passed straight to ObliczPodatekRyczalt,
            // since the editor stores only the total.
            PrzychodyRyczaltu przychody = PrzychodyRyczaltuZaOkres(okresOd, okresDo, udzial);
            Skladki skladki = SkladkiRyczalt(okresOd, okresDo, idWlasciciel, udzial);

            Ustaw(editor, "PRZYCHOD", przychody.Razem);
            Ustaw(editor, "KOSZTY", skladki.Spoleczne);
            Ustaw(editor, "ODLICZENIE_ZDROWOTNEJ", Settings.ReadBool("ZUS", "Zdrowotne", true) ? skladki.ZdrowotneOdliczenie : 0);
            Ustaw(editor, "ZDROWOTNE_KOSZTY", Settings.ReadBool("ZUS", "Zdrowotne", true) ? skladki.ZdrowotneKoszty : 0);

            // Carry-over comes from the most recent paid record of the same owner and year that
            // started in an earlier month. With the setting off, both fields keep the values
            // UstawZera left.
            if (Settings.ReadBool("Ryczalt", "UwzglednijPrzeniesienie", true))
            {
                string warunek = String.Format("ZAPLACONY = TRUE AND YEAR(OKRES_OD) = {0} AND MONTH(OKRES_OD) < {1} AND ID_WLASCICIEL = {2}", okresOd.Year, okresOd.Month, idWlasciciel);
                Ustaw(editor, "PRZENIESIENIE_Z_POPRZEDNIEGO", Wartosc(DataBase.SimpleSelect("PRZENIESIENIE_NA_NASTEPNY", "PODATEK_DOCHODOWY", warunek, "OKRES_OD DESC", "")));
                Ustaw(editor, "PRZENIESIENIE_PODSTAWY_Z_POPRZEDNIEGO", Wartosc(DataBase.SimpleSelect("PRZENIESIENIE_PODSTAWY_NA_NASTEPNY", "PODATEK_DOCHODOWY", warunek, "OKRES_OD DESC", "")));
            }

            ObliczPodatekRyczalt(editor, przychody);
        }

        /// <summary>
        /// Example: PRZYCHOD 20000, KOSZTY 4000, no health costs and no carried base give podstawa
        /// 16000. The tax is then weighted by rate shares in PodatekRyczaltowy, and any carried tax
        /// is subtracted before rounding.
        /// </summary>
        internal static void ObliczPodatekRyczalt(Editor editor, PrzychodyRyczaltu przychody)
        {
            DateTime okresOd = editor["OKRES_OD"].AsDateTime;
            DateTime okresDo = editor["OKRES_DO"].AsDateTime;
            decimal podstawa = editor["PRZYCHOD"].AsDecimal - editor["KOSZTY"].AsDecimal - editor["ZDROWOTNE_KOSZTY"].AsDecimal - editor["PRZENIESIENIE_PODSTAWY_Z_POPRZEDNIEGO"].AsDecimal;
            // The EMERYT_RYCZALT reduction of 85528 is applied only for a period starting in
            // January with OKRES_DO in 2022 or later, and before rounding, so it can drive
            // podstawa negative and into the base carry-over below.
            if (CzyEmeryt(editor["ID_WLASCICIEL"].AsLong, true) && okresOd.Month == 1 && okresDo.Year >= 2022)
                podstawa -= 85528;
            decimal podstawaOpodatkowania = Round0(podstawa);
            if (podstawaOpodatkowania < 0)
                podstawaOpodatkowania = 0;
            Ustaw(editor, "PODSTAWA_OPODATKOWANIA", podstawaOpodatkowania);

            decimal podatek = PodatekRyczaltowy(podstawaOpodatkowania, przychody);
            // With health deduction on, the tax is rounded to 2 places first and then reduced, so
            // it can go negative and produce a carry-over.
            if (Settings.ReadBool("ZUS", "Zdrowotne", true))
                podatek = Round2(podatek) - editor["ODLICZENIE_ZDROWOTNEJ"].AsDecimal;

            // Example: tax 120 and 200 carried in give zaplata -80, so KWOTA 0 and 80 carried to
            // the next period when carry-over is enabled.
            decimal zaplata = podatek - editor["PRZENIESIENIE_Z_POPRZEDNIEGO"].AsDecimal;
            decimal kwota = Round0(zaplata);
            if (kwota > 0)
            {
                Ustaw(editor, "KWOTA", kwota);
                Ustaw(editor, "PRZENIESIENIE_NA_NASTEPNY", 0);
            }
            else
            {
                Ustaw(editor, "KWOTA", 0);
                Ustaw(editor, "PRZENIESIENIE_NA_NASTEPNY", Settings.ReadBool("Ryczalt", "UwzglednijPrzeniesienie", true) ? -zaplata : 0);
            }

            // Uses the unrounded, unfloored podstawa. Example: -1500 gives
            // PRZENIESIENIE_PODSTAWY_NA_NASTEPNY 1500 for the next period to subtract.
            if (podstawa < 0)
            {
                Ustaw(editor, "PRZENIESIENIE_PODSTAWY_NA_NASTEPNY", -podstawa);
                Ustaw(editor, "PODSTAWA_OPODATKOWANIA", 0);
            }
            else
                Ustaw(editor, "PRZENIESIENIE_PODSTAWY_NA_NASTEPNY", 0);
        }

        /// <summary>
        /// Two records clash when the year and month of both ends and the owner all match. An
        /// unsaved record (Id 0 or less) is compared against all rows; a saved one excludes its own
        /// id.
        /// </summary>
        internal static bool DuplikatOkresu(Editor editor)
        {
            DateTime okresOd = editor["OKRES_OD"].AsDateTime;
            DateTime okresDo = editor["OKRES_DO"].AsDateTime;
            long idWlasciciel = editor["ID_WLASCICIEL"].AsLong;
            string warunek = String.Format("YEAR(OKRES_OD) = {0} AND MONTH(OKRES_OD) = {1} AND YEAR(OKRES_DO) = {2} AND MONTH(OKRES_DO) = {3} AND ID_WLASCICIEL = {4}", okresOd.Year, okresOd.Month, okresDo.Year, okresDo.Month, idWlasciciel);
            if (editor.Id > 0)
                warunek = DataFunctions.And(warunek, String.Format("ID_PODATEK_DOCHODOWY <> {0}", editor.Id));

            return DataBase.TopSelect("*", "PODATEK_DOCHODOWY", warunek, "", "") != null;
        }

        /// <summary>
        /// Checks closure of the quarter or month that contains OKRES_DO, in the mode set by
        /// RodzajOkresu. The result is true when that period is not closed.
        /// </summary>
        internal static bool OkresPodatkuOtwarty(Editor editor)
        {
            DateTime okresDo = editor["OKRES_DO"].AsDateTime;
            Okresy okresy = new Okresy();
            if (RodzajOkresu() == OkresKsiegowy.Kwartalny)
                return !okresy.KwartalZamkniety(1, okresDo.Year, Utils.MonthToQuarter(okresDo.Month));

            return !okresy.MiesiacZamkniety(1, okresDo.Year, okresDo.Month);
        }

        /// <summary>
        /// Builds a label from OKRES_OD, e.g. the quarter string from ToQuarterString followed by
        /// the year, or the month name and year.
        /// </summary>
        internal static string OkresOpis(Editor editor)
        {
            DateTime okresOd = editor["OKRES_OD"].AsDateTime;
            if (RodzajOkresu() == OkresKsiegowy.Kwartalny)
                return String.Format("{0} {1}", Utils.ToQuarterString(Utils.MonthToQuarter(okresOd.Month)), okresOd.Year);

            return String.Format("{0} {1}", Utils.ToMonthString(okresOd.Month), okresOd.Year);
        }

        /// <summary>
        /// The owner filter is added only when several owners exist and one is selected, matching
        /// the rule in UstawDomyslnyOkres.
        /// </summary>
        internal static string WarunekRoku(int rok, long idWlasciciel)
        {
            string warunek = String.Format("YEAR(OKRES_OD) = {0}", rok);
            if (IloscWlascicieli() > 1 && idWlasciciel > 0)
                warunek = DataFunctions.And(warunek, String.Format("ID_WLASCICIEL = {0}", idWlasciciel));

            return warunek;
        }

        /// <summary>
        /// Returns a positive amount or 0. For months after January it reuses the STRATA stored on
        /// the latest earlier record of the year. In January it rebuilds last year's result from
        /// KSIEGA rows plus year-keyed settings, scaled by udzial, and returns its negation when
        /// negative. Example: -3000 gives 3000.
        /// </summary>
        private static decimal StrataZLat(Editor editor, DateTime okresOd, long idWlasciciel, decimal udzial)
        {
            if (okresOd.Month != 1)
                return Wartosc(DataBase.SimpleSelect("STRATA", "PODATEK_DOCHODOWY", String.Format("ID_WLASCICIEL = {0} AND YEAR(OKRES_OD) = {1} AND MONTH(OKRES_OD) < {2}", idWlasciciel, okresOd.Year, okresOd.Month), "MONTH(OKRES_OD) DESC", ""));

            decimal strata = DochodRocznyKsiega(okresOd.Year - 1, udzial);
            strata += (UstawienieRoczne("Ksiega", okresOd.Year - 1, "WartoscSprzedanychTowarowUslug") + UstawienieRoczne("Ksiega", okresOd.Year - 1, "PozostalePrzychody")) * udzial;
            strata -= (UstawienieRoczne("Ksiega", okresOd.Year - 1, "ZakupTowarowHandlowychMaterialowWgCenZakupu") + UstawienieRoczne("Ksiega", okresOd.Year - 1, "KosztyUboczneZakupu") + UstawienieRoczne("Ksiega", okresOd.Year - 1, "WynagrodzeniaGotowceNaturze") + UstawienieRoczne("Ksiega", okresOd.Year - 1, "PozostaleWydatki")) * udzial;
            return strata < 0 ? -strata : 0;
        }

        /// <summary>
        /// Full-year result scaled by the share. The opening stock comes from the first SpisZNatury
        /// row and the closing stock from the last SpisZNaturyKoncowy row of that year. The income
        /// rows are summed unrounded, unlike the monthly query in WyliczKsiega.
        /// </summary>
        private static decimal DochodRocznyKsiega(int rok, decimal udzial)
        {
            if (!TabelaIstnieje("KSIEGA"))
                return 0;

            DataRow w = DataBase.TopSelect("SUM(RAZEM_PRZYCHOD) AS PRZYCHOD, SUM(ZAKUP) AS ZAKUP, SUM(ZAKUP_KOSZTY) AS ZAKUP_KOSZTY, SUM(RAZEM_WYDATKI) AS RAZEM_WYDATKI, SUM(WYDATKI_INNE) AS WYDATKI_INNE", "KSIEGA", String.Format("INWENTARYZACJA <> TRUE AND YEAR(DATA_UJECIA) = {0}", rok), "", "");
            decimal spisPocz = Wartosc(DataBase.TopSelect("ZAKUP", "KSIEGA", String.Format("YEAR(DATA_UJECIA) = {0} AND INWENTARYZACJA = TRUE AND RODZAJ_ZDARZENIA = {1}", rok, RodzajZdarzenia.SpisZNatury), "DATA, ID_KSIEGA", ""), "ZAKUP");
            decimal spisKon = Wartosc(DataBase.TopSelect("ZAKUP", "KSIEGA", String.Format("YEAR(DATA_UJECIA) = {0} AND INWENTARYZACJA = TRUE AND RODZAJ_ZDARZENIA = {1}", rok, RodzajZdarzenia.SpisZNaturyKoncowy), "DATA DESC, ID_KSIEGA DESC", ""), "ZAKUP");
            decimal przychod = Wartosc(w, "PRZYCHOD");
            decimal koszty = spisPocz + Wartosc(w, "ZAKUP") + Wartosc(w, "ZAKUP_KOSZTY") + Wartosc(w, "RAZEM_WYDATKI") + Wartosc(w, "WYDATKI_INNE") - spisKon;
            return (przychod - koszty) * udzial;
        }

        /// <summary>
        /// Contributions are cumulative over MiesiaceNarastajaco. SKLADKA_ZUS is used when
        /// automatic deduction is on, MalyZUS is off and the table exists; otherwise the paid
        /// entries in ZUS are summed. Health costs are filled only for a non-progressive owner.
        /// </summary>
        private static Skladki SkladkiPIT(DateTime okresOd, DateTime okresDo, long idWlasciciel, decimal udzial)
        {
            Skladki skladki = new Skladki();
            int[] miesiace = MiesiaceNarastajaco(okresDo);
            if (Settings.ReadBool("ZUS", "AutomatycznieOdliczajZUS", false) && !Settings.ReadBool("ZUS", "MalyZUS", false) && TabelaIstnieje("SKLADKA_ZUS"))
            {
                DataRow row = DataBase.TopSelect("SUM(" + PoleOdpisuRyczalt(okresDo.Year) + ") AS ZDROWOTNE, SUM(" + PoleSpolecznychOdlicz() + ") AS SPOLECZNE", "SKLADKA_ZUS", String.Format("ROK = {0} AND MIESIAC IN ({1})", okresDo.Year, Lista(miesiace)) + WarunekCovid("MIESIAC", "ROK"), "", "");
                skladki.Spoleczne = Settings.ReadBool("ZUS", "Spoleczne", true) ? Wartosc(row, "SPOLECZNE") : 0;
                skladki.ZdrowotneOdliczenie = Wartosc(row, "ZDROWOTNE");
                if (!CzyPodatekProgresywny(idWlasciciel))
                    skladki.ZdrowotneKoszty = ZdrowotneLiniowe(okresDo, miesiace, idWlasciciel, udzial);
            }
            else
            {
                skladki.Spoleczne = SpoleczneZUS(okresOd, okresDo, idWlasciciel, true);
                skladki.ZdrowotneOdliczenie = OdpisZUS(okresOd, okresDo, idWlasciciel, true);
                if (!CzyPodatekProgresywny(idWlasciciel))
                    skladki.ZdrowotneKoszty = ZdrowotneZUS(okresOd, okresDo, idWlasciciel, true);
            }

            if (CzyPodatekProgresywny(idWlasciciel))
                skladki.ZdrowotneKoszty = 0;
            // Caps health costs for 2022 through 2025. Example: 11000 computed for 2023 becomes
            // 10200. Other years are not capped.
            if (okresDo.Year == 2022)
                skladki.ZdrowotneKoszty = Math.Min(skladki.ZdrowotneKoszty, 8700);
            else if (okresDo.Year == 2023)
                skladki.ZdrowotneKoszty = Math.Min(skladki.ZdrowotneKoszty, 10200);
            else if (okresDo.Year == 2024)
                skladki.ZdrowotneKoszty = Math.Min(skladki.ZdrowotneKoszty, 11600);
            else if (okresDo.Year == 2025)
                skladki.ZdrowotneKoszty = Math.Min(skladki.ZdrowotneKoszty, 12900);

            return skladki;
        }

        /// <summary>
        /// Covers only the period's own months via MiesiaceOkresu. Health handling depends on the
        /// date: from PolskiLad2 onward the amount goes into ZdrowotneKoszty, and in PolskiLad1
        /// periods the health deduction is zeroed.
        /// </summary>
        private static Skladki SkladkiRyczalt(DateTime okresOd, DateTime okresDo, long idWlasciciel, decimal udzial)
        {
            Skladki skladki = new Skladki();
            int[] miesiace = MiesiaceOkresu(okresOd, okresDo);
            if (Settings.ReadBool("ZUS", "AutomatycznieOdliczajZUS", false) && !Settings.ReadBool("ZUS", "MalyZUS", false) && TabelaIstnieje("SKLADKA_ZUS"))
            {
                DataRow row = DataBase.TopSelect("SUM(ODPIS) AS ZDROWOTNE, SUM(" + PoleSpolecznychOdlicz() + ") AS SPOLECZNE", "SKLADKA_ZUS", String.Format("ROK = {0} AND MIESIAC IN ({1})", okresDo.Year, Lista(miesiace)) + WarunekCovid("MIESIAC", "ROK"), "", "");
                skladki.Spoleczne = Settings.ReadBool("ZUS", "Spoleczne", true) ? Wartosc(row, "SPOLECZNE") : 0;
                skladki.ZdrowotneOdliczenie = Wartosc(row, "ZDROWOTNE");
                if (PolskiLad2(okresDo))
                    skladki.ZdrowotneKoszty = ZdrowotneRyczaltowe(okresOd, okresDo, idWlasciciel, udzial);
                else if (PolskiLad1(okresOd))
                    skladki.ZdrowotneOdliczenie = 0;
            }
            else
            {
                skladki.Spoleczne = SpoleczneZUS(okresOd, okresDo, idWlasciciel, false);
                skladki.ZdrowotneOdliczenie = OdpisZUS(okresOd, okresDo, idWlasciciel, false);
                // In the ZUS-table branch half of the paid health amount becomes a cost, matching
                // the 0.5 factor in ZdrowotneRyczaltowe.
                skladki.ZdrowotneKoszty = PolskiLad2(okresDo) ? ZdrowotneZUS(okresOd, okresDo, idWlasciciel, false) * (decimal)0.5 : 0;
                if (PolskiLad1(okresOd))
                    skladki.ZdrowotneOdliczenie = 0;
            }

            // For PolskiLad2 periods the deduction is always zeroed, so the health amount reaches
            // ObliczPodatekRyczalt only through ZDROWOTNE_KOSZTY in the base.
            if (PolskiLad2(okresDo))
                skladki.ZdrowotneOdliczenie = 0;

            return skladki;
        }

        /// <summary>
        /// Adds one entry per listed month. January of 2022 to 2025 adds a fixed amount. Months
        /// before OKRES_DO's month add 4.9% of UstalDochod for that month. OKRES_DO's own month and
        /// the marker month 13 add nothing. Example for March 2024: 314.10 +
        /// Round2(UstalDochod(February) × 0.049).
        /// </summary>
        private static decimal ZdrowotneLiniowe(DateTime okresDo, int[] miesiace, long idWlasciciel, decimal udzial)
        {
            decimal suma = 0;
            foreach (int miesiac in miesiace)
            {
                if (miesiac == 1 && okresDo.Year == 2022)
                    suma += (decimal)419.92;
                else if (miesiac == 1 && okresDo.Year == 2023)
                    suma += (decimal)270.90;
                else if (miesiac == 1 && okresDo.Year == 2024)
                    suma += (decimal)314.10;
                else if (miesiac == 1 && okresDo.Year == 2025)
                    suma += (decimal)381.78;
                else if (miesiac < okresDo.Month)
                    suma += Round2(UstalDochod(new DateTime(okresDo.Year, miesiac, 1), udzial, idWlasciciel) * (decimal)0.049);
            }

            return suma;
        }

        /// <summary>
        /// Returns the increase in cumulative result attributed to data's month, where month m
        /// holds the change through month m-1. For January after 2022 it switches to the previous
        /// year and slot 13, which holds December's change. Example: cumulative 5000 through
        /// January and 8000 through February give 3000 for March. Month m issues about m(m-1)/2
        /// ledger queries.
        /// </summary>
        private static decimal UstalDochod(DateTime data, decimal udzial, long idWlasciciel)
        {
            if (data.Year < 2022 || !TabelaIstnieje("KSIEGA"))
                return 0;

            int rok = data.Year;
            int miesiac = data.Month;
            if (rok > 2022 && miesiac == 1)
            {
                rok--;
                miesiac = 13;
            }

            decimal[] suma = new decimal[14];
            for (int aktMies = 1; aktMies <= miesiac; aktMies++)
            {
                // The year-keyed setting amounts are added at every step, so they land in slot 1
                // and cancel out of every later slot.
                decimal przychod = UstawienieRoczne("Ksiega", rok, "WartoscSprzedanychTowarowUslug") + UstawienieRoczne("Ksiega", rok, "PozostalePrzychody");
                decimal koszty = UstawienieRoczne("Ksiega", rok, "ZakupTowarowHandlowychMaterialowWgCenZakupu") + UstawienieRoczne("Ksiega", rok, "KosztyUboczneZakupu") + UstawienieRoczne("Ksiega", rok, "WynagrodzeniaGotowceNaturze") + UstawienieRoczne("Ksiega", rok, "PozostaleWydatki");
                for (int i = 1; i < aktMies; i++)
                {
                    DataRow w = DataBase.TopSelect("SUM(ROUND(RAZEM_PRZYCHOD, 2)) AS PRZYCHOD, SUM(ROUND(ZAKUP, 2)) AS ZAKUP, SUM(ROUND(ZAKUP_KOSZTY, 2)) AS ZAKUP_KOSZTY, SUM(ROUND(RAZEM_WYDATKI, 2)) AS WYDATKI_RAZEM, SUM(ROUND(BADANIA_KOSZT, 2)) AS BADANIA_KOSZT", "KSIEGA", String.Format("INWENTARYZACJA = FALSE {0} AND YEAR(DATA_UJECIA) = {1} AND MONTH(DATA_UJECIA) = {2}", WarunekNieUwzgledniajZdrowotne("KSIEGA"), rok, i), "", "");
                    przychod += Wartosc(w, "PRZYCHOD");
                    koszty += Wartosc(w, "ZAKUP") + Wartosc(w, "ZAKUP_KOSZTY") + Wartosc(w, "WYDATKI_RAZEM") + Wartosc(w, "BADANIA_KOSZT");
                }

                decimal zus = 0;
                // Social contributions are subtracted only with ZusOdPodatku on, cumulatively from
                // January through the month before aktMies, capped at December for slot 13.
                if (Settings.ReadBool("Ksiega", "ZusOdPodatku", false) && aktMies > 1)
                    zus = SpoleczneZUS(new DateTime(rok, 1, 1), new DateTime(rok, Math.Min(12, aktMies - 1), 1), idWlasciciel, true);
                decimal aktSuma = (przychod - koszty) * udzial - zus;
                for (int i = 1; i < aktMies; i++)
                    aktSuma -= suma[i];
                // Negative increments are stored as 0, so a loss month lowers no later slot by
                // more than the positive slots before it.
                suma[aktMies] = aktSuma > 0 ? aktSuma : 0;
            }

            return suma[Math.Min(13, miesiac)];
        }

        /// <summary>
        /// Sums half of the ZdrowotneRyczalt amount for each month. The base for each month is
        /// cumulative revenue through the previous month (month 1 uses itself), or last year's full
        /// revenue when ZeszlorocznaPodstawaZdrowotnego is set. Example for 2024: 70000 through
        /// February gives 699.11 × 0.5 = 349.555 for March, unrounded.
        /// </summary>
        private static decimal ZdrowotneRyczaltowe(DateTime okresOd, DateTime okresDo, long idWlasciciel, decimal udzial)
        {
            decimal suma = 0;
            // A period ending June 2022 is recomputed for months 1 to 6, each with revenue through
            // that same month rather than the month before.
            if (okresDo.Year == 2022 && okresDo.Month == 6)
            {
                for (int i = 1; i <= 6; i++)
                {
                    decimal przychod = PrzychodRyczaltNarastajaco(okresDo.Year, i, udzial);
                    suma += ZdrowotneRyczalt(przychod, okresDo.Year) * (decimal)0.5;
                }
                return suma;
            }

            for (int i = okresOd.Month; i <= okresDo.Month; i++)
            {
                decimal przychod = Settings.ReadBool("Ryczalt", "ZeszlorocznaPodstawaZdrowotnego", false) ? PrzychodRyczaltNarastajaco(okresDo.Year - 1, 12, udzial) : PrzychodRyczaltNarastajaco(okresDo.Year, Math.Max(1, i - 1), udzial);
                suma += ZdrowotneRyczalt(przychod, okresDo.Year) * (decimal)0.5;
            }
            return suma;
        }

        /// <summary>
        /// Sums paid social contributions for OKRES_DO's year: months 1 through OKRES_DO's month
        /// when narastajaco is true, otherwise OKRES_OD's month through OKRES_DO's month. The newer
        /// schema filters by SPOLECZNE_DATA and skips WAKACJE_SKLADKOWE rows; the older one uses
        /// ROK/MIESIAC and ZAPLACONE.
        /// </summary>
        private static decimal SpoleczneZUS(DateTime okresOd, DateTime okresDo, long idWlasciciel, bool narastajaco)
        {
            if (!TabelaIstnieje("ZUS"))
                return 0;

            if (KolumnaIstnieje("ZUS", "SPOLECZNE_OPLACONY") && KolumnaIstnieje("ZUS", "SPOLECZNE_DATA"))
            {
                string warunek = String.Format("SPOLECZNE_OPLACONY = TRUE AND YEAR(SPOLECZNE_DATA) = {0} AND MONTH(SPOLECZNE_DATA) {1} {2}", okresDo.Year, narastajaco ? "<=" : ">=", narastajaco ? okresDo.Month : okresOd.Month);
                if (!narastajaco)
                    warunek = DataFunctions.And(warunek, String.Format("MONTH(SPOLECZNE_DATA) <= {0}", okresDo.Month));
                if (KolumnaIstnieje("ZUS", "ID_WLASCICIEL"))
                    warunek = DataFunctions.And(warunek, String.Format("ID_WLASCICIEL = {0}", idWlasciciel));
                if (KolumnaIstnieje("ZUS", "WAKACJE_SKLADKOWE"))
                    warunek = DataFunctions.And(warunek, "WAKACJE_SKLADKOWE <> TRUE");

                return Wartosc(DataBase.SimpleSelect("SUM(SPOLECZNE)", "ZUS", warunek, "", ""));
            }

            string warunekLegacy = String.Format("ZAPLACONE = TRUE AND ROK = {0} AND MIESIAC {1} {2}", okresDo.Year, narastajaco ? "<=" : ">=", narastajaco ? okresDo.Month : okresOd.Month);
            if (!narastajaco)
                warunekLegacy = DataFunctions.And(warunekLegacy, String.Format("MIESIAC <= {0}", okresDo.Month));
            if (KolumnaIstnieje("ZUS", "ID_WLASCICIEL"))
                warunekLegacy = DataFunctions.And(warunekLegacy, String.Format("ID_WLASCICIEL = {0}", idWlasciciel));

            return Wartosc(DataBase.SimpleSelect("SUM(SPOLECZNE)", "ZUS", warunekLegacy, "", ""));
        }

        /// <summary>
        /// Same month window as SpoleczneZUS. The amount, date and paid-flag column names are each
        /// chosen by which columns exist, so both older and newer ZUS layouts are read.
        /// </summary>
        private static decimal OdpisZUS(DateTime okresOd, DateTime okresDo, long idWlasciciel, bool narastajaco)
        {
            if (!TabelaIstnieje("ZUS"))
                return 0;

            string pole = KolumnaIstnieje("ZUS", "ODPIS") ? "ODPIS" : "ZDROWOTNE";
            string pole_data = KolumnaIstnieje("ZUS", "ZDROWOTNE_DATA") ? "ZDROWOTNE_DATA" : "DATA";
            string oplacony = KolumnaIstnieje("ZUS", "ZDROWOTNE_OPLACONY") ? "ZDROWOTNE_OPLACONY = TRUE" : "ZAPLACONE = TRUE";
            string warunek = String.Format("{0} AND YEAR({1}) = {2} AND MONTH({3}) {4} {5}", oplacony, pole_data, okresDo.Year, pole_data, narastajaco ? "<=" : ">=", narastajaco ? okresDo.Month : okresOd.Month);
            if (!narastajaco)
                warunek = DataFunctions.And(warunek, String.Format("MONTH({0}) <= {1}", pole_data, okresDo.Month));
            if (KolumnaIstnieje("ZUS", "ID_WLASCICIEL"))
                warunek = DataFunctions.And(warunek, String.Format("ID_WLASCICIEL = {0}", idWlasciciel));

            return Wartosc(DataBase.SimpleSelect("SUM(" + pole + ")", "ZUS", warunek, "", ""));
        }

        /// <summary>
        /// Like OdpisZUS but always sums the ZDROWOTNE column.
        /// </summary>
        private static decimal ZdrowotneZUS(DateTime okresOd, DateTime okresDo, long idWlasciciel, bool narastajaco)
        {
            if (!TabelaIstnieje("ZUS"))
                return 0;

            string pole_data = KolumnaIstnieje("ZUS", "ZDROWOTNE_DATA") ? "ZDROWOTNE_DATA" : "DATA";
            string oplacony = KolumnaIstnieje("ZUS", "ZDROWOTNE_OPLACONY") ? "ZDROWOTNE_OPLACONY = TRUE" : "ZAPLACONE = TRUE";
            string warunek = String.Format("{0} AND YEAR({1}) = {2} AND MONTH({3}) {4} {5}", oplacony, pole_data, okresDo.Year, pole_data, narastajaco ? "<=" : ">=", narastajaco ? okresDo.Month : okresOd.Month);
            if (!narastajaco)
                warunek = DataFunctions.And(warunek, String.Format("MONTH({0}) <= {1}", pole_data, okresDo.Month));
            if (KolumnaIstnieje("ZUS", "ID_WLASCICIEL"))
                warunek = DataFunctions.And(warunek, String.Format("ID_WLASCICIEL = {0}", idWlasciciel));

            return Wartosc(DataBase.SimpleSelect("SUM(ZDROWOTNE)", "ZUS", warunek, "", ""));
        }

        /// <summary>
        /// Period totals per rate column, counting Ewidencja rows and rows with no RODZAJ_WPISU,
        /// each scaled by udzial. A missing table yields an all-zero result, which makes
        /// PodatekRyczaltowy return 0.
        /// </summary>
        private static PrzychodyRyczaltu PrzychodyRyczaltuZaOkres(DateTime okresOd, DateTime okresDo, decimal udzial)
        {
            PrzychodyRyczaltu suma = new PrzychodyRyczaltu();
            if (!TabelaIstnieje("RYCZALT"))
                return suma;

            DataRow r = DataBase.TopSelect("SUM(STAWKA200) AS STAWKA200, SUM(STAWKA170) AS STAWKA170, SUM(STAWKA150) AS STAWKA150, SUM(STAWKA140) AS STAWKA140, SUM(STAWKA125) AS STAWKA125, SUM(STAWKA120) AS STAWKA120, SUM(STAWKA100) AS STAWKA100, SUM(STAWKA85) AS STAWKA85, SUM(STAWKA55) AS STAWKA55, SUM(STAWKA30) AS STAWKA30, SUM(RAZEM) AS RAZEM", "RYCZALT", String.Format("(RODZAJ_WPISU = {0} OR RODZAJ_WPISU IS NULL) AND YEAR(DATA_PRZYCHODU) = {1} AND MONTH(DATA_PRZYCHODU) >= {2} AND MONTH(DATA_PRZYCHODU) <= {3}", RodzajWpisuRyczaltu.Ewidencja, okresDo.Year, okresOd.Month, okresDo.Month), "", "");
            suma.Stawka200 = Wartosc(r, "STAWKA200") * udzial;
            suma.Stawka170 = Wartosc(r, "STAWKA170") * udzial;
            suma.Stawka150 = Wartosc(r, "STAWKA150") * udzial;
            suma.Stawka140 = Wartosc(r, "STAWKA140") * udzial;
            suma.Stawka125 = Wartosc(r, "STAWKA125") * udzial;
            suma.Stawka120 = Wartosc(r, "STAWKA120") * udzial;
            suma.Stawka100 = Wartosc(r, "STAWKA100") * udzial;
            suma.Stawka85 = Wartosc(r, "STAWKA85") * udzial;
            suma.Stawka55 = Wartosc(r, "STAWKA55") * udzial;
            suma.Stawka30 = Wartosc(r, "STAWKA30") * udzial;
            suma.Razem = Wartosc(r, "RAZEM") * udzial;
            return suma;
        }

        /// <summary>
        /// Cumulative revenue from January through the given month, scaled by udzial. Rows flagged
        /// NIEUWZGLEDNIAJ_ZDROWOTNE are excluded when that column exists.
        /// </summary>
        private static decimal PrzychodRyczaltNarastajaco(int rok, int miesiac, decimal udzial)
        {
            if (!TabelaIstnieje("RYCZALT"))
                return 0;

            string warunek = String.Format("(RODZAJ_WPISU = {0} OR RODZAJ_WPISU IS NULL) AND YEAR(DATA_PRZYCHODU) = {1} AND MONTH(DATA_PRZYCHODU) <= {2}", RodzajWpisuRyczaltu.Ewidencja, rok, miesiac);
            if (KolumnaIstnieje("RYCZALT", "NIEUWZGLEDNIAJ_ZDROWOTNE"))
                warunek = DataFunctions.And(warunek, "NIEUWZGLEDNIAJ_ZDROWOTNE <> TRUE");
            return Wartosc(DataBase.SimpleSelect("SUM(RAZEM)", "RYCZALT", warunek, "", "")) * udzial;
        }

        /// <summary>
        /// Splits the base by each rate's share of the total revenue. Example: Razem 10000 with
        /// 6000 at Stawka85 and 4000 at Stawka30 and a base of 8000 gives 408 + 96 = 504. A zero
        /// total returns 0 before any division.
        /// </summary>
        private static decimal PodatekRyczaltowy(decimal podstawa, PrzychodyRyczaltu przychody)
        {
            if (przychody.Razem == 0 || podstawa <= 0)
                return 0;

            return (przychody.Stawka200 / przychody.Razem) * podstawa * (decimal)0.20 +
                (przychody.Stawka170 / przychody.Razem) * podstawa * (decimal)0.17 +
                (przychody.Stawka150 / przychody.Razem) * podstawa * (decimal)0.15 +
                (przychody.Stawka140 / przychody.Razem) * podstawa * (decimal)0.14 +
                (przychody.Stawka125 / przychody.Razem) * podstawa * (decimal)0.125 +
                (przychody.Stawka120 / przychody.Razem) * podstawa * (decimal)0.12 +
                (przychody.Stawka100 / przychody.Razem) * podstawa * (decimal)0.10 +
                (przychody.Stawka85 / przychody.Razem) * podstawa * (decimal)0.085 +
                (przychody.Stawka55 / przychody.Razem) * podstawa * (decimal)0.055 +
                (przychody.Stawka30 / przychody.Razem) * podstawa * (decimal)0.03;
        }

        /// <summary>
        /// For 2022 and later the EMERYT reduction of 85528 is applied to the base first. Example
        /// with the rounded base 50000 after June 2022 and kwotaWolna set: 6000 - 3600 = 2400,
        /// minus sumaOdliczen. Earlier years go through PodatekWedlugSkali.
        /// </summary>
        private static decimal PodatekProgresywnyNarastajaco(decimal podstawa, decimal sumaOdliczen, DateTime okresDo, bool kwotaWolna, bool emeryt)
        {
            if (emeryt && okresDo.Year >= 2022)
            {
                podstawa = Round0(podstawa - 85528);
                if (podstawa < 0)
                    podstawa = 0;
            }

            decimal wynik = Round0(podstawa);
            if (okresDo.Year >= 2022)
            {
                if (wynik <= 120000)
                {
                    decimal stawka1 = okresDo.Year == 2022 && okresDo.Month < 6 ? (decimal)0.17 : (decimal)0.12;
                    decimal stawka2 = okresDo.Year == 2022 && okresDo.Month < 6 ? (decimal)5100 : (decimal)3600;
                    return wynik * stawka1 - sumaOdliczen - (kwotaWolna ? stawka2 : 0);
                }

                // Above 120000, the excess is taxed at 0.32 plus a fixed 10800 with the allowance
                // or 14400 without (15300 or 20400 before June 2022). Example: a base of 150000
                // gives 9600 + 10800 = 20400 before deductions.
                decimal stawkaProgu = okresDo.Year == 2022 && okresDo.Month < 6 ? (decimal)0.17 : (decimal)0.12;
                decimal kwotaProgu = okresDo.Year == 2022 && okresDo.Month < 6 ? (decimal)5100 : (decimal)3600;
                return (wynik - 120000) * (decimal)0.32 - sumaOdliczen + 120000 * stawkaProgu - (kwotaWolna ? kwotaProgu : 0);
            }
            // Branch order matters: 2020 and 2021 use 0.17, September to December 2019 uses
            // 0.1775, and 2017 and 2018 use their tapering reductions. January to August 2019 and
            // all years before 2017 reach the last line.
            if (okresDo.Year > 2019)
                return PodatekWedlugSkali(wynik, sumaOdliczen, kwotaWolna, (decimal)0.17, 85528, (decimal)14539.76, (decimal)525.12);
            if (okresDo.Year == 2019 && okresDo.Month >= 9)
                return PodatekWedlugSkali(wynik, sumaOdliczen, kwotaWolna, (decimal)0.1775, 85528, (decimal)15181.22, KwotaZmniejszajaca2019(wynik));
            if (okresDo.Year == 2017)
                return PodatekWedlugSkali(wynik, sumaOdliczen, kwotaWolna, (decimal)0.18, 85528, (decimal)15395.04, KwotaZmniejszajaca2017(wynik));
            if (okresDo.Year == 2018)
                return PodatekWedlugSkali(wynik, sumaOdliczen, kwotaWolna, (decimal)0.18, 85528, (decimal)15395.04, KwotaZmniejszajaca2018(wynik));

            return PodatekWedlugSkali(wynik, sumaOdliczen, kwotaWolna, (decimal)0.18, 85528, (decimal)15395.04, (decimal)556.02);
        }

        /// <summary>
        /// With emeryt set, 85528 comes off the base first, with no year check, floored at 0.
        /// Example: 100000 with 5000 deducted gives 19000 - 5000 = 14000.
        /// </summary>
        private static decimal PodatekLiniowyNarastajaco(decimal podstawa, decimal sumaOdliczen, bool emeryt)
        {
            if (emeryt)
            {
                podstawa = Round0(podstawa - 85528);
                if (podstawa < 0)
                    podstawa = 0;
            }

            return Round0(podstawa) * (decimal)0.19 - sumaOdliczen;
        }

        /// <summary>
        /// Two bands meeting at prog. In every call shown podatekProg equals prog × stawka1, e.g.
        /// 85528 × 0.17 = 14539.76. Example: a base of 100000 gives 14539.76 + 14472 × 0.32 =
        /// 19170.80, then deductions and the reduction are taken off.
        /// </summary>
        private static decimal PodatekWedlugSkali(decimal podstawa, decimal sumaOdliczen, bool kwotaWolna, decimal stawka1, decimal prog, decimal podatekProg, decimal kwotaZmniejszajaca)
        {
            if (podstawa <= prog)
                return podstawa * stawka1 - sumaOdliczen - (kwotaWolna ? kwotaZmniejszajaca : 0);

            return podatekProg + (podstawa - prog) * (decimal)0.32 - sumaOdliczen - (kwotaWolna ? kwotaZmniejszajaca : 0);
        }

        /// <summary>
        /// Piecewise linear reduction that falls from 1188 to 556.02 and later to 0. Example: 8800
        /// gives 1188 - Round2(631.98 × 2200 / 4400) = 872.01. At 11000 it reaches exactly 556.02,
        /// so the bands join.
        /// </summary>
        private static decimal KwotaZmniejszajaca2017(decimal podstawa)
        {
            if (podstawa <= (decimal)6600)
                return (decimal)1188;
            if (podstawa <= (decimal)11000)
                return (decimal)1188 - Round2(((decimal)631.98 * (podstawa - (decimal)6600)) / (decimal)4400);
            if (podstawa <= (decimal)85528)
                return (decimal)556.02;
            if (podstawa <= (decimal)127000)
                return (decimal)556.02 - Round2(((decimal)556.02 * (podstawa - (decimal)85528)) / (decimal)41472);
            return 0;
        }

        /// <summary>
        /// Same shape as KwotaZmniejszajaca2017 with other bounds. Example: 10500 gives 1440 -
        /// Round2(883.98 × 2500 / 5000) = 998.01.
        /// </summary>
        private static decimal KwotaZmniejszajaca2018(decimal podstawa)
        {
            if (podstawa <= (decimal)8000)
                return (decimal)1440;
            if (podstawa <= (decimal)13000)
                return (decimal)1440 - Round2(((decimal)883.98 * (podstawa - (decimal)8000)) / (decimal)5000);
            if (podstawa <= (decimal)85528)
                return (decimal)556.02;
            if (podstawa <= (decimal)127000)
                return (decimal)556.02 - Round2(((decimal)556.02 * (podstawa - (decimal)85528)) / (decimal)41472);
            return 0;
        }

        /// <summary>
        /// The .49 bounds differ from the whole-number bounds only for fractional input;
        /// PodatekProgresywnyNarastajaco passes a Round0 value. At 13000 the result is 1420 -
        /// 871.70 = 548.30, joining the next band.
        /// </summary>
        private static decimal KwotaZmniejszajaca2019(decimal podstawa)
        {
            if (podstawa <= (decimal)8001.49)
                return (decimal)1420;
            if (podstawa <= (decimal)13000.49)
                return (decimal)1420 - Round2(((decimal)871.70 * (podstawa - (decimal)8000)) / (decimal)5000);
            if (podstawa <= (decimal)85528.49)
                return (decimal)548.30;
            if (podstawa <= (decimal)127000.49)
                return (decimal)548.30 - Round2(((decimal)548.30 * (podstawa - (decimal)85528)) / (decimal)41472);
            return 0;
        }

        /// <summary>
        /// Counts only records flagged ZAPLACONY whose OKRES_DO falls in an earlier month of the
        /// same year, for the same owner. The record being edited is excluded when saved.
        /// </summary>
        private static decimal SumaZaplaconychZaliczek(DateTime okresDo, long idWlasciciel, long id)
        {
            string warunek = String.Format("YEAR(OKRES_DO) = {0} AND MONTH(OKRES_DO) < {1} AND ID_WLASCICIEL = {2} AND ZAPLACONY = TRUE", okresDo.Year, okresDo.Month, idWlasciciel);
            if (id > 0)
                warunek = DataFunctions.And(warunek, String.Format("ID_PODATEK_DOCHODOWY <> {0}", id));

            return Wartosc(DataBase.SimpleSelect("SUM(KWOTA)", "PODATEK_DOCHODOWY", warunek, "", ""));
        }

        /// <summary>
        /// UDZIALY is read as a percentage, so 50 gives 0.5. No owners, no selected owner, or a
        /// stored 0 all give 1, so the totals stay unscaled.
        /// </summary>
        private static decimal UdzialWlasciciela(long idWlasciciel)
        {
            if (IloscWlascicieli() == 0 || idWlasciciel <= 0)
                return 1;

            decimal udzial = Wartosc(DataBase.SimpleSelect("UDZIALY", "WLASCICIEL", String.Format("ID_WLASCICIEL = {0}", idWlasciciel), "", "")) / 100;
            return udzial == 0 ? 1 : udzial;
        }

        /// <summary>
        /// The global setting is overridden by the owner's RODZAJ_PODATKU only when several owners
        /// exist, one is selected and the column exists.
        /// </summary>
        private static bool CzyPodatekProgresywny(long idWlasciciel)
        {
            int rodzaj = Settings.ReadInt("Ksiega", "RodzajPodatku", PodatekProgresywny);
            if (IloscWlascicieli() > 1 && idWlasciciel > 0 && KolumnaIstnieje("WLASCICIEL", "RODZAJ_PODATKU"))
                rodzaj = Utils.ToInt(DataBase.SimpleSelect("RODZAJ_PODATKU", "WLASCICIEL", String.Format("ID_WLASCICIEL = {0}", idWlasciciel), "", ""));

            return rodzaj == PodatekProgresywny;
        }

        /// <summary>
        /// Same override rule as CzyPodatekProgresywny, using the KWOTA_WOLNA column.
        /// </summary>
        private static bool CzyKwotaWolna(long idWlasciciel)
        {
            bool kwotaWolna = Settings.ReadBool("Ksiega", "KwotaWolna", true);
            if (IloscWlascicieli() > 1 && idWlasciciel > 0 && KolumnaIstnieje("WLASCICIEL", "KWOTA_WOLNA"))
                kwotaWolna = Utils.ToBool(DataBase.SimpleSelect("KWOTA_WOLNA", "WLASCICIEL", String.Format("ID_WLASCICIEL = {0}", idWlasciciel), "", ""));

            return kwotaWolna;
        }

        /// <summary>
        /// ryczalt chooses between the EMERYT/Emeryt and EMERYT_RYCZALT/EmerytRyczalt pair; the
        /// override rule is the same as for the other owner flags.
        /// </summary>
        private static bool CzyEmeryt(long idWlasciciel, bool ryczalt)
        {
            string pole = ryczalt ? "EMERYT_RYCZALT" : "EMERYT";
            bool emeryt = Settings.ReadBool("Ksiega", ryczalt ? "EmerytRyczalt" : "Emeryt", false);
            if (IloscWlascicieli() > 1 && idWlasciciel > 0 && KolumnaIstnieje("WLASCICIEL", pole))
                emeryt = Utils.ToBool(DataBase.SimpleSelect(pole, "WLASCICIEL", String.Format("ID_WLASCICIEL = {0}", idWlasciciel), "", ""));

            return emeryt;
        }

        /// <summary>
        /// Year-keyed settings live in a section named after the year, e.g. "Ksiega.2023". A
        /// missing key reads as 0.
        /// </summary>
        private static decimal UstawienieRoczne(string sekcja, int rok, string klucz)
        {
            return Settings.ReadDecimal(sekcja + "." + rok, klucz, 0);
        }

        /// <summary>
        /// Picks the SKLADKA_ZUS column from the Obnizony and DobrowolneChorobwe flags. The _ODLICZ
        /// variant is preferred when that column exists, otherwise the base name is used.
        /// </summary>
        private static string PoleSpolecznychOdlicz()
        {
            bool obnizony = Settings.ReadBool("ZUS", "Obnizony", false);
            bool chorobowe = Settings.ReadBool("ZUS", "DobrowolneChorobwe", false);
            if (obnizony && chorobowe)
                return KolumnaIstnieje("SKLADKA_ZUS", "SPOLECZNE_CHOROBOWE_ULGA_ODLICZ") ? "SPOLECZNE_CHOROBOWE_ULGA_ODLICZ" : "SPOLECZNE_CHOROBOWE_ULGA";
            if (obnizony)
                return KolumnaIstnieje("SKLADKA_ZUS", "SPOLECZNE_ULGA_ODLICZ") ? "SPOLECZNE_ULGA_ODLICZ" : "SPOLECZNE_ULGA";
            if (chorobowe)
                return KolumnaIstnieje("SKLADKA_ZUS", "SPOLECZNE_CHOROBOWE_ODLICZ") ? "SPOLECZNE_CHOROBOWE_ODLICZ" : "SPOLECZNE_CHOROBOWE";

            return KolumnaIstnieje("SKLADKA_ZUS", "SPOLECZNE_ODLICZ") ? "SPOLECZNE_ODLICZ" : "SPOLECZNE";
        }

        /// <summary>
        /// Uses ODPIS_ODLICZ for 2016 and later when the column exists, otherwise ODPIS.
        /// </summary>
        private static string PoleOdpisuRyczalt(int rok)
        {
            if (rok >= 2016 && KolumnaIstnieje("SKLADKA_ZUS", "ODPIS_ODLICZ"))
                return "ODPIS_ODLICZ";

            return "ODPIS";
        }

        /// <summary>
        /// Monthly amount by year and cumulative revenue band: below 60000, up to and including
        /// 300000, and above. Example: exactly 300000 in 2024 gives 699.11. 2021 is flat, and years
        /// without a branch return 0.
        /// </summary>
        private static decimal ZdrowotneRyczalt(decimal podstawa, int rok)
        {
            if (rok == 2021)
                return (decimal)381.81;
            if (rok == 2022)
            {
                if (podstawa < 60000)
                    return (decimal)335.94;
                if (podstawa <= 300000)
                    return (decimal)559.89;

                return (decimal)1007.81;
            }
            if (rok == 2023)
            {
                if (podstawa < 60000)
                    return (decimal)376.16;
                if (podstawa <= 300000)
                    return (decimal)626.93;

                return (decimal)1128.48;
            }
            if (rok == 2024)
            {
                if (podstawa < 60000)
                    return (decimal)419.46;
                if (podstawa <= 300000)
                    return (decimal)699.11;

                return (decimal)1258.39;
            }
            if (rok == 2025)
            {
                if (podstawa < 60000)
                    return (decimal)461.66;
                if (podstawa <= 300000)
                    return (decimal)769.43;

                return (decimal)1384.97;
            }
            if (rok == 2026)
            {
                if (podstawa < 60000)
                    return (decimal)498.35;
                if (podstawa <= 300000)
                    return (decimal)830.58;

                return (decimal)1495.04;
            }

            return 0;
        }

        /// <summary>
        /// True for a period starting January to May 2022. Tested on OKRES_OD, while PolskiLad2
        /// tests OKRES_DO, so a period spanning May and June 2022 meets both.
        /// </summary>
        private static bool PolskiLad1(DateTime okresOd)
        {
            return okresOd.Year == 2022 && okresOd.Month < 6;
        }

        /// <summary>
        /// True when OKRES_DO is June 2022 or later.
        /// </summary>
        private static bool PolskiLad2(DateTime okresDo)
        {
            return okresDo.Year > 2022 || (okresDo.Year == 2022 && okresDo.Month >= 6);
        }

        /// <summary>
        /// Months 1 through OKRES_DO's month, starting after the Ksiega/Data setting's month when
        /// that date is in the same year. Example: Data 2023-04-15 and OKRES_DO 2023-06-30 give [5,
        /// 6]. An empty list becomes [13], which SQL IN accepts but no stored month matches.
        /// </summary>
        private static int[] MiesiaceNarastajaco(DateTime okresDo)
        {
            List<int> miesiace = new List<int>();
            int startRok = 1;
            DateTime zmiana = Settings.ReadDate("Ksiega", "Data", new DateTime(2010, 1, 1));
            if (zmiana.Year == okresDo.Year)
                startRok = zmiana.Month + 1;

            for (int i = Math.Max(1, startRok); i <= okresDo.Month; i++)
                miesiace.Add(i);
            if (miesiace.Count == 0)
                miesiace.Add(13);

            return miesiace.ToArray();
        }

        /// <summary>
        /// Only the period's own months, dropping any up to the Ksiega/Data month in the same year,
        /// with the same [13] marker when nothing remains.
        /// </summary>
        private static int[] MiesiaceOkresu(DateTime okresOd, DateTime okresDo)
        {
            List<int> miesiace = new List<int>();
            DateTime zmiana = Settings.ReadDate("Ksiega", "Data", new DateTime(2010, 1, 1));
            for (int i = okresOd.Month; i <= okresDo.Month; i++)
                if (zmiana.Year != okresDo.Year || i > zmiana.Month)
                    miesiace.Add(i);
            if (miesiace.Count == 0)
                miesiace.Add(13);

            return miesiace.ToArray();
        }

        /// <summary>
        /// Formats the months for an SQL IN list, e.g. [1, 2, 3] as "1, 2, 3".
        /// </summary>
        private static string Lista(int[] wartosci)
        {
            return String.Join(", ", wartosci);
        }

        /// <summary>
        /// Returns a fragment starting with " AND" so it can be appended directly to an existing
        /// condition. It excludes months 4 to 6 of 2020 when the Covid19 setting is on.
        /// </summary>
        private static string WarunekCovid(string poleMiesiaca, string poleRoku)
        {
            if (!Settings.ReadBool("ZUS", "Covid19", false))
                return "";

            return String.Format(" AND NOT ({0} IN (4, 5, 6) AND {1} = 2020)", poleMiesiaca, poleRoku);
        }

        /// <summary>
        /// The fragment starts with AND and sits after "INWENTARYZACJA = FALSE " in UstalDochod;
        /// without the column nothing is added.
        /// </summary>
        private static string WarunekNieUwzgledniajZdrowotne(string tabela)
        {
            if (!KolumnaIstnieje(tabela, "NIEUWZGLEDNIAJ_ZDROWOTNE"))
                return "";

            return "AND NIEUWZGLEDNIAJ_ZDROWOTNE <> TRUE";
        }

        private static void UstawZera(Editor editor)
        {
            foreach (string pole in PolaPodatku)
                Ustaw(editor, pole, editor[pole].AsDecimal);
        }

        private static void Ustaw(Editor editor, string pole, object wartosc)
        {
            editor[pole].Value = wartosc;
        }

        /// <summary>
        /// A missing row (no match) or an absent column yields 0, so optional columns and empty
        /// results need no separate handling.
        /// </summary>
        private static decimal Wartosc(DataRow row, string pole)
        {
            if (row == null || !row.Table.Columns.Contains(pole))
                return 0;

            return Wartosc(row[pole]);
        }

        private static decimal Wartosc(object wartosc)
        {
            return Utils.ToDecimal(wartosc);
        }

        /// <summary>
        /// Returns null for null, DBNull or a value Utils.ToString renders as empty, so a MAX over
        /// no rows is treated as "no date".
        /// </summary>
        private static DateTime? Data(object wartosc)
        {
            if (wartosc == null || wartosc == DBNull.Value || Utils.ToString(wartosc) == "")
                return null;

            return Utils.ToDateTime(wartosc);
        }

        /// <summary>
        /// Rounds half away from zero: 2.5 gives 3 and -2.5 gives -3, not the banker's rounding
        /// Math.Round uses by default.
        /// </summary>
        private static decimal Round0(decimal wartosc)
        {
            return Math.Round(wartosc, 0, MidpointRounding.AwayFromZero);
        }

        private static decimal Round2(decimal wartosc)
        {
            return Math.Round(wartosc, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Checks the in-memory DataBase.DataSet, not the database itself. The result is false when
        /// no DataSet is loaded.
        /// </summary>
        private static bool TabelaIstnieje(string tabela)
        {
            return DataBase.DataSet != null && DataBase.DataSet.Tables.Contains(tabela);
        }

        private static bool KolumnaIstnieje(string tabela, string kolumna)
        {
            return TabelaIstnieje(tabela) && DataBase.DataSet.Tables[tabela].Columns.Contains(kolumna);
        }
    }
}
