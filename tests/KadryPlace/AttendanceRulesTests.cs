/*
 * Checks how the attendance code counts a month: the norm with its holidays, ranges of leave and
 * sickness, the warnings and the ZUS split these trigger, and the entries it refuses. Each test
 * opens its own database through Umowy, adds a full-time and a half-time contract, and opens
 * months with Obecnosci.Miesiac. It then enters absences through the entry window
 * (Obecnosci.Wpisz) or OperacjeObecnosci directly, and reads the OBECNOSC and OBECNOSC_DZIEN rows
 * back. Every test closes the database in finally, so the next test can open it again.
 */
using System;
using System.Data;
using System.Reflection;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.KadryPlace;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The rules the attendance rests on: the norm of a month with its holidays, leave and sickness counted in
    /// days, the leave limits, the sick pay the employer pays, and the entries the code refuses.
    /// </summary>
    public class AttendanceRulesTests
    {
        /// <summary>
        /// The database name passed to KadryPlaceDb.Open. It differs from the one AttendanceTests
        /// uses.
        /// </summary>
        const string Db = "kp3_attendance_rules";

        /// <summary>A full-time and a half-time employee with contracts from the day.</summary>
        static (long Kowalski, long Nowak) Umowy(DateTime od)
        {
            // The database must be open before the inserts below, which go to it. The second
            // contract is 1/2 of the 8-hour day, so it works 4 hours a day.
            KadryPlaceDb.Open(Db);
            long urzad = KadryPlaceDb.UrzadSkarbowy();
            return (Obecnosci.Umowa(Obecnosci.Pracownik("Kowalski", "Jan", "44051401359", urzad), od, 1, 1),
                Obecnosci.Umowa(Obecnosci.Pracownik("Nowak", "Anna", "85121616255", urzad), od, 1, 2));
        }

        /// <summary>
        /// Reads the list row as (norm hours, norm days, actual hours, days present), the order the
        /// tests' tuples compare against.
        /// </summary>
        static (int, int, int, int) Godziny(long obecnosc)
        {
            DataRow lista = Obecnosci.Lista(obecnosc);
            return (Utils.ToInt(lista["ILOSC_NORMATYWNA_G"]), Utils.ToInt(lista["NORMATYWNA_ILOSC_DNI"]), Utils.ToInt(lista["ILOSC_FAKTYCZNA_G"]), Utils.ToInt(lista["OBECNY"]));
        }

        [Fact]
        public void TheNormOfAMonthLeavesOutItsHolidaysAndOneWorkingDayForEachOnASaturday()
        {
            var (k, n) = Umowy(new DateTime(2025, 11, 1));
            try
            {
                // November 2025: 20 weekdays, the 11th a holiday, the 1st a holiday on a Saturday.
                long listopadK = Obecnosci.Miesiac(k, 2025, 11);
                // 20 weekdays minus the 11th leave 19 working days: 152 hours worked and 19 days
                // present. The Saturday holiday takes one more day off the norm, which gives 18
                // days and 144 hours.
                Assert.Equal((144, 18, 152, 19), Godziny(listopadK));
                // The half-time contract has the same days at 4 hours each: a norm of 72 hours and
                // 76 hours worked.
                Assert.Equal((72, 18, 76, 19), Godziny(Obecnosci.Miesiac(n, 2025, 11)));
                // December 2025: 23 weekdays, holidays on the 24th to the 26th, none on a Saturday.
                Assert.Equal((160, 20, 160, 20), Godziny(Obecnosci.Miesiac(k, 2025, 12)));

                // The day off given for that Saturday is not taken off the norm a second time.
                OperacjeObecnosci.WpiszNieobecnosci(listopadK, new DateTime(2025, 11, 10), new DateTime(2025, 11, 10), RodzajNieobecnosci.DzienWolnyZaSobote, 0);
                // The day off on the 10th leaves the norm at 144/18, while hours worked and days
                // present each drop by one day, to 144 and 18.
                Assert.Equal((144, 18, 144, 18), Godziny(listopadK));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void LeaveOnDemandBeyondFourDaysAndTheYearsLeaveAreWarnedOfAndCountedAsLeave()
        {
            var (k, _) = Umowy(new DateTime(2026, 11, 1));
            try
            {
                // Lowers the yearly leave to 3 days, below the range's five working days, so both
                // warnings below are raised.
                DataBase.Command("UPDATE UMOWA SET ILOSC_DNI_URLOPU = 3 WHERE ID_UMOWA = " + k);
                long grudzien = Obecnosci.Miesiac(k, 2026, 12);
                // 1 to 7 December 2026 runs Tuesday to Monday: five working days and seven days
                // changed. The warnings do not stop the entry, and the closing message follows
                // them.
                Assert.Equal(new[]
                {
                    "Czy na pewno ustawić nieobecność z powodu \"Urlop na żądanie\" w dniach od 2026-12-01 do 2026-12-07?",
                    "Przekroczono limit urlopu na żądanie za rok 2026 (5 dni).\r\nPrzekroczono roczny limit urlopu wypoczynkowego za rok 2026 (5/3 dni).",
                    "Nieobecności zostały wpisane. Zmieniono 7 dni.",
                }, Obecnosci.Wpisz(grudzien, RodzajNieobecnosci.UrlopNaZadanie, new DateTime(2026, 12, 1), new DateTime(2026, 12, 7)));
                DataRow lista = Obecnosci.Lista(grudzien);
                // Days of leave on demand are also counted as annual leave, so both counters read
                // 5.
                Assert.Equal((5, 5), (Utils.ToInt(lista["URLOP_NA_ZADANIE"]), Utils.ToInt(lista["URLOP_WYPOCZYNKOWY"])));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void SicknessBeyondTheEmployersDaysOfTheYearIsPaidByZus()
        {
            var (k, n) = Umowy(new DateTime(2026, 11, 1));
            try
            {
                // 33 days a year at the employer's cost, 14 for whom the contract says so.
                DataBase.Command("UPDATE UMOWA SET ZASILEK_PO14 = TRUE WHERE ID_UMOWA = " + n);
                long grudzienK = Obecnosci.Miesiac(k, 2026, 12), grudzienN = Obecnosci.Miesiac(n, 2026, 12);
                // The range starts in November: 1 November to 3 December is 33 days, so 4 and 5
                // December pass to ZUS, and 35 days are changed in all.
                var messages = Obecnosci.Wpisz(grudzienK, RodzajNieobecnosci.ChorobaPracownika70, new DateTime(2026, 11, 1), new DateTime(2026, 12, 5));
                // GetRange(1, 2) skips the confirmation question at index 0.
                Assert.Equal(new[] { "Przekroczono limit dni chorobowego płatnego przez pracodawcę. 2 dni zostało oznaczonych jako płatne z ZUS.", "Nieobecności zostały wpisane. Zmieniono 35 dni." }, messages.GetRange(1, 2));
                Assert.Equal((RodzajNieobecnosci.ChorobaPracownika70, RodzajNieobecnosci.ChorobaPracownikaZUS70), (Utils.ToInt(Obecnosci.Dzien(grudzienK, 3)["ID_NIEOBECNOSC"]), Utils.ToInt(Obecnosci.Dzien(grudzienK, 4)["ID_NIEOBECNOSC"])));
                // December's CHOROBOWE counts all five calendar days of December, those paid by
                // the employer and those paid by ZUS alike.
                Assert.Equal(5, Utils.ToInt(Obecnosci.Lista(grudzienK)["CHOROBOWE"]));

                // 20 days from 1 December: the employer pays 14 and ZUS 6, so day 14 is the
                // employer's last day and day 15 the first day paid by ZUS.
                messages = Obecnosci.Wpisz(grudzienN, RodzajNieobecnosci.ChorobaPracownika80, new DateTime(2026, 12, 1), new DateTime(2026, 12, 20));
                Assert.Contains("Przekroczono limit dni chorobowego płatnego przez pracodawcę. 6 dni zostało oznaczonych jako płatne z ZUS.", messages);
                Assert.Equal((RodzajNieobecnosci.ChorobaPracownika80, RodzajNieobecnosci.ChorobaPracownikaZUS80), (Utils.ToInt(Obecnosci.Dzien(grudzienN, 14)["ID_NIEOBECNOSC"]), Utils.ToInt(Obecnosci.Dzien(grudzienN, 15)["ID_NIEOBECNOSC"])));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void DatesTheWrongWayRoundAndAClosedMonthAreRefusedWithTheProgramsMessage()
        {
            var (k, _) = Umowy(new DateTime(2026, 11, 1));
            try
            {
                long grudzien = Obecnosci.Miesiac(k, 2026, 12);
                // A reversed range yields only this message; no question is asked.
                Assert.Equal(new[] { "Data końcowa nie może być wcześniejsza od daty początkowej." },
                    Obecnosci.Wpisz(grudzien, RodzajNieobecnosci.UrlopWypoczynkowy, new DateTime(2026, 12, 11), new DateTime(2026, 12, 7)));

                // "Zamknij miesiąc" on November's list.
                using (FormBrowser form = Obecnosci.Lista(2026, 11, out BrowserListyObecnosci browser))
                {
                    // Calls the browser's private click handler through reflection, closing
                    // November as the button would. The browser shows November because Lista
                    // writes the year and month settings first.
                    typeof(BrowserWidokOkresow).GetMethod("OtworzZamknijClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(browser, new object[] { null, EventArgs.Empty });
                    form.Close();
                }
                Assert.Equal(new[] { "Nie można zmienić obecności, ponieważ miesiąc listopad 2026 jest zamknięty." },
                    Obecnosci.Wpisz(grudzien, RodzajNieobecnosci.UrlopWypoczynkowy, new DateTime(2026, 11, 30), new DateTime(2026, 12, 1)));
                // November's list id, looked up by contract, year and month without activating the
                // month.
                long listopad = Utils.ToLong(DataBase.SimpleSelect("ID_OBECNOSC", "OBECNOSC", "ID_UMOWA = " + k + " AND ROK = 2026 AND MIESIAC = 11"));
                // Opening the closed month's own editor gives the closed-month message instead.
                Assert.Equal(new[] { "Nie można zmienić obecności ponieważ miesiąc został zamknięty. Jeśli chcesz dokonać zmian otwórz najpierw miesiąc." },
                    Prowadz(() => Controller.Update(new EditorObecnosci(), listopad)));
                Assert.Equal(0, Utils.ToInt(Obecnosci.Lista(grudzien)["URLOP_WYPOCZYNKOWY"]));
                Assert.Equal(RodzajNieobecnosci.Obecny, Utils.ToInt(Obecnosci.Dzien(listopad, 30)["ID_NIEOBECNOSC"]));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
