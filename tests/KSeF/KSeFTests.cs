using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Faktura;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// KSeF through the stand-in of its API (stubs/Services/KSeF.cs), started by the tests with a store of their own:
    /// the Faktura jobs (sending invoices from the register, the KSeF window, Konfiguracja ▸ KSeF) and the Rachunek one
    /// (a bill sent), then the rules they rest on.
    /// </summary>
    public class KSeFTests
    {
        /// <summary>The KSeF tokens the stand-in's data (Data/ksef/subjects.json) holds for the two companies.</summary>
        const string TokenFirmy = "20260101-EC-7CDDD97AB7-DECD21571F-D3|nip-5260250274|484ae0b1f686f2038a607f359f984b0a7b47e29ffc33a0505799027d469e97a9";
        const string TokenNabywcy = "20260101-EC-495634D79E-0998269732-86|nip-7740001454|55ec22f9c4e89d0845d7b0f4029ee2af559863f53f7f21c26f9f51efafc7745c";

        /// <summary>The stand-in started with an empty store, and the program's KSeF session of an earlier test ended.</summary>
        static string StandIn()
        {
            string store = Path.Combine(Path.GetTempPath(), "ksef_store_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TALROVIA_KSEF_STORE", store);
            OutsideServices.Start();
            typeof(TalroVia.KSeF.KSeF).GetField("token", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
            return store;
        }

        static void OpenFaktura(string db)
        {
            StandIn();
            FakturaDb.Open(db, Aplikacja.FakturaVAT);
            License.Initialize();
            Assert.NotNull(typeof(TalroVia.Faktura.WinForms.FormEditorDaneFirmy).Assembly);
            Settings.WriteString("DaneFirmy", "Konto1", "61 1090 1014 0000 0712 1981 2874");
        }

        static void Close(params Form[] forms)
        {
            foreach (Form form in forms)
            {
                form.Close();
                form.Dispose();
            }
            Controller.IController = new FormController();
            Settings.Close();
            DataBase.Close();
        }

        /// <summary>Konfiguracja ▸ KSeF: the way of logging in and the token, saved through the form.</summary>
        static List<string> Konfiguracja(int metoda, string token = null)
        {
            var konfiguracja = new ConfigurationFaktura();
            return Formularz(() => Controller.Update(konfiguracja, 0),
                () => Wpisz(konfiguracja, new[] { ("KSeF.AuthorizationMethod", (object)metoda) }.Concat(token == null ? new (string, object)[0] : new[] { ("KSeF.Token2", (object)token) }).ToArray()));
        }

        /// <summary>A saved invoice to the buyer of one item at 23%, numbered as given, made in the program's editors.</summary>
        static long Faktura(string numer, string nabywca, string nip, decimal cena)
        {
            var numeracja = new EditorWyborNumeracji();
            numeracja.Update(Dokument.DokumentSprzedazFaktura);
            numeracja["NUMERACJA"].Value = 3;
            numeracja["NUMER"].Value = numer;
            numeracja["WYLICZANIE"].Value = 2;
            numeracja.Commit();
            var dokument = new EditorDokument();
            dokument.CreateChoice();
            dokument.Choice.Id = Dokument.DokumentSprzedazFaktura;
            dokument.Insert();
            Wpisz(dokument, ("PLATNIK_NAZWA", nabywca), ("PLATNIK_NIP", nip), ("PLATNIK_ADRES", "Długa 5"), ("PLATNIK_KOD", "09-411"), ("PLATNIK_MIEJSCOWOSC", "Płock"));
            dokument["PLATNOSC_IDENTYFIKATOR"].Value = "Gotówka";
            var pozycja = new EditorPozycja { OwnerView = dokument.Sections.Cast<EditorSection>().Select(s => s.Grid).First(g => g is BrowserPozycje) };
            pozycja.Insert();
            pozycja["NAZWA"].Value = "Kabel HDMI";
            pozycja["JM_IDENTYFIKATOR"].Value = "szt.";
            pozycja["ILOSC"].Value = 2m;
            pozycja["VAT_IDENTYFIKATOR"].Value = "23%";
            pozycja["CENA_BRUTTO"].Value = cena;
            pozycja.Commit();
            dokument.Commit();
            return dokument.Id;
        }

        static FormBrowser Lista(Type browser)
        {
            var form = (FormBrowser)FormController.CreateViewForm(browser);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>The rows of the records selected in the list, as the user selects them with Ctrl.</summary>
        static void Zaznacz(FormBrowser form, params long[] ids)
        {
            var siatka = All(form).OfType<DataGridView>().First(g => g.Name == form.Browser.Name);
            foreach (DataGridViewRow wiersz in siatka.Rows)
                wiersz.Selected = ids.Contains(Utils.ToLong(((DataRowView)wiersz.DataBoundItem).Row[0]));
            Application.DoEvents();
            Assert.Equal(ids.Length, form.Browser.SelectedCount);
        }

        static IEnumerable<Option> Opcje(Options options)
        {
            foreach (Option option in options)
                yield return option;
        }

        /// <summary>The option of the caption, on the tool bar or in one of its drop-downs, clicked.</summary>
        static void Opcja(FormBrowser form, string caption) =>
            Opcje(form.Browser.Options).SelectMany(o => o.Options != null ? Opcje(o.Options).Prepend(o) : new[] { o }).First(o => o.Caption == caption).OnClick(null, EventArgs.Empty);

        /// <summary>Runs the window's messages until the condition holds (ten seconds at most).</summary>
        static void Czekaj(Func<bool> warunek)
        {
            for (int i = 0; i < 200 && !warunek(); i++)
            {
                Thread.Sleep(50);
                Application.DoEvents();
            }
            Assert.True(warunek());
        }

        static DataRow Naglowek(long id) => DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + id);

        [Fact]
        public void TwoInvoicesSentFromTheRegisterGetTheirKSeFNumbersAndOneIsVisualisedFromKSeF()
        {
            OpenFaktura("ksef_faktura");
            Assert.Empty(Konfiguracja(TalroVia.MetodaAutoryzacjiKSeF.TokenAutoryzacyjny, TokenFirmy));
            long[] ids = { Faktura("7 / 2026", "Nabywca Sp. z o.o.", "7740001454", 123m), Faktura("8 / 2026", "Nabywca Sp. z o.o.", "7740001454", 61.50m) };
            var form = Lista(typeof(BrowserDokumenty));
            try
            {
                Zaznacz(form, ids);
                var messages = Dialogs.Answer(DialogResult.Yes, () =>
                {
                    Opcja(form, "Wyślij dokument do KSeF...");
                    Czekaj(() => ids.All(id => Utils.ToInt(Naglowek(id)["STATUS_KSEF"]) == TalroVia.KSeF.StatusKSeF.Wyslany));
                });
                Assert.Equal(new[] { "Czy jesteś pewien, że chcesz wysłać zaznaczone dokumenty do KSeF?" }, messages);
                foreach (long id in ids)
                {
                    DataRow naglowek = Naglowek(id);
                    Assert.True(Utils.ToBool(naglowek["WYSLANY_DO_KSEF"]));
                    Assert.Matches("^5260250274-" + DateTime.UtcNow.ToString("yyyyMMdd") + "-[0-9A-F]{12}-[0-9A-F]{2}$", naglowek["KSEF_REFERENCE_NUMBER"].ToString());
                }
                Czekaj(() => form.Browser.DataTable.Rows.Cast<DataRow>().All(r => Utils.ToInt(r["STATUS_KSEF"]) == 200));

                // The second invoice shown from KSeF: its number and fields through the stylesheet.
                form.Browser.Id = ids[1];
                string strona = null;
                messages = Prowadz(() => Opcja(form, "Wizualizuj dokument..."), Krok<FormWebBrowser>(f =>
                {
                    strona = File.ReadAllText(new Uri(f.Address).LocalPath);
                    f.Close();
                }));
                Assert.Empty(messages);
                Assert.Contains("Numer KSeF: <b>" + Naglowek(ids[1])["KSEF_REFERENCE_NUMBER"] + "</b>", strona);
                Assert.Contains("<td>8 / 2026</td>", strona);
            }
            finally { Close(form); }
        }
    }
}
