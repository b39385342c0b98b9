using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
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
                r["ETAT"] = etat;
                r["ETAT_PRZEZ"] = przez;
                r["ETATOZN"] = etat + " / " + przez;
                r["PELEN_ETAT"] = 8;
                r["PELEN_ETAT_MIN"] = 0;
                r["RODZAJ_WYNAGRODZENIA"] = 1;
                r["PLACA_PODSTAWOWA"] = 6000m * etat / przez;
                r["BRUTTO"] = 6000m * etat / przez;
                r["ILOSC_DNI_URLOPU"] = 26;
                r["ZASILEK_PO14"] = false;
                r["ZWOLNIONY"] = false;
                r["KOD_UBEZPIECZENIA"] = "0110";
                int minuty = 480 * etat / przez;
                foreach (string dzien in new[] { "PONIEDZIALEK", "WTOREK", "SRODA", "CZWARTEK", "PIATEK", "SOBOTA", "NIEDZIELA" })
                {
                    bool roboczy = dzien != "SOBOTA" && dzien != "NIEDZIELA";
                    r["HARMONOGRAM_" + dzien + "_G"] = roboczy ? minuty / 60 : 0;
                    r["HARMONOGRAM_" + dzien + "_M"] = roboczy ? minuty % 60 : 0;
                    r["GODZINY_" + dzien + "_START_G"] = roboczy ? 8 : 0;
                    r["GODZINY_" + dzien + "_START_M"] = 0;
                    r["GODZINY_" + dzien + "_KONIEC_G"] = roboczy ? 8 + minuty / 60 : 0;
                    r["GODZINY_" + dzien + "_KONIEC_M"] = roboczy ? minuty % 60 : 0;
                }
            })["ID_UMOWA"]);

        /// <summary>The month opened as the attendance list opens it; the contract's attendance list of it.</summary>
        public static long Miesiac(long umowa, int rok, int miesiac)
        {
            Assert.True(Wynagrodzenia.AktywujMiesiac(rok, miesiac));
            return Utils.ToLong(DataBase.SimpleSelect("ID_OBECNOSC", "OBECNOSC", string.Format("ID_UMOWA = {0} AND ROK = {1} AND MIESIAC = {2}", umowa, rok, miesiac)));
        }

        public static DataRow Lista(long obecnosc) => DataBase.TopSelect("*", "OBECNOSC", "ID_OBECNOSC = " + obecnosc);

        public static DataRow Dzien(long obecnosc, int dzien) => DataBase.TopSelect("*", "OBECNOSC_DZIEN", string.Format("ID_OBECNOSC = {0} AND DZIEN = {1}", obecnosc, dzien));

        /// <summary>
        /// "Wpisz nieobecności" of the list for the attendance list: the kind and the dates chosen,
        /// "Wpisz" clicked, its questions answered "Tak". Returns the messages shown.
        /// </summary>
        public static List<string> Wpisz(long obecnosc, int rodzaj, DateTime od, DateTime doDnia, Action<Editor> sprawdz = null) =>
            Prowadz(DialogResult.Yes, () => Controller.Update(new EditorWpiszNieobecnosci(), obecnosc), Krok<FormEditor>(f =>
            {
                sprawdz?.Invoke(f.Editor);
                f.Editor["#ID_NIEOBECNOSC"].Value = rodzaj;
                f.Editor["#DATA_OD"].Value = od;
                f.Editor["#DATA_DO"].Value = doDnia;
                Kliknij(f, f.Editor.ButtonText);
            }));

        public static void Kliknij(Form form, string text) => All(form).OfType<Button>().First(b => b.Text == text).PerformClick();

        /// <summary>The attendance list of the month chosen in it, open in its window.</summary>
        public static FormBrowser Lista(int rok, int miesiac, out BrowserListyObecnosci browser)
        {
            Settings.WriteInt("Wyplaty", "Rok", rok);
            Settings.WriteInt("Wyplaty", "Miesiac", miesiac);
            browser = new BrowserListyObecnosci();
            var form = new FormBrowser { Browser = browser };
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>The print of the attendance list with the title for the list's row, saved as PDF; its text.</summary>
        public static string Pdf(BrowserListyObecnosci browser, string title, long obecnosc)
        {
            PrintItem item = browser.PrintItems.Cast<PrintItem>().First(i => i.Title == title);
            item.Rows = new System.Collections.ObjectModel.Collection<DataRow>(browser.DataTable.Rows.Cast<DataRow>().Where(r => Utils.ToLong(r["ID_OBECNOSC"]) == obecnosc).ToList());
            var controller = new SaveAs { Path = Path.Combine(Path.GetTempPath(), "kp3-" + Guid.NewGuid().ToString("N") + ".pdf") };
            Controller.IController = controller;
            try { FormController.SaveToPDF(item, null); }
            finally { Controller.IController = new FormController(); }
            Assert.True(File.Exists(controller.Path), "no PDF written");
            var process = Process.Start(new ProcessStartInfo("pdftotext", "-enc UTF-8 -layout \"" + controller.Path + "\" -")
            { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 });
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            File.Delete(controller.Path);
            return text;
        }
    }

    /// <summary>
    /// Job K3 of the KadryPlace program: the attendance of December 2026 (24 to 26 December are
    /// holidays, the 26th a Saturday) for a full-time and a half-time employee.
    /// </summary>
    public class AttendanceTests
    {
        const string Db = "kp3_attendance";

        static long kowalski, nowak, umowaKowalski, umowaNowak;

        /// <summary>The two employees, their contracts from November 2026 and December opened.</summary>
        static (long Kowalski, long Nowak) Grudzien()
        {
            KadryPlaceDb.Open(Db);
            long urzad = KadryPlaceDb.UrzadSkarbowy();
            kowalski = Obecnosci.Pracownik("Kowalski", "Jan", "44051401359", urzad);
            nowak = Obecnosci.Pracownik("Nowak", "Anna", "85121616255", urzad);
            umowaKowalski = Obecnosci.Umowa(kowalski, new DateTime(2026, 11, 1), 1, 1);
            umowaNowak = Obecnosci.Umowa(nowak, new DateTime(2026, 11, 1), 1, 2);
            return (Obecnosci.Miesiac(umowaKowalski, 2026, 12), Obecnosci.Miesiac(umowaNowak, 2026, 12));
        }

        [Fact]
        public void LeaveAndSicknessAreEnteredForARangeOfDaysAndCountedInTheMonth()
        {
            var (k, n) = Grudzien();
            try
            {
                // The window opens on presence, the refund of a trip closed.
                var messages = Obecnosci.Wpisz(k, RodzajNieobecnosci.UrlopWypoczynkowy, new DateTime(2026, 12, 7), new DateTime(2026, 12, 13), e =>
                {
                    Assert.Equal(RodzajNieobecnosci.Obecny, e["#ID_NIEOBECNOSC"].AsInt);
                    Assert.False(e["#ZWROT_DELEGACJI"].Enabled);
                });
                Assert.Equal(new[] { "Czy na pewno ustawić nieobecność z powodu \"Urlop wypoczynkowy\" w dniach od 2026-12-07 do 2026-12-13?", "Nieobecności zostały wpisane. Zmieniono 7 dni." }, messages);
                Obecnosci.Wpisz(n, RodzajNieobecnosci.ChorobaPracownika80, new DateTime(2026, 12, 14), new DateTime(2026, 12, 20));

                // Leave takes the five working days (the weekend stays free), sickness all seven.
                DataRow lista = Obecnosci.Lista(k);
                Assert.Equal((5, 16, 128), (Utils.ToInt(lista["URLOP_WYPOCZYNKOWY"]), Utils.ToInt(lista["OBECNY"]), Utils.ToInt(lista["ILOSC_FAKTYCZNA_G"])));
                Assert.Equal(RodzajNieobecnosci.DzienUstawowoWolny, Utils.ToInt(Obecnosci.Dzien(k, 12)["ID_NIEOBECNOSC"]));
                lista = Obecnosci.Lista(n);
                Assert.Equal((7, 5, 16, 64), (Utils.ToInt(lista["CHOROBOWE"]), Utils.ToInt(lista["NIEZDOLNOSC_ROBOCZE"]), Utils.ToInt(lista["OBECNY"]), Utils.ToInt(lista["ILOSC_FAKTYCZNA_G"])));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
