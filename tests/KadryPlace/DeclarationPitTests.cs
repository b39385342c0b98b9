using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The KadryPlace program: PIT-11, PIT-4R and IFT-1R made from the payroll in "E-deklaracje"
    /// (EditorEdeklaracje and the forms), their XML saved with "Zapisz XML" and printed with "Drukuj dokument".
    /// </summary>
    public class DeclarationPitTests
    {
        /// <summary>The data "Konfiguracja" holds for the payer's part of the forms: its tax office and its owner.</summary>
        internal static void Platnik()
        {
            Settings.WriteString("DaneFirmy", "UrzadSkarbowy", "Urząd Skarbowy Warszawa-Śródmieście");
            Settings.WriteString("Wlasciciel", "NazwiskoImie", "Zielińska Ewa");
            Settings.WriteDate("Wlasciciel", "DataUrodzenia", new DateTime(1970, 2, 3));
        }

        /// <summary>
        /// A form of the year added as "Dodaj" adds it, the employee picked in the list it opens (none for PIT-4R),
        /// the fields filled and saved; its id (0 when not saved) and the messages shown.
        /// </summary>
        internal static (long Id, List<string> Messages) Formularz(int kod, string pracownik, params (string, object)[] pola)
        {
            var editor = new EditorEdeklaracje();
            var messages = Prowadz(() =>
            {
                editor.CreateChoice();
                editor.Choice.Id = kod;
                editor.Insert();
                editor.Formularz["#Rok"].Value = KadryDeklaracje.Rok;
                Wpisz(editor, pola);
                if (editor.Validate(out string message, out _) && editor.AbsoluteValidation(out message))
                    editor.Commit();
                else
                {
                    editor.Rollback();
                    Controller.Warning(message);
                }
            }, f =>
            {
                if (!(f is FormBrowser form) || !form.IsDictionary)
                    return false;
                form.Browser.Id = Convert.ToInt64(form.Browser.DataTable.Rows.Cast<DataRow>().First(r => r["NAZWISKO"].ToString() == pracownik)[0]);
                All(form).OfType<Button>().First(b => b.Text == "&Wybierz").PerformClick();
                return true;
            });
            return (DataFunctions.Count("_JPK_REGISTER", "ID__JPK_REGISTER = " + editor.Id) > 0 ? editor.Id : 0, messages);
        }

        static readonly (string, object)[] Adres = { ("#Wojewodztwo", "mazowieckie"), ("#Powiat", "Warszawa"), ("#Gmina", "Warszawa") };

        /// <summary>The list's option or print on the row, clicked in its window, with the file box answered.</summary>
        static string Plik(long id, string opcja, string rozszerzenie)
        {
            var lista = Lista(typeof(BrowserEdeklaracje));
            lista.Browser.Id = id;
            string plik = Path.Combine(Path.GetTempPath(), "edeklaracja-" + Guid.NewGuid().ToString("N") + rozszerzenie);
            Controller.IController = new SaveAs { Path = plik };
            try
            {
                if (opcja == "Zapisz XML")
                    Assert.Equal(new[] { "Plik e-deklaracji został utworzony." }, Dialogs.Answer(DialogResult.OK, () =>
                        All(lista).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripItem>()).First(i => i.Text == opcja).PerformClick()));
                else
                    Assert.Empty(Dialogs.Answer(DialogResult.OK, () => FormController.SaveToPDF(lista.Browser.PrintItems.Cast<PrintItem>().First(i => i.Title == opcja), null)));
            }
            finally
            {
                Controller.IController = new FormController();
                lista.Close();
            }
            return plik;
        }

        static XElement Xml(long id)
        {
            string plik = Plik(id, "Zapisz XML", ".xml");
            try { return XElement.Load(plik); }
            finally { File.Delete(plik); }
        }

        static string Wydruk(long id)
        {
            return PdfFile.Words(Plik(id, "Drukuj dokument", ".pdf"), false);
        }

        /// <summary>The last element of the name: the taxpayer's, where the payer's comes first.</summary>
        static string Pole(XElement xml, string nazwa) => xml.Descendants().Last(e => e.Name.LocalName == nazwa).Value;

        [Fact]
        public void TheYearsPit11OfEachEmployeePit4RAndIft1RAreMadeFromThePayrollSavedAndPrinted()
        {
            KadryDeklaracje.Firma("kp6_pit");
            // Polish numbers, as the program runs (scripts/program.sh).
            var kultura = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pl-PL");
            try
            {
                Platnik();

                // The taxpayer's address has parts the employee's record lacks: the form asks for them.
                var (brak, messages) = Formularz(KodFormularza.PIT_11_29, "Nowak");
                Assert.Equal(new[] { "Pole \"Województwo\" jest wymagane." }, messages);
                Assert.Equal(0L, brak);

                // Anna Nowak, 22, on a contract of mandate: row 7, under 26. Jan Kowalski on an indefinite contract: row 1.
                long nowak = Formularz(KodFormularza.PIT_11_29, "Nowak", Adres).Id;
                long kowalski = Formularz(KodFormularza.PIT_11_29, "Kowalski", Adres.Append(("#P_28", (object)2)).ToArray()).Id;
                long pit4r = Formularz(KodFormularza.PIT_4R_13, "").Id;
                long ift = Formularz(KodFormularza.IFT_1R_18, "Nowak", ("#P_8", true)).Id;

                XElement xml = Xml(nowak);
                Assert.Equal(("02270803624", "2002-07-08", "3000.00", "256"), (Pole(xml, "PESEL"), Pole(xml, "DataUrodzenia"), Pole(xml, "P_62"), Pole(xml, "P_65")));
                xml = Xml(kowalski);
                Assert.Equal(("6000.00", "250.00", "5750.00", "291"), (Pole(xml, "P_29"), Pole(xml, "P_30"), Pole(xml, "P_31"), Pole(xml, "P_33")));
                // "Popraw" and "Zapisz" unchanged keep the taxpayer's part (the payer's tags of the same names come first)
                // and the choice of poz. 28, and the IFT-1R's period, payee and payer that is no natural person.
                foreach (long zapisany in new[] { kowalski, ift })
                {
                    var lista = Lista(typeof(BrowserEdeklaracje));
                    lista.Browser.Id = zapisany;
                    Assert.Equal(new[] { "Dokument został utworzony, ale nie udało się sprawdzić zgodności pliku ze schematem." },
                        Forms.Formularz(() => Opcja(lista, "Popraw"), () => { }));
                    lista.Close();
                }
                xml = Xml(kowalski);
                XElement podatnik = xml.Descendants().First(e => e.Name.LocalName == "Podmiot2");
                Assert.Equal(("Kowalski", "44051401359", "6000.00", "2"), (Pole(podatnik, "Nazwisko"), Pole(podatnik, "PESEL"), Pole(xml, "P_29"), Pole(xml, "P_28")));
                xml = Xml(pit4r);
                Assert.Equal(("2025", "291", "256", "547", "547.00"), (Pole(xml, "Rok"), Pole(xml, "P_18"), Pole(xml, "P_48"), Pole(xml, "P_72"), Pole(xml, "P_173")));
                xml = Xml(ift);
                Assert.Equal(("Nowak", "2002-07-08", "3000.00", "256.00"), (Pole(xml, "Nazwisko"), Pole(xml, "DataUrodzenia"), Pole(xml, "P_62"), Pole(xml, "P_64")));
                XElement platnik = xml.Descendants().First(e => e.Name.LocalName == "Podmiot1");
                Assert.Equal(("OsobaNiefizyczna", false), (platnik.Elements().First().Name.LocalName, platnik.Descendants().Any(e => e.Name.LocalName == "Nazwisko")));

                // The prints show the amounts of the forms (the PIT-11's part E is taller than a page here), the PIT-11's
                // part C the taxpayer, not the payer whose tags come first in the XML.
                string wydruk = Wydruk(kowalski);
                Assert.Contains("Kowalski", wydruk);
                Assert.Contains("5260250274", wydruk);
                Assert.Contains("44051401359", wydruk);
                Assert.Contains("6000.00", wydruk);
                Assert.Contains("5750.00", wydruk);
                Assert.Contains("1 291", Wydruk(pit4r));
                wydruk = Wydruk(ift);
                Assert.Contains("5260250274", wydruk);
                Assert.Contains("Nowak", wydruk);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = kultura;
                MariaDb.CloseProgramDataBase();
            }
        }

        /// <summary>The PIT-4R's print has its part A, the purpose of filing, and its part E, the tax to pay, and the payer's NIP in box 1.</summary>
        [Fact]
        public void ThePit4RPrintsItsPartsAAndE()
        {
            KadryDeklaracje.Firma("kp6_pit4rae");
            try
            {
                Platnik();
                string wydruk = Wydruk(Formularz(KodFormularza.PIT_4R_13, "").Id);
                Assert.Contains("A. MIEJSCE I CEL SKŁADANIA INFORMACJI", wydruk);
                Assert.Contains("1. Złożenie informacji", wydruk);
                Assert.Contains("E. PODATEK DO WPŁATY DO URZĘDU SKARBOWEGO", wydruk);
                Assert.Contains("5260250274", wydruk);
            }
            finally
            {
                MariaDb.CloseProgramDataBase();
            }
        }

        /// <summary>The PIT-4R's XML and print carry the kind of correction chosen at poz. 7, and the print none for an original filing.</summary>
        [Fact]
        public void ThePit4RPrintsTheChosenKindOfCorrection()
        {
            KadryDeklaracje.Firma("kp6_pit4r7");
            try
            {
                Platnik();
                Assert.DoesNotContain("Korekta deklaracji", Wydruk(Formularz(KodFormularza.PIT_4R_13, "").Id));
                string wydruk = Wydruk(Formularz(KodFormularza.PIT_4R_13, "", ("#CelZlozenia", 2), ("#P_7", 1)).Id);
                Assert.Contains("1. Korekta deklaracji, o której mowa w art. 81 Ordynacji", wydruk);
                Assert.DoesNotContain("81b", wydruk);
                long druga = Formularz(KodFormularza.PIT_4R_13, "", ("#CelZlozenia", 2), ("#P_7", 2)).Id;
                Assert.Equal("2", Pole(Xml(druga), "P_7"));
                Assert.Contains("2. Korekta deklaracji, o której mowa w art. 81b", Wydruk(druga));
            }
            finally
            {
                MariaDb.CloseProgramDataBase();
            }
        }

        /// <summary>The exempt income's legal basis ticked at poz. 119 is the one the PIT-11's XML carries.</summary>
        [Fact]
        public void ThePit11CarriesTheTickedBasisOfExemptIncome()
        {
            KadryDeklaracje.Firma("kp6_pit119");
            try
            {
                Platnik();
                XElement xml = Xml(Formularz(KodFormularza.PIT_11_29, "Kowalski", Adres.Append(("#P_119", (object)true)).ToArray()).Id);
                Assert.Equal(new[] { "P_119" }, xml.Descendants().Select(e => e.Name.LocalName).Where(n => n == "P_118" || n == "P_119" || n == "P_120"));
            }
            finally
            {
                MariaDb.CloseProgramDataBase();
            }
        }
    }
}
