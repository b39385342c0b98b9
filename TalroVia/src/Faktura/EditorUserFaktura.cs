/*
 * Adds a KSeF section to the user editor for signing with a certificate and a private key. Files
 * chosen for the certificate and key fields are read through KSeFCertyfikat. Their contents go
 * into two unlabeled text fields and are also cached in instance fields, and loading either file
 * switches certificate use on. UstawDostepnoscPolCertyfikatu enables the file and password fields
 * only while that switch is on, and runs after Create, after LoadData and on each change of the
 * switch. Validation then requires a password, a certificate and a key, and checks that the three
 * combine through KSeFCertyfikat.
 */
using Galnevex.Library;
using System;
using System.Data;
using System.IO;
using System.Text;

namespace TalroVia.Faktura
{
    public class EditorUserFaktura : EditorUser
    {
        /// <summary>
        /// Holds the content read during this editing session. When it is empty, validation falls
        /// back to the stored column value.
        /// </summary>
        private string wczytanyCertyfikat;
        private string wczytanyKluczPrywatny;

        public override void Create()
        {
            base.Create();

            AddSection("KSeF");

            AddDataField("Używaj certyfikatu", "KSEF_UZYWA_CERTYFIKATU", EditorFieldType.Boolean);
            AddDataField("Plik certyfikatu CER", "KSEF_CERTYFIKAT_NAZWA", EditorFieldType.File);
            AddDataField("Odcisk palca certyfikatu", "KSEF_CERTYFIKAT_ODCISK", EditorFieldType.Single);
            AddDataField("Plik z kluczem prywatnym KEY", "KSEF_KLUCZ_PRYWATNY_NAZWA", EditorFieldType.File);
            AddDataField("Hasło", "KSEF_HASLO", EditorFieldType.Password);
            AddButton("Skąd wziąć certyfikat i klucz", "help.png", PomocCertyfikatClick);
            AddDataField("", "KSEF_CERTYFIKAT", EditorFieldType.Text);
            AddDataField("", "KSEF_KLUCZ_PRYWATNY", EditorFieldType.Text);

            // Sets the enabled state for the current switch value right after the fields are
            // created.
            ValueChanged(this["KSEF_UZYWA_CERTYFIKATU"]);
        }

        public override void LoadFromFile(string columnName, string fileName)
        {
            if (columnName == "KSEF_CERTYFIKAT_NAZWA")
            {
                // When the read fails, the message is shown and no field changes, so the earlier
                // values stay.
                if (!KSeF.KSeFCertyfikat.WczytajCertyfikat(fileName, out string certyfikat, out string odcisk, out string komunikat))
                {
                    Controller.Error(komunikat);
                    return;
                }

                wczytanyCertyfikat = certyfikat;

                // Only the file name is stored as the shown value, not the full path.
                this["KSEF_CERTYFIKAT_NAZWA"].Value = Path.GetFileName(fileName);
                this["KSEF_CERTYFIKAT_ODCISK"].Value = odcisk;
                this["KSEF_CERTYFIKAT"].Value = certyfikat;
                this["KSEF_UZYWA_CERTYFIKATU"].Value = true;
                return;
            }

            if (columnName == "KSEF_KLUCZ_PRYWATNY_NAZWA")
            {
                if (!KSeF.KSeFCertyfikat.WczytajKluczPrywatny(fileName, out string klucz, out string komunikat))
                {
                    Controller.Error(komunikat);
                    return;
                }

                wczytanyKluczPrywatny = klucz;

                this["KSEF_KLUCZ_PRYWATNY_NAZWA"].Value = Path.GetFileName(fileName);
                this["KSEF_KLUCZ_PRYWATNY"].Value = klucz;
                this["KSEF_UZYWA_CERTYFIKATU"].Value = true;
                return;
            }

            // Any other file field is handled by the base editor.
            base.LoadFromFile(columnName, fileName);
        }

