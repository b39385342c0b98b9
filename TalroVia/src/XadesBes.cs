/*
 * Produces an enveloping XAdES-BES signature: the document is placed inside a ds:Object of a fixed
 * XML template and signed with a certificate's RSA or ECDSA private key. Sign fills the template
 * in stages through numbered placeholders. Ids, signing time and certificate data go in first,
 * then the SHA-256 digest of the data object, then the digest of SignedProperties, then the
 * signature over SignedInfo, and finally the certificate itself. Each digest is taken over the
 * canonical form of an element read back from the partly filled text, so each stage must finish
 * before the next one parses the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
namespace TalroVia
{
    public class XadesBes
    {
		/// <summary>
		/// Picks the first certificate in the current user's store whose ToString() text equals
		/// idCertyficate and signs with the current UTC time. If none matches, cert stays null and
		/// the second overload throws ArgumentNullException.
		/// </summary>
		public string Sign(string value, string idCertyficate)
        {
            X509Certificate2 cert = null;
            X509Store store = new X509Store(StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            var certEnum = store.Certificates.GetEnumerator();
            while (certEnum.MoveNext())
            {
                var currentCert = certEnum.Current;
                if (currentCert.ToString() == idCertyficate)
                {
                    cert = currentCert;
                    break;
                }
            }
            return Sign(value, cert, DateTime.UtcNow);
        }
		public string Sign(string value, X509Certificate2 certificate, DateTime signingTime)
		{
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }
            // The key type is decided from the public key's OID value or its friendly name. isRsa
            // only controls whether an RSAKeyValue is added to KeyInfo, while useEcdsa chooses the
            // signature algorithm, so a key that matches neither test is signed with the RSA
            // algorithm.
            bool isRsa = certificate.PublicKey.Oid != null &&
                         (certificate.PublicKey.Oid.Value == "1.2.840.113549.1.1.1" ||
                          certificate.PublicKey.Oid.FriendlyName != null &&
                          certificate.PublicKey.Oid.FriendlyName.IndexOf("RSA", StringComparison.OrdinalIgnoreCase) >= 0);

            bool isEcdsa = certificate.PublicKey.Oid != null &&
                           (certificate.PublicKey.Oid.Value == "1.2.840.10045.2.1" ||
                            (certificate.PublicKey.Oid.FriendlyName != null &&
                             certificate.PublicKey.Oid.FriendlyName.IndexOf("ECDSA", StringComparison.OrdinalIgnoreCase) >= 0) ||
                            (certificate.PublicKey.Oid.FriendlyName != null &&
                             certificate.PublicKey.Oid.FriendlyName.IndexOf("EC", StringComparison.OrdinalIgnoreCase) >= 0));

            bool useEcdsa = isEcdsa;
            string signatureMethod = useEcdsa
                ? "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256"
                : "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

            string rsaKeyValue = "";
            if (isRsa)
            {
                var rsaPublicKey = certificate.GetRSAPublicKey();
                if (rsaPublicKey == null)
                {
                    throw new CryptographicException("Brak klucza publicznego RSA w certyfikacie.");
                }
                var rsaParameters = rsaPublicKey.ExportParameters(false);
                string modulus = Convert.ToBase64String(rsaParameters.Modulus);
                string exponent = Convert.ToBase64String(rsaParameters.Exponent);
                // Modulus and exponent are written as Base64 of the bytes ExportParameters
                // returns.
                rsaKeyValue = $"<ds:KeyValue><ds:RSAKeyValue><ds:Modulus>{modulus}</ds:Modulus><ds:Exponent>{exponent}</ds:Exponent></ds:RSAKeyValue></ds:KeyValue>";
            }

            // Placeholders are filled with plain string Replace, not string.Format. {0} is the
            // data, {1} to {8} are ids, {11} to {14} are signed properties, {15} and {16} are the
            // two reference digests, {19} is the signature value and {20} is the certificate. The
            // interpolated KeyInfo line writes {{20}} so that it stays the literal {20}. Reference
            // {3} points at data object {5}, and reference {4} points at SignedProperties {6}.
            string signatureTemplate = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
				"<ds:Signature Id=\"{1}\" xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\">" +
				"<ds:SignedInfo Id=\"{2}\">" +
				"<ds:CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\"/>" +
				$"<ds:SignatureMethod Algorithm=\"{signatureMethod}\"/>" +
				"<ds:Reference Id=\"{3}\" URI=\"#{5}\">" +
				"<ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"/>" +
				"<ds:DigestValue>{15}</ds:DigestValue>" +
				"</ds:Reference>" +
				"<ds:Reference Id=\"{4}\" URI=\"#{6}\" Type=\"http://uri.etsi.org/01903#SignedProperties\">" +
				"<ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"/>" +
				"<ds:DigestValue>{16}</ds:DigestValue>" +
				"</ds:Reference>" +
				"</ds:SignedInfo>" +
				"<ds:SignatureValue Id=\"{7}\">{19}</ds:SignatureValue>" +
				$"<ds:KeyInfo>{rsaKeyValue}<ds:X509Data><ds:X509Certificate>{{20}}</ds:X509Certificate></ds:X509Data></ds:KeyInfo>" +
				"<ds:Object><xades:QualifyingProperties xmlns:xades=\"http://uri.etsi.org/01903/v1.3.2#\" Id=\"{8}\" Target=\"#{1}\">" +
				"<xades:SignedProperties xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:xades=\"http://uri.etsi.org/01903/v1.3.2#\" Id=\"{6}\">" +
				"<xades:SignedSignatureProperties>" +
				"<xades:SigningTime>{11}</xades:SigningTime>" +
				"<xades:SigningCertificate>" +
				"<xades:Cert>" +
				"<xades:CertDigest>" +
				"<ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"></ds:DigestMethod>" +
				"<ds:DigestValue>{14}</ds:DigestValue>" +
				"</xades:CertDigest>" +
				"<xades:IssuerSerial>" +
				"<ds:X509IssuerName>{12}</ds:X509IssuerName>" +
				"<ds:X509SerialNumber>{13}</ds:X509SerialNumber>" +
				"</xades:IssuerSerial>" +
				"</xades:Cert>" +
				"</xades:SigningCertificate>" +
				"</xades:SignedSignatureProperties>" +
				"<xades:SignedDataObjectProperties>" +
				"<xades:DataObjectFormat ObjectReference=\"#{3}\">" +
				"<xades:Description></xades:Description>" +
				"<xades:MimeType>text/xml</xades:MimeType>" +
				"<xades:Encoding>http://www.w3.org/2000/09/xmldsig#base64</xades:Encoding>" +
				"</xades:DataObjectFormat>" +
				"</xades:SignedDataObjectProperties>" +
				"</xades:SignedProperties>" +
				"</xades:QualifyingProperties>" +
				"</ds:Object>" +
				"<ds:Object xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" Id=\"{5}\" MimeType=\"text/xml\">{0}</ds:Object>" +
				"</ds:Signature>";

            // A leading XML declaration is removed, whatever its form, so that it does not stay
            // inside ds:Object.
            value = Regex.Replace(value, @"^\s*<\?xml\s[^>]*\?>", "");
			// value goes in as raw markup, so it must be well-formed XML for the later
			// XDocument.Parse calls to succeed.
			string signatureUnsigned = signatureTemplate.Replace("{0}", value);
			// id1 is kept in a variable because the XPath query below must find the data object by
			// this Id; the other ids are only needed inside the text.
			string id1 = "id-" + Guid.NewGuid().ToString();
			// SigningTime uses the sortable "s" format with Z appended, so 09:05:03 becomes
			// T09:05:03Z. The issuer loses the space after each comma, and HexToDecimal turns the
			// hex serial number into decimal.
			string signature = signatureUnsigned
				.Replace("{1}", "id-" + Guid.NewGuid().ToString())
				.Replace("{2}", "id-" + Guid.NewGuid().ToString())
				.Replace("{3}", "id-" + Guid.NewGuid().ToString())
				.Replace("{4}", "id-" + Guid.NewGuid().ToString())
				.Replace("{5}", id1)
				.Replace("{6}", "id-" + Guid.NewGuid().ToString())
				.Replace("{7}", "id-" + Guid.NewGuid().ToString())
				.Replace("{8}", "id-" + Guid.NewGuid().ToString())
				.Replace("{11}", signingTime.ToString("s") + "Z")
				.Replace("{12}", certificate.Issuer.Replace(", ", ","))
				.Replace("{13}", HexToDecimal(certificate.SerialNumber))
				.Replace("{14}", Convert.ToBase64String(new SHA256Managed().ComputeHash(certificate.GetRawCertData())));
			// The data object is located by its Id and read back as outer XML; DigestValue then
			// canonicalizes that text and hashes it to fill {15}.
			var reader1 = XDocument.Parse(signature, LoadOptions.PreserveWhitespace)
								  .XPathSelectElement("//*[local-name()='Object']" +
													"[@*[local-name()='Id' and .='" + id1 + "']]")
								  .CreateReader();
			reader1.MoveToContent();
			string objectC14n = reader1.ReadOuterXml();
			string signature2 = signature.Replace("{15}", DigestValue(objectC14n, true));
			// SignedProperties carries its own ds and xades namespace declarations in the
			// template, so the extracted text declares every prefix it uses.
			var reader2 = XDocument.Parse(signature2, LoadOptions.PreserveWhitespace)
								  .XPathSelectElement("//*[local-name()='SignedProperties']")
								  .CreateReader();
			reader2.MoveToContent();
			string signedPropertiesC14n = reader2.ReadOuterXml();
			string signature3 = signature2.Replace("{16}", DigestValue(signedPropertiesC14n, true));
			// SignedInfo is read only after {15} and {16} are filled, because both digests are
			// part of what the signature covers.
			var reader3 = XDocument.Parse(signature3, LoadOptions.PreserveWhitespace)
								  .XPathSelectElement("//*[local-name()='SignedInfo']")
								  .CreateReader();
			reader3.MoveToContent();
			string signedInfoC14n = reader3.ReadOuterXml();
			// Neither the signature value nor the certificate sits inside an element that was
			// hashed, so filling them last leaves every digest valid.
			string signature4 = signature3.Replace("{19}", SignatureValue(signedInfoC14n, certificate, useEcdsa));
			return signature4.Replace("{20}", Convert.ToBase64String(certificate.GetRawCertData()));
		}
        /// <summary>
        /// Hashes the SignedInfo text with SHA-256 through DigestValue and signs that hash. ECDSA
        /// returns the raw SignHash output, which .NET gives as r and s concatenated, while RSA
        /// uses PKCS#1 v1.5 with SHA-256; both results are Base64. A missing or inaccessible
        /// private key, or a failed signing, raises CryptographicException, and a signing failure
        /// keeps the original exception as the inner one.
        /// </summary>
        private string SignatureValue(string value, X509Certificate2 certificate, bool useEcdsa)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }
            byte[] signData = Convert.FromBase64String(DigestValue(value, true));
            if (useEcdsa)
            {
                using (var ecdsa = certificate.GetECDsaPrivateKey())
                {
                    if (ecdsa == null)
                    {
                        throw new CryptographicException("Brak klucza prywatnego ECDSA w certyfikacie lub brak dostępu do klucza.");
                    }
                    try
                    {
                        byte[] signedValue = ecdsa.SignHash(signData);
                        return Convert.ToBase64String(signedValue);
                    }
                    catch (CryptographicException ex)
                    {
                        throw new CryptographicException("Podpisanie danych ECDSA nie powiodło się.", ex);
                    }
                }
            }
            else
            {
                using (var rsa = certificate.GetRSAPrivateKey())
                {
                    if (rsa == null)
                    {
                        throw new CryptographicException("Brak klucza prywatnego RSA w certyfikacie lub brak dostępu do klucza.");
                    }
                    try
                    {
                        byte[] signedValue = rsa.SignHash(signData, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                        return Convert.ToBase64String(signedValue);
                    }
                    catch (CryptographicException ex)
                    {
                        throw new CryptographicException("Podpisanie danych RSA nie powiodło się.", ex);
                    }
                }
            }
        }
		/// <summary>
		/// Turns CRLF pairs into LF, optionally canonicalizes with C14n, and returns the Base64
		/// SHA-256 of the UTF-8 bytes. For example, "a\r\nb" is hashed as "a\nb"; without the
		/// transform a lone CR is kept.
		/// </summary>
		public string DigestValue(string value, bool useC14NTransform)
		{
			value = value.Replace(Convert.ToChar(13).ToString() + Convert.ToChar(10).ToString(),
								  Convert.ToChar(10).ToString());
			if (useC14NTransform)
			{
				value = C14n(value);
			}
			Stream stream1 = new MemoryStream(UTF8Encoding.UTF8.GetBytes(value));
            var algorithm1 = new SHA256Managed();
			return Convert.ToBase64String(algorithm1.ComputeHash(stream1));
		}
		/// <summary>
		/// Runs the text through XmlDsigC14NTransform, whose default constructor leaves out
		/// comments, and decodes the canonical output as UTF-8.
		/// </summary>
		public string C14n(string xml)
		{
			using (var stream1 = new MemoryStream(UTF8Encoding.UTF8.GetBytes(xml)))
			{
				XmlDsigC14NTransform transform1 = new XmlDsigC14NTransform();
				transform1.LoadInput(stream1);
				MemoryStream stream2 = transform1.GetOutput() as MemoryStream;
				return UTF8Encoding.UTF8.GetString(stream2.ToArray());
			}
		}
        /// <summary>
        /// Converts a hex serial number of any length to decimal digits, so values longer than 64
        /// bits still convert. stack holds decimal digits, least significant first. Each hex digit
        /// multiplies the whole number by 16 and adds the digit, carrying through the list and
        /// appending digits for any leftover carry. For example, "1F" gives [1] after 1, then
        /// 1*16+15=31 gives [1,3], which reverses to "31". An empty string gives "0", and a non-hex
        /// character throws FormatException.
        /// </summary>
        private string HexToDecimal(string hex)
        {
            var stack = new List<int> { 0 };
            foreach (char c in hex)
            {
                int value = Convert.ToInt32(c.ToString(), 16);
                for (int j = 0; j < stack.Count; j++)
                {
                    int temp = (stack[j] * 16) + value;
                    stack[j] = temp % 10;
                    value = temp / 10;
                }
                while (value > 0)
                {
                    stack.Add(value % 10);
                    value = value / 10;
                }
            }
            return new string(stack.Select(i => (char)(i + '0')).Reverse().ToArray());
        }
    }
}
