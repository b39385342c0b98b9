/*
 * Computes monthly payroll from contracts, attendance days and settings, and writes the results
 * into payment rows. AktywujMiesiac opens a month. For each contract active in it, it creates the
 * attendance row and day rows if they are missing, recalculates attendance, then inserts or
 * refreshes the payment and runs Przelicz on it. Przelicz(Editor, bool) sets the rate and a first
 * gross, then ObliczPodstawy rebuilds gross day by day, adds sickness amounts and fills the social
 * and health bases. Przelicz(Editor, int, decimal) then derives income cost, tax advance, net pay
 * and employer contributions. Sickness and leave averages are read back from earlier payments and
 * attendance, so results depend on months already calculated. SkladnikPlacowy holds the year-keyed
 * rates and limits that these steps use.
 */
using Galnevex.Library;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace TalroVia.KadryPlace
{
    public class Wynagrodzenia
    {
        /// <summary>
        /// Absence codes treated as sickness or benefit days. The first such day in the month
        /// starts the sickness calculation in ObliczPodstawy, and these codes decide whether an
        /// earlier base period is carried over.
        /// </summary>
        private static readonly int[] NieobecnosciDoKontynuacjiPodstawyChorobowego = new int[] {24, 9, 15, 25, 16, 17, 27, 37, 4, 21, 38, 41, 23, 10, 26, 28, 30, 34};
        /// <summary>
        /// Payment day comes from settings, at least 1 and clamped to the month's length; for
        /// example, 31 becomes 28 in February 2023. It falls in the next month unless
        /// WyplataMiesiacPracy is set.
        /// </summary>
        private static DateTime DataWyplaty(int rok, int miesiac)
        {
            // A missing setting reads as 0 and becomes day 1. The value is only clamped at the top
            // after the target month is known.
            int dzienWyplaty = Settings.ReadInt("Preferencje", "DzienWyplaty", 0);

            if (dzienWyplaty < 1)
                dzienWyplaty = 1;

            DateTime okres = new DateTime(rok, miesiac, 1);

            // WyplataMiesiacPracy defaults to false here, so by default the date moves one month
            // on. AddMonths carries the year, so December 2023 work is paid in January 2024.
            if (!Settings.ReadBool("Preferencje", "WyplataMiesiacPracy", false))
                okres = okres.AddMonths(1);

            // The clamp uses the target month, not the work month. Day 31 for January work paid in
            // February 2024 becomes 29.
            if (dzienWyplaty > DateTime.DaysInMonth(okres.Year, okres.Month))
                dzienWyplaty = DateTime.DaysInMonth(okres.Year, okres.Month);

            return new DateTime(okres.Year, okres.Month, dzienWyplaty);
        }

        /// <summary>
        /// SQL condition for contracts active in any part of the month: started by its last day,
        /// not expired before its first day, and not dismissed before it. The optional alias
        /// prefixes every column.
        /// </summary>
        public static string WarunekUmowyWMiesiacu(int rok, int miesiac, string aliasUmowy = null)
        {
            DateTime od = new DateTime(rok, miesiac, 1);
            // This is the last day of the month. For February 2024, 1 February plus one month
            // minus one day is 29 February.
            DateTime doo = od.AddMonths(1).AddDays(-1);
            // A blank or whitespace alias gives no prefix, so the condition can be used on an
            // unaliased UMOWA query or on a join with an alias such as "U".
            string prefiks = string.IsNullOrWhiteSpace(aliasUmowy) ? "" : aliasUmowy + ".";

            // A contract dismissed on or after the 1st still qualifies, and ZWOLNIONY NULL is
            // treated like FALSE. Dismissal before the 1st excludes it even when the expiry date
            // is later.
            return "(" + prefiks + "DATA_ZATRUDNIENIA <= " + Utils.ToOADateString(doo) +
                   " AND (" + prefiks + "DATA_WYGASNIECIA IS NULL OR " + prefiks + "DATA_WYGASNIECIA >= " + Utils.ToOADateString(od) + ")" +
                   " AND ((" + prefiks + "ZWOLNIONY = TRUE AND " + prefiks + "DATA_ZWOLNIENIA >= " + Utils.ToOADateString(od) + ") OR " + prefiks + "ZWOLNIONY = FALSE OR " + prefiks + "ZWOLNIONY IS NULL))";
        }

        private static decimal NormatywnaLiczbaMinutObecnosci(DataRow obecnosc)
        {
            // Attendance stores its norm as separate hours and minutes. For example, 168 h 30 m
            // gives 168 × 60 + 30 = 10110 minutes.
            return Utils.ToDecimal(obecnosc["ILOSC_NORMATYWNA_G"]) * new decimal(60) + Utils.ToDecimal(obecnosc["ILOSC_NORMATYWNA_M"]);
        }

        private static int NormatywnaLiczbaMinutMiesiaca(DataRow umowa, int rok, int miesiac)
        {
            // This is the contract's daily hour norm. Zero or less means no norm, and the result 0
            // makes LiczbaMinutDoStawkiMiesiecznej fall back to the attendance norm.
            decimal normaDzienna = KalendarzPracy.NormatywnaLiczbaGodzinCzasuPracy(umowa);

            if (normaDzienna <= 0)
                return 0;

            int dnPracy = 0;

            // Every calendar day of the month is counted, whatever the contract dates are, because
            // this gives the full-month norm used to keep the hourly rate stable.
            for (int dzien = 1; dzien <= DateTime.DaysInMonth(rok, miesiac); dzien++)
            {
                DateTime data = new DateTime(rok, miesiac, dzien);

                // A working day is a weekday that is not a holiday in KalendarzPracy. Sundays are
                // never counted, and Saturdays only matter when they are holidays.
                if (data.DayOfWeek >= DayOfWeek.Monday && data.DayOfWeek <= DayOfWeek.Friday)
                {
                    if (!KalendarzPracy.Swieto(data))
                        dnPracy++;
                }
                else if (data.DayOfWeek == DayOfWeek.Saturday && KalendarzPracy.Swieto(data))
                {
                    // A holiday on a Saturday takes one working day out of the month. For example,
                    // 21 weekday non-holidays with one such Saturday give 20 days, which at 8 h is
                    // 9600 minutes.
                    dnPracy--;
                }
            }

            // Guards against Saturday holidays taking the count below zero.
            if (dnPracy < 0)
                dnPracy = 0;

            // Days × daily hours × 60, rounded half away from zero. For example, 21 days at 7.5 h
            // give 9450 minutes, and a daily norm of 7.33 h over 21 days gives 9235.8, which
            // rounds to 9236.
            return (int)Math.Round(dnPracy * normaDzienna * 60, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// True only when the contract starts by the 1st and neither expiry nor dismissal comes
        /// before the month's last day. With no end date it is open-ended.
        /// </summary>
        private static bool UmowaDotyczyCalegoMiesiaca(DataRow umowa, int rok, int miesiac)
        {
            DateTime okresOd = new DateTime(rok, miesiac, 1);
            DateTime okresDo = new DateTime(rok, miesiac, DateTime.DaysInMonth(rok, miesiac));

            // A missing hire date counts as started before the month. A hire on the 2nd or later
            // makes the month partial.
            if (!BrakDaty(umowa["DATA_ZATRUDNIENIA"]) && Utils.ToDate(umowa["DATA_ZATRUDNIENIA"]).Date > okresOd)
                return false;

            // MaxValue.Date stands for no end, so a contract with neither expiry nor dismissal
            // always passes the final test.
            DateTime dataKoncowaUmowy = DateTime.MaxValue.Date;

            if (!BrakDaty(umowa["DATA_WYGASNIECIA"]))
                dataKoncowaUmowy = Utils.ToDate(umowa["DATA_WYGASNIECIA"]).Date;

            // Dismissal counts only when ZWOLNIONY is set and a date is present. The earlier of
            // dismissal and expiry becomes the effective end.
            if (Utils.ToBool(umowa["ZWOLNIONY"]) && !BrakDaty(umowa["DATA_ZWOLNIENIA"]))
            {
                DateTime dataZwolnienia = Utils.ToDate(umowa["DATA_ZWOLNIENIA"]).Date;

                if (dataZwolnienia < dataKoncowaUmowy)
                    dataKoncowaUmowy = dataZwolnienia;
            }

            // An end on the month's last day still covers the whole month. For April 2024, an end
            // on 30 April gives true and an end on 29 April gives false.
            return dataKoncowaUmowy >= okresDo;
        }

        /// <summary>
        /// Minutes used to divide monthly pay. For a whole month this is the attendance norm. For a
        /// partial month it is the full month's norm, so the hourly rate stays the full-month rate
        /// and pay follows the days in the contract period.
        /// </summary>
        private static decimal LiczbaMinutDoStawkiMiesiecznej(DataRow umowa, DataRow obecnosc, int rok, int miesiac)
        {
            // This is the normative time from attendance. For a whole month it already reflects
            // the days the contract covers.
            decimal minutyObecnosci = NormatywnaLiczbaMinutObecnosci(obecnosc);

            if (UmowaDotyczyCalegoMiesiaca(umowa, rok, miesiac))
                return minutyObecnosci;

            // This is the full calendar month's norm from the working calendar, not the norm of
            // the contract period.
            decimal minutyOkresuZatrudnienia = NormatywnaLiczbaMinutMiesiaca(umowa, rok, miesiac);

            // Falls back to the attendance norm when the contract has no daily norm, so the rate
            // is never divided by zero minutes.
            if (minutyOkresuZatrudnienia == 0)
                return minutyObecnosci;

            // For example, 6000 over 10080 minutes (21 days × 8 h) is about 0.595 per minute. At
            // 4800 normative minutes in the contract period that gives 2857.14.
            return minutyOkresuZatrudnienia;
        }

        /// <summary>
        /// Inclusive on both ends; dismissal counts only when ZWOLNIONY is set.
        /// </summary>
        private static bool DzienDotyczyUmowy(DataRow umowa, DateTime data)
        {
            // Each bound is checked only when its date is present. A contract with no dates at all
            // covers every day.
            if (!BrakDaty(umowa["DATA_ZATRUDNIENIA"]) && data.Date < Utils.ToDate(umowa["DATA_ZATRUDNIENIA"]).Date)
                return false;

            // The expiry day itself still belongs to the contract, because only later days return
            // false.
            if (!BrakDaty(umowa["DATA_WYGASNIECIA"]) && data.Date > Utils.ToDate(umowa["DATA_WYGASNIECIA"]).Date)
                return false;

            // An unset ZWOLNIONY ignores a stored dismissal date, the same way
            // WarunekUmowyWMiesiacu and UmowaDotyczyCalegoMiesiaca do.
            if (Utils.ToBool(umowa["ZWOLNIONY"]) && !BrakDaty(umowa["DATA_ZWOLNIENIA"]) && data.Date > Utils.ToDate(umowa["DATA_ZWOLNIENIA"]).Date)
                return false;

            return true;
        }

        /// <summary>
        /// A missing row or column gives 0.
        /// </summary>
        private static decimal Kwota(DataRow dataRow, string kolumna)
        {
            // AktywujMiesiac uses this for the optional contract columns DODATEK and
            // INNE_SWIADCZENIA, so building a payment also works on a UMOWA table without them.
            if (dataRow == null || !dataRow.Table.Columns.Contains(kolumna))
                return 0;

            return Utils.ToDecimal(dataRow[kolumna]);
        }

        private static bool PoleIstnieje(DataRow dataRow, string kolumna)
        {
            return dataRow != null && dataRow.Table.Columns.Contains(kolumna);
        }

        private static void PrzeniesUstawieniaSkladekZUmowy(DataRow umowa, DataRow wyplata)
        {
            // The DataRow overload runs while AktywujMiesiac builds the payment row. These ten
            // flags later decide which contributions ObliczPodstawy and the tax stage of Przelicz
            // compute.
            KopiujBool(umowa, wyplata, "ODPROWADZAJ_FEP");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_FUNDUSZ_PRACY");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_FGSP");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_CHOROBOWE");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_EMERYTALNE");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_RENTOWE");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_ZDROWOTNE");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_WYPADKOWE");
            KopiujBool(umowa, wyplata, "MINIMALNA_PODSTAWA_CHOROBOWEGO");
            KopiujBool(umowa, wyplata, "JEST_PPK");
        }

        private static void PrzeniesUstawieniaSkladekZUmowy(DataRow umowa, Editor wyplata)
        {
            // The Editor overload runs on every Przelicz, so a changed flag on the contract
            // reaches existing payments the next time they are recalculated.
            KopiujBool(umowa, wyplata, "ODPROWADZAJ_FEP");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_FUNDUSZ_PRACY");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_FGSP");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_CHOROBOWE");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_EMERYTALNE");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_RENTOWE");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_ZDROWOTNE");
            KopiujBool(umowa, wyplata, "UWZGLEDNIJ_WYPADKOWE");
            KopiujBool(umowa, wyplata, "MINIMALNA_PODSTAWA_CHOROBOWEGO");
            KopiujBool(umowa, wyplata, "JEST_PPK");
        }

        private static void KopiujBool(DataRow zrodlo, DataRow cel, string kolumna)
        {
            // The copy is skipped when either row is null or lacks the column. Values pass through
            // Utils.ToBool, so the target always receives a bool.
            if (zrodlo == null || cel == null || !zrodlo.Table.Columns.Contains(kolumna) || !cel.Table.Columns.Contains(kolumna))
                return;

            cel[kolumna] = Utils.ToBool(zrodlo[kolumna]);
        }

        private static void KopiujBool(DataRow zrodlo, Editor cel, string kolumna)
        {
            // Only the source column is checked here. The editor field is written by name whatever
            // fields the editor holds.
            if (zrodlo == null || cel == null || !zrodlo.Table.Columns.Contains(kolumna))
                return;

            cel[kolumna].Value = Utils.ToBool(zrodlo[kolumna]);
        }

        public static bool AktywujMiesiac(int rok, int miesiac)
        {
            // The month is looked up by its number and year. ID_MIESIAC from this row links
            // attendance and payments below.
            DataRow okres = DataBase.TopSelect("*", "MIESIAC", string.Format("MIESIAC = {0} AND ROK = {1}", miesiac, rok));

            // The month row is created open. ZAKSIEGOWANY is set only where the table has that
            // column.
            if (okres == null)
                okres = DataBase.Insert("MIESIAC", miesiac2 =>
                {
                    miesiac2["ROK"] = rok;
                    miesiac2["MIESIAC"] = miesiac;
                    miesiac2["ZAMKNIETY"] = false;

                    if (miesiac2.Table.Columns.Contains("ZAKSIEGOWANY"))
                        miesiac2["ZAKSIEGOWANY"] = 0;
                });

            // A closed month returns false before any attendance or payment is touched.
            if (Utils.ToBool(okres["ZAMKNIETY"]))
                return false;

            // WarunekUmowyWMiesiacu also brings in contracts that cover only part of the month.
            // Each gets its own attendance and payment.
            foreach (DataRow umowa in DataBase.Select("*", "UMOWA", Wynagrodzenia.WarunekUmowyWMiesiacu(rok, miesiac)).Rows)
            {
                // Attendance is one row per month and contract. An existing row keeps its day rows
                // and is only recalculated below.
                DataRow obecnosc = DataBase.TopSelect("*", "OBECNOSC", string.Format("ID_MIESIAC = {0} AND ID_UMOWA = {1}", okres["ID_MIESIAC"], umowa["ID_UMOWA"]));

                if (obecnosc == null)
                {
                    obecnosc = DataBase.Insert("OBECNOSC", obecnosc2 =>
                    {
                        obecnosc2["ID_PRACOWNIK"] = umowa["ID_PRACOWNIK"];
                        obecnosc2["ID_UMOWA"] = umowa["ID_UMOWA"];
                        obecnosc2["ROK"] = rok;
                        obecnosc2["MIESIAC"] = miesiac;
                        obecnosc2["ID_MIESIAC"] = okres["ID_MIESIAC"];
                        // New attendance starts flagged as a full month, and day rows are added
                        // only for days the contract covers.
                        obecnosc2["PELNY_MIESIAC"] = true;
                    });

                    // czas1 sums scheduled time as actual time, czas2 as normative time; they
                    // differ only after the Saturday-holiday reduction.
                    int czas1 = 0;
                    int czas2 = 0;
                    int dni = 0;

                    // For each calendar day of the month, a day row is created if the contract
                    // covers it, and it is filled from the contract's schedule.
                    for (int dzien = 1; dzien <= DateTime.DaysInMonth(rok, miesiac); dzien++)
                    {
                        DateTime data = new DateTime(rok, miesiac, dzien);

                        // Days outside the contract period get no day row, so a partial month has
                        // fewer rows than calendar days.
                        if (!DzienDotyczyUmowy(umowa, data))
                            continue;

                        DataBase.Insert("OBECNOSC_DZIEN", obecnoscDzien =>
                        {
                            // The new attendance row's id links the day row. It was assigned by
                            // the Insert that created it just before.
                            obecnoscDzien["ID_OBECNOSC"] = obecnosc["ID_OBECNOSC"];
                            obecnoscDzien["DZIEN"] = dzien;
                            obecnoscDzien["ROK"] = rok;
                            obecnoscDzien["MIESIAC"] = miesiac;
                            obecnoscDzien["DATA"] = data;
                            obecnoscDzien["OBECNY"] = true;

                            DateTime start = new DateTime(rok, miesiac, dzien, 0, 0, 0);
                            DateTime koniec = new DateTime(rok, miesiac, dzien, 0, 0, 0);
                            int g = 0;
                            int m = 0;

                            // The out call overwrites start, koniec, g and m, so times and hours
                            // always come from the schedule. A day off yields whatever the
                            // schedule reports for it.
                            if (KalendarzPracy.DzienRoboczyWedlugHarmonogramu(umowa, data, out start, out koniec, out g, out m))
                            {
                                if (g > 0 || m > 0)
                                {
                                    // Days with scheduled hours get code 2 and count toward
                                    // normative days. Every other day, including scheduled days
                                    // with zero hours, gets code 1.
                                    obecnoscDzien["ID_NIEOBECNOSC"] = RodzajNieobecnosci.Obecny;
                                    dni++;
                                }
                                else
                                {
                                    obecnoscDzien["ID_NIEOBECNOSC"] = RodzajNieobecnosci.DzienUstawowoWolny;
                                }
                            }
                            else
                            {
                                obecnoscDzien["ID_NIEOBECNOSC"] = RodzajNieobecnosci.DzienUstawowoWolny;
                            }

                            // Start and end times are stored as separate hour and minute columns,
                            // matching the ILOSC_*_G and _M pairs.
                            obecnoscDzien["GODZINY_START_G"] = start.Hour;
                            obecnoscDzien["GODZINY_START_M"] = start.Minute;
                            obecnoscDzien["GODZINY_KONIEC_G"] = koniec.Hour;
                            obecnoscDzien["GODZINY_KONIEC_M"] = koniec.Minute;
                            // Normative and actual hours start equal, so a freshly created month
                            // reads as fully worked until attendance is edited.
                            obecnoscDzien["ILOSC_NORMATYWNA_G"] = g;
                            obecnoscDzien["ILOSC_NORMATYWNA_M"] = m;
                            obecnoscDzien["ILOSC_FAKTYCZNA_G"] = g;
                            obecnoscDzien["ILOSC_FAKTYCZNA_M"] = m;

                            // Each day adds its scheduled minutes to both totals. For example, an
                            // 8 h day adds 480.
                            czas1 += g * 60 + m;
                            czas2 += g * 60 + m;
                        });
                    }

                    // The totals are written in one edit and saved by DataBase.Post, after all day
                    // rows exist.
                    obecnosc.BeginEdit();

                    if (Umowa.Praca(umowa["ID_ZATRUDNIENIE"]))
                    {
                        // For contracts where Umowa.Praca is true, Saturday holidays reduce only
                        // the normative time and days, not the actual or total time. For example,
                        // one such day at 8 h takes 480 minutes off.
                        int dniSwiates = KalendarzPracy.LiczbaSwiatWSobote(rok, miesiac);

                        if (dniSwiates > 0)
                        {
                            // One Saturday holiday at a 7.5 h norm takes 450 minutes and one day
                            // off the normative figures. Math.Max keeps both at zero or above.
                            int minutySwiat = (int)Math.Round(KalendarzPracy.NormatywnaLiczbaGodzinCzasuPracy(umowa) * 60 * dniSwiates, MidpointRounding.AwayFromZero);
                            czas2 = Math.Max(0, czas2 - minutySwiat);
                            dni = Math.Max(0, dni - dniSwiates);
                        }
                    }

                    // Totals are split with integer division. For example, 9620 minutes is stored
                    // as 160 h and 20 m.
                    obecnosc["ILOSC_FAKTYCZNA_G"] = czas1 / 60;
                    obecnosc["ILOSC_FAKTYCZNA_M"] = czas1 % 60;
                    obecnosc["ILOSC_CALKOWITA_G"] = czas1 / 60;
                    obecnosc["ILOSC_CALKOWITA_M"] = czas1 % 60;
                    obecnosc["ILOSC_NORMATYWNA_G"] = czas2 / 60;
                    obecnosc["ILOSC_NORMATYWNA_M"] = czas2 % 60;
                    // NORMATYWNA_ILOSC_DNI counts days with scheduled hours. ObliczPodstawy later
                    // divides monthly gross by it to get the day rate.
                    obecnosc["NORMATYWNA_ILOSC_DNI"] = dni;
                    DataBase.Post(obecnosc);
                }

                // Attendance is recalculated and read again, so pay is built from the updated
                // norm.
                ObecnoscHelper.RecalkulujObecnosc(Utils.ToLong(obecnosc["ID_OBECNOSC"]));
                // The attendance row is read again because RecalkulujObecnosc writes to the
                // database and the old DataRow would hold stale norms.
                obecnosc = DataBase.TopSelect("*", "OBECNOSC", string.Format("ID_MIESIAC = {0} AND ID_UMOWA = {1}", okres["ID_MIESIAC"], umowa["ID_UMOWA"]));

                // Updates the month's payment, or inserts one if there is none. Identity, date and
                // contribution flags are always refreshed.
                DataRow rekordWyplaty = DataFunctions.InsertUpdateIfExists("WYPLATA", string.Format("ID_MIESIAC = {0} AND ID_UMOWA = {1}", okres["ID_MIESIAC"], umowa["ID_UMOWA"]), wyplata =>
                {
                    // The manual flag is read before anything changes. It then decides whether
                    // amounts are rebuilt, and it is written back unchanged at the end.
                    bool rucznieWprowadzona = Utils.ToBool(wyplata["RECZNE_WPROWADZANIE"]);

                    wyplata["ID_PRACOWNIK"] = umowa["ID_PRACOWNIK"];
                    wyplata["ID_UMOWA"] = umowa["ID_UMOWA"];
                    wyplata["ROK"] = rok;
                    wyplata["MIESIAC"] = miesiac;
                    wyplata["ID_MIESIAC"] = okres["ID_MIESIAC"];
                    // The payment date follows DataWyplaty, so it shifts with the DzienWyplaty and
                    // WyplataMiesiacPracy settings whenever the month is activated again.
                    wyplata["DATA"] = DataWyplaty(rok, miesiac);
                    PrzeniesUstawieniaSkladekZUmowy(umowa, wyplata);

                    // Manually entered payments keep all their amounts; only the fields above
                    // change.
                    if (rucznieWprowadzona)
                        return;

                    // Despite the name, this holds normative attendance minutes, not money. Gross
                    // becomes the per-minute rate times these minutes.
                    decimal brutto = NormatywnaLiczbaMinutObecnosci(obecnosc);
                    decimal plaga;
                    decimal stawkaGodzinowa;

                    if (Utils.ToInt(umowa["RODZAJ_WYNAGRODZENIA"]) == RodzajWynagrodzenia.Miesieczne)
                    {
                        // A whole month divides by the attendance norm and a partial month by the
                        // full calendar month's norm, so the per-minute rate does not rise when
                        // fewer days are covered.
                        decimal minutyObecnosci = LiczbaMinutDoStawkiMiesiecznej(umowa, obecnosc, rok, miesiac);
                        plaga = Utils.ToDecimal(umowa["PLACA_PODSTAWOWA"]) + Utils.ToDecimal(umowa["DODATEK1"]) + Utils.ToDecimal(umowa["DODATEK2"]) + Utils.ToDecimal(umowa["DODATEK3"]);

                        // With 6000 monthly pay and a 9600-minute divisor, the rate is 0.625 per
                        // minute. STAWKA_GODZINOWA is stored as 37.50 per hour, and gross for 9600
                        // minutes is 6000.00.
                        if (minutyObecnosci != 0)
                            stawkaGodzinowa = plaga / minutyObecnosci;
                        else
                            stawkaGodzinowa = 0;

                        wyplata["PLACA_PODSTAWOWA"] = Utils.ToDecimal(umowa["PLACA_PODSTAWOWA"]);
                        wyplata["DODATEK1"] = Utils.ToDecimal(umowa["DODATEK1"]);
                        wyplata["DODATEK2"] = Utils.ToDecimal(umowa["DODATEK2"]);
                        wyplata["DODATEK3"] = Utils.ToDecimal(umowa["DODATEK3"]);
                        wyplata["STAWKA_GODZINOWA"] = stawkaGodzinowa * 60;
                    }
                    else
                    {
                        // Hourly pay is the contract rate times normative hours. For example,
                        // 30.00 × 160.5 h gives 4815.00, and the per-minute rate of 0.50 × 9630
                        // minutes gives the same gross.
                        plaga = Utils.ToDecimal(umowa["STAWKA_GODZINOWA"]) * (Utils.ToDecimal(obecnosc["ILOSC_NORMATYWNA_G"]) + Utils.ToDecimal(obecnosc["ILOSC_NORMATYWNA_M"]) / 60);
                        stawkaGodzinowa = Utils.ToDecimal(umowa["STAWKA_GODZINOWA"]) / 60;

                        wyplata["PLACA_PODSTAWOWA"] = plaga;
                        wyplata["STAWKA_GODZINOWA"] = Utils.ToDecimal(umowa["STAWKA_GODZINOWA"]);
                    }

                    wyplata["RODZAJ_WYNAGRODZENIA"] = umowa["RODZAJ_WYNAGRODZENIA"];
                    // Both branches set gross as per-minute rate × normative minutes.
                    // ObliczPodstawy replaces it when it builds gross day by day.
                    wyplata["BRUTTO"] = stawkaGodzinowa * brutto;

                    if (!rucznieWprowadzona)
                    {
                        // These sickness, leave and equivalent amounts are reset to zero before
                        // the editor recalculation refills the ones it computes.
                        wyplata["ZASILEK"] = 0;
                        wyplata["WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI"] = 0;
                        wyplata["WYNAGRODZENIE_ZA_PRZEPRACOWANY_OKRES"] = 0;
                        wyplata["UBEZPIECZENIE"] = 0;
                        wyplata["INNE"] = 0;
                        wyplata["DODATEK"] = 0;
                        wyplata["URLOP"] = 0;
                        wyplata["PODSTAWA_EKWIWALENT"] = 0;
                        wyplata["INNE_SWIADCZENIA"] = 0;
                        wyplata["SWIADCZENIE_PODLEGAJACE_ZUS"] = 0;
                        wyplata["SWIADCZENIE_PODLEGAJACE_PDOF"] = 0;
                        wyplata["EKWIWALENT_URLOPOWY"] = 0;
                        wyplata["EKWIWALENT_DNI"] = 0;
                    }

                    // A refreshed payment is always marked unpaid, even if it was paid before.
                    wyplata["ZAPLACONO"] = false;
                    wyplata["UWZGLEDNIJ_KWOTE_WOLNA"] = Utils.ToBool(umowa["UWZGLEDNIJ_KWOTE_WOLNA"]);
                    wyplata["ULGA_DLA_SREDNIEJ_RODZAJ"] = Utils.ToInt(umowa["ULGA_DLA_SREDNIEJ_RODZAJ"]);
                    wyplata["PONIZEJ_PODATEK_ZRYCZALTOWANY"] = Utils.ToBool(umowa["PONIZEJ_PODATEK_ZRYCZALTOWANY"]);
                    // Payment method, cost type and tax bracket are copied as ints. The tax stage
                    // of Przelicz switches on ID_KOSZT_UZYSKANIA and PROG_PODATKOWY.
                    wyplata["ID_PLATNOSC"] = Utils.ToInt(umowa["ID_PLATNOSC"]);
                    wyplata["ID_KOSZT_UZYSKANIA"] = Utils.ToInt(umowa["ID_KOSZT_UZYSKANIA"]);
                    wyplata["PROG_PODATKOWY"] = Utils.ToInt(umowa["PROG_PODATKOWY"]);
                    wyplata["ZAJECIE_KOMORNICZE"] = Utils.ToDecimal(umowa["ZAJECIE_KOMORNICZE"]);
                    wyplata["UBEZPIECZENIE"] = Utils.ToDecimal(umowa["UBEZPIECZENIE"]);
                    wyplata["INNE"] = Utils.ToDecimal(umowa["INNE"]);
                    wyplata["DODATEK"] = Wynagrodzenia.Kwota(umowa, "DODATEK");
                    wyplata["INNE_SWIADCZENIA"] = Wynagrodzenia.Kwota(umowa, "INNE_SWIADCZENIA");

                    if (!rucznieWprowadzona)
                        wyplata["PODSTAWA_CHOROBOWEGO"] = 0;

                    wyplata["PROCENT_TWORCA"] = Utils.ToDecimal(umowa["PROCENT_TWORCA"]);
                    wyplata["ZWOLNIONY"] = Utils.ToBool(umowa["ZWOLNIONY"]);
                    // The dismissal fields are copied as they are, so the payment shows the
                    // contract's dismissal status at activation.
                    wyplata["DATA_ZWOLNIENIA"] = Utils.ToDate(umowa["DATA_ZWOLNIENIA"]);
                    // Zero PIT applies only from August 2019.
                    wyplata["ZEROWY_PIT"] = Utils.ToBool(umowa["ZEROWY_PIT"]) && (rok >= 2020 || rok == 2019 && miesiac > 7);
                    // Senior zero PIT applies only from 2022.
                    wyplata["PIT0_SENIOR"] = Utils.ToBool(umowa["PIT0_SENIOR"]) && rok >= 2022;
                    wyplata["KWOTA_ZMNIEJSZAJACA_PODATEK"] = Utils.ToInt(umowa["KWOTA_ZMNIEJSZAJACA_PODATEK"]);
                    wyplata["RECZNE_WPROWADZANIE"] = rucznieWprowadzona;
                    // STOSUNEK starts at 1. ObliczPodstawy overwrites it with the worked/normative
                    // ratio whenever an attendance path runs.
                    wyplata["STOSUNEK"] = 1;
                });

                // Automatic payments are recalculated inside the editor's transaction. Any error
                // rolls back and is rethrown, which ends the rest of the month.
                if (!Utils.ToBool(rekordWyplaty["RECZNE_WPROWADZANIE"]))
                {
                    // The editor loads the saved payment by id. Przelicz and the commit then run
                    // against that loaded record.
                    EditorPlaca edytor = new EditorPlaca();

                    try
                    {
                        edytor.Update(Utils.ToLong(rekordWyplaty["ID_WYPLATA"]), false);
                        // pobierzStawkiZUmowy is false because the amounts were just copied from
                        // the contract into the row.
                        Przelicz(edytor, false);
                        edytor.Commit();
                    }
                    catch
                    {
                        // The rollback discards the editor's pending changes. The rethrow stops
                        // the loop, so later contracts in the month are not processed and ledger
                        // posting does not run.
                        edytor.Rollback();
                        throw;
                    }
                }
                else
                {
                    // A manual payment is only saved with the refreshed fields.
                    DataBase.Post(rekordWyplaty);
                }
            }

            // Posting to the ledger runs after every contract in the month has been processed.
            KsiegowanieListPlac.ZaksiegujAutomatycznie(rok, miesiac);
            // The month stays open, so this can be called again. Later calls reuse existing
            // attendance and payments instead of creating new ones.
            return true;
        }

        private static bool UwzgledniajDodatekPrzyL4(int numerDodatku)
        {
            // The setting key is built from the add-on number, for example
            // "Dodatek2UwzgledniajPrzyL4". It defaults to false, so add-ons stay out of sickness
            // bases unless enabled.
            return Settings.ReadBool("Preferencje", string.Format("Dodatek{0}UwzgledniajPrzyL4", numerDodatku), false);
        }

        private static bool UwzgledniajDodatekPrzyUrlopach(int numerDodatku)
        {
            // This defaults to false, so add-ons are taken out of the leave-equivalent average
            // unless enabled per add-on.
            return Settings.ReadBool("Preferencje", string.Format("Dodatek{0}UwzgledniajPrzyUrlopach", numerDodatku), false);
        }

        private static bool UwzgledniajDodatekPrzyNadgodzinach(int numerDodatku)
        {
            // A per-add-on setting overrides the global overtime setting, which defaults to
            // including add-ons.
            return Settings.ReadBool("Preferencje", string.Format("Dodatek{0}UwzgledniajPrzyNadgodzinach", numerDodatku), Settings.ReadBool("Preferencje", "UwzglednijDodatkiPrzyNadgodzinach", true));
        }

        private static decimal SumaDodatkow(DataRow umowa, Func<int, bool> uwzgledniaj)
        {
            // The total of DODATEK1 to DODATEK3 from the contract whose numbers the predicate
            // accepts. For example, 200, 0 and 150 with add-ons 1 and 3 accepted give 350.
            decimal suma = 0;

            for (int numerDodatku = 1; numerDodatku <= 3; numerDodatku++)
            {
                if (uwzgledniaj(numerDodatku))
                    suma = suma + Utils.ToDecimal(umowa[string.Format("DODATEK{0}", numerDodatku)]);
            }

            return suma;
        }

        private static decimal SumaDodatkow(Editor wyplata, Func<int, bool> uwzgledniaj)
        {
            // This works the same as the DataRow overload but reads the payment editor's fields,
            // so amounts edited on the payment are used.
            decimal suma = 0;

            for (int numerDodatku = 1; numerDodatku <= 3; numerDodatku++)
            {
                if (uwzgledniaj(numerDodatku))
                    suma = suma + wyplata[string.Format("DODATEK{0}", numerDodatku)].AsDecimal;
            }

            return suma;
        }

        /// <summary>
        /// Builds a column expression for SQL AVG that takes excluded add-ons away from the field.
        /// For example, when only add-on 2 is excluded it gives "BRUTTO - DODATEK2".
        /// </summary>
        private static string WyrazenieSredniej(string pole)
        {
            // The method group is held in a local delegate so both switch branches assign the same
            // Func type.
            Func<int, bool> uwzgledniajPrzyL4 = UwzgledniajDodatekPrzyL4;
            Func<int, bool> uwzgledniaj;

            switch (pole)
            {
                case "BRUTTO":
                    uwzgledniaj = uwzgledniajPrzyL4;
                    break;
                case "PODSTAWA_EKWIWALENT":
                    uwzgledniaj = UwzgledniajDodatekPrzyUrlopach;
                    break;
                default:
                    // Only BRUTTO and PODSTAWA_EKWIWALENT have add-on rules; any other field
                    // throws.
                    throw new ArgumentException("Nieobsługiwane pole średniej: " + pole, "pole");
            }

            // The expression starts from the field and subtracts each excluded add-on. For
            // example, with no add-on enabled for leave it becomes "PODSTAWA_EKWIWALENT - DODATEK1
            // - DODATEK2 - DODATEK3".
            StringBuilder wyrazenie = new StringBuilder(pole);

            for (int numerDodatku = 1; numerDodatku <= 3; numerDodatku++)
            {
                if (!uwzgledniaj(numerDodatku))
                    wyrazenie.Append(string.Format(" - DODATEK{0}", numerDodatku));
            }

            return wyrazenie.ToString();
        }

        private static decimal PodstawaDomyslnaSredniej(DataRow umowa, string pole)
        {
            // This uses the same field-to-setting mapping as WyrazenieSredniej, so the fallback
            // and the SQL average exclude the same add-ons.
            Func<int, bool> uwzgledniajPrzyL4 = UwzgledniajDodatekPrzyL4;
            Func<int, bool> uwzgledniaj;

            switch (pole)
            {
                case "BRUTTO":
                    uwzgledniaj = uwzgledniajPrzyL4;
                    break;
                case "PODSTAWA_EKWIWALENT":
                    uwzgledniaj = UwzgledniajDodatekPrzyUrlopach;
                    break;
                default:
                    throw new ArgumentException("Nieobsługiwane pole średniej: " + pole, "pole");
            }

            // Base pay plus included add-ons from the contract. For example, 5000 with a 300
            // DODATEK1 enabled for L4 gives 5300 for BRUTTO.
            return Utils.ToDecimal(umowa["PLACA_PODSTAWOWA"]) + SumaDodatkow(umowa, uwzgledniaj);
        }

        /// <summary>
        /// Null, DBNull or blank text all count as no date.
        /// </summary>
        private static bool BrakDaty(object value)
        {
            return value == null || value == DBNull.Value || string.IsNullOrWhiteSpace(value.ToString());
        }

        private static string SqlListaNieobecnosciDoKontynuacjiPodstawyChorobowego()
        {
            // This builds the text for the SQL IN (...) clauses. The first three codes give "24,
            // 9, 15".
            return string.Join(", ", NieobecnosciDoKontynuacjiPodstawyChorobowego);
        }

        private static decimal Wartosc(DataRow row, string columnName)
        {
            // A missing row, a missing column and DBNull all read as 0. This lets the same code
            // read payment rows with or without the joined MIESIAC columns.
            if (row == null || !row.Table.Columns.Contains(columnName) || row[columnName] == DBNull.Value)
                return 0;

            return Utils.ToDecimal(row[columnName]);
        }

        private static int WartoscInt(DataRow row, string columnName)
        {
            // This returns 0 for the same missing cases. RokWyplaty and MiesiacWyplaty treat 0 as
            // no value and fall back.
            if (row == null || !row.Table.Columns.Contains(columnName) || row[columnName] == DBNull.Value)
                return 0;

            return Utils.ToInt(row[columnName]);
        }

        private static bool WartoscBool(DataRow row, string columnName)
        {
            // A missing value reads as false, so a day row without NIEDOTYCZY counts as
            // applicable.
            if (row == null || !row.Table.Columns.Contains(columnName) || row[columnName] == DBNull.Value)
                return false;

            return Utils.ToBool(row[columnName]);
        }

        /// <summary>
        /// The sickness base from a payment is gross plus ZUS-liable benefits, minus sick pay and
        /// benefit, minus add-ons not counted for L4. It is never below 0.
        /// </summary>
        private static decimal PodstawaChorobowaZWyplaty(DataRow wyplata)
        {
            // For example, BRUTTO 5000 plus 200 ZUS-liable, minus 800 sick pay, gives 4400. A 300
            // DODATEK2 excluded for L4 leaves 4100.
            decimal podstawa = Wartosc(wyplata, "BRUTTO") + Wartosc(wyplata, "SWIADCZENIE_PODLEGAJACE_ZUS") - Wartosc(wyplata, "WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI") - Wartosc(wyplata, "ZASILEK");

            for (int numerDodatku = 1; numerDodatku <= 3; numerDodatku++)
            {
                if (!UwzgledniajDodatekPrzyL4(numerDodatku))
                    podstawa = podstawa - Wartosc(wyplata, string.Format("DODATEK{0}", numerDodatku));
            }

            return podstawa < 0 ? 0 : podstawa;
        }

        private static decimal StalaMiesiecznaPodstawaChorobowa(DataRow wyplata)
        {
            // This is the fixed monthly base: basic pay plus only the add-ons enabled for L4. For
            // example, 5000 with an included 300 DODATEK1 gives 5300.
            decimal podstawa = Wartosc(wyplata, "PLACA_PODSTAWOWA");

            for (int numerDodatku = 1; numerDodatku <= 3; numerDodatku++)
            {
                if (UwzgledniajDodatekPrzyL4(numerDodatku))
                    podstawa = podstawa + Wartosc(wyplata, string.Format("DODATEK{0}", numerDodatku));
            }

            return podstawa < 0 ? 0 : podstawa;
        }

        private static decimal PrzepracowaneMinuty(DataTable obecnoscDzien)
        {
            decimal minuty = 0;

            foreach (DataRow dzien in obecnoscDzien.Rows)
            {
                // Days flagged NIEDOTYCZY and days whose code RodzajNieobecnosci.Obecnosc rejects
                // add nothing.
                if (WartoscBool(dzien, "NIEDOTYCZY") || !RodzajNieobecnosci.Obecnosc(dzien["ID_NIEOBECNOSC"]))
                    continue;

                // Actual hours and minutes are summed in minutes. For example, 20 days of 8 h give
                // 9600.
                minuty += Wartosc(dzien, "ILOSC_FAKTYCZNA_G") * 60 + Wartosc(dzien, "ILOSC_FAKTYCZNA_M");
            }

            return minuty;
        }

        /// <summary>
        /// Besides the benefit codes in NieobecnosciDoKontynuacjiPodstawyChorobowego, codes 6, 5,
        /// 42, 8, 22 and 12 also mark a month whose base must be supplemented.
        /// </summary>
        private static bool NieobecnoscObnizaPodstaweChorobowego(object idNieobecnosc)
        {
            int id = Utils.ToInt(idNieobecnosc);

            if (Array.IndexOf(NieobecnosciDoKontynuacjiPodstawyChorobowego, id) >= 0)
                return true;

            // These extra codes lower the base but are not in the benefit list, so
            // DataDoUstaleniaPodstawyChorobowego does not treat them as benefit days.
            return id == 6 || id == 5 || id == 42 || id == 8 || id == 22 || id == 12;
        }

        private static bool MiesiacMaNieobecnoscObnizajacaPodstaweChorobowego(DataTable obecnoscDzien)
        {
            foreach (DataRow dzien in obecnoscDzien.Rows)
            {
                // One qualifying day is enough to mark the whole month, apart from days flagged
                // NIEDOTYCZY.
                if (!WartoscBool(dzien, "NIEDOTYCZY") && NieobecnoscObnizaPodstaweChorobowego(dzien["ID_NIEOBECNOSC"]))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Prefers the year and month from the joined MIESIAC row and falls back to the payment's
        /// own columns.
        /// </summary>
        private static int RokWyplaty(DataRow wyplata)
        {
            // ROK_MIESIACA exists only in rows from ObliczSredniaChorobowa's join with MIESIAC. A
            // 0 means it is missing and ROK is used instead.
            int rok = WartoscInt(wyplata, "ROK_MIESIACA");

            if (rok == 0)
                rok = WartoscInt(wyplata, "ROK");

            return rok;
        }

        private static int MiesiacWyplaty(DataRow wyplata)
        {
            int miesiac = WartoscInt(wyplata, "MIESIAC_MIESIACA");

            if (miesiac == 0)
                miesiac = WartoscInt(wyplata, "MIESIAC");

            return miesiac;
        }

        /// <summary>
        /// Matches attendance by year and month, otherwise by month id; with neither it returns
        /// null.
        /// </summary>
        private static DataRow ObecnoscDlaWyplaty(DataRow wyplata, int rok, int miesiac)
        {
            long idUmowa = Utils.ToLong(wyplata["ID_UMOWA"]);
            // The month id is read as an int and widened to long. It is only used when the year or
            // month is unknown.
            long idMiesiac = WartoscInt(wyplata, "ID_MIESIAC");
            string warunek = string.Format("ID_UMOWA = {0}", idUmowa);

            // Year and month take priority. The month id is the second choice, and with neither
            // there is no way to match attendance.
            if (rok > 0 && miesiac > 0)
                warunek += string.Format(" AND ROK = {0} AND MIESIAC = {1}", rok, miesiac);
            else if (idMiesiac > 0)
                warunek += string.Format(" AND ID_MIESIAC = {0}", idMiesiac);
            else
                return null;

            // Only the first matching attendance row is used, so one row per contract and month is
            // expected.
            return DataBase.TopSelect("*", "OBECNOSC", warunek);
        }

        /// <summary>
        /// Brings a base lowered by absences up to the full month. Monthly-paid contracts use the
        /// fixed pay plus L4-eligible add-ons when that is positive. Otherwise the base is scaled
        /// by norm/worked: 3000.00 with 9600 normative and 4800 worked minutes gives 6000.00. It is
        /// left unchanged when nothing was worked or the norm was met.
        /// </summary>
        private static decimal UzupelnionaPodstawaChorobowa(DataRow wyplata, decimal podstawa, decimal normatywneMinuty, decimal przepracowaneMinuty)
        {
            if (normatywneMinuty <= 0 || przepracowaneMinuty >= normatywneMinuty)
                return podstawa;

            // Payment type code 1 is compared directly with the stored value.
            if (WartoscInt(wyplata, "RODZAJ_WYNAGRODZENIA") == 1)
            {
                decimal stalaPodstawa = StalaMiesiecznaPodstawaChorobowa(wyplata);

                if (stalaPodstawa > 0)
                    return stalaPodstawa;
            }

            if (przepracowaneMinuty <= 0)
                return podstawa;

            // For hourly payments, or when the fixed base is 0 or less, the base is scaled by
            // norm/worked and rounded to 2 places.
            return Utils.Round2(podstawa * normatywneMinuty / przepracowaneMinuty);
        }

        /// <summary>
        /// True when the current benefit starts no later than the end of the month after the
        /// previous benefit's month. For example, a previous benefit on 15 March and a current one
        /// on 30 April gives true; 1 May gives false.
        /// </summary>
        private static bool PrzerwaKrotszaNizMiesiacKalendarzowy(DateTime dataPoprzedniegoSwiadczenia, DateTime dataBiezacegoSwiadczenia)
        {
            // This is the first day of the month after the previous benefit. From 15 March it is 1
            // April.
            DateTime raznyMiesiacPoprzedniegoSwiadczenia = new DateTime(dataPoprzedniegoSwiadczenia.Year, dataPoprzedniegoSwiadczenia.Month, 1).AddMonths(1);
            // This is the last day of that following month. From 1 April, adding a month and
            // removing a day gives 30 April.
            DateTime miesiacPoRaznym = raznyMiesiacPoprzedniegoSwiadczenia.AddMonths(1).AddDays(-1);

            return dataBiezacegoSwiadczenia.Date <= miesiacPoRaznym;
        }

        /// <summary>
        /// Finds the date whose preceding 12 months form the sickness base. Without an earlier
        /// benefit day, or when the break since the last one is a calendar month or longer, the
        /// date is the sickness start itself. Otherwise the base period is carried over from before
        /// the earlier sickness spell.
        /// </summary>
        private static DateTime DataDoUstaleniaPodstawyChorobowego(Editor wyplata, DateTime dataPoczChoroby)
        {
            string listaNieobecnosci = SqlListaNieobecnosciDoKontynuacjiPodstawyChorobowego();
            string warunekUmowa = "OD.NIEDOTYCZY = FALSE AND OD.ID_OBECNOSC = O.ID_OBECNOSC AND O.ID_UMOWA = " + wyplata["ID_UMOWA"].AsLong;
            // This finds this contract's latest benefit day before the sickness start, newest
            // first, across all months through the attendance join. Days flagged NIEDOTYCZY are
            // ignored.
            object ostatniaNadodzinowa = DataBase.SimpleSelect("OD.DATA", "OBECNOSC_DZIEN OD, OBECNOSC O", warunekUmowa + " AND OD.ID_NIEOBECNOSC IN (" + listaNieobecnosci + ") AND OD.DATA < " + Utils.ToOADateString(dataPoczChoroby), "OD.DATA DESC");

            // No earlier benefit day means there is nothing to carry over, so the current sickness
            // start sets the base window.
            if (BrakDaty(ostatniaNadodzinowa))
                return dataPoczChoroby;

            DateTime dataNadodzinowegoSwiadczenia = Utils.ToDate(ostatniaNadodzinowa);

            if (!PrzerwaKrotszaNizMiesiacKalendarzowy(dataNadodzinowegoSwiadczenia, dataPoczChoroby))
                return dataPoczChoroby;

            // This is the latest non-benefit day before that earlier benefit day, which is the day
            // just before the earlier spell. For example, with benefit days from 10 to 20 March,
            // it is 9 March or earlier.
            object ostatnieNiechorobowe = DataBase.SimpleSelect("OD.DATA", "OBECNOSC_DZIEN OD, OBECNOSC O", warunekUmowa + " AND NOT OD.ID_NIEOBECNOSC IN (" + listaNieobecnosci + ") AND OD.DATA < " + Utils.ToOADateString(dataNadodzinowegoSwiadczenia), "OD.DATA DESC");

            // A contract with benefit days but no earlier ordinary day falls back to the current
            // sickness start.
            if (BrakDaty(ostatnieNiechorobowe))
                return dataPoczChoroby;

            DateTime dataReferencyjna = Utils.ToDate(ostatnieNiechorobowe);

            // When the last non-benefit day is the last day of its month, the date moves to the
            // next day. ObliczSredniaChorobowa only counts months before the date's month, so this
            // keeps that fully worked month in the window. For example, 31 January becomes 1
            // February, so January is counted.
            if (dataReferencyjna.Day == DateTime.DaysInMonth(dataReferencyjna.Year, dataReferencyjna.Month))
                dataReferencyjna = dataReferencyjna.AddDays(1);

            return dataReferencyjna;
        }

        /// <summary>
        /// Average sick base over the 12 calendar months before the month of data; that month
        /// itself is excluded. Payments are matched by employee, or by contract when there is no
        /// employee id. Months with a base of zero or less are skipped.
        /// </summary>
        private static decimal ObliczSredniaChorobowa(Editor wyplata, DateTime data)
        {
            // The search is by employee when one is known, so payments from the same person's
            // other contracts also count. Without an employee id it is limited to this contract.
            string warunekPracownika;

            if (wyplata["ID_PRACOWNIK"].IsNull || wyplata["ID_PRACOWNIK"].AsLong == 0)
                warunekPracownika = "W.ID_UMOWA = " + wyplata["ID_UMOWA"].AsLong;
            else
                warunekPracownika = "W.ID_PRACOWNIK = " + wyplata["ID_PRACOWNIK"].AsLong;

            DateTime poczatkowyMiesiac = new DateTime(data.Year, data.Month, 1);
            // For data in March 2024 the window starts in March 2023 (24279) and stops before
            // 24291, so it covers March 2023 to February 2024.
            DateTime miesiacBazowy = poczatkowyMiesiac.AddMonths(-12);
            // Months are compared as year*12+month so the window can cross a year boundary. For
            // example, March 2024 gives 24291.
            int miesiacOd = miesiacBazowy.Year * 12 + miesiacBazowy.Month;
            int miesiacExclusiveDo = poczatkowyMiesiac.Year * 12 + poczatkowyMiesiac.Month;
            // Through the LEFT JOIN, payments whose month row is missing have NULL M.ROK. Their
            // comparison is then not true, so they are left out. Rows come in year and month
            // order.
            DataTable wyplaty = DataBase.Select("W.*, M.ROK AS ROK_MIESIACA, M.MIESIAC AS MIESIAC_MIESIACA", "WYPLATA W LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = W.ID_MIESIAC", warunekPracownika + string.Format(" AND (M.ROK * 12 + M.MIESIAC) >= {0} AND (M.ROK * 12 + M.MIESIAC) < {1}", miesiacOd, miesiacExclusiveDo), "M.ROK, M.MIESIAC");
            List<MiesiacPodstawyChorobowego> miesiace = new List<MiesiacPodstawyChorobowego>();

            foreach (DataRow wyplata2 in wyplaty.Rows)
            {
                // The base is computed per payment before attendance is read. A month with nothing
                // left after deductions never enters the average.
                decimal podstawa = PodstawaChorobowaZWyplaty(wyplata2);

                if (podstawa <= 0)
                    continue;

                int rok = RokWyplaty(wyplata2);
                int miesiac = MiesiacWyplaty(wyplata2);
                // Attendance is matched by the year and month resolved above, or else by the
                // payment's month id.
                DataRow obecnosc = ObecnoscDlaWyplaty(wyplata2, rok, miesiac);

                if (obecnosc == null)
                {
                    // A payment without an attendance record counts only if it was marked as a
                    // full month, and it is then treated as fully worked.
                    if (WartoscBool(wyplata2, "PELNY_MIESIAC"))
                        miesiace.Add(new MiesiacPodstawyChorobowego {
                            Podstawa = podstawa,
                            MaNormatyw = false,
                            PrzepracowanoCoNajmniejPolowe = true
                        });

                    continue;
                }

                // The month's norm and the day rows ordered by date feed the worked-minute and
                // lowering-absence checks below.
                decimal normatywneMinuty = NormatywnaLiczbaMinutObecnosci(obecnosc);
                DataTable obecnosci = DataBase.Select("*", "OBECNOSC_DZIEN", string.Format("ID_OBECNOSC = {0}", obecnosc["ID_OBECNOSC"]), "DATA");
                decimal przepracowaneMinuty = PrzepracowaneMinuty(obecnosci);
                // A month without a norm passes the half-worked test automatically, because the
                // test cannot be applied to it.
                bool maNormatyw = normatywneMinuty > 0;
                bool maNieobecnoscObnizajacaPodstawe = MiesiacMaNieobecnoscObnizajacaPodstaweChorobowego(obecnosci);
                // A month counts as "at least half worked" when it has no norm, or no absence that
                // lowers the base, or worked minutes × 2 ≥ normative minutes. For example, 4800
                // worked against 9600 normative passes.
                bool przepracowanoPolowe = !maNormatyw || !maNieobecnoscObnizajacaPodstawe || przepracowaneMinuty * 2 >= normatywneMinuty;

                miesiace.Add(new MiesiacPodstawyChorobowego {
                    Podstawa = maNieobecnoscObnizajacaPodstawe ? UzupelnionaPodstawaChorobowa(wyplata2, podstawa, normatywneMinuty, przepracowaneMinuty) : podstawa,
                    MaNormatyw = maNormatyw,
                    PrzepracowanoCoNajmniejPolowe = przepracowanoPolowe
                });
            }

            if (miesiace.Count == 0)
                return 0;

            // This becomes true if at least one month has no norm or was at least half worked.
            // Then only such months are averaged.
            bool przepracowanoCoNajmniejPolowe = false;

            // If any month meets the half-worked rule, months that fail it are left out. If none
            // meets it, every collected month is averaged.
            foreach (MiesiacPodstawyChorobowego miesiac in miesiace)
            {
                if (!miesiac.MaNormatyw || miesiac.PrzepracowanoCoNajmniejPolowe)
                {
                    przepracowanoCoNajmniejPolowe = true;
                    break;
                }
            }

            decimal podstawaSuma = 0;
            int liczbaMiesiecy = 0;

            foreach (MiesiacPodstawyChorobowego miesiac in miesiace)
            {
                if (!przepracowanoCoNajmniejPolowe || !miesiac.MaNormatyw || miesiac.PrzepracowanoCoNajmniejPolowe)
                {
                    podstawaSuma += miesiac.Podstawa;
                    liczbaMiesiecy++;
                }
            }

            if (liczbaMiesiecy == 0)
                return 0;

            // This is a plain mean without rounding. For example, months of 5000 and 6000 average
            // to 5500.
            return podstawaSuma / liczbaMiesiecy;
        }

        public static decimal ObliczSrednia(Editor wyplata, DateTime data, string pole)
        {
            // BRUTTO takes the sickness-base path. Other fields average the 12 months before data
            // that were marked full months. A result of zero or less falls back to the contract's
            // pay plus eligible add-ons.
            if (pole == "BRUTTO")
            {
                // The sickness path averages the 12 months before the month of data, using
                // supplemented bases per month.
                decimal podstawaChorobowa = ObliczSredniaChorobowa(wyplata, data);

                if (podstawaChorobowa <= 0)
                {
                    // This fallback reads only basic pay and add-ons from the contract. A missing
                    // contract yields 0.
                    DataRow umowa = DataBase.TopSelect("PLACA_PODSTAWOWA, DODATEK1, DODATEK2, DODATEK3", "UMOWA", string.Format("ID_UMOWA = {0}", wyplata["ID_UMOWA"].AsLong));

                    if (umowa == null)
                        return 0;

                    podstawaChorobowa = PodstawaDomyslnaSredniej(umowa, pole);
                }

                return podstawaChorobowa;
            }

            string warunek;
            // The field is checked first, because WyrazenieSredniej throws for any field other
            // than BRUTTO or PODSTAWA_EKWIWALENT.
            string wyrazenie = WyrazenieSredniej(pole);
            // Every column in the expression gets the W. alias to match the joined query.
            string wyrazenieW = "W." + wyrazenie.Replace(" - ", " - W.");

            if (wyplata["ID_PRACOWNIK"].IsNull || wyplata["ID_PRACOWNIK"].AsLong == 0)
                warunek = "W.ID_UMOWA = " + wyplata["ID_UMOWA"].AsLong;
            else
                warunek = "W.ID_PRACOWNIK = " + wyplata["ID_PRACOWNIK"].AsLong;

            // Each of the 12 months before data is listed as its own month/year pair, so the
            // window can cross a year boundary. AVG takes only payments with PELNY_MIESIAC set,
            // and PELNY_MIESIAC is filled by ObliczPodstawy.
            decimal srednia = Utils.ToDecimal(DataBase.SimpleSelect("AVG(" + wyrazenieW + ")", "WYPLATA W LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = W.ID_MIESIAC", "W.PELNY_MIESIAC = TRUE AND " + warunek + " AND (M.MIESIAC = " + data.AddMonths(-1).Month + " AND M.ROK = " + data.AddMonths(-1).Year + " OR M.MIESIAC = " + data.AddMonths(-2).Month + " AND M.ROK = " + data.AddMonths(-2).Year + " OR M.MIESIAC = " + data.AddMonths(-3).Month + " AND M.ROK = " + data.AddMonths(-3).Year + " OR M.MIESIAC = " + data.AddMonths(-4).Month + " AND M.ROK = " + data.AddMonths(-4).Year + " OR M.MIESIAC = " + data.AddMonths(-5).Month + " AND M.ROK = " + data.AddMonths(-5).Year + " OR M.MIESIAC = " + data.AddMonths(-6).Month + " AND M.ROK = " + data.AddMonths(-6).Year + " OR M.MIESIAC = " + data.AddMonths(-7).Month + " AND M.ROK = " + data.AddMonths(-7).Year + " OR M.MIESIAC = " + data.AddMonths(-8).Month + " AND M.ROK = " + data.AddMonths(-8).Year + " OR M.MIESIAC = " + data.AddMonths(-9).Month + " AND M.ROK = " + data.AddMonths(-9).Year + " OR M.MIESIAC = " + data.AddMonths(-10).Month + " AND M.ROK = " + data.AddMonths(-10).Year + " OR M.MIESIAC = " + data.AddMonths(-11).Month + " AND M.ROK = " + data.AddMonths(-11).Year + " OR M.MIESIAC = " + data.AddMonths(-12).Month + " AND M.ROK = " + data.AddMonths(-12).Year + ")"));

            // An empty result, as well as a zero or negative average, falls back to the contract's
            // pay plus eligible add-ons.
            if (srednia <= 0)
            {
                DataRow umowa = DataBase.TopSelect("PLACA_PODSTAWOWA, DODATEK1, DODATEK2, DODATEK3", "UMOWA", string.Format("ID_UMOWA = {0}", wyplata["ID_UMOWA"].AsLong));

                if (umowa == null)
                    return 0;

                srednia = PodstawaDomyslnaSredniej(umowa, pole);
            }

            return srednia;
        }

        public static void ObliczEkwiwalent(Editor wyplata)
        {
            decimal ekwiwalent;
            // The contract supplies working-time columns. A missing contract row would have no
            // values for the part-time check.
            DataRow umowa = DataBase.TopSelect("*", "UMOWA", string.Format("ID_UMOWA = {0}", wyplata["ID_UMOWA"].AsLong));

            // Calling WspolczynnikEkwiwalentu with 1/1 gives the full-time coefficient. For
            // example, 6000 in 2024 gives 6000 / 20.92 = 286.81 per day.
            decimal podstawaEkwiwalentMiesieczna = wyplata["PODSTAWA_CALOSCI_EKWIWALENTU"].AsDecimal / SkladnikPlacowy.WspolczynnikEkwiwalentu(wyplata["ROK"].AsInt, wyplata["MIESIAC"].AsInt, 1, 1);

            if (Utils.ToInt(umowa["ETAT_PRZEZ"]) != 0 && Utils.ToInt(umowa["ETAT"]) != 0 && Utils.ToInt(umowa["PELEN_ETAT"]) != 0)
            {
                // For part-time work the daily base is spread over the contract's daily hours and
                // the days are turned into hours. For example, ETAT 1, ETAT_PRZEZ 2 and PELEN_ETAT
                // 8 give 4. Then 286.81 / 4 = 71.70, and 3 days × 4 = 12 hours, so the equivalent
                // is 860.40.
                decimal winiety = Utils.ToDecimal(umowa["ETAT"]) * Utils.ToDecimal(umowa["PELEN_ETAT"]) / Utils.ToDecimal(umowa["ETAT_PRZEZ"]);
                // Both the hourly base and the hour count are rounded to 2 places before they are
                // multiplied, and the product is rounded again when it is stored.
                decimal podstawaBrakujacych = Utils.Round2(podstawaEkwiwalentMiesieczna / winiety);
                decimal brakujace = Utils.Round2(wyplata["EKWIWALENT_DNI"].AsDecimal * winiety);
                ekwiwalent = podstawaBrakujacych * brakujace;
            }
            else
            {
                // The full-time branch multiplies the daily base by the integer day count. For
                // example, 286.81 × 3 gives 860.43.
                ekwiwalent = podstawaEkwiwalentMiesieczna * wyplata["EKWIWALENT_DNI"].AsInt;
            }

            // The result goes only to EKWIWALENT_URLOPOWY. ObliczPodstawy adds it to gross and
            // uses it to decide TYLKO_ZASILEK.
            wyplata["EKWIWALENT_URLOPOWY"].Value = Utils.Round2(ekwiwalent);
        }

        public static void ObliczPodstawy(Editor wyplata, int idZatrudnienie)
        {
            // These accumulators collect money by kind while the day loop runs. They are written
            // to payment fields or used for gross only after the loop.
            decimal sumaNadgodzin = 0;
            decimal dodatekNadgodzinowy = 0;
            decimal sumaNocek = 0;
            decimal sumaUrlopow = 0;
            decimal podstawaEkwiwalent = 0;
            decimal zwrotDelegacji = 0;
            decimal wirtualnaDieta = 0;
            decimal placaZaPrace = 0;
            decimal brutto = 0;
            decimal stawkaDzienna = 0;
            decimal swiadczeniaChorobowe;
            decimal zasilekZus;

            bool jestDelegacja = false;
            bool delegacjaDoKierowcy = false;
            bool jestWynagrodzenieZaPrace = false;
            bool jestChoroba = false;

            int liczbaDni = 0;
            int dniChorobyRazem = 0;

            // data starts as the first day of the payment month. It becomes the sickness start
            // once one is found, for the minimum base and the divisor.
            DateTime data = new DateTime(wyplata["ROK"].AsInt, wyplata["MIESIAC"].AsInt, 1);
            DataRow umowa = DataBase.TopSelect("*", "UMOWA", string.Format("ID_UMOWA = {0}", wyplata["ID_UMOWA"].AsLong));

            // The attendance-based path runs only when the payment has a contract and its
            // employment type is neither UmowaZlecenia nor UmowaDzielo. Other payments skip to the
            // contributions with no sickness amounts.
            if (!wyplata["ID_UMOWA"].IsNull && idZatrudnienie != RodzajZatrudnienia.UmowaZlecenia && idZatrudnienie != RodzajZatrudnienia.UmowaDzielo)
            {
                DataRow obecnosc = DataBase.TopSelect("*", "OBECNOSC", string.Format("ID_UMOWA = {0} AND ID_MIESIAC = {1}", wyplata["ID_UMOWA"].AsLong, wyplata["ID_MIESIAC"].AsLong));

                // With no attendance or no day rows, the method returns before any field is
                // written, so gross stays as Przelicz set it.
                if (obecnosc == null)
                    return;

                DataTable obecnosciDzien = DataBase.Select("*", "OBECNOSC_DZIEN", string.Format("ID_OBECNOSC = {0}", obecnosc["ID_OBECNOSC"]), "DATA");

                if (obecnosciDzien.Rows.Count == 0)
                    return;

                // Rows are ordered by DATA, so the first one gives the year and month used for the
                // minimum wage.
                DataRow pierwszyDzien = obecnosciDzien.Rows[0];
                // Normative hours as a decimal. For example, 160 h 30 m gives 160.5.
                decimal godzinyNormatywne = Utils.ToDecimal(obecnosc["ILOSC_NORMATYWNA_G"]) + Utils.ToDecimal(obecnosc["ILOSC_NORMATYWNA_M"]) / 60;
                decimal stawkaNocna;
                decimal stawkaGodzinowa;
                decimal stawkaPodstawowa;
                decimal stawkaNadgodzin;
                decimal placaMiesieczna;

                if (Utils.ToDecimal(umowa["ETAT"]) == 0 || Utils.ToDecimal(umowa["ETAT_PRZEZ"]) == 0 || godzinyNormatywne == 0)
                {
                    stawkaNocna = 0;
                }
                else
                {
                    // Night supplement per hour is 20% of the minimum wage divided by the month's
                    // normative hours, times the working-time fraction. For example, 4300 over 168
                    // hours at full time gives 5.12.
                    stawkaNocna = Utils.Round2(0.2M * (SkladnikPlacowy.WynagrodzenieMinimalne(Utils.ToDate(pierwszyDzien["DATA"]).Year, Utils.ToDate(pierwszyDzien["DATA"]).Month) / godzinyNormatywne) * (Utils.ToDecimal(umowa["ETAT"]) / Utils.ToDecimal(umowa["ETAT_PRZEZ"])));
                }

                if (wyplata["RODZAJ_WYNAGRODZENIA"].AsInt == RodzajWynagrodzenia.Miesieczne)
                {
                    // Monthly pay here includes only add-ons enabled for L4. It sets the sick-day
                    // deduction and the hourly average fallback.
                    placaMiesieczna = wyplata["PLACA_PODSTAWOWA"].AsDecimal + SumaDodatkow(wyplata, UwzgledniajDodatekPrzyL4);

                    // The day rate is gross divided by normative days. For example, 6000 over 20
                    // days gives 300, and it pays leave, delegation and sick-day top-ups.
                    if (Utils.ToDecimal(obecnosc["NORMATYWNA_ILOSC_DNI"]) != 0)
                        stawkaDzienna = wyplata["BRUTTO"].AsDecimal / Utils.ToDecimal(obecnosc["NORMATYWNA_ILOSC_DNI"]);
                    else
                        stawkaDzienna = 0;

                    if (godzinyNormatywne != 0)
                    {
                        // The hourly rates divide gross, basic pay and overtime pay by normative
                        // hours. For example, 6000 over 160 h gives 37.50.
                        stawkaGodzinowa = wyplata["BRUTTO"].AsDecimal / godzinyNormatywne;
                        stawkaPodstawowa = wyplata["PLACA_PODSTAWOWA"].AsDecimal / godzinyNormatywne;
                        // The overtime rate adds only the add-ons that
                        // UwzgledniajDodatekPrzyNadgodzinach allows, which by default is all
                        // three.
                        stawkaNadgodzin = (wyplata["PLACA_PODSTAWOWA"].AsDecimal + SumaDodatkow(wyplata, UwzgledniajDodatekPrzyNadgodzinach)) / godzinyNormatywne;
                    }
                    else
                    {
                        stawkaGodzinowa = 0;
                        stawkaPodstawowa = 0;
                        stawkaNadgodzin = 0;
                    }
                }
                else // stawka godzinowa
                {
                    stawkaGodzinowa = wyplata["STAWKA_GODZINOWA"].AsDecimal;
                    stawkaPodstawowa = wyplata["STAWKA_GODZINOWA"].AsDecimal;
                    stawkaNadgodzin = wyplata["STAWKA_GODZINOWA"].AsDecimal;

                    // For hourly pay, the day rate is the rate times daily norm hours. For
                    // example, 30 × 8 gives 240.
                    if (Utils.ToDecimal(umowa["ETAT_PRZEZ"]) != 0)
                        stawkaDzienna = stawkaGodzinowa * KalendarzPracy.NormatywnaLiczbaGodzinCzasuPracy(umowa);
                    else
                        stawkaDzienna = 0;

                    // Hourly monthly pay is the day rate times normative days plus L4 add-ons. For
                    // example, 240 × 20 + 300 gives 5100.
                    placaMiesieczna = stawkaDzienna * Utils.ToDecimal(obecnosc["NORMATYWNA_ILOSC_DNI"]) + SumaDodatkow(wyplata, UwzgledniajDodatekPrzyL4);
                }

                // The downtime share of the day rate defaults to 50%.
                decimal ekwiwalentZaPrzestoj = Settings.ReadDecimal("Preferencje", "ProcentPrzestoju", 50) * stawkaDzienna / 100;

                // The computed day rate is always stored, even when a manual KWOTA_URLOP overrides
                // it below.
                wyplata["KWOTA_URLOP_WYLICZONA"].Value = stawkaDzienna;

                decimal stawkaUrlopu;

                // A manual KWOTA_URLOP overrides the computed daily leave rate.
                if (wyplata["KWOTA_URLOP"].IsNull)
                    stawkaUrlopu = wyplata["KWOTA_URLOP_WYLICZONA"].AsDecimal;
                else
                    stawkaUrlopu = wyplata["KWOTA_URLOP"].AsDecimal;

                // dni wynagrodzenia chorobowego płatnego przez pracodawcę
                int dniWynagrodzenia70 = 0;
                int dniWynagrodzenia75 = 0;
                int dniWynagrodzenia80 = 0;
                int dniWynagrodzenia815 = 0;
                int dniWynagrodzenia90 = 0;
                int dniWynagrodzenia100 = 0;

                // dni zasiłku
                int dniZasilku60 = 0;
                int dniZasilku70 = 0;
                int dniZasilku75 = 0;
                int dniZasilku80 = 0;
                int dniZasilku815 = 0;
                int dniZasilku90 = 0;
                int dniZasilku100 = 0;

                // wszystkie dni świadczeń chorobowych
                int dni60 = 0;
                int dni70 = 0;
                int dni75 = 0;
                int dni80 = 0;
                int dni815 = 0;
                int dni90 = 0;
                int dni100 = 0;

                int dniMacierzynskie = 0;
                int dniWolne = 0;
                int dniNieplatne = 0;
                int dniNieDotyczy = 0;

                decimal stawka60;
                decimal stawka70;
                decimal stawka75;
                decimal stawka80;
                decimal stawka815;
                decimal stawka90;
                decimal stawka100;
                decimal potracenieZaDzien;
                // This counts actual minutes only on days with codes 2, 31 or 32. It feeds
                // PELNY_MIESIAC and STOSUNEK.
                decimal przepracowaneMinuty = 0;

                bool pierwszeWynagrodzenieChorobowe = false;
                // dataChoroby stays at the month's first day unless a benefit day is found.
                DateTime dataChoroby = data;

                foreach (DataRow dzien in obecnosciDzien.Rows)
                {
                    if (Utils.ToBool(dzien["NIEDOTYCZY"]))
                        continue;

                    int rodzaj = Utils.ToInt(dzien["ID_NIEOBECNOSC"]);

                    if (Array.IndexOf(NieobecnosciDoKontynuacjiPodstawyChorobowego, rodzaj) >= 0)
                    {
                        // Only the first benefit day in date order sets the sickness start and the
                        // "first sick pay" flag; the loop stops there.
                        pierwszeWynagrodzenieChorobowe = rodzaj == 24 || rodzaj == 9 || rodzaj == 15;
                        jestChoroba = true;
                        dataChoroby = Utils.ToDate(dzien["DATA"]);
                        break;
                    }
                }

                decimal wsp;

                // The working-time fraction, with 1 when either part is zero. For example, ETAT 1
                // and ETAT_PRZEZ 2 give 0.5.
                if (Utils.ToDecimal(umowa["ETAT"]) == 0 || Utils.ToDecimal(umowa["ETAT_PRZEZ"]) == 0)
                    wsp = decimal.One;
                else
                    wsp = Utils.ToDecimal(umowa["ETAT"]) / Utils.ToDecimal(umowa["ETAT_PRZEZ"]);

                if (jestChoroba)
                {
                    // Moving data to the sickness start keeps the same year and month, because the
                    // day rows belong to the payment month.
                    data = dataChoroby;
                    // This is the date whose preceding 12 months give the average. It may be
                    // earlier than the sickness start when an earlier spell is carried over.
                    DateTime dataPodstawy = DataDoUstaleniaPodstawyChorobowego(wyplata, dataChoroby);
                    decimal srednia;
                    decimal podstawaChorobowa;

                    // A manually set SREDNIA takes priority; the computed value is only stored in
                    // SREDNIA_WYLICZONA.
                    if (wyplata["SREDNIA"].IsNull)
                    {
                        // ObliczSrednia with BRUTTO uses the sickness-base path and falls back to
                        // contract pay when there is no history.
                        srednia = ObliczSrednia(wyplata, dataPodstawy, "BRUTTO");

                        // For hourly pay, a zero average falls back to this month's monthly pay.
                        if (wyplata["RODZAJ_WYNAGRODZENIA"].AsInt == RodzajWynagrodzenia.Godzinowe && srednia == 0)
                            srednia = placaMiesieczna;

                        // SREDNIA_WYLICZONA is written only on the computed path, so a manual
                        // SREDNIA leaves the previously computed value untouched.
                        wyplata["SREDNIA_WYLICZONA"].Value = srednia;
                    }
                    else
                    {
                        srednia = wyplata["SREDNIA"].AsDecimal;
                    }

                    if (Umowa.OsobaWspolpracujaca(idZatrudnienie))
                    {
                        // Cooperating persons lose 2.45% only when sickness insurance applies. For
                        // example, 6000.00 gives 5853.00, or 6000.00 without it.
                        if (wyplata["UWZGLEDNIJ_CHOROBOWE"].AsBoolean)
                            podstawaChorobowa = srednia - srednia * 0.0245m;
                        else
                            podstawaChorobowa = srednia;
                    }
                    else
                    {
                        // 0.1371 is the sum of the employee's pension (0.0976), disability (0.015)
                        // and sickness (0.0245) rates. For example, an average of 6000.00 gives a
                        // base of 5177.40.
                        podstawaChorobowa = srednia - srednia * 0.1371m;
                    }

                    // The minimum sickness base is scaled by the working-time fraction. For
                    // example, half-time in 2025 gives 2013.15.
                    if (Utils.ToBool(umowa["MINIMALNA_PODSTAWA_CHOROBOWEGO"]) && podstawaChorobowa < SkladnikPlacowy.MinimalnaPodstawaChorobowego(data.Year, data.Month) * wsp)
                        podstawaChorobowa = SkladnikPlacowy.MinimalnaPodstawaChorobowego(data.Year, data.Month) * wsp;

                    // Employees use a fixed divisor of 30; cooperating persons use the number of
                    // days in the month.
                    int dzielnik = 30;

                    if (Umowa.OsobaWspolpracujaca(idZatrudnienie))
                        dzielnik = DateTime.DaysInMonth(data.Year, data.Month);

                    // Each rate is the daily base times its percentage. For example, 5177.40 / 30
                    // gives 172.58 at 100% and 138.064 at 80%. These are not rounded until the
                    // totals are.
                    stawka60 = podstawaChorobowa / dzielnik * 0.60M;
                    stawka70 = podstawaChorobowa / dzielnik * 0.70M;
                    stawka75 = podstawaChorobowa / dzielnik * 0.75M;
                    stawka80 = podstawaChorobowa / dzielnik * 0.80M;
                    stawka815 = podstawaChorobowa / dzielnik * 0.815M;
                    stawka90 = podstawaChorobowa / dzielnik * 0.90M;
                    stawka100 = podstawaChorobowa / dzielnik;

                    // Only monthly pay is cut for sick days, by 1/divisor of the monthly pay per
                    // day; hourly pay is never earned for those days.
                    if (wyplata["RODZAJ_WYNAGRODZENIA"].AsInt == RodzajWynagrodzenia.Miesieczne)
                        potracenieZaDzien = placaMiesieczna / dzielnik;
                    else
                        potracenieZaDzien = 0;
                }
                else
                {
                    stawka60 = 0;
                    stawka70 = 0;
                    stawka75 = 0;
                    stawka80 = 0;
                    stawka815 = 0;
                    stawka90 = 0;
                    stawka100 = 0;
                    potracenieZaDzien = 0;
                }

                // On a day scheduled as working and not a day off, a monthly-paid contract gets
                // its day rate plus the benefit, minus 1/divisor of the monthly pay, and the day
                // rate also goes into the leave-equivalent base. Other days get only the benefit,
                // minus the deduction for monthly pay.
                void DoliczDzienChoroby(DataRow dzien, decimal stawka)
                {
                    // Each sick day checks the schedule and the day-off calendar on its own date.
                    // This decides whether the day rate is paid on top of the benefit.
                    DateTime dataDnia = Utils.ToDate(dzien["DATA"]);

                    if (KalendarzPracy.DzienRoboczyWedlugHarmonogramu(umowa, dataDnia) && !KalendarzPracy.DzienWolny(dataDnia))
                    {
                        if (wyplata["RODZAJ_WYNAGRODZENIA"].AsInt == RodzajWynagrodzenia.Miesieczne)
                            brutto = brutto + stawkaDzienna + stawka - potracenieZaDzien;
                        else
                            brutto += stawka;

                        // Only scheduled working sick days add the day rate to the
                        // leave-equivalent base. Other sick days add nothing to it.
                        podstawaEkwiwalent += stawkaDzienna;
                    }
                    else if (wyplata["RODZAJ_WYNAGRODZENIA"].AsInt == RodzajWynagrodzenia.Miesieczne)
                    {
                        brutto = brutto + stawka - potracenieZaDzien;
                    }
                    else
                    {
                        brutto += stawka;
                    }
                }

                foreach (DataRow dzien in obecnosciDzien.Rows)
                {
                    if (Utils.ToBool(dzien["NIEDOTYCZY"]))
                    {
                        // NIEDOTYCZY days only count toward dniNieDotyczy. The gross branch uses
                        // that count to tell whether every applicable day was sick.
                        dniNieDotyczy++;
                        continue;
                    }

                    // Each code goes into at most one branch below. Codes not listed add no money
                    // and are not counted.
                    int rodzaj = Utils.ToInt(dzien["ID_NIEOBECNOSC"]);

                    // Codes 2, 31 and 32 are paid as worked time from the day's actual, care,
                    // overtime, downtime and night hours.
                    if (rodzaj == 2 || rodzaj == 31 || rodzaj == 32)
                    {
                        // Each hour and minute pair becomes decimal hours. For example, 7 h 45 m
                        // gives 7.75.
                        decimal godziny = Utils.ToDecimal(dzien["ILOSC_FAKTYCZNA_G"]) + Utils.ToDecimal(dzien["ILOSC_FAKTYCZNA_M"]) / 60;
                        decimal opieka = Utils.ToDecimal(dzien["PLATNA_OPIEKA_DZIECKO_G"]) + Utils.ToDecimal(dzien["PLATNA_OPIEKA_DZIECKO_M"]) / 60;
                        decimal pom50 = Utils.ToDecimal(dzien["NADGODZINY50_G"]) + Utils.ToDecimal(dzien["NADGODZINY50_M"]) / 60;
                        decimal pom100 = Utils.ToDecimal(dzien["NADGODZINY100_G"]) + Utils.ToDecimal(dzien["NADGODZINY100_M"]) / 60;
                        decimal silaWyzsza = Utils.ToDecimal(dzien["SILA_WYZSZA_G"]) + Utils.ToDecimal(dzien["SILA_WYZSZA_M"]) / 60;
                        decimal nocki = Utils.ToDecimal(dzien["NOCKI_G"]) + Utils.ToDecimal(dzien["NOCKI_M"]) / 60;

                        brutto += stawkaGodzinowa * godziny; // rzeczywisty
                        brutto += stawkaGodzinowa * opieka; // opieka
                        // Actual hours already include overtime, so overtime is taken out at the
                        // plain rate and added back at 150% and 200% on the overtime rate.
                        brutto -= stawkaGodzinowa * (pom50 + pom100); // normalny rzeczywisty bez nadgodzin
                        // For 9 actual hours with 1 h at 50%, and both rates at 37.50: 337.50 −
                        // 37.50 + 56.25 gives 356.25 for the day.
                        brutto += stawkaNadgodzin * 1.5M * pom50;
                        brutto += stawkaNadgodzin * 2.0M * pom100;
                        // Downtime hours recorded in SILA_WYZSZA are paid at half the basic rate,
                        // without add-ons.
                        brutto += stawkaPodstawowa * 0.5M * silaWyzsza; // niezawinione
                        brutto += stawkaNocna * nocki; // nocki

                        // The leave-equivalent base takes only the overtime supplement (50% or
                        // 100%) and the night supplement, because the plain hours are paid as
                        // leave anyway.
                        podstawaEkwiwalent += stawkaGodzinowa * 0.5M * pom50;
                        podstawaEkwiwalent += stawkaGodzinowa * 1.0M * pom100;
                        podstawaEkwiwalent += stawkaNocna * nocki;

                        // Overtime pay goes into NADGODZINY in full, including the plain part.
                        // dodatekNadgodzinowy holds only the 50% and 100% supplements.
                        sumaNadgodzin += stawkaNadgodzin * 1.5M * pom50;
                        sumaNadgodzin += stawkaNadgodzin * 2.0M * pom100;
                        dodatekNadgodzinowy += stawkaNadgodzin * 0.5M * pom50;
                        dodatekNadgodzinowy += stawkaNadgodzin * 1.0M * pom100;
                        sumaNocek += stawkaNocna * nocki;

                        // placaZaPrace collects all actual hours at the plain rate. Hourly pay
                        // later builds PLACA_PODSTAWOWA from it.
                        placaZaPrace += stawkaGodzinowa * godziny;
                        // Only these codes add worked minutes here, unlike PrzepracowaneMinuty,
                        // which goes by RodzajNieobecnosci.Obecnosc.
                        przepracowaneMinuty = przepracowaneMinuty + Utils.ToDecimal(dzien["ILOSC_FAKTYCZNA_G"]) * 60 + Utils.ToDecimal(dzien["ILOSC_FAKTYCZNA_M"]);
                        jestWynagrodzenieZaPrace = true;
                    }
                    else if (Array.IndexOf(NieobecnosciDoKontynuacjiPodstawyChorobowego, rodzaj) >= 0)
                    {
                        // Codes 9, 16, 27, 10 and 30 are paid at 80%. Only code 9 counts as
                        // employer sick pay, and the others count as benefit days.
                        if (rodzaj == 9 || rodzaj == 16 || rodzaj == 27 || rodzaj == 10 || rodzaj == 30)
                        {
                            if (rodzaj == 9)
                                dniWynagrodzenia80++;
                            else
                                dniZasilku80++;

                            dni80++;
                            DoliczDzienChoroby(dzien, stawka80);

                            // Within this group, code 27 also counts toward dniMacierzynskie,
                            // which decides the 1000 floor.
                            if (rodzaj == 27 || rodzaj == 4)
                                dniMacierzynskie++;
                        }
                        else if (rodzaj == 38)
                        {
                            dniZasilku70++;
                            dni70++;
                            DoliczDzienChoroby(dzien, stawka70);
                            dniMacierzynskie++;
                        }
                        else if (rodzaj == 37 || rodzaj == 41)
                        {
                            dniZasilku815++;
                            dni815++;
                            DoliczDzienChoroby(dzien, stawka815);
                            dniMacierzynskie++;
                        }
                        else if (rodzaj == 24 || rodzaj == 25)
                        {
                            // Code 24 is employer sick pay at 70%, and code 25 is a benefit at the
                            // same rate.
                            if (rodzaj == 24)
                                dniWynagrodzenia70++;
                            else
                                dniZasilku70++;

                            dni70++;
                            DoliczDzienChoroby(dzien, stawka70);
                        }
                        else if (rodzaj == 15 || rodzaj == 17 || rodzaj == 4 || rodzaj == 23 || rodzaj == 34)
                        {
                            // Code 15 is employer sick pay at 100%. Codes 17, 4, 23 and 34 are
                            // benefits at 100%, and code 4 also counts toward dniMacierzynskie.
                            if (rodzaj == 15)
                                dniWynagrodzenia100++;
                            else
                                dniZasilku100++;

                            dni100++;

                            if (rodzaj == 4)
                                dniMacierzynskie++;

                            DoliczDzienChoroby(dzien, stawka100);
                        }
                        else if (rodzaj == 21)
                        {
                            // Code 21 is a benefit day at 60%.
                            dniZasilku60++;
                            dni60++;
                            DoliczDzienChoroby(dzien, stawka60);
                        }
                        else if (rodzaj == 26)
                        {
                            // Code 26 is a benefit day at 90%.
                            dniZasilku90++;
                            dni90++;
                            DoliczDzienChoroby(dzien, stawka90);
                        }
                        else if (rodzaj == 28)
                        {
                            // Code 28 is a benefit day at 75%.
                            dniZasilku75++;
                            dni75++;
                            DoliczDzienChoroby(dzien, stawka75);
                        }
                    }
                    else if (rodzaj == 3 || rodzaj == 29 || rodzaj == 18 || rodzaj == 7 || rodzaj == 40 || rodzaj == 11 || rodzaj == 14)
                    {
                        // Codes 3, 29, 18 and 7 are paid at the leave rate and also add to URLOP.
                        // Codes 40, 11 and 14 are paid at the day rate without adding to URLOP.
                        if (rodzaj == 3 || rodzaj == 29 || rodzaj == 18 || rodzaj == 7)
                        {
                            sumaUrlopow += stawkaUrlopu;
                            brutto += stawkaUrlopu;
                            podstawaEkwiwalent += stawkaUrlopu;
                        }
                        else
                        {
                            brutto += stawkaDzienna;
                            podstawaEkwiwalent += stawkaDzienna;
                        }

                        jestWynagrodzenieZaPrace = true;
                    }
                    else if (rodzaj == 33)
                    {
                        // Code 33 pays the downtime share of the day rate. With the default 50%
                        // and a 300 day rate, that is 150.
                        brutto += ekwiwalentZaPrzestoj;
                        podstawaEkwiwalent += ekwiwalentZaPrzestoj;
                        jestWynagrodzenieZaPrace = true;
                    }
                    else if (rodzaj == 13)
                    {
                        // Code 13 pays the day rate, and the day's ZWROT_DELEGACJI is summed into
                        // the payment's reimbursement. It does not enter gross.
                        brutto += stawkaDzienna;
                        podstawaEkwiwalent += stawkaDzienna;
                        zwrotDelegacji += Utils.ToDecimal(dzien["ZWROT_DELEGACJI"]);
                        jestDelegacja = true;
                        jestWynagrodzenieZaPrace = true;
                    }
                    else if (rodzaj == 35)
                    {
                        // Code 35 pays the day rate and sums ZWROT_DELEGACJI as a virtual diet.
                        // That diet later lowers the social base and taxable gross.
                        brutto += stawkaDzienna;
                        podstawaEkwiwalent += stawkaDzienna;
                        wirtualnaDieta += Utils.ToDecimal(dzien["ZWROT_DELEGACJI"]);
                        jestDelegacja = true;
                        jestWynagrodzenieZaPrace = true;
                        delegacjaDoKierowcy = true;
                    }
                    else if (rodzaj == 1)
                    {
                        dniWolne++;
                    }
                    else if (rodzaj == 19)
                    {
                        // Code 19 adds no money, but it counts as paid work for choosing gross and
                        // for TYLKO_ZASILEK.
                        jestWynagrodzenieZaPrace = true;
                    }
                    else if (rodzaj == 6 || rodzaj == 5 || rodzaj == 42)
                    {
                        // Unpaid days are only counted. When every day is unpaid and nothing was
                        // worked, TYLKO_ZASILEK is set.
                        dniNieplatne++;
                    }
                }

                decimal normatywneMinuty = Utils.ToDecimal(obecnosc["ILOSC_NORMATYWNA_G"]) * 60 + Utils.ToDecimal(obecnosc["ILOSC_NORMATYWNA_M"]);

                // PELNY_MIESIAC means at least half the normative minutes were worked.
                // ObliczSrednia relies on this to choose months.
                wyplata["PELNY_MIESIAC"].Value = normatywneMinuty > 0 && przepracowaneMinuty * 2 >= normatywneMinuty;
                // STOSUNEK is the worked/normative ratio. It is 0 when there is no norm, and the
                // creator cost in Przelicz uses it.
                wyplata["STOSUNEK"].Value = normatywneMinuty > 0 ? przepracowaneMinuty / normatywneMinuty : 0;

                // Only employer-paid days count here. For example, 3 days of code 9 at 138.064
                // give 414.19 after rounding.
                decimal wynagrodzenieChorobowe = stawka70 * dniWynagrodzenia70 + stawka75 * dniWynagrodzenia75 + stawka80 * dniWynagrodzenia80 + stawka815 * dniWynagrodzenia815 + stawka90 * dniWynagrodzenia90 + stawka100 * dniWynagrodzenia100;
                // This total covers every sickness day, employer-paid or not. The social base
                // removes it later.
                swiadczeniaChorobowe = stawka60 * dni60 + stawka70 * dni70 + stawka75 * dni75 + stawka80 * dni80 + stawka815 * dni815 + stawka90 * dni90 + stawka100 * dni100;

                wyplata["WIRTUALNA_DIETA"].Value = Utils.Round2(wirtualnaDieta);
                wyplata["ZWROT_DELEGACJI"].Value = Utils.Round2(zwrotDelegacji);
                wyplata["JEST_DELEGACJA"].Value = jestDelegacja;
                wyplata["PODSTAWA_EKWIWALENT"].Value = Utils.Round2(podstawaEkwiwalent);

                // The base for the whole equivalent is computed only while the field is empty. The
                // day count is reset at that point, so later runs keep both values.
                if (wyplata["PODSTAWA_CALOSCI_EKWIWALENTU"].IsNull)
                {
                    wyplata["PODSTAWA_CALOSCI_EKWIWALENTU"].Value = ObliczSrednia(wyplata, new DateTime(wyplata["ROK"].AsInt, wyplata["MIESIAC"].AsInt, 1), "PODSTAWA_EKWIWALENT");
                    wyplata["EKWIWALENT_DNI"].Value = 0;
                }

                wyplata["WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI"].Value = Utils.Round2(wynagrodzenieChorobowe);

                // With this setting the employer pays the benefit itself as ZASILEK. Otherwise it
                // is kept in zasilekZus and later removed from gross.
                if (Settings.ReadBool("Preferencje", "ChorobowePracodawca", false))
                {
                    // With the employer paying, ZASILEK includes only benefit days. Employer
                    // sick-pay days stay in WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI.
                    wyplata["ZASILEK"].Value = Utils.Round2(stawka60 * dniZasilku60 + stawka70 * dniZasilku70 + stawka75 * dniZasilku75 + stawka80 * dniZasilku80 + stawka815 * dniZasilku815 + stawka90 * dniZasilku90 + stawka100 * dniZasilku100);

                    // When every day of the month is a maternity-type day, the benefit is raised
                    // to at least 1000.
                    if (dniMacierzynskie == obecnosciDzien.Rows.Count && wyplata["ZASILEK"].AsDecimal < 1000)
                        wyplata["ZASILEK"].Value = 1000m;

                    zasilekZus = 0;
                }
                else
                {
                    wyplata["ZASILEK"].Value = 0;
                    // Days counted in both the employer sick pay and the benefit totals are left
                    // out here, so ZUS gets only the days after the employer-paid period.
                    zasilekZus = stawka60 * dni60 + stawka70 * (dni70 - dniWynagrodzenia70) + stawka75 * (dni75 - dniWynagrodzenia75) + stawka80 * (dni80 - dniWynagrodzenia80) + stawka815 * (dni815 - dniWynagrodzenia815) + stawka90 * (dni90 - dniWynagrodzenia90) + stawka100 * (dni100 - dniWynagrodzenia100);

                    // The same 1000 floor applies when ZUS pays the benefit; the total used to cut
                    // the contribution base is set to match.
                    if (dniMacierzynskie == obecnosciDzien.Rows.Count && zasilekZus < 1000)
                    {
                        zasilekZus = 1000;
                        swiadczeniaChorobowe = 1000;
                    }
                }

                // The three day totals are compared with the number of day rows to pick the gross
                // branch and the TYLKO_ZASILEK case.
                int dniWynagrodzenia = dniWynagrodzenia70 + dniWynagrodzenia75 + dniWynagrodzenia80 + dniWynagrodzenia815 + dniWynagrodzenia90 + dniWynagrodzenia100;
                int dniZasilku = dniZasilku60 + dniZasilku70 + dniZasilku75 + dniZasilku80 + dniZasilku815 + dniZasilku90 + dniZasilku100;
                int dniChoroby = dni60 + dni70 + dni75 + dni80 + dni815 + dni90 + dni100;

                // Pay is chosen in this order: only employer sick pay; only sickness and free days
                // (or every applicable day is sick); no paid work but sick; otherwise the sum
                // built day by day.
                if (obecnosciDzien.Rows.Count == dniWynagrodzenia)
                {
                    wyplata["BRUTTO"].Value = wynagrodzenieChorobowe;
                }
                else if (obecnosciDzien.Rows.Count == dniWolne + dniChoroby || obecnosciDzien.Rows.Count - dniNieDotyczy == dniChoroby)
                {
                    // When the month has only sickness and free days, gross is every sickness
                    // amount rather than the day-by-day sum. zasilekZus is removed again further
                    // down.
                    wyplata["BRUTTO"].Value = wynagrodzenieChorobowe + wyplata["ZASILEK"].AsDecimal + zasilekZus;
                }
                else if (!pierwszeWynagrodzenieChorobowe && !jestWynagrodzenieZaPrace || jestChoroba && !jestWynagrodzenieZaPrace)
                {
                    // Without ChorobowePracodawca, a month with sickness and no paid work keeps
                    // only employer sick pay as gross.
                    if (Settings.ReadBool("Preferencje", "ChorobowePracodawca", false))
                        wyplata["BRUTTO"].Value = wynagrodzenieChorobowe + wyplata["ZASILEK"].AsDecimal + zasilekZus;
                    else
                        wyplata["BRUTTO"].Value = wynagrodzenieChorobowe;
                }
                else
                {
                    // This is the day-by-day sum. It includes worked time, leave, delegation and
                    // sick-day amounts.
                    wyplata["BRUTTO"].Value = brutto;
                }

                wyplata["WYNAGRODZENIE_ZA_PRZEPRACOWANY_OKRES"].Value = 0;

                // TYLKO_ZASILEK marks a payment with benefits only and no leave equivalent. In
                // that case Przelicz sets the income cost to zero.
                if (obecnosciDzien.Rows.Count == dniZasilku && Utils.ToDecimal(wyplata["EKWIWALENT_URLOPOWY"]) == 0)
                {
                    wyplata["TYLKO_ZASILEK"].Value = true;
                }
                else if (obecnosciDzien.Rows.Count == dniWolne + dniZasilku && Utils.ToDecimal(wyplata["EKWIWALENT_URLOPOWY"]) == 0)
                {
                    wyplata["TYLKO_ZASILEK"].Value = true;
                }
                else if (jestChoroba && !jestWynagrodzenieZaPrace && dniWynagrodzenia == 0 && Utils.ToDecimal(wyplata["EKWIWALENT_URLOPOWY"]) == 0)
                {
                    wyplata["TYLKO_ZASILEK"].Value = true;
                }
                else if (!jestWynagrodzenieZaPrace && dniNieplatne == obecnosciDzien.Rows.Count)
                {
                    wyplata["TYLKO_ZASILEK"].Value = true;
                }
                else
                {
                    wyplata["TYLKO_ZASILEK"].Value = false;
                }

                // Day totals are kept outside the block for the 31-day correction below. Without
                // attendance they stay 0 and the correction never applies.
                liczbaDni = obecnosciDzien.Rows.Count;
                dniChorobyRazem = dniChoroby;
            }
            else
            {
                // Without the attendance path there are no sickness amounts to remove, so the
                // bases start from gross alone.
                swiadczeniaChorobowe = 0;
                zasilekZus = 0;
            }

            // These three fields stay 0 when there is no attendance path, because their
            // accumulators never change.
            wyplata["NADGODZINY"].Value = Utils.Round2(sumaNadgodzin);
            wyplata["NOCKI"].Value = Utils.Round2(sumaNocek);
            wyplata["URLOP"].Value = Utils.Round2(sumaUrlopow);

            if (wyplata["RODZAJ_WYNAGRODZENIA"].AsInt == RodzajWynagrodzenia.Godzinowe)
            {
                // Hourly pay: the basic pay shown is pay for hours minus overtime at the overtime
                // rate plus the overtime supplement. Add-ons are added to gross only here, because
                // the day loop leaves them out.
                wyplata["PLACA_PODSTAWOWA"].Value = Utils.Round2(placaZaPrace - sumaNadgodzin + dodatekNadgodzinowy);
                wyplata["BRUTTO"].Value = wyplata["BRUTTO"].AsDecimal + wyplata["DODATEK1"].AsDecimal + wyplata["DODATEK2"].AsDecimal + wyplata["DODATEK3"].AsDecimal;
            }

            // A benefit paid by ZUS is not part of the employer's gross.
            wyplata["BRUTTO"].Value = Utils.Round2(wyplata["BRUTTO"].AsDecimal - zasilekZus);

            // The daily rates divide by 30. In a 31-day month with 30 sick days and some paid
            // work, one day would be left unpaid, so one day rate is added back. For example, a
            // 31-day month with 30 sick days and one worked day gets one extra stawkaDzienna.
            if (jestChoroba && jestWynagrodzenieZaPrace && dniChorobyRazem == 30 && liczbaDni == 31)
                wyplata["BRUTTO"].Value = wyplata["BRUTTO"].AsDecimal + stawkaDzienna;

            // The floor at 0 protects against sick-day deductions exceeding the amounts added for
            // a month.
            if (wyplata["BRUTTO"].AsDecimal < 0)
                wyplata["BRUTTO"].Value = 0;

            decimal wynagrodzenieZaPrzepracowanyOkres = 0;

            if (jestChoroba && jestWynagrodzenieZaPrace)
            {
                // The worked-period pay is computed only when the month mixes sickness with paid
                // work. The sickness amounts are subtracted from gross.
                wynagrodzenieZaPrzepracowanyOkres = wyplata["BRUTTO"].AsDecimal - wyplata["WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI"].AsDecimal - wyplata["ZASILEK"].AsDecimal - zasilekZus;

                if (wynagrodzenieZaPrzepracowanyOkres < 0)
                    wynagrodzenieZaPrzepracowanyOkres = 0;
            }

            wyplata["WYNAGRODZENIE_ZA_PRZEPRACOWANY_OKRES"].Value = Utils.Round2(wynagrodzenieZaPrzepracowanyOkres);
            // The leave equivalent is added only after the worked-period pay is fixed, so it stays
            // out of that figure but enters every base below.
            wyplata["BRUTTO"].Value = Utils.Round2(wyplata["BRUTTO"].AsDecimal + wyplata["EKWIWALENT_URLOPOWY"].AsDecimal);
            // The social base is gross plus ZUS-liable benefits. Order matters: first the
            // cooperating-person minimum, then sickness amounts taken out, then the driver diet,
            // then the floor at 0 and the annual cap.
            wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].Value = Utils.Round2(wyplata["BRUTTO"].AsDecimal + wyplata["SWIADCZENIE_PODLEGAJACE_ZUS"].AsDecimal);

            if (!jestChoroba && Umowa.OsobaWspolpracujaca(idZatrudnienie))
            {
                // Without sickness, a cooperating person's social base is raised to that month's
                // minimum. For example, in 2024 it is raised to 4694.40.
                if (wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal < SkladnikPlacowy.PodstawaSpolecznegoOsobaWspolpracujaca(wyplata["DATA"].AsDateTime.Year, wyplata["DATA"].AsDateTime.Month))
                    wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].Value = SkladnikPlacowy.PodstawaSpolecznegoOsobaWspolpracujaca(wyplata["DATA"].AsDateTime.Year, wyplata["DATA"].AsDateTime.Month);
            }

            // brutto already had zasilekZus taken off. swiadczeniaChorobowe includes that same
            // amount, so it is added back here to avoid removing it twice. Net effect: every
            // sickness benefit is left out of the contribution base.
            wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal - swiadczeniaChorobowe + zasilekZus);

            if (delegacjaDoKierowcy)
            {
                // For drivers the virtual diet is taken out of the base, but the base never drops
                // below the average wage for the year.
                wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].Value = wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal - wyplata["WIRTUALNA_DIETA"].AsDecimal;
                if (wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal < SkladnikPlacowy.WynagrodzeniePrzecietne(wyplata["DATA"].AsDateTime.Year))
                    wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].Value = SkladnikPlacowy.WynagrodzeniePrzecietne(wyplata["DATA"].AsDateTime.Year);
            }

            if (wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal < 0)
                wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].Value = 0;

            // The cap is applied per payment. From 2018 the table value is large enough that it
            // does not bind.
            decimal maxPodstawa = SkladnikPlacowy.MaksymalnaPodstawaSkladekZUS(wyplata["DATA"].AsDateTime.Year);

            if (wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal > maxPodstawa)
                wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].Value = maxPodstawa;

            if (!Umowa.OsobaWspolpracujaca(idZatrudnienie))
            {
                if (wyplata["UWZGLEDNIJ_EMERYTALNE"].AsBoolean)
                    wyplata["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.0976m);
                else
                    wyplata["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"].Value = 0;

                if (wyplata["UWZGLEDNIJ_RENTOWE"].AsBoolean)
                    wyplata["SKLADKA_UBEZPIECZENIA_RENTOWEGO"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.015m);
                else
                    wyplata["SKLADKA_UBEZPIECZENIA_RENTOWEGO"].Value = 0;
            }
            else
            {
                wyplata["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"].Value = 0;
                wyplata["SKLADKA_UBEZPIECZENIA_RENTOWEGO"].Value = 0;
            }

            if (wyplata["UWZGLEDNIJ_CHOROBOWE"].AsBoolean && !Umowa.OsobaWspolpracujaca(idZatrudnienie))
                wyplata["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.0245m);
            else
                wyplata["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"].Value = 0;

            // The employee social total for 5000 is 488.00 + 75.00 + 122.50, which gives 685.50.
            wyplata["SUMA_UBEZPIECZEN_SPOLECZNYCH"].Value = wyplata["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"].AsDecimal + wyplata["SKLADKA_UBEZPIECZENIA_RENTOWEGO"].AsDecimal + wyplata["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"].AsDecimal;
            // No social amount is deducted separately, so the tax stage always works from
            // SUMA_UBEZPIECZEN_SPOLECZNYCH.
            wyplata["SPOLECZNE_DO_ODLICZENIA"].Value = 0;

            if (wyplata["UWZGLEDNIJ_ZDROWOTNE"].AsBoolean)
            {
                // The health base is the social base minus social contributions, with employer
                // sick pay added back, because the step before removed it.
                wyplata["PODSTAWA_NALICZANIA_ZDROWOTNEGO"].Value = wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal - wyplata["SUMA_UBEZPIECZEN_SPOLECZNYCH"].AsDecimal + wyplata["WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI"].AsDecimal;

                if (Umowa.OsobaWspolpracujaca(idZatrudnienie))
                {
                    // For cooperating persons the health base has a monthly floor. For example, in
                    // 2025 it is 6411.89.
                    if (wyplata["PODSTAWA_NALICZANIA_ZDROWOTNEGO"].AsDecimal < SkladnikPlacowy.PodstawaZdrowotnegoOsobaWspolpracujaca(wyplata["DATA"].AsDateTime.Year, wyplata["DATA"].AsDateTime.Month))
                        wyplata["PODSTAWA_NALICZANIA_ZDROWOTNEGO"].Value = SkladnikPlacowy.PodstawaZdrowotnegoOsobaWspolpracujaca(wyplata["DATA"].AsDateTime.Year, wyplata["DATA"].AsDateTime.Month);
                }
            }
            else
            {
                wyplata["PODSTAWA_NALICZANIA_ZDROWOTNEGO"].Value = 0;
            }
        }

        public static void Przelicz(Editor wyplata, bool pobierzStawkiZUmowy = false)
        {
            DataRow umowa = null;

            // Notifications stay locked for the whole first stage. Field changes then do not
            // trigger editor reactions until the unlock in finally.
            wyplata.LockNotify();
            try
            {
                // Contract and attendance are read fresh from the database on each call, so the
                // editor must already hold ID_UMOWA and ID_MIESIAC.
                umowa = DataBase.TopSelect("*", "UMOWA", string.Format("ID_UMOWA = {0}", wyplata["ID_UMOWA"].AsLong));
                DataRow obecnosc = DataBase.TopSelect("*", "OBECNOSC", string.Format("ID_UMOWA = {0} AND ID_MIESIAC = {1}", wyplata["ID_UMOWA"].AsLong, wyplata["ID_MIESIAC"].AsLong));

                // A payment without a contract or attendance stops the recalculation with an
                // exception.
                if (umowa == null)
                    throw new InvalidOperationException(string.Format("Brak umowy dla wypłaty ID_UMOWA={0}.", wyplata["ID_UMOWA"].AsLong));

                if (obecnosc == null)
                    throw new InvalidOperationException(string.Format("Brak obecności dla wypłaty ID_UMOWA={0}, ID_MIESIAC={1}.", wyplata["ID_UMOWA"].AsLong, wyplata["ID_MIESIAC"].AsLong));

                if (pobierzStawkiZUmowy)
                {
                    // Copying from the contract happens only on request, so amounts edited on the
                    // payment survive an ordinary recalculation.
                    PrzeniesKwoteZUmowy(umowa, wyplata, "PLACA_PODSTAWOWA");
                    PrzeniesKwoteZUmowy(umowa, wyplata, "DODATEK1");
                    PrzeniesKwoteZUmowy(umowa, wyplata, "DODATEK2");
                    PrzeniesKwoteZUmowy(umowa, wyplata, "DODATEK3");
                    PrzeniesKwoteZUmowy(umowa, wyplata, "STAWKA_GODZINOWA");
                }

                // Contribution flags are always refreshed from the contract, whether or not
                // amounts are copied.
                PrzeniesUstawieniaSkladekZUmowy(umowa, wyplata);

                decimal plaga;
                decimal stawkaGodzinowa;
                decimal minuty = NormatywnaLiczbaMinutObecnosci(obecnosc);

                if (Utils.ToInt(umowa["RODZAJ_WYNAGRODZENIA"]) == RodzajWynagrodzenia.Miesieczne)
                {
                    // This is the same rate rule as in AktywujMiesiac, but it takes pay and
                    // add-ons from the payment. That way edited amounts change the rate.
                    decimal minutyObecnosci = LiczbaMinutDoStawkiMiesiecznej(umowa, obecnosc, wyplata["ROK"].AsInt, wyplata["MIESIAC"].AsInt);
                    plaga = wyplata["PLACA_PODSTAWOWA"].AsDecimal + wyplata["DODATEK1"].AsDecimal + wyplata["DODATEK2"].AsDecimal + wyplata["DODATEK3"].AsDecimal;

                    if (minutyObecnosci != 0)
                        stawkaGodzinowa = plaga / minutyObecnosci;
                    else
                        stawkaGodzinowa = 0;
                    wyplata["STAWKA_GODZINOWA"].Value = stawkaGodzinowa * 60;
                }
                else
                {
                    // The hourly branch always reads the rate from the contract, even when
                    // pobierzStawkiZUmowy is false.
                    plaga = Utils.ToDecimal(umowa["STAWKA_GODZINOWA"]) * (Utils.ToDecimal(obecnosc["ILOSC_NORMATYWNA_G"]) + Utils.ToDecimal(obecnosc["ILOSC_NORMATYWNA_M"]) / 60);
                    stawkaGodzinowa = Utils.ToDecimal(umowa["STAWKA_GODZINOWA"]) / 60;

                    wyplata["PLACA_PODSTAWOWA"].Value = plaga;
                    wyplata["STAWKA_GODZINOWA"].Value = umowa["STAWKA_GODZINOWA"];
                }

                // This first gross is rate × normative minutes. ObliczPodstawy overwrites it from
                // the day rows and reads it earlier as the base for the day and hourly rates.
                wyplata["BRUTTO"].Value = stawkaGodzinowa * minuty;

                // Contracts where Umowa.Dzielo is true skip bases and contributions; gross stays
                // rate × minutes.
                if (!Umowa.Dzielo(Utils.ToInt(umowa["ID_ZATRUDNIENIE"])))
                    ObliczPodstawy(wyplata, Utils.ToInt(umowa["ID_ZATRUDNIENIE"]));
            }
            finally
            {
                // Unlocking in finally keeps the editor usable even when a missing contract or
                // attendance throws.
                wyplata.UnlockNotify();
            }

            // The tax and net stage runs after notifications are unlocked, using the contract's
            // employment type and PPK percentage.
            Przelicz(wyplata, Utils.ToInt(umowa["ID_ZATRUDNIENIE"]), Utils.ToDecimal(umowa["PPK_PRACOWNIK_PROCENT"]));
        }

        private static void PrzeniesKwoteZUmowy(DataRow umowa, Editor wyplata, string kolumna)
        {
            // A missing contract or column leaves the payment field unchanged. Otherwise the value
            // is written as a decimal.
            if (umowa == null || !umowa.Table.Columns.Contains(kolumna))
                return;

            wyplata[kolumna].Value = Utils.ToDecimal(umowa[kolumna]);
        }

        public static void PrzeliczWyplate(DataRow wyplata)
        {
            // Null rows and manually entered payments are left as they are, without reading or
            // saving anything.
            if (wyplata == null || Utils.ToBool(wyplata["RECZNE_WPROWADZANIE"]))
                return;

            // A plain Editor is filled from every column of the row, so Przelicz sees the same
            // values the row holds.
            Editor edytor = new Editor();

            // The payment row is copied into an editor, recalculated, and written back by column
            // type. Identity and read-only columns are skipped.
            foreach (DataColumn kolumna in wyplata.Table.Columns)
                edytor[kolumna.ColumnName].Value = wyplata[kolumna];

            // The full two-stage recalculation runs in memory. Nothing reaches the database until
            // Post.
            Przelicz(edytor, false);
            wyplata.BeginEdit();

            foreach (DataColumn kolumna in wyplata.Table.Columns)
            {
                // Identity and read-only columns are not written back, and neither are columns the
                // editor does not hold.
                if (kolumna.AutoIncrement || kolumna.ReadOnly || !edytor.FieldExist(kolumna.ColumnName))
                    continue;

                EditorField pole = edytor[kolumna.ColumnName];

                // Each value is converted to the column's type. Null fields become DBNull, and
                // unknown types take the raw value.
                if (pole.IsNull)
                    wyplata[kolumna] = DBNull.Value;
                else if (kolumna.DataType == typeof(decimal))
                    wyplata[kolumna] = pole.AsDecimal;
                else if (kolumna.DataType == typeof(double) || kolumna.DataType == typeof(float))
                    wyplata[kolumna] = pole.AsFloat;
                else if (kolumna.DataType == typeof(int) || kolumna.DataType == typeof(short))
                    wyplata[kolumna] = pole.AsInt;
                else if (kolumna.DataType == typeof(long))
                    wyplata[kolumna] = pole.AsLong;
                else if (kolumna.DataType == typeof(bool))
                    wyplata[kolumna] = pole.AsBoolean;
                else if (kolumna.DataType == typeof(DateTime))
                    wyplata[kolumna] = pole.AsDateTime;
                else
                    wyplata[kolumna] = pole.Value;
            }

            // The recalculated row is saved once, after all columns have been written.
            DataBase.Post(wyplata);
        }

        public static void Przelicz(Editor wyplata, int idZatrudnienie, decimal ppkPracownikProcent)
        {
            // The second stage locks notifications again for its own write sequence.
            wyplata.LockNotify();

            try
            {
                int rok = wyplata["ROK"].AsInt;
                int miesiac = wyplata["MIESIAC"].AsInt;
                // The start of the new rules depends on WyplataMiesiacPracy. Paying in the month
                // of work starts them in October 2019; paying in the next month starts them in
                // September 2019.
                bool polskiLad = rok > 2019 || (rok == 2019 && (miesiac >= 10 && Settings.ReadBool("Preferencje", "WyplataMiesiacPracy", true) || miesiac >= 9 && !Settings.ReadBool("Preferencje", "WyplataMiesiacPracy", true)));
                // The 2022 rules go by the payment date, not the work month. With payment in the
                // next month, December 2021 work already falls under them.
                bool polskiLad2021 = wyplata["DATA"].AsDateTime.Year >= 2022;
                // The mid-2022 rules start with payments dated July 2022 or later.
                bool polskiLad2022 = wyplata["DATA"].AsDateTime.Year > 2022 || (wyplata["DATA"].AsDateTime.Year == 2022 && wyplata["DATA"].AsDateTime.Month >= 7);
                // Between January and June 2022, ALGORYTM2021 makes the payment use the earlier
                // rules.
                if (polskiLad2021 && !polskiLad2022 && wyplata["ALGORYTM2021"].AsBoolean)
                    polskiLad2021 = false;
                decimal zaliczka = 0;
                decimal zaliczkaPolskiLad = 0;
                // This uses the same August 2019 gate as ZEROWY_PIT in AktywujMiesiac.
                bool rokPN2020 = rok >= 2020 || (rok == 2019 && miesiac > 7);

                if (!wyplata["TYLKO_ZASILEK"].AsBoolean)
                {
                    // Cost types 2 and 4 get fixed monthly amounts that depend on polskiLad. Types
                    // 1, 3, 5 and 6 start at 0, and any other type gets 111.25.
                    switch (wyplata["ID_KOSZT_UZYSKANIA"].AsInt)
                    {
                        case 1:
                            wyplata["KOSZT_UZYSKANIA"].Value = 0;
                            break;
                        case 2:
                            if (!polskiLad)
                                wyplata["KOSZT_UZYSKANIA"].Value = 111.25m;
                            else
                                wyplata["KOSZT_UZYSKANIA"].Value = 250m;
                            break;
                        case 4:
                            if (!polskiLad)
                                wyplata["KOSZT_UZYSKANIA"].Value = 139.06m;
                            else
                                wyplata["KOSZT_UZYSKANIA"].Value = 300m;
                            break;
                        case 3:
                            wyplata["KOSZT_UZYSKANIA"].Value = 0;
                            break;
                        case 5:
                            wyplata["KOSZT_UZYSKANIA"].Value = 0;
                            break;
                        case 6:
                            wyplata["KOSZT_UZYSKANIA"].Value = 0;
                            break;
                        default:
                            wyplata["KOSZT_UZYSKANIA"].Value = 111.25m;
                            break;
                    }

                    // Civil-law contracts with cost type 2 use 20% of gross minus social
                    // contributions. For example, 1000 − 137.10 gives 172.58.
                    if (Umowa.CywilnoPrawna(idZatrudnienie) && wyplata["ID_KOSZT_UZYSKANIA"].AsInt == KosztUzyskania.Standardowe)
                        wyplata["KOSZT_UZYSKANIA"].Value = Utils.Round2((wyplata["BRUTTO"].AsDecimal - wyplata["SUMA_UBEZPIECZEN_SPOLECZNYCH"].AsDecimal) * 0.2m);
                    else if (Umowa.CywilnoPrawna(idZatrudnienie) && KosztUzyskania.KontraktMenedzerskiKoszt(wyplata["ID_KOSZT_UZYSKANIA"].AsInt))
                        wyplata["KOSZT_UZYSKANIA"].Value = 250m;
                    else if (KosztUzyskania.Tworca(wyplata["ID_KOSZT_UZYSKANIA"].AsInt))
                    {
                        if (Settings.ReadBool("Preferencje", "UwzgledniajWolne50", false))
                        {
                            // With UwzgledniajWolne50, creator costs are scaled by the worked
                            // ratio STOSUNEK.
                            if (wyplata["PROCENT_TWORCA"].AsDecimal == 100 && wyplata["STOSUNEK"].AsDecimal == 1)
                                wyplata["KOSZT_UZYSKANIA"].Value = Utils.Round2((wyplata["BRUTTO"].AsDecimal - wyplata["SUMA_UBEZPIECZEN_SPOLECZNYCH"].AsDecimal) * 0.5m * wyplata["STOSUNEK"].AsDecimal);
                            else
                                wyplata["KOSZT_UZYSKANIA"].Value = Utils.Round2((wyplata["BRUTTO"].AsDecimal - wyplata["SUMA_UBEZPIECZEN_SPOLECZNYCH"].AsDecimal) * 0.5m * wyplata["PROCENT_TWORCA"].AsDecimal / 100 * wyplata["STOSUNEK"].AsDecimal);
                        }
                        else
                        {
                            if (wyplata["PROCENT_TWORCA"].AsDecimal == 100)
                                wyplata["KOSZT_UZYSKANIA"].Value = Utils.Round2((wyplata["BRUTTO"].AsDecimal - wyplata["SUMA_UBEZPIECZEN_SPOLECZNYCH"].AsDecimal) * 0.5m);
                            else
                                wyplata["KOSZT_UZYSKANIA"].Value = Utils.Round2((wyplata["BRUTTO"].AsDecimal - wyplata["SUMA_UBEZPIECZEN_SPOLECZNYCH"].AsDecimal) * 0.5m * wyplata["PROCENT_TWORCA"].AsDecimal / 100);
                        }

                        // Types 5 and 6 add a fixed 250 or 300 on top of the creator 50%.
                        if (wyplata["ID_KOSZT_UZYSKANIA"].AsInt == KosztUzyskania.DlaTworcowStandardowe)
                            wyplata["KOSZT_UZYSKANIA"].Value = wyplata["KOSZT_UZYSKANIA"].AsDecimal + 250;
                        else if (wyplata["ID_KOSZT_UZYSKANIA"].AsInt == KosztUzyskania.DlaTworcowDojazdy)
                            wyplata["KOSZT_UZYSKANIA"].Value = wyplata["KOSZT_UZYSKANIA"].AsDecimal + 300;
                    }

                    // Civil-law payments up to 200 under flat-rate tax have no cost, and their tax
                    // base is the full gross.
                    if (Umowa.CywilnoPrawna(idZatrudnienie) && wyplata["PONIZEJ_PODATEK_ZRYCZALTOWANY"].AsBoolean && wyplata["BRUTTO"].AsDecimal <= 200)
                        wyplata["KOSZT_UZYSKANIA"].Value = 0;
                }
                else
                {
                    // Payments with benefits only get no income cost.
                    wyplata["KOSZT_UZYSKANIA"].Value = 0;
                }

                // The Cudzoziemiec rate never has income costs; its tax base is gross and its rate is
                // 20%.
                if (wyplata["PROG_PODATKOWY"].AsInt == RodzajPodatku.Cudzoziemiec)
                    wyplata["KOSZT_UZYSKANIA"].Value = 0;

                if (wyplata["JEST_PPK"].AsBoolean)
                    wyplata["PPK_PRACODAWCA"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * Settings.ReadDecimal("Preferencje", "PracodawcaPPK", 1.5m) / 100);
                else
                    wyplata["PPK_PRACODAWCA"].Value = 0;

                if (wyplata["ULGA_DLA_SREDNIEJ_RODZAJ"].AsInt > 0 && polskiLad2021 && !polskiLad2022)
                {
                    // The relief base is the social base plus employer PPK plus PDOF-liable
                    // benefits.
                    decimal pu = wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal + wyplata["PPK_PRACODAWCA"].AsDecimal + wyplata["SWIADCZENIE_PODLEGAJACE_PDOF"].AsDecimal;

                    if (wyplata["ULGA_DLA_SREDNIEJ_RODZAJ"].AsInt == UlgaDlaKlasySredniej.Prog1)
                        wyplata["ULGA_DLA_SREDNIEJ"].Value = (pu * 0.0668m - 380.5m) / 0.17m;
                    else
                        wyplata["ULGA_DLA_SREDNIEJ"].Value = (-pu * 0.0735m + 819.0833333333333333333333333m) / 0.17m;
                }
                else
                {
                    wyplata["ULGA_DLA_SREDNIEJ"].Value = 0;
                }

                if (wyplata["ULGA_DLA_SREDNIEJ"].AsDecimal < 0)
                    wyplata["ULGA_DLA_SREDNIEJ"].Value = 0;

                // A zero gross also clears the cost, so the tax base cannot go negative from the
                // cost alone.
                if (wyplata["BRUTTO"].AsDecimal == 0)
                    wyplata["KOSZT_UZYSKANIA"].Value = 0;

                if (wyplata["PROG_PODATKOWY"].AsInt != RodzajPodatku.Cudzoziemiec)
                {
                    if (wyplata["WIRTUALNA_DIETA"].AsDecimal > 0)
                    {
                        // 30% of the virtual diet is left out of taxable gross. If the social base
                        // is above that amount, contributions are recomputed on it.
                        decimal bruttoPodatek = wyplata["BRUTTO"].AsDecimal - 0.3m * wyplata["WIRTUALNA_DIETA"].AsDecimal;

                        // Contributions are recomputed on the reduced amount only when the social
                        // base is above it. Otherwise the stored social total is used.
                        if (wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal > bruttoPodatek)
                        {
                            decimal zus = 0;

                            if (wyplata["UWZGLEDNIJ_EMERYTALNE"].AsBoolean)
                                zus += Utils.Round2(bruttoPodatek * 0.0976m);

                            if (wyplata["UWZGLEDNIJ_RENTOWE"].AsBoolean)
                                zus += Utils.Round2(bruttoPodatek * 0.015m);

                            if (wyplata["UWZGLEDNIJ_CHOROBOWE"].AsBoolean)
                                zus += Utils.Round2(bruttoPodatek * 0.0245m);

                            // Each contribution part is rounded to 2 places before the parts are
                            // added, matching how ObliczPodstawy rounds them.
                            wyplata["PODSTAWA_OPODATKOWANIA"].Value = Utils.Round(bruttoPodatek - zus - wyplata["KOSZT_UZYSKANIA"].AsDecimal + wyplata["SWIADCZENIE_PODLEGAJACE_PDOF"].AsDecimal + wyplata["PPK_PRACODAWCA"].AsDecimal - wyplata["ULGA_DLA_SREDNIEJ"].AsDecimal);
                        }
                        else
                        {
                            wyplata["PODSTAWA_OPODATKOWANIA"].Value = Utils.Round(bruttoPodatek - wyplata["SUMA_UBEZPIECZEN_SPOLECZNYCH"].AsDecimal - wyplata["KOSZT_UZYSKANIA"].AsDecimal + wyplata["SWIADCZENIE_PODLEGAJACE_PDOF"].AsDecimal + wyplata["PPK_PRACODAWCA"].AsDecimal - wyplata["ULGA_DLA_SREDNIEJ"].AsDecimal);
                        }
                    }
                    else
                    {
                        // For example, 6000 gross minus 822.60 social and 250 cost gives a tax
                        // base of 4927.40, stored as 4927.
                        wyplata["PODSTAWA_OPODATKOWANIA"].Value = Utils.Round(wyplata["BRUTTO"].AsDecimal - wyplata["SUMA_UBEZPIECZEN_SPOLECZNYCH"].AsDecimal - wyplata["KOSZT_UZYSKANIA"].AsDecimal + wyplata["SWIADCZENIE_PODLEGAJACE_PDOF"].AsDecimal + wyplata["PPK_PRACODAWCA"].AsDecimal - wyplata["ULGA_DLA_SREDNIEJ"].AsDecimal);
                    }
                }
                else
                {
                    // For Cudzoziemiec the tax base is the full gross, with no deductions and no
                    // rounding.
                    wyplata["PODSTAWA_OPODATKOWANIA"].AsDecimal = wyplata["BRUTTO"].AsDecimal;
                }

                if (Umowa.CywilnoPrawna(idZatrudnienie) && wyplata["PONIZEJ_PODATEK_ZRYCZALTOWANY"].AsBoolean && wyplata["BRUTTO"].AsDecimal <= 200)
                    wyplata["PODSTAWA_OPODATKOWANIA"].Value = wyplata["BRUTTO"].AsDecimal;

                // A negative tax base is floored at 0 here, before the advance is computed.
                if (wyplata["PODSTAWA_OPODATKOWANIA"].AsDecimal < 0)
                    wyplata["PODSTAWA_OPODATKOWANIA"].Value = 0;

                if (!Umowa.Dzielo(idZatrudnienie))
                {
                    // Health is 9% of its base. For example, 5177.40 gives 465.97, and Dzielo
                    // contracts pay none.
                    wyplata["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_ZDROWOTNEGO"].AsDecimal * 0.09m);

                    if (!polskiLad2021)
                    {
                        if (Umowa.CywilnoPrawna(idZatrudnienie) && wyplata["PONIZEJ_PODATEK_ZRYCZALTOWANY"].AsBoolean && wyplata["BRUTTO"].AsDecimal <= 200)
                            wyplata["ODLICZENIE_SKLADKI_ZDROWOTNEJ"].Value = 0;
                        else
                            wyplata["ODLICZENIE_SKLADKI_ZDROWOTNEJ"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_ZDROWOTNEGO"].AsDecimal * 0.0775m);
                    }
                    else
                    {
                        // Under the 2022 rules the health contribution is no longer deducted from
                        // the advance.
                        wyplata["ODLICZENIE_SKLADKI_ZDROWOTNEJ"].Value = 0;
                    }
                }
                else
                {
                    wyplata["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"].Value = 0;
                    wyplata["ODLICZENIE_SKLADKI_ZDROWOTNEJ"].Value = 0;
                }

                if (wyplata["PROG_PODATKOWY"].AsInt == RodzajPodatku.Cudzoziemiec)
                    wyplata["ODLICZENIE_SKLADKI_ZDROWOTNEJ"].Value = 0;

                if (wyplata["UWZGLEDNIJ_KWOTE_WOLNA"].AsBoolean)
                {
                    if (polskiLad)
                    {
                        // Under polskiLad, only brackets Prog1 and Przejsciowy2019 get the
                        // reducing amount, and the employee's KWOTA_ZMNIEJSZAJACA_PODATEK choice
                        // passes through.
                        if (wyplata["PROG_PODATKOWY"].AsInt == RodzajPodatku.Prog1)
                            wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].Value = SkladnikPlacowy.KwotaZmniejszajacaZaliczke(rok, miesiac, idZatrudnienie, wyplata["KWOTA_ZMNIEJSZAJACA_PODATEK"], polskiLad2021, polskiLad2022);
                        else if (wyplata["PROG_PODATKOWY"].AsInt == RodzajPodatku.Przejsciowy2019)
                            wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].Value = SkladnikPlacowy.KwotaZmniejszajacaZaliczke(rok, miesiac, idZatrudnienie, wyplata["KWOTA_ZMNIEJSZAJACA_PODATEK"], polskiLad2021, polskiLad2022);
                        else
                            wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].Value = 0;
                    }
                    else
                    {
                        // Before polskiLad the amount is always taken with choice 0 and no rule
                        // flags.
                        wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].Value = SkladnikPlacowy.KwotaZmniejszajacaZaliczke(rok, miesiac, idZatrudnienie, 0, false, false);
                    }
                }
                else
                {
                    wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].Value = 0;
                }

                // Bracket 0 is the first-bracket rate: 12% from July 2022, 17% under the earlier
                // polskiLad rules, and 18% before them.
                if (wyplata["PROG_PODATKOWY"].AsInt == 0)
                {
                    if (polskiLad)
                    {
                        if (polskiLad2022)
                            zaliczka = wyplata["PODSTAWA_OPODATKOWANIA"].AsDecimal * 0.12m - wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].AsDecimal;
                        else
                            zaliczka = wyplata["PODSTAWA_OPODATKOWANIA"].AsDecimal * 0.17m - wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].AsDecimal;
                    }
                    else
                    {
                        zaliczka = wyplata["PODSTAWA_OPODATKOWANIA"].AsDecimal * 0.18m - wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].AsDecimal;
                    }
                }
                else if (wyplata["PROG_PODATKOWY"].AsInt == RodzajPodatku.Prog2)
                {
                    // Prog2 uses 32% on the whole base minus any reducing amount.
                    zaliczka = wyplata["PODSTAWA_OPODATKOWANIA"].AsDecimal * 0.32m - wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].AsDecimal;
                }
                else if (wyplata["PROG_PODATKOWY"].AsInt == RodzajPodatku.Cudzoziemiec)
                {
                    // For Cudzoziemiec, KWOTA_ZMNIEJSZAJACA_ZALICZKE is 0 unless
                    // UWZGLEDNIJ_KWOTE_WOLNA is set before polskiLad, so the advance is normally a
                    // flat 20% of gross.
                    zaliczka = wyplata["PODSTAWA_OPODATKOWANIA"].AsDecimal * 0.2m - wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].AsDecimal;
                }
                else if (wyplata["PROG_PODATKOWY"].AsInt == RodzajPodatku.Przejsciowy2019)
                {
                    if (polskiLad)
                        zaliczka = wyplata["PODSTAWA_OPODATKOWANIA"].AsDecimal * 0.1775m - wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].AsDecimal;
                    else
                        zaliczka = wyplata["PODSTAWA_OPODATKOWANIA"].AsDecimal * 0.18m - wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].AsDecimal;
                }
                else
                {
                    zaliczka = 0;
                }

                // A reducing amount larger than the computed tax gives an advance of 0, not a
                // negative one.
                if (zaliczka < 0)
                    zaliczka = 0;

                if (wyplata["PROG_PODATKOWY"].AsInt != RodzajPodatku.Zwolniony && !polskiLad2021)
                {
                    // Before 2022 rules, health insurance is capped at the tax advance. The
                    // deductible part is capped the same way, except when idZatrudnienie is 8.
                    if (Utils.Round2(zaliczka) < wyplata["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"].AsDecimal && idZatrudnienie != RodzajZatrudnienia.OsobaWspolpracujaca)
                    {
                        // The health contribution is capped at the advance rounded to 2 places.
                        // For example, an advance of 350.00 lowers 465.97 to 350.00.
                        wyplata["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"].Value = Utils.Round2(zaliczka);

                        if (Utils.Round2(zaliczka) < wyplata["ODLICZENIE_SKLADKI_ZDROWOTNEJ"].AsDecimal)
                            wyplata["ODLICZENIE_SKLADKI_ZDROWOTNEJ"].Value = Utils.Round2(zaliczka);
                    }
                }
                else if (wyplata["PROG_PODATKOWY"].AsInt != RodzajPodatku.Zwolniony && polskiLad2021 && Settings.ReadBool("Preferencje", "ObnizajZaliczke", false))
                {
                    if (wyplata["UWZGLEDNIJ_KWOTE_WOLNA"].AsBoolean)
                        zaliczkaPolskiLad = wyplata["PODSTAWA_OPODATKOWANIA"].AsDecimal * 0.17m - SkladnikPlacowy.KwotaZmniejszajacaZaliczke(2021, 12, idZatrudnienie, 0, true, polskiLad2022);
                    else
                        zaliczkaPolskiLad = wyplata["PODSTAWA_OPODATKOWANIA"].AsDecimal * 0.17m;

                    if (zaliczkaPolskiLad < 0)
                        zaliczkaPolskiLad = 0;

                    // Under ObnizajZaliczke, the advance under 2021 rules replaces the current one
                    // when it is lower and gross is at most 12800.
                    if (zaliczkaPolskiLad < zaliczka && wyplata["BRUTTO"].AsDecimal <= 12800)
                        zaliczka = zaliczkaPolskiLad;

                    // Here the health cap uses the comparison advance, whether or not it replaced
                    // the current one.
                    if (Utils.Round2(zaliczkaPolskiLad) < wyplata["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"].AsDecimal && idZatrudnienie != RodzajZatrudnienia.OsobaWspolpracujaca)
                        wyplata["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"].Value = Utils.Round2(zaliczkaPolskiLad);
                }

                bool polskiLadPIT0 = wyplata["ZEROWY_PIT"].AsBoolean && rokPN2020;

                if (polskiLadPIT0)
                {
                    long idPracownik = wyplata["ID_PRACOWNIK"].AsLong;

                    // Without an employee id on the payment, the employee is looked up through the
                    // contract.
                    if (idPracownik == 0)
                        idPracownik = Utils.ToLong(DataBase.SimpleSelect("ID_PRACOWNIK", "UMOWA", "ID_UMOWA = " + wyplata["ID_UMOWA"].AsLong));

                    if (idPracownik > 0)
                    {
                        DateTime dataUrodzenia = Utils.ToDate(DataBase.SimpleSelect("DATA_URODZENIA", "PRACOWNIK", "ID_PRACOWNIK = " + idPracownik));

                        // Zero PIT lasts until the day before the 26th birthday. For someone born
                        // 10 May 2000, payments dated before 10 May 2026 qualify. A missing birth
                        // date leaves the flag as set.
                        if (dataUrodzenia != DateTime.MinValue)
                            polskiLadPIT0 = wyplata["DATA"].AsDateTime < dataUrodzenia.AddYears(26);
                    }
                }

                if (polskiLadPIT0 || wyplata["PIT0_SENIOR"].AsBoolean)
                {
                    // Zero PIT clears the tax base, cost, reducing amount and advance together, so
                    // the health deduction below has nothing to lower.
                    wyplata["PODSTAWA_OPODATKOWANIA"].Value = 0;
                    wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].Value = 0;
                    wyplata["KOSZT_UZYSKANIA"].Value = 0;
                    zaliczka = 0;
                }

                // ZALICZKA_PODATEK keeps the advance before the health deduction. POBRANA_ZALICZKA
                // is rounded to whole units after that deduction.
                wyplata["ZALICZKA_PODATEK"].Value = zaliczka;

                // For example, before the 2022 rules an advance of 1000.00 minus a 401.25
                // deduction gives 598.75, rounded to 599.
                zaliczka = Utils.Round(zaliczka - wyplata["ODLICZENIE_SKLADKI_ZDROWOTNEJ"].AsDecimal);

                if (zaliczka < 0)
                    zaliczka = 0;

                if (wyplata["PROG_PODATKOWY"].AsInt == RodzajPodatku.Zwolniony)
                {
                    // An exempt bracket clears the deduction, tax base and cost, and sets the cost
                    // type to Brak on the payment itself.
                    wyplata["ODLICZENIE_SKLADKI_ZDROWOTNEJ"].Value = 0;
                    wyplata["PODSTAWA_OPODATKOWANIA"].Value = 0;
                    wyplata["KOSZT_UZYSKANIA"].Value = 0;
                    wyplata["ID_KOSZT_UZYSKANIA"].Value = KosztUzyskania.Brak;
                }

                wyplata["POBRANA_ZALICZKA"].Value = zaliczka;

                if (wyplata["JEST_PPK"].AsBoolean)
                    wyplata["PPK_PRACOWNIK"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * ppkPracownikProcent / 100);
                else
                    wyplata["PPK_PRACOWNIK"].Value = 0;

                // Net pay is gross minus contributions, tax and deductions, plus non-gross
                // additions and benefits. It is floored at 0.
                wyplata["WYPLATA"].Value = wyplata["BRUTTO"].AsDecimal - wyplata["SUMA_UBEZPIECZEN_SPOLECZNYCH"].AsDecimal - wyplata["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"].AsDecimal - wyplata["POBRANA_ZALICZKA"].AsDecimal - wyplata["UBEZPIECZENIE"].AsDecimal - wyplata["ZAJECIE_KOMORNICZE"].AsDecimal - wyplata["INNE"].AsDecimal + wyplata["DODATEK"].AsDecimal + wyplata["INNE_SWIADCZENIA"].AsDecimal + wyplata["SWIADCZENIE_PODLEGAJACE_PDOF"].AsDecimal + wyplata["SWIADCZENIE_PODLEGAJACE_ZUS"].AsDecimal;

                if (wyplata["JEST_PPK"].AsBoolean)
                    wyplata["WYPLATA"].Value = wyplata["WYPLATA"].AsDecimal - wyplata["PPK_PRACOWNIK"].AsDecimal;

                if (wyplata["WYPLATA"].AsDecimal < 0)
                    wyplata["WYPLATA"].Value = 0;

                // A zero net also clears the tax-reducing amount.
                if (wyplata["WYPLATA"].AsDecimal == 0)
                    wyplata["KWOTA_ZMNIEJSZAJACA_ZALICZKE"].Value = 0;

                // Deductions are gross minus net, floored at 0. Additions above gross can make net
                // larger than gross.
                wyplata["POTRACENIA"].Value = wyplata["BRUTTO"].AsDecimal - wyplata["WYPLATA"].AsDecimal;
                if (wyplata["POTRACENIA"].AsDecimal < 0)
                    wyplata["POTRACENIA"].Value = 0;

                if (!Umowa.OsobaWspolpracujaca(idZatrudnienie))
                {
                    if (wyplata["UWZGLEDNIJ_EMERYTALNE"].AsBoolean)
                        wyplata["PRACODAWCA_SKLADKA_EMERYTALNA"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.0976m);
                    else
                        wyplata["PRACODAWCA_SKLADKA_EMERYTALNA"].Value = 0;

                    if (wyplata["UWZGLEDNIJ_RENTOWE"].AsBoolean)
                        wyplata["PRACODAWCA_SKLADKA_RENTOWA"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.0650m);
                    else
                        wyplata["PRACODAWCA_SKLADKA_RENTOWA"].Value = 0;

                    wyplata["PRACODAWCA_SKLADKA_CHOROBOWA"].Value = 0;
                }
                else
                {
                    // For cooperating persons the employer pays both parts of pension and
                    // disability, plus sickness: 9.76% twice and 6.5% + 1.5%.
                    if (wyplata["UWZGLEDNIJ_EMERYTALNE"].AsBoolean)
                        wyplata["PRACODAWCA_SKLADKA_EMERYTALNA"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.0976m) + Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.0976m);
                    else
                        wyplata["PRACODAWCA_SKLADKA_EMERYTALNA"].Value = 0;

                    if (wyplata["UWZGLEDNIJ_RENTOWE"].AsBoolean)
                        wyplata["PRACODAWCA_SKLADKA_RENTOWA"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.0650m) + Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.0150m);
                    else
                        wyplata["PRACODAWCA_SKLADKA_RENTOWA"].Value = 0;

                    if (wyplata["UWZGLEDNIJ_CHOROBOWE"].AsBoolean)
                        wyplata["PRACODAWCA_SKLADKA_CHOROBOWA"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.0245m);
                    else
                        wyplata["PRACODAWCA_SKLADKA_CHOROBOWA"].Value = 0;
                }

                if (wyplata["UWZGLEDNIJ_WYPADKOWE"].AsBoolean)
                {
                    // The standard accident rate is used unless the setting turns it off. The
                    // custom rate defaults to 1.67%.
                    if (Settings.ReadBool("Preferencje", "StandardowyProcentUbWypadkowe", true) && SkladnikPlacowy.Wypadkowe(rok, miesiac) > 0)
                        wyplata["PRACODAWCA_SKLADKA_WYPADKOWA"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * SkladnikPlacowy.Wypadkowe(rok, miesiac));
                    else
                        wyplata["PRACODAWCA_SKLADKA_WYPADKOWA"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * Settings.ReadDecimal("Preferencje", "Wypadkowe", 0.0167m));
                }
                else
                {
                    wyplata["PRACODAWCA_SKLADKA_WYPADKOWA"].Value = 0;
                }

                if (wyplata["UWZGLEDNIJ_FUNDUSZ_PRACY"].AsBoolean)
                    wyplata["PRACODAWCA_FP"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.0245m);
                else
                    wyplata["PRACODAWCA_FP"].Value = 0;

                if (wyplata["UWZGLEDNIJ_FGSP"].AsBoolean)
                    wyplata["PRACODAWCA_FGSP"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.001m);
                else
                    wyplata["PRACODAWCA_FGSP"].Value = 0;

                if (wyplata["ODPROWADZAJ_FEP"].AsBoolean)
                    wyplata["PRACODAWCA_FEP"].Value = Utils.Round2(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"].AsDecimal * 0.0150m);
                else
                    wyplata["PRACODAWCA_FEP"].Value = 0;

                // For 5000 with all items on at the 1.67% accident rate: 488 + 325 + 0 + 83.50 +
                // 122.50 + 5 + 75 gives 1099.00.
                wyplata["SUMA_SKLADEK_PRACODAWCY"].Value = wyplata["PRACODAWCA_SKLADKA_EMERYTALNA"].AsDecimal + wyplata["PRACODAWCA_SKLADKA_RENTOWA"].AsDecimal + wyplata["PRACODAWCA_SKLADKA_CHOROBOWA"].AsDecimal + wyplata["PRACODAWCA_SKLADKA_WYPADKOWA"].AsDecimal + wyplata["PRACODAWCA_FP"].AsDecimal + wyplata["PRACODAWCA_FGSP"].AsDecimal + wyplata["PRACODAWCA_FEP"].AsDecimal;

                if (wyplata["JEST_PPK"].AsBoolean)
                    wyplata["SUMA_SKLADEK_PRACODAWCY"].Value = wyplata["SUMA_SKLADEK_PRACODAWCY"].AsDecimal + wyplata["PPK_PRACODAWCA"].AsDecimal;

                // Total cost is gross plus employer contributions (including PPK when active) plus
                // both benefit types.
                wyplata["CALKOWITY_KOSZT"].Value = wyplata["BRUTTO"].AsDecimal + wyplata["SUMA_SKLADEK_PRACODAWCY"].AsDecimal + wyplata["SWIADCZENIE_PODLEGAJACE_ZUS"].AsDecimal + wyplata["SWIADCZENIE_PODLEGAJACE_PDOF"].AsDecimal;
            }
            finally
            {
                wyplata.UnlockNotify();
            }
        }

        public void UtworzSwiadectwoPracy(long idUmowa)
        {
        }

        /// <summary>
        /// These are static rate helpers and year tables. ObliczPodstawy, Przelicz and
        /// ObliczEkwiwalent use them, and the helpers taking object arguments also accept editor
        /// fields.
        /// </summary>
        public class SkladnikPlacowy
        {
            private static decimal Decimal(object value)
            {
                // Editor fields are read through their typed accessor. Other values go through
                // Utils.ToDecimal.
                if (value is EditorField)
                    return (value as EditorField).AsDecimal;
                else
                    return Utils.ToDecimal(value);
            }

            private static int Int(object value)
            {
                if (value is EditorField)
                    return (value as EditorField).AsInt;
                else
                    return Utils.ToInt(value);
            }

            private static bool Bool(object value)
            {
                if (value is EditorField)
                    return (value as EditorField).AsBoolean;
                else
                    return Utils.ToBool(value);
            }

            /// <summary>
            /// Both rule checks look only at year and month, not at settings or payment flags.
            /// </summary>
            public static bool PolskiLad(int rok, int miesiac)
            {
                // This is true from 2022 for any month, so UbezpieczenieZdrowotneDoOdliczenia
                // returns 0 from January 2022.
                return rok >= 2022;
            }

            public static bool PolskiLad2(int rok, int miesiac)
            {
                // This is true from July 2022 onward.
                return rok > 2022 || (rok == 2022 && miesiac >= 7);
            }

            public static decimal UbezpieczenieEmerytalne(int rok, int miesiac, object podstawa, object uwzglednij)
            {
                // The year and month arguments are not used by any of the four contribution
                // helpers. Only the flag and the base matter.
                if (Bool(uwzglednij))
                    return Decimal(podstawa) * 0.0976m;
                else
                    return 0;
            }

            public static decimal UbezpieczenieRentowe(int rok, int miesiac, object podstawa, object uwzglednij)
            {
                if (Bool(uwzglednij))
                    return Decimal(podstawa) * 0.015m;
                else
                    return 0;
            }

            public static decimal UbezpieczenieChorobowe(int rok, int miesiac, object podstawa, object uwzglednij)
            {
                if (Bool(uwzglednij))
                    return Decimal(podstawa) * 0.0245m;
                else
                    return 0;
            }

            public static decimal UbezpieczenieZdrowotne(int rok, int miesiac, object podstawa, object uwzglednij)
            {
                if (Bool(uwzglednij))
                    return Decimal(podstawa) * 0.09m;
                else
                    return 0;
            }

            public static decimal UbezpieczenieZdrowotneDoOdliczenia(int rok, int miesiac, object podstawa, object uwzglednij)
            {
                // The deductible health part is 7.75% only before 2022. For example, 4000 in 2021
                // gives 310.
                if (Bool(uwzglednij) && !PolskiLad(rok, miesiac))
                    return Decimal(podstawa) * 0.0775m;
                else
                    return 0;
            }

            public static decimal KosztUzyskaniaPrzychodu(int rok, int miesiac, object zatrudnienie, object kosztUzyskania, object podstawa)
            {
                // For employees, types 2 and 4 are fixed and types 3, 5 and 6 take half the base,
                // with 5 and 6 adding 250 or 300. For example, type 5 on 4000 gives 2250.
                if (!Umowa.CywilnoPrawna(zatrudnienie))
                {
                    switch (Int(kosztUzyskania))
                    {
                        case 2: return 250;
                        case 4: return 300;
                        case 3: return Decimal(podstawa) * 0.5m;
                        case 5: return Decimal(podstawa) * 0.5m + 250;
                        case 6: return Decimal(podstawa) * 0.5m + 300;
                    }
                }
                else
                {
                    switch (Int(kosztUzyskania))
                    {
                        // For civil-law contracts, types 2 and 4 take 20% of the base and types 3,
                        // 5 and 6 take 50%. Any other type returns 0.
                        case 2: return Decimal(podstawa) * 0.2m;
                        case 4: return Decimal(podstawa) * 0.2m;
                        case 3: return Decimal(podstawa) * 0.5m;
                        case 5: return Decimal(podstawa) * 0.5m;
                        case 6: return Decimal(podstawa) * 0.5m;
                    }
                }

                return 0;
            }

            public static decimal ZaliczkaNaPodatek(int rok, int miesiac, object zatrudnienie, object podstawa)
            {
                // This is a flat 12% rounded to 2 places. Year, month and employment type are
                // ignored, and 4000 gives 480.00.
                return Utils.Round2(Utils.ToDecimal(podstawa) * 0.12m);
            }

            public static decimal WynagrodzenieMinimalne(int rok, int miesiac)
            {
                // Years without their own case, before 2000 or after 2026, return the last listed
                // value.
                switch (rok)
                {
                    case 2000: return 700;
                    case 2001: return 760;
                    case 2002: return 760;
                    case 2003: return 800;
                    case 2004: return 824;
                    case 2005: return 849;
                    case 2006: return 899;
                    case 2007: return 934;
                    case 2008: return 1126;
                    case 2009: return 1276;
                    case 2010: return 1317;
                    case 2011: return 1386;
                    case 2012: return 1500;
                    case 2013: return 1600;
                    case 2014: return 1680;
                    case 2015: return 1750;
                    case 2016: return 1850;
                    case 2017: return 2000;
                    case 2018: return 2100;
                    case 2019: return 2250;
                    case 2020: return 2600;
                    case 2021: return 2800;
                    case 2022: return 3010;
                    // 2023 and 2024 use a second rate from July.
                    case 2023: if (miesiac < 7) return 3490; else return 3600;
                    case 2024: if (miesiac < 7) return 4242; else return 4300;
                    case 2025: return 4666;
                    case 2026: return 4806;
                    default: return 4806;
                }
            }

            public static decimal MinimalnaPodstawaChorobowego(int rok, int miesiac)
            {
                // Years before 2015 and after 2026 return the 2026 value.
                switch (rok)
                {
                    case 2015: return 1510.07m;
                    case 2016: return 1596.36m;
                    case 2017: return 1725.80m;
                    case 2018: return 1812.09m;
                    case 2019: return 1941.52m;
                    case 2020: return 2243.54m;
                    case 2021: return 2416.12m;
                    case 2022: return 2597.33m;
                    case 2023: if (miesiac < 7) return 3011.52m; else return 3106.44m;
                    case 2024: if (miesiac < 7) return 3660.42m; else return 3710.47m;
                    case 2025: return 4026.30m;
                    case 2026: return 4147.10m;
                    default: return 4147.10m;
                }
            }

            public static decimal MaksymalnaPodstawaSkladekZUS(int rok)
            {
                // Years before 2015 fall to the default, so they are effectively uncapped as well.
                switch (rok)
                {
                    case 2015: return 118770.00m;
                    case 2016: return 121650.00m;
                    case 2017: return 127890.00m;
                    // From 2018 this large value means no annual cap is applied in practice.
                    case 2018: return 99999999.00m;
                    case 2019: return 99999999.00m;
                    case 2020: return 99999999.00m;
                    case 2021: return 99999999.00m;
                    case 2022: return 99999999.00m;
                    case 2023: return 99999999.00m;
                    case 2024: return 99999999.00m;
                    case 2025: return 99999999.00m;
                    default: return 99999999.00m;
                }
            }

            public static decimal PodstawaZdrowotnegoOsobaWspolpracujaca(int rok, int miesiac)
            {
                // Years before 2020 fall to the default, which is the 2026 value.
                switch (rok)
                {
                    case 2020: return 4026.01m;
                    case 2021: return 4242.38m;
                    // In 2022 the cooperating-person health base changes in July.
                    case 2022: if (miesiac < 7) return 6221.04m; else return 4665.78m;
                    case 2023: return 5224.46m;
                    case 2024: return 5825.89m;
                    case 2025: return 6411.89m;
                    case 2026: return 6921.48m;
                    default: return 6921.48m;
                }
            }

            public static decimal PodstawaSpolecznegoOsobaWspolpracujaca(int rok, int miesiac)
            {
                // Years before 2023 also return the default, which is the 2026 value.
                switch (rok)
                {
                    case 2023: return 4161.00m;
                    case 2024: return 4694.40m;
                    case 2025: return 4694.40m;
                    case 2026: return 5652.00m;
                    default: return 5652.00m;
                }
            }

            /// <summary>
            /// Monthly tax-reducing amount. From 2023, choice 1 halves it and choice 2 divides it
            /// by three; for example, 300 becomes 150 or 100. In 2022, the rule flags pick 425 or
            /// 300.
            /// </summary>
            public static decimal KwotaZmniejszajacaZaliczke(int rok, int miesiac, object zatrudnienie, object kwotaZmniejszajacaZaliczke, bool polskiLad, bool polskiLad2)
            {
                // Years up to 2022 return directly. From 2023, the 300 is kept in kwota so the
                // employee's choice can divide it.
                decimal kwota = 0;

                switch (rok)
                {
                    case 2012: return 46.33m;
                    case 2013: return 46.33m;
                    case 2014: return 46.33m;
                    case 2015: return 46.33m;
                    case 2016: return 46.33m;
                    case 2017: return 46.33m;
                    case 2018: return 46.33m;
                    case 2019: return 43.76m;
                    case 2020: return 43.76m;
                    case 2021: return 43.76m;
                    case 2022: if (polskiLad) { if (polskiLad2) return 300.00m; else return 425.00m; } else return 43.76m;
                    case 2023: kwota = 300m; break;
                    case 2024: kwota = 300m; break;
                    case 2025: kwota = 300m; break;
                    default: kwota = 300m; break;
                }

                if (rok >= 2023)
                {
                    // Any choice other than 1 or 2 keeps the full 300.
                    switch (Int(kwotaZmniejszajacaZaliczke))
                    {
                        case 1: kwota /= 2; break;
                        case 2: kwota /= 3; break;
                    }
                }

                return kwota;
            }

            public static decimal WynagrodzeniePrzecietne(int rok)
            {
                // Years outside 2015 to 2026 return the 2026 value.
                switch (rok)
                {
                    case 2015: return 3959.00m;
                    case 2016: return 4055.00m;
                    case 2017: return 4263.00m;
                    case 2018: return 4443.00m;
                    case 2019: return 4765.00m;
                    case 2020: return 5227.00m;
                    case 2021: return 5259.00m;
                    case 2022: return 5922.00m;
                    case 2023: return 6935.00m;
                    case 2024: return 8316.57m;
                    case 2025: return 8673.00m;
                    case 2026: return 9420.00m;
                    default: return 9420.00m;
                }
            }

            public static decimal Wypadkowe(int rok, int miesiac)
            {
                // The accident rate changes in April 2018 and April 2015. Years before 2015 get
                // the oldest rate.
                if ((rok == 2018 && miesiac >= 4) || (rok > 2018)) // kwiecień 2018
                    return 0.0167m;
                else if ((rok == 2015 && miesiac >= 4) || (rok > 2015)) // kwiecień 2015
                    return 0.018m;
                else
                    return 0.0193m;
            }

            /// <summary>
            /// Returns 0 when etatPrzez is 0. Values are rounded to 2 places after scaling by the
            /// working-time fraction.
            /// </summary>
            public static decimal WspolczynnikEkwiwalentu(int rok, int miesiac, int etat, int etatPrzez)
            {
                if (etatPrzez == 0)
                    return 0;

                switch (rok)
                {
                    // For example, half-time in 2024 gives 20.92 × 1 / 2, which is 10.46.
                    case 2014: return Utils.Round2(20.83m * etat / etatPrzez);
                    case 2015: return Utils.Round2(21.00m * etat / etatPrzez);
                    case 2016: return Utils.Round2(20.67m * etat / etatPrzez);
                    case 2017: return Utils.Round2(20.83m * etat / etatPrzez);
                    case 2018: return Utils.Round2(20.92m * etat / etatPrzez);
                    case 2019: return Utils.Round2(20.92m * etat / etatPrzez);
                    case 2020: return Utils.Round2(21.08m * etat / etatPrzez);
                    case 2021: return Utils.Round2(21.00m * etat / etatPrzez);
                    case 2022: return Utils.Round2(20.92m * etat / etatPrzez);
                    case 2023: return Utils.Round2(20.83m * etat / etatPrzez);
                    case 2024: return Utils.Round2(20.92m * etat / etatPrzez);
                    // In 2025 January uses one value and every later month another.
                    case 2025: if (miesiac == 1) return Utils.Round2(20.83m * etat / etatPrzez); else return Utils.Round2(20.75m * etat / etatPrzez);
                    case 2026: return Utils.Round2(20.92m * etat / etatPrzez);
                    default: return Utils.Round2(20.83m * etat / etatPrzez);
                }
            }
        }

        /// <summary>
        /// This holds one month of the sickness-average window as ObliczSredniaChorobowa builds it:
        /// the possibly supplemented base and the two flags used to filter months.
        /// </summary>
        private class MiesiacPodstawyChorobowego
        {
            /// <summary>
            /// Podstawa is the base after supplementing, if the month had an absence that lowers
            /// it.
            /// </summary>
            public decimal Podstawa { get; set; }
            /// <summary>
            /// MaNormatyw is false both for months without attendance and for attendance with a
            /// zero norm. Either way the month passes the filter.
            /// </summary>
            public bool MaNormatyw { get; set; }
            /// <summary>
            /// PrzepracowanoCoNajmniejPolowe marks a month that passed the half-worked rule, or
            /// that had no lowering absence at all.
            /// </summary>
            public bool PrzepracowanoCoNajmniejPolowe { get; set; }
        }
    }
}
