/*
 * Opens vendor web pages for the product. Each public method builds an address from the product
 * subtitle, version, license key, tax number or help chapter and passes it to Open. Open shows any
 * failure as an error message that includes the address.
 */
using System;

namespace Galnevex.Library
{
    public class Links
    {
        #region metody

        /// <summary>
        /// Exceptions from opening are caught and shown through Controller.Error together with the
        /// address, so callers never receive them.
        /// </summary>
        static void Open(string url)
        {
            try
            {
                Controller.GoToWebsite(url);
            }
            catch (Exception exception)
            {
                Controller.Error("Wyjątek: " + exception.Message + "\r\n\r\nWywołanie: " + url);
            }
        }
        #endregion

        #region linki HTML
        public static void GoToWebsite()
        {
            Open("https://www.vendor.example");
        }

        public static void GoToProductSite()
        {
            Open("https://www.vendor.example/" + Utils.ToLink(Main.Subtitle));
        }

        public static void GoToAccountingSoftware()
        {
            Open("https://www.vendor.example/finanse-i-ksiegowosc");
        }

        public static void GoToBuyLicense()
        {
            // The company tax number from settings, reduced to digits, is added to the order
            // address only when present; a random parameter is appended either way.
            string nip = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
            if (string.IsNullOrEmpty(nip))
            {
                Open("https://www.vendor.example/zamowienie-" + Utils.ToLink(Main.Subtitle) + "?v=" + Utils.Version + "&p=" + Utils.RandomString());
            }
            else
            {
                Open("https://www.vendor.example/zamowienie-" + Utils.ToLink(Main.Subtitle) + "?v=" + Utils.Version + "&nip=" + nip + "&p=" + Utils.RandomString());
            }
        }

        public static void GoToBuyUpdates()
        {
            // Uses the stored license key; the overload below takes a key from the caller.
            Open("https://www.vendor.example/zamowienie-aktualizacji-" + License.Code);
        }

        public static void GoToBuyUpdates(string code)
        {
            Open("https://www.vendor.example/zamowienie-aktualizacji-" + code);
        }

        public static void GoToWhatsNew()
        {
            Open("https://www.vendor.example/" + Utils.ToLink(Main.Subtitle) + "-zmiany-od-wersji-" + Utils.ProductVersion);
        }

        public static void GoToPiracy()
        {
            Open("https://www.vendor.example/kontakt-6-" + ProductInfo + "-" + License.Code);
        }

        public static void GoToPiracy(string code)
        {
            Open("https://www.vendor.example/kontakt-6-" + ProductInfo + "-" + code);
        }

        public static void GoToSuggestNewOption()
        {
            Open("https://www.vendor.example/kontakt-4-" + ProductInfo + "-" + License.Code);
        }

        public static void GoToReportMistake()
        {
            Open("https://www.vendor.example/kontakt-5-" + ProductInfo + "-" + License.Code);
        }

        public static void GoToBuyExtensions()
        {
            Open("https://www.vendor.example/zamowienie-uslug-dodatkowych-" + License.Code);
        }

        public static void GoToHelp()
        {
            // Without an internet connection, help falls back to a local HTML file named after the
            // running application, e.g. App.exe opens App.html.
            string fileName = System.IO.Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
            if (Internet.Check)
            {
                Open("https://www.vendor.example/" + Utils.ToLink(Main.Subtitle) + "-instrukcja");
            }
            else
            {
                Open(fileName + ".html");
            }
        }

        public static void GoToHelp(string chapter)
        {
            string fileName = System.IO.Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
            if (Internet.Check)
            {
                // The chapter becomes an anchor in the online manual; offline, the whole local
                // file opens.
                Open("https://www.vendor.example/" + Utils.ToLink(Main.Subtitle) + "-instrukcja#" + Utils.ToLink(chapter));
            }
            else
            {
                Open(fileName + ".html");
            }
        }

        public static void GoToFAQ()
        {
            Open("https://www.vendor.example/faq-" + Utils.ToLink(Main.Title) + "---" + Utils.ToLink(Main.Subtitle));
        }

        /// <summary>
        /// Subtitle in link form joined to the product version by a hyphen.
        /// </summary>
        static string ProductInfo
        {
            get { return Utils.ToLink(Main.Subtitle) + "-" + Utils.ProductVersion; }
        }
        #endregion
    }
}
