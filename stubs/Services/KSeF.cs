// Stand-in for the Krajowy System e-Faktur (KSeF, API v2 under api.ksef.mf.gov.pl/v2), not the real system, written
// from the program's client (TalroVia KSeF/KSeFOnLine.cs) as it calls it. It serves its own public-key certificate; a
// challenge; authentication with a KSeF token (sent as "token|timestamp in ms" encrypted with RSA-OAEP-SHA256, checked
// against the subjects' tokens in its store) or with a XAdES-signed AuthTokenRequest (signature checked, signer's
// certificate one it issued and did not revoke, or one whose subject names the NIP, VATPL-<NIP>); authentication status,
// access and refresh tokens; online sessions
// whose invoices come encrypted (AES-256-CBC, key wrapped with RSA-OAEP-SHA256), are decrypted and checked as FA (3)
// with the session's NIP as seller, numbered and stored (KSeFStore); invoice status and UPO; the metadata query and
// the download of an invoice; KSeF tokens made, listed and revoked; certificates enrolled from a CSR, listed,
// retrieved and revoked; the permissions query. Answers are JSON as the client reads them; errors are HTTP errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml;
using System.Xml.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Services
{
    public class KSeF : Party
    {
        private const string FA3 = "http://crd.gov.pl/wzor/2025/06/25/13775/";

        private static readonly string[] AllPermissions = { "InvoiceRead", "InvoiceWrite", "CredentialsRead", "CredentialsManage", "SubunitManage", "EnforcementOperations" };

        private static readonly DerObjectIdentifier OrganizationIdentifier = new DerObjectIdentifier("2.5.4.97");

        /// <summary>Who an access, refresh or authentication token stands for: the context's NIP, its permissions
        /// and the token or certificate it was got with, which must stay active.</summary>
        private class Context
        {
            public string Nip;
            public string[] Permissions;
            public JsonObject Credential;
            public DateTime ValidUntil;
            public string Method;
            public int Code = 100;
            public string Description = "Uwierzytelnianie w toku";
            public bool Redeemed;
            public DateTime Start = DateTime.UtcNow;
        }

        private class Session
        {
            public string Nip;
            public byte[] Key, Iv;
            public bool Open = true;
            public int Count;
        }

        private readonly Dictionary<string, (DateTime Timestamp, string Nip)> challenges = new Dictionary<string, (DateTime, string)>();
        private readonly Dictionary<string, Context> authentications = new Dictionary<string, Context>();
        private readonly Dictionary<string, Context> authenticationTokens = new Dictionary<string, Context>();
        private readonly Dictionary<string, Context> tokens = new Dictionary<string, Context>();
        private readonly Dictionary<string, Context> refreshTokens = new Dictionary<string, Context>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        public override string[] Hosts => new[] { "api.ksef.mf.gov.pl" };

        private static KSeFStore Store => KSeFStore.Current;

        public override void Serve(Call call)
        {
            string[] s = call.Path.Trim('/').Split('/');
            if (s[0] != "v2")
            {
                Error(call, 404, 21000, "Nieznany adres");
                return;
            }
            s = s.Skip(1).ToArray();
            string m = call.Method;
            lock (this)
            {
                if (m == "POST" && Is(s, "auth", "challenge")) Challenge(call);
                else if (m == "POST" && Is(s, "auth", "ksef-token")) AuthenticateToken(call);
                else if (m == "POST" && Is(s, "auth", "xades-signature")) AuthenticateSignature(call);
                else if (m == "POST" && Is(s, "auth", "token", "redeem")) Redeem(call);
                else if (m == "POST" && Is(s, "auth", "token", "refresh")) Refresh(call);
                else if (m == "GET" && Is(s, "auth", "*")) AuthenticationStatus(call, s[1]);
                else if (m == "GET" && Is(s, "security", "public-key-certificates")) PublicKeyCertificates(call);
                else if (m == "POST" && Is(s, "sessions", "online")) OpenSession(call);
                else if (m == "POST" && Is(s, "sessions", "online", "*", "invoices")) SendInvoice(call, s[2]);
                else if (m == "POST" && Is(s, "sessions", "online", "*", "close")) CloseSession(call, s[2]);
                else if (m == "GET" && Is(s, "sessions", "*", "invoices", "*")) InvoiceStatus(call, s[1], s[3]);
                else if (m == "GET" && Is(s, "sessions", "*", "invoices", "ksef", "*", "upo")) Upo(call, s[1], e => (string)e["ksefNumber"] == s[4]);
                else if (m == "GET" && Is(s, "sessions", "*", "invoices", "*", "upo")) Upo(call, s[1], e => (string)e["referenceNumber"] == s[3]);
                else if (m == "POST" && Is(s, "invoices", "query", "metadata")) QueryMetadata(call);
                else if (m == "GET" && Is(s, "invoices", "ksef", "*")) Download(call, s[2]);
                else if (m == "POST" && Is(s, "tokens")) MakeToken(call);
                else if (m == "GET" && Is(s, "tokens")) ListTokens(call);
                else if (m == "DELETE" && Is(s, "tokens", "*")) RevokeToken(call, s[1]);
                else if (m == "GET" && Is(s, "certificates", "enrollments", "data")) EnrollmentData(call);
                else if (m == "POST" && Is(s, "certificates", "enrollments")) Enroll(call);
                else if (m == "POST" && Is(s, "certificates", "query")) ListCertificates(call);
                else if (m == "POST" && Is(s, "certificates", "retrieve")) RetrieveCertificates(call);
                else if (m == "POST" && Is(s, "certificates", "*", "revoke")) RevokeCertificate(call, s[1]);
                else if (m == "POST" && Is(s, "permissions", "query", "personal", "grants")) QueryPermissions(call);
                else Error(call, 404, 21000, "Nieznany adres");
            }
        }

        private static bool Is(string[] segments, params string[] pattern) =>
            segments.Length == pattern.Length && pattern.Select((p, i) => p == "*" || p == segments[i]).All(b => b);

        private static void Error(Call call, int status, int code, string description, string detail = null)
        {
            JsonObject error = new JsonObject { ["exceptionCode"] = code, ["exceptionDescription"] = description };
            if (detail != null)
                error["details"] = new JsonArray(detail);
            call.Json(new JsonObject { ["exception"] = new JsonObject { ["exceptionDetailList"] = new JsonArray(error), ["timestamp"] = KSeFStore.Date(DateTime.UtcNow) } }.ToJsonString(), status);
        }

        private static JsonNode Body(Call call)
        {
            try
            {
                return JsonNode.Parse(call.Text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Bearer(Call call)
        {
            string header = call.Headers["Authorization"] ?? "";
            return header.StartsWith("Bearer ") ? header.Substring(7) : "";
        }

        private static bool Active(JsonObject credential) => credential == null || (string)credential["status"] == "Active";

        /// <summary>The context of the access token the call carries, when it holds one of the permissions (any
        /// permission when none is named); otherwise the error is answered and the result is null.</summary>
        private Context Access(Call call, params string[] permissions)
        {
            if (!tokens.TryGetValue(Bearer(call), out Context context) || context.ValidUntil < DateTime.UtcNow || !Active(context.Credential))
            {
                Error(call, 401, 21301, "Brak autoryzacji.", "Token dostępowy jest nieprawidłowy, wygasł lub został unieważniony.");
                return null;
            }
            if (permissions.Length > 0 && !permissions.Intersect(context.Permissions).Any())
            {
                Error(call, 403, 21302, "Brak uprawnień.", "Wymagane uprawnienie: " + string.Join(" lub ", permissions) + ".");
                return null;
            }
            return context;
        }

        private static byte[] Unwrap(byte[] data)
        {
            OaepEncoding engine = new OaepEncoding(new RsaEngine(), new Sha256Digest());
            engine.Init(false, Store.Key.Private);
            return engine.ProcessBlock(data, 0, data.Length);
        }

        private static long Milliseconds(DateTime utc) => new DateTimeOffset(utc).ToUnixTimeMilliseconds();

        private static JsonObject Identifier(string type, string value) => new JsonObject { ["type"] = type, ["value"] = value };

        private static JsonArray Array(IEnumerable<string> values) => new JsonArray(values.Select(v => (JsonNode)v).ToArray());

        #region Authentication

        private void PublicKeyCertificates(Call call)
        {
            JsonObject Certificate(string usage) => new JsonObject
            {
                ["certificate"] = Convert.ToBase64String(Store.Certificate.GetEncoded()),
                ["validFrom"] = KSeFStore.Date(Store.Certificate.NotBefore),
                ["validTo"] = KSeFStore.Date(Store.Certificate.NotAfter),
                ["usage"] = new JsonArray(usage)
            };
            call.Json(new JsonArray(Certificate("KsefTokenEncryption"), Certificate("SymmetricKeyEncryption")).ToJsonString());
        }

        private void Challenge(Call call)
        {
            string challenge = KSeFStore.Reference("CR");
            DateTime timestamp = DateTime.UtcNow;
            challenges[challenge] = (timestamp, (string)Body(call)?["contextIdentifier"]?["value"]);
            call.Json(new JsonObject { ["challenge"] = challenge, ["timestamp"] = KSeFStore.Date(timestamp), ["timestampMs"] = Milliseconds(timestamp) }.ToJsonString());
        }

        /// <summary>The challenge, used once and within ten minutes, for the NIP; its time, or null.</summary>
        private DateTime? TakeChallenge(string challenge, string nip)
        {
            if (challenge == null || !challenges.TryGetValue(challenge, out var issued))
                return null;
            challenges.Remove(challenge);
            if (issued.Timestamp < DateTime.UtcNow.AddMinutes(-10) || (issued.Nip != null && issued.Nip != nip))
                return null;
            return issued.Timestamp;
        }

        /// <summary>Starts an authentication operation and answers its reference number and authentication token.</summary>
        private Context Authentication(Call call, string nip, string method)
        {
            Context context = new Context { Nip = nip, Method = method, ValidUntil = DateTime.UtcNow.AddMinutes(15) };
            string reference = KSeFStore.Reference("AU"), token = Convert.ToBase64String(KSeFStore.Random(32));
            authentications[reference] = context;
            authenticationTokens[token] = context;
            call.Json(new JsonObject { ["referenceNumber"] = reference, ["authenticationToken"] = new JsonObject { ["token"] = token, ["validUntil"] = KSeFStore.Date(context.ValidUntil) } }.ToJsonString(), 202);
            return context;
        }

        private static void Finish(Context context, int code, string description)
        {
            context.Code = code;
            context.Description = description;
            Console.WriteLine("KSeF: authentication (" + context.Method + " " + (context.Credential?["certificateSerialNumber"] ?? context.Credential?["referenceNumber"]) + ") for NIP " + context.Nip + ": " + code + " " + description);
        }

        private void AuthenticateToken(Call call)
        {
            JsonNode body = Body(call);
            string nip = (string)body?["contextIdentifier"]?["value"], encrypted = (string)body?["encryptedToken"];
            if (nip == null || encrypted == null || (string)body["contextIdentifier"]["type"] != "Nip")
            {
                Error(call, 400, 21405, "Błąd walidacji danych wejściowych.", "Wymagane: challenge, contextIdentifier (Nip), encryptedToken.");
                return;
            }
            DateTime? timestamp = TakeChallenge((string)body["challenge"], nip);
            string plain = null;
            try
            {
                plain = Encoding.UTF8.GetString(Unwrap(Convert.FromBase64String(encrypted)));
            }
            catch (Exception)
            {
            }
            int bar = plain?.LastIndexOf('|') ?? -1;
            JsonObject token = bar < 0 ? null : Store.Subject(nip)?["tokens"].AsArray().Select(t => t.AsObject()).FirstOrDefault(t => (string)t["token"] == plain.Substring(0, bar));
            Context context = Authentication(call, nip, "Token");
            if (timestamp == null)
                Finish(context, 400, "Uwierzytelnianie zakończone niepowodzeniem: nieznane lub wygasłe wyzwanie.");
            else if (bar < 0 || plain.Substring(bar + 1) != Milliseconds(timestamp.Value).ToString(CultureInfo.InvariantCulture))
                Finish(context, 450, "Uwierzytelnianie zakończone niepowodzeniem z powodu błędnego tokenu: nie odszyfrowano tokenu z czasem wyzwania.");
            else if (token == null || !Active(token))
                Finish(context, 450, "Uwierzytelnianie zakończone niepowodzeniem z powodu błędnego tokenu.");
            else
            {
                context.Credential = token;
                context.Permissions = token["requestedPermissions"].AsArray().Select(p => (string)p).ToArray();
                Finish(context, 200, "Uwierzytelnianie zakończone sukcesem");
            }
        }

        private void AuthenticateSignature(Call call)
        {
            XmlDocument document = new XmlDocument { PreserveWhitespace = true };
            try
            {
                document.LoadXml(call.Text);
            }
            catch (XmlException e)
            {
                Error(call, 400, 21405, "Błąd walidacji danych wejściowych.", e.Message);
                return;
            }
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("a", "http://ksef.mf.gov.pl/auth/token/2.0");
            XmlElement request = (XmlElement)document.SelectSingleNode("//a:AuthTokenRequest", ns);
            string nip = request?.SelectSingleNode("a:ContextIdentifier/a:Nip", ns)?.InnerText;
            DateTime? timestamp = TakeChallenge(request?.SelectSingleNode("a:Challenge", ns)?.InnerText, nip);
            string failure = CheckSignature(document, request, nip, out JsonObject certificate);
            Context context = Authentication(call, nip, "Certificate");
            if (failure != null)
                Finish(context, 460, "Uwierzytelnianie zakończone niepowodzeniem z powodu błędu certyfikatu: " + failure);
            else if (timestamp == null)
                Finish(context, 400, "Uwierzytelnianie zakończone niepowodzeniem: nieznane lub wygasłe wyzwanie.");
            else
            {
                context.Credential = certificate;
                context.Permissions = AllPermissions;
                Finish(context, 200, "Uwierzytelnianie zakończone sukcesem");
            }
        }

        /// <summary>Why the signed request is refused, or null: the enveloping XML signature over it (JPKPodpis), and its
        /// signer's certificate issued by the stand-in for the NIP, for authentication, active and within its dates, or
        /// naming the NIP.</summary>
        private static string CheckSignature(XmlDocument document, XmlElement request, string nip, out JsonObject certificate)
        {
            certificate = null;
            if (request == null || nip == null)
                return "brak podpisu lub żądania uwierzytelnienia z NIP.";
            XmlElement signed = JPKPodpis.Podpisany(document, out X509Certificate2 signer);
            if (signed == null)
                return "podpis jest nieprawidłowy.";
            if (signed != request)
                return "żądanie nie jest objęte podpisem.";
            X509Certificate issued = new X509CertificateParser().ReadCertificate(signer.RawData);
            try
            {
                // A certificate this stub did not issue passes whenever its subject contains
                // VATPL- followed by the NIP. Its issuer, chain, dates and revocation are not
                // checked. KSeF, by contrast, accepts a signature only from a certificate that
                // chains to an issuer it trusts, so a self-made certificate that passes here is
                // refused there.
                issued.Verify(Store.Certificate.GetPublicKey());
            }
            catch (Exception)
            {
                // The company's own signature (its seal, or the trusted profile's made for it) names its NIP in the subject.
                return signer.Subject.Contains("VATPL-" + nip) ? null : "certyfikat nie został wydany przez KSeF.";
            }
            string serial = issued.SerialNumber.ToString(16).ToUpperInvariant();
            certificate = Store.Subject(nip)?["certificates"].AsArray().Select(c => c.AsObject())
                .FirstOrDefault(c => (string)c["certificateSerialNumber"] == serial && (string)c["type"] == "Authentication");
            if (certificate == null)
                return "certyfikat uwierzytelniający nie należy do podmiotu " + nip + ".";
            if (!Active(certificate))
                return "certyfikat został unieważniony.";
            if (!issued.IsValidNow)
                return "certyfikat jest poza okresem ważności.";
            return null;
        }

        private void AuthenticationStatus(Call call, string reference)
        {
            if (!authentications.TryGetValue(reference, out Context context) || !authenticationTokens.TryGetValue(Bearer(call), out Context bearer) || bearer != context)
            {
                Error(call, 401, 21301, "Brak autoryzacji.", "Wymagany token uwierzytelniania tej operacji.");
                return;
            }
            call.Json(new JsonObject
            {
                ["startDate"] = KSeFStore.Date(context.Start),
                ["authenticationMethod"] = context.Method,
                ["status"] = new JsonObject { ["code"] = context.Code, ["description"] = context.Description }
            }.ToJsonString());
        }

        private JsonObject NewToken(Dictionary<string, Context> into, Context context, TimeSpan validity)
        {
            string token = Convert.ToBase64String(KSeFStore.Random(48));
            Context copy = new Context { Nip = context.Nip, Permissions = context.Permissions, Credential = context.Credential, Method = context.Method, Code = 200, ValidUntil = DateTime.UtcNow.Add(validity) };
            into[token] = copy;
            return new JsonObject { ["token"] = token, ["validUntil"] = KSeFStore.Date(copy.ValidUntil) };
        }

        private void Redeem(Call call)
        {
            string bearer = Bearer(call);
            if (!authenticationTokens.TryGetValue(bearer, out Context context) || context.Code != 200 || context.Redeemed)
            {
                Error(call, 400, 21304, "Brak uwierzytelnienia.", "Operacja uwierzytelniania nie zakończyła się sukcesem albo tokeny zostały już pobrane.");
                return;
            }
            context.Redeemed = true;
            call.Json(new JsonObject { ["accessToken"] = NewToken(tokens, context, TimeSpan.FromMinutes(15)), ["refreshToken"] = NewToken(refreshTokens, context, TimeSpan.FromDays(7)) }.ToJsonString());
        }

        private void Refresh(Call call)
        {
            if (!refreshTokens.TryGetValue(Bearer(call), out Context context) || context.ValidUntil < DateTime.UtcNow || !Active(context.Credential))
            {
                Error(call, 401, 21301, "Brak autoryzacji.", "Token odświeżający jest nieprawidłowy, wygasł lub został unieważniony.");
                return;
            }
            call.Json(new JsonObject { ["accessToken"] = NewToken(tokens, context, TimeSpan.FromMinutes(15)) }.ToJsonString());
        }

        #endregion

        #region Sessions and invoices

        private void OpenSession(Call call)
        {
            Context context = Access(call, "InvoiceWrite");
            if (context == null)
                return;
            JsonNode body = Body(call);
            if ((string)body?["formCode"]?["systemCode"] != "FA (3)")
            {
                Error(call, 400, 21405, "Błąd walidacji danych wejściowych.", "Obsługiwany kod formularza: FA (3).");
                return;
            }
            Session session = new Session { Nip = context.Nip };
            try
            {
                session.Key = Unwrap(Convert.FromBase64String((string)body["encryption"]["encryptedSymmetricKey"]));
                session.Iv = Convert.FromBase64String((string)body["encryption"]["initializationVector"]);
            }
            catch (Exception)
            {
            }
            if (session.Key?.Length != 32 || session.Iv?.Length != 16)
            {
                Error(call, 400, 21405, "Błąd walidacji danych wejściowych.", "Nie odszyfrowano klucza AES-256 lub wektor nie ma 16 bajtów.");
                return;
            }
            string reference = KSeFStore.Reference("SO");
            sessions[reference] = session;
            // The validUntil answered here, twelve hours ahead, is not stored, and OwnSession
            // never checks it. A session in this stub therefore stays open until CloseSession,
            // whereas KSeF ends an online session once it expires.
            call.Json(new JsonObject { ["referenceNumber"] = reference, ["validUntil"] = KSeFStore.Date(DateTime.UtcNow.AddHours(12)) }.ToJsonString(), 201);
        }

        private Session OwnSession(Call call, Context context, string reference)
        {
            if (!sessions.TryGetValue(reference, out Session session) || session.Nip != context.Nip)
            {
                Error(call, 404, 21170, "Sesja o podanym numerze referencyjnym nie istnieje.");
                return null;
            }
            if (!session.Open)
            {
                Error(call, 400, 21180, "Status sesji nie pozwala na wykonanie operacji.", "Sesja jest zamknięta.");
                return null;
            }
            return session;
        }

        private void SendInvoice(Call call, string reference)
        {
            Context context = Access(call, "InvoiceWrite");
            Session session = context == null ? null : OwnSession(call, context, reference);
            if (session == null)
                return;
            JsonNode body = Body(call);
            byte[] encrypted = null;
            try
            {
                encrypted = Convert.FromBase64String((string)body["encryptedInvoiceContent"]);
            }
            catch (Exception)
            {
            }
            if (encrypted == null || KSeFStore.Sha256(encrypted) != (string)body["encryptedInvoiceHash"] || encrypted.Length != (int?)body["encryptedInvoiceSize"])
            {
                Error(call, 400, 21405, "Błąd walidacji danych wejściowych.", "Skrót lub rozmiar zaszyfrowanej faktury nie zgadza się z jej treścią.");
                return;
            }
            JsonObject element = new JsonObject
            {
                ["session"] = reference,
                ["context"] = context.Nip,
                ["ordinalNumber"] = ++session.Count,
                ["referenceNumber"] = KSeFStore.Reference("EE"),
                ["invoiceHash"] = (string)body["invoiceHash"],
                ["acquisitionDate"] = KSeFStore.Date(DateTime.UtcNow)
            };
            byte[] xml = null;
            try
            {
                using (Aes aes = Aes.Create())
                using (ICryptoTransform decryptor = aes.CreateDecryptor(session.Key, session.Iv))
                    xml = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
            }
            catch (CryptographicException)
            {
            }
            // The invoice is decrypted and checked before the 202 answer, so its status is already
            // final when it is first queried. KSeF processes a sent invoice after answering, so
            // there its status can still show processing when first asked.
            if (xml == null)
                SetStatus(element, 435, "Błąd odszyfrowania pliku");
            else if (KSeFStore.Sha256(xml) != (string)body["invoiceHash"] || xml.Length != (int?)body["invoiceSize"])
                SetStatus(element, 430, "Błąd weryfikacji pliku faktury", "Skrót lub rozmiar faktury nie zgadza się z odszyfrowaną treścią.");
            else
                Accept(element, xml, session.Nip);
            Store.Invoices.Add(element);
            Store.Save();
            call.Json(new JsonObject { ["referenceNumber"] = (string)element["referenceNumber"] }.ToJsonString(), 202);
        }

        private static void SetStatus(JsonObject element, int code, string description, string detail = null)
        {
            element["status"] = new JsonObject { ["code"] = code, ["description"] = description };
            if (detail != null)
                element["status"]["details"] = new JsonArray(detail);
        }

        /// <summary>Checks the invoice as FA (3) with the session's NIP as the seller's and a number not taken by
        /// that seller, then gives it a KSeF number, stores its file and its metadata.</summary>
        private static void Accept(JsonObject element, byte[] xml, string nip)
        {
            XDocument invoice;
            try
            {
                using (XmlReader reader = XmlReader.Create(new MemoryStream(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    invoice = XDocument.Load(reader);
            }
            catch (XmlException e)
            {
                SetStatus(element, 450, "Błąd weryfikacji semantyki dokumentu faktury", e.Message);
                return;
            }
            XNamespace f = FA3;
            string Value(params string[] path) => path.Aggregate((XElement)invoice.Root, (e, name) => e?.Element(f + name))?.Value.Trim();
            XElement buyer = invoice.Root.Element(f + "Podmiot2")?.Element(f + "DaneIdentyfikacyjne");
            XElement fa = invoice.Root.Element(f + "Fa");
            string seller = Value("Podmiot1", "DaneIdentyfikacyjne", "NIP"), number = Value("Fa", "P_2"), issued = Value("Fa", "P_1");
            bool Amount(string text, out decimal amount) => decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
            // Only the root element, the form code and variant, and a few fields are checked here.
            // KSeF validates the whole document against the FA (3) XML schema, so an invoice this
            // stub accepts can still be refused by KSeF.
            if (invoice.Root.Name != f + "Faktura" || Value("Naglowek", "KodFormularza") != "FA" || Value("Naglowek", "WariantFormularza") != "3")
                SetStatus(element, 450, "Błąd weryfikacji semantyki dokumentu faktury", "Dokument nie jest fakturą w strukturze FA (3).");
            else if (string.IsNullOrEmpty(number) || !DateTime.TryParseExact(issued, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime _)
                || !Amount(Value("Fa", "P_15"), out decimal gross) || string.IsNullOrEmpty(Value("Fa", "KodWaluty")) || buyer == null)
                SetStatus(element, 450, "Błąd weryfikacji semantyki dokumentu faktury", "Brak nabywcy, numeru (P_2), daty wystawienia (P_1), waluty lub kwoty należności (P_15).");
            else if (seller != nip)
                SetStatus(element, 410, "Nieprawidłowy zakres uprawnień", "NIP sprzedawcy " + seller + " nie jest NIP-em kontekstu sesji " + nip + ".");
            else if (Store.Invoices.Any(e => (string)e["metadata"]?["seller"]?["nip"] == nip && (string)e["invoiceNumber"] == number))
                SetStatus(element, 440, "Duplikat faktury", "Sprzedawca " + nip + " ma już w KSeF fakturę numer " + number + ".");
            else
            {
                DateTime now = DateTime.UtcNow;
                string ksefNumber = KSeFStore.KSeFNumber(nip, now);
                File.WriteAllBytes(Store.InvoiceFile(ksefNumber), xml);
                decimal Sum(string prefix) => fa.Elements().Where(e => e.Name.LocalName.StartsWith(prefix) && !e.Name.LocalName.EndsWith("W"))
                    .Sum(e => Amount(e.Value, out decimal amount) ? amount : 0);
                string kind = Value("Fa", "RodzajFaktury") ?? "";
                JsonObject buyerIdentifier = buyer.Element(f + "NIP") != null ? Identifier("Nip", buyer.Element(f + "NIP").Value.Trim())
                    : buyer.Element(f + "NrVatUE") != null ? Identifier("VatUe", (string)buyer.Element(f + "KodUE") + buyer.Element(f + "NrVatUE").Value)
                    : buyer.Element(f + "NrID") != null ? Identifier("Other", buyer.Element(f + "NrID").Value) : new JsonObject { ["type"] = "None" };
                element["invoiceNumber"] = number;
                element["ksefNumber"] = ksefNumber;
                element["invoicingDate"] = KSeFStore.Date(now);
                element["permanentStorageDate"] = KSeFStore.Date(now);
                SetStatus(element, 200, "Sukces");
                element["metadata"] = new JsonObject
                {
                    ["ksefNumber"] = ksefNumber,
                    ["invoiceNumber"] = number,
                    ["issueDate"] = issued,
                    ["invoicingDate"] = KSeFStore.Date(now),
                    ["acquisitionDate"] = (string)element["acquisitionDate"],
                    ["permanentStorageDate"] = KSeFStore.Date(now),
                    ["seller"] = new JsonObject { ["nip"] = nip, ["name"] = Value("Podmiot1", "DaneIdentyfikacyjne", "Nazwa") },
                    ["buyer"] = new JsonObject { ["identifier"] = buyerIdentifier, ["name"] = (string)buyer.Element(f + "Nazwa") },
                    ["netAmount"] = Sum("P_13_"),
                    ["vatAmount"] = Sum("P_14_"),
                    ["grossAmount"] = gross,
                    ["currency"] = Value("Fa", "KodWaluty"),
                    ["invoicingMode"] = "Online",
                    ["invoiceType"] = string.Concat(kind.Split('_').Select(p => p.Substring(0, 1) + p.Substring(1).ToLowerInvariant())),
                    ["formCode"] = new JsonObject { ["systemCode"] = "FA (3)", ["schemaVersion"] = "1-0E", ["value"] = "FA" },
                    ["isSelfInvoicing"] = false,
                    ["hasAttachment"] = false,
                    ["invoiceHash"] = (string)element["invoiceHash"]
                };
            }
        }

        private void CloseSession(Call call, string reference)
        {
            Context context = Access(call, "InvoiceWrite");
            Session session = context == null ? null : OwnSession(call, context, reference);
            if (session == null)
                return;
            session.Open = false;
            call.Answer(204, "text/plain", "");
        }

        private void InvoiceStatus(Call call, string session, string reference)
        {
            Context context = Access(call);
            JsonObject element = context == null ? null : SentInvoice(call, context, session, e => (string)e["referenceNumber"] == reference);
            if (element == null)
                return;
            JsonObject status = JsonNode.Parse(element.ToJsonString()).AsObject();
            status.Remove("session");
            status.Remove("context");
            status.Remove("metadata");
            if ((int)element["status"]["code"] == 200)
                status["upoDownloadUrl"] = "https://api.ksef.mf.gov.pl/v2/sessions/" + session + "/invoices/" + reference + "/upo";
            call.Json(status.ToJsonString());
        }

        /// <summary>The invoice sent in the session by the caller's context that matches, or null after an error.</summary>
        private static JsonObject SentInvoice(Call call, Context context, string session, Func<JsonObject, bool> match)
        {
            JsonObject element = Store.Invoices.Select(e => e.AsObject()).FirstOrDefault(e => (string)e["session"] == session && (string)e["context"] == context.Nip && match(e));
            if (element == null)
                Error(call, 404, 21164, "Faktura o podanym identyfikatorze nie istnieje.");
            return element;
        }

        /// <summary>The UPO of an invoice accepted in the session: an XML confirmation made from what was stored.</summary>
        private void Upo(Call call, string session, Func<JsonObject, bool> match)
        {
            Context context = Access(call);
            JsonObject element = context == null ? null : SentInvoice(call, context, session, match);
            if (element == null)
                return;
            if ((int)element["status"]["code"] != 200)
            {
                Error(call, 404, 21178, "UPO nie jest dostępne.", "Faktura nie została przyjęta.");
                return;
            }
            JsonNode metadata = element["metadata"];
            // The UPO built here is plain XML with no namespace and no signature. KSeF's UPO
            // follows the ministry's UPO schema and carries the ministry's electronic seal.
            XElement upo = new XElement("Potwierdzenie",
                new XElement("NazwaPodmiotuPrzyjmujacego", "Ministerstwo Finansów (stand-in)"),
                new XElement("NumerReferencyjnySesji", session),
                new XElement("Uwierzytelnienie", new XElement("IdKontekstu", new XElement("Nip", (string)element["context"]))),
                new XElement("KodFormularza", "FA (3)"),
                new XElement("Dokument",
                    new XElement("NipSprzedawcy", (string)metadata["seller"]["nip"]),
                    new XElement("NumerKSeFDokumentu", (string)element["ksefNumber"]),
                    new XElement("NumerFaktury", (string)element["invoiceNumber"]),
                    new XElement("DataWystawieniaFaktury", (string)metadata["issueDate"]),
                    new XElement("DataPrzeslaniaDokumentu", (string)element["acquisitionDate"]),
                    new XElement("DataNadaniaNumeruKSeF", (string)element["permanentStorageDate"]),
                    new XElement("SkrotDokumentu", (string)element["invoiceHash"]),
                    new XElement("TrybWysylki", "Online")));
            call.Answer(200, "application/xml", new XDeclaration("1.0", "UTF-8", null) + upo.ToString());
        }

        private static bool Concerns(JsonNode metadata, string nip, string subjectType) =>
            (subjectType == "Subject1" && (string)metadata["seller"]["nip"] == nip) ||
            (subjectType == "Subject2" && (string)metadata["buyer"]["identifier"]["type"] == "Nip" && (string)metadata["buyer"]["identifier"]["value"] == nip);

        private void QueryMetadata(Call call)
        {
            Context context = Access(call, "InvoiceRead");
            if (context == null)
                return;
            JsonNode body = Body(call);
            string subjectType = (string)body?["subjectType"], field = (string)body?["dateRange"]?["dateType"];
            field = field == "Issue" ? "issueDate" : field == "Invoicing" ? "invoicingDate" : field == "PermanentStorage" ? "permanentStorageDate" : null;
            DateTime? Date(JsonNode value) => DateTime.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime date) ? date : (DateTime?)null;
            DateTime? from = Date(body?["dateRange"]?["from"]), to = Date(body?["dateRange"]?["to"]) ?? DateTime.MaxValue;
            if ((subjectType != "Subject1" && subjectType != "Subject2") || field == null || from == null)
            {
                Error(call, 400, 21405, "Błąd walidacji danych wejściowych.", "Wymagane: subjectType (Subject1 lub Subject2), dateRange z dateType i from.");
                return;
            }
            int.TryParse(call.Query["pageSize"], out int size);
            int.TryParse(call.Query["pageOffset"], out int page);
            size = size <= 0 ? 10 : Math.Min(size, 250);
            IEnumerable<JsonNode> found = Store.Invoices.Select(e => e["metadata"]).Where(m => m != null && Concerns(m, context.Nip, subjectType) && Date(m[field]) >= from && Date(m[field]) <= to);
            found = call.Query["sortOrder"] == "Desc" ? found.OrderByDescending(m => Date(m[field])) : found.OrderBy(m => Date(m[field]));
            List<JsonNode> list = found.ToList();
            call.Json(new JsonObject
            {
                ["hasMore"] = list.Count > (page + 1) * size,
                ["isTruncated"] = false,
                ["invoices"] = new JsonArray(list.Skip(page * size).Take(size).Select(m => JsonNode.Parse(m.ToJsonString())).ToArray())
            }.ToJsonString());
        }

        private void Download(Call call, string ksefNumber)
        {
            Context context = Access(call, "InvoiceRead");
            if (context == null)
                return;
            JsonNode metadata = Store.Invoices.Select(e => e["metadata"]).FirstOrDefault(m => m != null && (string)m["ksefNumber"] == ksefNumber);
            if (metadata == null || !(Concerns(metadata, context.Nip, "Subject1") || Concerns(metadata, context.Nip, "Subject2")))
                Error(call, 404, 21164, "Faktura o podanym identyfikatorze nie istnieje.", ksefNumber);
            else
                call.Answer(200, "application/xml", File.ReadAllBytes(Store.InvoiceFile(ksefNumber)));
        }

        #endregion

        #region Tokens, certificates and permissions

        private JsonArray Credentials(Context context, string kind)
        {
            JsonObject subject = Store.Subject(context.Nip);
            if (subject == null)
            {
                subject = new JsonObject { ["nip"] = context.Nip, ["name"] = "", ["tokens"] = new JsonArray(), ["certificates"] = new JsonArray() };
                Store.Data["subjects"].AsArray().Add(subject);
            }
            return subject[kind].AsArray();
        }

        private void MakeToken(Call call)
        {
            Context context = Access(call, "CredentialsManage");
            if (context == null)
                return;
            JsonNode body = Body(call);
            string[] permissions = body?["permissions"]?.AsArray().Select(p => (string)p).ToArray() ?? new string[0];
            if (permissions.Length == 0 || permissions.Except(AllPermissions).Any() || string.IsNullOrWhiteSpace((string)body["description"]))
            {
                Error(call, 400, 21405, "Błąd walidacji danych wejściowych.", "Wymagane: opis i uprawnienia spośród " + string.Join(", ", AllPermissions) + ".");
                return;
            }
            string reference = KSeFStore.Reference("EC");
            string token = reference + "|nip-" + context.Nip + "|" + KSeFStore.Hex(32).ToLowerInvariant();
            Credentials(context, "tokens").Add(new JsonObject
            {
                ["referenceNumber"] = reference,
                ["token"] = token,
                ["description"] = (string)body["description"],
                ["requestedPermissions"] = Array(permissions),
                ["dateCreated"] = KSeFStore.Date(DateTime.UtcNow),
                ["status"] = "Active"
            });
            Store.Save();
            call.Json(new JsonObject { ["referenceNumber"] = reference, ["token"] = token }.ToJsonString(), 202);
        }

        private void ListTokens(Call call)
        {
            Context context = Access(call, "CredentialsRead", "CredentialsManage");
            if (context == null)
                return;
            JsonArray list = new JsonArray();
            foreach (JsonNode token in Credentials(context, "tokens"))
            {
                JsonObject copy = JsonNode.Parse(token.ToJsonString()).AsObject();
                copy.Remove("token");
                copy["authorIdentifier"] = Identifier("Nip", context.Nip);
                copy["contextIdentifier"] = Identifier("Nip", context.Nip);
                list.Add(copy);
            }
            call.Json(new JsonObject { ["tokens"] = list, ["continuationToken"] = null }.ToJsonString());
        }

        /// <summary>Marks the credential of the reference revoked, or answers that there is none.</summary>
        private void Revoke(Call call, string kind, string key, string value)
        {
            Context context = Access(call, "CredentialsManage");
            if (context == null)
                return;
            JsonNode credential = Credentials(context, kind).FirstOrDefault(c => (string)c[key] == value);
            if (credential == null)
            {
                Error(call, 404, 21000, "Nie znaleziono " + (kind == "tokens" ? "tokenu" : "certyfikatu") + " " + value + ".");
                return;
            }
            credential["status"] = "Revoked";
            credential["revocationDate"] = KSeFStore.Date(DateTime.UtcNow);
            Store.Save();
            call.Answer(204, "text/plain", "");
        }

        private void RevokeToken(Call call, string reference) => Revoke(call, "tokens", "referenceNumber", reference);

        private void RevokeCertificate(Call call, string serial) => Revoke(call, "certificates", "certificateSerialNumber", serial);

        private void EnrollmentData(Call call)
        {
            Context context = Access(call, "CredentialsRead", "CredentialsManage");
            if (context == null)
                return;
            string name = (string)Store.Subject(context.Nip)?["name"];
            call.Json(new JsonObject
            {
                ["commonName"] = name,
                ["countryName"] = "PL",
                ["organizationName"] = name,
                ["organizationIdentifier"] = "VATPL-" + context.Nip
            }.ToJsonString());
        }

        /// <summary>Issues a certificate from the CSR, whose signature must hold and whose subject must name the
        /// context as organizationIdentifier VATPL-NIP, valid for two years from validFrom (from now when none).</summary>
        private void Enroll(Call call)
        {
            Context context = Access(call, "CredentialsManage");
            if (context == null)
                return;
            JsonNode body = Body(call);
            string type = (string)body?["certificateType"], name = (string)body?["certificateName"];
            Pkcs10CertificationRequest request = null;
            try
            {
                request = new Pkcs10CertificationRequest(Convert.FromBase64String((string)body["csr"]));
                if (!request.Verify())
                    request = null;
            }
            catch (Exception)
            {
            }
            Org.BouncyCastle.Asn1.X509.X509Name subject = request?.GetCertificationRequestInfo().Subject;
            if (request == null || (type != "Authentication" && type != "Offline") || string.IsNullOrWhiteSpace(name))
            {
                Error(call, 400, 25001, "Nieprawidłowy wniosek certyfikacyjny.", "Wymagane: certificateName, certificateType (Authentication lub Offline) i csr podpisany kluczem, którego dotyczy.");
                return;
            }
            if (!subject.GetValueList(OrganizationIdentifier).Cast<string>().Contains("VATPL-" + context.Nip))
            {
                Error(call, 400, 25002, "Dane podmiotu we wniosku nie zgadzają się z danymi do certyfikatu.", "Wymagany organizationIdentifier VATPL-" + context.Nip + ".");
                return;
            }
            DateTime from = DateTime.TryParse((string)body["validFrom"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime date) ? date : DateTime.UtcNow;
            // The certificate is issued at once, signed with this stub's key, and it appears in
            // the list and retrieve answers as soon as the call returns. KSeF processes an
            // enrollment after answering, and the certificate can be retrieved only once the
            // enrollment's status reports it issued.
            X509Certificate certificate = KSeFStore.Issue(Store.Certificate.SubjectDN, subject, request.GetPublicKey(), Store.Key.Private, from, from.AddYears(2));
            string reference = KSeFStore.Reference("CE");
            Credentials(context, "certificates").Add(new JsonObject
            {
                ["certificateSerialNumber"] = certificate.SerialNumber.ToString(16).ToUpperInvariant(),
                ["name"] = name,
                ["type"] = type,
                ["commonName"] = subject.GetValueList(Org.BouncyCastle.Asn1.X509.X509Name.CN).Cast<string>().FirstOrDefault() ?? "",
                ["status"] = "Active",
                ["subjectIdentifier"] = Identifier("Nip", context.Nip),
                ["validFrom"] = KSeFStore.Date(certificate.NotBefore),
                ["validTo"] = KSeFStore.Date(certificate.NotAfter),
                ["requestDate"] = KSeFStore.Date(DateTime.UtcNow),
                ["referenceNumber"] = reference,
                ["certificate"] = Convert.ToBase64String(certificate.GetEncoded())
            });
            Store.Save();
            call.Json(new JsonObject { ["referenceNumber"] = reference, ["timestamp"] = KSeFStore.Date(DateTime.UtcNow) }.ToJsonString(), 202);
        }

        private void ListCertificates(Call call)
        {
            Context context = Access(call, "CredentialsRead", "CredentialsManage");
            if (context == null)
                return;
            JsonArray list = new JsonArray();
            foreach (JsonNode certificate in Credentials(context, "certificates"))
            {
                JsonObject copy = JsonNode.Parse(certificate.ToJsonString()).AsObject();
                copy.Remove("certificate");
                list.Add(copy);
            }
            call.Json(new JsonObject { ["certificates"] = list, ["hasMore"] = false }.ToJsonString());
        }

        private void RetrieveCertificates(Call call)
        {
            Context context = Access(call, "CredentialsRead", "CredentialsManage");
            if (context == null)
                return;
            string[] serials = Body(call)?["certificateSerialNumbers"]?.AsArray().Select(s => (string)s).ToArray() ?? new string[0];
            call.Json(new JsonObject
            {
                ["certificates"] = new JsonArray(Credentials(context, "certificates").Where(c => serials.Contains((string)c["certificateSerialNumber"]))
                    .Select(c => (JsonNode)new JsonObject
                    {
                        ["certificate"] = (string)c["certificate"],
                        ["certificateName"] = (string)c["name"],
                        ["certificateSerialNumber"] = (string)c["certificateSerialNumber"],
                        ["certificateType"] = (string)c["type"]
                    }).ToArray())
            }.ToJsonString());
        }

        private void QueryPermissions(Call call)
        {
            Context context = Access(call);
            if (context == null)
                return;
            JsonNode body = Body(call);
            string[] asked = body?["permissionTypes"]?.AsArray().Select(p => (string)p).ToArray() ?? AllPermissions;
            string nip = (string)body?["contextIdentifier"]?["value"] ?? context.Nip;
            call.Json(new JsonObject
            {
                ["permissions"] = new JsonArray(context.Permissions.Where(p => nip == context.Nip && asked.Contains(p)).Select(p => (JsonNode)new JsonObject
                {
                    // A new random id is made for every permission on every query, so ids never
                    // repeat between answers. The permissions listed are those of the token or
                    // certificate the caller authenticated with. KSeF, by contrast, returns stored
                    // grants whose ids stay the same, so they can be referred to later.
                    ["id"] = Guid.NewGuid().ToString(),
                    ["contextIdentifier"] = Identifier("Nip", context.Nip),
                    ["authorizedIdentifier"] = Identifier("Nip", context.Nip),
                    ["permissionScope"] = p,
                    ["description"] = context.Method == "Token" ? (string)context.Credential["description"] : "Właściciel",
                    ["permissionState"] = "Active",
                    ["startDate"] = (string)(context.Credential["dateCreated"] ?? context.Credential["validFrom"]),
                    ["canDelegate"] = false
                }).ToArray()),
                ["hasMore"] = false
            }.ToJsonString());
        }

        #endregion
    }
}
