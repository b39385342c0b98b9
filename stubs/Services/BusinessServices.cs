// Stand-in for the vendor's business services (www.business-services.example/webservices), which Galnevex.Library.REST
// asks: a company by NIP or REGON (regon), a postcode (postcode), the bank of an account (iban), an EU VAT number
// (vatue) and the internet check (netcheck). Each answer is computed from the request and the made-up register in
// Data/ (firmy.json, kody-pocztowe.csv, banki.csv, vies.csv); none of it is the real service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Services
{
    public class BusinessServices : Party
    {
        public override string[] Hosts => new[] { "www.business-services.example" };

        public override void Serve(Call call)
        {
            switch (call.Path)
            {
                case "/webservices/regon": call.Json(Company(Digits(call.Query["NIP"])).ToJsonString(Register.Json)); break;
                case "/webservices/postcode": call.Json(PostCode(call.Query["code"]).ToJsonString(Register.Json)); break;
                case "/webservices/iban": call.Json(Iban(call.Query["iban"]).ToJsonString(Register.Json)); break;
                case "/webservices/vatue": call.Json(VatUE(call.Query["nip"]).ToJsonString(Register.Json)); break;
                case "/webservices/netcheck":
                    bool number = int.TryParse(call.Query["response"], out int response);
                    call.Json(new JsonObject { ["Status"] = number ? 1 : 0, ["Response"] = response }.ToJsonString());
                    break;
                default: call.Answer(404, "text/plain", "Unknown service " + call.Path); break;
            }
        }

        static string Digits(string text) => new string((text ?? "").Where(char.IsDigit).ToArray());

        /// <summary>The Company contract of REST: Status 0 for a company of the register (by NIP or REGON), -1 for none.</summary>
        static JsonObject Company(string id)
        {
            JsonObject company = Register.Companies().FirstOrDefault(c => (string)c["NIP"] == id || (string)c["REGON"] == id);
            if (company == null || id == "")
                return new JsonObject { ["Status"] = -1 };
            string code = (string)company["KodPocztowy"];
            string[] place = Register.Rows("kody-pocztowe.csv").FirstOrDefault(r => r[0] == code) ?? new string[6];
            return new JsonObject
            {
                ["Status"] = 0,
                ["OsobaPrawna"] = (bool)company["OsobaPrawna"],
                ["NIP"] = (string)company["NIP"],
                ["REGON"] = (string)company["REGON"],
                ["KRS"] = (string)company["KRS"],
                ["Nazwa"] = (string)company["Nazwa"],
                ["Adres"] = Register.Street(company),
                ["Ulica"] = (string)company["Ulica"],
                ["Budynek"] = (string)company["Budynek"],
                ["Lokal"] = (string)company["Lokal"],
                ["KodPocztowy"] = code,
                ["Poczta"] = place[1] ?? "",
                ["Miejscowosc"] = (string)company["Miejscowosc"],
                ["Powiat"] = place[4] ?? "",
                ["Gmina"] = place[5] ?? "",
                ["Wojewodztwo"] = place[3] ?? "",
                ["Telefon1"] = (string)company["Telefon"],
                ["Email"] = (string)company["Email"],
                ["www"] = (string)company["www"],
                ["PodatnikVAT"] = Register.VatStatus(company, DateTime.Today) == "Czynny"
            };
        }

        /// <summary>The PostCode contract: the first place of the code (NN-NNN, with or without the dash), Status -1 for none.</summary>
        static JsonObject PostCode(string code)
        {
            string digits = Digits(code);
            string[] row = digits.Length == 5 ? Register.Rows("kody-pocztowe.csv").FirstOrDefault(r => r[0] == digits.Insert(2, "-")) : null;
            if (row == null)
                return new JsonObject { ["Status"] = -1 };
            return new JsonObject { ["Status"] = 0, ["Code"] = row[0], ["City"] = row[1], ["Street"] = row[2], ["Voivodeship"] = row[3], ["County"] = row[4], ["Community"] = row[5] };
        }

        /// <summary>
        /// The IBAN contract: a Polish account (26 digits, with or without "PL") whose check digits are right gives the
        /// bank of its digits 3-6 from banki.csv; a wrong or unknown account gives Status -1.
        /// </summary>
        static JsonObject Iban(string iban)
        {
            string account = new string((iban ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            if (account.StartsWith("PL"))
                account = account.Substring(2);
            string[] bank = Register.ValidAccount(account) ? Register.Rows("banki.csv").FirstOrDefault(r => r[0] == account.Substring(2, 4)) : null;
            if (bank == null)
                return new JsonObject { ["Status"] = -1 };
            return new JsonObject { ["Status"] = 0, ["Bank"] = bank[1], ["SWIFT"] = bank[2] };
        }

        /// <summary>
        /// The VerifyVATUE contract: Code "C" for a number registered for EU trade (Polish ones: companies of the register
        /// with VatUE, others: vies.csv), "N" with the reason for one that is not, "" for a number of no EU form.
        /// </summary>
        static JsonObject VatUE(string nip)
        {
            string number = new string((nip ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            if (number.Length < 4 || !char.IsLetter(number[0]) || !char.IsLetter(number[1]))
                return new JsonObject { ["Code"] = "", ["Description"] = "Nieprawidłowy numer VAT UE" };
            bool? active = null;
            if (number.StartsWith("PL"))
            {
                JsonObject company = Register.Companies().FirstOrDefault(c => "PL" + (string)c["NIP"] == number);
                if (company != null)
                    active = (bool)company["VatUE"] && Register.VatStatus(company, DateTime.Today) == "Czynny";
            }
            else
            {
                string[] row = Register.Rows("vies.csv").FirstOrDefault(r => r[0] == number);
                if (row != null)
                    active = row[2] == "1";
            }
            if (active == true)
                return new JsonObject { ["Code"] = "C", ["Description"] = "Zarejestrowany" };
            return new JsonObject { ["Code"] = "N", ["Description"] = active == null ? "Brak w rejestrze VIES" : "Nieaktywny" };
        }
    }

    /// <summary>The made-up register in Data/ that the business services and the white list share.</summary>
    static class Register
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static List<JsonObject> Companies() =>
            JsonNode.Parse(File.ReadAllText(Path.Combine(Server.DataFolder, "firmy.json"))).AsArray().Select(c => c.AsObject()).ToList();

        /// <summary>The rows of a data file split at ';', without its blank and "#" lines.</summary>
        public static List<string[]> Rows(string fileName) =>
            File.ReadAllLines(Path.Combine(Server.DataFolder, fileName)).Where(l => l.Trim() != "" && !l.StartsWith("#")).Select(l => l.Split(';')).ToList();

        /// <summary>The company's street, building and flat, e.g. "Długa 5/3".</summary>
        public static string Street(JsonObject company) =>
            (string)company["Ulica"] + " " + (string)company["Budynek"] + ((string)company["Lokal"] != "" ? "/" + (string)company["Lokal"] : "");

        /// <summary>The VAT status of the company on the date: the last one that started on or before it, null before the first.</summary>
        public static string VatStatus(JsonObject company, DateTime date) =>
            company["VAT"].AsArray().Where(s => DateTime.Parse((string)s["Od"]) <= date).Select(s => (string)s["Status"]).LastOrDefault();

        /// <summary>A Polish account number (26 digits) whose check digits are right (ISO 13616, "PL" as 2521).</summary>
        public static bool ValidAccount(string account) =>
            account.Length == 26 && account.All(char.IsDigit) && (account.Substring(2) + "2521" + account.Substring(0, 2)).Aggregate(0, (rest, digit) => (rest * 10 + digit - '0') % 97) == 1;
    }
}
