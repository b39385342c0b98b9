/*
 * Keeps one shared session with the national e-invoice service and uses it to send invoices,
 * download new ones and check their statuses, writing the results to the NAGLOWEK table. Every
 * operation first goes through Zaloguj, which chooses how to sign in from the AuthorizationMethod
 * setting and stores the session token in a static field that later calls reuse. Downloads refresh
 * statuses before they start, and sends refresh them both before and after. Progress is reported
 * by changing the shared status text, icon and processing flag, after which UstawStan calls the
 * one registered state-change delegate.
 */
using Galnevex.Library;
using TalroVia.Faktura;
using System;
using System.Data;
using System.Data.Common;
using System.Text.Json.Nodes;
using System.Threading;

namespace TalroVia
{
    public class KSeFManager
    {
        /// <summary>
        /// Text shown to the user; UstawStan sets it to the given text while work is in progress
        /// and to "Gotowy" once idle, though Zaloguj also writes it directly.
        /// </summary>
        private static string status = "Niezalogowany";
        private static string ikona = "disconnect.png";
        private static bool przetwarzanie = false;
        /// <summary>
        /// Single listener for state changes; assigning ZmianaStanu replaces any earlier delegate
        /// rather than adding to it.
        /// </summary>
        private static EventDelegate zmianaStanu;

        private static KSeFOnLine ksef;
        /// <summary>
        /// Session token from the last successful sign-in; while it is non-empty, Zalogowany is
        /// true and Zaloguj does not sign in again.
        /// </summary>
        private static string token = "";

