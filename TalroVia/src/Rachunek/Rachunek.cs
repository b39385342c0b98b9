/*
 * Configures an application built on Galnevex.Library.Main. The constructor sets the title,
 * subtitle and trial length, and Create lays out the window list. AddRelations joins the NAGLOWEK
 * and POZYCJA tables, and SetDefaultSettings seeds configuration values. The private methods below
 * maintain stored data through the shared Settings, Store and DataBase objects. They re-time issue
 * dates that sit at midnight, move settings values to other keys, store certificate fingerprints,
 * clear the KSeF refresh token, copy settled status into KSeF document rows, reset print flags and
 * mark currencies as used.
 */
using System;
using System.Linq;
using Org.BouncyCastle.X509;
using System.IO;
using Galnevex.Library;
using System.Data;
using System.Security.Cryptography;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using TalroVia.KSeF;

namespace TalroVia.Rachunek
{
    public partial class Rachunek : Galnevex.Library.Main
    {
        /// <summary>
        /// Sets the static Main.Title and Main.Subtitle rather than instance fields, so the values
        /// are shared by everything that reads them from Main.
        /// </summary>
        public Rachunek()
        {
            Galnevex.Library.Main.Title = "Pakiet Przedsiębiorcy";
            Galnevex.Library.Main.Subtitle = "Rachunek";

            // Fixes the trial period at 30 days.
            License.TrialDays = 30;
        }
        protected override void Create()
        {
            // Initial main window size: 1050 wide by 700 high.
            base.SetDefualtSize(1050, 700);

            // When no company name is stored, the company-data editor type is assigned to
            // Configuration.
            if (Settings.ReadString("DaneFirmy", "NazwaFirmy", "") == "")
                Configuration = typeof(TalroVia.Rachunek.EditorDaneFirmy);
            Ksiegowanie.Detekcja();
            // Each entry pairs a window type with a caption, an icon file and options.
            AddWindow(typeof(BrowserDokumenty), "Dokumenty", "dokumenty.png", true);
            AddWindow(typeof(BrowserDokumentyKSeF), "KSeF", "ksef.png", OptionActions.Configuration | OptionActions.Language);
            AddWindow(typeof(BrowserNaleznosci), "Należności", "rozliczenia.png", OptionActions.Configuration | OptionActions.Language);
            AddWindow(typeof(BrowserKontrahenci), "Kontrahenci", "kontrahenci.png", OptionActions.Configuration | OptionActions.Language);
            AddWindow(typeof(BrowserKartoteki), "Towary i usługi", "kartoteki.png", OptionActions.Configuration | OptionActions.Language);
            AddWindow(typeof(ReportsRachunek), "Zestawienia", "zestawienia.png", OptionActions.Configuration | OptionActions.Language);
            // "Słowniki" is added without a type, and the AddSubWindow calls after it come next in
            // the list.
            AddWindow("Słowniki", "slowniki.png");
            AddSubWindow(typeof(BrowserKontrahenciRodzaje), "Rodzaje kontrahentów...", "groupofusers.png", OptionActions.Configuration | OptionActions.Dialog);
            AddSubWindow(typeof(BrowserKraje), "Kraje...", "kraje.png", OptionActions.Configuration | OptionActions.Dialog);
            AddSubWindow(typeof(BrowserPolaDodatkoweKontrahenci), "Pola dodatkowe dla kontrahentów...", "attributes.png", OptionActions.Configuration | OptionActions.Dialog);
            AddSubWindow(typeof(BrowserDefaultMails), "Domyślne treści e-maili...", "email.png", OptionActions.Configuration | OptionActions.Dialog);
            // The argument-less AddSubWindow calls sit between the groups of dictionary entries.
            AddSubWindow();
            AddSubWindow(typeof(TreeTowaryUslugiKategorie), "Kategorie towarów i usług...", "kartotekikategorie.png", OptionActions.Configuration | OptionActions.Dialog);
            AddSubWindow(typeof(BrowserJM), "Jednostki miar...", "jm.png", OptionActions.Configuration | OptionActions.Dialog);
            AddSubWindow(typeof(BrowserPolaDodatkoweKartoteki), "Pola dodatkowe dla towarów i usług...", "attributes.png", OptionActions.Configuration | OptionActions.Dialog);
            AddSubWindow();
            AddSubWindow(typeof(BrowserFormyPlatnosci), "Formy płatności...", "formyplatnosci.png", OptionActions.Configuration | OptionActions.Dialog);
            AddSubWindow(typeof(BrowserWaluty), "Waluty...", "waluty.png", OptionActions.Configuration | OptionActions.Dialog);
            AddSubWindow(typeof(BrowserUwagi), "Uwagi do dokumentów...", "uwagidodokumentow.png", OptionActions.Configuration | OptionActions.Dialog);
            AddSubWindow(typeof(BrowserPowodKorekty), "Powody korekty...", "powodykorekty.png", OptionActions.Configuration | OptionActions.Dialog);
            AddWindow(typeof(ConfigurationRachunek), "Konfiguracja", "configure.png", OptionActions.Configuration | OptionActions.Language);
        }
        protected override void AddRelations()
        {
            // Registers the single table relation this application declares, from NAGLOWEK to
            // POZYCJA.
            AddRelation("NAGLOWEK", "POZYCJA");
        }
        protected override void SetDefaultSettings()
        {
            // The base defaults are set first, and the application's own defaults follow.
            base.SetDefaultSettings();
            Settings.SetDefault("Ogolne", "Cecha", "Indeks");
            Settings.SetDefault("Ogolne", "PrecyzjaJM", 2);
            Settings.SetDefault("Ogolne", "PrecyzjaCen", 2);
            Settings.SetDefault("Ogolne", "Waluta", 0);
            Settings.SetDefault("Ogolne", "Cena1", "Cena 1");
            Settings.SetDefault("Ogolne", "Cena2", "Cena 2");
            Settings.SetDefault("Ogolne", "Cena3", "Cena 3");
            Settings.SetDefault("Ogolne", "Cena4", "Cena 4");
            Settings.SetDefault("Dokumenty", "PoTerminieNaCzerwono", true);
            Settings.SetDefault("Dokumenty", "SumaProforma", true);
            Settings.SetDefault("Wydruk", "TrescStopki", "Sprzedawca zwolniony podmiotowo z podatku VAT (podatku od towarów i usług)");
            Settings.SetDefault("Wydruk", "Nazwa", "Rachunek");
            Settings.SetDefault("Wydruk", "NazwaWystawcy", "Sprzedawca");
            Settings.SetDefault("Wydruk", "NazwaOdbiorcy", "Nabywca");
            Settings.SetDefault("Wydruk", "NazwaKoresp", "Adresat");
            Settings.SetDefault("Wydruk", "NazwaPodmiot3", "Odbiorca");
            Settings.SetDefault("Wydruk", "DrukujDataSprzedazy", 0);
            Settings.SetDefault("Wydruk", "IloscDniTerminu", 0);
            Settings.SetDefault("Wydruk", "OryginalKopia1", true);
            Settings.SetDefault("Wydruk", "DrukujOryginalKopia", true);
            Settings.SetDefault("Wydruk", "DrukujOsobeWystawiajaca", true);
            Settings.SetDefault("Wydruk", "DrukujOsobeOdbierajaca", true);
            Settings.SetDefault("Wydruk", "PokazujDoZaplatyPLN", false);
            Settings.SetDefault("Wydruk", "LogoSzerokosc", 25);
            Settings.SetDefault("Wydruk", "LogoRownaj", 0);
            Settings.SetDefault("Wydruk", "PieczecSzerokosc", 25);
            Settings.SetDefault("Wydruk", "PieczecRownaj", 2);
            Settings.SetDefault("Wydruk", "WyrownanieUwag", 1);
            Settings.SetDefault("Ksiegowanie", "AutomatycznaKsiegowanie", true);
            Settings.SetDefault("EditorDokument", "WALUTA_IDENTYFIKATOR", "EUR");
            Settings.SetUserDefault("BrowserDokumenty", "ShowDetails", false);
            Settings.SetUserDefault("BrowserNaleznosci", "ShowDetails", false);
            Settings.SetUserDefault("BrowserNaleznosci", "IsTreeViewLeftTop", false);
            Settings.SetUserDefault("BrowserNaleznosci", "IsTreeViewRightTop", false);
            Settings.SetUserDefault("BrowserKontrahenci", "IsTreeViewLeftTop", false);
            Settings.SetUserDefault("BrowserKontrahenci", "ShowDetails", false);
            Settings.SetUserDefault("BrowserKartoteki", "ShowDetails", false);
            Settings.SetUserDefault("BrowserKartoteki", "IsTreeViewLeftTop", false);
            // Unlike the SetDefault calls, the SetUserDefault calls hold browser layout options
            // such as detail panes, tree positions and the selected KSeF tab.
            Settings.SetUserDefault("BrowserDokumentyKSeF", "TabControl.SelectedIndex", 1);
            Settings.SetDefault("Mail", "Way", 0);
            Settings.SetDefault("Ogolne", "SprawdzajKontrah", true);
            Settings.SetDefault("DrukarkaFiskalna", "StronaKodowa", 0);
            Settings.SetDefault("KSeF", "AuthorizationMethod", -1);
            Settings.SetDefault("KSeF", "Podpis.Domyslny", ListaCertyfikatowKSeF.PozwalajNaWybor);
            Settings.SetDefault("KSeF", "SzablonMF", true);
            Settings.SetDefault("DataGridView", "Proportional", true);
            Settings.SetDefault("Wydruk", "OryginalKopia", false);
            Settings.SetDefault("Wydruk", "OryginalKopia1", false);
            Settings.SetDefault("Wydruk", "DrukujEtykieteOryginalKopia", false);
            Settings.SetDefault("Wydruk", "AutomatyczniePoZapisie", true);
            Settings.SetDefault("KSeF", "SzablonMF", true);
        }

