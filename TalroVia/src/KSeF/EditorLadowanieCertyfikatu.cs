/*
 * Edits and validates a certificate, its private key and password, with every key built from
 * "KSeF.Certyfikat" plus the Sekcja suffix. Picking a certificate or key file sends it to
 * LoadFromFile, which checks it through KSeFCertyfikat and, on success, puts the bare file name in
 * the field and hands the file to Store. AbsoluteValidation then reads both stored entries and the
 * password, combines them with UtworzCertyfikatKlucz and saves the resulting bytes under
 * ".CertyfikatKlucz".
 */
using Galnevex.Library;
using System;
using System.IO;

namespace TalroVia.KSeF
{
    public class EditorLadowanieCertyfikatu : Configuration
    {
        /// <summary>
        /// Key suffix, empty by default, so with no subclass change the password is read as
        /// "KSeF.Certyfikat.Haslo".
        /// </summary>
        private string sekcja = "";

        public override void Create()
        {
            AddSection("Certyfikat");
            AddDataField("Plik certyfikatu CER", "KSeF.Certyfikat" + Sekcja, "Certyfikat", EditorFieldType.Path, true);
            // Not a path picker: LoadFromFile fills this from the loaded certificate.
            AddDataField("Odcisk palca certyfikatu", "KSeF.Certyfikat" + Sekcja, "OdciskPalca", EditorFieldType.ntString);
            AddDataField("Plik z kluczem prywatnym KEY", "KSeF.Certyfikat" + Sekcja, "KluczPrywatny", EditorFieldType.Path, true);
            AddDataField("Hasło", "KSeF.Certyfikat" + Sekcja, "Haslo", EditorFieldType.Password, true);
            AddButton("Skąd wziąć certyfikat i klucz", "help.png", delegate
            {
                Controller.GoToWebsite("https://www.vendor-site.example/faq/wspolne/543");
            });
        }

        public override void LoadFromFile(string columnName, string fileName)
        {
            // Only the certificate and private-key columns are handled; any other column returns
            // with nothing changed.
            if (columnName == "KSeF.Certyfikat" + Sekcja + ".Certyfikat")
            {
                if (KSeFCertyfikat.WczytajCertyfikat(fileName, out var _, out var odcisk, out var error))
                {
                    // The field shows only the file name, while Store.LoadFromFile receives the
                    // full path.
                    base["KSeF.Certyfikat" + Sekcja + ".Certyfikat"].Value = Path.GetFileName(fileName);
                    base["KSeF.Certyfikat" + Sekcja + ".OdciskPalca"].Value = odcisk;
                    Store.LoadFromFile("KSeF.Certyfikat" + Sekcja + ".Certyfikat", fileName);
                }
                else
                {
                    // On failure nothing is written and the helper's error text is shown.
                    Controller.Error(error);
                }
            }
            else
            {
                if (!(columnName == "KSeF.Certyfikat" + Sekcja + ".KluczPrywatny"))
                {
                    return;
                }
                if (KSeFCertyfikat.WczytajKluczPrywatny(fileName, out var _, out var error2))
                {
                    base["KSeF.Certyfikat" + Sekcja + ".KluczPrywatny"].Value = Path.GetFileName(fileName);
                    Store.LoadFromFile("KSeF.Certyfikat" + Sekcja + ".KluczPrywatny", fileName);
                }
                else
                {
                    Controller.Error(error2);
                }
            }
        }

        public override bool AbsoluteValidation(out string message)
        {
            try
            {
                message = "";
                string plik = Store.ReadString("KSeF.Certyfikat" + Sekcja + ".Certyfikat");
                string klucz = Store.ReadString("KSeF.Certyfikat" + Sekcja + ".KluczPrywatny");
                // The password comes from the field, but the certificate and key come from Store,
                // so both files must have been loaded first.
                string haslo = base["KSeF.Certyfikat" + Sekcja + ".Haslo"].AsString;
                if (KSeFCertyfikat.UtworzCertyfikatKlucz(plik, klucz, haslo, out var result, out message))
                {
                    Store.WriteBytes("KSeF.Certyfikat" + Sekcja + ".CertyfikatKlucz", result);
                    Controller.Information("Certyfikat został zapisany.");
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                message = "Nie udało się poprawnie przetworzyć certyfikatu, klucza prywatnego i hasła.";
                return false;
            }
        }

        /// <summary>
        /// Keys are rebuilt on every call, so changing this after Create would make later lookups
        /// miss the created fields.
        /// </summary>
        protected string Sekcja
        {
            get
            {
                return sekcja;
            }
            set
            {
                sekcja = value;
            }
        }
    }
}
