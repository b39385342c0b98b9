/*
 * Drives the contracts part of the HR program through its list window, its editors and its prints,
 * and checks what ends up in the tables and printed text. Each test opens the same named database
 * first and closes it in a finally block. Employees, contracts and attendance rows are inserted
 * directly by the helpers in Umowy and by Dni. The window-driving helpers return steps: functions
 * that take a form and report whether they handled it. These steps are passed to Prowadz together
 * with the action that opens the windows. Editors are also built and driven directly, with no
 * window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.KadryPlace;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The KadryPlace program: a contract added, annexed and ended from the contracts
    /// list, its work certificate filled in, and the HR prints of the list; then the rules they
    /// rest on: the certificate's periods, the kinds an annex may take, the contract's checks.
    /// </summary>
    public class ContractTests
    {
        /// <summary>
        /// Every test opens this database name and closes it again in its own finally block.
        /// </summary>
        const string Db = "kp2_contracts";

        [Fact]
        public void ContractIsAddedAnnexedEndedAndGetsItsWorkCertificateFromTheList()
        {
            // The database is opened before the list browser is created, and the outer finally
            // closes the list before the database.
            KadryPlaceDb.Open(Db);
            FormBrowser lista = Lista(typeof(BrowserUmowy));
            try
            {
                // With two employees in the table, the picking step must select by key: Wybor sets
                // the browser's Id to this employee's key.
                long nowak = Umowy.Pracownik("Nowak", "Anna", "85121616255", new DateTime(1985, 12, 16));
                Umowy.Pracownik("Kowalski", "Jan", "44051401359", new DateTime(1944, 5, 14));

                // Dodaj: the kind, the employee, then the form; saved first without the kind of
                // work, which the program asks for.
                var messages = Prowadz(() => Opcja(lista, "Dodaj"),
                    Krok<FormChoice>(f => Umowy.Wybierz(f, 2)),
                    Umowy.Wybor<BrowserPracownicy>(nowak),
                    Umowy.Edytor<EditorUmowaNowa>(f =>
                    {
                        // This step runs only once ID_PRACOWNIK is filled, that is, after the
                        // employee was picked in the previous step.
                        f.Editor["DATA_UMOWY"].Value = new DateTime(2023, 12, 20);
                        f.Editor["DATA_ZATRUDNIENIA"].Value = new DateTime(2024, 1, 1);
                        f.Editor["DATA_WYGASNIECIA"].Value = new DateTime(2024, 12, 31);
                        f.Editor["PLACA_PODSTAWOWA"].Value = 6000m;
                        f.Editor["DODATEK2"].Value = 300m;
                        // This first save has no RODZAJ, so it is refused; that refusal is the
                        // single message asserted below, and the second save goes through.
                        Zapisz(f);
                        f.Editor["RODZAJ"].Value = "Specjalista do spraw kadr";
                        Zapisz(f);
                    }, f => !f.Editor["ID_PRACOWNIK"].IsNull));
                Assert.Equal(new[] { "Pole \"Rodzaj umówionej pracy\" jest wymagane." }, messages);
                DataRow umowa = DataBase.TopSelect("*", "UMOWA", "ID_PRACOWNIK = " + nowak);
                long idUmowa = Utils.ToLong(umowa["ID_UMOWA"]);
                // These columns are derived on save: full time shows as "1 / 1", and BRUTTO is
                // base pay plus DODATEK2, 6000 + 300 = 6300.
                Assert.Equal(("1 / 1", 6300m, "011000"), ((string)umowa["ETATOZN"], Convert.ToDecimal(umowa["BRUTTO"]), (string)umowa["KOD_UBEZPIECZENIA"]));

                // Aneks: a contract for an indefinite period from October, with a raise; the
                // annexed contract ends the day before.
                lista.Browser.Id = idUmowa;
                // The list's selected Id decides which contract the Aneks option annexes.
                Prowadz(() => Opcja(lista, "Aneks"),
                    Krok<FormChoice>(f => Umowy.Wybierz(f, 3)),
                    Umowy.Edytor<EditorUmowaAneks>(f =>
                    {
                        f.Editor["DATA_ZATRUDNIENIA"].Value = new DateTime(2024, 10, 1);
                        f.Editor["PLACA_PODSTAWOWA"].Value = 7000m;
                        Zapisz(f);
                    }));
                DataRow aneks = DataBase.TopSelect("*", "UMOWA", "ANEKS = TRUE AND ID_PRACOWNIK = " + nowak);
                long idAneks = Utils.ToLong(aneks["ID_UMOWA"]);
                // The annex has the kind chosen (3), points back to the annexed contract, is first
                // in sequence, and keeps DODATEK2, so BRUTTO is 7000 + 300 = 7300.
                Assert.Equal((3L, idUmowa, 1, 7300m), (Utils.ToLong(aneks["ID_ZATRUDNIENIE"]), Utils.ToLong(aneks["ID_UMOWA_ANEKSOWANA"]), Utils.ToInt(aneks["KOLEJNOSC_ANEKSU"]), Convert.ToDecimal(aneks["BRUTTO"])));
                // The annexed contract's end becomes the day before the annex starts: 2024-10-01
                // minus one day is 2024-09-30.
                Assert.Equal(new DateTime(2024, 9, 30), DataBase.SimpleSelect("DATA_WYGASNIECIA", "UMOWA", "ID_UMOWA = " + idUmowa));

                // Popraw: the annexed contract ends by agreement.
                lista.Browser.Id = idAneks;
                // The annex is edited through EditorUmowaNowa, the same editor type as a new
                // contract.
                Prowadz(() => Opcja(lista, "Popraw"),
                    Umowy.Edytor<EditorUmowaNowa>(f =>
                    {
                        f.Editor["ZWOLNIONY"].Value = true;
                        f.Editor["DATA_ZWOLNIENIA"].Value = new DateTime(2025, 6, 30);
                        f.Editor["ID_ZWOLNIENIE"].Value = 6;
                        f.Editor["PODSTAWA_ZWOLNIENIA"].Value = "art. 30 § 1 pkt 1 Kodeksu pracy";
                        Zapisz(f);
                    }));
                DataRow pracownik = DataBase.TopSelect("*", "PRACOWNIK", "ID_PRACOWNIK = " + nowak);
                // Ending the annex updates the employee row: DATA_OD comes from the first
                // contract's start, DATA_DO from the dismissal date, and ZATRUDNIONY is cleared.
                Assert.Equal((new DateTime(2024, 1, 1), new DateTime(2025, 6, 30), false), ((DateTime)pracownik["DATA_OD"], (DateTime)pracownik["DATA_DO"], Utils.ToBool(pracownik["ZATRUDNIONY"])));

                // "Edytuj świadectwo pracy...": the form proposes the certificate from the
                // contracts; its answers are kept as the contract's XML, the contract's own
                // columns of the same names untouched.
                var certyfikat = new Dictionary<string, string>();
                // The menu entry works on the list's selected contract, which is still the annex.
                Prowadz(() => Umowy.Menu(lista, "Edytuj świadectwo pracy..."),
                    Umowy.Edytor<EditorSwiadectwoPracy>(f =>
                    {
                        // The proposed values are read before any edit, so the dictionary holds
                        // what the form derived on its own.
                        foreach (string pole in new[] { "NAZWISKO", "DATA_URODZENIA", "OKRES", "ETAT", "RODZAJ", "ZWOLNIENIE_ROZWIAZANIE", "KOMORNIK_KWOTY" })
                            certyfikat[pole] = f.Editor[pole].AsString;
                        f.Editor["ETAT"].Value = "pełny etat";
                        f.Editor["SAD_PRACY"].Value = "Warszawie";
                        Zapisz(f);
                    }));
                // OKRES spans from the first contract's start to the annex's end, not from
                // 2024-10-01. ETAT is turned from the numeric working time into "1 etat". The kind
                // of ending is followed by its legal ground in parentheses.
                Assert.Equal(new Dictionary<string, string>
                {
                    ["NAZWISKO"] = "Nowak Anna", ["DATA_URODZENIA"] = "1985-12-16", ["OKRES"] = "2024-01-01 - 2025-06-30",
                    ["ETAT"] = "1 etat", ["RODZAJ"] = "Specjalista do spraw kadr",
                    ["ZWOLNIENIE_ROZWIAZANIE"] = "Za porozumieniem stron (art. 30 § 1 pkt 1 Kodeksu pracy)", ["KOMORNIK_KWOTY"] = "-----",
                }, certyfikat);
                aneks = DataBase.TopSelect("*", "UMOWA", "ID_UMOWA = " + idAneks);
                // The contract's own ETAT and RODZAJ columns keep their values even though the
                // certificate's ETAT was changed to text.
                Assert.Equal((1, "Specjalista do spraw kadr"), (Utils.ToInt(aneks["ETAT"]), (string)aneks["RODZAJ"]));
                // The edited answers are stored as XML tags inside SWIADECTWO_PRACY and read back
                // with Utils.GetXMLTag.
                Assert.Equal(("pełny etat", "Warszawie"), (Utils.GetXMLTag((string)aneks["SWIADECTWO_PRACY"], "ETAT"), Utils.GetXMLTag((string)aneks["SWIADECTWO_PRACY"], "SAD_PRACY")));

                // "ZUS ZZA" of the Płatnik's options writes the contract's health-insurance registration alone.
                string plik = Path.Combine(Path.GetTempPath(), "zza-" + Guid.NewGuid().ToString("N") + ".xml");
                // The controller is replaced by a SaveAs holding the path, and a FormController is
                // put back in the finally so later code gets the usual one.
                Controller.IController = new SaveAs { Path = plik };
                try
                {
                    Assert.Equal(new[] { "Plik został utworzony." }, Dialogs.Answer(DialogResult.OK, () => Umowy.Menu(lista, "ZUS ZZA")));
                    // Only element names starting with ZUS are compared, so exactly one such
                    // document, ZUSZZA, must be in the file.
                    Assert.Equal(new[] { "ZUSZZA" }, XElement.Load(plik).Elements().Select(e => e.Name.LocalName).Where(n => n.StartsWith("ZUS")));
                }
                finally
                {
                    Controller.IController = new FormController();
                    File.Delete(plik);
                }
            }
            finally
            {
                // The list is closed before the database it reads from.
                lista.Close();
                MariaDb.CloseProgramDataBase();
            }
        }

        [Fact]
        public void HrPrintsOfTheContractsListHoldTheContractsFacts()
        {
            KadryPlaceDb.Open(Db);
            try
            {
                long nowak = Umowy.Pracownik("Nowak", "Anna", "85121616255", new DateTime(1985, 12, 16));
                long kowalski = Umowy.Pracownik("Kowalski", "Jan", "44051401359", new DateTime(1944, 5, 14));
                // These contracts are inserted directly, with no editor, so only the values set
                // here and in the Umowa helper reach the prints.
                long umowa = Umowy.Umowa(nowak, 2, new DateTime(2024, 1, 1), new DateTime(2024, 9, 30), 6000m, r =>
                {
                    r["DODATEK2"] = 300m;
                    r["INNE_POSTANOWIENIA"] = "Pracownik otrzymuje telefon służbowy.";
                });
                long aneks = Umowy.Umowa(nowak, 3, new DateTime(2024, 10, 1), null, 7000m, r =>
                {
                    r["ANEKS"] = true;
                    r["ID_UMOWA_ANEKSOWANA"] = umowa;
                    r["DODATEK2"] = 300m;
                    r["ZWOLNIONY"] = true;
                    r["DATA_ZWOLNIENIA"] = new DateTime(2025, 6, 30);
                    r["ID_ZWOLNIENIE"] = 3;
                    r["PODSTAWA_ZWOLNIENIA"] = "art. 30 § 1 pkt 2 Kodeksu pracy";
                });
                // Kinds 6 and 5 belong to the second employee; the kind 5 contract has no end date
                // and no ending, and is used below for the refused certificate.
                long dzielo = Umowy.Umowa(kowalski, 6, new DateTime(2025, 3, 1), new DateTime(2025, 3, 31), 2000m, r => r["RODZAJ"] = "Opracowanie regulaminu pracy");
                long zlecenie = Umowy.Umowa(kowalski, 5, new DateTime(2025, 4, 1), null, 3500m);

                // Each call builds a fresh print, saves it as PDF and returns only its words, so
                // the checks match text across line breaks.
                string Tekst(string tytul, long id) => Umowy.Pdf(Umowy.Wydruk(tytul, id)).Text;

                // The Umowa helper sets DATA_UMOWY to 2023-12-20 for every contract, and that date
                // is printed here.
                Assert.Contains("UMOWA O PRACĘ zawarta w dniu 2023-12-20", Tekst("Umowa", umowa));
                Assert.Contains("Płaca podstawowa brutto: 6 000,00 zł", Tekst("Umowa", umowa));
                // The contract's other provisions are printed after the reasons for concluding it.
                Assert.Contains("3. Inne postanowienia szczegółowe: Pracownik otrzymuje telefon służbowy.", Tekst("Umowa", umowa));
                string tekst = Tekst("Umowa", aneks);
                Assert.Contains("ANEKS DO UMOWY O PRACĘ", tekst);
                Assert.Contains("Z dniem 2024-10-01 wprowadzone zostają zmiany", tekst);
                Assert.Contains("Płaca podstawowa brutto: 7 000,00 zł", tekst);
                // A contract for specific work states its fee in figures and in words.
                Assert.Contains("wynagrodzenie brutto w wysokości 2 000,00 zł, słownie: dwa tysiące złotych 00/100", Tekst("Umowa", dzielo));
                tekst = Tekst("Wypowiedzenie umowy", aneks);
                Assert.Contains("WYPOWIEDZENIE UMOWY O PRACĘ", tekst);
                // The notice period's printed end is the annex's DATA_ZWOLNIENIA.
                Assert.Contains("okres wypowiedzenia upływa dnia 2025-06-30", tekst);
                tekst = Tekst("Świadectwo pracy", aneks);
                Assert.Contains("ŚWIADECTWO PRACY", tekst);
                Assert.Contains("Nowak Anna", tekst);
                Assert.Contains("Urodzony 1985-12-16", tekst);
                // The period starts at the annexed contract's start, 2024-01-01, not at the
                // annex's own 2024-10-01.
                Assert.Contains("w okresie od 2024-01-01 - 2025-06-30", tekst);
                // ID_ZWOLNIENIE 3 prints as an employer's notice, followed by the legal ground in
                // parentheses.
                Assert.Contains("Wypowiedzenie pracodawcy (art. 30 § 1 pkt 2 Kodeksu pracy)", tekst);
                tekst = Tekst("Drukuj informację w sprawie przechowywania dokumentacji pracowniczej", aneks);
                // 2035-12-31 is the last day of the tenth year after 2025, the year of
                // DATA_ZWOLNIENIA.
                Assert.Contains("będzie przechowywana do 2035-12-31", tekst);
                Assert.Contains("tj. do 2035-12-31", tekst);
                tekst = Tekst("Skierowanie na badania", aneks);
                Assert.Contains("SKIEROWANIE NA BADANIA LEKARSKIE", tekst);
                Assert.Contains("PESEL **): 85121616255", tekst);
                tekst = Tekst("Zaświadczenie o zarobkach", aneks);
                Assert.Contains("ZAŚWIADCZENIE O ZAROBKACH", tekst);
                // The earnings certificate dates the employment from the first contract, not from
                // the annex.
                Assert.Contains("od dnia: 2024-01-01", tekst);
                // The annex has no DATA_WYGASNIECIA, and the information print shows it as
                // indefinite.
                Assert.Contains("Czas nieokreślony", Tekst("Informacje", aneks));

                // A contract still running gets no certificate: the program says why.
                var pdf = Umowy.Pdf(Umowy.Wydruk("Świadectwo pracy", zlecenie));
                // No PDF file is written, so Pdf returns null text and only the refusal message.
                Assert.Null(pdf.Text);
                Assert.Equal(new[] { "Nie można wydrukować świadectwa pracy dla trwającej umowy." }, pdf.Messages);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void WorkCertificateGivesTheEmploymentFromTheFirstContractEachContractsWorkingTimeAndTheAbsencePeriodsOfItsEmployeeOnly()
        {
            KadryPlaceDb.Open(Db);
            try
            {
                long nowak = Umowy.Pracownik("Nowak", "Anna", "85121616255", new DateTime(1985, 12, 16));
                long kowalski = Umowy.Pracownik("Kowalski", "Jan", "44051401359", new DateTime(1944, 5, 14));
                // ETAT 1 over ETAT_PRZEZ 2 overrides the helper's full time, giving the "1 / 2
                // etatu" part of the certificate.
                long umowa = Umowy.Umowa(nowak, 2, new DateTime(2024, 1, 1), new DateTime(2024, 6, 30), 3000m, r => { r["ETAT"] = 1; r["ETAT_PRZEZ"] = 2; });
                long aneks = Umowy.Umowa(nowak, 3, new DateTime(2024, 7, 1), null, 6000m, r =>
                {
                    r["ANEKS"] = true;
                    r["ID_UMOWA_ANEKSOWANA"] = umowa;
                    r["ZWOLNIONY"] = true;
                    r["DATA_ZWOLNIENIA"] = new DateTime(2025, 3, 31);
                    r["ID_ZWOLNIENIE"] = 2;
                    r["PODSTAWA_ZWOLNIENIA"] = "art. 30 § 1 pkt 4 Kodeksu pracy";
                });
                // This contract of the other employee covers the same months, so its attendance
                // could leak into the certificate if employees were not kept apart.
                long zlecenie = Umowy.Umowa(kowalski, 5, new DateTime(2024, 1, 1), new DateTime(2025, 12, 31), 3500m);

                // February 2025 as the attendance list keeps it, a row a day: unpaid leave on the
                // 3rd-5th and the 10th-11th, present between; sick on 3-4 March. Kowalski's own
                // unpaid leave is not Nowak's.
                Dni(nowak, aneks, new DateTime(2025, 2, 3), 6, 6, 6, 2, 2, 2, 2, 6, 6, 2);
                Dni(nowak, aneks, new DateTime(2025, 3, 3), 24, 24, 2);
                // Code 6 on 7-8 February for the other employee falls on days the first employee
                // is present.
                Dni(kowalski, zlecenie, new DateTime(2025, 2, 7), 6, 6);

                // The editor is used with no form. Update loads the annex and derives the
                // proposals, and Rollback in the finally ends the editor without a Commit.
                var editor = new EditorSwiadectwoPracy();
                editor.Update(aneks);
                try
                {
                    Assert.Equal("2024-01-01 - 2025-03-31", editor["OKRES"].AsString);
                    // There is one part per contract in the chain, in date order, each with its
                    // own ETAT over ETAT_PRZEZ.
                    Assert.Equal("Od 2024-01-01 do 2024-06-30 w wymiarze 1 / 2 etatu, Od 2024-07-01 do 2025-03-31 w wymiarze 1 etat", editor["ETAT"].AsString);
                    // Each run of consecutive unpaid days becomes one range. The other employee's
                    // 7-8 February rows do not show up.
                    Assert.Equal("2025-02-03 do 2025-02-05, 2025-02-10 do 2025-02-11", editor["URLOP_BEZPLATNY_LISTA"].AsString);
                    // The two code-24 days in March count as "2 dni".
                    Assert.Equal("2 dni", editor["CHOROBOWE"].AsString);
                    // Only the start is checked: the same sick days open the list of
                    // non-contributory periods.
                    Assert.StartsWith("2025-03-03 do 2025-03-04", editor["OKRESY_NIESKLADKOWE"].AsString);
                    // Ended by expiry: the legal ground goes under "wygaśnięcie" only.
                    Assert.Equal(("-----", "art. 30 § 1 pkt 4 Kodeksu pracy"), (editor["ZWOLNIENIE_ROZWIAZANIE"].AsString, editor["ZWOLNIENIE_WYGASNIECIE"].AsString));
                    // Leave due for January-March of the year it ended: 3 * 26 / 12 = 6.5, rounded up.
                    Assert.Equal("7 dni", editor["URLOP_WYPOCZYNKOWY"].AsString);
                }
                finally { editor.Rollback(); }
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>A contract marked as ended but with no date yet keeps its attendance.</summary>
        [Fact]
        public void AContractMarkedEndedWithoutADateKeepsItsAttendance()
        {
            KadryPlaceDb.Open(Db);
            try
            {
                long nowak = Umowy.Pracownik("Nowak", "Anna", "85121616255", new DateTime(1985, 12, 16));
                // A kind 3 contract with no end date, so only ZWOLNIONY set below marks it as
                // ended.
                long umowa = Umowy.Umowa(nowak, 3, new DateTime(2024, 1, 1), null, 6000m);
                Dni(nowak, umowa, new DateTime(2024, 2, 5), 2, 2, 2);

                // The editor is given the employee and then loaded with the contract. ZWOLNIONY is
                // set with no DATA_ZWOLNIENIA, then committed.
                var editor = new EditorUmowaNowa(nowak);
                editor.Update(umowa);
                editor["ZWOLNIONY"].Value = true;
                editor.Commit();
                // The days are counted through the contract's OBECNOSC rows; all three days
                // inserted by Dni must remain.
                Assert.Equal(3, Utils.ToInt(DataBase.SimpleSelect("COUNT(*)", "OBECNOSC_DZIEN", "ID_OBECNOSC IN (SELECT ID_OBECNOSC FROM OBECNOSC WHERE ID_UMOWA = " + umowa + ")")));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>Attendance days from the date on, one of the kinds each, on the month's list of the contract.</summary>
        static void Dni(long pracownik, long umowa, DateTime od, params int[] rodzaje)
        {
            // The month row is looked up by year and month. When the lookup gives 0, the month is
            // inserted and its new key is used.
            long miesiac = Utils.ToLong(DataBase.SimpleSelect("ID_MIESIAC", "MIESIAC", $"ROK = {od.Year} AND MIESIAC = {od.Month}"));
            if (miesiac == 0)
                miesiac = Utils.ToLong(DataBase.Insert("MIESIAC", r => { r["ROK"] = od.Year; r["MIESIAC"] = od.Month; })["ID_MIESIAC"]);
            // Each call inserts a new attendance list, so two calls for the same contract and
            // month give two lists.
            long obecnosc = Utils.ToLong(DataBase.Insert("OBECNOSC", r =>
            {
                r["ID_PRACOWNIK"] = pracownik;
                r["ID_UMOWA"] = umowa;
                r["ID_MIESIAC"] = miesiac;
                r["ROK"] = od.Year;
                r["MIESIAC"] = od.Month;
            })["ID_OBECNOSC"]);
            // Day i gets the i-th code at od plus i days. All rows hang off the list of od's
            // month.
            for (int i = 0; i < rodzaje.Length; i++)
                DataBase.Insert("OBECNOSC_DZIEN", r =>
                {
                    r["ID_OBECNOSC"] = obecnosc;
                    r["ID_NIEOBECNOSC"] = rodzaje[i];
                    r["DATA"] = od.AddDays(i);
                });
        }

        [Fact]
        public void AnAnnexOffersTheKindsItsContractMayBecomeAndAContractRefusesDatesOutOfOrderAndAZeroWorkingTime()
        {
            KadryPlaceDb.Open(Db);
            try
            {
                long nowak = Umowy.Pracownik("Nowak", "Anna", "85121616255", new DateTime(1985, 12, 16));
                // A probation may become any of the three employment kinds, a fixed term one of
                // the two lasting ones, a contract of mandate none.
                foreach (var (rodzaj, oferowane) in new[] { (1, new long[] { 1, 2, 3 }), (2, new long[] { 2, 3 }), (5, new long[0]) })
                {
                    // Each annex is linked through IdLink to a new contract of that kind, inserted
                    // for the same employee.
                    var aneks = new EditorUmowaAneks { IdLink = Umowy.Umowa(nowak, rodzaj, new DateTime(2024, 1, 1), new DateTime(2024, 3, 31), 5000m) };
                    aneks.CreateChoice();
                    // When CreateChoice builds no Choice, the null-conditional yields an empty
                    // array, which matches kind 5's empty offer.
                    Assert.Equal(oferowane, aneks.Choice?.Sections.Cast<ChoiceSection>().SelectMany(s => s.DataFieldListItems).Select(i => i.Id) ?? new long[0]);
                }

                var umowa = new EditorUmowaNowa(nowak);
                umowa.CreateChoice();
                // Setting the choice's Id to 2 before Insert picks the kind the new contract is
                // created with.
                umowa.Choice.Id = 2;
                umowa.Insert();
                try
                {
                    umowa["DATA_ZATRUDNIENIA"].Value = new DateTime(2024, 5, 1);
                    umowa["DATA_WYGASNIECIA"].Value = new DateTime(2024, 4, 30);
                    // Start 2024-05-01 after end 2024-04-30 fails the date check, which is the
                    // message asserted next.
                    Assert.False(umowa.AbsoluteValidation(out string message));
                    Assert.Equal("Data rozpoczęcia pracy nie może być późniejsza niż data zakończenia umowy.", message);
                    umowa["DATA_WYGASNIECIA"].Value = new DateTime(2025, 4, 30);
                    // The dates are now in order, so the zero ETAT_PRZEZ alone makes validation
                    // fail.
                    umowa["ETAT_PRZEZ"].Value = 0;
                    Assert.False(umowa.AbsoluteValidation(out message));
                    Assert.Equal("W określeniu etatu nie może znajdować się zero.", message);
                    umowa["ETAT_PRZEZ"].Value = 2;
                    // With the dates in order and ETAT_PRZEZ at 2, validation passes.
                    Assert.True(umowa.AbsoluteValidation(out message));
                }
                finally { umowa.Rollback(); }
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }

    /// <summary>The contracts' data and the program's windows as the contract tests drive them.</summary>
    static class Umowy
    {
        public static long Pracownik(string nazwisko, string imie, string pesel, DateTime urodzony) =>
            Utils.ToLong(DataBase.Insert("PRACOWNIK", r =>
            {
                r["NAZWISKO"] = nazwisko;
                r["IMIE"] = imie;
                r["PESEL"] = pesel;
                r["DATA_URODZENIA"] = urodzony;
                // Every employee gets the same address; only the name, PESEL and birth date vary.
                r["ADRES"] = "Klonowa 7";
                r["KOD_POCZTOWY"] = "02-222";
                r["MIEJSCOWOSC"] = "Kraków";
            })["ID_PRACOWNIK"]);

        /// <summary>A contract as EditorUmowa saves one: full time, the working time and pay it derives.</summary>
        public static long Umowa(long pracownik, int rodzaj, DateTime od, DateTime? @do, decimal placa, Action<DataRow> reszta = null) =>
            Utils.ToLong(DataBase.Insert("UMOWA", r =>
            {
                r["ID_PRACOWNIK"] = pracownik;
                r["ID_ZATRUDNIENIE"] = rodzaj;
                // Every contract carries this signing date whatever its start.
                r["DATA_UMOWY"] = new DateTime(2023, 12, 20);
                r["DATA_ZATRUDNIENIA"] = od;
                // A null end date is stored as DBNull.Value, which the prints and certificate show
                // as an indefinite period.
                r["DATA_WYGASNIECIA"] = (object)@do ?? DBNull.Value;
                r["RODZAJ"] = "Specjalista do spraw kadr";
                r["MIEJSCE"] = "Warszawa, Prosta 1";
                r["ETAT"] = 1;
                r["ETAT_PRZEZ"] = 1;
                r["ETATOZN"] = "1 / 1";
                r["RODZAJ_WYNAGRODZENIA"] = 1;
                r["PLACA_PODSTAWOWA"] = placa;
                r["ID_PLATNOSC"] = 1;
                r["ILOSC_DNI_URLOPU"] = 26;
                // reszta runs after the defaults, so it can override them, such as ETAT_PRZEZ or
                // ANEKS.
                reszta?.Invoke(r);
                // BRUTTO is computed after reszta so that a DODATEK2 set there counts: 6000 + 300
                // gives 6300.
                r["BRUTTO"] = placa + Utils.ToDecimal(r["DODATEK2"]);
            })["ID_UMOWA"]);

        /// <summary>An entry of the list's menu (Edycja...), clicked as the user clicks it.</summary>
        public static void Menu(FormBrowser form, string text)
            => All(form).OfType<MenuStrip>().SelectMany(m => Entries(m.Items)).First(i => i.Text == text).PerformClick();

        /// <summary>The kind picked in the choice window.</summary>
        public static void Wybierz(FormChoice form, long id)
        {
            // Single throws unless the window holds exactly one tree.
            var tree = All(form).OfType<TreeView>().Single();
            // Only second-level nodes are searched. Each node's Tag is a DataFieldListItem whose
            // Id is matched against the wanted kind.
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => ((DataFieldListItem)n.Tag).Id == id);
            // The button text includes the ampersand marking its access key.
            Kliknij(form, "&Wybierz");
        }

        /// <summary>A step picking the record in a picking list (one with Wybierz) of the browser's type.</summary>
        public static Func<Form, bool> Wybor<T>(long id) where T : Browser => f =>
        {
            // Returning false leaves the form unhandled by this step. A browser of another type,
            // or one without a Wybierz button, does not match.
            if (!(f is FormBrowser form) || !(form.Browser is T) || !All(form).OfType<Button>().Any(b => b.Text == "&Wybierz"))
                return false;
            // Setting the browser's Id selects the record that Wybierz then returns.
            form.Browser.Id = id;
            Kliknij(form, "&Wybierz");
            return true;
        };

        /// <summary>
        /// A step for the form of an editor of the type, taken once gotowy (when given) says so; a
        /// form still open after it (its save refused) is closed unsaved.
        /// </summary>
        public static Func<Form, bool> Edytor<T>(Action<FormEditor> act, Func<FormEditor, bool> gotowy = null) where T : Editor => f =>
        {
            // The editor's type must match exactly, so an editor derived from T does not match.
            if (!(f is FormEditor form) || form.Editor.GetType() != typeof(T) || (gotowy != null && !gotowy(form)))
                return false;
            // act runs the edits and saves, and a refused save leaves the form visible.
            act(form);
            if (!form.IsDisposed && form.Visible)
            {
                // The private field closed is set to true by reflection before Close. If the field
                // were renamed, GetField would return null and SetValue would throw.
                typeof(FormEditor).GetField("closed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(form, true);
                form.Close();
            }
            return true;
        };

        /// <summary>The print of the contracts list with the title, for the contract.</summary>
        public static PrintItem Wydruk(string tytul, long id)
        {
            // A fresh browser is opened on its own, so the print needs no window.
            var browser = new BrowserUmowy();
            browser.Open();
            // First throws when the list offers no print with that exact title.
            PrintItem item = browser.PrintItems.Cast<PrintItem>().First(i => i.Title == tytul);
            // Only the rows of the given contract are handed to the print, so it prints that
            // contract alone.
            item.Rows = new System.Collections.ObjectModel.Collection<DataRow>(browser.DataTable.Rows.Cast<DataRow>().Where(r => Utils.ToLong(r["ID_UMOWA"]) == id).ToList());
            return item;
        }

        /// <summary>
        /// The print saved as "PDF" saves it: its text (words joined by single spaces; null when
        /// nothing was written) and the messages shown.
        /// </summary>
        public static (string Text, List<string> Messages) Pdf(PrintItem item)
        {
            // A unique temp name lets the existence check below tell whether this save wrote
            // anything.
            var controller = new SaveAs { Path = Path.Combine(Path.GetTempPath(), "kp2-" + Guid.NewGuid().ToString("N") + ".pdf") };
            Controller.IController = controller;
            try
            {
                // Every dialog shown while saving is answered OK, and its messages are returned.
                var messages = Dialogs.Answer(DialogResult.OK, () => FormController.SaveToPDF(item, null));
                // A refused print writes no file, so the text is null and only the messages are
                // returned.
                if (!File.Exists(controller.Path))
                    return (null, messages);
                return (PdfFile.Words(controller.Path, false), messages);
            }
            finally
            {
                // File.Delete does not throw when the file is absent, so the refused case is
                // cleaned up too.
                File.Delete(controller.Path);
                // FormController.Initialize runs after the delete, replacing the SaveAs set above.
                FormController.Initialize();
            }
        }
    }
}
