using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml;
using System.Xml.Xsl;
using Galnevex.Library;

namespace TalroVia.KSeF
{
    /// <summary>
    /// Krajowy System e-Faktur for the whole program: one session (API v2) shared by every
    /// window, with its state text and icon, and the sending, downloading, saving, visualising
    /// and transferring of invoices.
    /// </summary>
    public class KSeF
    {
        private static string status = "Niezalogowany";
        private static string ikona = "disconnect.png";
        private static bool przetwarzanie = false;
        private static EventDelegate zmianaStanu;

        private static KSeFOnLine ksef;
        private static string token = "";
        private static DateTime tokenWazny = DateTime.MinValue;

        /// <summary>
        /// Gets an access token: the current one while valid, else one from the stored refresh
        /// token, else a new authentication by the configured method (MetodaAutoryzacjiKSeF).
        /// False when no method is set, the dialog is cancelled or KSeF refuses.
        /// </summary>
        private static bool Zaloguj()
        {
            int metoda = Settings.ReadInt("KSeF", "AuthorizationMethod", MetodaAutoryzacjiKSeF.Niezdefiniowany);
            if (metoda == MetodaAutoryzacjiKSeF.Niezdefiniowany)
            {
                Controller.Warning("Nie zdefiniowano metody autoryzacji do Krajowego Systemu e-Faktur. Sposób autoryzacji można zdefiniować w Konfiguracji w zakładce \"KSeF\".");
                return false;
            }
            if (token != "" && DateTime.Now < tokenWazny)
                return true;
            if (ksef == null)
                ksef = new KSeFOnLine();

            // The refresh token outlives the access token; Configuration clears it whenever the
            // method, the default signature or the token changes.
            string odswiezenie = Settings.ReadString("KSeF", "RefreshToken", "");
            if (odswiezenie != "")
            {
                JsonNode odswiezony = ksef.AuthTokenRefresh(odswiezenie);
                if (odswiezony?["accessToken"]?["token"] != null)
                {
                    UstawToken(odswiezony["accessToken"]);
                    UstawStan(false);
                    return true;
                }
                Settings.WriteString("KSeF", "RefreshToken", "");
            }

            UstawStan(true, "Łączenie");
            string nip = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
            JsonNode wyzwanie = ksef.AuthChallenge(nip, KSeFOnLine.IdentifierTypeNIP);
            if (wyzwanie?["challenge"] == null)
                return Blad("Brak połączenia");

            UstawStan(true, "Autoryzowanie");
            JsonNode autoryzacja;
            switch (metoda)
            {
                case MetodaAutoryzacjiKSeF.PodpisKwalifikowany:
                    string certyfikat = Settings.ReadString("KSeF", "Podpis.Domyslny", ListaCertyfikatowKSeF.PozwalajNaWybor);
                    if (certyfikat == "" || certyfikat == ListaCertyfikatowKSeF.PozwalajNaWybor)
                    {
                        EditorKSeFAutoryzacjaPodpis podpis = new EditorKSeFAutoryzacjaPodpis();
                        if (!Controller.Open(podpis))
                            return Blad("Anulowane");
                        certyfikat = podpis["CERTYFIKAT"].AsString;
                        Settings.WriteString("KSeF", "Certyfikat", certyfikat);
                    }
                    autoryzacja = ksef.AuthXades(ksef.GetAuthRequest(wyzwanie["challenge"].ToString(), nip), certyfikat);
                    break;

                case MetodaAutoryzacjiKSeF.TokenAutoryzacyjny:
                    autoryzacja = ksef.AuthToken(wyzwanie["challenge"].ToString(), nip, Settings.ReadString("KSeF", "Token2", "").Trim(), wyzwanie["timestamp"].ToString());
                    break;

                case MetodaAutoryzacjiKSeF.ProfilZaufany:
                    // The request is signed outside the program and loaded back in the dialog.
                    EditorKSeFAutoryzacjaProfilZaufany profil = new EditorKSeFAutoryzacjaProfilZaufany();
                    profil.DaneDoPodpisu = ksef.GetAuthRequest(wyzwanie["challenge"].ToString(), nip);
                    if (!Controller.Open(profil))
                        return Blad("Anulowane");
                    autoryzacja = ksef.AuthXades(profil.DanePodpisane);
                    break;

                case MetodaAutoryzacjiKSeF.Certyfikat:
                    X509Certificate2 certyfikatKSeF = CertyfikatKSeF();
                    if (certyfikatKSeF == null)
                    {
                        Controller.Warning("Nie załadowano certyfikatu uwierzytelniającego KSeF. Certyfikat można załadować w Konfiguracji w zakładce \"KSeF\".");
                        return Blad("Brak certyfikatu");
                    }
                    autoryzacja = ksef.AuthXades(ksef.GetAuthRequest(wyzwanie["challenge"].ToString(), nip), certyfikatKSeF);
                    break;

                default:
                    return Blad("Nieznana metoda autoryzacji");
            }

            string tokenUwierzytelniania = autoryzacja?["authenticationToken"]?["token"]?.ToString();
            string numerReferencyjny = autoryzacja?["referenceNumber"]?.ToString();
            if (tokenUwierzytelniania == null || numerReferencyjny == null)
                return Blad("Błąd autoryzacji");

            // Authentication runs asynchronously at KSeF: code 100 while in progress, 200 when
            // done, 400 and above when refused. It is asked once a second for up to a minute.
            for (int i = 0; i < 60; i++)
            {
                int? kod = Kod(ksef.AuthStatus(tokenUwierzytelniania, numerReferencyjny)?["status"]?["code"]);
                if (kod == 200)
                    break;
                if (kod == null || kod >= 400)
                    return Blad("Błąd autoryzacji");
                Thread.Sleep(1000);
            }

            JsonNode tokeny = ksef.AuthRedeem(tokenUwierzytelniania);
            if (tokeny?["accessToken"]?["token"] == null)
                return Blad("Błąd autoryzacji");
            UstawToken(tokeny["accessToken"]);
            Settings.WriteString("KSeF", "RefreshToken", tokeny["refreshToken"]?["token"]?.ToString() ?? "");
            UstawStan(false);
            return true;
        }

