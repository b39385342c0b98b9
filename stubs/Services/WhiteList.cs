// Stand-in for the Ministry of Finance's white list of VAT payers (wl-api.mf.gov.pl), which Galnevex.Library.REST
// asks: the subject of a NIP on a date, with its VAT status and accounts (api/search/nip/{nip}?date=), and whether an
// account belongs to a NIP (api/check/nip/{nip}/bank-account/{account}). It answers from the made-up register in
// Data/firmy.json (statuses by date, accounts); none of it is the real service.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;

namespace Services
{
    public class WhiteList : Party
    {
        static int requests;

        public override string[] Hosts => new[] { "wl-api.mf.gov.pl" };

        public override void Serve(Call call)
        {
            string[] parts = call.Path.Trim('/').Split('/');
            bool search = parts.Length == 4 && parts[0] == "api" && parts[1] == "search" && parts[2] == "nip";
            bool check = parts.Length == 6 && parts[0] == "api" && parts[1] == "check" && parts[2] == "nip" && parts[4] == "bank-account";
            if (!search && !check)
            {
                call.Answer(404, "text/plain", "Unknown service " + call.Path);
                return;
            }
            string nip = parts[3];
            string error = NipError(nip);
            DateTime date = DateTime.Today;
            // The check without a date is of today; the search must name its day.
            if (error == null && (search || call.Query["date"] != null))
            {
                if (string.IsNullOrEmpty(call.Query["date"]))
                    error = "WL-101 Pole 'data' nie może być puste.";
                else if (!DateTime.TryParseExact(call.Query["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    error = "WL-102 Pole 'data' ma nieprawidłowy format.";
                else if (date > DateTime.Today)
                    error = "WL-103 Data nie może być datą przyszłą.";
            }
            if (error != null)
            {
                call.Json(new JsonObject { ["code"] = error.Substring(0, 6), ["message"] = error.Substring(7) }.ToJsonString(Register.Json), 400);
                return;
            }

            JsonObject company = Register.Companies().FirstOrDefault(c => (string)c["NIP"] == nip);
            string status = company == null ? null : Register.VatStatus(company, date);
            JsonArray accounts = new JsonArray();
            if (status == "Czynny" || status == "Zwolniony")
                foreach (JsonNode account in company["Konta"].AsArray())
                    accounts.Add(JsonValue.Create((string)account));
            JsonObject result = new JsonObject();
            if (search)
            {
                // The subject here carries fewer fields than the Ministry's register returns (no
                // pesel, residenceAddress, representatives, authorizedClerks, partners, denial or
                // restoration dates and bases), and hasVirtualAccounts is always false, where the
                // real service reports whether the subject has virtual accounts.
                result["subject"] = status == null ? null : new JsonObject
                {
                    ["name"] = ((string)company["Nazwa"]).ToUpper(new CultureInfo("pl-PL")),
                    ["nip"] = nip,
                    ["statusVat"] = status,
                    ["regon"] = (string)company["REGON"],
                    ["krs"] = (string)company["KRS"] == "" ? null : (string)company["KRS"],
                    ["workingAddress"] = (Register.Street(company) + ", " + (string)company["KodPocztowy"] + " " + (string)company["Miejscowosc"]).ToUpper(new CultureInfo("pl-PL")),
                    ["registrationLegalDate"] = (string)company["VAT"][0]["Od"],
                    ["removalDate"] = status == "Niezarejestrowany" ? (string)company["VAT"].AsArray().Last()["Od"] : null,
                    ["accountNumbers"] = accounts,
                    ["hasVirtualAccounts"] = false
                };
            }
            else
            {
                string account = new string(parts[5].Where(char.IsDigit).ToArray());
                result["accountAssigned"] = accounts.Any(a => (string)a == account) ? "TAK" : "NIE";
            }
            result["requestDateTime"] = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            result["requestId"] = Convert.ToString(Interlocked.Increment(ref requests) + 36000, 16) + "-" + DateTime.Now.ToString("HHmmssfff");
            call.Json(new JsonObject { ["result"] = result }.ToJsonString(Register.Json));
        }

        /// <summary>What the register says of a NIP of the wrong form, null for a right one.</summary>
        static string NipError(string nip)
        {
            if (nip.Length != 10)
                return "WL-113 Pole 'NIP' ma nieprawidłową długość. Wymagane 10 znaków.";
            if (!nip.All(char.IsDigit))
                return "WL-114 Pole 'NIP' zawiera niedozwolone znaki. Wymagane tylko cyfry.";
            int sum = 0;
            int[] weights = { 6, 5, 7, 2, 3, 4, 5, 6, 7 };
            for (int i = 0; i < 9; i++)
                sum += weights[i] * (nip[i] - '0');
            return sum % 11 == nip[9] - '0' ? null : "WL-115 Nieprawidłowy NIP.";
        }
    }
}
