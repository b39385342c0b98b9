/*
 * Drives the Rachunek program's document editors against a test database to check saved bills,
 * corrections, realised proformas, numbering, item rounding, the print window after a save and the
 * rule on transfer accounts. Every test opens the database and licence through Open and releases
 * the settings and database through Close in a finally block, since both live in static state. The
 * helpers build on one another: Numeracja stores the numbering, Dokument creates a document of a
 * kind, Pozycja adds an item through the items grid, and Rachunek saves a complete two-item bill
 * for a buyer. Wstaw drives the real document form with a polling timer and returns the new id
 * together with the messages shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Rachunek;
using TalroVia.Rachunek.WinForms;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// A bill with items, a correction and a realised proforma of the Rachunek program, through its
    /// editors and, for the correction and the proforma, its document forms.
    /// </summary>
    public class BillTests
    {
        /// <summary>
        /// Name of the test database that every test of this class opens.
        /// </summary>
        const string Db = "tests_bill";
        /// <summary>
        /// Expected numbers end in this year, because documents created without a date are numbered
        /// in the current year, which the assertions rely on.
        /// </summary>
        static readonly int Rok = DateTime.Now.Year;

        /// <summary>
        /// Prepares the shared static state for one test; every caller pairs it with Close in a
        /// finally block.
        /// </summary>
        static void Open()
        {
            RachunekDb.Open(Db);
            License.Initialize();
            // The program's forms are found in its assembly, loaded here.
            Assert.NotNull(typeof(FormEditorDokument).Assembly);
            // Company account 1 becomes the account of a new bill, so no bank lookup is made.
            Settings.WriteString("DaneFirmy", "Konto1", "61 1090 1014 0000 0712 1981 2874");
        }

        /// <summary>
        /// Closes the settings and then the database, so the next test starts again from its own
        /// Open.
        /// </summary>
        static void Close()
        {
            Settings.Close();
            DataBase.Close();
        }

        /// <summary>The numbering chosen as FormEditorWyborNumeracji saves it.</summary>
        static void Numeracja(int rodzaj, string numer)
        {
            // Works on the numbering editor the way its form would: Update(0) loads it, the two
            // fields set the kind and the first number, and Commit stores them.
            var editor = new EditorWyborNumeracji();
            editor.Update(0);
            editor["Dokumenty.Numeracja"].Value = rodzaj;
            editor["Dokumenty.Numer"].Value = numer;
            editor.Commit();
        }

        /// <summary>A new document of the kind, as chosen in the editor's choice; its date renumbers it.</summary>
        static EditorDokument Dokument(int rodzaj, DateTime? data = null)
        {
            var dokument = new EditorDokument();
            // The kind is put on the choice before Insert, so the new record starts out as that
            // kind.
            dokument.CreateChoice();
            dokument.Choice.Id = rodzaj;
            dokument.Insert();
            // The issue date is set after Insert and renumbers the document for that date, which
            // Numer relies on.
            if (data != null)
                dokument["DATA_WYSTAWIENIA"].Value = data.Value;
            return dokument;
        }

        /// <summary>
        /// The items grid is taken to be the first section that has a grid; a document without one
        /// would make First throw.
        /// </summary>
        static Grid Pozycje(Editor dokument) => dokument.Sections.Cast<EditorSection>().Select(s => s.Grid).First(g => g != null);

        /// <summary>An item added in the document's items grid.</summary>
        static void Pozycja(EditorDokument dokument, string nazwa, decimal ilosc, decimal cena, decimal rabat = 0)
        {
            // Owning the grid ties the item editor to this document, so the committed item counts
            // in the document's total when the document commits.
            var pozycja = new EditorPozycja { OwnerView = Pozycje(dokument) };
            pozycja.Insert();
            pozycja["NAZWA"].Value = nazwa;
            pozycja["ILOSC"].Value = ilosc;
            pozycja["CENA"].Value = cena;
            // RABAT is a percentage: with 10, two pieces at 100.50 give 2 × 100.50 × 0.90 =
            // 180.90.
            pozycja["RABAT"].Value = rabat;
            pozycja.Commit();
        }

        /// <summary>A saved bill of two items (280.89 zł) for a buyer picked from the contractors.</summary>
        static EditorDokument Rachunek(int rodzaj = TalroVia.Rachunek.Dokument.Rachunek)
        {
            // The buyer goes straight into KONTRAHENT and only its id goes on the document; the
            // first test checks that its name and NIP reach the header's payer fields.
            long kontrahent = Convert.ToInt64(DataBase.Insert("KONTRAHENT", r =>
            {
                r["NAZWA"] = "Nabywca Sp. z o.o.";
                r["NIP"] = "7740001454";
                r["ADRES"] = "Długa 5";
                r["KOD"] = "09-411";
                r["MIEJSCOWOSC"] = "Płock";
            })["ID_KONTRAHENT"]);
            var dokument = Dokument(rodzaj);
            dokument["ID_KONTRAHENT"].Value = kontrahent;
            dokument["PLATNOSC_IDENTYFIKATOR"].Value = "przelew";
            // A 14-day term: the saved DATA_TERMIN is the issue date plus 14 days.
            dokument["DNI_TERMIN"].Value = 14;
            Pozycja(dokument, "Usługa projektowa", 2, 100.50m, 10);
            // Worked total: 180.90 for the first item plus 3 × 33.33 = 99.99 gives 280.89.
            Pozycja(dokument, "Konsultacja", 3, 33.33m);
            dokument.Commit();
            return dokument;
        }

        /// <summary>
        /// Reads the whole saved header row of a document by its id.
        /// </summary>
        static DataRow Naglowek(long id) => DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + id);

        /// <summary>
        /// Inserts through the Controller, as a document list's option does, with the program's
        /// form: the steps run when the document form is shown, then "Zapisz" is clicked; the
        /// printout offered after the save is closed. Returns the new id and the messages shown.
        /// </summary>
        static long Wstaw(EditorDokument editor, Action<EditorDokument> steps, out List<string> messages) => Wstaw(editor, steps, out messages, out _);

        static long Wstaw(EditorDokument editor, Action<EditorDokument> steps, out List<string> messages, out int printouts)
        {
            // Name of the first editor form seen; once it is set, the steps and the click are not
            // run again.
            string done = null;
            int printed = 0;
            // A WinForms timer ticks on the UI thread's message loop, so it keeps firing while
            // Controller.Insert holds its form open, and it can fill in and confirm that form.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a copy, because closing a form inside the loop changes
                // Application.OpenForms.
                foreach (FormEditor form in Application.OpenForms.OfType<FormEditor>().Where(f => f.Visible).ToList())
                {
                    // Print windows offered after the save are counted and closed so that the
                    // insert can return.
                    if (form is FormPrint)
                    {
                        printed++;
                        form.Close();
                    }
                    else if (done == null)
                    {
                        done = form.GetType().Name;
                        steps(editor);
                        // The button whose text is the editor's ButtonText is found among all the
                        // form's controls and clicked, which saves the document.
                        All(form).OfType<Button>().First(b => b.Text == editor.ButtonText).PerformClick();
                    }
                }
            };
            long id = 0;
            timer.Start();
            // Dialogs.Answer answers message boxes with OK and gives back the texts shown; the
            // timer is stopped and disposed even if the insert throws.
            try { messages = Dialogs.Answer(DialogResult.OK, () => id = Controller.Insert(editor)); }
            finally { timer.Stop(); timer.Dispose(); }
            printouts = printed;
            // Seeing no form at all is accepted, as when the program refuses at once with a
            // message; otherwise the form must be named Form followed by the editor's type name.
            Assert.True(done == null || done == "Form" + editor.GetType().Name, done);
            return id;
        }

        [Fact]
        public void BillWithTwoItemsIsSavedWithTotalsWordsAndTheChosenNumber()
        {
            Open();
            try
            {
                // Yearly numbering starting at 7, so the bill is saved as 7 / year.
                Numeracja(RodzajNumeracji.Roczna, "7 / " + Rok);
                var dokument = Rachunek();

                var naglowek = Naglowek(dokument.Id);
                Assert.Equal("7 / " + Rok, naglowek["NUMER"]);
                Assert.Equal(280.89m, Convert.ToDecimal(naglowek["WARTOSC"]));
                Assert.Equal("dwieście osiemdziesiąt złotych 89/100", Utils.ToAmountInWords(Convert.ToDecimal(naglowek["WARTOSC"]), "PLN", true));
                Assert.Equal("Nabywca Sp. z o.o.", naglowek["PLATNIK_NAZWA"]);
                Assert.Equal("7740001454", naglowek["PLATNIK_NIP"]);
                Assert.Equal("przelew", naglowek["PLATNOSC_IDENTYFIKATOR"]);
                Assert.Equal(Convert.ToDateTime(naglowek["DATA_WYSTAWIENIA"]).AddDays(14), Convert.ToDateTime(naglowek["DATA_TERMIN"]));
                Assert.False(Convert.ToBoolean(naglowek["ZAPLACONO"]));
                Assert.Equal(2L, DataFunctions.Count("POZYCJA", "ID_NAGLOWEK = " + dokument.Id));
            }
            finally { Close(); }
        }

        [Fact]
        public void CorrectionAndRealisationAreMadeFromSavedDocuments()
        {
            Open();
            try
            {
                Numeracja(RodzajNumeracji.Roczna, "7 / " + Rok);
                var rachunek = Rachunek();
                // The proforma is saved with the same numbering chosen; the realisation below
                // later takes 8, after the bill's 7.
                var proforma = Rachunek(TalroVia.Rachunek.Dokument.RachunekProforma);

                // Koryguj: the first item's quantity goes down from 2 to 1.
                long korekta = Wstaw(new EditorDokumentKoryguj { IdLink = rachunek.Id }, k =>
                {
                    k["POWOD_KOREKTY"].Value = "Błąd w ilości";
                    k["TYP_KOREKTY"].Value = 2;
                    var pozycja = new EditorPozycja { OwnerView = Pozycje(k) };
                    // The correction holds its own copy of the items; the row with LP 1 and
                    // ROZNICOWA false is the first item as it stands after the correction, and
                    // that is the row edited.
                    pozycja.Update(Convert.ToInt64(DataBase.SimpleSelect("ID_POZYCJA", "POZYCJA", "ID_NAGLOWEK = " + k.Id + " AND LP = 1 AND ROZNICOWA = FALSE")));
                    pozycja["ILOSC"].Value = 1m;
                    pozycja.Commit();
                }, out var messages);
                Assert.Empty(messages);
                var naglowek = Naglowek(korekta);
                Assert.Equal(TalroVia.Rachunek.Dokument.RachunekKorekta, Convert.ToInt32(naglowek["ID_DOKUMENT"]));
                // Corrections are numbered separately from bills and start at 1.
                Assert.Equal("KOR / 1 / " + Rok, naglowek["NUMER"]);
                Assert.Equal(rachunek.Id, Convert.ToInt64(naglowek["ID_NAGLOWEK_POWIAZANY"]));
                Assert.Equal("7 / " + Rok, naglowek["NUMER_KOREKTY"]);
                Assert.Equal(Naglowek(rachunek.Id)["DATA_WYSTAWIENIA"], naglowek["DATA_KOREKTY"]);
                Assert.Equal(280.89m, Convert.ToDecimal(naglowek["SUMA_PRZED"]));
                // After: 1 × 100.50 × 0.90 = 90.45 plus 99.99 gives 190.44; the value is the
                // difference, 190.44 − 280.89 = −90.45.
                Assert.Equal(190.44m, Convert.ToDecimal(naglowek["SUMA_PO"]));
                Assert.Equal(-90.45m, Convert.ToDecimal(naglowek["WARTOSC"]));
                // Both kinds of rows come in twos, matching the two items of the bill.
                Assert.Equal(2L, DataFunctions.Count("POZYCJA", "ROZNICOWA = TRUE AND ID_NAGLOWEK = " + korekta));
                Assert.Equal(2L, DataFunctions.Count("POZYCJA", "ROZNICOWA = FALSE AND ID_NAGLOWEK = " + korekta));

                // Realizuj: the proforma becomes a paid bill with the next bill number, once only.
                long realizacja = Wstaw(new EditorDokumentRealizuj { IdLink = proforma.Id }, r => { }, out messages);
                Assert.Empty(messages);
                naglowek = Naglowek(realizacja);
                Assert.Equal(TalroVia.Rachunek.Dokument.Rachunek, Convert.ToInt32(naglowek["ID_DOKUMENT"]));
                Assert.Equal("8 / " + Rok, naglowek["NUMER"]);
                Assert.Equal(proforma.Id, Convert.ToInt64(naglowek["ID_NAGLOWEK_POWIAZANY"]));
                Assert.Equal(280.89m, Convert.ToDecimal(naglowek["WARTOSC"]));
                Assert.True(Convert.ToBoolean(naglowek["ZAPLACONO"]));
                Assert.Equal(2L, DataFunctions.Count("POZYCJA", "ID_NAGLOWEK = " + realizacja));
                // The proforma is now flagged as realised, so the second attempt below returns 0
                // along with the program's message.
                Assert.True(Convert.ToBoolean(Naglowek(proforma.Id)["REALIZOWANY"]));
                Assert.Equal(0L, Wstaw(new EditorDokumentRealizuj { IdLink = proforma.Id }, r => { }, out messages));
                Assert.Equal(new[] { "Ten dokument został już zrealizowany." }, messages);
            }
            finally { Close(); }
        }

        [Fact]
        public void ItemValueIsQuantityTimesPriceLessDiscountRoundedAndTheBillSumsItsItems()
        {
            Open();
            try
            {
                var dokument = Dokument(TalroVia.Rachunek.Dokument.Rachunek);
                Pozycja(dokument, "A", 1.5m, 19.99m, 5);
                Pozycja(dokument, "B", 3, 0.335m);
                Pozycja(dokument, "C", 1, 0.05m, 50);
                dokument.Commit();

                var pozycje = DataBase.Select("CENA, WARTOSC", "POZYCJA", "ID_NAGLOWEK = " + dokument.Id, "LP", "").Rows.Cast<DataRow>().ToList();
                // 1.5 × 19.99 × 0.95 = 28.48575; a price keeps two places, halves away from zero
                // (0.335 is 0.34), and so does a value (0.05 × 0.5 = 0.025 is 0.03).
                Assert.Equal(0.34m, Convert.ToDecimal(pozycje[1]["CENA"]));
                Assert.Equal(new[] { 28.49m, 1.02m, 0.03m }, pozycje.Select(r => Convert.ToDecimal(r["WARTOSC"])));
                // 28.49 + 1.02 + 0.03 = 29.54, the sum of the item values after rounding.
                Assert.Equal(29.54m, Convert.ToDecimal(Naglowek(dokument.Id)["WARTOSC"]));
            }
            finally { Close(); }
        }

        /// <summary>The number a new bill of that issue date gets; the bill is not kept.</summary>
        static string Numer(DateTime data)
        {
            var dokument = Dokument(TalroVia.Rachunek.Dokument.Rachunek, data);
            string numer = dokument["NUMER"].AsString;
            // Rollback discards the document, so probing does not use up the number.
            dokument.Rollback();
            return numer;
        }

        [Fact]
        public void NumberingCountsMonthlyOrYearlyAfterTheLastSavedNumber()
        {
            Open();
            try
            {
                // Monthly: the chosen number first, then the next one; another month starts at 1.
                var dzis = DateTime.Now;
                // Another month of the same year: the previous month, or February when it is
                // January, so yearly numbering still counts within one year.
                var innyMiesiac = new DateTime(dzis.Year, dzis.Month == 1 ? 2 : dzis.Month - 1, 1);
                // The first monthly bill of this month is saved as 12.
                Numeracja(RodzajNumeracji.Miesieczna, "12 / " + dzis.Month + " / " + Rok);
                var pierwszy = Dokument(TalroVia.Rachunek.Dokument.Rachunek);
                Pozycja(pierwszy, "A", 1, 10);
                pierwszy.Commit();
                Assert.Equal("12 / " + dzis.Month + " / " + Rok, Naglowek(pierwszy.Id)["NUMER"]);
                Assert.Equal("13 / " + dzis.Month + " / " + Rok, Numer(dzis));
                Assert.Equal("1 / " + innyMiesiac.Month + " / " + Rok, Numer(innyMiesiac));

                // Yearly: the highest counter of the year, whatever its month, plus one.
                Numeracja(RodzajNumeracji.Roczna, "");
                Assert.Equal("13 / " + Rok, Numer(innyMiesiac));
            }
            finally { Close(); }
        }

        [Fact]
        public void ThePrintWindowFollowsASavedBillOnlyWhenTheConfigurationAsksForIt()
        {
            Open();
            try
            {
                Numeracja(RodzajNumeracji.Roczna, "7 / " + Rok);
                // Two proformas, because each one can be realised only once.
                var pierwsza = Rachunek(TalroVia.Rachunek.Dokument.RachunekProforma);
                var druga = Rachunek(TalroVia.Rachunek.Dokument.RachunekProforma);

                // With the default configuration, one print window follows the save.
                Wstaw(new EditorDokumentRealizuj { IdLink = pierwsza.Id }, r => { }, out _, out int printouts);
                Assert.Equal(1, printouts);
                // Automatic printing is switched off; the insert must still succeed, which the
                // non-zero id shows.
                Settings.WriteBool("Wydruk", "AutomatyczniePoZapisie", false);
                Assert.NotEqual(0L, Wstaw(new EditorDokumentRealizuj { IdLink = druga.Id }, r => { }, out _, out printouts));
                Assert.Equal(0, printouts);
            }
            finally { Close(); }
        }

        [Fact]
        public void TransferWithoutAccountIsRefusedWithTheProgramsMessage()
        {
            Open();
            try
            {
                // The company account that Open wrote is cleared, so a transfer bill has no
                // account to take.
                Settings.WriteString("DaneFirmy", "Konto1", "");
                var dokument = Dokument(TalroVia.Rachunek.Dokument.Rachunek);
                Pozycja(dokument, "A", 1, 10);
                dokument["PLATNOSC_IDENTYFIKATOR"].Value = "przelew";

                Assert.False(dokument.AbsoluteValidation(out string message));
                Assert.Equal("W przypadku płatności na konto z odroczonym terminem pole \"Konto\" jest wymagane.", message);
                // Rollback ends the unsaved document.
                dokument.Rollback();
            }
            finally { Close(); }
        }
    }
}
