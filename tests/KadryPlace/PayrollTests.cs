/*
 * Drives the March 2026 payroll through the program's own editors and list, then checks its
 * amounts and prints. Place does the shared work: Pracownicy adds a tax office and two workers
 * with contracts through Pracownik and Umowa, and Miesiac writes the month into the settings and
 * opens the list, which makes that month's pay. Wyplata and Kwoty read a row's rounded amounts,
 * Opcja runs a list option, and Pdf prints chosen rows to a PDF whose text Tekst returns. The test
 * opens a fresh database, changes a pay, closes and reopens the month and checks four prints,
 * closing the database in finally.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.KadryPlace;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The payroll of March 2026 of Kowalski (employment contract, 6000 zł, PPK) and Nowak (contract
    /// of mandate, 3000 zł), both from February 2026, as the payroll tests share it.
    /// </summary>
    static class Place
    {
        /// <summary>The one database of the payroll tests (each test starts it afresh).</summary>
        public const string Db = "kp4_payroll";

        /// <summary>
        /// Kind 3 is Kowalski's employment contract, open-ended with PPK; kind 5 is Nowak's
        /// contract of mandate, ending 31 December 2026, without PPK.
        /// </summary>
        public static void Pracownicy()
        {
            long urzad = KadryPlaceDb.UrzadSkarbowy();
            Umowa(Pracownik("Kowalski", "Jan", "44051401359", "61109010140000071219812874", urzad), 3, null, 6000m, true);
            Umowa(Pracownik("Nowak", "Anna", "90020312344", "60102010260000042270201111", urzad), 5, new DateTime(2026, 12, 31), 3000m, false);
        }

        /// <summary>
        /// Writes the PRACOWNIK row straight to the table rather than through an editor, and
        /// returns the generated ID_PRACOWNIK; the rules tests pass an empty PESEL and account.
        /// </summary>
        public static long Pracownik(string nazwisko, string imie, string pesel, string konto, long urzad) =>
            Utils.ToLong(DataBase.Insert("PRACOWNIK", r =>
            {
                r["NAZWISKO"] = nazwisko;
                r["IMIE"] = imie;
                r["PESEL"] = pesel;
                r["KONTO"] = konto;
                r["ID_URZAD_SKARBOWY"] = urzad;
            })["ID_PRACOWNIK"]);

        /// <summary>A contract of the kind from February 2026 (or the start given), saved through the new contract's editor.</summary>
        public static long Umowa(long pracownik, int rodzaj, DateTime? koniec, decimal placa, bool ppk, DateTime? poczatek = null, params (string Column, object Value)[] inne)
        {
            // The contract's kind is set on the choice before Insert, and the fields are filled
            // only after Insert has begun the new record.
            var umowa = new EditorUmowaNowa(pracownik);
            umowa.CreateChoice();
            umowa.Choice.Id = rodzaj;
            umowa.Insert();
            umowa["DATA_UMOWY"].Value = new DateTime(2026, 1, 20);
            // Without a start the contract begins on 1 February 2026. A start on 16 March gives 12
            // of the month's 22 working days, so 6000 × 12 / 22 = 3272.73.
            umowa["DATA_ZATRUDNIENIA"].Value = poczatek ?? new DateTime(2026, 2, 1);
            if (koniec != null)
                umowa["DATA_WYGASNIECIA"].Value = koniec.Value;
            umowa["RODZAJ"].Value = "Obsługa biura";
            umowa["PLACA_PODSTAWOWA"].Value = placa;
            umowa["JEST_PPK"].Value = ppk;
            // The extra pairs are written last, so they can override any field set above, for
            // example UWZGLEDNIJ_CHOROBOWE or the costs.
            foreach (var i in inne)
                umowa[i.Column].Value = i.Value;
            umowa.Commit();
            return umowa.Id;
        }

        /// <summary>"Listy płac" turned to the month, which opens it (its attendance and pay made).</summary>
        public static BrowserPlace Miesiac(int rok, int miesiac)
        {
            // The month reaches the list only through these settings, so they are written before
            // the list is made and opened.
            Settings.WriteInt("Wyplaty", "Rok", rok);
            Settings.WriteInt("Wyplaty", "Miesiac", miesiac);
            var lista = new BrowserPlace();
            lista.Open();
            return lista;
        }

        /// <summary>
        /// Single throws when no row, or more than one, has the surname, so each surname must occur
        /// only once on the month's list.
        /// </summary>
        public static DataRow Wyplata(BrowserPlace lista, string nazwisko) =>
            lista.DataTable.Rows.Cast<DataRow>().Single(r => (string)r["NAZWISKO"] == nazwisko);

        /// <summary>
        /// Rounding to two places lets the results equal literals such as 822.60m. Decimal equality
        /// ignores scale, so 822.6 equals 822.60.
        /// </summary>
        public static decimal[] Kwoty(DataRow wyplata, params string[] kolumny) =>
            kolumny.Select(k => Math.Round(Utils.ToDecimal(wyplata[k]), 2)).ToArray();

        public static void Opcja(Galnevex.Library.View widok, string nazwa)
        {
            // First throws unless some option has exactly this caption. The option's handler is
            // then called directly, with the option as sender.
            Option opcja = Enumerable.Range(0, widok.Options.Count).Select(i => widok.Options[i]).First(o => o.Caption == nazwa);
            opcja.OnClick(opcja, EventArgs.Empty);
        }

        /// <summary>The print of the list with the title, of the rows, saved as PDF; its text with the spaces made single.</summary>
        public static string Pdf(BrowserPlace lista, string tytul, DataRow[] wiersze, params (string Name, object Value)[] parametry)
        {
            PrintItem wydruk = lista.PrintItems.Cast<PrintItem>().First(i => i.Title == tytul);
            // The print gets only the given rows, so an empty array prints the report with no
            // rows.
            wydruk.Rows = new System.Collections.ObjectModel.Collection<DataRow>(wiersze.ToList());
            var sekcja = new EditorSection("");
            foreach (var p in parametry)
            {
                // Each parameter becomes an Integer field of the section named after it, including
                // the enum value for the wage card's presentation.
                sekcja.AddDataField("", p.Name, EditorFieldType.Integer, false);
                sekcja[p.Name].Value = p.Value;
            }
            wydruk.SetParameters(sekcja);
            var zapis = new SaveAs { Path = Path.Combine(Path.GetTempPath(), "kp4-" + Guid.NewGuid().ToString("N") + ".pdf") };
            // While SaveAs is the controller, saving to PDF writes to its Path. The finally puts a
            // new FormController back even when printing throws.
            Controller.IController = zapis;
            try { FormController.SaveToPDF(wydruk, null); }
            finally { Controller.IController = new FormController(); }
            return Tekst(zapis.Path);
        }

        public static string Tekst(string pdf)
        {
            Assert.True(File.Exists(pdf), "no PDF written");
            // Whitespace runs become single spaces, so an expected string can span the PDF's line
            // breaks.
            return Regex.Replace(PdfFile.Text(pdf, true), @"\s+", " ");
        }
    }

    /// <summary>
    /// The KadryPlace program: a month's pay for an employment contract and a contract of
    /// mandate, changed in the pay editor, refused in a closed month, and the payroll prints.
    /// </summary>
    public class PayrollTests
    {
        [Fact]
        public void MonthsPayIsComputedChangedRefusedWhenClosedAndPrinted()
        {
            KadryPlaceDb.Open(Place.Db);
            try
            {
                Place.Pracownicy();
                BrowserPlace lista = Place.Miesiac(2026, 3);
                string[] kolumny = { "BRUTTO", "SUMA_UBEZPIECZEN_SPOLECZNYCH", "SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO", "POBRANA_ZALICZKA", "PPK_PRACOWNIK", "WYPLATA", "CALKOWITY_KOSZT" };
                // PPK_PRACOWNIK 120 is 2% of 6000. The cost is 90 (1.5%) above the 7228.80 of the
                // rules tests' standard case, and the advance fits a tax base 90 higher: 12% ×
                // 5017 − 300 = 302.04, rounded to 302. Pay is 4420.43 − 120 − 11 = 4289.43.
                Assert.Equal(new[] { 6000m, 822.60m, 465.97m, 302m, 120m, 4289.43m, 7318.80m }, Place.Kwoty(Place.Wyplata(lista, "Kowalski"), kolumny));
                Assert.Equal(new[] { 3000m, 337.80m, 239.60m, 256m, 0m, 2166.60m, 3614.40m }, Place.Kwoty(Place.Wyplata(lista, "Nowak"), kolumny));

                // "Popraw": a bonus of 500 is reckoned in as it is typed and saved.
                long kowalski = Utils.ToLong(Place.Wyplata(lista, "Kowalski")["ID_WYPLATA"]);
                var placa = new EditorPlaca();
                // Formularz runs the editor's update while the second action types the bonus; an
                // empty result means the program raised no message.
                Assert.Empty(Formularz(() => Controller.Update(placa, kowalski), () => placa["DODATEK3"].Value = 500m));
                // The list is opened again so its DataTable holds the saved pay; rows read before
                // are stale.
                lista.Open();
                // 6500 × 13.71% = 891.15 and PPK 2% = 130, giving the bonus-raised figures that
                // the prints below also show.
                Assert.Equal(new[] { 6500m, 891.15m, 504.80m, 355m, 130m, 4619.05m, 7928.70m }, Place.Kwoty(Place.Wyplata(lista, "Kowalski"), kolumny));

                // A closed month's pay is not changed: the program says so.
                Place.Opcja(lista, "Zamknij miesiąc");
                // Dialogs.Answer presses OK on each dialog and returns their texts, so the update
                // must raise exactly this refusal and nothing else.
                Assert.Equal(new[] { "Nie można zmienić płacy ponieważ miesiąc został zamknięty. Jeśli chcesz dokonać zmian otwórz najpierw miesiąc." },
                    Dialogs.Answer(DialogResult.OK, () => Controller.Update(new EditorPlaca(), kowalski)));
                Place.Opcja(lista, "Otwórz miesiąc");

                // Both rows go to the summary print and the payslips, in the list's order, which
                // is the order of the columns the summary shows.
                DataRow[] obie = lista.DataTable.Rows.Cast<DataRow>().ToArray();
                DataRow[] jan = { Place.Wyplata(lista, "Kowalski") }, anna = { Place.Wyplata(lista, "Nowak") };
                string indywidualna = Place.Pdf(lista, "Indywidualna lista płac", jan);
                foreach (string s in new[] { "INDYWIDUALNA LISTA PŁAC", "Kowalski Jan", "Wynagrodzenie za marzec 2026", "4. Premia uznaniowa 500,00 zł", "13. Ogółem, wynagrodzenie brutto 6 500,00 zł",
                    "28. Pobrana zaliczka na podatek dochodowy 355,00 zł", "DO WYPŁATY 4 619,05 zł", "cztery tysiące sześćset dziewiętnaście złotych 05/100" })
                    Assert.Contains(s, indywidualna);
                string zbiorcza = Place.Pdf(lista, "Zbiorcza lista płac", obie);
                foreach (string s in new[] { "LISTA PŁAC za marzec 2026", "1. Nazwisko i imię pracownika Kowalski Jan Nowak Anna RAZEM",
                    "14. Ogółem, wynagrodzenie brutto 6 500,00 zł 3 000,00 zł 9 500,00 zł", "DO WYPŁATY 4 619,05 zł 2 166,60 zł 6 785,65 zł" })
                    Assert.Contains(s, zbiorcza);
                string paski = Place.Pdf(lista, "Paski płacowe", obie);
                foreach (string s in new[] { "Kowalski Jan", "3. Ogółem, wynagrodzenie brutto 6 500,00 zł", "DO WYPŁATY 4 619,05 zł", "Nowak Anna", "DO WYPŁATY 2 166,60 zł" })
                    Assert.Contains(s, paski);
                string rachunek = Place.Pdf(lista, "Rachunek", anna);
                foreach (string s in new[] { "Dotyczy umowy zlecenia z dnia 2026-01-20", "Nowak Anna", "chorobowa (2,45%) 0,00", "Koszty uzyskania przychodu 532,44",
                    "Pobrana zaliczka na podatek dochodowy [zł] 256,00", "Do wypłaty [zł] 2 166,60" })
                    Assert.Contains(s, rachunek);
                // With no row chosen the bill prints nothing, instead of stopping on an empty IN list.
                Assert.DoesNotContain("Rachunek", Place.Pdf(lista, "Rachunek", new DataRow[0]));
                // The card covers January to December 2026, arranged by month of work; March shows
                // 6500 gross and the 355 advance.
                string karta = Place.Pdf(lista, "Karta wynagrodzeń", jan, ("KartaWynagrodzen.SposobPrezentacji", SposobPrezentacjiKartaWynagrodzen.MiesiacPracy),
                    ("KartaWynagrodzen.RokOd", 2026), ("KartaWynagrodzen.MiesiacOd", 1), ("KartaWynagrodzen.RokDo", 2026), ("KartaWynagrodzen.MiesiacDo", 12));
                foreach (string s in new[] { "KARTA WYNAGRODZEŃ PRACOWNIKA", "PESEL: 44051401359", "III 6 500,00 6 500,00 6 500,00 6 500,00 250,00 250,00 891,15 891,15",
                    "III 5 456,00 5 456,00 504,80 504,80 0,00 0,00 355,00 355,00" })
                    Assert.Contains(s, karta);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
