// Stand-in for the JPK gateway of the Ministry of Finance (e-dokumenty.mf.gov.pl, api/Storage) and its file storage,
// not the real one, written from the program's client (TalroVia.JPK.cs WysylkaJPK, Galnevex.Library REST.JPKStatus):
// InitUploadSigned takes the InitUpload XML, XAdES-signed (the signature is checked, JPKPodpis) or with the taxpayer's
// encrypted income data (AuthData, which only the ministry's key opens: it is taken as present), and answers a
// reference number and an upload address on this stand-in; the PUT there is kept and checked against the size and MD5
// hash InitUpload declared; FinishUpload closes the session; Status answers 100 while the session is open, then 120
// (the session closed, the file processed when next asked), then 200 with a UPO naming the reference number and the
// document's SHA-256 hash from InitUpload, or 403 for a bad signature, 413 for a file that is missing or not the one
// declared, 300 for an unknown number. The file itself is encrypted with the ministry's key: it is not opened here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Xml;
using System.Xml.Linq;

namespace Services
{
    public class JPK : Party
    {
        private const string Magazyn = "/storage/";

        private class Sesja
        {
            public string Numer;
            public string Blob;
            public bool Podpis;
            public XElement Dokument;
            public long Rozmiar;
            public string MD5;
            public bool Plik;
            public bool Zamknieta;
            public bool Przetworzona;
            public DateTime Wplyniecie;
        }

        private readonly Dictionary<string, Sesja> sesje = new Dictionary<string, Sesja>();

        public override string[] Hosts => new[] { "e-dokumenty.mf.gov.pl" };

        public override void Serve(Call call)
        {
            lock (sesje)
            {
                if (call.Method == "POST" && call.Path == "/api/Storage/InitUploadSigned")
                    InitUpload(call);
                else if (call.Method == "PUT" && call.Path.StartsWith(Magazyn))
                    Upload(call, call.Path.Substring(Magazyn.Length));
                else if (call.Method == "POST" && call.Path == "/api/Storage/FinishUpload")
                    FinishUpload(call);
                else if (call.Method == "GET" && call.Path.StartsWith("/api/Storage/Status/"))
                    Status(call, call.Path.Substring("/api/Storage/Status/".Length));
                else
                    call.Answer(404, "text/plain", "Unknown path " + call.Path);
            }
        }

        private static void Blad(Call call, int status, int kod, string opis)
        {
            call.Json(new JsonObject { ["Code"] = kod, ["Message"] = opis }.ToJsonString(), status);
        }

        private void InitUpload(Call call)
        {
            XmlDocument xml = new XmlDocument { PreserveWhitespace = true };
            try
            {
                xml.LoadXml(call.Text);
            }
            catch (XmlException)
            {
                Blad(call, 400, 400, "Żądanie nie jest dokumentem XML.");
                return;
            }
            XmlElement initUpload = JPKPodpis.Podpisany(xml, out _);
            bool podpis = initUpload != null;
            if (!podpis)
            {
                // Unsigned, or a signature that does not hold: the announcement is still read, and the status tells.
                initUpload = xml.GetElementsByTagName("InitUpload").OfType<XmlElement>().FirstOrDefault();
                if (initUpload != null && initUpload == xml.DocumentElement)
                    podpis = initUpload.GetElementsByTagName("AuthData").OfType<XmlElement>().Any(e => e.InnerText.Trim() != "");
            }
            if (initUpload == null || initUpload.LocalName != "InitUpload")
            {
                Blad(call, 400, 400, "Brak dokumentu InitUpload.");
                return;
            }
            XElement zapowiedz = XElement.Parse(initUpload.OuterXml);
            XElement dokument = zapowiedz.Descendants().FirstOrDefault(e => e.Name.LocalName == "Document");
            XElement plik = dokument?.Descendants().FirstOrDefault(e => e.Name.LocalName == "FileSignature");
            if (plik == null || Wartosc(dokument, "FormCode") == "" || Wartosc(dokument, "HashValue") == "" || !long.TryParse(Wartosc(plik, "ContentLength"), out long rozmiar))
            {
                Blad(call, 400, 409, "Dokument zawiera niewłaściwą ilość i/lub rodzaj elementów.");
                return;
            }
            Sesja sesja = new Sesja
            {
                Numer = Guid.NewGuid().ToString("N"),
                Blob = Guid.NewGuid().ToString("N"),
                Podpis = podpis,
                Dokument = dokument,
                Rozmiar = rozmiar,
                MD5 = Wartosc(plik, "HashValue")
            };
            sesje[sesja.Numer] = sesja;
            JsonObject odpowiedz = new JsonObject
            {
                ["ReferenceNumber"] = sesja.Numer,
                ["TimeoutInSec"] = 900,
                ["RequestToUploadFileList"] = new JsonArray(new JsonObject
                {
                    ["BlobName"] = sesja.Blob,
                    ["FileName"] = Wartosc(plik, "FileName"),
                    ["Url"] = "https://" + Hosts[0] + Magazyn + sesja.Blob,
                    ["Method"] = "PUT",
                    ["HeaderList"] = new JsonArray(
                        new JsonObject { ["Key"] = "Content-MD5", ["Value"] = sesja.MD5 },
                        new JsonObject { ["Key"] = "x-ms-blob-type", ["Value"] = "BlockBlob" })
                })
            };
            call.Json(odpowiedz.ToJsonString());
        }