        /// <summary>
        /// Gives midnight issue dates from 2023 onward a time one second after the latest issue
        /// time already stored for that day. Because rows are taken in date and ID order and each
        /// one is posted before the next query, same-day rows get ascending times.
        /// </summary>
        private void NaprawDatyWystawienia()
        {
            // The filter matches 00:00:00 times only, so dates that already carry a time are left
            // alone.
            DataTable dokumenty = Galnevex.Library.DataBase.Select("*", "NAGLOWEK", "HOUR(DATA_WYSTAWIENIA) = 0 AND MINUTE(DATA_WYSTAWIENIA) = 0 AND SECOND(DATA_WYSTAWIENIA) = 0 AND YEAR(DATA_WYSTAWIENIA) >= 2023", "DATA_WYSTAWIENIA, ID_NAGLOWEK", "", 0, 0);
            foreach (DataRow dok in dokumenty.Rows)
            {
                // The query is built from the day's year, month and day numbers. Because it also
                // sees rows already posted in this loop, the maximum moves forward with each row.
                DateTime roz = Utils.ToDateTime(Galnevex.Library.DataBase.SimpleSelect("MAX(DATA_WYSTAWIENIA)", "NAGLOWEK", "YEAR(DATA_WYSTAWIENIA) = " + Utils.ToDateTime(dok["DATA_WYSTAWIENIA"]).Year.ToString() +
                  " AND MONTH(DATA_WYSTAWIENIA) = " + Utils.ToDateTime(dok["DATA_WYSTAWIENIA"]).Month.ToString() +
                  " AND DAY(DATA_WYSTAWIENIA) = " + Utils.ToDateTime(dok["DATA_WYSTAWIENIA"]).Day.ToString(),
                  "", ""));
                // The increment is skipped only when it would cross into the next day. A maximum
                // of 23:59:59 is therefore reused as is, while 14:30:00 becomes 14:30:01.
                if (roz.AddSeconds(1).Date < roz.AddDays(1).Date)
                {
                    roz = roz.AddSeconds(1);
                }
                dok.BeginEdit();
                dok["DATA_WYSTAWIENIA"] = roz;
                Galnevex.Library.DataBase.Post(dok);
            }
        }

