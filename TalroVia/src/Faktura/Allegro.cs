/*
 * Imports Allegro orders into the local ALLEGRO and ALLEGRO_POZYCJA tables and turns chosen
 * imported orders into sales or warehouse documents. Everything is static, so the status text,
 * icon name, busy flag, access token and exchange-rate cache are shared by every caller, and the
 * UI reads them through the properties at the end. PobierzAukcje first gets a bearer token: it
 * reuses the stored one if a test request succeeds, and otherwise runs the OAuth
 * authorization-code flow with PKCE through a local HttpListener. It then pages through checkout
 * forms 100 at a time. UtworzDokumenty later reads those rows and, inside one database
 * transaction, builds a document header and lines for each order, then writes the new header id
 * back to the order. UstawStan is the single place that changes the shared state and notifies the
 * ZmianaStanu callback.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.IO;
using System.Data;
using System.Security.Cryptography;
using System.Threading;
using System.Text.Json;
using System.Text.Json.Nodes;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Both public operations hand their work to Controller.Thread and report results only through
    /// Controller dialogs and the status callback. They return no values.
    /// </summary>
    public class Allegro
    {
        #region "Zmienne statyczne"
        /// <summary>
        /// Status text shown to the user. Only UstawStan changes it, and it keeps its initial value
        /// until the first UstawStan call.
        /// </summary>
        private static string status = "Niepołączony";
        /// <summary>
        /// Icon file name exposed through Ikona. UstawStan never touches it. It is switched to the
        /// connected icon before each page request and back when a page request fails.
        /// </summary>
        private static string ikona = "disconnect.png";
        /// <summary>
        /// True while a background operation is reporting progress. Set only through UstawStan.
        /// </summary>
        private static bool przetwarzanie = false;
        /// <summary>
        /// Sent as client_id in both the authorize URL and the token request, which must carry the
        /// same value.
        /// </summary>
        private static string clientId = "YOUR_ALLEGRO_CLIENT_ID";
        /// <summary>
        /// Serves both as the HttpListener prefix and as redirect_uri. HttpListener requires
        /// prefixes to end with '/'. The token request must repeat the exact redirect_uri used in
        /// the authorize URL, so both requests escape this same string.
        /// </summary>
        private static string redirectUri = "http://localhost:8048/callback/";
        /// <summary>
        /// Single parameterless callback. The ZmianaStanu setter replaces it rather than adding to
        /// it, so only the last subscriber is notified.
        /// </summary>
        private static EventDelegate zmianaStanu;
        /// <summary>
        /// Bearer token kept for the life of the process. It is null or empty until it is loaded
        /// from settings or obtained by authorization. UtworzDokumenty uses it only to choose its
        /// final status text.
        /// </summary>
        private static string token;
        /// <summary>
        /// Exchange-rate table cached between documents in one UtworzDokumenty run. It is reset to
        /// null at the start of each run, and it is valid only for the date in ostatniKurs.
        /// </summary>
        private static ExchangeRatesTableA exchangeRatesTableA;
        /// <summary>
        /// Issue date (date part only) for which exchangeRatesTableA was fetched. A document with a
        /// different date triggers a new fetch.
        /// </summary>
        private static DateTime ostatniKurs;
        #endregion
        #region "Zmienne prywatne"
        #endregion
        #region "Właściwości prywatne"
        /// <summary>
        /// The status argument is used only when przetwarzanie is true. A call with false always
        /// sets "Połączony", whatever text is passed. Both fields are assigned before the callback
        /// runs, so a listener reading Status and Przetwarzanie sees the new pair.
        /// </summary>
        private static void UstawStan(bool przetwarzanie, string status = "")
        {
            Allegro.przetwarzanie = przetwarzanie;

            if (przetwarzanie)
            {
                Allegro.status = status;
            }
            else
            {
                Allegro.status = "Połączony";
            }

            if (zmianaStanu != null)
            {
                zmianaStanu();
            }
        }

        /// <summary>
        /// Built on every call from the current program version and passed to every Internet.Get
        /// and Internet.Post in this class.
        /// </summary>
        private static string UserAgent()
        {
            return "TalroVia-Sprzedaz-i-Magazyn/" + Utils.Version.ToString() + " (+https://www.talrovia.pl/sprzedaz-i-magazyn)";
        }
        #endregion
        #region "Metody prywatne"
        /// <summary>
        /// Creates the PKCE pair. The verifier is the base64url form of 32 bytes from a
        /// cryptographic RNG. The challenge is the base64url form of the SHA-256 hash of the
        /// verifier, as code_challenge_method=S256 expects. ASCII encoding is enough because
        /// base64url output contains only ASCII characters. The caller must keep the verifier for
        /// the token exchange and send only the challenge in the browser URL.
        /// </summary>
        private static void GenerujPKCE(out string verifier, out string challenge)
        {
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[32];
                rng.GetBytes(bytes);
                verifier = Utils.Base64UrlEncode(bytes);
            }

            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.ASCII.GetBytes(verifier));
                challenge = Utils.Base64UrlEncode(hash);
            }
        }

        /// <summary>
        /// Returns the amount object for the order, which callers read for "amount" and "currency".
        /// It prefers summary.totalToPay and falls back to payment.paidAmount, which may itself be
        /// missing. If neither summary nor payment exists, it returns null. Example: a form without
        /// summary but with payment.paidAmount {amount "10.00", currency "PLN"} yields that
        /// paidAmount node.
        /// </summary>
        private static JsonNode? PobierzWartoscZamowienia(JsonNode checkoutForm)
        {
            JsonNode summary = checkoutForm["summary"];
            if (summary != null)
            {
                JsonNode totalToPay = summary["totalToPay"];
                if (totalToPay != null)
                {
                    return totalToPay;
                }
            }

            JsonNode payment = checkoutForm["payment"];
            if (payment != null)
            {
                return payment["paidAmount"];
            }

            return null;
        }

        /// <summary>
        /// Returns the currency text of an amount object, or an empty string when the node or its
        /// currency is missing. Callers treat the empty string as "not found" and move on to the
        /// next source.
        /// </summary>
        private static string WalutaZKwoty(JsonNode kwota)
        {
            if (kwota != null && kwota["currency"] != null)
            {
                return kwota["currency"].ToString();
            }
            return "";
        }

        /// <summary>
        /// Looks for a currency in this order: the order amount, then delivery.cost, then the price
        /// of each line item in turn. The first non-empty value wins. It returns an empty string
        /// when no source has one. Null array entries are skipped.
        /// </summary>
        private static string PobierzWaluteZamowienia(JsonNode checkoutForm)
        {
            string waluta = WalutaZKwoty(PobierzWartoscZamowienia(checkoutForm));
            if (waluta != "")
            {
                return waluta;
            }

            JsonNode delivery = checkoutForm["delivery"];
            if (delivery != null)
            {
                waluta = WalutaZKwoty(delivery["cost"]);
                if (waluta != "")
                {
                    return waluta;
                }
            }

            JsonNode lineItems = checkoutForm["lineItems"];
            if (lineItems != null)
            {
                // AsArray throws if lineItems is present but is not a JSON array.
                foreach (JsonNode lineItem in lineItems.AsArray())
                {
                    if (lineItem != null)
                    {
                        waluta = WalutaZKwoty(lineItem["price"]);
                        if (waluta != "")
                        {
                            return waluta;
                        }
                    }
                }
            }

            return "";
        }
        #endregion
        #region "Metody"
        /// <summary>
        /// Runs in three phases on the worker thread: obtain a token, page through checkout forms,
        /// and store each non-cancelled form with its items. Errors and timeouts end the delegate
        /// early through return after showing a message, so the caller never sees an exception or
        /// result.
        /// </summary>
        public static void PobierzAukcje(BrowserAllegro browserAllegro)
        {
            Controller.Thread(delegate ()
            {
                WebHeaderCollection headers;
                // A stored token is reused only when one exists and the
                // Dokumenty/PonownaAutoryzacja setting is off. When this condition fails, the
                // static token from an earlier run in this process is kept, so the authorization
                // below runs only if that field is also empty.
                if (Settings.ReadString("Allegro", "Token", "") != "" && !Settings.ReadBool("Dokumenty", "PonownaAutoryzacja", false))
                {
                    UstawStan(true, "Łączenie");

                    token = Settings.ReadString("Allegro", "Token", "");

                    headers = new WebHeaderCollection();
                    headers.Add("Authorization", "Bearer " + token);
                    // A one-record request serves as the token check. A null stream, whether from
                    // rejection or a network failure, clears the token and forces a new browser
                    // authorization.
                    if (Internet.Get("https://api.allegro.pl/order/checkout-forms?limit=1&offset=0", headers, UserAgent()) == null)
                    {
                        token = "";
                    }
                }

                if (string.IsNullOrEmpty(token))
                {
                    UstawStan(true, "Łączenie");

                    // The local listener receives the browser redirect that carries the
                    // authorization code or an error.
                    HttpListener listener = new HttpListener();
                    listener.Prefixes.Add(redirectUri);
                    try
                    {
                        // If the port cannot be bound, the error dialog explains likely causes and
                        // the delegate ends without contacting Allegro.
                        listener.Start();
                    }
                    catch (HttpListenerException ex)
                    {
                        Controller.Error("Nie udało się uruchomić nasłuchiwania Allegro. Możliwe przyczyny:\n" +
                                       "- Port 8048 jest zajęty przez inną aplikację\n" +
                                       "- Program został zablokowany przez firewall lub antywirusa\n" +
                                       "- Wymagane są uprawnienia administratora\n\n" +
                                       "Spróbuj:\n" +
                                       "1. Uruchomić program jako Administrator\n" +
                                       "2. Zwolnić port 8048\n" +
                                       "3. Dodać program do wyjątków w zaporze systemowej\n\n" +
                                       "Treść wyjątku:\n" + ex.Message);
                        return;
                    }
                    listener.Start();

                    // The wait for the callback starts before the browser is opened, so a fast
                    // redirect cannot arrive before anyone is listening. Only the first incoming
                    // request is taken.
                    var contextTask = listener.GetContextAsync();

                    // verifier stays in this local until the token exchange below. Only the
                    // challenge leaves the process at this step.
                    GenerujPKCE(out string verifier, out string challenge);
                    // Opens the user's browser on the authorize page. The challenge is appended
                    // unescaped because base64url characters are already safe in a query string.
                    Controller.GoToWebsite(Internet.Address("https://allegro.pl/auth/oauth/authorize?") +
                    "response_type=code" +
                    "&client_id=" + clientId +
                    "&redirect_uri=" + Uri.EscapeDataString(redirectUri) +
                    "&code_challenge=" + challenge +
                    "&code_challenge_method=S256");

                    // Blocks this worker thread for up to 150 seconds. On timeout the listener is
                    // stopped, which ends the pending context wait, and the delegate returns after
                    // the warning.
                    if (!contextTask.Wait(TimeSpan.FromSeconds(150)))
                    {
                        listener.Stop();

                        UstawStan(true, "Niepołączony");
                        UstawStan(false);

                        Controller.Warning("Upłynął limit czasu na połączenie.");
                        return;
                    }

                    var context = contextTask.Result;

                    HttpListenerRequest request = context.Request;
                    HttpListenerResponse response = context.Response;
                    // code is empty when the user cancels or Allegro reports an error. The error
                    // parameter only selects which landing page the browser is sent to.
                    string code = request.QueryString["code"];

                    string responseUrl = "https://www.talrovia.pl/allegro/authorization";
                    if (!string.IsNullOrEmpty(request.QueryString["error"]))
                    {
                        responseUrl = "https://www.talrovia.pl/allegro/authorization2";
                    }

                    // The reply is a small HTML page with an immediate meta refresh, so the
                    // browser tab moves on to a landing page instead of staying on the local
                    // callback address. ContentLength64 is set to the exact byte count before the
                    // body is written, and closing the output stream completes the response.
                    byte[] buffer = Encoding.UTF8.GetBytes("<html><head><meta http-equiv=\"refresh\" content=\"0; url=" + Internet.Address(responseUrl) + "\" /></head><body></body></html>");
                    response.ContentType = "text/html; charset=utf-8";
                    response.ContentLength64 = buffer.Length;
                    response.OutputStream.Write(buffer, 0, buffer.Length);
                    response.OutputStream.Close();
                    // Short pause before Stop, so the reply just written is not cut off when the
                    // listener shuts down.
                    Thread.Sleep(200);

                    listener.Stop();

                    if (!string.IsNullOrEmpty(code))
                    {
                        // Exchanges the code for a token with a form-encoded POST. The request
                        // repeats the same escaped redirect_uri and sends the verifier whose hash
                        // was sent earlier. The code and verifier are inserted as received.
                        JSON json = new JSON(Internet.Post(
                            "https://allegro.pl/auth/oauth/token",
                            "grant_type=authorization_code" +
                            "&code=" + code +
                            "&redirect_uri=" + Uri.EscapeDataString(redirectUri) +
                            "&client_id=" + clientId +
                            "&code_verifier=" + verifier,
                            "application/x-www-form-urlencoded", null, "", UserAgent()));

                        // A non-empty token is saved to settings so the next run can try it first
                        // through the check above. An empty one ends the operation with an error.
                        token = json["access_token"];
                        if (!string.IsNullOrEmpty(token))
                        {
                            Settings.WriteString("Allegro", "Token", token);
                        }
                        else
                        {
                            UstawStan(true, "Niepołączony");
                            UstawStan(false);

                            Controller.Error("Nie udało się odebrać tokenu z Allegro.");
                            return;
                        }

                    }
                    else
                    {
                        UstawStan(true, "Niepołączony");
                        UstawStan(false, "");

                        Controller.Error("Nie udało się odebrać kodu autoryzacyjnego z Allegro. Możliwe przyczyny:\r\n\r\n• połączenie zostało zablokowane przez zainstalowany na komputerze firewall lub antywirus\r\n• port 8048 jest zajęty przez inną aplikację\r\n• logowanie zostało anulowane w Allegro");
                        return;
                    }
                }

                // Country table loaded once per run. Each address below maps its API country code
                // to a NAZWA through SKROT, and any code with no matching row becomes "Polska".
                DataTable kraj = DataBase.Select("*", "KRAJ");

                headers = new WebHeaderCollection();
                headers.Add("Authorization", "Bearer " + token);

                // Offset paging, 100 forms per request, stopping at the first empty page. Example:
                // 250 stored forms lead to requests at offsets 0, 100, 200 (50 forms) and 300 (0
                // forms, break), four requests in all.
                int offset = 0;
                while (true)
                {
                    ikona = "connect.png";

                    UstawStan(true, "Pobieranie transakcji");

                    // If a page fails midway, rows already posted from earlier pages stay stored.
                    // The delegate then returns with a warning, without the final success message.
                    Stream stream = Internet.Get("https://api.allegro.pl/order/checkout-forms?limit=100&offset=" + offset, headers, UserAgent());
                    if (stream == null)
                    {
                        ikona = "disconnect.png";

                        UstawStan(true, "Niepołączony");
                        UstawStan(false, "");

                        Controller.Warning("Połączenie z serwerem zostało zerwane.");
                        return;
                    }

                    JsonNode result = JsonNode.Parse(stream);

                    if (result["checkoutForms"].AsArray().Count == 0)
                    {
                        break;
                    }

                    foreach (JsonNode checkoutForm in result["checkoutForms"].AsArray())
                    {
                        // Cancelled forms are skipped completely: no row is created or updated for
                        // them.
                        if (checkoutForm["status"].ToString() != "CANCELLED")
                        {
                            // The returned row is matched by the order's ID. Its ID_NAGLOWEK
                            // decides what happens next: zero means no document has been made from
                            // it yet, so all fields are refreshed from the API. A non-zero value
                            // leaves the row untouched and cancels the edit in the else branch
                            // below.
                            DataRow? transakcja = DataFunctions.InsertUpdateIfExists("ALLEGRO", DataFunctions.WhereEquals("ID", checkoutForm["id"].ToString()));
                            if (Utils.ToLong(transakcja["ID_NAGLOWEK"]) == 0)
                            {
                                transakcja["ID"] = checkoutForm["id"];
                                transakcja["UWAGI"] = checkoutForm["messageToSeller"];

                                JsonNode buyer = checkoutForm["buyer"];
                                if (buyer != null)
                                {
                                    transakcja["EMAIL"] = buyer["email"];
                                    transakcja["LOGIN"] = buyer["login"];

                                    JsonNode address = buyer["address"];
                                    if (address != null)
                                    {
                                        // The buyer's name and address fill the payer fields only
                                        // when the buyer has an address. Invoice data further down
                                        // may overwrite all of them.
                                        transakcja["PLATNIK_NAZWA"] = (buyer["firstName"] + " " + buyer["lastName"]).Trim();
                                        transakcja["PLATNIK_ADRES"] = address["street"];
                                        transakcja["PLATNIK_KOD"] = address["postCode"];
                                        transakcja["PLATNIK_MIEJSCOWOSC"] = address["city"];

                                        // DataTable.Select with LIKE on the raw code. When several
                                        // rows match, the first one is used.
                                        DataRow[] rows = kraj.Select(String.Format("SKROT LIKE '{0}'", address["countryCode"]));
                                        if (rows.Length >= 1)
                                        {
                                            transakcja["PLATNIK_KRAJ"] = rows[0]["NAZWA"];
                                        }
                                        else
                                        {
                                            transakcja["PLATNIK_KRAJ"] = "Polska";
                                        }
                                    }
                                }

                                // The currency is assigned only when the amount carries one.
                                // Otherwise the fallback further down fills WALUTA_IDENTYFIKATOR.
                                JsonNode value = PobierzWartoscZamowienia(checkoutForm);
                                if (value != null)
                                {
                                    transakcja["WARTOSC_BRUTTO"] = Utils.ToDecimal(value["amount"]);

                                    string walutaTransakcji = WalutaZKwoty(value);
                                    if (walutaTransakcji != "")
                                    {
                                        transakcja["WALUTA_IDENTYFIKATOR"] = walutaTransakcji;
                                    }
                                }

                                JsonNode payment = checkoutForm["payment"];
                                if (payment != null)
                                {
                                    // The payment type is reduced to two identifiers.
                                    // CASH_ON_DELIVERY becomes "Pobranie" and every other type
                                    // becomes "Przelew". UtworzDokumenty later derives the paid
                                    // flag from these two values.
                                    transakcja["DATA_SPRZEDAZY"] = Utils.ToDateTime(payment["finishedAt"]);

                                    if (payment["type"].ToString() == "CASH_ON_DELIVERY")
                                    {
                                        transakcja["PLATNOSC_IDENTYFIKATOR"] = "Pobranie";
                                    }
                                    else
                                    {
                                        transakcja["PLATNOSC_IDENTYFIKATOR"] = "Przelew";
                                    }
                                }

                                // Guarantees a numeric gross value even when the form carried no
                                // amount at all.
                                if (transakcja["WARTOSC_BRUTTO"] == DBNull.Value)
                                {
                                    transakcja["WARTOSC_BRUTTO"] = 0;
                                }

                                JsonNode delivery = checkoutForm["delivery"];
                                if (delivery != null)
                                {
                                    JsonNode deliveryAddress = delivery["address"];
                                    if (deliveryAddress != null)
                                    {
                                        // The delivery address reads zipCode, while the buyer
                                        // address above reads postCode. Each block reads the field
                                        // name its own JSON object uses.
                                        transakcja["ADRESAT_NAZWA"] = (deliveryAddress["firstName"].ToString() + " " + deliveryAddress["lastName"].ToString()).Trim();
                                        transakcja["ADRESAT_ADRES"] = deliveryAddress["street"];
                                        transakcja["ADRESAT_KOD"] = deliveryAddress["zipCode"];
                                        transakcja["ADRESAT_MIEJSCOWOSC"] = deliveryAddress["city"];

                                        DataRow[] rows = kraj.Select(String.Format("SKROT LIKE '{0}'", deliveryAddress["countryCode"]));
                                        if (rows.Length >= 1)
                                        {
                                            transakcja["ADRESAT_KRAJ"] = rows[0]["NAZWA"];
                                        }
                                        else
                                        {
                                            transakcja["ADRESAT_KRAJ"] = "Polska";
                                        }
                                    }

                                    JsonNode cost = delivery["cost"];
                                    if (cost != null)
                                    {
                                        // A stored non-zero delivery cost later becomes a separate
                                        // document line.
                                        transakcja["KOSZT_DOSTAWY"] = Utils.ToDecimal(cost["amount"]);
                                    }
                                }
                                // Fallback dla transakcji bez waluty w kwocie/dostawie, gdzie waluta występuje w pozycjach.
                                if (transakcja["WALUTA_IDENTYFIKATOR"].ToString() == "")
                                {
                                    // DBNull.ToString() gives an empty string, so this branch also
                                    // covers a column never set. PobierzWaluteZamowienia checks
                                    // the order amount again first, so in practice delivery cost
                                    // and then item prices decide. The result can still be empty.
                                    transakcja["WALUTA_IDENTYFIKATOR"] = PobierzWaluteZamowienia(checkoutForm);
                                }

                                JsonNode invoice = checkoutForm["invoice"];
                                if (invoice != null)
                                {
                                    // Records whether the buyer asked for an invoice.
                                    transakcja["JEST_FAKTURA"] = Utils.ToBool(invoice["required"]);

                                    JsonNode invoiceAddress = invoice["address"];
                                    if (invoiceAddress != null)
                                    {
                                        JsonNode company = invoiceAddress["company"];
                                        if (company != null)
                                        {
                                            // Strips known tax-number labels, each only in the
                                            // exact "LABEL: " form with a colon and a space. For
                                            // example, "NIP: 1234567890" becomes "1234567890". A
                                            // missing taxId becomes an empty string.
                                            string taxId = company["taxId"]?.ToString() ?? "";
                                            taxId = taxId.Replace("NIP: ", "");
                                            taxId = taxId.Replace("VAT: ", "");
                                            taxId = taxId.Replace("DIČ: ", "");
                                            taxId = taxId.Replace("DIC: ", "");
                                            taxId = taxId.Replace("IČO: ", "");
                                            taxId = taxId.Replace("ICO: ", "");
                                            taxId = taxId.Replace("ADOSZÁM: ", "");
                                            taxId = taxId.Replace("IC DPH: ", "");
                                            taxId = taxId.Replace("IČ DPH: ", "");
                                            transakcja["PLATNIK_NIP"] = taxId;
                                            // When invoice company data exists, the company name
                                            // replaces the buyer's personal name as payer.
                                            transakcja["PLATNIK_NAZWA"] = company["name"];
                                        }

                                        // The invoice address overwrites the payer address taken
                                        // from the buyer, whether or not a company is given.
                                        transakcja["PLATNIK_ADRES"] = invoiceAddress["street"];
                                        transakcja["PLATNIK_KOD"] = invoiceAddress["zipCode"];
                                        transakcja["PLATNIK_MIEJSCOWOSC"] = invoiceAddress["city"];

                                        DataRow[] rows = kraj.Select(String.Format("SKROT LIKE '{0}'", invoiceAddress["countryCode"]));
                                        if (rows.Length >= 1)
                                        {
                                            transakcja["PLATNIK_KRAJ"] = rows[0]["NAZWA"];
                                        }
                                        else
                                        {
                                            transakcja["PLATNIK_KRAJ"] = "Polska";
                                        }
                                    }
                                }

                                // The order row is posted before its line items, which copy its
                                // ID_ALLEGRO into their own rows.
                                DataBase.Post(transakcja);

                                foreach (JsonNode lineItem in checkoutForm["lineItems"].AsArray())
                                {
                                    // The fill delegate sets every column for the item row. A null
                                    // return means nothing is posted for that item.
                                    DataRow? pozycjaAukcji = DataFunctions.InsertIfExists("ALLEGRO_POZYCJA", DataFunctions.WhereEquals("ID", lineItem["id"].ToString()), delegate (DataRow aukcja)
                                    {
                                        aukcja["ID_ALLEGRO"] = transakcja["ID_ALLEGRO"];
                                        aukcja["ID"] = lineItem["id"];
                                        aukcja["DATA_SPRZEDAZY"] = Utils.ToDateTime(lineItem["boughtAt"]);
                                        // ILOSC is stored as a float while prices are stored as
                                        // decimals.
                                        aukcja["ILOSC"] = Utils.ToFloat(lineItem["quantity"]);

                                        JsonNode offer = lineItem["offer"];
                                        if (offer != null)
                                        {
                                            aukcja["TYTUL"] = offer["name"];
                                            aukcja["NAZWA"] = offer["name"];
                                            // offer.external is kept separately. UtworzDokumenty
                                            // uses it as a second way to find the matching stock
                                            // card when the title alone finds none.
                                            aukcja["TYTUL_ZEWNETRZNY"] = offer["external"];
                                        }

                                        JsonNode price = lineItem["price"];
                                        if (price != null)
                                        {
                                            aukcja["CENA_BRUTTO"] = Utils.ToDecimal(price["amount"]);
                                        }

                                        // Items without tax.rate get 23. The value is stored as
                                        // given and mapped to a VAT identifier only when documents
                                        // are created.
                                        decimal stawkaVat = 23;
                                        if (lineItem["tax"] != null)
                                        {
                                            JsonNode tax = lineItem["tax"];
                                            if (tax["rate"] != null)
                                            {
                                                stawkaVat = Utils.ToDecimal(tax["rate"]);
                                            }
                                        }
                                        aukcja["VAT_STAWKA"] = stawkaVat;
                                    });
                                    if (pozycjaAukcji != null)
                                    {
                                        DataBase.Post(pozycjaAukcji);
                                    }
                                }
                            }
                            else
                            {
                                // Orders already turned into documents are not refreshed.
                                // Cancelling the edit discards the pending change to the row.
                                transakcja.CancelEdit();
                            }
                        }
                    }

                    offset += 100;
                }

                // The "Połączony" text given here is replaced anyway by the following call with
                // false. That call ends processing and notifies the callback.
                UstawStan(true, "Połączony");
                UstawStan(false, "");
                Controller.Information("Transakcje zostały zaktualizowane.");
            });
        }

        /// <summary>
        /// ids is a comma-separated list of ID_ALLEGRO values placed directly in an IN clause. Only
        /// orders without a document (ID_NAGLOWEK IS NULL) are processed, in order of sale date and
        /// then id, so documents are created in that order.
        /// </summary>
        public static void UtworzDokumenty(string ids)
        {
            Controller.Thread(delegate ()
            {
                // Clears the rate cache so each run fetches rates fresh for the first
                // foreign-currency document.
                exchangeRatesTableA = null;

                // VAT table used to turn each item's rate into the identifier of a rate defined in
                // the program.
                DataTable vat = DataBase.Select("*", "VAT");
                // Stock card for shipping, found by name or identifier "Koszt dostawy". It may be
                // null, and the delivery line below then uses fixed values.
                DataRow kosztDostawy = DataBase.TopSelect("K.ID_KARTOTEKA, K.NAZWA, V.IDENTYFIKATOR AS VAT_IDENTYFIKATOR, V.STAWKA AS VAT_STAWKA, J.IDENTYFIKATOR AS JM_IDENTYFIKATOR", "(KARTOTEKA K LEFT OUTER JOIN VAT V ON V.ID_VAT = K.ID_VAT) LEFT OUTER JOIN JM J ON J.ID_JM = K.ID_JM", "K.NAZWA LIKE 'Koszt dostawy' OR K.IDENTYFIKATOR LIKE 'Koszt dostawy'");

                string dokumenty;
                // The document types offered depend on whether the company is set up as a VAT
                // payer.
                if (Settings.ReadBool("DaneFirmy", "VAT", false))
                {
                    dokumenty = "7, 237, 18, 19, 180,  2, 5, 20, 24, 30, 60, 110";
                }
                else
                {
                    dokumenty = "1, 20";
                }

                Choice dokumentNaglowek = new Choice("Wybierz", "ID_DOKUMENT", "dokumenty.png");

                dokumentNaglowek.AddSection("Dokumenty sprzedaży", "ID_DOKUMENT, NAZWA", "DOKUMENT", Dokument.PoleDostepny() + " AND ID_DOKUMENT IN (" + dokumenty + ") AND RODZAJ = 1", "PRIORYTET");
                dokumentNaglowek.AddSection("Dokumenty magazynowe", "ID_DOKUMENT, NAZWA", "DOKUMENT", Dokument.PoleDostepny() + " AND ID_DOKUMENT IN (" + dokumenty + ") AND RODZAJ = 3", "PRIORYTET");

                // A result of 0 means the user picked nothing. The method returns before any
                // transaction is opened.
                if (Controller.Choice(dokumentNaglowek) == 0)
                {
                    return;
                }

                // A second choice preset to document 2. It replaces the user's choice for PLN
                // orders when the chosen type is a currency document.
                Choice dokumentNaglowek_Walutowy = new Choice("", "ID_DOKUMENT", "dokumenty.png");
                dokumentNaglowek_Walutowy.AddSection("");
                dokumentNaglowek_Walutowy.AddChoice(2, "");
                dokumentNaglowek_Walutowy.Id = 2;

                // All headers, lines and order updates below share one database transaction,
                // committed once after the loop.
                DataBase.BeginTransaction();

                DataTable transakcje = DataBase.Select("*", "ALLEGRO", "ID_ALLEGRO IN (" + ids + ") AND ID_NAGLOWEK IS NULL", "DATA_SPRZEDAZY, ID_ALLEGRO");
                foreach (DataRow transakcja in transakcje.Rows)
                {
                    UstawStan(true, "Generowanie dokumentu dla " + transakcja["PLATNIK_NAZWA"]);

                    EditorDokument naglowek = new EditorDokument();

                    naglowek.SetSaveFields("MIEJSCE_WYSTAWIENIA, OSOBA_WYSTAWIAJACA");

                    // Example: the user picks a currency document type and the order is in PLN, so
                    // this header is created from the preset choice instead. An order in EUR keeps
                    // the user's choice.
                    if (Dokument.Walutowy(dokumentNaglowek.Id) && transakcja["WALUTA_IDENTYFIKATOR"].ToString() == "PLN")
                    {
                        naglowek.Choice = dokumentNaglowek_Walutowy;
                    }
                    else
                    {
                        naglowek.Choice = dokumentNaglowek;
                    }

                    naglowek.BlokadaKomunikatow = true;
                    naglowek.Insert();

                    // The issue date becomes the Allegro sale date unless the AllegroAktualneDaty
                    // setting is on. In that case the date set by Insert stays.
                    if (!Settings.ReadBool("Dokumenty", "AllegroAktualneDaty", false))
                    {
                        naglowek["DATA_WYSTAWIENIA"].Value = transakcja["DATA_SPRZEDAZY"];
                    }

                    naglowek["PLATNIK_NIP"].Value = transakcja["PLATNIK_NIP"];
                    naglowek["PLATNIK_NAZWA"].Value = transakcja["PLATNIK_NAZWA"];
                    naglowek["PLATNIK_ADRES"].Value = transakcja["PLATNIK_ADRES"];
                    naglowek["PLATNIK_KOD"].Value = transakcja["PLATNIK_KOD"];
                    naglowek["PLATNIK_MIEJSCOWOSC"].Value = transakcja["PLATNIK_MIEJSCOWOSC"];
                    naglowek["PLATNIK_KRAJ"].Value = transakcja["PLATNIK_KRAJ"];
                    naglowek["PLATNOSC_IDENTYFIKATOR"].Value = transakcja["PLATNOSC_IDENTYFIKATOR"];

                    // Receiver fields are filled only when the setting is on and at least one of
                    // the five address fields differs from the payer's. An identical address
                    // leaves the receiver empty.
                    if (Settings.ReadBool("Kontrahenta", "AllegroImportOdbiorcy", false))
                    {
                        if (Utils.ToString(transakcja["PLATNIK_NAZWA"]) != Utils.ToString(transakcja["ADRESAT_NAZWA"]) ||
                       Utils.ToString(transakcja["PLATNIK_ADRES"]) != Utils.ToString(transakcja["ADRESAT_ADRES"]) ||
                       Utils.ToString(transakcja["PLATNIK_KOD"]) != Utils.ToString(transakcja["ADRESAT_KOD"]) ||
                       Utils.ToString(transakcja["PLATNIK_MIEJSCOWOSC"]) != Utils.ToString(transakcja["ADRESAT_MIEJSCOWOSC"]) ||
                       Utils.ToString(transakcja["PLATNIK_KRAJ"]) != Utils.ToString(transakcja["ADRESAT_KRAJ"]))
                        {
                            naglowek["ADRESAT_NAZWA"].Value = transakcja["ADRESAT_NAZWA"];
                            naglowek["ADRESAT_ADRES"].Value = transakcja["ADRESAT_ADRES"];
                            naglowek["ADRESAT_KOD"].Value = transakcja["ADRESAT_KOD"];
                            naglowek["ADRESAT_MIEJSCOWOSC"].Value = transakcja["ADRESAT_MIEJSCOWOSC"];
                            naglowek["ADRESAT_KRAJ"].Value = transakcja["ADRESAT_KRAJ"];
                        }
                    }

                    naglowek["ADRESAT_EMAIL"].Value = transakcja["EMAIL"];

                    // Example: "Przelew" sets the paid flag to true. "Pobranie" sets it to true
                    // only when the AllegroPobranie setting is on. Any other identifier sets it to
                    // false.
                    naglowek["ZAPLACONO"].Value = naglowek["PLATNOSC_IDENTYFIKATOR"].AsString == "Przelew" || (naglowek["PLATNOSC_IDENTYFIKATOR"].AsString == "Pobranie" && Settings.ReadBool("Dokumenty", "AllegroPobranie", false));
                    naglowek["WYLICZANIE"].Value = 2;
                    naglowek["UWAGI_UKRYTE"].Value = transakcja["UWAGI"];

                    // Line prices are multiplied by przelicznik and divided by przelicznikKursu.
                    // Both start at 1, so PLN orders and currency documents keep their amounts.
                    // Example: 10.00 EUR with a mid rate of 4.30 becomes Round2(10.00 × 4.30 / 1)
                    // = 43.00.
                    decimal przelicznik = 1;
                    decimal przelicznikKursu = 1;
                    if (transakcja["WALUTA_IDENTYFIKATOR"].ToString() != "PLN")
                    {
                        if (!Dokument.Walutowy(naglowek["ID_DOKUMENT"].AsLong))
                        {
                            // A rate table is fetched only when none is cached or this document's
                            // issue date differs from the cached date. The table is requested for
                            // the date Utils.BeforeWorkingDay returns for that issue date.
                            if (exchangeRatesTableA == null || naglowek["DATA_WYSTAWIENIA"].AsDateTime.Date != ostatniKurs)
                            {
                                ostatniKurs = naglowek["DATA_WYSTAWIENIA"].AsDateTime.Date;
                                exchangeRatesTableA = (new REST()).NBPA(Utils.BeforeWorkingDay(ostatniKurs));
                            }

                            // If the table is unavailable or lacks the order's currency code,
                            // przelicznik stays 1 and prices are copied unconverted.
                            if (exchangeRatesTableA != null)
                            {
                                foreach (RateA rate in exchangeRatesTableA.rates)
                                {
                                    if (rate.Code == transakcja["WALUTA_IDENTYFIKATOR"].ToString())
                                    {
                                        przelicznik = rate.Mid;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Currency documents keep the original amounts and only record the
                            // order's currency.
                            naglowek["WALUTA_IDENTYFIKATOR"].Value = transakcja["WALUTA_IDENTYFIKATOR"];
                        }
                    }
                    else if (Dokument.Walutowy(naglowek["ID_DOKUMENT"].AsLong) && transakcja["WALUTA_IDENTYFIKATOR"].ToString() == "PLN")
                    {
                        // A currency document for a PLN order gets PLN explicitly, with a rate of
                        // 1.
                        naglowek["WALUTA_IDENTYFIKATOR"].Value = "PLN";
                        naglowek["WALUTA_SYMBOL"].Value = "zł";
                        naglowek["WALUTA_KURS"].Value = 1;
                    }

                    // Optionally appends the buyer's Allegro login to the visible notes, after a
                    // blank line when notes already exist.
                    if (Settings.ReadBool("Dokumenty", "NickAllegro", false))
                    {
                        if (naglowek["UWAGI"].AsString != "")
                        {
                            naglowek["UWAGI"].Value = naglowek["UWAGI"].Value + "\r\n\r\n";
                        }

                        naglowek["UWAGI"].Value = naglowek["UWAGI"].Value + "Nazwa użytkownika w Allegro: " + transakcja["LOGIN"];
                    }

                    if (naglowek["UWAGI_UKRYTE"].AsString != "")
                    {
                        naglowek["UWAGI_UKRYTE"].Value = naglowek["UWAGI_UKRYTE"].Value + "\r\n\r\n";
                    }

                    // The login is always appended to the hidden notes, after the buyer's message
                    // copied above.
                    naglowek["UWAGI_UKRYTE"].Value = naglowek["UWAGI_UKRYTE"].Value + transakcja["LOGIN"].ToString();

                    DataTable transakcjePozycje = DataBase.Select("*", "ALLEGRO_POZYCJA", "ID_ALLEGRO = " + transakcja["ID_ALLEGRO"]);
                    foreach (DataRow transakcjaPozycja in transakcjePozycje.Rows)
                    {
                        EditorPozycja pozycja = new EditorPozycja();
                        // Each line is linked to the header object and to its Id before Insert.
                        // The header itself is committed only after all its lines.
                        pozycja.Naglowek = naglowek;
                        pozycja["ID_NAGLOWEK"].Value = naglowek.Id;
                        pozycja.Insert();

                        pozycja["NAZWA"].Value = transakcjaPozycja["TYTUL"];
                        pozycja["JM_IDENTYFIKATOR"].Value = "szt.";

                        if (Settings.ReadBool("DaneFirmy", "VAT", false))
                        {
                            pozycja["VAT_STAWKA"].Value = transakcjaPozycja["VAT_STAWKA"];

                            decimal stawkaVat = Utils.ToDecimal(transakcjaPozycja["VAT_STAWKA"]);
                            // Looks for a defined rate equal to the item's rate. STAWKA > 0
                            // excludes zero rates, so a 0 rate always falls through to the
                            // formatted text below.
                            DataRow[] rows = vat.Select("STAWKA = " + Utils.ToDoubleStringDot(stawkaVat, 2) + " AND STAWKA > 0");
                            if (rows.Length > 0)
                            {
                                pozycja["VAT_IDENTYFIKATOR"].Value = rows[0]["IDENTYFIKATOR"];
                            }
                            else
                            {
                                // Builds an identifier from the number, using the fewest decimals
                                // that represent it exactly, formatted with the current culture.
                                // Examples: 23 becomes "23%", 0 becomes "0%", 5.5 becomes "5.5%"
                                // with one decimal (the separator follows the culture).
                                if (Math.Round(stawkaVat, 0) == stawkaVat)
                                {
                                    pozycja["VAT_IDENTYFIKATOR"].Value = stawkaVat.ToString("N0") + "%";
                                }
                                else
                                {
                                    if (Math.Round(stawkaVat, 1) == stawkaVat)
                                    {
                                        pozycja["VAT_IDENTYFIKATOR"].Value = stawkaVat.ToString("N1") + "%";
                                    }
                                    else
                                    {
                                        pozycja["VAT_IDENTYFIKATOR"].Value = stawkaVat.ToString("N2") + "%";
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without VAT registration, every line is exempt with a 0 rate.
                            pozycja["VAT_STAWKA"].Value = 0;
                            pozycja["VAT_IDENTYFIKATOR"].Value = "zw.";
                        }

                        // The stock card is matched first through KARTOTEKA_ALLEGRO by title. If
                        // that gives 0 and an external title exists, it is matched against name,
                        // identifier or code, with single quotes doubled for the LIKE literal.
                        pozycja["ID_KARTOTEKA"].Value = DataBase.SimpleSelect("ID_KARTOTEKA", "KARTOTEKA_ALLEGRO", DataFunctions.WhereEquals("TYTUL", transakcjaPozycja["TYTUL"].ToString()));

                        if (pozycja["ID_KARTOTEKA"].AsLong == 0 && Utils.ToString(transakcjaPozycja["TYTUL_ZEWNETRZNY"]) != "")
                        {
                            string tytulZewnetrzny = Utils.ToString(transakcjaPozycja["TYTUL_ZEWNETRZNY"]).Replace("'", "''");
                            pozycja["ID_KARTOTEKA"].Value = DataBase.SimpleSelect("ID_KARTOTEKA", "KARTOTEKA", String.Format("NAZWA LIKE '{0}' OR IDENTYFIKATOR LIKE '{1}' OR KOD LIKE '{2}'", tytulZewnetrzny, tytulZewnetrzny, tytulZewnetrzny));
                        }

                        pozycja["CENA_BRUTTO"].Value = Utils.Round2(Utils.ToDecimal(transakcjaPozycja["CENA_BRUTTO"]) * przelicznik / przelicznikKursu);
                        pozycja["ILOSC"].Value = transakcjaPozycja["ILOSC"];

                        pozycja.Commit();
                    }

                    // The delivery cost becomes its own line of quantity 1, converted with the
                    // same factor as the items.
                    if (Utils.ToDecimal(transakcja["KOSZT_DOSTAWY"]) != 0)
                    {
                        EditorPozycja pozycja = new EditorPozycja();
                        pozycja.Naglowek = naglowek;
                        pozycja["ID_NAGLOWEK"].Value = naglowek.Id;
                        pozycja.Insert();

                        // With a shipping stock card, its name, unit and VAT apply. Otherwise the
                        // line uses "Koszt dostawy", unit "usł." and 23% or exempt, depending on
                        // VAT registration.
                        if (kosztDostawy != null)
                        {
                            pozycja["NAZWA"].Value = kosztDostawy["NAZWA"];
                            pozycja["ID_KARTOTEKA"].Value = kosztDostawy["ID_KARTOTEKA"];
                            pozycja["JM_IDENTYFIKATOR"].Value = kosztDostawy["JM_IDENTYFIKATOR"];
                            pozycja["VAT_STAWKA"].Value = kosztDostawy["VAT_STAWKA"];
                            pozycja["VAT_IDENTYFIKATOR"].Value = kosztDostawy["VAT_IDENTYFIKATOR"];
                        }
                        else
                        {
                            pozycja["NAZWA"].Value = "Koszt dostawy";
                            pozycja["JM_IDENTYFIKATOR"].Value = "usł.";

                            if (Settings.ReadBool("DaneFirmy", "VAT", false))
                            {
                                pozycja["VAT_STAWKA"].Value = 23;
                                pozycja["VAT_IDENTYFIKATOR"].Value = "23%";
                            }
                            else
                            {
                                pozycja["VAT_STAWKA"].Value = 0;
                                pozycja["VAT_IDENTYFIKATOR"].Value = "zw.";
                            }
                        }

                        pozycja["CENA_BRUTTO"].Value = Utils.Round2(Utils.ToDecimal(transakcja["KOSZT_DOSTAWY"]) * przelicznik / przelicznikKursu);
                        pozycja["ILOSC"].Value = 1;

                        pozycja.Commit();
                    }

                    naglowek.Commit();

                    // Writing the header id back removes the order from later runs of this method,
                    // through the ID_NAGLOWEK IS NULL filter. It also stops PobierzAukcje from
                    // refreshing the order.
                    transakcja.BeginEdit();
                    transakcja["ID_NAGLOWEK"] = naglowek.Id;
                    DataBase.Post(transakcja);
                }

                DataBase.Commit();

                // The final status reflects only whether a token was obtained earlier in this
                // process. It does not reflect the outcome of creating documents.
                if (string.IsNullOrEmpty(token))
                {
                    UstawStan(true, "Niepołączony");
                }
                else
                {
                    UstawStan(true, "Połączony");
                }

                UstawStan(false);
                Controller.Information("Dokumenty do wybranych transakcji zostały utworzone.");
            });
        }
        #endregion
        #region "Właściwości"
        /// <summary>
        /// Fixed name of this integration.
        /// </summary>
        public static string Oznaczenie
        {
            get
            {
                return "Allegro";
            }
        }
        /// <summary>
        /// Current status text, set by UstawStan.
        /// </summary>
        public static string Status
        {
            get
            {
                return status;
            }
        }
        /// <summary>
        /// Current icon file name.
        /// </summary>
        public static string Ikona
        {
            get
            {
                return ikona;
            }
        }
        /// <summary>
        /// True while an operation reports progress through UstawStan.
        /// </summary>
        public static bool Przetwarzanie
        {
            get
            {
                return przetwarzanie;
            }
        }

        /// <summary>
        /// Write-only. Assigning replaces any previous callback, and null turns notifications off.
        /// </summary>
        public static EventDelegate ZmianaStanu
        {
            set
            {
                zmianaStanu = value;
            }
        }
        #endregion
    }
}