        public override bool AbsoluteValidation(out string message)
        {
            // The base checks run first, and the KSeF check runs only once they pass.
            if (!base.AbsoluteValidation(out message))
                return false;

            return WalidujCertyfikatKSeF(out message);
        }

        private bool WalidujCertyfikatKSeF(out string message)
        {
            message = "";

            // Nothing is required when the KSeF switch field is absent or the switch is off.
            if (!FieldExist("KSEF_UZYWA_CERTYFIKATU") || !this["KSEF_UZYWA_CERTYFIKATU"].AsBoolean)
                return true;

            string haslo = this["KSEF_HASLO"].AsString;
            // Example: when no file was loaded in this session, the certificate is taken from
            // KSEF_CERTYFIKAT as read from the record.
            string certyfikat = string.IsNullOrWhiteSpace(wczytanyCertyfikat) ? PoleJakoString("KSEF_CERTYFIKAT") : wczytanyCertyfikat;
            string kluczPrywatny = string.IsNullOrWhiteSpace(wczytanyKluczPrywatny) ? PoleJakoString("KSEF_KLUCZ_PRYWATNY") : wczytanyKluczPrywatny;

            if (string.IsNullOrWhiteSpace(haslo))
            {
                message = "Włączono używanie certyfikatu KSeF, ale nie podano hasła do klucza prywatnego.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(certyfikat))
            {
                message = "Włączono używanie certyfikatu KSeF, ale nie wczytano certyfikatu.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(kluczPrywatny))
            {
                message = "Włączono używanie certyfikatu KSeF, ale nie wczytano klucza prywatnego.";
                return false;
            }

            // The last step builds the combined certificate from the certificate, key and
            // password, then discards the bytes. Any failure reported by that call blocks saving
            // and shows the call's own message.
            if (!KSeF.KSeFCertyfikat.UtworzCertyfikatKlucz(certyfikat, kluczPrywatny, haslo, out byte[] _, out message))
                return false;

            return true;
        }

        /// <summary>
        /// Returns the column as text: empty for a missing field, null or DBNull; UTF-8 decoded
        /// text for a byte array; ToString for anything else.
        /// </summary>
        private string PoleJakoString(string columnName)
        {
            if (!FieldExist(columnName))
                return "";

            object value = this[columnName].Value;

            if (value == null || value == DBNull.Value)
                return "";

            if (value is byte[] bytes)
                return Encoding.UTF8.GetString(bytes);

            return value.ToString();
        }

        private void PomocCertyfikatClick(object sender, EventArgs e)
        {
            Controller.GoToWebsite("https://www.pomoc.example/faq/wspolne/545");
        }

        protected override void LoadData()
        {
            base.LoadData();

            // After the record is read, the enabled state follows the stored switch value.
            UstawDostepnoscPolCertyfikatu();
        }

        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);

            if (editorField.ColumnName == "KSEF_UZYWA_CERTYFIKATU")
            {
                UstawDostepnoscPolCertyfikatu();
            }
        }

        private void UstawDostepnoscPolCertyfikatu()
        {
            if (!FieldExist("KSEF_UZYWA_CERTYFIKATU"))
                return;

            bool uzywaCertyfikatu = this["KSEF_UZYWA_CERTYFIKATU"].AsBoolean;

            if (FieldExist("KSEF_CERTYFIKAT_NAZWA"))
                this["KSEF_CERTYFIKAT_NAZWA"].Enabled = uzywaCertyfikatu;

            if (FieldExist("KSEF_KLUCZ_PRYWATNY_NAZWA"))
                this["KSEF_KLUCZ_PRYWATNY_NAZWA"].Enabled = uzywaCertyfikatu;

            if (FieldExist("KSEF_HASLO"))
                this["KSEF_HASLO"].Enabled = uzywaCertyfikatu;

            // The thumbprint is never editable here, since it is filled from the loaded
            // certificate.
            if (FieldExist("KSEF_CERTYFIKAT_ODCISK"))
                this["KSEF_CERTYFIKAT_ODCISK"].Enabled = false;
        }

    }
}