        private static void UstawToken(JsonNode accessToken)
        {
            token = accessToken["token"].ToString();
            // Without a validity date the token is used until KSeF rejects it.
            tokenWazny = DateTime.TryParse(accessToken["validUntil"]?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime wazny) ? wazny.ToLocalTime() : DateTime.MaxValue;
            ikona = "connect.png";
        }

        /// <summary>
        /// Reports a failed login in the status and gives false.
        /// </summary>
        private static bool Blad(string opis)
        {
            token = "";
            ikona = "disconnect.png";
            UstawStan(true, opis);
            przetwarzanie = false;
            return false;
        }

        /// <summary>
        /// The KSeF certificate of the logged-in user when that user has one, else the company's
        /// one loaded in Configuration; null when neither is there.
        /// </summary>
        private static X509Certificate2 CertyfikatKSeF()
        {
            DataRow uzytkownik = DataBase.TopSelect("*", "_USER", DataFunctions.WhereEquals("ID__USER", UserContext.UserId), "", "");
            if (uzytkownik != null && uzytkownik.Table.Columns.Contains("KSEF_UZYWA_CERTYFIKATU") && Utils.ToBool(uzytkownik["KSEF_UZYWA_CERTYFIKATU"]))
            {
                string haslo = uzytkownik["KSEF_HASLO"].ToString();
                if (KSeFCertyfikat.UtworzCertyfikatKlucz(uzytkownik["KSEF_CERTYFIKAT"].ToString(), uzytkownik["KSEF_KLUCZ_PRYWATNY"].ToString(), haslo, out byte[] certyfikatUzytkownika, out string _))
                    return new X509Certificate2(certyfikatUzytkownika, haslo, X509KeyStorageFlags.Exportable);
            }
            if (!Store.Exists("KSeF.Certyfikat.CertyfikatKlucz"))
                return null;
            return new X509Certificate2(Store.ReadBytes("KSeF.Certyfikat.CertyfikatKlucz"), Settings.ReadString("KSeF", "Certyfikat.Haslo", ""), X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// While processing the given text is shown; otherwise the status is "Gotowy".
        /// </summary>
        private static void UstawStan(bool przetwarzanie, string status = "")
        {
            KSeF.przetwarzanie = przetwarzanie;
            KSeF.status = przetwarzanie ? status : "Gotowy";
            zmianaStanu?.Invoke();
        }

        private static int? Kod(JsonNode wartosc)
        {
            return int.TryParse(wartosc?.ToString(), out int kod) ? kod : (int?)null;
        }

        /// <summary>
        /// Asks KSeF for the state of every document sent but not finished (status set, not 200
        /// and below 400), and writes the state, the KSeF number and the hash into NAGLOWEK. The
        /// books (Ksiegowosc) have no documents, so none was sent from there.
        /// </summary>
        private static void StatusyOdswiez(bool ustawStan)
        {
            if (!DataBase.DataSet.Tables.Contains("NAGLOWEK") || !Zaloguj())
                return;
            if (ustawStan)
                UstawStan(true, "Aktualizacja statusów");
            foreach (DataRow dokument in DataBase.Select("*", "NAGLOWEK", "NOT STATUS_KSEF IS NULL AND STATUS_KSEF <> 200 AND STATUS_KSEF < 400", "", "", 0, 0).Rows)
            {
                if (dokument["ELEMENT_REFERENCE_NUMBER"].ToString() == "" || dokument["SESSION_REFERENCE_NUMBER"].ToString() == "")
                    continue;
                if (ustawStan)
                    UstawStan(true, "Sprawdzanie dokumentu " + dokument["NUMER"]);
                JsonNode odpowiedz = ksef.InvoiceStatus(token, dokument["SESSION_REFERENCE_NUMBER"].ToString(), dokument["ELEMENT_REFERENCE_NUMBER"].ToString());
                if (Kod(odpowiedz?["status"]?["code"]) is int kod)
                {
                    dokument.BeginEdit();
                    dokument["STATUS_KSEF"] = kod;
                    dokument["WYSLANY_DO_KSEF"] = kod == 200;
                    if (odpowiedz["ksefNumber"] != null)
                        dokument["KSEF_REFERENCE_NUMBER"] = odpowiedz["ksefNumber"].ToString();
                    if (odpowiedz["invoiceHash"] != null)
                        dokument["KSEF_HASH"] = odpowiedz["invoiceHash"].ToString();
                    DataBase.Post(dokument);
                }
            }
            if (ustawStan)
                UstawStan(false);
        }

        public static void OdswiezStatusy()
        {
            new Thread(delegate () { StatusyOdswiez(false); }).Start();
        }

        /// <summary>
        /// Sends the given documents (NAGLOWEK ids) in one online session in the background. Each
        /// gets its session and invoice reference numbers, status 100 and the hash of its XML;
        /// the statuses are asked for once the session is closed.
        /// </summary>
        public static void WyslijFaktury(string ids)
        {
            WyslijFaktury(ids, null);
        }

        /// <summary>
        /// As WyslijFaktury(ids), then calls odswiez, when given, once the sending has finished.
        /// </summary>
        public static void WyslijFaktury(string ids, EventDelegate odswiez)
        {
            Collection<long> lista = Identyfikatory(ids);
            Controller.Thread(delegate ()
            {
                FakturyWyslij(lista);
                odswiez?.Invoke();
            });
        }

        private static void FakturyWyslij(Collection<long> lista)
        {
            if (lista.Count == 0 || !Zaloguj())
                return;
            UstawStan(true, "Otwieranie sesji");
            string sesja = ksef.SessionOnlineOpen(token)?["referenceNumber"]?.ToString();
            if (sesja == null)
            {
                UstawStan(true, "Błąd otwarcia sesji");
                przetwarzanie = false;
                return;
            }
            KSeFExport export = new KSeFExport();
            DataTable dokumenty = DataBase.Select("*", "NAGLOWEK", DataFunctions.In("ID_NAGLOWEK", lista), "", "", 0, 0);
            int lp = 0;
            foreach (DataRow dokument in dokumenty.Rows)
            {
                lp++;
                UstawStan(true, "Wysyłanie dokumentu " + lp + " z " + dokumenty.Rows.Count);
                string xml = export.Export(dokument);
                JsonNode odpowiedz = ksef.SessionOnlineSendInvoice(token, sesja, xml);
                dokument.BeginEdit();
                dokument["SESSION_REFERENCE_NUMBER"] = sesja;
                if (odpowiedz?["referenceNumber"] != null)
                {
                    dokument["ELEMENT_REFERENCE_NUMBER"] = odpowiedz["referenceNumber"].ToString();
                    dokument["STATUS_KSEF"] = StatusKSeF.Inicjalizacja;
                    dokument["KSEF_HASH"] = Utils.SHA256(xml);
                }
                else
                    dokument["STATUS_KSEF"] = StatusKSeF.BladZapytania;
                DataBase.Post(dokument);
            }
            ksef.SessionOnlineClose(token, sesja);
            StatusyOdswiez(true);
            UstawStan(false);
        }

        /// <summary>
        /// Downloads in the background the list of invoices issued by the company (sales) and
        /// received by it (purchases) since the last download, into _KSEF_DOCUMENT. Invoices
        /// already listed are left as they are.
        /// </summary>
        public static void PobierzFaktury()
        {
            Thread watek = new Thread(FakturyPobierz);
            watek.SetApartmentState(ApartmentState.STA);
            watek.Start();
        }

        private static void FakturyPobierz()
        {
            if (!Zaloguj())
                return;
            UstawStan(true, "Sprawdzanie dokumentów");
            // The window starts a day before the last download, so invoices stored at KSeF around
            // that moment are not missed; KSeF itself allows at most three months back.
            DateTime od = Settings.ReadDate("KSeF", "LastUpdate", DateTime.Now.AddMonths(-3)).AddDays(-1);
            DateTime @do = DateTime.Now;
            bool pobrane = ZapiszListe("Subject1", DokumentKSeFTyp.Sprzedaz, od, @do);
            if (ZapiszListe("Subject2", DokumentKSeFTyp.Zakup, od, @do) && pobrane)
                Settings.WriteDate("KSeF", "LastUpdate", @do);
            UstawStan(false);
        }

        private static bool ZapiszListe(string strona, int rodzaj, DateTime od, DateTime @do)
        {
            const int rozmiarStrony = 100;
            for (int numerStrony = 0; ; numerStrony++)
            {
                JsonNode odpowiedz = ksef.InvoicesQuery(token, strona, od, @do, rozmiarStrony, numerStrony);
                JsonArray faktury = odpowiedz?["invoices"]?.AsArray();
                if (faktury == null)
                    return false;
                foreach (JsonNode faktura in faktury)
                {
                    string numerKSeF = faktura["ksefNumber"]?.ToString() ?? "";
                    if (numerKSeF == "" || DataBase.TopSelect("ID__KSEF_DOCUMENT", "_KSEF_DOCUMENT", DataFunctions.WhereEquals("KSEF_NUMBER", numerKSeF), "", "") != null)
                        continue;
                    DataRow wiersz = DataBase.Insert("_KSEF_DOCUMENT");
                    WypelnijWiersz(wiersz, faktura, rodzaj);
                    DataBase.Post(wiersz);
                }
                if ((bool?)odpowiedz["hasMore"] != true)
                    return true;
            }
        }

        /// <summary>
        /// Copies one invoice of the KSeF list into a _KSEF_DOCUMENT row. IDENTIFIER_VALUE is the
        /// buyer's identifier, CONTRACTOR_IDENTIFIER and CONTRACTOR_NAME the other party's.
        /// </summary>
        public static void WypelnijWiersz(DataRow wiersz, JsonNode faktura, int rodzaj)
        {
            JsonNode kontrahent = rodzaj == DokumentKSeFTyp.Sprzedaz ? faktura["buyer"] : faktura["seller"];
            wiersz["KSEF_NUMBER"] = faktura["ksefNumber"]?.ToString() ?? "";
            wiersz["INVOICE_NUMBER"] = faktura["invoiceNumber"]?.ToString() ?? "";
            wiersz["INVOICE_HASH"] = faktura["invoiceHash"]?.ToString() ?? "";
            wiersz["DOCUMENT_TYPE"] = rodzaj;
            wiersz["ID__KSEF_DOCUMENT_TYPE"] = rodzaj == DokumentKSeFTyp.Sprzedaz ? DokumentKSeFRodzaj.Sprzedaz(faktura["invoiceType"]?.ToString() ?? "") : DokumentKSeFRodzaj.Zakup(faktura["invoiceType"]?.ToString() ?? "");
            wiersz["IDENTIFIER_VALUE"] = faktura["buyer"]?["identifier"]?["value"]?.ToString() ?? "";
            wiersz["CONTRACTOR_IDENTIFIER"] = (rodzaj == DokumentKSeFTyp.Sprzedaz ? kontrahent?["identifier"]?["value"] : kontrahent?["nip"])?.ToString() ?? "";
            wiersz["CONTRACTOR_NAME"] = kontrahent?["name"]?.ToString() ?? "";
            wiersz["CURRENCY_IDENTIFIER"] = faktura["currency"]?.ToString() ?? "";
            wiersz["NET_AMOUNT"] = Kwota(faktura["netAmount"]);
            wiersz["VAT_AMOUNT"] = Kwota(faktura["vatAmount"]);
            wiersz["GROSS_AMOUNT"] = Kwota(faktura["grossAmount"]);
            wiersz["ISSUE_DATE"] = Data(faktura["issueDate"]);
            wiersz["INVOICING_DATE"] = Data(faktura["invoicingDate"]);
            wiersz["ACQUISITION_DATE"] = Data(faktura["acquisitionDate"]);
            wiersz["PERMANENT_STORAGE_DATE"] = Data(faktura["permanentStorageDate"]);
            wiersz["DOWNLOADED"] = false;
            wiersz["PAID"] = false;
        }

        private static decimal Kwota(JsonNode wartosc)
        {
            return decimal.TryParse(wartosc?.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal kwota) ? kwota : 0;
        }

        private static object Data(JsonNode wartosc)
        {
            if (DateTime.TryParse(wartosc?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime data))
                return data.Kind == DateTimeKind.Utc ? data.ToLocalTime() : data;
            return DBNull.Value;
        }

        /// <summary>
        /// The invoice file stored at KSeF, or an empty string when it cannot be had.
        /// </summary>
        public static string PobierzFakture(string numerKSeF)
        {
            if (Zaloguj())
                return ksef.InvoiceDownload(token, numerKSeF);
            return "";
        }

        public static bool Dostepny
        {
            get { return Settings.ReadInt("KSeF", "AuthorizationMethod", MetodaAutoryzacjiKSeF.Niezdefiniowany) != MetodaAutoryzacjiKSeF.Niezdefiniowany; }
        }

        public static bool Zalogowany
        {
            get { return token != ""; }
        }

        public static string Oznaczenie
        {
            get { return "Krajowy System e-Faktur"; }
        }

        public static string Status
        {
            get { return status; }
        }

        public static string Ikona
        {
            get { return ikona; }
        }

        public static bool Przetwarzanie
        {
            get { return przetwarzanie; }
        }

        /// <summary>
        /// Called whenever the state changes; one handler, replaced by each window that sets it.
        /// </summary>
        public static EventDelegate ZmianaStanu
        {
            set { zmianaStanu = value; }
        }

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
            try
            {
                transform.Load(Internet.Address(arkusz), new XsltSettings(true, false), new XmlUrlResolver());
            }
            catch (WebException)
            {
                // The stylesheet is read from the Ministry's site, which may be out of reach.
                Controller.Error("Nie można w tej chwili wygenerować wizualizacji.");
                return;
            }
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
                return "https://crd.gov.pl/wzor/2023/06/29/12648/styl.xsl";
            if (xml.IndexOf("WariantFormularza>3<", StringComparison.Ordinal) > 0)
                return "https://crd.gov.pl/wzor/2025/06/25/13775/styl.xsl";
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
                hash = Utils.SHA256(xml);
            hash = hash.Replace('+', '-').Replace('/', '_').TrimEnd('=');

            StringBuilder html = new StringBuilder();
            html.Append("<div style=\"margin-top: 12px; font-family: Arial, sans-serif; font-size: 10pt\">");
            html.Append("<p>Numer KSeF: <b>" + WebUtility.HtmlEncode(numer) + "</b></p>");
            if (nip != "" && DateTime.TryParse(data, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dataWystawienia))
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