        /// <summary>
        /// Returns true when a session already exists or has just been opened, and false when no
        /// method is configured, the dialog is cancelled or the service returns no session.
        /// </summary>
        private static bool Zaloguj()
        {
            // A value of -1 is the same test Dostepny uses, so the integration counts as switched
            // off and no connection is attempted.
            if (Settings.ReadInt("KSeF", "AuthorizationMethod", 0) == -1)
            {
                Controller.Warning("Nie zdefiniowano metody autoryzacji do Krajowego Systemu e-Faktur. Sposób autoryzacji można zdefiniować w Konfiguracji w zakładce \"KSeF\".");
                return false;
            }
            if (!Zalogowany)
            {
                // A new client is created for each sign-in attempt, and token changes only when
                // initSession comes back non-null.
                ksef = new KSeFOnLine();
                JsonNode authorisationChallenge;
                JsonNode initSession;
                // Method 0: the user picks a certificate in the dialog, and the challenge, the
                // company NIP and that certificate go to InitSessionSigned; the certificate is
                // then saved to settings.
                if (Settings.ReadInt("KSeF", "AuthorizationMethod", 0) == 0)
                {
                    EditorKSeFAutoryzacja e = new EditorKSeFAutoryzacja();
                    if (Controller.Open(e))
                    {
                        UstawStan(true, "Łączenie");
                        przetwarzanie = true;
                        status = "Autoryzowanie";
                        authorisationChallenge = ksef.AuthorisationChallenge(Settings.ReadString("DaneFirmy", "NIP", ""), KSeFOnLine.IdentifierTypeNIP);
                        initSession = ksef.InitSessionSigned(((string)authorisationChallenge["challenge"]), Settings.ReadString("DaneFirmy", "NIP", ""), e["CERTYFIKAT"].AsString);
                        Settings.WriteString("KSeF", "Certyfikat", e["CERTYFIKAT"].AsString);
                    }
                    else
                        return false;
                }
                else if (Settings.ReadInt("KSeF", "AuthorizationMethod", 0) == 2)
                {
                    // Method 2: the challenge is turned into an XML init-session document and
                    // passed to the dialog as DaneDoPodpisu; whatever the dialog returns in
                    // DanePodpisane is sent, and cancelling leaves the status "Anulowane".
                    EditorKSeFAutoryzacja e = new EditorKSeFAutoryzacja();

                    UstawStan(true, "Łączenie");
                    authorisationChallenge = ksef.AuthorisationChallenge(Settings.ReadString("DaneFirmy", "NIP", ""), KSeFOnLine.IdentifierTypeNIP);

                    string dane = ksef.CreateXMLInitSession(((string)authorisationChallenge["challenge"]), Settings.ReadString("DaneFirmy", "NIP", ""));
                    e.DaneDoPodpisu = dane;

                    UstawStan(true, "Autoryzowanie");
                    if (Controller.Open(e))
                        initSession = ksef.SendInitSession(e.DanePodpisane);
                    else
                    {
                        UstawStan(true, "Anulowane");
                        return false;
                    }
                }
                else
                {
                    // Any other method value uses the stored API token together with the challenge
                    // and its timestamp.
                    UstawStan(true, "Łączenie");
                    przetwarzanie = true;
                    status = "Autoryzowanie";
                    authorisationChallenge = ksef.AuthorisationChallenge(Settings.ReadString("DaneFirmy", "NIP", ""), KSeFOnLine.IdentifierTypeNIP);
                    initSession = ksef.InitSessionToken(((string)authorisationChallenge["challenge"]), Settings.ReadString("DaneFirmy", "NIP", ""), Settings.ReadString("KSeF", "Token", ""), ((string)authorisationChallenge["timestamp"]));
                }
                if (initSession != null)
                {
                    // The nested sessionToken.token value becomes the shared token used by every
                    // later service call in this class.
                    token = ((string)initSession["sessionToken"]["token"]);
                    // The calling thread blocks for three seconds before the icon switches to
                    // connected and the state returns to ready.
                    Thread.Sleep(3000);
                    ikona = "connect.png";
                    UstawStan(false);
                }
                else
                {
                    UstawStan(true, "Błąd autoryzacji");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The parameter hides the field of the same name, so the assignments are qualified with
        /// the class name. When it is false, the status argument is ignored. The delegate runs on
        /// the thread that called UstawStan, which can be a worker thread started by PobierzFaktury
        /// or OdswiezStatusy.
        /// </summary>
        private static void UstawStan(bool przetwarzanie, string status = "")
        {
            KSeFManager.przetwarzanie = przetwarzanie;

            if (przetwarzanie)
                KSeFManager.status = status;
            else
                KSeFManager.status = "Gotowy";
            if (zmianaStanu != null)
                zmianaStanu();
        }

        /// <summary>
        /// Polls the service for documents whose STATUS_KSEF is set but is neither 200 nor 400 or
        /// above. For example, a row at 100 is checked, while rows at 200 or 410 are left alone.
        /// Passing false keeps the progress text unchanged, which is what the background refresh
        /// uses.
        /// </summary>
        private static void StatusyOdswiez(bool ustawStan)
        {
            if (Zaloguj())
            {
                if (ustawStan)
                    UstawStan(true, "Aktualizacja statusów");
                foreach (DataRow drDokument in DataBase.Select("*", "NAGLOWEK", "NOT STATUS_KSEF IS NULL AND STATUS_KSEF <> 200 AND STATUS_KSEF < 400").Rows)
                {
                    // Rows without an element reference number are skipped, because the status
                    // query is keyed by that number.
                    if (drDokument["ELEMENT_REFERENCE_NUMBER"].ToString().Length > 0)
                    {
                        if (ustawStan)
                            UstawStan(true, "Sprawdzanie dokumentu " + drDokument["NUMER"]);
                        JsonNode odpowiedzKSeF = ksef.InvoiceStatus(token, drDokument["ELEMENT_REFERENCE_NUMBER"].ToString());
                        if (odpowiedzKSeF != null)
                        {
                            drDokument.BeginEdit();
                            drDokument["STATUS_KSEF"] = (int)odpowiedzKSeF["processingCode"];
                            // WYSLANY_DO_KSEF is true only when the new code is exactly 200, so a
                            // row still at 100 is left false and is checked again on the next
                            // refresh.
                            drDokument["WYSLANY_DO_KSEF"] = Utils.ToInt(drDokument["STATUS_KSEF"]) == 200;
                            drDokument["KSEF_REFERENCE_NUMBER"] = odpowiedzKSeF["invoiceStatus"]["ksefReferenceNumber"];
                            DataBase.Post(drDokument);
                        }
                    }
                }
                if (ustawStan)
                    UstawStan(false);
            }
        }

        /// <summary>
        /// Imports invoices that are not yet in NAGLOWEK, inside one database transaction. The
        /// query window runs from one day before the stored LastUpdate date up to the moment this
        /// run began.
        /// </summary>
        private static void FakturaPobierz()
        {
            // A page with fewer than 20 headers is treated as the last one; for example, pages of
            // 20, 20 and 7 headers mean three queries.
            int pageSize = 20;

            if (Zaloguj())
            {
                DataBase.BeginTransaction();
                StatusyOdswiez(true);
                UstawStan(true, "Sprawdzanie dokumentów");
                System.Collections.ObjectModel.Collection<string> ksefReferenceNumberLista = new System.Collections.ObjectModel.Collection<string>();
                int strona = 0;
                // Taken once, so every page uses the same end time and the same value becomes the
                // next LastUpdate.
                DateTime dataDo = DateTime.Now;
                while (true)
                {
                    // The one-day overlap with the previous window fetches some headers again, and
                    // the existence check below filters those out.
                    JsonArray invoices = ksef.QueryInvoiceSync(token, "subject1", Settings.ReadDate("KSeF", "LastUpdate", new DateTime(2022, 2, 2)).AddDays(-1), dataDo, pageSize, strona)["invoiceHeaderList"].AsArray();
                    for (int i = 0; i < invoices.Count; i++)
                    {
                        string ksefReferenceNumber = ((string)invoices[i]["ksefReferenceNumber"]);
                        // Only reference numbers with no row in NAGLOWEK yet are queued, so
                        // invoices that were already imported are not fetched again.
                        if (DataBase.TopSelect("KSEF_REFERENCE_NUMBER", "NAGLOWEK", DataFunctions.WhereEquals("KSEF_REFERENCE_NUMBER", ksefReferenceNumber)) == null)
                            ksefReferenceNumberLista.Add(ksefReferenceNumber);
                    }
                    if (invoices.Count < pageSize)
                        break;
                    strona++;
                };
                // A failed invoice does not stop the others; it only keeps LastUpdate from moving
                // forward, so the next run queries the same window again.
                bool bladPobierania = false;
                for (int i = 0; i < ksefReferenceNumberLista.Count; i++)
                {
                    UstawStan(true, "Pobieranie dokumentu " + (i + 1) + " z " + ksefReferenceNumberLista.Count);
                    try
                    {
                        string plik = ksef.InvoiceGet(token, ksefReferenceNumberLista[i]);
                        KSeFImport ksefImport = new KSeFImport();
                        ksefImport.Import(plik, ksefReferenceNumberLista[i]);
                    }
                    catch (Exception)
                    {
                        bladPobierania = true;
                    }
                }
                if (!bladPobierania)
                    Settings.WriteDate("KSeF", "LastUpdate", dataDo);
                // Commit runs whether or not some downloads failed.
                DataBase.Commit();
                UstawStan(false);
            }
        }

        /// <summary>
        /// Runs the download on a new thread set to single-threaded apartment, so the caller
        /// returns at once.
        /// </summary>
        public static void PobierzFaktury()
        {
            Thread th = new Thread(FakturaPobierz);
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
        }

        /// <summary>
        /// Comma-separated document ids for the send in progress; they are written only while the
        /// wysylanie lock in WyslijFaktury is held.
        /// </summary>
        private static string ids;
        private static readonly object wysylanie = new object();
        /// <summary>
        /// Exports each selected document to XML, sends it and stores the returned element
        /// reference number and processing code, while a null response leaves that row unchanged.
        /// Statuses are refreshed again after the loop, so codes from this send can move on within
        /// the same run.
        /// </summary>
        private static void FakturaWyslij()
        {
            if (Zaloguj())
            {
                StatusyOdswiez(true);
                UstawStan(true, "Wysyłanie dokumentów");
                KSeFExport ksefExport = new KSeFExport();
                // The id list is rebuilt from numbers only before it is placed into the SQL text.
                DataTable dtDokument = DataBase.Select("*", "NAGLOWEK", "ID_NAGLOWEK IN (" + TylkoLiczby(ids) + ")");
                int lp = 0;
                foreach (DataRow drDokument in dtDokument.Rows)
                {
                    lp++;
                    UstawStan(true, "Wysyłanie dokumentu " + lp + " z " + dtDokument.Rows.Count);
                    string xml = ksefExport.Export(drDokument);
                    JsonNode odpowiedzKSeF = ksef.InvoiceSend(token, xml);
                    if (odpowiedzKSeF == null)
                        continue;
                    drDokument.BeginEdit();
                    drDokument["ELEMENT_REFERENCE_NUMBER"] = odpowiedzKSeF["elementReferenceNumber"];
                    drDokument["STATUS_KSEF"] = (int)odpowiedzKSeF["processingCode"];
                    DataBase.Post(drDokument);
                }
                StatusyOdswiez(true);
                UstawStan(false);
            }
        }

        /// <summary>
        /// Keeps only entries that parse as 64-bit integers, trimmed and re-formatted. For example,
        /// " 5, x,7 " splits into " 5", " x" and "7 " and becomes "5,7", while null gives an empty
        /// string.
        /// </summary>
        private static string TylkoLiczby(string lista)
        {
            System.Collections.Generic.List<string> liczby = new System.Collections.Generic.List<string>();
            foreach (string element in (lista ?? "").Split(','))
            {
                long liczba;
                if (long.TryParse(element.Trim(), out liczba))
                    liczby.Add(liczba.ToString());
            }
            return string.Join(",", liczby);
        }

        public static void WyslijFaktury(string ids)
        {
            // The ids are passed through a static field because the thread entry takes no
            // arguments; each call sets it under a lock held for the whole send, so calls run in turn.
            Controller.Thread(() =>
            {
                lock (wysylanie)
                {
                    KSeFManager.ids = ids;
                    FakturaWyslij();
                }
            });
        }

        /// <summary>
        /// Refreshes without progress text; it is the entry point of the thread started by
        /// OdswiezStatusy.
        /// </summary>
        private static void StatusyOdswiezTlo()
        {
            StatusyOdswiez(false);
        }

        /// <summary>
        /// Starts a refresh on a new thread and returns at once; unlike PobierzFaktury, it does not
        /// set the thread's apartment.
        /// </summary>
        public static void OdswiezStatusy()
        {
            new Thread(StatusyOdswiezTlo).Start();
        }

        /// <summary>
        /// Returns the invoice content from the service for a KSeF reference number, or an empty
        /// string if signing in fails.
        /// </summary>
        public static string PobierzFakture(string KSeFReferenceNumber)
        {
            if (Zaloguj())
                return ksef.InvoiceGet(token, KSeFReferenceNumber);
            else
                return "";
        }

        /// <summary>
        /// True unless the authorisation method is -1, the same value that makes Zaloguj refuse to
        /// connect.
        /// </summary>
        public static bool Dostepny
        {
            get
            {
                return Settings.ReadInt("KSeF", "AuthorizationMethod", 0) != -1;
            }
        }

        public static bool Zalogowany
        {
            get
            {
                return token != "";
            }
        }

        public static string Oznaczenie
        {
            get
            {
                return "Krajowy System e-Faktur";
            }
        }

        public static string Status
        {
            get
            {
                return status;
            }
        }

        public static string Ikona
        {
            get
            {
                return ikona;
            }
        }

        public static bool Przetwarzanie
        {
            get
            {
                return przetwarzanie;
            }
        }

        /// <summary>
        /// Write-only; UstawStan calls the assigned delegate after each change to Status or
        /// Przetwarzanie, and after Ikona changes on sign-in.
        /// </summary>
        public static EventDelegate ZmianaStanu
        {
            set
            {
                zmianaStanu = value;
            }
        }
    }
}
