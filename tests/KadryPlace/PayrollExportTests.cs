/*
 * Runs the March 2026 payroll list through its export options and checks the files' contents and
 * the posted entry. The exports are the Elixir transfer file, the PPK XML file and posting into a
 * separate accounting database. Controller.IController is swapped for SaveAs, so the file options
 * write to one temporary path, which each step reads before the next option overwrites it. Posting
 * needs KsiegowoscDb.Posting before the option runs. The finally block undoes it with NoPosting,
 * deletes the file and closes the database.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Galnevex.Library;
using TalroVia.KadryPlace;
using TalroVia.Rachunek;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The KadryPlace program: the payroll list's bank transfer file, PPK file and posting
    /// into the accounting program's database (as the Rachunek posting test reaches it).
    /// </summary>
    public class PayrollExportTests
    {
        const string Ksiega = "kp4_posting_ksiega";

        [Fact]
        public void PayIsExportedAsBankTransfersAndPpkAndPostedIntoTheBook()
        {
            // The accounting database is built before KadryPlace opens its own, and its returned
            // name is handed to Posting later.
            string ksiega = KsiegowoscDb.Make(Ksiega, new (string, string)[0]);
            KadryPlaceDb.Open(Place.Db);
            // A GUID keeps the temporary path unique for each run.
            string plik = Path.Combine(Path.GetTempPath(), "kp4-" + Guid.NewGuid().ToString("N"));
            try
            {
                Place.Pracownicy();
                BrowserPlace lista = Place.Miesiac(2026, 3);
                // The save dialogs the options open get this path instead of asking the user.
                Controller.IController = new SaveAs { Path = plik };

                // "Przelewy" with no account of the company: the program says where to enter it.
                Assert.Equal(new[] { "Nie zdefiniowano numeru konta pracodawcy. Uzupełnij numer konta w Konfiguracji w zakładce \"Dane firmy\"." },
                    Formularz(() => Place.Opcja(lista, "Przelewy"), () => { }));
                Settings.WriteString("DaneFirmy", "Konto", "10 1050 0099 7603 1234 5678 9123");
                Settings.WriteString("DaneFirmy", "KontoUS", "49 1010 0071 2222 5260 2502 7400");
                Settings.WriteString("DaneFirmy", "KontoZUS", "55 6000 0002 0260 0152 6025 0274");
                Settings.WriteString("DaneFirmy", "REGON", "012345675");
                Assert.Equal(new[] { "Plik ze zleceniami przelewów został utworzony." }, Formularz(() => Place.Opcja(lista, "Przelewy"), () => { }));

                // Elixir lines: kind, date, amount in grosze, the payer's bank and account, the payee's account ... title.
                string[][] przelewy = File.ReadAllLines(plik).Select(l => l.Split(',').Select(p => p.Trim('"')).ToArray()).ToArray();
                // Fields 0, 2, 5, 6 and 11 are joined, with amounts in grosze. 428943 is the
                // 4289.43 zł the pay calculator reckons for 6000 zł, and the payee of the first
                // line is the account from the employee test.
                Assert.Equal(new[]
                {
                    "110 428943 10105000997603123456789123 61109010140000071219812874 Wynagrodzenie za marzec 2026",
                    "110 216660 10105000997603123456789123 60102010260000042270201111 Wynagrodzenie za marzec 2026",
                    "120 370917 10105000997603123456789123 55600000020260015260250274 5260250274|R012345675|M20260301",
                    "110 55800 10105000997603123456789123 49101000712222526025027400 /TI/N5260250274/OKR/26M03/SFP/PIT4",
                }, przelewy.Select(p => string.Join(" ", p[0], p[2], p[5], p[6], p[11])));

                // "PPK": the one member's contributions of the month.
                Assert.Equal(new[] { "Plik PPK został utworzony." }, Dialogs.Answer(DialogResult.OK, () => Place.Opcja(lista, "PPK")));
                XElement uczestnik = XDocument.Load(plik).Root.Element("DANE_UCZESTNIKA").Elements("UCZESTNIK").Single();
                Assert.Equal(("Kowalski", "44051401359"), ((string)uczestnik.Element("NAZWISKO"), (string)uczestnik.Element("NR_PESEL")));
                XElement skladka = uczestnik.Element("SKLADKA");
                // 120.00 and 90.00 are 2% and 1.5% of the 6000 zł gross.
                Assert.Equal(new[] { "2026-03", "120.00", "90.00" }, new[] { "SKL_ZA_OKRES", "UCZ_WAR_POD", "FIR_WAR_POD" }.Select(e => (string)skladka.Element(e)));

                // "Zaksięguj": one entry of the month the pay is paid in (April), gross as wages and
                // the employer's contributions as other expenses; "Wyksięguj" takes it away.
                KsiegowoscDb.Posting(typeof(Ksiegowanie), ProgramyKsiegowe.Ksiega, ksiega);
                Assert.Equal(new[] { "Czy jesteś pewien, że chcesz zaksięgować w księdze przychodów i rozchodów wynagrodzenia za miesiąc marzec za rok 2026?",
                    "Wynagrodzenia za miesiąc marzec za rok 2026 zostały zaksięgowane w księdze przychodów i rozchodów." },
                    Dialogs.Answer(DialogResult.Yes, () => Place.Opcja(lista, "Zaksięguj")));
                DataRow wpis = Ksiegowanie.ksiegowosc.TopSelect("*", "KSIEGA", "");
                // The entry is dated 30 April, the last day of the month in which the March pay is
                // paid.
                Assert.Equal(("Lista płac za marzec 2026", new DateTime(2026, 4, 30), 1), ((string)wpis["NUMER"], Utils.ToDateTime(wpis["DATA_UJECIA"]).Date, Utils.ToInt(wpis["LP"])));
                // 9000 is both contracts' gross, and 9000 + 1933.20 = 10933.20, the same total
                // cost the reports give for March.
                Assert.Equal(new[] { 9000m, 1933.20m, 10933.20m }, Place.Kwoty(wpis, "WYNAGRODZENIA", "WYDATKI", "RAZEM_WYDATKI"));
                Assert.Equal(KsiegowanieListPlac.Zaksiegowany, KsiegowanieListPlac.Status(2026, 3));

                // Only the entry's removal and the status are checked here, not the messages.
                Dialogs.Answer(DialogResult.Yes, () => Place.Opcja(lista, "Wyksięguj"));
                Assert.Null(Ksiegowanie.ksiegowosc.TopSelect("*", "KSIEGA", ""));
                Assert.Equal(KsiegowanieListPlac.Wyksiegowany, KsiegowanieListPlac.Status(2026, 3));
            }
            finally
            {
                // NoPosting runs even when an assertion above failed.
                KsiegowoscDb.NoPosting(typeof(Ksiegowanie));
                File.Delete(plik);
                MariaDb.CloseProgramDataBase();
            }
        }
    }
}
