using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using Galnevex.Library;

namespace TalroVia.KSeF
{
    /// <summary>
    /// Krajowy System e-Faktur under the name the browsers use: the session, sending and
    /// downloading of KSeFManager, plus saving, visualising and transferring invoices with the
    /// classes of this namespace.
    /// </summary>
    public class KSeF : KSeFManager
    {
        /// <summary>
        /// Shows the invoice in the browser window through the Ministry's stylesheet for its
        /// structure (FA(2) or FA(3)). For an invoice with a KSeF number the KSeF number and the
        /// verification link are added below it, as on the printout.
        /// </summary>
        public static void Wizualizuj(string xml, string numer, string hash)
        {
            if (string.IsNullOrEmpty(xml))
            {
                Controller.Error("Nie można w tej chwili wygenerować wizualizacji.");
                return;
            }
            string arkusz = ArkuszWizualizacji(xml);
            if (arkusz == "")
            {
                Controller.Error("Wizualizacja tej struktury faktury nie jest dostępna.");
                return;
            }

            XslCompiledTransform transform = new XslCompiledTransform();
            transform.Load(arkusz, new XsltSettings(true, false), new XmlUrlResolver());
            StringWriter html = new StringWriter();
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                transform.Transform(reader, null, html);
            }

            string wynik = html.ToString();
            string weryfikacja = Weryfikacja(xml, numer, hash);
            if (weryfikacja != "")
            {
                int koniec = wynik.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
                wynik = koniec >= 0 ? wynik.Insert(koniec, weryfikacja) : wynik + weryfikacja;
            }
            Controller.WebBrowser(wynik);
        }

        /// <summary>
        /// The stylesheet is chosen by WariantFormularza, as in KSeFOnLine.InvoiceGetAsHTML. Any
        /// other structure gives an empty string.
        /// </summary>
        public static string ArkuszWizualizacji(string xml)
        {
            if (xml.IndexOf("WariantFormularza>2<", StringComparison.Ordinal) > 0)
                return "http://crd.gov.pl/wzor/2023/06/29/12648/styl.xsl";
            if (xml.IndexOf("WariantFormularza>3<", StringComparison.Ordinal) > 0)
                return "http://crd.gov.pl/wzor/2025/06/25/13775/styl.xsl";
            return "";
        }

