/*
 * Edits one bank account in KONTO, and a new record starts active with PLN as its currency.
 * Entering an account number formats it as an IBAN and copies it into an empty identifier. When
 * the REST lookup returns a result, the bank name and SWIFT code are filled from it. Saving is
 * refused when another record already uses the same identifier; ConditionalValidation returns a
 * question when another active record has the same number or currency.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class EditorKonto : Editor
    {
        public EditorKonto()
        {
            TableName = "KONTO";

            DescriptionColumnName = "IDENTYFIKATOR";

            ImageFileName = "konta.png";
        }

        protected override void SetDefault()
        {
            this["AKTYWNE"].Value = true;

            this["WALUTA"].Value = "PLN";
        }

        public override void Create()
        {
            AddSection("Dane");

            AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.Single, true);
            AddDataField("Numer konta", "KONTO", EditorFieldType.IBAN, true);
            AddDataField("Kod SWIFT", "SWIFT", EditorFieldType.Single);
            AddDataField("Bank", "BANK", EditorFieldType.Single);
            AddDataField("Waluta", "WALUTA", "IDENTYFIKATOR", "IDENTYFIKATOR", "WALUTA", "", "", true, typeof(BrowserWaluty), "IDENTYFIKATOR", false);
            AddDataField("Aktywne", "AKTYWNE", EditorFieldType.Boolean);
        }

        public override bool ConditionalValidation(out string message)
        {
            message = "";

            // Both counts leave out the record itself by ID_KONTO and look only at active
            // accounts. Single quotes are doubled before the values go into the SQL text.
            long n1 = DataFunctions.Count("KONTO", $"KONTO = '{this["KONTO"].AsString.Replace("'", "''")}' AND AKTYWNE = TRUE AND ID_KONTO <> {Id}");
            long n2 = DataFunctions.Count("KONTO", $"WALUTA = '{this["WALUTA"].AsString.Replace("'", "''")}' AND AKTYWNE = TRUE AND ID_KONTO <> {Id}");

            // A duplicate number is reported first. The currency question appears only when the
            // number is unique, so at most one question is returned.
            if (n1 > 0)
            {
                message = "Konto \"" + this["KONTO"].AsString + "\" znajduje się już w spisie. Czy chcesz je dodać ponownie?";
                return false;
            }
            else
            {
                if (n2 > 0)
                {
                    message = "Konto dla waluty " + this["WALUTA"].AsString + " znajduje się już w spisie. Czy chcesz dodać drugie konto walutowe dla " + this["WALUTA"].AsString + "?";
                    return false;
                }
            }

            return true;
        }

        public override bool AbsoluteValidation(out string message)
        {
            message = "";

            // Jeżeli identyfikator istnieje, to nie można dodać.

            long n1 = DataFunctions.Count("KONTO", $"IDENTYFIKATOR = '{this["IDENTYFIKATOR"].AsString.Replace("'", "''")}' AND ID_KONTO <> {Id}");

            // This count also includes inactive records, unlike ConditionalValidation, so an
            // identifier stays taken after its account is deactivated.
            if (n1 > 0)
            {
                message = "Konto o identyfikatorze \"" + this["IDENTYFIKATOR"].AsString + "\" znajduje się już w spisie.";
                return false;
            }

            return true;
        }

        protected override void ValueChanged(EditorField editorField)
        {
            if (editorField.ColumnName == "KONTO")
            {
                REST rest = new REST();

                // The number is reformatted before it is copied into the identifier and sent to
                // the lookup, so both get the formatted form.
                this["KONTO"].Value = this["KONTO"].AsString.FormatIBAN();

                // An identifier the user has already typed is kept.
                if (this["IDENTYFIKATOR"].AsString.Length == 0)
                {
                    this["IDENTYFIKATOR"].Value = this["KONTO"].AsString;
                }

                IBAN iban = rest.IBAN(this["KONTO"].AsString);

                if (iban != null)
                {
                    this["BANK"].Value = iban.Bank;
                    this["SWIFT"].Value = iban.SWIFT;
                }
            }
        }

        protected override void SaveData()
        {
            base.SaveData();
        }
    }

}
