// Stand-in for the e-Deklaracje gateway of the Ministry of Finance (bramka.e-deklaracje.mf.gov.pl/uslugi/dokumenty/),
// not the real one, written from the program's client (TalroVia GateServicePortTypeClient as WysylkaDeklaracje and
// BrowserEdeklaracje call it): SOAP 1.2 or 1.1, answered in the request's version. sendDocument takes a declaration
// XAdES-signed (the signature is checked, JPKPodpis) and sendUnsignDocument one with the taxpayer's authorising data
// (podp:DaneAutoryzujace: NIP, first name, surname, birth date and income, all present); each answers a reference id
// and status 302 (taken, checked further), or 403 for a bad signature, 408 for missing authorising data or a document
// that is no declaration. requestUPO answers 301 (in progress) the first time, then 200 with a UPO naming the reference
// id, the form, the taxpayer and the declaration's hash; a refused declaration keeps its status; 300 for an unknown id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Services
{
    public class EDeklaracje : Party
    {
        private const string Xsd = "https://bramka.e-deklaracje.mf.gov.pl/xsd";

        private const string Podpis = "http://e-deklaracje.mf.gov.pl/Repozytorium/Definicje/Podpis/";

        private class Dokument
        {
            public string RefId;
            public int Status;
            public string StatusOpis;
            public XElement Deklaracja;
            public string Skrot;
            public bool Sprawdzony;
            public DateTime Wplyniecie;
        }

        private readonly Dictionary<string, Dokument> dokumenty = new Dictionary<string, Dokument>();

        public override string[] Hosts => new[] { "bramka.e-deklaracje.mf.gov.pl" };

        public override void Serve(Call call)
        {
            if (call.Method != "POST" || call.Path.TrimEnd('/') != "/uslugi/dokumenty")
            {
                call.Answer(404, "text/plain", "Unknown path " + call.Path);
                return;
            }
            // The client's message may begin with a byte order mark, which loading from the bytes takes.
            XDocument koperta = XDocument.Load(new MemoryStream(call.Body));
            XNamespace soap = koperta.Root.Name.Namespace;
            XElement zadanie = koperta.Root.Elements(soap + "Body").Elements().FirstOrDefault();
            XElement odpowiedz;
            lock (dokumenty)
            {
                switch (zadanie?.Name.LocalName)
                {
                    case "sendDocument":
                        odpowiedz = Wyslany("sendDocumentResponse", Podpisany(Tekst(zadanie)));
                        break;
                    case "sendUnsignDocument":
                        odpowiedz = Wyslany("sendUnsignDocumentResponse", Niepodpisany(Tekst(zadanie)));
                        break;
                    case "requestUPO":
                        odpowiedz = Upo((string)zadanie.Element(XName.Get("refId", Xsd)) ?? "");
                        break;
                    default:
                        odpowiedz = null;
                        break;
                }
            }
            if (odpowiedz == null)
                call.Answer(400, "text/plain", "Unknown operation " + zadanie?.Name.LocalName);
            else
                call.Answer(200, soap == "http://www.w3.org/2003/05/soap-envelope" ? "application/soap+xml" : "text/xml",
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + new XElement(soap + "Envelope", new XElement(soap + "Body", odpowiedz)).ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>The declaration sent, as text (the base64 of the message).</summary>
        private static string Tekst(XElement zadanie)
        {
            string dokument = (string)zadanie.Element(XName.Get("document", Xsd)) ?? "";
            try
            {
                return new StreamReader(new MemoryStream(Convert.FromBase64String(dokument)), Encoding.UTF8, true).ReadToEnd();
            }
            catch (FormatException)
            {
                return "";
            }
        }

        private static XmlDocument Xml(string tekst)
        {
            XmlDocument xml = new XmlDocument { PreserveWhitespace = true };
            try
            {
                xml.LoadXml(tekst);
                return xml;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        private Dokument Podpisany(string tekst)
        {
            XmlDocument xml = Xml(tekst);
            if (xml == null)
                return Nowy(408, "Dokument zawiera błędy uniemożliwiające jego przetworzenie.", null, tekst);
            XmlElement deklaracja = JPKPodpis.Podpisany(xml, out _);
            if (deklaracja == null)
                return Nowy(403, "Dokument z niepoprawnym podpisem.", null, tekst);
            return Nowy(302, "Dokument wstępnie przetworzony, sprawdź wynik następnej weryfikacji dokumentu.", XElement.Parse(deklaracja.OuterXml), tekst);
        }

        private Dokument Niepodpisany(string tekst)
        {
            XElement deklaracja = Xml(tekst) == null ? null : XElement.Parse(tekst);
            XElement dane = deklaracja?.Descendants(XName.Get("DaneAutoryzujace", Podpis)).FirstOrDefault();
            // Only checks that the five authorising fields are present and not blank; the real
            // gateway also checks the taxpayer's data against the tax records and refuses a
            // declaration whose data do not match.
            if (deklaracja == null || dane == null || new[] { "NIP", "ImiePierwsze", "Nazwisko", "DataUrodzenia", "Kwota" }.Any(n => ((string)dane.Element(XName.Get(n, Podpis)) ?? "").Trim() == ""))
                return Nowy(408, "Dokument zawiera błędy uniemożliwiające jego przetworzenie: brak danych autoryzujących.", null, tekst);
            return Nowy(302, "Dokument wstępnie przetworzony, sprawdź wynik następnej weryfikacji dokumentu.", deklaracja, tekst);
        }

        private Dokument Nowy(int status, string opis, XElement deklaracja, string tekst)
        {
            Dokument dokument = new Dokument
            {
                RefId = Guid.NewGuid().ToString("N"),
                Status = status,
                StatusOpis = opis,
                Deklaracja = deklaracja,
                Wplyniecie = DateTime.Now
            };
            using (SHA256 sha = SHA256.Create())
                dokument.Skrot = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(tekst)));
            dokumenty[dokument.RefId] = dokument;
            return dokument;
        }

        private static XElement Wyslany(string nazwa, Dokument dokument)
        {
            return new XElement(XName.Get(nazwa, Xsd),
                new XElement(XName.Get("refId", Xsd), dokument.RefId),
                new XElement(XName.Get("status", Xsd), dokument.Status),
                new XElement(XName.Get("statusOpis", Xsd), dokument.StatusOpis));
        }

        private XElement Upo(string refId)
        {
            int status;
            string opis;
            string upo = "";
            if (!dokumenty.TryGetValue(refId, out Dokument dokument))
            {
                status = 300;
                opis = "Brak dokumentu.";
            }
            else if (dokument.Deklaracja == null)
            {
                status = dokument.Status;
                opis = dokument.StatusOpis;
            }
            else if (!dokument.Sprawdzony)
            {
                dokument.Sprawdzony = true;
                status = 301;
                opis = "Dokument w trakcie przetwarzania, sprawdź wynik następnej weryfikacji dokumentu.";
            }
            else
            {
                status = 200;
                opis = "Przetwarzanie dokumentu zakończone poprawnie, pobierz UPO.";
                upo = Potwierdzenie(dokument);
            }
            return new XElement(XName.Get("requestUPOResponse", Xsd),
                new XElement(XName.Get("upo", Xsd), upo),
                new XElement(XName.Get("status", Xsd), status),
                new XElement(XName.Get("statusOpis", Xsd), opis));
        }

        /// <summary>
        /// The confirmation built here carries no signature, unlike the real gateway's UPO, which
        /// is an XML document signed by the Ministry.
        /// </summary>
        private static string Potwierdzenie(Dokument dokument)
        {
            XElement deklaracja = dokument.Deklaracja;
            XElement kod = deklaracja.Descendants().FirstOrDefault(e => e.Name.LocalName == "KodFormularza");
            XElement podmiot = deklaracja.Descendants().FirstOrDefault(e => e.Name.LocalName == "Podmiot1") ?? deklaracja;
            XNamespace ns = "http://e-deklaracje.mf.gov.pl/Repozytorium/Definicje/Potwierdzenie/";
            return new XElement(ns + "Potwierdzenie",
                new XElement(ns + "NazwaPodmiotuPrzyjmujacego", "Ministerstwo Finansów"),
                new XElement(ns + "NumerReferencyjny", dokument.RefId),
                new XElement(ns + "DataWplyniecia", dokument.Wplyniecie.ToString("yyyy-MM-ddTHH:mm:ss")),
                new XElement(ns + "KodFormularza", kod?.Value.Trim() ?? "", new XAttribute("kodSystemowy", (string)kod?.Attribute("kodSystemowy") ?? "")),
                new XElement(ns + "Rok", JPK.Wartosc(deklaracja, "Rok")),
                new XElement(ns + "KodUrzedu", JPK.Wartosc(deklaracja, "KodUrzedu")),
                new XElement(ns + "Identyfikator", JPK.Wartosc(podmiot, "NIP") != "" ? JPK.Wartosc(podmiot, "NIP") : JPK.Wartosc(podmiot, "PESEL")),
                new XElement(ns + "SkrotDokumentu", dokument.Skrot, new XAttribute("algorytm", "SHA-256"))).ToString(SaveOptions.DisableFormatting);
        }
    }
}
