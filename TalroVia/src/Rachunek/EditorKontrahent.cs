/*
 * Edits one KONTRAHENT record: Create lays out the company, address, contact and remarks sections,
 * SetDefault presets the country, ValueChanged fills related fields from REST lookups, and
 * AbsoluteValidation checks the NIP. PolskaID, a query for the KRAJ row whose NAZWA matches
 * Polska, ties these together as the default country, the country set after a postcode match and
 * the test for whether NIP validation applies. The Ogolne/StarzyKontrahenci setting, read on each
 * use rather than cached, decides whether IDENTYFIKATOR exists and is filled.
 */
using System;
using Galnevex.Library;
using System.Threading;

namespace TalroVia.Rachunek
{
    public class EditorKontrahent : Editor
    {
        public EditorKontrahent()
        {
            TableName = "KONTRAHENT";
            DescriptionColumnName = "NAZWA";
            ImageFileName = "kontrahenci.png";
            SetSaveFields("ID_KONTRAHENT_KATEGORIA");
        }

        public override void Create()
        {
            AddSection("Dane firmy");
            AddDataField("Rodzaj kontrahenta", "ID_KONTRAHENT_KATEGORIA", "ID_KONTRAHENT_KATEGORIA", "IDENTYFIKATOR", "KONTRAHENT_KATEGORIA", "", "", false, typeof(BrowserKontrahenciRodzaje), "ID_KONTRAHENT_KATEGORIA", false);
            AddDataField("NIP", "NIP", EditorFieldType.MultipleText);            
            AddDataField("PESEL", "PESEL", EditorFieldType.Pesel);
            // Only with Ogolne/StarzyKontrahenci on is IDENTYFIKATOR added; the ValueChanged code
            // that writes or reads it checks the same setting, since the field is absent
            // otherwise.
            if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))
            {
                AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.MultipleText, true, 0);
            }
            AddDataField("Nazwa firmy (lub imię i nazwisko)", "NAZWA", EditorFieldType.String, true, 0);
            AddDataField("Ulica, nr budynku, nr lokalu", "ADRES", EditorFieldType.MultipleText, false, 0);
            AddDataField("Kod pocztowy", "KOD", EditorFieldType.PostCode, false, 0);
            AddDataField("Miejscowość", "MIEJSCOWOSC", EditorFieldType.City, false, 0);
            AddDataField("Kraj", "ID_KRAJ", "ID_KRAJ", "NAZWA", "KRAJ", "", "NAZWA", false);            
            AddDataField("Jednostka samorządu terytorialnego", "JST", EditorFieldType.Boolean, false);
            AddSection("Dane adresowe");
            AddDataField("Nazwa adresata", "ADRESAT_NAZWA", EditorFieldType.MultipleText, false);
            AddDataField("Ulica, nr budynku, nr lokalu", "ADRESAT_ADRES", EditorFieldType.MultipleText, false);
            AddDataField("Kod pocztowy", "ADRESAT_KOD", EditorFieldType.PostCode, false);
            AddDataField("Miejscowość", "ADRESAT_MIEJSCOWOSC", EditorFieldType.City, false);
            AddDataField("Kraj", "ID_ADRESAT_KRAJ", "ID_KRAJ", "NAZWA", "KRAJ", "", "NAZWA", false);
            AddSection("Dane kontaktowe");
            AddDataField("Osoba kontaktowa", "OSOBA_KONTAKTOWA", EditorFieldType.MultipleText, false);
            AddDataField("Telefon", "TELEFON", EditorFieldType.MultipleText, false);
            AddDataField("Faks", "FAKS", EditorFieldType.MultipleText, false);
            AddDataField("E-mail", "EMAIL", EditorFieldType.Email, false);
            AddDataField("www", "WWW", EditorFieldType.MultipleText, false);
            AddSection("Uwagi");
            AddDataField("Uwagi", "UWAGI", EditorFieldType.String, false);
            AddSectionAttributes();
        }

        private object PolskaID()
        {
            return DataBase.SimpleSelect("ID_KRAJ", "KRAJ", DataFunctions.Like("NAZWA", "Polska"));
        }

        protected override void SetDefault()
        {
            // PolskaID calls DataBase.SimpleSelect each time, so every default, postcode match and
            // validation costs one query.
            this["ID_KRAJ"].Value = PolskaID();
        }

        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);
            if (editorField.ColumnName == "NIP")
            {
                // The NIP lookup is passed to Controller.Thread as a lambda; it queries
                // REST().Company with the entered NIP, and only a non-null result whose Status is
                // not -1 counts as found.
                Controller.Thread(() =>
                {
                    Company ctr = (new REST()).Company(editorField.Value.ToString());
                    if ((ctr != null)&&(ctr.Status != -1))
                    {
                        // Found data overwrites NAZWA, ADRES, KOD, MIEJSCOWOSC, TELEFON, EMAIL and
                        // WWW unconditionally, between LockNotify and UnlockNotify, then Refresh
                        // is called once.
                        LockNotify();
                        if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))
                        {
                            this["IDENTYFIKATOR"].Value = ctr.Nazwa;
                        }
                        this["NAZWA"].Value = ctr.Nazwa;
                        this["ADRES"].Value = ctr.Adres;
                        this["KOD"].Value = ctr.KodPocztowy;
                        this["MIEJSCOWOSC"].Value = ctr.Miejscowosc;
                        this["TELEFON"].Value = ctr.Telefon1;
                        this["EMAIL"].Value = ctr.Email;
                        this["WWW"].Value = ctr.www;
                        UnlockNotify();
                        Refresh();
                    }
                    else
                    {
                        // With no company found, the country comes from the NIP via
                        // Utils.GetCountry and is matched against KRAJ.SKROT; single quotes are
                        // doubled so the value stays one SQL string literal, e.g. O'X becomes
                        // O''X. Other fields keep what was typed.
                        this["ID_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("ID_KRAJ", "KRAJ", "SKROT = '" + Utils.ToString(Utils.GetCountry(editorField.Value.ToString())).Replace("'", "''") + "'"));
                        Refresh();
                    }
                });
            }
            else if (editorField.ColumnName == "KOD")
            {
                // Unlike the NIP lookup this postcode query runs inline; a result with a non-empty
                // City sets MIEJSCOWOSC and resets ID_KRAJ to Poland, while no match leaves both
                // untouched.
                PostCode pc = (new REST()).PostCode(editorField.Value.ToString());
                if ((pc != null)&&(Utils.ToString(pc.City) != ""))
                {
                    this["MIEJSCOWOSC"].Value = pc.City;
                    this["ID_KRAJ"].Value = PolskaID();
                }
            }
            else if (editorField.ColumnName == "ADRESAT_KOD")
            {
                PostCode pc = (new REST()).PostCode(editorField.Value.ToString());
                if ((pc != null)&&(Utils.ToString(pc.City) != ""))
                {
                    this["ADRESAT_MIEJSCOWOSC"].Value = pc.City;
                    this["ID_ADRESAT_KRAJ"].Value = PolskaID();
                }
            }
            else if ((Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))&&(editorField.ColumnName == "IDENTYFIKATOR"))
            {
                // Copies IDENTYFIKATOR into NAZWA only while NAZWA is null, so a name already
                // entered is not overwritten here.
                if (this["NAZWA"].IsNull)
                {
                    this["NAZWA"].Value = this["IDENTYFIKATOR"].AsString;
                }
            }
        }

        public override bool AbsoluteValidation(out string message)
        {
            message = "";
            // An empty NIP passes. A NIP rejected by Utils.IsNIPIdWew fails only when ID_KRAJ is
            // Poland or 0, so with any other country the same value is accepted and true is
            // returned.
            if (this["NIP"].AsString.Length > 0)
            {
                if (!Utils.IsNIPIdWew(this["NIP"].AsString))
                {
                    if ((this["ID_KRAJ"].AsLong == Utils.ToLong(PolskaID()))||(this["ID_KRAJ"].AsLong == 0))
                    {
                        message = @"Nieprawidłowy NIP w polu ""NIP"".";
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