        /// <summary>
        /// The KSeF number and the link to the invoice in KSeF, built from the seller's NIP, the
        /// issue date (P_1) as dd-MM-yyyy and the Base64URL hash of the invoice file. A missing
        /// hash is computed from the XML text. Without a KSeF number the result is empty.
        /// </summary>
        public static string Weryfikacja(string xml, string numer, string hash)
        {
            if (string.IsNullOrEmpty(numer))
                return "";

            XmlDocument faktura = new XmlDocument();
            faktura.LoadXml(xml);
            string nip = Utils.OnlyNumbers(faktura.SelectSingleNode("//*[local-name()='Podmiot1']//*[local-name()='NIP']")?.InnerText ?? "");
            string data = faktura.SelectSingleNode("//*[local-name()='Fa']/*[local-name()='P_1']")?.InnerText ?? "";

            if (string.IsNullOrEmpty(hash))
            {
                using (SHA256 sha = SHA256.Create())
                    hash = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(xml)));
            }
            hash = hash.Replace('+', '-').Replace('/', '_').TrimEnd('=');

            StringBuilder html = new StringBuilder();
            html.Append("<div style=\"margin-top: 12px; font-family: Arial, sans-serif; font-size: 10pt\">");
            html.Append("<p>Numer KSeF: <b>" + WebUtility.HtmlEncode(numer) + "</b></p>");
            if (nip != "" && DateTime.TryParse(data, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dataWystawienia))
            {
                string adres = "https://qr.ksef.mf.gov.pl/invoice/" + nip + "/" + dataWystawienia.ToString("dd-MM-yyyy") + "/" + hash;
                html.Append("<p><a href=\"" + WebUtility.HtmlEncode(adres) + "\">Sprawdź, czy faktura znajduje się w KSeF</a><br/>" + WebUtility.HtmlEncode(adres) + "</p>");
            }
            html.Append("</div>");
            return html.ToString();
        }

        /// <summary>
        /// Saves the XML of the given documents (NAGLOWEK ids) as built for KSeF. With several
        /// documents the chosen file name is a pattern filled in for each one.
        /// </summary>
        public static void ZapiszFaktury(string ids)
        {
            Collection<long> lista = Identyfikatory(ids);
            if (lista.Count == 0)
                return;
            DataTable dokumenty = DataBase.Select("N.*, D.NAZWA AS DOKUMENT_NAZWA", "NAGLOWEK N LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT", DataFunctions.In("N.ID_NAGLOWEK", lista), "N.ID_NAGLOWEK", "", 0, 0);
            if (dokumenty.Rows.Count == 0)
                return;

            string nazwa = "%DOKUMENT_NAZWA% nr %NUMER%";
            if (dokumenty.Rows.Count == 1)
                nazwa = NazwaPliku(dokumenty.Rows[0], nazwa);
            string plik = Controller.SaveFileBox(nazwa, "Faktura ustrukturyzowana (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml", nazwa);
            if (string.IsNullOrEmpty(plik))
                return;

            KSeFExport export = new KSeFExport();
            foreach (DataRow dokument in dokumenty.Rows)
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(plik), NazwaPliku(dokument, Path.GetFileName(plik))), export.Export(dokument));

            if (dokumenty.Rows.Count == 1)
                Controller.Information("Dokument został zapisany do pliku.");
            else
                Controller.Information("Dokumenty zostały zapisane do plików o nazwach według wprowadzonego wzorca.");
        }

        /// <summary>
        /// Fills %DOKUMENT_NAZWA%, %NUMER% and %WALUTA% with the document's values.
        /// </summary>
        public static string NazwaPliku(DataRow dokument, string wzorzec)
        {
            wzorzec = wzorzec.Replace("%DOKUMENT_NAZWA%", dokument["DOKUMENT_NAZWA"].ToString());
            wzorzec = wzorzec.Replace("%NUMER%", dokument["NUMER"].ToString());
            wzorzec = wzorzec.Replace("%WALUTA%", dokument["WALUTA_IDENTYFIKATOR"].ToString());
            return Utils.FilterFileName(wzorzec);
        }

        /// <summary>
        /// Turns the given invoices received in KSeF (_KSEF_DOCUMENT ids) into documents. An
        /// invoice whose XML was not downloaded yet is downloaded and kept first; importing the
        /// same KSeF number again updates its document.
        /// </summary>
        public static void PrzeniesDoDokumenty(string ids)
        {
            Collection<long> lista = Identyfikatory(ids);
            if (lista.Count == 0)
                return;
            DataTable faktury = DataBase.Select("*", "_KSEF_DOCUMENT", DataFunctions.In("ID__KSEF_DOCUMENT", lista), "", "", 0, 0);
            KSeFImport import = new KSeFImport();
            int przeniesione = 0;
            DataBase.BeginTransaction();
            try
            {
                foreach (DataRow faktura in faktury.Rows)
                {
                    string xml = faktura["XML"].ToString();
                    if (xml == "")
                    {
                        xml = PobierzFakture(faktura["KSEF_NUMBER"].ToString());
                        if (string.IsNullOrEmpty(xml))
                            continue;
                        faktura.BeginEdit();
                        faktura["XML"] = xml;
                        faktura["DOWNLOADED"] = true;
                        DataBase.Post(faktura);
                    }
                    import.Import(xml, faktura["KSEF_NUMBER"].ToString(), faktura["INVOICE_HASH"].ToString());
                    przeniesione++;
                }
                DataBase.Commit();
            }
            catch
            {
                DataBase.Rollback();
                throw;
            }

            if (przeniesione < faktury.Rows.Count)
                Controller.Warning("Nie udało się pobrać z KSeF wszystkich dokumentów. Przeniesiono " + przeniesione + " z " + faktury.Rows.Count + ".");
            else if (przeniesione == 1)
                Controller.Information("Dokument został przeniesiony.");
            else if (przeniesione > 1)
                Controller.Information("Dokumenty zostały przeniesione.");
        }

        /// <summary>
        /// Reads a list such as "12, 7" of record ids; entries that are not numbers are skipped.
        /// </summary>
        public static Collection<long> Identyfikatory(string ids)
        {
            Collection<long> lista = new Collection<long>();
            foreach (string id in (ids ?? "").Split(','))
            {
                if (long.TryParse(id.Trim(), out long liczba))
                    lista.Add(liczba);
            }
            return lista;
        }
    }
}
