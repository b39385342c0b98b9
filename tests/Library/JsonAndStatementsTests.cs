using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Galnevex.Library;
using Xunit;

namespace Tests
{
    public class JsonAndStatementsTests
    {
        [Fact]
        public void JsonWrittenByJSONIsReadBackByJSONParserAndJSON()
        {
            JSON json = new JSON();
            json.Open("generateToken");
            json.OpenTable("credentialsRoleList");
            json.Open();
            json.Add("roleType", "invoice_read", false);
            json.Close();
            json.CloseTable();
            json.OpenTable("permissions");
            json.AddElement("InvoiceWrite");
            json.CloseTable();
            // Quotes are escaped, and the dash and Polish letters are written as they are.
            json.Add("description", "Token \"A\" – zażółć", false);
            // Numbers and booleans are written without quotes.
            json.Add("size", 1234, false);
            json.Add("offlineMode", false, false);
            // An empty string adds no member; the expected text has no "empty".
            json.Add("empty", "", false);
            json.Close();
            string text = json.ToString();

            Assert.Equal("{\"generateToken\":{\"credentialsRoleList\":[{\"roleType\":\"invoice_read\"}],\"permissions\":[\"InvoiceWrite\"],"
                + "\"description\":\"Token \\\"A\\\" – zażółć\",\"size\":1234,\"offlineMode\":false}}", text);

            JSONParser parser = new JSONParser(text);
            // The parser finds a key at any depth, roleType inside the array included, returns
            // values as text, and returns "" for a missing key.
            Assert.Equal("invoice_read", parser["roleType"]);
            Assert.Equal("Token \"A\" – zażółć", parser["description"]);
            Assert.Equal("1234", parser["size"]);
            Assert.Equal("false", parser["offlineMode"]);
            Assert.Equal("", parser["missing"]);

            JSON reply = new JSON(new MemoryStream(Encoding.UTF8.GetBytes(text)));
            // JSON's indexer returns an array as its raw text.
            Assert.Equal("[\"InvoiceWrite\"]", reply["permissions"]);
            // A null stream gives empty values.
            Assert.Equal("", new JSON((Stream)null)["access_token"]);
        }

        class RecordingImport : BankStatements
        {
            public List<object[]> Transfers = new List<object[]>();
            public List<string> Hashes = new List<string>();

            protected override void Transfer(DateTime date, decimal amount, string identyfier, string title, string name, string shortName, string city, string address, string acount, string hash)
            {
                Transfers.Add(new object[] { date, amount, identyfier, title, name, acount });
                Hashes.Add(hash);
            }
        }

        static RecordingImport Import(string content)
        {
            string file = Path.Combine(Path.GetTempPath(), "wyciag" + Guid.NewGuid().ToString("N") + ".txt");
            // The statement file is written in code page 1250, the encoding the import reads.
            File.WriteAllText(file, content, Encoding.GetEncoding(1250));
            RecordingImport import = new RecordingImport();
            import.Import(file);
            File.Delete(file);
            return import;
        }

        [Fact]
        public void MT940PaymentsReachTransferWithSignAndStableHashes()
        {
            // In the :61: lines, C is a credit and D a debit. The two debits are identical down to
            // the :86: line.
            string mt940 =
                ":20:ST240105\r\n:25:/PL61109010140000071219812874\r\n:28C:1\r\n:60F:C240104PLN1000,00\r\n" +
                ":61:2401050105C1230,50S034NONREF//REF001\r\n:86:034~00PRZELEW~20Zapłata za FV 1/2024~30~3110501012~32Firma Zażółć Sp. z o.o.~38PL27114020040000300201355387\r\n" +
                ":61:2401050105D99,99S020NONREF\r\n:86:020~00PRZELEW~20Opłata~21abonament\r\n" +
                ":61:2401050105D99,99S020NONREF\r\n:86:020~00PRZELEW~20Opłata~21abonament\r\n" +
                ":62F:C240105PLN1030,52\r\n-\r\n";

            RecordingImport import = Import(mt940);
            List<object[]> transfers = import.Transfers;

            Assert.Equal(3, transfers.Count);
            // The text after // is the identifier. ~20 is the title, ~32 the name and ~38 the
            // account.
            Assert.Equal(new object[] { new DateTime(2024, 1, 5), 1230.50m, "REF001", "Zapłata za FV 1/2024", "Firma Zażółć Sp. z o.o.", "PL27114020040000300201355387" }, transfers[0]);
            Assert.Equal(-99.99m, transfers[1][1]);
            // A D amount turns negative, and the ~20 and ~21 parts are joined with a space.
            Assert.Equal("Opłata abonament", transfers[1][3]);
            // Two equal payments get different hashes, and the same file gives the same hashes again.
            Assert.NotEqual(import.Hashes[1], import.Hashes[2]);
            Assert.Equal(import.Hashes, Import(mt940).Hashes);
        }

        [Fact]
        public void PKOBPCsvTakesLabelledDescriptionFields()
        {
            string csv =
                "\"Data operacji\",\"Data waluty\",\"Typ transakcji\",\"Kwota\",\"Waluta\",\"Saldo po transakcji\",\"Opis transakcji\",\"\",\"\",\"\"\r\n" +
                "\"2024-02-01\",\"2024-02-01\",\"Przelew na rachunek\",\"+250.00\",\"PLN\",\"1250.00\",\"Rachunek nadawcy : 27 1140 2004 0000 3002 0135 5387\",\"Nazwa nadawcy : Jan Kowalski\",\"Adres nadawcy : Długa 1 Kraków\",\"Tytuł : FV 2/2024\"\r\n";

            List<object[]> transfers = Import(csv).Transfers;

            Assert.Single(transfers);
            // The labels before " : " are stripped and "+250.00" is positive. The CSV has no
            // reference, so the identifier is empty.
            Assert.Equal(new object[] { new DateTime(2024, 2, 1), 250.00m, "", "FV 2/2024", "Jan Kowalski", "27 1140 2004 0000 3002 0135 5387" }, transfers[0]);
        }
    }
}
