/*
 * Edits the company settings stored under the "DaneFirmy" key and fills fields from online
 * lookups. A change of NIP fetches company data through REST and writes a dozen fields, including
 * several that Create does not add. A postcode change fills only the town. Saving also runs the
 * accounting detection after the base save.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class EditorDaneFirmy : Configuration
    {
        #region Konstruktory

        public EditorDaneFirmy()
        {
            ImageFileName = "danefirmy.png";
            Title = "Dane początkowe";
        }
        #endregion Konstruktory

        #region Metody

        public override void Create()
        {
            AddSection("Dane firmy");
            // Each field is stored under section "DaneFirmy" and a key; ValueChanged addresses the
            // same field as "DaneFirmy.<key>".
            AddDataField("NIP", "DaneFirmy", "NIP", EditorFieldType.TwoFields, false, 0, "");
            AddDataField("Pełna nazwa firmy\n(lub imię i nazwisko)", "DaneFirmy", "NazwaFirmy", EditorFieldType.Text, true, 0, "");
            AddDataField("Ulica, nr budynku, nr lokalu", "DaneFirmy", "Adres", EditorFieldType.Address, true, 0, "");
            AddDataField("Kod pocztowy", "DaneFirmy", "Kod", EditorFieldType.PostCode, true, 0, "");
            AddDataField("Miejscowość", "DaneFirmy", "Miejscowosc", EditorFieldType.City, true, 0, "");
        }

        protected override void ValueChanged(EditorField editorField)
        {
            // Base handling runs first, then the lookups fill dependent fields.
            base.ValueChanged(editorField);

            if (editorField.ColumnName == "DaneFirmy.NIP")
            {
                // A lookup is made on every NIP change; a null result leaves all fields as they
                // are, and the other branch does the same for postcodes.
                Company company = new REST().Company(editorField.Value.ToString());

                if (company != null)
                {
                    // KRS, REGON, Powiat, Gmina, Wojewodztwo, Telefon, Email and www are written
                    // through the indexer although Create adds no field for them.
                    this["DaneFirmy.KRS"].Value = company.KRS;
                    this["DaneFirmy.REGON"].Value = company.REGON;
                    this["DaneFirmy.NazwaFirmy"].Value = company.Nazwa;
                    this["DaneFirmy.Adres"].Value = company.Adres;
                    this["DaneFirmy.Kod"].Value = company.KodPocztowy;
                    this["DaneFirmy.Miejscowosc"].Value = company.Miejscowosc;
                    this["DaneFirmy.Powiat"].Value = company.Powiat;
                    this["DaneFirmy.Gmina"].Value = company.Gmina;
                    this["DaneFirmy.Wojewodztwo"].Value = company.Wojewodztwo;
                    this["DaneFirmy.Telefon"].Value = company.Telefon1;
                    this["DaneFirmy.Email"].Value = company.Email;
                    this["DaneFirmy.www"].Value = company.www;
                }
            }
            else if (editorField.ColumnName == "DaneFirmy.Kod")
            {
                // Only the town is taken from the postcode lookup; nothing else is changed.
                PostCode postCode = new REST().PostCode(editorField.Value.ToString());

                if (postCode != null)
                    this["DaneFirmy.Miejscowosc"].Value = postCode.City;
            }
        }

        protected override void SaveData()
        {
            base.SaveData();

            // Detection runs only after base.SaveData has returned, so it reads the values just
            // saved.
            TalroVia.Rachunek.Ksiegowanie.Detekcja();
        }
        #endregion Metody
    }
}
