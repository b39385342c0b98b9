/*
 * Drives the KadryPlace attendance the way a user does, and checks what it stores and prints.
 * Obecnosci inserts employee and contract rows directly, opens months through
 * Wynagrodzenia.AktywujMiesiac, and reads list and day rows. It also runs the absence-entry editor
 * and the list browser, and saves prints as PDF text. AttendanceTests builds December 2026 for two
 * contracts through Grudzien, acts through windows or through private handlers called with
 * Private.Call, and then checks the database rows or the PDF text. Every test closes the database
 * in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Classes.KadryPlace;
using TalroVia.KadryPlace;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// Employees with contracts and their attendance of a month, as AktywujMiesiac makes it when
    /// the month is opened; the attendance windows driven as a user does.
    /// </summary>
    static class Obecnosci
    {
        /// <summary>
        /// Inserts a minimal employee row and returns its generated ID_PRACOWNIK. The tax office id
        /// comes from KadryPlaceDb.UrzadSkarbowy.
        /// </summary>
        public static long Pracownik(string nazwisko, string imie, string pesel, long urzad) =>
            Utils.ToLong(DataBase.Insert("PRACOWNIK", r =>
            {
                r["NAZWISKO"] = nazwisko;
                r["IMIE"] = imie;
                r["PESEL"] = pesel;
                r["ID_URZAD_SKARBOWY"] = urzad;
            })["ID_PRACOWNIK"]);

        /// <summary>
        /// A contract of indefinite duration from the day, of etat/przez of an 8-hour day, as the
        /// contract editor stores it: Monday to Friday from 8:00 for the part of the day.
        /// </summary>
        public static long Umowa(long pracownik, DateTime od, int etat, int przez, int zatrudnienie = 3) =>
            Utils.ToLong(DataBase.Insert("UMOWA", r =>
            {
                r["ID_PRACOWNIK"] = pracownik;
                r["ID_ZATRUDNIENIE"] = zatrudnienie;
                r["DATA_UMOWY"] = od;
                r["DATA_ZATRUDNIENIA"] = od;
                r["RODZAJ"] = "Specjalista";
                r["MIEJSCE"] = "Warszawa";
                r["ETAT"] = etat;
                r["ETAT_PRZEZ"] = przez;
                r["ETATOZN"] = etat + " / " + przez;
                r["PELEN_ETAT"] = 8;
                r["PELEN_ETAT_MIN"] = 0;
                r["RODZAJ_WYNAGRODZENIA"] = 1;
                // Pay is scaled by the fraction of the day: 6000 × 1 / 2 gives 3000 for a
                // half-time contract.
                r["PLACA_PODSTAWOWA"] = 6000m * etat / przez;
                r["BRUTTO"] = 6000m * etat / przez;
                // The default of 26 days of leave; the leave-limit rule test lowers it to 3.
                r["ILOSC_DNI_URLOPU"] = 26;
                r["ZASILEK_PO14"] = false;
                r["ZWOLNIONY"] = false;
                r["KOD_UBEZPIECZENIA"] = "011000";
                // The 480 minutes of a full day times the fraction, multiplied before dividing so
                // the integer division truncates only the result: 1/2 gives 240 (4:00), 1/4 gives
                // 120 (2:00), 1/3 gives 160 (2:40).
                int minuty = 480 * etat / przez;
                foreach (string dzien in new[] { "PONIEDZIALEK", "WTOREK", "SRODA", "CZWARTEK", "PIATEK", "SOBOTA", "NIEDZIELA" })
                {
                    // Saturday and Sunday get zero hours and zero times. Only Monday to Friday
                    // carry the working day.
                    bool roboczy = dzien != "SOBOTA" && dzien != "NIEDZIELA";
                    r["HARMONOGRAM_" + dzien + "_G"] = roboczy ? minuty / 60 : 0;
                    r["HARMONOGRAM_" + dzien + "_M"] = roboczy ? minuty % 60 : 0;
                    r["GODZINY_" + dzien + "_START_G"] = roboczy ? 8 : 0;
                    r["GODZINY_" + dzien + "_START_M"] = 0;
                    // The end time is 8:00 plus the day's length: 4 hours end at 12:00 and 8 hours
                    // at 16:00.
                    r["GODZINY_" + dzien + "_KONIEC_G"] = roboczy ? 8 + minuty / 60 : 0;
                    r["GODZINY_" + dzien + "_KONIEC_M"] = roboczy ? minuty % 60 : 0;
                }
            })["ID_UMOWA"]);

        /// <summary>The month opened as the attendance list opens it; the contract's attendance list of it.</summary>
        public static long Miesiac(long umowa, int rok, int miesiac)
        {
            // The test fails here if AktywujMiesiac returns false. The lookup below needs the list
            // row for the contract and month.
            Assert.True(Wynagrodzenia.AktywujMiesiac(rok, miesiac));
            return Utils.ToLong(DataBase.SimpleSelect("ID_OBECNOSC", "OBECNOSC", string.Format("ID_UMOWA = {0} AND ROK = {1} AND MIESIAC = {2}", umowa, rok, miesiac)));
        }

        public static DataRow Lista(long obecnosc) => DataBase.TopSelect("*", "OBECNOSC", "ID_OBECNOSC = " + obecnosc);

        /// <summary>
        /// Finds the day by ID_OBECNOSC and DZIEN, the day of the month.
        /// </summary>
        public static DataRow Dzien(long obecnosc, int dzien) => DataBase.TopSelect("*", "OBECNOSC_DZIEN", string.Format("ID_OBECNOSC = {0} AND DZIEN = {1}", obecnosc, dzien));

        /// <summary>
        /// "Wpisz nieobecności" of the list for the attendance list: the kind and the dates chosen
        /// (after the first step, given the window), "Wpisz" clicked, its questions answered "Tak";
        /// the further steps take the windows the first opens. Returns the messages shown.
        /// </summary>
        public static List<string> Wpisz(long obecnosc, int rodzaj, DateTime od, DateTime doDnia, Action<FormEditor> najpierw = null, params Func<Form, bool>[] dalej) =>
            Prowadz(DialogResult.Yes, () => Controller.Update(new EditorWpiszNieobecnosci(), obecnosc), new[] { Krok<FormEditor>(f =>
            {
                // Runs before the fields are set, so a test can check the window's first state or
                // open sub-windows (such as the trip calculator) that the steps in dalej handle.
                najpierw?.Invoke(f);
                f.Editor["#ID_NIEOBECNOSC"].Value = rodzaj;
                f.Editor["#DATA_OD"].Value = od;
                f.Editor["#DATA_DO"].Value = doDnia;
                // Clicks the editor's own button. Prowadz answers its confirmation questions with
                // Yes.
                Kliknij(f, f.Editor.ButtonText);
            }) }.Concat(dalej).ToArray());

        /// <summary>The attendance list of the month chosen in it, open in its window.</summary>
        public static FormBrowser Lista(int rok, int miesiac, out BrowserListyObecnosci browser)
        {
            // Writes the year and month before the browser is created, so the browser shows that
            // month.
            Settings.WriteInt("Wyplaty", "Rok", rok);
            Settings.WriteInt("Wyplaty", "Miesiac", miesiac);
            browser = new BrowserListyObecnosci();
            var form = new FormBrowser { Browser = browser };
            // Show and DoEvents let the form load its list before the caller sets Id or calls
            // handlers. The caller disposes of the form.
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>The print of the attendance list with the title for the list's row, saved as PDF; its text.</summary>
        public static string Pdf(BrowserListyObecnosci browser, string title, long obecnosc)
        {
            // First throws if no print item has the given title.
            PrintItem item = browser.PrintItems.Cast<PrintItem>().First(i => i.Title == title);
            // Limits the print to the one list row, so the PDF covers only that contract.
            item.Rows = new System.Collections.ObjectModel.Collection<DataRow>(browser.DataTable.Rows.Cast<DataRow>().Where(r => Utils.ToLong(r["ID_OBECNOSC"]) == obecnosc).ToList());
            // The Guid gives each saved PDF its own file in the temp folder.
            var controller = new SaveAs { Path = Path.Combine(Path.GetTempPath(), "kp3-" + Guid.NewGuid().ToString("N") + ".pdf") };
            // SaveToPDF goes through Controller.IController, so it writes to the SaveAs path. The
            // finally block puts a FormController back even if saving throws, so later windows run
            // as usual.
            Controller.IController = controller;
            try { FormController.SaveToPDF(item, null); }
            finally { Controller.IController = new FormController(); }
            // Checks that the file exists before its text is read.
            Assert.True(File.Exists(controller.Path), "no PDF written");
            return PdfFile.Text(controller.Path, true);
        }
    }

    /// <summary>
    /// The KadryPlace program: the attendance of December 2026 (24 to 26 December are
    /// holidays, the 26th a Saturday) for a full-time and a half-time employee.
    /// </summary>
    public class AttendanceTests
    {
        /// <summary>
        /// A separate database name from the rule tests.
        /// </summary>
        const string Db = "kp3_attendance";

        /// <summary>The two employees, their contracts from November 2026 and December opened: the attendance lists and the full-time contract.</summary>
        static (long Kowalski, long Nowak, long UmowaKowalski) Grudzien()
        {
            // December 2026 has 23 weekdays. Without the 24th and 25th, 21 days are worked (168
            // hours full-time); the Saturday holiday on the 26th lowers the norm to 20 days (160
            // hours).
            KadryPlaceDb.Open(Db);
            long urzad = KadryPlaceDb.UrzadSkarbowy();
            long umowaKowalski = Obecnosci.Umowa(Obecnosci.Pracownik("Kowalski", "Jan", "44051401359", urzad), new DateTime(2026, 11, 1), 1, 1);
            long umowaNowak = Obecnosci.Umowa(Obecnosci.Pracownik("Nowak", "Anna", "85121616255", urzad), new DateTime(2026, 11, 1), 1, 2);
            // Returns both list ids and the full-time contract's id, which the schedule test
            // needs.
            return (Obecnosci.Miesiac(umowaKowalski, 2026, 12), Obecnosci.Miesiac(umowaNowak, 2026, 12), umowaKowalski);
        }

        [Fact]
        public void LeaveAndSicknessAreEnteredForARangeOfDaysAndCountedInTheMonth()
        {
            var (k, n, _) = Grudzien();
            try
            {
                // The window opens on presence, the refund of a trip closed.
                var messages = Obecnosci.Wpisz(k, RodzajNieobecnosci.UrlopWypoczynkowy, new DateTime(2026, 12, 7), new DateTime(2026, 12, 13), f =>
                {
                    // Checked before Wpisz sets the kind: the window opens on presence with the
                    // refund field disabled.
                    Assert.Equal(RodzajNieobecnosci.Obecny, f.Editor["#ID_NIEOBECNOSC"].AsInt);
                    Assert.False(f.Editor["#ZWROT_DELEGACJI"].Enabled);
                });
                Assert.Equal(new[] { "Czy na pewno ustawić nieobecność z powodu \"Urlop wypoczynkowy\" w dniach od 2026-12-07 do 2026-12-13?", "Nieobecności zostały wpisane. Zmieniono 7 dni." }, messages);
                Obecnosci.Wpisz(n, RodzajNieobecnosci.ChorobaPracownika80, new DateTime(2026, 12, 14), new DateTime(2026, 12, 20));

                // Leave takes the five working days (the weekend stays free), sickness all seven.
                DataRow lista = Obecnosci.Lista(k);
                // 7 to 13 December runs Monday to Sunday: 5 days of leave, 21 − 5 = 16 days
                // present, 16 × 8 = 128 hours.
                Assert.Equal((5, 16, 128), (Utils.ToInt(lista["URLOP_WYPOCZYNKOWY"]), Utils.ToInt(lista["OBECNY"]), Utils.ToInt(lista["ILOSC_FAKTYCZNA_G"])));
                // Saturday the 12th keeps its free-day kind instead of becoming leave.
                Assert.Equal(RodzajNieobecnosci.DzienUstawowoWolny, Utils.ToInt(Obecnosci.Dzien(k, 12)["ID_NIEOBECNOSC"]));
                lista = Obecnosci.Lista(n);
                // Sickness counts all 7 days, 5 of them working days. The half-time contract is
                // present 16 days × 4 hours = 64 hours.
                Assert.Equal((7, 5, 16, 64), (Utils.ToInt(lista["CHOROBOWE"]), Utils.ToInt(lista["NIEZDOLNOSC_ROBOCZE"]), Utils.ToInt(lista["OBECNY"]), Utils.ToInt(lista["ILOSC_FAKTYCZNA_G"])));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void NormativeHoursAreChangedAndTheListShowsThemInHours()
        {
            var (k, _, _) = Grudzien();
            try
            {
                // "Zmień normatywną ilość godzin" of the list; the list shows the hours so changed.
                using (FormBrowser form = Obecnosci.Lista(2026, 12, out BrowserListyObecnosci browser))
                {
                    // Setting Id selects the contract's row in the list, and Row then reads that
                    // row.
                    browser.Id = k;
                    Assert.Equal("160:00", browser.RowValueAsString(browser.Row, "ILOSC_NORMATYWNA_CZAS"));
                    // Calls the private handler. The step fills the hours, minutes and days and
                    // saves; no message is expected.
                    Assert.Empty(Prowadz(() => Private.Call(browser, "ZmienIloscGodzinClick", null, EventArgs.Empty), Krok<FormEditor>(f =>
                    {
                        Wpisz(f.Editor, ("ILOSC_NORMATYWNA_G", 150), ("ILOSC_NORMATYWNA_M", 30), ("NORMATYWNA_ILOSC_DNI", 19));
                        Kliknij(f, "&Zapisz");
                    })));
                    // Selects the row again after the edit, before its changed values are read.
                    browser.Id = k;
                    // Only the norm changes; the actual hours stay at 168:00.
                    Assert.Equal(("150:30", "168:00"), (browser.RowValueAsString(browser.Row, "ILOSC_NORMATYWNA_CZAS"), browser.RowValueAsString(browser.Row, "ILOSC_FAKTYCZNA")));
                    form.Close();
                }
                DataRow lista = Obecnosci.Lista(k);
                // The norm is stored as separate hours, minutes and days.
                Assert.Equal((150, 30, 19), (Utils.ToInt(lista["ILOSC_NORMATYWNA_G"]), Utils.ToInt(lista["ILOSC_NORMATYWNA_M"]), Utils.ToInt(lista["NORMATYWNA_ILOSC_DNI"])));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void ADayIsEditedInTheMonthsRecordWithOvertime()
        {
            var (k, _, _) = Grudzien();
            try
            {
                // "Popraw" on the list, then "Popraw" on the 21st in its time record.
                var obecnosci = new EditorObecnosci();
                Prowadz(() => Controller.Update(obecnosci, k),
                    f =>
                    {
                        // Returns false for other forms, so this handler acts only on the month's
                        // editor. The day editor that Popraw opens goes to the next step.
                        if (!(f is FormEditor e && e.Editor == obecnosci))
                            return false;
                        // Selects the 21st (a Monday) in the month's grid, so Popraw edits that
                        // day. &Zapisz then saves the month after the day editor has closed.
                        obecnosci.Sections.First(s => s.IsGrid).Grid.Id = Utils.ToLong(Obecnosci.Dzien(k, 21)["ID_OBECNOSC_DZIEN"]);
                        Kliknij(f, "Popraw");
                        Kliknij(f, "&Zapisz");
                        return true;
                    },
                    Krok<FormEditor>(f =>
                    {
                        Assert.IsType<EditorDzien>(f.Editor);
                        f.Editor["GODZINY_KONIEC"].Value = new DateTime(2000, 1, 1, 18, 0, 0);
                        f.Editor["NADGODZINY50"].Value = new DateTime(2000, 1, 1, 2, 0, 0);
                        f.Editor["KOMENTARZ"].Value = "Nadgodziny";
                        Kliknij(f, "&Zapisz");
                    }));
                DataRow dzien = Obecnosci.Dzien(k, 21);
                // The end moves to 18:00, yet the hours worked stay 8; the two overtime hours are
                // kept apart, and the list sums them to 2.
                Assert.Equal((18, 8, 2, "Nadgodziny"), (Utils.ToInt(dzien["GODZINY_KONIEC_G"]), Utils.ToInt(dzien["ILOSC_FAKTYCZNA_G"]), Utils.ToInt(dzien["NADGODZINY50_G"]), dzien["KOMENTARZ"]));
                Assert.Equal(2, Utils.ToInt(Obecnosci.Lista(k)["NADGODZINY50_G"]));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void AShorterFridayInTheContractsScheduleRebuildsTheMonth()
        {
            var (k, _, umowaKowalski) = Grudzien();
            try
            {
                // The contract's "Harmonogram": Friday ends at 14:00, which makes it six hours.
                var umowa = new EditorUmowa();
                Prowadz(() => Controller.Update(umowa, umowaKowalski),
                    f =>
                    {
                        if (!(f is FormEditor e && e.Editor == umowa))
                            return false;
                        // Finds the schedule grid by its type, then its DataGridView among the
                        // form's controls by the grid's name.
                        Grid grid = umowa.Sections.Select(s => s.Grid).OfType<GridHarmonogramCzasuPracy>().First();
                        DataGridView harmonogram = All(f).OfType<DataGridView>().First(g => g.Name == grid.Name);
                        ((TabControl)harmonogram.Parent.Parent).SelectedTab = (TabPage)harmonogram.Parent;
                        // Row 4 is Friday in the Monday-first order; the saved
                        // HARMONOGRAM_PIATEK_G of 6 bears this out.
                        harmonogram.CurrentCell = harmonogram.Rows[4].Cells[0];
                        // Zmień opens the day's editor, which the step below handles. Once it
                        // closes, the row reads 06:00, and the contract must validate before it is
                        // saved.
                        Kliknij(f, "Zmień");
                        Assert.Equal("06:00", grid.RowValueAsString(grid.DataTable.Rows[4], "LICZBA_GODZIN"));
                        Assert.True(umowa.Validate(out string blad, out _), blad);
                        Kliknij(f, "&Zapisz");
                        return true;
                    },
                    Krok<FormEditor>(f =>
                    {
                        Assert.Equal("Czas pracy", f.Editor.Sections[0].Caption);
                        // From the 8:00 start, an end at 14:00 gives 6 hours.
                        f.Editor["ZAKONCZENIE"].Value = new DateTime(2000, 1, 1, 14, 0, 0);
                        Assert.Equal(6, f.Editor["LICZBA_GODZIN"].AsDateTime.Hour);
                        Kliknij(f, "&Zapisz");
                    }));
                Assert.Equal(6, Utils.ToInt(DataBase.SimpleSelect("HARMONOGRAM_PIATEK_G", "UMOWA", "ID_UMOWA = " + umowaKowalski)));

                // "Uaktualnij harmonogram" of the list: three working Fridays of December lose two hours each.
                using (FormBrowser form = Obecnosci.Lista(2026, 12, out BrowserListyObecnosci browser))
                {
                    browser.Id = k;
                    // The question is answered Yes, and exactly one message follows.
                    Assert.Single(Prowadz(DialogResult.Yes, () => Private.Call(browser, "UaktualnijHarmonogramClick", null, EventArgs.Empty)));
                    form.Close();
                }
                // The Fridays worked in December are the 4th, 11th and 18th (the 25th is a
                // holiday), and each loses 2 hours: 160 − 6 = 154 and 168 − 6 = 162.
                Assert.Equal((154, 162), (Utils.ToInt(Obecnosci.Lista(k)["ILOSC_NORMATYWNA_G"]), Utils.ToInt(Obecnosci.Lista(k)["ILOSC_FAKTYCZNA_G"])));
                Assert.Equal(14, Utils.ToInt(Obecnosci.Dzien(k, 4)["GODZINY_KONIEC_G"]));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void TheTripCalculatorGivesADelegationsRefundAndTheVirtualDietIsComputed()
        {
            var (_, n, _) = Grudzien();
            try
            {
                // A delegation on 1-2 December: its refund from "Kalkulator podróży" of the absence
                // window, lunch provided (half the allowance off), fares and a night.
                Obecnosci.Wpisz(n, RodzajNieobecnosci.DelegacjaKrajowa, new DateTime(2026, 12, 1), new DateTime(2026, 12, 2), f =>
                {
                    // Sets the kind to delegation before the calculator is clicked; Wpisz sets the
                    // same kind again afterwards.
                    f.Editor["#ID_NIEOBECNOSC"].Value = RodzajNieobecnosci.DelegacjaKrajowa;
                    Kliknij(f, "Kalkulator podróży");
                    // Half the 45 allowance is taken off for lunch, leaving 22.5; adding 100 of
                    // fares and 150 for the night gives 272.5.
                    Assert.Equal(272.5m, f.Editor["#ZWROT_DELEGACJI"].AsDecimal);
                }, Krok<FormEditor>(f =>
                {
                    Assert.Equal(45m, f.Editor["DIETA"].AsDecimal);
                    f.Editor["OBIAD"].Value = true;
                    f.Editor["PRZEJAZDY"].Value = 100m;
                    f.Editor["NOCLEG"].Value = 150m;
                    Kliknij(f, "&Zapisz");
                }));
                Assert.Equal((RodzajNieobecnosci.DelegacjaKrajowa, 272.5m), (Utils.ToInt(Obecnosci.Dzien(n, 2)["ID_NIEOBECNOSC"]), Utils.ToDecimal(Obecnosci.Dzien(n, 2)["ZWROT_DELEGACJI"])));
                // Both days of the delegation are counted on the list.
                Assert.Equal(2, Utils.ToInt(Obecnosci.Lista(n)["DELEGACJA"]));

                // "Kalkulatory" ▸ "Kalkulator wirtualnej diety" of the list: 50 EUR at 4.25.
                decimal dieta = 0;
                using (FormBrowser form = Obecnosci.Lista(2026, 12, out BrowserListyObecnosci browser))
                {
                    Prowadz(() => Private.Call(browser, "KalkulatorDietyWirtualnejClick", null, EventArgs.Empty), Krok<FormEditor>(f =>
                    {
                        f.Editor["DIETA"].Value = 50m;
                        f.Editor["KURS"].Value = 4.25m;
                        dieta = f.Editor["KOSZT"].AsDecimal;
                        Kliknij(f, "&Zapisz");
                    }));
                    form.Close();
                }
                // 50 × 4.25 = 212.5.
                Assert.Equal(212.5m, dieta);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>The yearly summary adds up the hours of every contract an employee has in a month.</summary>
        [Fact]
        public void TheYearlySummaryAddsTheHoursOfEachContractOfTheEmployee()
        {
            // Opens the database directly, since this test needs one employee with two contracts.
            KadryPlaceDb.Open(Db);
            try
            {
                long kowalski = Obecnosci.Pracownik("Kowalski", "Jan", "44051401359", KadryPlaceDb.UrzadSkarbowy());
                long polowa = Obecnosci.Umowa(kowalski, new DateTime(2026, 11, 1), 1, 2);
                long cwierc = Obecnosci.Umowa(kowalski, new DateTime(2026, 11, 1), 1, 4);
                // Only the half-time list's id goes to Pdf, yet the summary adds both contracts:
                // (4 + 2) hours × 21 working days = 126.
                long k = Obecnosci.Miesiac(polowa, 2026, 12);
                Obecnosci.Miesiac(cwierc, 2026, 12);
                using (FormBrowser form = Obecnosci.Lista(2026, 12, out BrowserListyObecnosci browser))
                {
                    string tekst = Obecnosci.Pdf(browser, "Zbiorcza roczna ewidencja czasu pracy", k);
                    Assert.Matches(@"Podstawowego wg normy\s+126:00", tekst);
                    form.Close();
                }
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void TheTimeRecordLeaveCardAndLeaveRequestPrintTheMonthsLeave()
        {
            var (k, _, _) = Grudzien();
            try
            {
                // Enters the leave directly, with no window and no questions.
                OperacjeObecnosci.WpiszNieobecnosci(k, new DateTime(2026, 12, 7), new DateTime(2026, 12, 11), RodzajNieobecnosci.UrlopWypoczynkowy, 0);
                using (FormBrowser form = Obecnosci.Lista(2026, 12, out BrowserListyObecnosci browser))
                {
                    // Presence P, the leave days without a mark, weekends S and N, the holidays Ś.
                    string ewidencja = Obecnosci.Pdf(browser, "Indywidualna miesięczna ewidencja czasu pracy", k);
                    Assert.Contains("MIESIĘCZNA EWIDENCJA CZASU PRACY za miesiąc grudzień, za rok 2026", ewidencja);
                    Assert.Contains("Kowalski Jan", ewidencja);
                    // Takes the line that starts with "Symbol". Dropping empty entries and the
                    // label leaves 26 marks: the 31 days minus the 5 days of leave, which have no
                    // mark. The Saturday holiday on the 26th shows Ś, not S.
                    string symbole = ewidencja.Split('\n').First(l => l.TrimStart().StartsWith("Symbol"));
                    Assert.Equal("P P P P S N S N P P P P P S N P P P Ś Ś Ś N P P P P", string.Join(" ", symbole.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1)));
                    Assert.Contains("P - Obecny w pracy", ewidencja);

                    // The leave card states the same five-day range as the entry.
                    Assert.Contains("Pan(i) Kowalski Jan korzysta z urlopu wypoczynkowego od dnia 2026-12-07 do dnia 2026-12-11 włącznie.",
                        Obecnosci.Pdf(browser, "Karta urlopowa", k));
                    // The leave request gives the year, the 5 days and the same dates.
                    Assert.Contains("Proszę o udzielenie urlopu wypoczynkowego za rok 2026 w liczbie 5 dni od dnia 2026-12-07 do dnia 2026-12-11.",
                        Obecnosci.Pdf(browser, "Wniosek urlopowy", k));
                    form.Close();
                }
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
