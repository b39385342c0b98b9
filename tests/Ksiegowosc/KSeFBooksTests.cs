using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.KSeF;
using TalroVia.Ksiegowosc;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The Ksiegowosc program: the company's invoices in KSeF (the stand-in, started by the tests) downloaded
    /// into the books with the token of Konfiguracja ▸ KSeF, one shown from its book entry, one settled in the KSeF window.
    /// </summary>
    public class KSeFBooksTests : IDisposable
    {
        public void Dispose() => OutsideServices.Stop();

        const string Brak = "5260250274-20260105-000000000000-00";

        static DataRow Pobrana(string numer) => DataBase.TopSelect("*", "_KSEF_DOCUMENT", DataFunctions.WhereEquals("INVOICE_NUMBER", numer));

        /// <summary>Konfiguracja ▸ KSeF through its form: the token typed in (its change noticed), then each step saved.</summary>
        static System.Collections.Generic.List<string> Token(params string[] tokeny)
        {
            var konfiguracja = new ConfigurationKsiegowosc();
            return Formularz(() => Controller.Update(konfiguracja, 0), tokeny.Select(t => (Action)(() =>
            {
                konfiguracja["KSeF.AuthorizationMethod"].Value = TalroVia.MetodaAutoryzacjiKSeF.TokenAutoryzacyjny;
                konfiguracja["KSeF.Token2"].Value = t;
            })).ToArray());
        }

        [Fact]
        public void TheBookDownloadsTheCompanysSalesAndPurchasesAndShowsAnEntrysInvoiceFromKSeF()
        {
            KSeFTests.StandIn();
            KSeFTests.WyslijJako("7740001454", KSeFTests.TokenNabywcy, KSeFTests.FakturaXml("7740001454", "5260250274", "FZ 15/2026"));
            KSeFTests.WyslijJako("5260250274", KSeFTests.TokenFirmy, KSeFTests.FakturaXml("5260250274", "7740001454", "FV 3/2026"));
            // The list asks for the invoices stored up to now, given to the second.
            System.Threading.Thread.Sleep(1000);
            BookTests.Open("ks8_ksef");
            // The token's key alone is refused by the program; the whole token is saved.
            Assert.Equal(new[] { "Nieprawidłowy format tokena autoryzacyjnego." }, Token(KSeFTests.TokenFirmy.Substring(52), KSeFTests.TokenFirmy));
            var ksiega = Forms.Lista(typeof(BrowserKsiega));
            FormBrowser okno = null;
            try
            {
                Assert.Equal(new[] { "Czy pobrać dokumenty z Krajowego Systemu e-Faktur?" }, Dialogs.Answer(DialogResult.Yes, () =>
                {
                    KSeFTests.Opcja(ksiega, "Pobierz KSeF");
                    KSeFTests.Czekaj(() => Settings.Exists("KSeF", "LastUpdate") && !TalroVia.KSeF.KSeF.Przetwarzanie);
                }));
                DataRow sprzedaz = Pobrana("FV 3/2026"), zakup = Pobrana("FZ 15/2026");
                Assert.Equal(new object[] { DokumentKSeFTyp.Sprzedaz, 1001L, "7740001454", 260m, 50.80m, 310.80m, new DateTime(2026, 1, 5) },
                    new[] { sprzedaz["DOCUMENT_TYPE"], sprzedaz["ID__KSEF_DOCUMENT_TYPE"], sprzedaz["CONTRACTOR_IDENTIFIER"], sprzedaz["NET_AMOUNT"], sprzedaz["VAT_AMOUNT"], sprzedaz["GROSS_AMOUNT"], sprzedaz["ISSUE_DATE"] });
                Assert.Equal(new object[] { DokumentKSeFTyp.Zakup, 2001L, "7740001454", "Dostawca Sp. z o.o.", "5260250274", 310.80m },
                    new[] { zakup["DOCUMENT_TYPE"], zakup["ID__KSEF_DOCUMENT_TYPE"], zakup["CONTRACTOR_IDENTIFIER"], zakup["CONTRACTOR_NAME"], zakup["IDENTIFIER_VALUE"], zakup["GROSS_AMOUNT"] });

                // The sale booked as income with its KSeF number, and its invoice shown from the entry: downloaded and kept.
                var data = new DateTime(2025, 3, 10);
                Assert.Empty(Prowadz(() => BookTests.Dodaj(ksiega.Browser), BookTests.Wybierz(1), BookTests.Zapisz(("DATA", data), ("DATA_UJECIA", data), ("NUMER", "FV 3/2026"),
                    ("KSEF", sprzedaz["KSEF_NUMBER"]), ("FIRMA", "Nabywca Sp. z o.o."), ("ADRES", "Płock, Długa 5"), ("OPIS", "Sprzedaż towarów"), ("SPRZEDAZ", 260m))));
                ksiega.Browser.Id = Utils.ToLong(DataBase.SimpleSelect("ID_KSIEGA", "KSIEGA", DataFunctions.WhereEquals("NUMER", "FV 3/2026")));
                string strona = null;
                Assert.Empty(Prowadz(() => KSeFTests.Opcja(ksiega, "Podgląd KSeF"), Krok<FormWebBrowser>(f => { strona = File.ReadAllText(new Uri(f.Address).LocalPath); f.Close(); })));
                Assert.Contains("Numer KSeF: <b>" + sprzedaz["KSEF_NUMBER"] + "</b>", strona);
                Assert.Contains("<td>FV 3/2026</td>", strona);
                Assert.True(Utils.ToBool(Pobrana("FV 3/2026")["DOWNLOADED"]));
                Assert.Contains("<P_2>FV 3/2026</P_2>", Pobrana("FV 3/2026")["XML"].ToString());

                // The KSeF window of the books (logged in, no documents to transfer into): the purchase settled on the list.
                okno = Forms.Lista(typeof(BrowserDokumentyKSeF));
                Assert.Null(BookTests.Opcja(okno.Browser, "Przenieś"));
                okno.Browser.Id = Utils.ToLong(zakup["ID__KSEF_DOCUMENT"]);
                Assert.Empty(Prowadz(() => KSeFTests.Opcja(okno, "Rozlicz"), BookTests.Zapisz(("PAID", true))));
                Assert.True(Utils.ToBool(Pobrana("FZ 15/2026")["PAID"]));
            }
            finally { KSeFTests.Close(okno == null ? new[] { ksiega } : new[] { okno, ksiega }); }
        }

        [Fact]
        public void AChangedTokenEndsTheStoredSessionSoAWrongOneIsAnsweredByTheKSeFState()
        {
            KSeFTests.StandIn();
            KsiegowoscDb.Open("ks8_ksef_token");
            try
            {
                Assert.Empty(Token(KSeFTests.TokenFirmy));
                Assert.Equal("", TalroVia.KSeF.KSeF.PobierzFakture(Brak));
                Assert.Equal("Gotowy", TalroVia.KSeF.KSeF.Status);
                Assert.NotEqual("", Settings.ReadString("KSeF", "RefreshToken", ""));

                // A token mistyped in its last character: the session of the old one is dropped, and the next start is refused.
                Assert.Empty(Token(KSeFTests.TokenFirmy.Substring(0, 115) + "8"));
                Assert.Equal("", Settings.ReadString("KSeF", "RefreshToken", ""));
                KSeFTests.Restart();
                Assert.Equal("", TalroVia.KSeF.KSeF.PobierzFakture(Brak));
                Assert.Equal("Błąd autoryzacji", TalroVia.KSeF.KSeF.Status);
            }
            finally { KSeFTests.Close(); }
        }
    }
}