        /// <summary>
        /// Moves a token of exactly 116 characters, after trimming, from the KSeF/Token key to
        /// KSeF/Token2, and empties the original key. Tokens of any other length stay where they
        /// are.
        /// </summary>
        private void PrzepiszTokeny()
        {
            string tokenKSeF = Settings.ReadString("KSeF", "Token", "").Trim();
            if (tokenKSeF.Length == 116)
            {
                Settings.WriteString("KSeF", "Token", "");
                Settings.WriteString("KSeF", "Token2", tokenKSeF);
            }
        }

        /// <summary>
        /// Copies a custom NazwaAdresata print label into NazwaKoresp. An empty label or "Odbiorca"
        /// is skipped, so the "Adresat" default stays.
        /// </summary>
        private void ZamienOznaczenia()
        {
            string aliasDla = Settings.ReadString("Wydruk", "NazwaAdresata", "");
            if (aliasDla != "" && aliasDla != "Odbiorca")
            {
                Settings.WriteString("Wydruk", "NazwaKoresp", aliasDla);
            }
        }

        /// <summary>
        /// For the main and offline KSeF certificates, reads the PEM text from Store and writes the
        /// SHA-256 digest of its encoded bytes to settings as a lowercase hex string with no
        /// separators.
        /// </summary>
        private void UstalOdciskiPalcow()
        {
            X509Certificate x509Certificate;
            byte[] x509Encoded;
            byte[] odciskPalca;

            using (StringReader stringReader = new StringReader(Store.ReadString("KSeF.Certyfikat.Certyfikat")))
            {
                var pemReader = new PemReader(stringReader);
                // The object read is cast to an X509 certificate; when nothing is read, the result
                // is null and no fingerprint is written.
                x509Certificate = (X509Certificate)pemReader.ReadObject();
            }
            if (x509Certificate != null)
            {
                x509Encoded = x509Certificate.GetEncoded();
                odciskPalca = DigestUtilities.CalculateDigest("SHA-256", x509Encoded);
                // BitConverter renders the bytes as "AB-01-…". Removing the dashes and lowercasing
                // gives "ab01…", 64 characters for a 32-byte digest.
                Settings.WriteString("KSeF.Certyfikat", "OdciskPalca", BitConverter.ToString(odciskPalca).Replace("-", "").ToLower());
            }

            using (StringReader stringReader = new StringReader(Store.ReadString("KSeF.CertyfikatOffline.Certyfikat")))
            {
                var pemReader = new PemReader(stringReader);
                // The variable is reassigned here, so the offline block tests only what this
                // second read returned.
                x509Certificate = (X509Certificate)pemReader.ReadObject();
            }
            if (x509Certificate != null)
            {
                x509Encoded = x509Certificate.GetEncoded();
                odciskPalca = DigestUtilities.CalculateDigest("SHA-256", x509Encoded);
                Settings.WriteString("KSeF.CertyfikatOffline", "OdciskPalca", BitConverter.ToString(odciskPalca).Replace("-", "").ToLower());
            }
        }

