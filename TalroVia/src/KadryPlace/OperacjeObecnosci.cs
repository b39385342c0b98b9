/*
 * Static helpers behind bulk attendance changes. WpiszNieobecnosci and ZamienChorobowePoLimicie
 * change OBECNOSC_DZIEN rows, post each one, then recalculate each touched month record once
 * through ObecnoscHelper; UaktualnijHarmonogram does the same for a single record. Date ranges are
 * walked month by month through Miesiace, and the yearly checks walk year by year from the start
 * year to the end year. Every write to a day row goes through UstawWartosc, so columns a row lacks
 * are skipped. The travel-cost functions are plain arithmetic and read no data.
 */
using Galnevex.Library;
using System;
using System.Collections.Generic;
using System.Data;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Wspólna logika masowych operacji na obecnościach: wpisywanie nieobecności w zakresie dat, kontrola limitów urlopów
    /// oraz zamiana chorobowego po przekroczeniu limitu płatnego przez pracodawcę.
    /// </summary>
    public static class OperacjeObecnosci
    {
        /// <summary>
        /// Sprawdza, czy na wszystkich miesiącach objętych zakresem ([dataOd; dataDo]) są otwarte obecności.
        /// </summary>
        public static bool OkresOtwarty(DateTime dataOd, DateTime dataDo, out string komunikat)
        {
            // A month without a MIESIAC row counts as open. The first closed month stops the scan,
            // and its name goes into the message.
            foreach (DateTime miesiac in Miesiace(dataOd, dataDo))
            {
                DataRow dm = DataBase.TopSelect("*", "MIESIAC", string.Format("ROK = {0} AND MIESIAC = {1}", miesiac.Year, miesiac.Month), "", "");
                if (dm != null && Utils.ToBool(dm["ZAMKNIETY"]))
                {
                    komunikat = string.Format("Nie można zmienić obecności, ponieważ miesiąc {0} {1} jest zamknięty.", Utils.ToMonthString(miesiac.Month), miesiac.Year);
                    return false;
                }
            }
            komunikat = "";
            return true;
        }
    
        /// <summary>
        /// Wpisuje nieobecność danego rodzaju każdemu istniejącemu dniowi obecności z zakresu dat,
        /// a następnie przelicza zmienione obecności. Zwraca liczbę zmienionych dni.
        /// </summary>
        public static int WpiszNieobecnosci(long idObecnosc, DateTime dataOd, DateTime dataDo, int idNieobecnosc, decimal kosztDelegacji)
        {
            // The given record is used only to find the contract. Days are then changed in every
            // month record of that contract within the range, not only in this one.
            DataRow obecnosc = DataBase.TopSelect("*", "OBECNOSC", string.Format("ID_OBECNOSC = {0}", idObecnosc), "", "");
            if (obecnosc == null)
            {
                return 0;
            }

            long idUmowa = Utils.ToLong(obecnosc["ID_UMOWA"]);
            DataRow umowa = DataBase.TopSelect("*", "UMOWA", string.Format("ID_UMOWA = {0}", idUmowa), "", "");
            if (umowa == null)
            {
                return 0;
            }

            HashSet<long> tknObecnosci = new HashSet<long>();
            int zmienione = 0;
            foreach (DateTime miesiac in Miesiace(dataOd, dataDo))
            {
                // Months for which Wynagrodzenia.AktywujMiesiac returns false are skipped without
                // any day being changed.
                if (!Wynagrodzenia.AktywujMiesiac(miesiac.Year, miesiac.Month))
                {
                    continue;
                }
                DataRow o = DataBase.TopSelect("*", "OBECNOSC", string.Format("ID_UMOWA = {0} AND ROK = {1} AND MIESIAC = {2}", idUmowa, miesiac.Year, miesiac.Month), "", "");
                if (o == null)
                {
                    // Brak ewidencji dla miesiąca
                    continue;
                }
                long tkn = Utils.ToLong(o["ID_OBECNOSC"]);
                // The upper bound is the day after dataDo with a strict less-than, so any time on
                // the last day is included: 1 to 3 March selects DATA >= 1 March and < 4 March.
                string dzienyWhere = string.Format("ID_OBECNOSC = {0} AND DATA >= {1} AND DATA < {2}", tkn, Utils.ToOADateString(dataOd.Date), Utils.ToOADateString(dataDo.Date.AddDays(1)));
                // Only day rows that already exist are changed; no rows are created for dates that
                // have none.
                foreach (DataRow dzien in DataBase.Select("*", "OBECNOSC_DZIEN", dzienyWhere, "DATA", "", 0, 0).Rows)
                {
                    ZastosujNieobecnosc(dzien, umowa, idNieobecnosc, kosztDelegacji);
                    DataBase.Post(dzien);
                    // The set holds each month record once, so each is recalculated once after all
                    // its days are posted, not once per day.
                    tknObecnosci.Add(tkn);
                    zmienione++;
                }
            }

            foreach (long tkn in tknObecnosci)
            {
                ObecnoscHelper.RecalkulujObecnosc(tkn);
            }

            return zmienione;
        }

        /// <summary>
        /// Ponownie wyznacza dzień pracy, godziny i normę dla istniejących dni obecności według aktualnego harmonogramu.
        /// </summary>
        public static void UaktualnijHarmonogram(long idObecnosc)
        {
            DataRow obecnosc = DataBase.TopSelect("*", "OBECNOSC", string.Format("ID_OBECNOSC = {0}", idObecnosc), "", "");
            if (obecnosc == null)
            {
                return;
            }
            DataRow umowa = DataBase.TopSelect("*", "UMOWA", string.Format("ID_UMOWA = {0}", obecnosc["ID_UMOWA"]), "", "");
            if (umowa == null)
            {
                return;
            }
            string where = string.Format("ID_OBECNOSC = {0}", idObecnosc);
            // Every day of the record is rebuilt from the contract's schedule. Entered types,
            // delegation amounts and extra time fields are all discarded.
            foreach (DataRow dzien in DataBase.Select("*", "OBECNOSC_DZIEN", where, "DATA", "", 0, 0).Rows)
            {
                DateTime data = Utils.ToDate(dzien["DATA"]);
                dzien.BeginEdit();
                if (KalendarzPracy.DzienRoboczyWedlugHarmonogramu(umowa, data, out DateTime od, out DateTime doDnia, out int godziny, out int minuty))
                {
                    // A working day with zero scheduled time is marked as a statutory day off, not
                    // as present.
                    dzien["ID_NIEOBECNOSC"] = godziny > 0 || minuty > 0 ? RodzajNieobecnosci.Obecny : RodzajNieobecnosci.DzienUstawowoWolny;
                    UstawCzas(dzien, "GODZINY_START", od.Hour, od.Minute);
                    UstawCzas(dzien, "GODZINY_KONIEC", doDnia.Hour, doDnia.Minute);
                    UstawCzas(dzien, "ILOSC_NORMATYWNA", godziny, minuty);
                    UstawCzas(dzien, "ILOSC_FAKTYCZNA", godziny, minuty);
                }
                else
                {
                    // Unlike ZastosujNieobecnosc, which nulls the start, end and actual times,
                    // non-working days here get explicit zeros.
                    dzien["ID_NIEOBECNOSC"] = RodzajNieobecnosci.DzienUstawowoWolny;
                    UstawCzas(dzien, "GODZINY_START", 0, 0);
                    UstawCzas(dzien, "GODZINY_KONIEC", 0, 0);
                    UstawCzas(dzien, "ILOSC_NORMATYWNA", 0, 0);
                    UstawCzas(dzien, "ILOSC_FAKTYCZNA", 0, 0);
                }
                WyczyscPolaDodatkowe(dzien);
                UstawWartosc(dzien, "ZWROT_DELEGACJI", 0);
                DataBase.Post(dzien);
            }
            ObecnoscHelper.RecalkulujObecnosc(idObecnosc);
        }
    
        /// <summary>
        /// Tekst ostrzeżeń dla wpisywanego okresu - przekroczenie rocznego limitu urlopu wypoczynkowego oraz
        /// przekroczenie limitu urlopu wypoczynkowego na żądanie (4 dni rocznie).
        /// </summary>
        public static string KomunikatLimitowNieobecnosci(long idUmowa, DateTime dataOd, DateTime dataDo, int idNieobecnosc)
        {
            string komunikat = "";
            // Each year the range touches is checked on its own. The counts cover all day rows of
            // the contract in that year, including the rows just written.
            for (int rok = dataOd.Year; rok <= dataDo.Year; rok++)
            {
                // A warning is added for type 18 when type 18 alone exceeds 4 days in the year.
                if (idNieobecnosc == 18)
                {
                    int zadanie = LiczbaDniNieobecnosci(idUmowa, rok, 18);
                    if (zadanie > 4)
                    {
                        komunikat += string.Format("Przekroczono limit urlopu na żądanie za rok {0} ({1} dni).\r\n", rok, zadanie);
                    }
                }
                // Types 3 and 18 are counted together against the contract's ILOSC_DNI_URLOPU; a
                // missing contract or a limit of 0 gives no warning. Example: with a limit of 26,
                // 20 days of type 3 plus 6 of type 18 pass, and one more day produces a 27/26
                // warning.
                if (idNieobecnosc == 3 || idNieobecnosc == 18)
                {
                    DataRow umowa = DataBase.TopSelect("*", "UMOWA", string.Format("ID_UMOWA = {0}", idUmowa), "", "");
                    int limit = umowa == null ? 0 : Utils.ToInt(umowa["ILOSC_DNI_URLOPU"]);
                    int dni = LiczbaDniNieobecnosci(idUmowa, rok, 3, 18);
                    if (limit > 0 && dni > limit)
                    {
                        komunikat += string.Format("Przekroczono roczny limit urlopu wypoczynkowego za rok {0} ({1}/{2} dni).\r\n", rok, dni, limit);
                    }
                }
            }
            // Trim drops the final line break; the result is empty when no limit was exceeded.
            return komunikat.Trim();
        }

        public static int ZamienChorobowePoLimicie(long idUmowa, DateTime dataOd, DateTime dataDo, int idNieobecnosc)
        {
            // Only types 24, 9 and 15 have a replacement. For any other type nothing changes and 0
            // is returned.
            int odpowiednik = OdpowiednikChorobowegoZUS(idNieobecnosc);
            if (odpowiednik == 0)
            {
                return 0;
            }
            DataRow umowa = DataBase.TopSelect("*", "UMOWA", string.Format("ID_UMOWA = {0}", idUmowa), "", "");
            if (umowa == null)
            {
                return 0;
            }
            HashSet<long> tknObecnosci = new HashSet<long>();
            int zamienione = 0;
            for (int rok = dataOd.Year; rok <= dataDo.Year; rok++)
            {
                // The yearly limit is 14 days when ZASILEK_PO14 is set, otherwise 33.
                int limit = Utils.ToBool(umowa["ZASILEK_PO14"]) ? 14 : 33;
                int pozycja = 0;
                // All days of the three source types in the year are read in date order and
                // numbered together. Days outside the range, and days of the other source types,
                // therefore still use up the limit.
                DataTable dtDni = DataBase.Select("OD.ID_OBECNOSC_DZIEN, OD.ID_OBECNOSC, OD.DATA, OD.ID_NIEOBECNOSC", "OBECNOSC_DZIEN OD LEFT OUTER JOIN OBECNOSC O ON O.ID_OBECNOSC = OD.ID_OBECNOSC",
                    string.Format("O.ID_UMOWA = {0} AND OD.ID_NIEOBECNOSC IN ({1}, {2}, {3}) AND OD.ROK = {4}", idUmowa, 24, 9, 15, rok),
                    "OD.DATA", "", 0, 0);
                foreach (DataRow dzien in dtDni.Rows)
                {
                    pozycja++;
                    DateTime data = Utils.ToDate(dzien["DATA"]);
                    // A day is switched only when it is past the limit, inside the range and of
                    // the type just entered. Example: with a limit of 33 and 40 such days in the
                    // year, a range covering the last ten changes positions 34 to 40, which is 7
                    // days.
                    if (pozycja <= limit || data < dataOd.Date || data > dataDo.Date)
                    {
                        continue;
                    }
                    if (Utils.ToInt(dzien["ID_NIEOBECNOSC"]) != idNieobecnosc)
                    {
                        continue;
                    }
                    // The change is written through a row that DataBase.Update fetches for the
                    // day's id, not through the joined select row.
                    DataRow wiersz = DataBase.Update("OBECNOSC_DZIEN", Utils.ToLong(dzien["ID_OBECNOSC_DZIEN"]));
                    wiersz["ID_NIEOBECNOSC"] = odpowiednik;
                    DataBase.Post(wiersz);
                    tknObecnosci.Add(Utils.ToLong(dzien["ID_OBECNOSC"]));
                    zamienione++;
                }
            }
            foreach (long idOb in tknObecnosci)
            {
                ObecnoscHelper.RecalkulujObecnosc(idOb);
            }
            return zamienione;
        }

        /// <summary>
        /// Wyliczenie zwrotu kosztów podróży - dieta pomniejszona o zapewnione posiłki,
        /// powiększona o koszty przejazdu i noclegu.
        /// </summary>
        public static decimal PoliczKosztPodrozy(decimal dieta, bool sniadanie, bool obiad, bool kolacja, decimal przejazdy, decimal nocleg)
        {
            // Breakfast takes 25%, lunch 50% and supper 25% of the diet, so all three together
            // leave no diet. Example: a diet of 45 with breakfast and supper gives 45 − 11.25 −
            // 11.25 = 22.5; adding travel 10 and lodging 0 gives 32.5.
            decimal koszt = dieta;
            if (sniadanie)
            {
                koszt -= dieta * 0.25m;
            }
            if (obiad)
            {
                koszt -= dieta * 0.50m;
            }
            if (kolacja)
            {
                koszt -= dieta * 0.25m;
            }
            return koszt + przejazdy + nocleg;
        }

        /// <summary>
        /// Wyliczenie diety wirtualnej - dieta przeliczona według podanego kursu.
        /// </summary>
        public static decimal PoliczDieteWirtualna(decimal dieta, decimal kurs)
        {
            // Example: a diet of 50 at a rate of 4.5 gives 225.
            return dieta * kurs;
        }

        #region Implementacja

        /// <summary>
        /// Eleven prefixes of extra time columns. Each stands for an _G and an _M column, and
        /// WyczyscPolaDodatkowe clears the pair together.
        /// </summary>
        private static readonly string[] PolaCzasu =
        {
            "NADGODZINY50", "NADGODZINY100", "SWIETA", "DNI_WOLNE", "NOCKI", "DUZYR", "MLODOCIANY", "INNE", "PRZERWA", "PLATNA_OPIEKA_DZIECKO", "SILA_WYZSZA"
        };

        /// <summary>
        /// Yields the first day of each month from dataOd's month to dataDo's month inclusive: 15
        /// January to 3 March gives 1 January, 1 February and 1 March. An end month earlier than
        /// the start month yields nothing.
        /// </summary>
        private static IEnumerable<DateTime> Miesiace(DateTime dataOd, DateTime dataDo)
        {
            DateTime miesiac = new DateTime(dataOd.Year, dataOd.Month, 1);
            DateTime ostatni = new DateTime(dataDo.Year, dataDo.Month, 1);
            while (miesiac <= ostatni)
            {
                yield return miesiac;
                miesiac = miesiac.AddMonths(1);
            }
        }

        /// <summary>
        /// Zapisuje do wiersza dnia wybrany rodzaj nieobecności rozliczając czas według harmonogramu pracownika.
        /// </summary>
        private static void ZastosujNieobecnosc(DataRow dzien, DataRow umowa, int idNieobecnosc, decimal kosztDelegacji)
        {
            DateTime data = Utils.ToDate(dzien["DATA"]);
            bool dzienRoboczy = KalendarzPracy.DzienRoboczyWedlugHarmonogramu(umowa, data, out DateTime od, out DateTime doDnia, out int normatywneGodziny, out int normatywneMinuty);
            // On a non-working day, types 3, 18, 2, 31, 32 and 19 are written as type 1. Any other
            // type is kept as given on every day.
            int nadpisywanyRodzaj = !dzienRoboczy && ZamienNaDzienWolny(idNieobecnosc) ? 1 : idNieobecnosc;
            // The row is only edited here; the caller posts it.
            dzien.BeginEdit();
            dzien["ID_NIEOBECNOSC"] = nadpisywanyRodzaj;
            // Norm time is kept only on working days whose resulting type is not a day off. Start,
            // end and actual time are kept only on working days whose type counts as presence.
            // Otherwise these fields are zeroed or nulled.
            if (dzienRoboczy && !RodzajNieobecnosci.DzienWolnyOdPracy(nadpisywanyRodzaj))
            {
                UstawCzas(dzien, "ILOSC_NORMATYWNA", normatywneGodziny, normatywneMinuty);
            }
            else
            {
                UstawCzas(dzien, "ILOSC_NORMATYWNA", 0, 0);
            }
            if (dzienRoboczy && RodzajNieobecnosci.Obecnosc(nadpisywanyRodzaj))
            {
                UstawCzas(dzien, "GODZINY_START", od.Hour, od.Minute);
                UstawCzas(dzien, "GODZINY_KONIEC", doDnia.Hour, doDnia.Minute);
                UstawCzas(dzien, "ILOSC_FAKTYCZNA", normatywneGodziny, normatywneMinuty);
            }
            else
            {
                WyczyscCzas(dzien, "GODZINY_START");
                WyczyscCzas(dzien, "GODZINY_KONIEC");
                WyczyscCzas(dzien, "ILOSC_FAKTYCZNA");
            }
            WyczyscPolaDodatkowe(dzien);
            // The delegation amount is kept only for type 13; any other type resets it to 0.
            UstawWartosc(dzien, "ZWROT_DELEGACJI", nadpisywanyRodzaj == 13 ? kosztDelegacji : 0m);
        }

        private static bool ZamienNaDzienWolny(int idNieobecnosc)
        {
            return idNieobecnosc == 3 || idNieobecnosc == 18 ||
                idNieobecnosc == 2 || idNieobecnosc == 31 ||
                idNieobecnosc == 32 || idNieobecnosc == 19;
        }

        private static int OdpowiednikChorobowegoZUS(int idNieobecnosc)
        {
            if (idNieobecnosc == 24) return 25;
            if (idNieobecnosc == 9) return 16;
            if (idNieobecnosc == 15) return 17;
            return 0;
        }

        /// <summary>
        /// The params are joined into the IN list, so (3, 18) becomes IN (3, 18). Only the row
        /// count of the joined select is used.
        /// </summary>
        private static int LiczbaDniNieobecnosci(long idUmowa, int rok, params int[] idNieobecnosci)
        {
            string where = string.Format("O.ID_UMOWA = {0} AND OD.ROK = {1} AND OD.ID_NIEOBECNOSC IN ({2})",
                idUmowa, rok, string.Join(", ", idNieobecnosci));
            return DataBase.Select("OD.ID_OBECNOSC_DZIEN", "OBECNOSC_DZIEN OD LEFT OUTER JOIN OBECNOSC O ON O.ID_OBECNOSC = OD.ID_OBECNOSC", where, "", "", 0, 0).Rows.Count;
        }

        private static void WyczyscPolaDodatkowe(DataRow dzien)
        {
            foreach (string pole in PolaCzasu)
            {
                WyczyscCzas(dzien, pole);
            }
        }

        private static void UstawCzas(DataRow dzien, string pole, int godziny, int minuty)
        {
            UstawWartosc(dzien, pole + "_G", godziny);
            UstawWartosc(dzien, pole + "_M", minuty);
        }

        private static void WyczyscCzas(DataRow dzien, string pole)
        {
            // DBNull, not 0, marks the time as empty.
            UstawWartosc(dzien, pole + "_G", DBNull.Value);
            UstawWartosc(dzien, pole + "_M", DBNull.Value);
        }

        /// <summary>
        /// Ustawia wartość pola tylko jeśli kolumna występuje w wierszu.
        /// </summary>
        private static void UstawWartosc(DataRow dzien, string pole, object wartosc)
        {
            // Checking for the column first means a missing column is skipped instead of the
            // DataRow indexer throwing ArgumentException.
            if (dzien.Table.Columns.Contains(pole))
            {
                dzien[pole] = wartosc;
            }
        }

        #endregion Implementacja
    }
}
