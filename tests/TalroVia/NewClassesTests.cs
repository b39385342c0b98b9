/*
 * Checks, without a database, the rules that choice lists, constant holders and small services in
 * the Faktura, Rachunek, Ksiegowosc, KadryPlace and KSeF namespaces must keep. Choice-list tests
 * read keys through Klucze and compare them with the numbers or texts that other code stores or
 * compares. Service tests feed hand-built answers into static methods and assert on the message
 * type, the message text, a string result or a filled data row. Those answers are a white-list
 * reply, a VAT status, an invoice XML string or a JSON invoice. Each test builds its own inputs,
 * so the tests share no state and can run in any order.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Galnevex.Library;
using Xunit;
using Faktura = TalroVia.Faktura;
using KadryPlace = TalroVia.KadryPlace;
using Ksiegowosc = TalroVia.Ksiegowosc;
using Rachunek = TalroVia.Rachunek;

namespace Tests
{
    /// <summary>
    /// The rules carried by the choice lists, constant holders and services added to 004.
    /// </summary>
    public class NewClassesTests
    {
        /// <summary>
        /// Returns the keys of a choice list in list order, so tests can compare the order as well
        /// as the values.
        /// </summary>
        private static string[] Klucze(Collection<DataFieldListItem> lista)
        {
            return lista.Select(item => item.Key).ToArray();
        }

        [Fact]
        public void ProceduraMarzyIsReadAtIndexStopkaMarzaMinusOne()
        {
            // WydrukDokument prints procedura[StopkaMarza - 1]; KSeF and JPK read 1 to 4.
            Faktura.ProceduraMarzy lista = new Faktura.ProceduraMarzy();
            // The key at index stopkaMarza - 1 must equal stopkaMarza as text. For example,
            // StopkaMarza 1 reads index 0, whose key is "1", so a list shifted by one would print
            // the wrong procedure.
            for (int stopkaMarza = 1; stopkaMarza <= 4; stopkaMarza++)
                Assert.Equal(stopkaMarza.ToString(), lista[stopkaMarza - 1].Key);
            // TowaryUzywane is used as a StopkaMarza value, so it goes through the same minus-one
            // to reach its caption.
            Assert.Equal("procedura marży - towary używane", lista[Faktura.ProceduraMarzy.TowaryUzywane - 1].Value);
        }

        [Fact]
        public void RodzajCenyIsGrossForCodes7To13Only()
        {
            // The loop covers one code beyond each end of the gross range, 0 and 14, so both
            // bounds of 7 to 13 are tested.
            for (int kod = 0; kod <= 14; kod++)
            {
                // For example, code 6 expects OdNetto, 7 and 13 expect OdBrutto, and 14 expects
                // OdNetto again.
                int oczekiwany = kod >= 7 && kod <= 13 ? Faktura.WyliczanieCen.OdBrutto : Faktura.WyliczanieCen.OdNetto;
                Assert.Equal(oczekiwany, Faktura.RodzajeInwentaryzacji.RodzajCeny(kod));
            }
            // GridHistoriaObrotow treats 2 as gross.
            Assert.Equal(2, Faktura.RodzajeInwentaryzacji.RodzajCeny(Faktura.RodzajeInwentaryzacji.SredniaDostawBrutto));
        }

        [Fact]
        public void RodzajKartotekiKeysAreTheStoredBooleans()
        {
            // The keys are bool.ToString() texts with false first, so a stored boolean turned into
            // a string finds its item.
            Assert.Equal(new[] { false.ToString(), true.ToString() }, Klucze(new Faktura.RodzajKartoteki()));
        }

        [Fact]
        public void StatusKsiegowaniaHasTheValuesKsiegowanieWrites()
        {
            // 1 after posting, 2 after reversing, 0 never posted.
            Assert.Equal(new[] { "0", "1", "2" }, Klucze(new Rachunek.StatusKsiegowania()));
        }

        [Fact]
        public void WyrownanieWydrukKeysCastToStringAlignment()
        {
            // The keys are the numeric values of StringAlignment as text, in the order Near,
            // Center, Far, so a stored key can be parsed and cast straight back to
            // StringAlignment.
            Assert.Equal(new[] { ((int)StringAlignment.Near).ToString(), ((int)StringAlignment.Center).ToString(), ((int)StringAlignment.Far).ToString() }, Klucze(new Rachunek.WyrownanieWydruk()));
        }

        [Fact]
        public void SposobyWyswietlaniaHaveTheValuesThePrintoutsCompare()
        {
            // For the sale date list only the presence of -1, 0 and 2 is required, not the order.
            string[] data = Klucze(new Rachunek.SposobWyswietlaniaDatySprzedazy());
            Assert.Contains("-1", data);
            Assert.Contains("0", data);
            Assert.Contains("2", data);
            // The payment term list must hold exactly 0, -1, 1 and 2, in that order.
            Assert.Equal(new[] { "0", "-1", "1", "2" }, Klucze(new Rachunek.SposobWyswietlaniaTerminuPlatnosci()));
        }

        [Fact]
        public void Podmiot3RolaKeysAreTheSchemaRoleCodes()
        {
            // The role keys run from "1" to "10" in order.
            Assert.Equal(Enumerable.Range(1, 10).Select(i => i.ToString()).ToArray(), Klucze(new Rachunek.Podmiot3Rola()));
            Assert.Equal("Odbiorca", Rachunek.Podmiot3Rola.Nazwa(2));
            // A code outside the list, such as 0, is expected to give an empty name rather than
            // throw.
            Assert.Equal("", Rachunek.Podmiot3Rola.Nazwa(0));
        }

        [Fact]
        public void Podmiot3RolaWystawcyHoldsOnlyTheIssuerRoles()
        {
            // The issuer list keeps only roles 5, 7 and 9 of the full 1 to 10 list, and Nazwa
            // still resolves their captions.
            Assert.Equal(new[] { "5", "7", "9" }, Klucze(new Rachunek.Podmiot3RolaWystawcy()));
            Assert.Equal("Wystawca faktury", Rachunek.Podmiot3RolaWystawcy.Nazwa(5));
        }

        [Fact]
        public void DowodWplatyRodzajGivesKpForZeroAndBpForOne()
        {
            Assert.Equal(new[] { "0", "1" }, Klucze(new Rachunek.DowodWplatyRodzaj()));
        }

        [Fact]
        public void PosnetIsProtocolTwo()
        {
            // The Posnet constant and the list key must agree, so a stored key of "2" selects the
            // Posnet protocol.
            Assert.Equal(2, Rachunek.DrukarkaFiskalnaProtokol.Posnet);
            Assert.Contains("2", Klucze(new Rachunek.DrukarkaFiskalnaProtokol()));
        }

        [Fact]
        public void DecimalPlacesGiveDefinedColumnAndFieldTypes()
        {
            // The precision is added to Float0, so every offered value must land on a FloatN.
            foreach (string klucz in Klucze(new TalroVia.IloscMiejscCena()).Concat(Klucze(new TalroVia.IloscMiejscJM())))
            {
                // Each key is a decimal count such as "2", which is added to Float0.
                int miejsca = int.Parse(klucz);
                // Enum.Parse throws if no FloatN member exists. The comparison also fails if the
                // FloatN members are not consecutive after Float0. For example, "2" must give
                // Float0 + 2 == Float2.
                Assert.Equal((GridColumnType)Enum.Parse(typeof(GridColumnType), "Float" + miejsca), (GridColumnType)((int)GridColumnType.Float0 + miejsca));
                Assert.Equal((EditorFieldType)Enum.Parse(typeof(EditorFieldType), "Float" + miejsca), (EditorFieldType)((int)EditorFieldType.Float0 + miejsca));
            }
        }

        [Fact]
        public void ConstantHoldersMatchWhatTheCodeComparesThemWith()
        {
            // Each pair joins a constant with the constant it is compared against elsewhere, so
            // changing one side alone fails here.
            Assert.Equal(Ksiegowosc.RodzajNumeracjiDokumentow.Miesieczna, Ksiegowosc.Numer.MIESIECZNIE);
            Assert.Equal(Ksiegowosc.RodzajNumeracji.Kwartalna, Ksiegowosc.Numer.KWARTALNIE);
            Assert.Equal(Ksiegowosc.RodzajNumeracji.Roczna, Ksiegowosc.Numer.ROCZNIE);
            Assert.Equal(0, Ksiegowosc.RodzajZdarzenia.SpisZNatury);
            Assert.Equal(2, Ksiegowosc.RodzajZdarzenia.SpisZNaturyKoncowy);
            Assert.Equal(-1, Ksiegowosc.CompanyStatus.ERROR);
            Assert.Equal(KadryPlace.LiczenieWypowiedzeniaUmowyZlecenia.Tygodnie, KadryPlace.Okresy.Tygodnie);
            Assert.Equal(KadryPlace.LiczenieWypowiedzeniaUmowyZlecenia.Miesiace, KadryPlace.Okresy.Miesiace);
            Assert.Equal(KadryPlace.KosztUzyskania.Standardowe, KadryPlace.TKosztyUzyskaniaPrzychodu.STANDARDOWY);
            Assert.Equal(KadryPlace.RodzajPodatku.Prog1, KadryPlace.TProgPodatkowy.PODATEK_17_PROC);
            Assert.Equal(0, Faktura.Columns.Visible);
        }

        [Fact]
        public void OwnWhereSlotsAvoidTheLibrarySlots()
        {
            // Browser, GridPreview, the trees and master-detail filters use slots 12 to 15.
            foreach (int slot in new[] { Faktura.FromClause.Where, Ksiegowosc.DataSetType.Visible })
                Assert.True(slot < 12 || slot > 15);
        }

        [Fact]
        public void DataColumnsAndTablesAreTheirOwnNames()
        {
            // These constants must equal their own names because they are used directly as column
            // and table names.
            Assert.Equal("WALUTA_IDENTYFIKATOR", Faktura.DataColumns.WALUTA_IDENTYFIKATOR);
            Assert.Equal("KONTRAHENT", Faktura.DataTables.KONTRAHENT);
        }

        [Fact]
        public void NotaOdsetkowaKeysAreTheOnesTheRachunekPrintoutUses()
        {
            // Assert.Equal on strings is case-sensitive, so the configuration keys must match
            // exactly, letter case included.
            Assert.Equal("NotaOdsetkowa", Faktura.Constants.Configs.Extensions.NotaOdsetkowa);
            Assert.Equal("RodzajOdsetek", Faktura.Constants.Configs.NotaOdsetkowa.RodzajOdsetek);
            Assert.Equal("StopaProcentowa", Faktura.Constants.Configs.NotaOdsetkowa.StopaProcentowa);
            Assert.Equal("IloscDni", Faktura.Constants.Configs.NotaOdsetkowa.IloscDni);
            Assert.Equal("PodpisWierzyciela", Faktura.Constants.Configs.NotaOdsetkowa.PodpisWierzyciela);
        }

        /// <summary>
        /// Builds a white-list reply with only accountAssigned and requestId set. The request id is
        /// expected to be quoted back in the message.
        /// </summary>
        private static WhiteList OdpowiedzBialejListy(string accountAssigned)
        {
            return new WhiteList { result = new WhiteList.result1 { accountAssigned = accountAssigned, requestId = "d2n10-84df1a1" } };
        }

        [Fact]
        public void BialaListaConfirmsAnAssignedAccount()
        {
            // The answer "TAK" gives Information, and the message must carry both the assignment
            // text and the request id.
            Assert.Equal(MessageType.Information, Faktura.BialaLista.Ocena(OdpowiedzBialejListy("TAK"), "5260250274", "12 1020 1026 0000 0102 0000 0000", out string komunikat));
            Assert.Contains("jest przypisany", komunikat);
            Assert.Contains("d2n10-84df1a1", komunikat);
        }

        [Fact]
        public void BialaListaWarnsAboutAnUnassignedAccount()
        {
            // The answer "NIE" gives Warning and the text for an account that is not assigned.
            Assert.Equal(MessageType.Warning, Faktura.BialaLista.Ocena(OdpowiedzBialejListy("NIE"), "5260250274", "12 1020", out string komunikat));
            Assert.Contains("nie jest przypisany", komunikat);
        }

        [Fact]
        public void BialaListaWithoutAnAnswerIsAnError()
        {
            // REST.Get gives an empty WhiteList when the service does not answer.
            Assert.Equal(MessageType.Error, Faktura.BialaLista.Ocena(new WhiteList(), "5260250274", "12 1020", out string _));
            // A null answer must also give Error, so Ocena has to check for null before it reads
            // result.
            Assert.Equal(MessageType.Error, Faktura.BialaLista.Ocena(null, "5260250274", "12 1020", out string _));
        }

        [Fact]
        public void CzynnyPodatnikVATJudgesTheStatusCode()
        {
            // Status code "C" gives Information. Code "Z" gives Warning with its Description in
            // the message. A VerifyVAT without a code gives Error. The EU answer type VerifyVATUE
            // with a foreign number goes through the same method.
            Assert.Equal(MessageType.Information, Faktura.CzynnyPodatnikVAT.Ocena(new VerifyVAT { Code = "C", Description = "Czynny" }, "5260250274", out string czynny));
            Assert.Contains("jest czynnym podatnikiem VAT", czynny);
            Assert.Equal(MessageType.Warning, Faktura.CzynnyPodatnikVAT.Ocena(new VerifyVAT { Code = "Z", Description = "Zwolniony" }, "5260250274", out string zwolniony));
            Assert.Contains("Zwolniony", zwolniony);
            Assert.Equal(MessageType.Error, Faktura.CzynnyPodatnikVAT.Ocena(new VerifyVAT(), "5260250274", out string _));
            Assert.Equal(MessageType.Information, Faktura.CzynnyPodatnikVAT.Ocena(new VerifyVATUE { Code = "C" }, "DE123456789", out string _));
        }

        [Fact]
        public void UpoElementNamesBecomeCaptions()
        {
            // A PascalCase element name is expected to be split into lower-case words after the
            // first. An all-capital name such as NIP stays unchanged.
            Assert.Equal("Numer referencyjny", TalroVia.WydrukUPO.Podpis("NumerReferencyjny"));
            Assert.Equal("NIP", TalroVia.WydrukUPO.Podpis("NIP"));
        }

        [Fact]
        public void IncomeDataGoesLastIntoTheDeclarationRoot()
        {
            // The signature element is placed after the last child of the root, just before the
            // root's closing tag, and the trailing CRLF stays at the end.
            string deklaracja = TalroVia.WysylkaDeklaracje.DeklaracjaZPodpisemPrzychodem("<Deklaracja><Poz>1</Poz></Deklaracja>\r\n", "<podp:DaneAutoryzujace/>");
            Assert.Equal("<Deklaracja><Poz>1</Poz><podp:DaneAutoryzujace/></Deklaracja>\r\n", deklaracja);
        }

        /// <summary>
        /// A minimal variant 3 invoice. The seller NIP is written with dashes so the link test can
        /// check that they are dropped, and P_1 holds the issue date that the link reformats.
        /// </summary>
        private const string Faktura3 = "<Faktura xmlns=\"http://crd.gov.pl/wzor/2025/06/25/13775/\"><Naglowek><KodFormularza>FA</KodFormularza><WariantFormularza>3</WariantFormularza></Naglowek>"
            + "<Podmiot1><DaneIdentyfikacyjne><NIP>526-025-02-74</NIP></DaneIdentyfikacyjne></Podmiot1><Podmiot2><DaneIdentyfikacyjne><NIP>1111111111</NIP></DaneIdentyfikacyjne></Podmiot2>"
            + "<Fa><P_1>2025-03-05</P_1></Fa></Faktura>";

        [Fact]
        public void VisualisationStylesheetFollowsTheStructureVariant()
        {
            // Variant 3 and variant 2 map to different stylesheets. A root other than Faktura
            // gives an empty string.
            Assert.Equal("https://crd.gov.pl/wzor/2025/06/25/13775/styl.xsl", TalroVia.KSeF.KSeF.ArkuszWizualizacji(Faktura3));
            Assert.Equal("https://crd.gov.pl/wzor/2023/06/29/12648/styl.xsl", TalroVia.KSeF.KSeF.ArkuszWizualizacji(Faktura3.Replace("WariantFormularza>3<", "WariantFormularza>2<")));
            Assert.Equal("", TalroVia.KSeF.KSeF.ArkuszWizualizacji("<FakturaRR/>"));
        }

        [Fact]
        public void VerificationLinkUsesSellerNipIssueDateAndBase64UrlHash()
        {
            // The link uses the seller NIP without dashes and P_1 reordered from 2025-03-05 to
            // 05-03-2025. The stored hash is turned into base64url: '+' becomes '-', '/' becomes
            // '_' and the '=' padding is dropped, so "ab+c/d==" becomes "ab-c_d".
            string link = TalroVia.KSeF.KSeF.Weryfikacja(Faktura3, "5260250274-20250305-ABCDEF-12", "ab+c/d==");
            Assert.Contains("5260250274-20250305-ABCDEF-12", link);
            Assert.Contains("https://qr.ksef.mf.gov.pl/invoice/5260250274/05-03-2025/ab-c_d", link);
            // An empty KSeF number gives no link at all.
            Assert.Equal("", TalroVia.KSeF.KSeF.Weryfikacja(Faktura3, "", "ab+c/d=="));
        }

        [Fact]
        public void VerificationLinkWithoutAStoredHashHashesTheXml()
        {
            // When no hash is stored, the expected hash is SHA-256 over the UTF-8 bytes of the
            // XML, encoded as base64url in the same way.
            string hash;
            using (SHA256 sha = SHA256.Create())
                hash = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(Faktura3))).Replace('+', '-').Replace('/', '_').TrimEnd('=');
            Assert.Contains("/05-03-2025/" + hash, TalroVia.KSeF.KSeF.Weryfikacja(Faktura3, "5260250274-20250305-ABCDEF-12", ""));
        }

        [Fact]
        public void IdListsKeepOnlyNumbers()
        {
            // Parts are split on commas and trimmed, parts that are not numbers are skipped, and
            // the order is kept. A null input gives an empty sequence.
            Assert.Equal(new long[] { 12, 7 }, TalroVia.KSeF.KSeF.Identyfikatory(" 12, x,7").ToArray());
            Assert.Empty(TalroVia.KSeF.KSeF.Identyfikatory(null));
        }

        [Fact]
        public void ReceivedInvoiceIsListedAsAPurchaseFromItsSeller()
        {
            // The table has the columns, with their types, that WypelnijWiersz writes to. The date
            // columns can take DBNull.
            DataTable tabela = new DataTable("_KSEF_DOCUMENT");
            foreach (string kolumna in new[] { "KSEF_NUMBER", "INVOICE_NUMBER", "INVOICE_HASH", "IDENTIFIER_VALUE", "CONTRACTOR_IDENTIFIER", "CONTRACTOR_NAME", "CURRENCY_IDENTIFIER" })
                tabela.Columns.Add(kolumna, typeof(string));
            foreach (string kolumna in new[] { "DOCUMENT_TYPE", "ID__KSEF_DOCUMENT_TYPE" })
                tabela.Columns.Add(kolumna, typeof(int));
            foreach (string kolumna in new[] { "NET_AMOUNT", "VAT_AMOUNT", "GROSS_AMOUNT" })
                tabela.Columns.Add(kolumna, typeof(decimal));
            foreach (string kolumna in new[] { "ISSUE_DATE", "INVOICING_DATE", "ACQUISITION_DATE", "PERMANENT_STORAGE_DATE" })
                tabela.Columns.Add(kolumna, typeof(DateTime));
            tabela.Columns.Add("DOWNLOADED", typeof(bool));
            tabela.Columns.Add("PAID", typeof(bool));
            JsonNode faktura = JsonNode.Parse("{\"ksefNumber\":\"1111111111-20250305-0A1B2C-3D\",\"invoiceNumber\":\"FV/1/2025\",\"issueDate\":\"2025-03-05\","
                + "\"seller\":{\"nip\":\"1111111111\",\"name\":\"Dostawca\"},\"buyer\":{\"identifier\":{\"type\":\"Nip\",\"value\":\"5260250274\"},\"name\":\"Firma\"},"
                + "\"netAmount\":100.5,\"vatAmount\":23.12,\"grossAmount\":123.62,\"currency\":\"PLN\",\"invoiceType\":\"Vat\",\"invoiceHash\":\"aGFzaA==\"}");

            DataRow wiersz = tabela.NewRow();
            // Zakup marks a purchase: the contractor comes from the seller, and IDENTIFIER_VALUE
            // comes from the buyer's identifier.
            TalroVia.KSeF.KSeF.WypelnijWiersz(wiersz, faktura, TalroVia.KSeF.DokumentKSeFTyp.Zakup);

            Assert.Equal(TalroVia.KSeF.DokumentKSeFTyp.Zakup, wiersz["DOCUMENT_TYPE"]);
            // With invoiceType "Vat" and Zakup, the type id is expected to be 2001.
            Assert.Equal(2001, wiersz["ID__KSEF_DOCUMENT_TYPE"]);
            // BrowserDokumentyKSeF moves a row only when IDENTIFIER_VALUE is the company NIP.
            Assert.Equal("5260250274", wiersz["IDENTIFIER_VALUE"]);
            Assert.Equal("1111111111", wiersz["CONTRACTOR_IDENTIFIER"]);
            Assert.Equal("Dostawca", wiersz["CONTRACTOR_NAME"]);
            // The JSON number 123.62 must arrive as the exact decimal 123.62m.
            Assert.Equal(123.62m, wiersz["GROSS_AMOUNT"]);
            Assert.Equal(new DateTime(2025, 3, 5), wiersz["ISSUE_DATE"]);
            // The JSON has no invoicing date, so the column stays DBNull instead of taking a
            // default date.
            Assert.Equal(DBNull.Value, wiersz["INVOICING_DATE"]);
        }
    }
}
