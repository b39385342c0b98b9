using System;
using System.Data;
using Galnevex.Library;
using TalroVia;
using TalroVia.Faktura;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Job K7's sending, up to where it runs without the KadryPlace program: declarations of the register sent from
    /// "E-deklaracje" with "Wyślij" (EditorAutoryzacjaDokumentu, WysylkaDeklaracje, the gateway's SOAP client) to the
    /// stand-in of the e-Deklaracje gateway (stubs/Services/EDeklaracje.cs), their status refreshed with "Odśwież"
    /// (BrowserEdeklaracje) and the UPO printed. The register is the Faktura database's, the declarations' XML is
    /// written here as the KadryPlace forms write it.
    /// </summary>
    public class EDeklaracjeSendingTests : IDisposable
    {
        public void Dispose() => OutsideServices.Stop();

        const string Naglowek = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";

        /// <summary>PIT-4R of a payer who is a natural person, for 2025.</summary>
        const string Pit4R = Naglowek + "<Deklaracja xmlns=\"http://crd.gov.pl/wzor/2023/11/07/12978/\" xmlns:etd=\"http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/\">\r\n" +
            "<Naglowek><KodFormularza kodSystemowy=\"PIT-4R (13)\" kodPodatku=\"PIT\" rodzajZobowiazania=\"P\" wersjaSchemy=\"1-0E\">PIT-4R</KodFormularza>" +
            "<WariantFormularza>13</WariantFormularza><CelZlozenia poz=\"P_6\">1</CelZlozenia><Rok>2025</Rok><KodUrzedu>1471</KodUrzedu></Naglowek>\r\n" +
            "<Podmiot1 rola=\"Płatnik\"><OsobaFizyczna><etd:NIP>5260250274</etd:NIP><etd:ImiePierwsze>JAN</etd:ImiePierwsze><etd:Nazwisko>KOWALSKI</etd:Nazwisko>" +
            "<etd:DataUrodzenia>1980-05-01</etd:DataUrodzenia></OsobaFizyczna></Podmiot1>\r\n<PozycjeSzczegolowe><P_8>1200</P_8></PozycjeSzczegolowe><Pouczenia>1</Pouczenia></Deklaracja>";

        /// <summary>PIT-11 of an employee, from a payer that is a company, for 2025.</summary>
        const string Pit11 = Naglowek + "<Deklaracja xmlns=\"http://crd.gov.pl/wzor/2024/12/05/13694/\" xmlns:etd=\"http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/\">\r\n" +
            "<Naglowek><KodFormularza kodSystemowy=\"PIT-11 (29)\" kodPodatku=\"PIT\" rodzajZobowiazania=\"P\" wersjaSchemy=\"1-0E\">PIT-11</KodFormularza>" +
            "<WariantFormularza>29</WariantFormularza><CelZlozenia poz=\"P_7\">1</CelZlozenia><Rok>2025</Rok><KodUrzedu>1471</KodUrzedu></Naglowek>\r\n" +
            "<Podmiot1 rola=\"Płatnik\"><OsobaNiefizyczna><NIP>5260250274</NIP><PelnaNazwa>Firma Testowa</PelnaNazwa></OsobaNiefizyczna></Podmiot1>\r\n" +
            "<Podmiot2 rola=\"Podatnik\"><OsobaFizyczna><etd:PESEL>80050112345</etd:PESEL><etd:ImiePierwsze>ANNA</etd:ImiePierwsze><etd:Nazwisko>NOWAK</etd:Nazwisko></OsobaFizyczna></Podmiot2>\r\n" +
            "<PozycjeSzczegolowe><P_29>60000</P_29></PozycjeSzczegolowe><Pouczenia>1</Pouczenia></Deklaracja>";

        static long Deklaracja(int kod, string xml)
        {
            return Utils.ToLong(DataBase.Insert("_JPK_REGISTER", r =>
            {
                r["XML"] = xml;
                r["FORM_CODE"] = kod;
                r["DOCUMENT_TYPE"] = KodFormularza.TypDokumentu(kod);
                r["DATE_CREATE"] = Utils.ToDateTimeString(DateTime.Now);
                r["PERIOD"] = "2025";
                r["PURPOSE_SUBMITTING"] = 1;
            })["ID__JPK_REGISTER"]);
        }

        static (int Status, string Reference, string Upo) Stan(long id)
        {
            DataRow row = JpkSendingTests.Rejestr(id);
            return (Utils.ToInt(row["STATUS"]), row["REFERENCE_NUMBER"].ToString(), row["UPO"].ToString());
        }

        [Fact]
        public void DeclarationsSentWithIncomeDataAndSignedGetTheirUposOnTheSecondRefreshAndTheUpoIsPrinted()
        {
            OutsideServices.Start();
            FakturaDb.Open("jpk_edeklaracje", Aplikacja.FakturaVAT);
            License.Initialize();
            try
            {
                long pit4r = Deklaracja(KodFormularza.PIT_4R_13, Pit4R);
                long pit11 = Deklaracja(KodFormularza.PIT_11_29, Pit11);
                BrowserEdeklaracje lista = new BrowserEdeklaracje();
                lista.Open();

                // The income data are asked for; without them the program says so and sends nothing.
                Assert.Equal(new[] { "Pole \"Nazwisko\" jest wymagane." }, JpkSendingTests.Wyslij(lista, pit4r, MetodaAutoryzacjiJPK.PrzychodPodatnika, e => { }));
                Assert.Equal("", Stan(pit4r).Reference);

                Assert.Empty(JpkSendingTests.Wyslij(lista, pit4r, MetodaAutoryzacjiJPK.PrzychodPodatnika, e => Forms.Wpisz(e,
                    ("NAZWISKO", "Kowalski"), ("IMIE", "Jan"), ("NIP", "5260250274"), ("DATA_URODZENIA", new DateTime(1980, 5, 1)), ("PRZYCHOD", 84000m))));
                Assert.Empty(JpkSendingTests.Wyslij(lista, pit11, MetodaAutoryzacjiJPK.PodpisKwalifikowany, e => e["CERTYFIKAT"].Value = JpkSendingTests.Certyfikat()));
                foreach (long id in new[] { pit4r, pit11 })
                    Assert.Equal(302, Stan(id).Status);

                JpkSendingTests.Kliknij(lista, "Odśwież");
                Assert.Equal((301, 301), (Stan(pit4r).Status, Stan(pit11).Status));
                JpkSendingTests.Kliknij(lista, "Odśwież");
                foreach (var (id, formularz) in new[] { (pit4r, "PIT-4R"), (pit11, "PIT-11") })
                {
                    var stan = Stan(id);
                    Assert.Equal(200, stan.Status);
                    Assert.Contains("<NumerReferencyjny>" + stan.Reference + "</NumerReferencyjny>", stan.Upo);
                    Assert.Contains(">" + formularz + "</KodFormularza>", stan.Upo);
                }

                string wydruk = JpkSendingTests.Upo(lista, pit4r);
                Assert.Contains("PIT-4R (13) za 2025", wydruk);
                Assert.Contains("Numer referencyjny " + Stan(pit4r).Reference, wydruk);
            }
            finally
            {
                Settings.Close();
                DataBase.Close();
            }
        }
    }
}
