using System;
using System.Data;
using Galnevex.Library;
using TalroVia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The KadryPlace program: a PIT-4R and an employee's PIT-11 made in "E-deklaracje" sent with "Wyślij"
    /// (EditorAutoryzacjaDokumentu, WysylkaDeklaracje, the gateway's SOAP client) to the stand-in of the e-Deklaracje
    /// gateway (stubs/Services/EDeklaracje.cs), unsigned with the income data and signed, their status refreshed with
    /// "Odśwież" (BrowserEdeklaracje) and the UPO printed.
    /// </summary>
    public class DeclarationSendingTests : IDisposable
    {
        public void Dispose() => OutsideServices.Stop();

        static (int Status, string Reference, string Upo) Stan(long id)
        {
            DataRow row = JpkSendingTests.Rejestr(id);
            return (Utils.ToInt(row["STATUS"]), row["REFERENCE_NUMBER"].ToString(), row["UPO"].ToString());
        }

        [Fact]
        public void APit4RSentWithIncomeDataAndASignedPit11GetTheirUposOnTheSecondRefreshAndTheUpoIsPrinted()
        {
            OutsideServices.Start();
            KadryDeklaracje.Firma("kp6_send");
            try
            {
                DeclarationPitTests.Platnik();
                long pit4r = DeclarationPitTests.Formularz(KodFormularza.PIT_4R_13, "").Id;
                long pit11 = DeclarationPitTests.Formularz(KodFormularza.PIT_11_29, "Kowalski", ("#Wojewodztwo", "mazowieckie"), ("#Powiat", "Warszawa"), ("#Gmina", "Warszawa")).Id;
                BrowserEdeklaracje lista = new BrowserEdeklaracje();
                lista.Open();

                // The income data are asked for; without them the program says so and sends nothing.
                Assert.Equal(new[] { "Pole \"Nazwisko\" jest wymagane." }, JpkSendingTests.Wyslij(lista, pit4r, MetodaAutoryzacjiJPK.PrzychodPodatnika, e => { }));
                Assert.Equal("", Stan(pit4r).Reference);

                Assert.Empty(JpkSendingTests.Wyslij(lista, pit4r, MetodaAutoryzacjiJPK.PrzychodPodatnika, e => Forms.Wpisz(e,
                    ("NAZWISKO", "Zielińska"), ("IMIE", "Ewa"), ("NIP", "5260250274"), ("DATA_URODZENIA", new DateTime(1970, 2, 3)), ("PRZYCHOD", 84000m))));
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

                string wydruk = JpkSendingTests.Upo(lista, pit11);
                Assert.Contains("PIT-11 (29) za 2025", wydruk);
                Assert.Contains("Numer referencyjny " + Stan(pit11).Reference, wydruk);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
