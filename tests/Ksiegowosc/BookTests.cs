/*
 * Tests of the revenue and expense book, driven through the program's own lists, editors and forms
 * against a new database per test, each closed in its finally. Open makes the database and shows
 * March 2025. Dodaj, Wybierz and Zapisz are steps passed in order to Prowadz: Dodaj opens the
 * list's editor, Wybierz picks the entry's kind in the choice window (1 income, 2 costs), and
 * Zapisz fills the fields and saves. Pdf saves a list's print and returns its text, so amounts can
 * be matched against Zl.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Ksiegowosc;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The Ksiegowosc program: the revenue and expense book (KPiR), its entries of
    /// income and costs, its opening values and its detailed and summary prints.
    /// </summary>
    public class BookTests
    {
        /// <summary>A new database whose book shows March 2025.</summary>
        internal static Ksiegowosc Open(string db, Aplikacja aplikacja = Aplikacja.Ksiega)
        {
            var main = KsiegowoscDb.Open(db, aplikacja);
            // Written after the database is open; the book's lists then show March 2025, the month
            // the entries here are dated in.
            KsiegowoscDb.Month(2025, 3);
            return main;
        }

        /// <summary>"Dodaj" of the list: its editor through the program's form, then the list read again.</summary>
        internal static void Dodaj(Browser browser)
        {
            // The editor's type comes from the list, and OwnerView ties the new editor to it.
            var editor = (Editor)Activator.CreateInstance(browser.Editor);
            editor.OwnerView = browser;
            Controller.Insert(editor);
            // The list is read again so that its DataTable holds the entry just saved, which the
            // tests read right after.
            browser.Open();
        }

        /// <summary>
        /// Null when no option has the caption, so a test can assert that an option is absent.
        /// </summary>
        internal static Option Opcja(Galnevex.Library.View view, string caption)
        {
            foreach (Option option in view.Options)
                if (option.Caption == caption)
                    return option;
            return null;
        }

        /// <summary>
        /// Returns the value of the list's information line with this text, or null when the list
        /// has none.
        /// </summary>
        internal static string Informacja(Galnevex.Library.View view, string text)
        {
            foreach (GridInformation information in view.Informations)
                if (information.Text == text)
                    return information.Value;
            return null;
        }

        /// <summary>The item of the choice window, picked as the user picks it.</summary>
        internal static Func<Form, bool> Wybierz(long id) => Krok<FormChoice>(f =>
        {
            var tree = All(f).OfType<TreeView>().Single();
            // The items sit one level below the tree's top nodes; First throws when no item has
            // the id, which fails the test.
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => ((DataFieldListItem)n.Tag).Id == id);
            Kliknij(f, "&Wybierz");
        });

        /// <summary>The form of the editor: its fields set as typed, then "Zapisz".</summary>
        internal static Func<Form, bool> Zapisz(params (string Column, object Value)[] values) => Krok<FormEditor>(f =>
        {
            Wpisz(f.Editor, values);
            Kliknij(f, "&Zapisz");
        });

        /// <summary>
        /// The list's print saved through FormController.SaveToPDF, with the Polish numbers the
        /// program runs with (scripts/program.sh); its text.
        /// </summary>
        internal static string Pdf(Browser browser, string title)
        {
            // First throws when the list has no print of this title.
            PrintItem item = browser.PrintItems.Cast<PrintItem>().First(i => i.Title == title);
            // A new file name on each call, so two prints in one test never share a file.
            string plik = Path.Combine(Path.GetTempPath(), "ks1-" + Guid.NewGuid().ToString("N") + ".pdf");
            // SaveAs stands in for the controller so the save goes to this path; the finally puts
            // a FormController back even when the save fails.
            Controller.IController = new SaveAs { Path = plik };
            var culture = Thread.CurrentThread.CurrentCulture;
            // The print is made with Polish number formats; the thread's own culture comes back in
            // the finally.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("pl-PL");
            // Any dialog is answered OK; the assertion requires that no message was shown.
            try { Assert.Empty(Dialogs.Answer(DialogResult.OK, () => FormController.SaveToPDF(item, null))); }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Controller.IController = new FormController();
            }
            return PdfFile.Text(plik, true);
        }

        static string Zl(decimal kwota) => Utils.ToCurrencyString(kwota, 2);

        [Fact]
        public void IncomeAndCostEntriesWithTheOpeningValuesAreSummedAndPrinted()
        {
            Open("ks1_book");
            try
            {
                var ksiega = new BrowserKsiega();
                ksiega.Open();
                var przychod = new DateTime(2025, 3, 10);
                // The form stays open after the refused save, so the second click within the same
                // step saves the completed entry.
                var messages = Prowadz(() => Dodaj(ksiega), Wybierz(1), Krok<FormEditor>(f =>
                {
                    // Saved first without its number: the program says what is missing.
                    Kliknij(f, "&Zapisz");
                    Wpisz(f.Editor, ("DATA", przychod), ("DATA_UJECIA", przychod), ("NUMER", "FV 1/2025"), ("FIRMA", "Jan Kowalski"), ("ADRES", "Radom, Prosta 5"),
                        ("OPIS", "Sprzedaż usług"), ("SPRZEDAZ", 1000m), ("SPRZEDAZ_INNE", 50m));
                    Kliknij(f, "&Zapisz");
                }));
                Assert.Equal(new[] { "Pole \"Numer dowodu księgowego\" jest wymagane." }, messages);
                var koszt = new DateTime(2025, 3, 12);
                Assert.Empty(Prowadz(() => Dodaj(ksiega), Wybierz(2), Zapisz(("DATA", koszt), ("DATA_UJECIA", koszt), ("NUMER", "FZ 7/2025"),
                    ("FIRMA", "Hurtownia Papieru"), ("ADRES", "Łódź, Długa 3"), ("OPIS", "Materiały"), ("ZAKUP", 300m), ("WYNAGRODZENIA", 80m), ("WYDATKI", 120m))));
                // Income is 1000 + 50 = 1050; expenses total wages 80 + other 120 = 200, without
                // the purchase of 300.
                Assert.Equal(new[] { "1 FV 1/2025 1050 0", "2 FZ 7/2025 0 200" }, ksiega.DataTable.Rows.Cast<DataRow>()
                    .Select(r => r["LP"] + " " + r["NUMER"] + " " + Utils.ToDecimal(r["RAZEM_PRZYCHOD"]).ToString("0.##") + " " + Utils.ToDecimal(r["RAZEM_WYDATKI"]).ToString("0.##")));

                // Opening values of the year, entered through the list's "Wartości".
                Assert.Empty(Formularz(() => Opcja(ksiega, "Wartości").OnClick(null, EventArgs.Empty), () => Wpisz(Application.OpenForms.OfType<FormEditor>().First(f => f.Visible).Editor,
                    ("WartoscSprzedanychTowarowUslug", 5000m), ("ZakupTowarowHandlowychMaterialowWgCenZakupu", 2000m), ("PozostaleWydatki", 400m))));
                Assert.Equal(5000m, Settings.ReadDecimal("Ksiega.2025", "WartoscSprzedanychTowarowUslug", 0));
                // Opening income 5000 + March's 1050 = 6050.
                Assert.Equal(Zl(6050m) + " zł", Informacja(ksiega, "Przychód narastająco"));
                // Opening 2000 + 400, plus purchase 300 + wages 80 + other 120 = 2900.
                Assert.Equal(Zl(2900m) + " zł", Informacja(ksiega, "Koszty narastająco"));

                string szczegoly = Pdf(ksiega, "Podatkowa księga przychodów i rozchodów");
                Assert.Contains("Podatkowa księga przychodów i rozchodów za marzec 2025", szczegoly);
                foreach (string expected in new[] { "FV 1/2025", "Jan Kowalski", "Hurtownia Papieru", "Materiały", Zl(1050m), Zl(300m), Zl(120m), Zl(200m) })
                    Assert.Contains(expected, szczegoly);
                // The year-to-date row holds March's amounts alone, not the opening values; " +"
                // lets any run of spaces separate the columns.
                Assert.Matches("Razem od początku roku: +" + Zl(1000m) + " +" + Zl(50m) + " +" + Zl(1050m) + " +" + Zl(300m), szczegoly);

                // The summary's months and its sum row under them.
                string zbiorcze = Pdf(ksiega, "Zbiorcze podsumowanie podatkowej księgi przychodów i rozchodów");
                Assert.Contains("Zbiorcze podsumowanie księgi przychodów i rozchodów za 2025 rok", zbiorcze);
                Assert.Matches("marzec +" + Zl(1000m) + " +" + Zl(50m) + " +" + Zl(1050m) + " +" + Zl(300m), zbiorcze);
                // The sum row continues past purchases with wages 80, other 120 and their total
                // 200.
                Assert.Matches("Suma: +" + Zl(1000m) + " +" + Zl(50m) + " +" + Zl(1050m) + " +" + Zl(300m) + " +" + Zl(80m) + " +" + Zl(120m) + " +" + Zl(200m), zbiorcze);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>A research cost prints its description under "Opis kosztu" and its value under "Wartość", in that order.</summary>
        [Fact]
        public void AResearchCostPrintsItsDescriptionBeforeItsValue()
        {
            Open("ks1_research");
            try
            {
                var ksiega = new BrowserKsiega();
                ksiega.Open();
                var koszt = new DateTime(2025, 3, 12);
                Assert.Empty(Prowadz(() => Dodaj(ksiega), Wybierz(2), Zapisz(("DATA", koszt), ("DATA_UJECIA", koszt), ("NUMER", "FZ 8/2025"),
                    ("FIRMA", "Laboratorium"), ("ADRES", "Łódź, Długa 3"), ("OPIS", "Badania"), ("WYDATKI", 70m), ("BADANIA_KOSZT", 70m), ("BADANIA_OPIS", "Prototyp"))));
                // The pattern's order requires the description to come before the value on one
                // line.
                Assert.Matches("Prototyp +" + Zl(70m), Pdf(ksiega, "Podatkowa księga przychodów i rozchodów"));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void AStockCountIsBookedOnTheDayItIsTakenOn()
        {
            Open("ks1_book");
            try
            {
                // Kind 3 is saved straight through the editor, without any form.
                var spis = new EditorKsiega();
                spis.CreateChoice();
                spis.Choice.Id = 3;
                spis.Insert();
                // Only DATA is typed; the check below shows that the program fills DATA_UJECIA
                // with that same day.
                Wpisz(spis, ("DATA", new DateTime(2025, 4, 30)), ("ZAKUP", 5000m));
                spis.Commit();
                Assert.Equal(new DateTime(2025, 4, 30), Utils.ToDateTime(DataBase.SimpleSelect("DATA_UJECIA", "KSIEGA", "ID_KSIEGA = " + spis.Id)));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
