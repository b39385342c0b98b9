using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Galnevex.Library;
using TalroVia.KadryPlace;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The firm the declaration tests work on: two employees, one on an employment contract and one on a contract of
    /// mandate from January 2025, and the payroll of March 2025 computed as opening that month in "Listy płac" does.
    /// </summary>
    static class KadryDeklaracje
    {
        public const int Rok = 2025, Miesiac = 3;

        public static (long Kowalski, long Nowak) Firma(string db)
        {
            KadryPlaceDb.Open(db);
            long urzad = KadryPlaceDb.UrzadSkarbowy();
            long kowalski = Pracownik(urzad, "Kowalski", "Jan", "44051401359", "5261040828");
            long nowak = Pracownik(urzad, "Nowak", "Anna", "02270803624", "7251801126");
            Umowa(kowalski, RodzajZatrudnienia.CzasNieokreslony, 6000m);
            Umowa(nowak, RodzajZatrudnienia.UmowaZlecenia, 3000m);
            Wynagrodzenia.AktywujMiesiac(Rok, Miesiac);
            return (kowalski, nowak);
        }

        static long Pracownik(long urzad, string nazwisko, string imie, string pesel, string nip)
        {
            var editor = new EditorPracownik();
            Dialogs.Answer(DialogResult.No, () =>
            {
                editor.Insert();
                Wpisz(editor, ("NAZWISKO", nazwisko), ("IMIE", imie), ("IMIE_OJCA", "Adam"), ("IMIE_MATKI", "Maria"), ("ID_URZAD_SKARBOWY", urzad),
                    ("PESEL", pesel), ("NIP", nip), ("ADRES", "Polna 2/3"), ("KOD_POCZTOWY", "00-950"), ("MIEJSCOWOSC", "Warszawa"));
                editor["DATA_URODZENIA"].Value = UrodzonyZ(pesel);
                Assert.True(editor.Validate(out string message, out _), message);
                editor.Commit();
            });
            return editor.Id;
        }

        static DateTime UrodzonyZ(string pesel)
        {
            int rok = int.Parse(pesel.Substring(0, 2)), miesiac = int.Parse(pesel.Substring(2, 2));
            return new DateTime((miesiac > 20 ? 2000 : 1900) + rok, miesiac % 20, int.Parse(pesel.Substring(4, 2)));
        }

        static void Umowa(long pracownik, int rodzaj, decimal placa)
        {
            var editor = new EditorUmowaNowa(pracownik);
            Dialogs.Answer(DialogResult.OK, () =>
            {
                editor.CreateChoice();
                editor.Choice.Id = rodzaj;
                editor.Insert();
                Wpisz(editor, ("DATA_UMOWY", new DateTime(2024, 12, 20)), ("DATA_ZATRUDNIENIA", new DateTime(2025, 1, 1)), ("PLACA_PODSTAWOWA", placa), ("RODZAJ", "Księgowy"));
                if (!editor["DATA_WYGASNIECIA"].IsNull)
                    editor["DATA_WYGASNIECIA"].Value = new DateTime(2025, 12, 31);
                Assert.True(editor.Validate(out string message, out _) && editor.AbsoluteValidation(out message), message);
                editor.Commit();
            });
        }
    }

    /// <summary>
    /// The KadryPlace program: the ZUS declarations of "Deklaracje ZUS" (EditorDeklaracjaZUS, KEDU) made
    /// from the payroll and written with "Zapisz" as the Płatnik's KEDU file.
    /// </summary>
    public class DeclarationZusTests
    {
        /// <summary>A declaration of the kind for the month added as "Dodaj" adds it; the messages shown.</summary>
        static (long Id, System.Collections.Generic.List<string> Messages) Deklaracja(int rodzaj, int miesiac)
        {
            var editor = new EditorDeklaracjaZUS();
            var messages = Dialogs.Answer(DialogResult.OK, () =>
            {
                editor.CreateChoice();
                editor.Choice.Id = rodzaj;
                editor.Insert();
                editor["ROK"].Value = KadryDeklaracje.Rok;
                editor["MIESIAC"].Value = miesiac;
                Assert.True(editor.Validate(out string message, out _), message);
                editor.Commit();
            });
            return (editor.Id, messages);
        }

        /// <summary>The list's "Zapisz" on the row, clicked in its window: the KEDU file it writes, read back.</summary>
        static XElement Zapisz(long id)
        {
            var lista = Lista(typeof(BrowserDeklaracjeZUS));
            lista.Browser.Id = id;
            string plik = Path.Combine(Path.GetTempPath(), "kedu-" + Guid.NewGuid().ToString("N") + ".xml");
            Controller.IController = new SaveAs { Path = plik };
            try
            {
                Assert.Equal(new[] { "Plik KEDU został utworzony." }, Dialogs.Answer(DialogResult.OK, () =>
                    All(lista).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripItem>()).First(i => i.Text == "Zapisz").PerformClick()));
                return XElement.Load(plik);
            }
            finally
            {
                Controller.IController = new Galnevex.WinForms.FormController();
                lista.Close();
                File.Delete(plik);
            }
        }

        static string Kod(XElement p1) => string.Join(" ", p1.Elements().Select(e => e.Value));

        [Fact]
        public void TheMonthsDraWithEachPersonsReportAndTheRegistrationsAreWrittenAsKeduFiles()
        {
            KadryDeklaracje.Firma("kp6_zus");
            try
            {
                // Without the firm's short name, which every payer section carries, the program asks for it.
                Assert.Equal(new[] { "Uzupełnij skróconą nazwę firmy w Konfiguracji w zakładce \"Dane firmy\"." }, Deklaracja(1, 4).Messages.Distinct());
                Settings.WriteString("DaneFirmy", "NazwaSkrocona", "Firma Testowa");
                // The titles "Konfiguracja" and the contracts offer (read from the program's folder) are the codes KEDU cuts.
                Assert.Equal(new[] { "011000", "041100", "051000", "051100" }, new KodTytuluUbezpieczenia().Select(t => t.Key).OrderBy(k => k));

                // March's pay, paid on 10 April, is settled in April's DRA with a report of each person.
                var (dra, messages) = Deklaracja(1, 4);
                Assert.Empty(messages);
                Assert.Equal(("2025-04", "DRA, RCA"), ((string)DataBase.SimpleSelect("OKRES", "DEKLARACJA_ZUS", "ID_DEKLARACJA_ZUS = " + dra), (string)DataBase.SimpleSelect("DOKUMENTY", "DEKLARACJA_ZUS", "ID_DEKLARACJA_ZUS = " + dra)));
                XNamespace z = "http://www.zus.pl/2022/KEDU_5_5";
                XElement kedu = Zapisz(dra);
                XElement zusdra = kedu.Element(z + "ZUSDRA");
                Assert.Equal(("2025-04", "5260250274", "Firma Testowa", "2"), (zusdra.Element(z + "I").Element(z + "p2").Element(z + "p2").Value,
                    zusdra.Element(z + "II").Element(z + "p1").Value, zusdra.Element(z + "II").Element(z + "p6").Value, zusdra.Element(z + "III").Element(z + "p1").Value));
                var osoby = kedu.Element(z + "ZUSRCA").Elements(z + "III").Select(b => (b.Element(z + "A").Element(z + "p1").Value,
                    Kod(b.Element(z + "B").Element(z + "p1")), b.Element(z + "B").Element(z + "p4").Value, b.Element(z + "B").Element(z + "p29").Value));
                Assert.Equal(new[] { ("Kowalski", "0110 0 0", "6000.00", "1898.40"), ("Nowak", "0411 0 0", "3000.00", "875.70") }, osoby.OrderBy(o => o.Item1));
                Assert.Equal("2774.10", zusdra.Element(z + "IV").Element(z + "p37").Value);

                // The registration of the contracts begun in January and the deregistration of the one ended in December.
                XElement zua = Zapisz(Deklaracja(2, 1).Id);
                Assert.Equal(new[] { ("Kowalski", "0110 0 0"), ("Nowak", "0411 0 0") }, zua.Elements(z + "ZUSZUA").Select(d => (d.Element(z + "III").Element(z + "p5").Value,
                    Kod(d.Element(z + "V").Element(z + "p1")))).OrderBy(d => d.Item1));
                XElement zwua = Zapisz(Deklaracja(3, 12).Id).Element(z + "ZUSZWUA");
                Assert.Equal(("Nowak", "2002-07-08", "0411 0 0", "2026-01-01"), (zwua.Element(z + "III").Element(z + "p5").Value, zwua.Element(z + "III").Element(z + "p7").Value,
                    Kod(zwua.Element(z + "IV").Element(z + "p1")), zwua.Element(z + "IV").Element(z + "p2").Value));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
