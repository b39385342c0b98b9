/*
 * Wraps the KSeF REST API. Most public methods build a JSON or XML body, send it through the
 * Internet helper (adding a Bearer header where a token is given) and turn the answer into a
 * JsonNode with ToJsonNode. Authentication starts with AuthChallenge. The challenge then goes
 * either into a XAdES-signed request (GetAuthRequest, then AuthXades) or into an
 * RSA-OAEP-encrypted KSeF token (AuthToken), and the tokens that come back feed AuthRedeem,
 * AuthTokenRefresh and the token argument of every other call. Interactive sending keeps state in
 * the instance: SessionOnlineOpen creates the AES key and IV that SessionOnlineSendInvoice later
 * uses, so on one object the open call must come before any send.
 */
using System;
using System.ComponentModel.Design;
using System.Net;
using System.IO;
using Galnevex.Library;
using System.Text.Json.Nodes;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Text;

using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using System.Net.Http.Headers;
using Org.BouncyCastle.Utilities.Collections;
using static System.Net.WebRequestMethods;
using System.Reflection.Emit;
using Org.BouncyCastle.Security.Certificates;
using Org.BouncyCastle.Asn1.X500;


namespace TalroVia.KSeF {
    public class KSeFOnLine {
        /// <summary>
        /// Every endpoint is this base plus a path, so changing it moves all calls at once.
        /// </summary>
        private const string KSEF_URI = "https://api.ksef.mf.gov.pl/v2";

        /// <summary>
        /// Values for contextIdentifier.type. AuthChallenge takes the type as a parameter, while
        /// AuthToken and QueryPersonalGrants always send IdentifierTypeNIP.
        /// </summary>
        public static string IdentifierTypeNIP = "Nip";
        public static string IdentifierTypePESEL = "Pesel";

        /// <summary>
        /// Session key material. SessionOnlineOpen sets it and SessionOnlineSendInvoice reads it.
        /// Opening a second session on the same instance replaces both values, so invoices for the
        /// earlier session can no longer be encrypted with its key.
        /// </summary>
        private byte[] keyBytes;
        private byte[] ivBytes;

        /// <summary>
        /// The token is sent as "Bearer &lt;token&gt;" in the Authorization header, the form every
        /// authenticated call below uses.
        /// </summary>
        private WebHeaderCollection Header(string token) {
            return new WebHeaderCollection() { { "Authorization", "Bearer " + token } };
        }