        private void ResetSesji()
        {
            // Emptying the stored refresh token means any earlier KSeF session cannot be resumed
            // from settings.
            Settings.WriteString("KSeF", "RefreshToken", "");
        }

        /// <summary>
        /// Copies settled status from NAGLOWEK rows that carry a KSeF reference number into the
        /// matching _KSEF_DOCUMENT rows. It sets PAID and takes DATE_PAID from the settlement date.
        /// </summary>
        private void OznaczSplatyKSeF()
        {
            // Both NULL and empty reference numbers are excluded, and only rows with ROZLICZONY
            // true are taken.
            DataTable faktury = Galnevex.Library.DataBase.Select("*", "NAGLOWEK", "NOT KSEF_REFERENCE_NUMBER IS NULL AND KSEF_REFERENCE_NUMBER <> '' AND ROZLICZONY = TRUE", "", "", 0, 0);
            foreach (DataRow dok in faktury.Rows)
            {
                DataRow faktura = Galnevex.Library.DataBase.TopSelect("*", "_KSEF_DOCUMENT", Galnevex.Library.DataFunctions.WhereEquals("KSEF_NUMBER", dok["KSEF_REFERENCE_NUMBER"].ToString()), "", "");
                // A header whose number matches no KSeF document is skipped, and TopSelect updates
                // at most one row per number.
                if (faktura != null)
                {
                    faktura.BeginEdit();
                    faktura["PAID"] = true;
                    faktura["DATE_PAID"] = dok["DATA_ROZLICZENIA"];
                    Galnevex.Library.DataBase.Post(faktura);
                }
            }
        }

        /// <summary>
        /// Sets WALUTA_UZYTA on every WALUTA row whose identifier appears in the
        /// WALUTA_IDENTYFIKATOR column of NAGLOWEK.
        /// </summary>
        private void UstawWalute()
        {
            DataTable waluty = Galnevex.Library.DataBase.Select("WALUTA_IDENTYFIKATOR", "NAGLOWEK", "", "", "WALUTA_IDENTYFIKATOR", 0, 0);
            foreach (DataRow wal in waluty.Rows)
            {
                // The identifier is placed inside a quoted SQL literal, and each apostrophe is
                // doubled so the literal stays closed: O'X becomes 'O''X'.
                Galnevex.Library.DataBase.Command($"UPDATE WALUTA SET WALUTA_UZYTA = TRUE WHERE IDENTYFIKATOR = '{wal["WALUTA_IDENTYFIKATOR"].ToString().Replace("'", "''")}'");
            }
        }

        /// <summary>
        /// Writes false to the three original/copy print flags, the same values the defaults set
        /// for these keys.
        /// </summary>
        private void UstawWydrukiKSeF()
        {
            Settings.WriteBool("Wydruk", "OryginalKopia", false);
            Settings.WriteBool("Wydruk", "OryginalKopia1", false);
            Settings.WriteBool("Wydruk", "DrukujEtykieteOryginalKopia", false);
        }
    }
}
