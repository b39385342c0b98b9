// Stand-in for the signature check of the MF gateways (JPK.cs, EDeklaracje.cs) and of KSeF's authentication (KSeF.cs),
// not the real one: an enveloping XAdES-BES signature (as TalroVia's XadesBes makes it) is checked against the certificate
// it carries, and the signed document is the content of its ds:Object that the signature's first reference names. No
// check of the certificate's issuer or revocation.
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Services
{
    public static class JPKPodpis
    {
        /// <summary>
        /// The signed document of an enveloping signature, or null when the text is no signature or the signature does
        /// not hold; the certificate that signed it when it holds.
        /// </summary>
        public static XmlElement Podpisany(XmlDocument document, out X509Certificate2 certyfikat)
        {
            certyfikat = null;
            XmlElement signature = document.DocumentElement;
            if (signature == null || signature.LocalName != "Signature" || signature.NamespaceURI != SignedXml.XmlDsigNamespaceUrl)
                return null;
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            string x509 = signature.SelectSingleNode("ds:KeyInfo/ds:X509Data/ds:X509Certificate", ns)?.InnerText;
            if (string.IsNullOrEmpty(x509))
                return null;
            try
            {
                X509Certificate2 podpisujacy = new X509Certificate2(System.Convert.FromBase64String(x509));
                SignedXml signed = new SignedXml(document);
                signed.LoadXml(signature);
                if (!signed.CheckSignature(podpisujacy, true))
                    return null;
                string id = ((Reference)signed.SignedInfo.References[0]).Uri.TrimStart('#');
                XmlElement obiekt = signature.SelectSingleNode("ds:Object[@Id='" + id + "']", ns) as XmlElement;
                certyfikat = podpisujacy;
                return obiekt?.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
            catch (System.FormatException)
            {
                return null;
            }
        }
    }
}
