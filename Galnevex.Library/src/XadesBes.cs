/*
 * Produces an enveloping XAdES-BES XML signature: the given XML is placed inside the signature's
 * ds:Object and signed with a certificate from the current user's store, picked by serial number.
 * Sign fills a fixed template, puts the digest of the canonicalized object into the Reference,
 * then canonicalizes and hashes SignedInfo and signs that hash with the certificate's RSA private
 * key. SHA256, C14n, Split, HexToDecimal and SignatureValue supply the encoding steps, and
 * CertificatesList lists the serial numbers Sign accepts. The order of steps is fixed, because
 * SignedInfo contains the object digest, so the digest must be in place before SignedInfo is
 * hashed.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Linq;
using System.Xml.Linq;

namespace Galnevex.Library
{
    public class XadesBes
    {   
        public string Sign(string value, string certificateId)
        {            
            // http://www.w3.org/TR/2001/REC-xml-c14n-20010315
            // http://www.w3.org/2001/04/xmlenc#sha256
            // http://www.w3.org/2001/04/xmldsig-more#rsa-sha256
            // OID ObjectIdentifier
            // http://www.w3.org/TR/2001/REC-xml-c14n-20010315
            // http://www.w3.org/2001/04/xmlenc#sha256

            X509Store storeMy = new X509Store(StoreLocation.CurrentUser);
            storeMy.Open(OpenFlags.ReadOnly);
            X509Certificate2 certificate = null;
            // Serial numbers are compared case-insensitively through ToUpper, and the first match
            // is used.
            foreach (X509Certificate2 t in storeMy.Certificates)
            {
                if (t.SerialNumber.ToUpper() == certificateId.ToUpper())
                {
                    certificate = t;
                    break;
                }
            }

            string template = @"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""no""?><ds:Signature xmlns:ds=""http://www.w3.org/2000/09/xmldsig#"" Id=""Signature_{Guid}_47""><ds:SignedInfo Id=""SignedInfo_{Guid}_1f""><ds:CanonicalizationMethod Algorithm=""http://www.w3.org/TR/2001/REC-xml-c14n-20010315""/><ds:SignatureMethod Algorithm=""http://www.w3.org/2001/04/xmldsig-more#rsa-sha256""/><ds:Reference Id=""Reference1_{Guid}_79"" URI=""#Object1_{Guid}""><ds:Transforms><ds:Transform Algorithm=""http://www.w3.org/TR/2001/REC-xml-c14n-20010315""/></ds:Transforms><ds:DigestMethod Algorithm=""http://www.w3.org/2001/04/xmlenc#sha256""/><ds:DigestValue>{SignedObject}</ds:DigestValue></ds:Reference></ds:SignedInfo><ds:SignatureValue Id=""SignatureValue_{Guid}_0c"">{SignatureValue}</ds:SignatureValue><ds:KeyInfo Id=""KeyInfo_{Guid}_7a""><ds:X509Data><ds:X509Certificate>{X509Certificate}</ds:X509Certificate></ds:X509Data></ds:KeyInfo><ds:Object><xades:QualifyingProperties xmlns:xades=""http://uri.etsi.org/01903/v1.3.2#"" Id=""QualifyingProperties_{Guid}_1d"" Target=""#Signature_{Guid}_47""><xades:SignedProperties Id=""SignedProperties_{Guid}_10""><xades:SignedSignatureProperties Id=""SignedSignatureProperties_{Guid}_54""><xades:SigningTime>{SigningTime}</xades:SigningTime><xades:SigningCertificate><xades:Cert><xades:CertDigest><ds:DigestMethod Algorithm=""http://www.w3.org/2001/04/xmlenc#sha256""/><ds:DigestValue>{Certificate}</ds:DigestValue></xades:CertDigest><xades:IssuerSerial><ds:X509IssuerName>{X509IssuerName}</ds:X509IssuerName><ds:X509SerialNumber>{X509SerialNumber}</ds:X509SerialNumber></xades:IssuerSerial></xades:Cert></xades:SigningCertificate></xades:SignedSignatureProperties><xades:SignedDataObjectProperties Id=""SignedDataObjectProperties_{Guid}_15""><xades:DataObjectFormat ObjectReference=""#Reference1_{Guid}_79""><xades:Description></xades:Description><xades:ObjectIdentifier><xades:Identifier Qualifier=""OIDAsURI"">http://www.certum.pl/OIDAsURI/signedFile/1.2.616.1.113527.3.1.1.3.1</xades:Identifier><xades:Description>Opis formatu dokumentu oraz jego pełna nazwa</xades:Description><xades:DocumentationReferences><xades:DocumentationReference>http://www.certum.pl/OIDAsURI/signedFile.pdf</xades:DocumentationReference></xades:DocumentationReferences></xades:ObjectIdentifier><xades:MimeType>text/xml</xades:MimeType></xades:DataObjectFormat></xades:SignedDataObjectProperties></xades:SignedProperties><xades:UnsignedProperties Id=""UnsignedProperties_{Guid}_0b""/></xades:QualifyingProperties></ds:Object><ds:Object Id=""Object1_{Guid}"" MimeType=""text/xml"">{Object}</ds:Object></ds:Signature>";
            // A fresh GUID per call makes every Id in the template unique, and the Reference URI
            // #Object1_ plus the GUID points at the object element.
            string guid = Guid.NewGuid().ToString();

            // A leading XML declaration is removed, whatever its form, so that it does not stay
            // inside ds:Object.
            value = Regex.Replace(value, @"^\s*<\?xml\s[^>]*\?>", "");

            // Fills every placeholder except {SignedObject} and {SignatureValue}: the certificate
            // in base64 wrapped to 64-character lines, the base64 SHA-256 of the raw certificate,
            // the serial converted from hex to decimal, the signing time as sortable UTC time with
            // a trailing Z, and the issuer name.
            string signed = template.Replace("{Object}", value.Trim()).Replace("{Guid}", guid).Replace("{X509Certificate}", Split(Convert.ToBase64String(certificate.GetRawCertData()))).Replace("{Certificate}", Convert.ToBase64String(new SHA256Managed().ComputeHash(certificate.GetRawCertData()))).Replace("{X509SerialNumber}", HexToDecimal(certificate.SerialNumber)).Replace("{SigningTime}", DateTime.UtcNow.ToString("s").Replace(' ', 'T') + "Z").Replace("{X509IssuerName}", certificate.Issuer);

            // Selects the ds:Object whose Id carries this call's GUID, matching by local names so
            // namespace prefixes do not matter, and takes its outer XML as the data to digest.
            XmlReader xmlReader = XDocument.Parse(signed, LoadOptions.PreserveWhitespace).XPathSelectElement("//*[local-name()='Object'][@*[local-name()='Id' and .='Object1_" + guid + "']]").CreateReader(); 
            xmlReader.MoveToContent();
            string signedObject = xmlReader.ReadOuterXml();
            // The canonical SHA-256 of that object becomes the Reference DigestValue; this must
            // happen before SignedInfo is read, because the digest lies inside it.
            string content = signed.Replace("{SignedObject}", SHA256(signedObject, true));

            XmlReader xmlReader2 = XDocument.Parse(content, LoadOptions.PreserveWhitespace).XPathSelectElement("//*[local-name()='SignedProperties']").CreateReader();
            xmlReader2.MoveToContent();
            
            // Parses content again, so the SignedInfo read here already contains the filled
            // digest.
            XmlReader xmlReader1 = XDocument.Parse(content, LoadOptions.PreserveWhitespace).XPathSelectElement("//*[local-name()='SignedInfo']").CreateReader();
            xmlReader1.MoveToContent();
            string signedInfo = xmlReader1.ReadOuterXml();

            // {SignatureValue} lies outside SignedInfo, so filling it last does not change the
            // signed bytes.
            return content.Replace("{SignatureValue}", Split(SignatureValue(signedInfo, certificate)));
        }

        /// <summary>
        /// Inserts CRLF before every 64th character, so a 130-character string becomes lines of 64,
        /// 64 and 2 characters.
        /// </summary>
        private string Split(string content)
        {
            string result = "";
            for (int i = 0; i<content.Length; i++)
            {
                if (i>0 && i % 64 == 0)
                {
                    result += "\r\n";
                }
                result = result + content[i];
            }

            return result;
        }

        private string SignatureValue(string value, X509Certificate2 certificate)
        {
            // SignedInfo is canonicalized and hashed, and the base64 result is decoded back to the
            // 32 raw hash bytes that the formatter signs.
            value = SHA256(value, true);

            byte[] hash = Convert.FromBase64String(value);

            // Makes a PKCS#1 v1.5 signature over a precomputed hash; SetHashAlgorithm tells the
            // formatter which digest identifier to embed.
            RSAPKCS1SignatureFormatter sf = new RSAPKCS1SignatureFormatter(certificate.GetRSAPrivateKey());
            sf.SetHashAlgorithm("SHA256");

            byte[] signature = sf.CreateSignature(hash);

            return Convert.ToBase64String(signature);
        }

        public string SHA256(string value, bool useC14NTransform)
        {
            // Canonicalizing first makes the digest independent of attribute order, quote style
            // and similar serialization choices.
            if (useC14NTransform)
            {
                value = C14n(value);
            }

            Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(value));
            SHA256Managed sha256 = new SHA256Managed();

            return Convert.ToBase64String(sha256.ComputeHash(stream));
        }

        public string C14n(string xml)
        {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                // The default constructor gives Canonical XML 1.0 without comments.
                XmlDsigC14NTransform xmlDsigC14NTransform = new XmlDsigC14NTransform();
                // With no resolver, external references in the input are not fetched during
                // canonicalization.
                xmlDsigC14NTransform.Resolver = null;
                xmlDsigC14NTransform.LoadInput(stream);
                MemoryStream memoryStream = xmlDsigC14NTransform.GetOutput() as MemoryStream;
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Converts a hex string of any length to decimal, keeping digits least significant first
        /// in r, so serials wider than 64 bits still work. Each hex digit enters as the carry of a
        /// multiply-by-16 pass. For 1F: after 1, r is [1]; after F, 1*16+15 = 31 leaves r as [1,3],
        /// which reads back as 31.
        /// </summary>
        private string HexToDecimal(string hex)
        {
            List<int> r = new List<int>(new int[] { 0 });

            foreach (char c in hex)
            {
                int carry = Convert.ToInt32(Convert.ToString(c), 16);

                for (int j = 0; j < r.Count; j++) // multiply         
                {
                    int digit = r[j] * 16 + carry;
                    r[j] = digit % 10;
                    carry = digit / 10;
                }

                // Any remaining carry extends the number with new high digits.
                while (carry > 0) // add more digits if needed         
                {
                    r.Add(carry % 10);
                    carry /= 10;
                }
            }

            return new string(r.Select(d => (char)('0' + d)).Reverse().ToArray());
        }

        private string GetPart(string content, string begin, string end)
        {
            int startpos = content.IndexOf(begin);
            if (startpos>=0)
            {
                int endpos = content.IndexOf(end, startpos);
                if (endpos>startpos)
                {
                    return content.Substring(startpos, endpos - startpos + end.Length);
                }
            }
            return "";
        }

        public string CertificatesList()
        {
            StringBuilder result = new StringBuilder();
            X509Store storeMy = new X509Store(StoreLocation.CurrentUser);
            storeMy.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 certificate in storeMy.Certificates)
            {
                string name;
                // Falls back to the subject name when the certificate has no friendly name.
                if (certificate.FriendlyName.Length>0)
                {
                    name = certificate.FriendlyName;
                }
                else
                {
                    name = certificate.SubjectName.Name;
                }

                // One tab-separated line per certificate: display name with expiry date in
                // parentheses, then the subject, then the serial number that Sign matches on.
                result.AppendLine(name + " (" + certificate.GetExpirationDateString() + ")\t" + certificate.Subject + "\t" + certificate.SerialNumber);
            }

            return result.ToString();
        }
    }
}