        /// <summary>
        /// A null stream and a body that does not parse as JSON both give null, so callers must
        /// null-check before indexing the result.
        /// </summary>
        private JsonNode ToJsonNode(Stream json) {
            // The answer is closed once read, so its connection is free for the next call.
            try {
                using (json)
                    return json != null ? JsonNode.Parse(json) : null;
            }
            catch { 
                return null; 
            }
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Tokeny-KSeF/paths/~1tokens~1{referenceNumber}/delete
        public JsonNode DeleteToken(string token, string referenceNumber) {
            // The answer is not parsed, and callers always get null back.
            Internet.Delete(KSEF_URI + "/tokens/" + referenceNumber, "application/json", Header(token));

            return null;
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Tokeny-KSeF/paths/~1tokens/post
        public JsonNode CreateToken(
            string token,
            string description,
            bool invoiceRead,
            bool invoiceWrite,
            bool credentialsRead,
            bool credentialsManage,
            bool subunitManage,
            bool enforcementOperations
        ) {
            JSON json;
            JsonNode jn;

            json = new JSON();

            // Only the flags passed as true become entries, so with all six false the permissions
            // array is empty.
            json.OpenTable("permissions");
            if (invoiceRead) json.AddElement("InvoiceRead");
            if (invoiceWrite) json.AddElement("InvoiceWrite");
            if (credentialsRead) json.AddElement("CredentialsRead");
            if (credentialsManage) json.AddElement("CredentialsManage");
            if (subunitManage) json.AddElement("SubunitManage");
            if (enforcementOperations) json.AddElement("EnforcementOperations");
            json.CloseTable();
            json.Add("description", description, false);

            jn = ToJsonNode(Internet.Post(KSEF_URI + "/tokens", json.ToString(), "application/json", Header(token)));

            return jn;
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Tokeny-KSeF/paths/~1tokens/get
        public JsonNode Tokens(string token) {
            return ToJsonNode(Internet.Get(KSEF_URI + "/tokens", Header(token)));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Bezpieczenstwo-klucze-publiczne/paths/~1security~1public-key-certificates/get
        public JsonNode SecurityPublicKeyCertificates() {
            return ToJsonNode(Internet.Get(KSEF_URI + "/security/public-key-certificates"));
        }

        /// <summary>
        /// Picks the base64 certificate for one usage from the public-key list. AuthToken asks for
        /// "KsefTokenEncryption" and RsaEncryptAesKey for "SymmetricKeyEncryption". With no match
        /// the result is an empty string, which then fails in Convert.FromBase64String or in the
        /// certificate constructor.
        /// </summary>
        public string SecurityPublicKeyCertificates(string usage) {
            JsonNode jnLocal;

            jnLocal = SecurityPublicKeyCertificates();
            foreach (JsonNode jn in jnLocal.AsArray()) {
                // Only the first entry of each certificate's usage array is compared, so a
                // certificate whose matching usage is listed second is skipped.
                if (jn["usage"][0].ToString() == usage)
                    return jn["certificate"].ToString();
            }

            return "";
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Autoryzacja/paths/~1api~1online~1Session~1AuthorisationChallenge/post
        public JsonNode AuthChallenge(string nip, string type) {
            // Sent without an Authorization header, because this is the first step of signing in.
            // The returned challenge goes into GetAuthRequest or AuthToken.
            JSON json = new JSON();

            json.Open("contextIdentifier");
            json.Add("type", type, false);
            json.Add("value", nip, false);
            json.Close();
            return ToJsonNode(Internet.Post(KSEF_URI + "/auth/challenge", json.ToString(), "application/json"));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Autoryzacja/paths/~1api~1online~1Session~1InitToken/post
        // https://ksef-test.mf.gov.pl/docs/examples/AuthTokenRequest.xml
        public string GetAuthRequest(string challenge, string identifier) {
            XMLBuilder xb = new XMLBuilder();

            xb.Open("AuthTokenRequest", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance", "xmlns:xsd", "http://www.w3.org/2001/XMLSchema", "xmlns", "http://ksef.mf.gov.pl/auth/token/2.0");
            xb.Add("Challenge", challenge, false);
            xb.Open("ContextIdentifier");
            // Whatever the identifier type, the element is always Nip and holds only the digits,
            // so "123-456-78-90" becomes "1234567890".
            xb.Add("Nip", Utils.OnlyNumbers(identifier), false);
            xb.Close("ContextIdentifier");
            xb.Add("SubjectIdentifierType", "certificateSubject", false);
            xb.Close("AuthTokenRequest");

            return xb.ToString();
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Autoryzacja/paths/~1api~1online~1Session~1XadesSignature/post
        public JsonNode AuthXades(string xml) {
            // Posts an already signed XML document as application/xml. The two overloads below
            // sign first and then call this one.
            return ToJsonNode(Internet.Post(KSEF_URI + "/auth/xades-signature", xml, "application/xml"));
        }

        public JsonNode AuthXades(string xml, string idCertificate) {
            XadesBes x = new XadesBes();
            string signatureXML;

            signatureXML = x.Sign(xml, idCertificate);

            return AuthXades(signatureXML);
        }

        public JsonNode AuthXades(string xml, X509Certificate2 certificate) {
            XadesBes x = new XadesBes();
            string signatureXML;

            // The signing time is the current UTC time, taken at the moment of the call.
            signatureXML = x.Sign(xml, certificate, DateTime.UtcNow);

            return AuthXades(signatureXML);
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Autoryzacja/paths/~1api~1online~1Session~1AuthorisationRedeemToken/post
        // timestamp - format: "s" = 2024-09-25T13:52:49.7331604+02:00
        public JsonNode AuthToken(string challenge, string identifier, string token, string timestamp) {
            long tsUnixMs;
            string tokenAndTimestamp;

            // The timestamp is parsed, moved to UTC and turned into Unix milliseconds, with the
            // fraction below one millisecond cut off. For token "abc" and an instant 1500.7 ms
            // after the epoch, the plaintext is "abc|1500".
            tsUnixMs = new DateTimeOffset(DateTime.Parse(timestamp).ToUniversalTime()).ToUnixTimeMilliseconds();
            tokenAndTimestamp = token + "|" + tsUnixMs.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // The encryption certificate is fetched from the service on every call, which adds one
            // extra request before the token post.
            using (X509Certificate2 publicCert = new X509Certificate2(Convert.FromBase64String(SecurityPublicKeyCertificates("KsefTokenEncryption")))) {
                using (RSA rsa = publicCert.GetRSAPublicKey()) {
                    // RSA-OAEP with SHA-256 through BouncyCastle, as RsaEncryptAesKey: Mono's RSA has no OaepSHA256.
                    OaepEncoding oaep = new OaepEncoding(new RsaEngine(), new Sha256Digest());
                    oaep.Init(true, DotNetUtilities.GetRsaPublicKey(rsa));
                    // The length passed is the string length. That equals the byte count because
                    // ASCII encoding gives one byte per character.
                    byte[] encrypted = oaep.ProcessBlock(Encoding.ASCII.GetBytes(tokenAndTimestamp), 0, tokenAndTimestamp.Length);
                    JSON json = new JSON();

                    json.Add("challenge", challenge, false);
                    json.Open("contextIdentifier");
                    json.Add("type", IdentifierTypeNIP, false);
                    json.Add("value", identifier, false);
                    json.Close();
                    // The service receives the encrypted "token|timestamp" pair as base64 along
                    // with the challenge it issued, and links the two.
                    json.Add("encryptedToken", Convert.ToBase64String(encrypted), false);

                    return ToJsonNode(Internet.Post(KSEF_URI + "/auth/ksef-token", json.ToString(), "application/json"));
                }
            }
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Autoryzacja/paths/~1api~1online~1Session~1AuthorisationSessionToken/post
        public JsonNode AuthTokenRefresh(string token) {
            // No body and no content type are sent. The token in the header is the one being
            // refreshed.
            return ToJsonNode(Internet.Post(KSEF_URI + "/auth/token/refresh", "", "", Header(token)));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Autoryzacja/paths/~1api~1online~1Session~1AuthorisationRedeemToken/post
        public JsonNode AuthRedeem(string token) {
            // Exchanges the temporary authentication token for access and refresh tokens. The body
            // is empty and the token goes in the header.
            return ToJsonNode(Internet.Post(KSEF_URI + "/auth/token/redeem", "", "", Header(token)));
        }

        /// <summary>
        /// Polls the state of an authentication operation by its reference number, typically until
        /// it has finished.
        /// </summary>
        public JsonNode AuthStatus(string token, string referenceNumber) {
            return ToJsonNode(Internet.Get(KSEF_URI + "/auth/" + referenceNumber, Header(token)));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Uprawnienia/paths/~1api~1v2~1permissions~1query~1personal~1grants/post
        public JsonNode QueryPersonalGrants(string token, string identifier) {
            JSON json = new JSON();

            json.Open("contextIdentifier");
            json.Add("type", IdentifierTypeNIP, false);
            json.Add("value", identifier, false);
            json.Close();
            // The query is fixed to active InvoiceWrite and InvoiceRead grants in a NIP context.
            json.OpenTable("permissionTypes");
            json.AddElement("InvoiceWrite");
            json.AddElement("InvoiceRead");
            json.CloseTable();
            json.Add("permissionState", "Active", false);

            return ToJsonNode(Internet.Post(KSEF_URI + "/permissions/query/personal/grants", json.ToString(), "application/json", Header(token)));
        }



        /// <summary>
        /// Creates a fresh random 256-bit key for each session. The IV is 16 bytes because the AES
        /// block size is always 128 bits.
        /// </summary>
        private (byte[] key, byte[] iv) GenerateAesKeyAndIV() {
            using (Aes aes = Aes.Create()) {
                aes.KeySize = 256;
                aes.GenerateKey();
                aes.GenerateIV();
                return (aes.Key, aes.IV);
            }
        }

        /// <summary>
        /// Turns a base64 DER certificate into the BouncyCastle RSA public key that the OAEP engine
        /// needs.
        /// </summary>
        private AsymmetricKeyParameter GetRsaPublicKeyBouncyCastle(string certBase64) {
            var certBytes = Convert.FromBase64String(certBase64);
            var cert = new X509Certificate2(certBytes);
            string certString;

            certString = cert.GetRSAPublicKey().ToXmlString(false);

            var rsaParams = DotNetUtilities.GetRsaPublicKey(cert.GetRSAPublicKey());
            return rsaParams;
        }

        private string RsaEncryptAesKey(byte[] aesKeyBytes) {
            AsymmetricKeyParameter rsaPublicKey;
            string certBase64;

            // Each call fetches the symmetric-key certificate from the service before it encrypts.
            certBase64 = SecurityPublicKeyCertificates("SymmetricKeyEncryption");
            rsaPublicKey = GetRsaPublicKeyBouncyCastle(certBase64);
            // OAEP with SHA-256 over raw RSA. A 32-byte AES key fits easily within one block for
            // any usual RSA key size.
            var engine = new OaepEncoding(
                    new RsaEngine(), new Sha256Digest()
            );

            engine.Init(true, rsaPublicKey);
            return Convert.ToBase64String(
                    engine.ProcessBlock(aesKeyBytes, 0, aesKeyBytes.Length)
            );
        }

        /// <summary>
        /// AES-256-CBC with PKCS7 padding. The output is always longer than the input, rounded up
        /// to the next multiple of 16, so 1000 bytes become 1008 and 1024 become 1040.
        /// </summary>
        private byte[] Encrypt(byte[] xmlBytes, byte[] key, byte[] iv) {
            using (Aes aes = Aes.Create()) {
                aes.KeySize = 256;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                aes.IV = iv;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using (var ms = new MemoryStream()) {
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write)) {

                        cs.Write(xmlBytes, 0, xmlBytes.Length);
                        // Writes the final padded block into the MemoryStream before ToArray reads
                        // it. Without it the last block would be missing.
                        cs.FlushFinalBlock();
                    }

                    return ms.ToArray();
                }
            }
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Sesja-interaktywna/paths/~1sessions~1online/post
        public JsonNode SessionOnlineOpen(string token) {
            // Must run before SessionOnlineSendInvoice on the same instance, because it stores the
            // key and IV that the send uses. The key is sent RSA-encrypted and the IV as plain
            // base64.
            string encryptedSymmetricKey;
            string initializationVectorB;
            JSON json;
            JsonNode jn;

            (keyBytes, ivBytes) = GenerateAesKeyAndIV();
            encryptedSymmetricKey = RsaEncryptAesKey(keyBytes);
            initializationVectorB = Convert.ToBase64String(ivBytes);

            json = new JSON();
            json.Open("formCode");
            // Declares the FA (3) form, so invoices sent in this session have to follow that
            // schema.
            json.Add("systemCode", "FA (3)", false);
            json.Add("schemaVersion", "1-0E", false);
            json.Add("value", "FA", false);
            json.Close();
            json.Open("encryption");
            json.Add("encryptedSymmetricKey", encryptedSymmetricKey, false);
            json.Add("initializationVector", initializationVectorB, false);
            json.Close();


            jn = ToJsonNode(Internet.Post(KSEF_URI + "/sessions/online", json.ToString(), "application/json", Header(token)));

            return jn;
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Sesja-interaktywna/paths/~1sessions~1online~1{referenceNumber}~1invoices/post
        public JsonNode SessionOnlineSendInvoice(string token, string referenceNumber, string xml) {
            byte[] xmlBytes;
            byte[] encryptedInvoiceBytes;
            JSON json;
            JsonNode jn;

            // Sizes and hashes are taken over the UTF-8 bytes, not the string, so an invoice with
            // Polish letters has invoiceSize larger than xml.Length.
            xmlBytes = Encoding.UTF8.GetBytes(xml);
            // Uses the key and IV stored by SessionOnlineOpen, so every invoice in the session is
            // encrypted with the same pair.
            encryptedInvoiceBytes = Encrypt(xmlBytes, keyBytes, ivBytes);

            json = new JSON();
            // Both hashes come from Utils.SHA256, one over the plaintext and one over the
            // ciphertext, and the service checks each against what it receives.
            json.Add("invoiceHash", Utils.SHA256(xmlBytes), false);
            json.Add("invoiceSize", xmlBytes.Length, false);

            json.Add("encryptedInvoiceHash", Utils.SHA256(encryptedInvoiceBytes), false);
            json.Add("encryptedInvoiceSize", encryptedInvoiceBytes.Length, false);
            json.Add("encryptedInvoiceContent", Convert.ToBase64String(encryptedInvoiceBytes), false);
            json.Add("offlineMode", false, false);

            jn = ToJsonNode(Internet.Post(KSEF_URI + "/sessions/online/" + referenceNumber + "/invoices", json.ToString(), "application/json", Header(token)));

            return jn;
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Sesja-interaktywna/paths/~1sessions~1online~1{referenceNumber}~1close/post
        public JsonNode SessionOnlineClose(string token, string referenceNumber) {
            return ToJsonNode(Internet.Post(KSEF_URI + "/sessions/online/" + referenceNumber + "/close", "", "", Header(token)));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Status-sesji-i-faktur/paths/~1api~1online~1Query~1Invoice~1Sync/post
        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Pobieranie-faktur-KSeF/operation/GetInvoice
        // from and to in local time
        public JsonNode InvoicesQuery(string token, string subjectType, DateTime from, DateTime to, int pageSize, int offset) {
            DateTime from3;
            JSON json;

            // A from date older than three months before now is raised to exactly that point. For
            // example, asking for five months back returns only the last three.
            from3 = DateTime.Now.AddMonths(-3);
            if (from <= from3) {
                from = from3;
            }

            json = new JSON();
            json.Add("subjectType", subjectType, false);
            json.Open("dateRange");
            json.Add("dateType", "PermanentStorage", false);
            // Both bounds are converted from local time to UTC. The space in the formatted value
            // becomes "T" and "Z" is appended.
            json.Add("from", Utils.ToDateTimeString(from.ToUniversalTime()).Replace(' ', 'T')+"Z", false);
            json.Add("to", Utils.ToDateTimeString(to.ToUniversalTime()).Replace(' ', 'T') + "Z", false);
            json.Close();

            // Results come in ascending order, one page at a time. To page through, raise offset
            // and keep pageSize the same.
            return ToJsonNode(Internet.Post($"{KSEF_URI}/invoices/query/metadata?pageOffset={offset}&pageSize={pageSize}&sortOrder=Asc", json.ToString(), "application/json", Header(token)));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Status-sesji-i-faktur/paths/~1api~1sessions~1{referenceNumber}~1invoices~1{invoiceReferenceNumber}/get
        public JsonNode InvoiceStatus(string token, string referenceNumber, string invoiceReferenceNumber) {
            return ToJsonNode(Internet.Get(KSEF_URI + "/sessions/" + referenceNumber + "/invoices/" + invoiceReferenceNumber, Header(token)));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Status-sesji-i-faktur/paths/~1api~1sessions~1{referenceNumber}~1invoices~1{invoiceReferenceNumber}/get
        public JsonNode InvoiceUPO(string token, string referenceNumber, string ksefNumber) {
            // Fetches the UPO by the invoice's KSeF number. InvoiceUPO2 below uses the session's
            // invoice reference number instead.
            return ToJsonNode(Internet.Get(KSEF_URI + "/sessions/" + referenceNumber + "/invoices/ksef/" + ksefNumber + "/upo", Header(token)));
        }

        public JsonNode InvoiceUPO2(string token, string referenceNumber, string invoiceReferenceNumber) {
            return ToJsonNode(Internet.Get(KSEF_URI + "/sessions/" + referenceNumber + "/invoices/" + invoiceReferenceNumber + "/upo", Header(token)));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Pobieranie-faktur-KSeF/paths/~1api~1v2~1invoices~1ksef~1{ksefNumber}/get
        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Pobieranie-faktur-KSeF/operation/GetInvoice
        public string InvoiceDownload(string token, string ksefNumber) {
            // Returns the raw invoice XML as a string, without JSON parsing. InvoiceGetAsHTML
            // builds on it.
            return Utils.StreamToString(Internet.Get(KSEF_URI + "/invoices/ksef/" + ksefNumber, Header(token)));
        }


        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Certyfikaty-KSeF/paths/~1certificates~1enrollments~1data/get
        public JsonNode GetCertificateDate(string token) {
            return ToJsonNode(Internet.Get(KSEF_URI + "/certificates/enrollments/data", Header(token)));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Certyfikaty-KSeF/paths/~1certificates~1enrollments/post
        public JsonNode CertificatesEnrollments(string token, string name, string type, string csr) {
            JSON json;

            // Removes line breaks, tabs and the PEM header and footer, so only the base64 body of
            // the CSR is sent.
            csr = csr.Replace("\n", "");
            csr = csr.Replace("\r", "");
            csr = csr.Replace("\t", "");
            csr = csr.Replace("-----BEGIN CERTIFICATE REQUEST-----", "");
            csr = csr.Replace("-----END CERTIFICATE REQUEST-----", "");

            json = new JSON();

            json.Add("certificateName", name, false);
            json.Add("certificateType", type, false);
            json.Add("csr", csr, false);
            // validFrom is the current UTC time to the second, with ".000+00:00" added as
            // milliseconds and offset.
            json.Add("validFrom", DateTime.UtcNow.ToString("s").Replace(' ', 'T') + ".000+00:00", false);

            return ToJsonNode(Internet.Post(KSEF_URI + "/certificates/enrollments", json.ToString(), "application/json", Header(token)));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Certyfikaty-KSeF/paths/~1certificates~1retrieve/post
        public JsonNode CertificatesRetrieve(string token, string certificateSerialNumbers) {
            string[] csn;
            JSON json;

            // Serial numbers come as one comma-separated string. Empty pieces are dropped and the
            // rest trimmed, so "A,,B" becomes ["A","B"].
            csn = certificateSerialNumbers.Split(',');

            json = new JSON();

            json.OpenTable("certificateSerialNumbers");
            foreach (string cs in csn) {
                if (cs != "") 
                    json.AddElement(cs.Trim());
            }
            json.CloseTable();

            return ToJsonNode(Internet.Post(KSEF_URI + "/certificates/retrieve", json.ToString(), "application/json", Header(token)));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Certyfikaty-KSeF/paths/~1certificates~1query/post
        public JsonNode CertificatesQuery(string token) {
            JSON json;

            // A builder with nothing added is posted, so no query filters are sent.
            json = new JSON();

            return ToJsonNode(Internet.Post(KSEF_URI + "/certificates/query", json.ToString(), "application/json", Header(token)));
        }

        // https://ksef-test.mf.gov.pl/docs/v2/index.html#tag/Certyfikaty-KSeF/paths/~1certificates~1%7BcertificateSerialNumber%7D~1revoke/post
        public JsonNode CertificatesRevoke(string token, string certificateSerialNumber) {
            JSON json;

            json = new JSON();
            // The revocation reason is always "Unspecified"; callers cannot choose it.
            json.Add("revocationReason", "Unspecified", false);

            return ToJsonNode(Internet.Post(KSEF_URI + "/certificates/" + certificateSerialNumber + "/revoke", json.ToString(), "application/json", Header(token)));
        }

        public string InvoiceGetAsHTML(string token, string ksefNumber) {
            string xml;
            XPathDocument doc;
            MemoryStream ms;
            System.Xml.Xsl.XslCompiledTransform transform;
            XsltSettings srt;
            XmlUrlResolver urlRes;

            xml = InvoiceDownload(token, ksefNumber);

            // The downloaded XML is read with DTDs prohibited and no resolver, so it cannot pull
            // in external entities.
            doc = new XPathDocument(XmlReader.Create(Utils.ToStream(xml), new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
            ms = new MemoryStream();
            transform = new System.Xml.Xsl.XslCompiledTransform();
            urlRes = new XmlUrlResolver();
            // Allows the document() function in the stylesheet but no embedded script. The URL
            // resolver lets the stylesheet load its imports.
            srt = new XsltSettings(true, false);
            // The stylesheet is picked by a text search for the form variant, 2 or 3. Any other
            // variant returns an empty string with no transform.
            if (xml.IndexOf("WariantFormularza>2<") > 0) {
                transform.Load(Internet.Address("https://crd.gov.pl/wzor/2023/06/29/12648/styl.xsl"), srt, urlRes);
            } else if (xml.IndexOf("WariantFormularza>3<") > 0) {
                transform.Load(Internet.Address("https://crd.gov.pl/wzor/2025/06/25/13775/styl.xsl"), srt, urlRes);
            } else
                return "";

            var argList = new XsltArgumentList();
            transform.Transform(doc, argList, ms);

            // The stream is rewound so that StreamToString reads the HTML from the start and not
            // from the end left by the transform.
            ms.Position = 0;
            return Utils.StreamToString(ms);
        }

    }
}
