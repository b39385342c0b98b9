using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia;
using TalroVia.Faktura;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Sending JPK files: a JPK file of the JPK window sent with "Wyślij" (EditorAutoryzacjaDokumentu, WysylkaJPK) to
    /// the stand-in of the ministry's gateway (stubs/Services/JPK.cs), its status refreshed with "Odśwież" and its UPO
    /// printed (WydrukUPO).
    /// </summary>
    public class JpkSendingTests : IDisposable
    {
        public void Dispose() => OutsideServices.Stop();

        const string Podmiot = "Test Podpisu TalroVia";

        /// <summary>
        /// The signing certificate that scripts/certificate.sh puts into the user's store (made the first time), as
        /// the list of certificates of "Podpis kwalifikowany" offers it.
        /// </summary>
        internal static string Certyfikat()
        {
            if (!new ListaCertyfikatow().Any(c => c.Value.StartsWith("CN=" + Podmiot)))
            {
                Process p = Process.Start(new ProcessStartInfo("sh", "scripts/certificate.sh \"/CN=" + Podmiot + "\" " + Path.Combine(Path.GetTempPath(), "talrovia-certificate"))
                { WorkingDirectory = MariaDb.Root, UseShellExecute = false });
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
            return new ListaCertyfikatow().First(c => c.Value.StartsWith("CN=" + Podmiot)).Key;
        }

        /// <summary>
        /// "Wyślij" of the list on its row, as its window runs it: the method chosen, the fields filled, then the
        /// window's checks and the save that sends; the messages shown.
        /// </summary>
        internal static List<string> Wyslij(Browser lista, long id, int metoda, Action<EditorAutoryzacjaDokumentu> wypelnij)
        {
            EditorAutoryzacjaDokumentu editor = new EditorAutoryzacjaDokumentu { OwnerView = lista, IdLink = id };
            return Dialogs.Answer(DialogResult.OK, () =>
            {
                editor.CreateChoice();
                editor.Choice.Id = metoda;
                editor.InsertLink(id);
                wypelnij(editor);
                if (editor.Validate(out string message, out _) && editor.AbsoluteValidation(out message))
                    editor.Commit();
                else
                {
                    editor.Rollback();
                    Controller.Warning(message);
                }
            });
        }

        /// <summary>The list's option of that caption clicked.</summary>
        internal static void Kliknij(Browser lista, string opcja)
        {
            foreach (Option option in lista.Options)
                if (option.Caption == opcja)
                    option.OnClick(option, EventArgs.Empty);
        }

        internal static DataRow Rejestr(long id) => DataBase.TopSelect("*", "_JPK_REGISTER", "ID__JPK_REGISTER = " + id);

        /// <summary>The list's UPO print of the row saved as PDF (FormController.SaveToPDF); its text.</summary>
        internal static string Upo(Browser lista, long id)
        {
            PrintItem item = lista.PrintItems.Cast<PrintItem>().First(i => i.Title == "Drukuj urzędowe poświadczenie odbioru (UPO)");
            item.Rows = new System.Collections.ObjectModel.Collection<DataRow>(lista.DataTable.Rows.Cast<DataRow>().Where(r => Utils.ToLong(r["ID__JPK_REGISTER"]) == id).ToList());
            string plik = Path.Combine(Path.GetTempPath(), "upo-" + Guid.NewGuid().ToString("N") + ".pdf");
            Controller.IController = new SaveAs { Path = plik };
            try
            {
                Assert.Empty(Dialogs.Answer(DialogResult.OK, () => FormController.SaveToPDF(item, null)));
            }
            finally
            {
                Controller.IController = new FormController();
            }
            return PdfFile.Words(plik, false);
        }

        /// <summary>A JPK_V7M of March 2026 made in the JPK window on a fresh database, with the stand-in started.</summary>
        static long Jpk(string db)
        {
            OutsideServices.Start();
            FakturaDb.Open(db, Aplikacja.FakturaVAT);
            DataBase.Post(DataBase.Insert("URZAD_SKARBOWY", r => { r["KOD"] = "1471"; r["NAZWA"] = "Urząd Skarbowy Warszawa-Śródmieście"; }));
            Settings.WriteBool("DaneFirmy", "OsobowoscPrawna", true);
            Settings.WriteString("DaneFirmy", "Email", "biuro@example.com");
            EditorJPK jpk = new EditorJPK();
            jpk.Choice.Id = KodFormularza.JPK_V7M_3;
            Dialogs.Answer(DialogResult.OK, () =>
            {
                jpk.Insert();
                jpk["#KodUrzedu"].Value = "1471";
                jpk["#Rok"].Value = 2026;
                jpk["#Miesiac"].Value = 3;
                Assert.True(jpk.Validate(out string message, out _) && jpk.AbsoluteValidation(out message) && jpk.ConditionalValidation(out message), message);
                jpk.Commit();
            });
            return jpk.Id;
        }

        static void Zamknij()
        {
            Settings.Close();
            DataBase.Close();
        }

        [Fact]
        public void AJpkSentWithAQualifiedSignatureGetsItsUpoOnRefreshAndTheUpoIsPrinted()
        {
            long id = Jpk("jpk_send");
            try
            {
                BrowserJPK lista = new BrowserJPK();
                lista.Open();
                Assert.Empty(Wyslij(lista, id, MetodaAutoryzacjiJPK.PodpisKwalifikowany, e => e["CERTYFIKAT"].Value = Certyfikat()));

                // The gateway took the signed announcement and the file, and processes it.
                DataRow wyslany = Rejestr(id);
                string numer = wyslany["REFERENCE_NUMBER"].ToString();
                Assert.Equal((120, true, false), (Utils.ToInt(wyslany["STATUS"]), Utils.ToBool(wyslany["DELIVERED"]), Utils.ToBool(wyslany["IS_UPO"])));
                Assert.NotEqual("", numer);

                Kliknij(lista, "Odśwież");
                DataRow odswiezony = Rejestr(id);
                Assert.Equal((200, true), (Utils.ToInt(odswiezony["STATUS"]), Utils.ToBool(odswiezony["IS_UPO"])));
                // The UPO names the reference number and the hash of the file that was made.
                string upo = odswiezony["UPO"].ToString();
                Assert.Contains(numer, upo);
                Assert.Contains(Utils.SHA256(odswiezony["XML"].ToString()), upo);

                string wydruk = Upo(lista, id);
                Assert.Contains("JPK_V7M (3) za 2026 / 03", wydruk);
                Assert.Contains("Numer referencyjny " + numer, wydruk);
            }
            finally
            {
                Zamknij();
            }
        }

        /// <summary>
        /// "Profil zaufany": the announcement is signed elsewhere and loaded back. A file without a XAdES signature is
        /// refused by the program; one whose signature does not hold for what it carries is refused by the gateway.
        /// </summary>
        [Fact]
        public void AnAnnouncementSignedElsewhereIsCheckedByTheProgramAndItsSignatureByTheGateway()
        {
            long id = Jpk("jpk_trusted");
            try
            {
                BrowserJPK lista = new BrowserJPK();
                lista.Open();
                string podpis = Certyfikat();

                // The data to sign is saved to a file, signed elsewhere and loaded back in the same window.
                Assert.Equal(new[] { "Plik podpisany nieprawidłowo." }, Wyslij(lista, id, MetodaAutoryzacjiJPK.ProfilZaufany, e =>
                {
                    Assert.Contains("<InitUpload", e["DANE_DO_PODPISU"].AsString);
                    e["DANE_PODPISANE"].Value = e["DANE_DO_PODPISU"].AsString;
                }));
                Assert.Equal("", Rejestr(id)["REFERENCE_NUMBER"].ToString());

                // Signed, then changed: the program sends it, the gateway finds the signature broken.
                Assert.Empty(Wyslij(lista, id, MetodaAutoryzacjiJPK.ProfilZaufany, e => e["DANE_PODPISANE"].Value =
                    new TalroVia.XadesBes().Sign(e["DANE_DO_PODPISU"].AsString, podpis).Replace("<DocumentType>JPK</DocumentType>", "<DocumentType>JPK </DocumentType>")));
                DataRow odrzucony = Rejestr(id);
                Assert.Equal((403, "Dokument z niepoprawnym podpisem."), (Utils.ToInt(odrzucony["STATUS"]), odrzucony["MESSAGE"].ToString()));
                Assert.Equal("", odrzucony["UPO"].ToString());
            }
            finally
            {
                Zamknij();
            }
        }

        /// <summary>
        /// "Profil zaufany" in its window: the announcement saved to a file with the field's button, signed outside the
        /// program, the signed file loaded with the other button, and the JPK sent.
        /// </summary>
        [Fact]
        public void TheTrustedProfileWindowSavesTheAnnouncementToAFileAndSendsTheSignedFileLoaded()
        {
            long id = Jpk("jpk_files");
            FormBrowser lista = Forms.Lista(typeof(BrowserJPK));
            var kontroler = new SaveAs { Path = Path.Combine(Path.GetTempPath(), "jpk-" + Guid.NewGuid().ToString("N") + ".xml") };
            kontroler.OpenPath = kontroler.Path + ".podpisany";
            try
            {
                string podpis = Certyfikat();
                lista.Browser.Id = id;
                Controller.IController = kontroler;
                Assert.Empty(Forms.Prowadz(() => Forms.Opcja(lista, "Wyślij"),
                    Forms.Krok<FormChoice>(f => Umowy.Wybierz(f, MetodaAutoryzacjiJPK.ProfilZaufany)),
                    Forms.Krok<FormEditor>(f =>
                    {
                        Forms.All(f).OfType<Button>().First(b => b.Name == "Button_DANE_DO_PODPISU").PerformClick();
                        File.WriteAllText(kontroler.OpenPath, new TalroVia.XadesBes().Sign(File.ReadAllText(kontroler.Path), podpis));
                        Forms.All(f).OfType<Button>().First(b => b.Name == "Button_DANE_PODPISANE").PerformClick();
                        Forms.Zapisz(f);
                    })));
                Assert.Equal((120, true), (Utils.ToInt(Rejestr(id)["STATUS"]), Utils.ToBool(Rejestr(id)["DELIVERED"])));
            }
            finally
            {
                Controller.IController = new FormController();
                lista.Close();
                Zamknij();
            }
        }

        /// <summary>
        /// A VAT-7 return kept in the register as the form writes it (FormularzVAT_7_20), printed with either of the
        /// program's VAT-7 prints and saved as PDF: the taxpayer's NIP, the document number and the status are printed.
        /// </summary>
        [Theory]
        [InlineData(typeof(WydrukVAT7_20))]
        [InlineData(typeof(WydrukVAT_7_20))]
        public void AVat7ReturnIsPrintedWithTheTaxpayersNipItsNumberAndStatus(Type wydruk)
        {
            FakturaDb.Open("jpk_vat7", Aplikacja.FakturaVAT);
            string plik = Path.Combine(Path.GetTempPath(), "vat7-" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                DataRow rejestr = DataBase.Insert("_JPK_REGISTER", r =>
                {
                    r["REFERENCE_NUMBER"] = "b7c1e2d3";
                    r["STATUS"] = 200;
                    r["XML"] = "<Deklaracja xmlns=\"http://crd.gov.pl/wzor/2019/11/08/8836/\" xmlns:etd=\"http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2018/08/24/eD/DefinicjeTypy/\">" +
                        "<Naglowek><KodFormularza kodSystemowy=\"VAT-7 (20)\">VAT-7</KodFormularza><Rok>2020</Rok><Miesiac>3</Miesiac></Naglowek>" +
                        "<Podmiot1 rola=\"Podatnik\"><OsobaFizyczna><NIP>5260250274</NIP><ImiePierwsze>Jan</ImiePierwsze><Nazwisko>Kowalski</Nazwisko></OsobaFizyczna></Podmiot1>" +
                        "<PozycjeSzczegolowe><P_19>1000</P_19><P_20>230</P_20></PozycjeSzczegolowe></Deklaracja>";
                });
                DataBase.Post(rejestr);
                PrintItem item = new PrintItem("Drukuj dokument", wydruk, false) { Rows = new System.Collections.ObjectModel.Collection<DataRow> { rejestr } };
                Controller.IController = new SaveAs { Path = plik };
                Assert.Empty(Dialogs.Answer(DialogResult.OK, () => FormController.SaveToPDF(item, null)));

                string tekst = PdfFile.Words(plik, false);
                foreach (string pole in new[] { "5260250274", "b7c1e2d3", "200" })
                    Assert.Contains(pole, tekst);
            }
            finally
            {
                Controller.IController = new FormController();
                Zamknij();
            }
        }

        [Fact]
        public void DataWhoseDeclarationNamesItsEncodingInCapitalsIsSigned()
        {
            string podpisany = new TalroVia.XadesBes().Sign("<?xml version=\"1.0\" encoding=\"UTF-8\"?><InitUpload />", Certyfikat());
            Assert.Contains("MimeType=\"text/xml\"><InitUpload /></ds:Object>", podpisany);
        }
    }
}