        /// <summary>The text of the first descendant of that name that has no elements of its own, "" when there is none.</summary>
        internal static string Wartosc(XElement element, string nazwa)
        {
            return element.Descendants().FirstOrDefault(e => e.Name.LocalName == nazwa && !e.HasElements)?.Value.Trim() ?? "";
        }

        private void Upload(Call call, string blob)
        {
            Sesja sesja = sesje.Values.FirstOrDefault(s => s.Blob == blob);
            if (sesja == null || sesja.Zamknieta)
            {
                call.Answer(404, "text/plain", "BlobNotFound");
                return;
            }
            string md5;
            using (MD5 skrot = MD5.Create())
                md5 = Convert.ToBase64String(skrot.ComputeHash(call.Body));
            sesja.Plik = call.Body.Length == sesja.Rozmiar && md5 == sesja.MD5;
            if (sesja.Plik)
                call.Answer(201, "text/plain", "");
            else
                call.Answer(400, "text/plain", "Md5Mismatch");
        }

        private void FinishUpload(Call call)
        {
            JsonNode zadanie = JsonNode.Parse(call.Text);
            string numer = zadanie?["ReferenceNumber"]?.ToString() ?? "";
            if (!sesje.TryGetValue(numer, out Sesja sesja) || sesja.Zamknieta)
            {
                Blad(call, 400, 300, "Nieprawidłowy numer referencyjny.");
                return;
            }
            if (!(zadanie["AzureBlobNameList"] is JsonArray bloby) || !bloby.Any(b => b?.ToString() == sesja.Blob))
            {
                Blad(call, 400, 409, "Lista plików nie zgadza się z sesją.");
                return;
            }
            sesja.Zamknieta = true;
            sesja.Wplyniecie = DateTime.Now;
            call.Json("{}");
        }

        private void Status(Call call, string numer)
        {
            int kod;
            string opis;
            string upo = "";
            if (!sesje.TryGetValue(numer, out Sesja sesja))
            {
                kod = 300;
                opis = "Nieprawidłowy numer referencyjny.";
            }
            else if (!sesja.Zamknieta)
            {
                kod = 100;
                opis = "Rozpoczęto sesję przesyłania plików.";
            }
            else if (!sesja.Podpis)
            {
                kod = 403;
                opis = "Dokument z niepoprawnym podpisem.";
            }
            else if (!sesja.Plik)
            {
                kod = 413;
                opis = "Niezgodna suma kontrolna pliku lub brak pliku.";
            }
            else if (!sesja.Przetworzona)
            {
                // The file is processed once the closed session is asked about.
                sesja.Przetworzona = true;
                kod = 120;
                opis = "Sesja została poprawnie zakończona. Dane zostały zapisane.";
            }
            else
            {
                kod = 200;
                opis = "Przetwarzanie dokumentu zakończone poprawnie, pobierz UPO.";
                upo = Upo(sesja);
            }
            call.Json(new JsonObject
            {
                ["Code"] = kod,
                ["Description"] = opis,
                ["Upo"] = upo,
                ["Details"] = sesja == null ? "" : "Numer referencyjny " + numer,
                ["Timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            }.ToJsonString());
        }

        private static string Upo(Sesja sesja)
        {
            XElement formularz = sesja.Dokument.Descendants().First(e => e.Name.LocalName == "FormCode");
            XNamespace ns = "http://upo.schematy.mf.gov.pl/2022/03/upo/";
            return new XElement(ns + "Potwierdzenie",
                new XElement(ns + "NazwaPodmiotuPrzyjmujacego", "Ministerstwo Finansów"),
                new XElement(ns + "NumerReferencyjny", sesja.Numer),
                new XElement(ns + "DataWplyniecia", sesja.Wplyniecie.ToString("yyyy-MM-ddTHH:mm:ss")),
                new XElement(ns + "KodFormularza", formularz.Value, new XAttribute("kodSystemowy", (string)formularz.Attribute("systemCode") ?? ""), new XAttribute("wersjaSchemy", (string)formularz.Attribute("schemaVersion") ?? "")),
                new XElement(ns + "NazwaPliku", Wartosc(sesja.Dokument, "FileName")),
                new XElement(ns + "SkrotDokumentu", Wartosc(sesja.Dokument, "HashValue"), new XAttribute("algorytm", "SHA-256")),
                new XElement(ns + "SkrotZlozonejStruktury", sesja.MD5, new XAttribute("algorytm", "MD5"))).ToString(SaveOptions.DisableFormatting);
        }
    }
}
