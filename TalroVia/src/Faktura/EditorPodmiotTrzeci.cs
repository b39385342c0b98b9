/*
 * Edits one third-party row of table NAGLOWEK_PODMIOT3 for a document header, with fields for NIP,
 * name, address, country, GLN and role. When the name or NIP changes, ValueChanged fills the other
 * fields inside a Controller.Thread delegate. The data comes from the KONTRAHENT table, the REST
 * company lookup or an earlier NAGLOWEK row. A postal-code change fills the town directly. The
 * matched customer row is kept in kontrahent, with a flag recording that it was applied, and
 * SaveData passes that row to the header's UstawWarunkiKontrahenta after the base save.
 */
using System;
using System.Data;
using Galnevex.Library;
using TalroVia;
using TalroVia.Rachunek;

namespace TalroVia.Faktura
{
    public class EditorPodmiotTrzeci : Editor
    {
        /// <summary>
        /// Header editor of the owning GridPodmiotyTrzecie; SaveData reads it again before use.
        /// </summary>
        private EditorDokument naglowek;
        /// <summary>
        /// Customer row from the latest name or NIP lookup; SaveData hands it to the header, and it
        /// is written back to the database when the user accepts the REST company data.
        /// </summary>
        private DataRow kontrahent;
        /// <summary>
        /// Set only when a KONTRAHENT row was applied to the fields; a match taken from an earlier
        /// NAGLOWEK row or from REST data alone does not set it, and nothing here clears it.
        /// </summary>
        private bool ustawWarunkiKontrahenta;

        public EditorPodmiotTrzeci()
        {
            ustawWarunkiKontrahenta = false;
            // With no owner view the header stays null at construction, which also affects the
            // country-field check below.
            if (OwnerView != null)
            {
                naglowek = (OwnerView as GridPodmiotyTrzecie).Naglowek;
            }
            else
            {
                naglowek = null;
            }
            TableName = "NAGLOWEK_PODMIOT3";
            DescriptionColumnName = "NAZWA";
            ImageFileName = "kontrahenci.png";
            AddSection("Dane podstawowe");
            AddDataField("NIP", "NIP", EditorFieldType.String);
            // The name field is tied to BrowserKontrahenci and its NAZWA column; a non-empty
            // change to it starts the customer lookup in ValueChanged.
            AddDataField("Pełna nazwa", "NAZWA", typeof(BrowserKontrahenci), "NAZWA", EditorFieldType.String, true);
            AddDataField("Ulica, nr budynku, nr lokalu", "ADRES", EditorFieldType.String);
            AddDataField("Kod pocztowy", "KOD", EditorFieldType.PostCode);
            AddDataField("Miejscowość", "MIEJSCOWOSC", EditorFieldType.Subordinate);
            // Evaluates as (header present and Dokument.Walutowy true for its ID_DOKUMENT) or the
            // KrajNaKrajowych setting, so the setting alone shows the country field even when
            // naglowek is null.
            if (naglowek != null && Dokument.Walutowy(naglowek["ID_DOKUMENT"].AsLong) || Settings.ReadBool("Dokument", "KrajNaKrajowych", false))
            {
                AddDataField("Kraj", "KRAJ", "NAZWA", "NAZWA", "KRAJ", "", "NAZWA");
            }

            AddDataField("GLN", "GLN", EditorFieldType.String, false, 13);
            AddDataField("Rola", "ROLA", new Podmiot3Rola(), true);
            SetSaveFields("ROLA");
        }

        protected override void SetDefault()
        {
            base.SetDefault();
            // New rows default to Polska, which AbsoluteValidation treats as domestic, so a typed
            // NIP is checked.
            this["KRAJ"].Value = "Polska";
        }

        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);
            // Branches are tried in order NAZWA, NIP, KOD; an empty name or NIP starts no lookup.
            if (editorField.ColumnName == "NAZWA" && editorField.AsString.Length > 0)
            {
                // The lookup and field filling run in a delegate passed to Controller.Thread, and
                // the method returns right after handing it over.
                Controller.Thread(delegate
                {
                    // Exact match on customer name, joined with its payment method identifier
                    // exposed as PLATNOSC; a null result leaves the fields as typed.
                    kontrahent = DataBase.TopSelect("K.*, P.IDENTYFIKATOR AS PLATNOSC", "KONTRAHENT K LEFT OUTER JOIN PLATNOSC P ON P.ID_PLATNOSC = K.ID_PLATNOSC", DataFunctions.WhereEquals("K.NAZWA", editorField.AsString));
                    if (kontrahent != null)
                    {
                        // Notifications are locked while fields are copied; without it the NAZWA
                        // and NIP assignments below could re-enter ValueChanged and start further
                        // lookups.
                        LockNotify();
                        this["NIP"].Value = kontrahent["NIP"];
                        this["PESEL"].Value = kontrahent["PESEL"];
                        this["NAZWA"].Value = kontrahent["NAZWA"];
                        this["ADRES"].Value = kontrahent["ADRES"];
                        this["KOD"].Value = kontrahent["KOD"];
                        this["MIEJSCOWOSC"].Value = kontrahent["MIEJSCOWOSC"];
                        // The customer stores the country by ID_KRAJ, so its name is read from
                        // table KRAJ before being put into the field.
                        this["KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(kontrahent["ID_KRAJ"])));
                        ustawWarunkiKontrahenta = true;
                        Refresh();
                        // The REST cross-check runs only with the Dokumenty/SprawdzajKontrah
                        // setting on and a non-empty NIP.
                        if (Settings.ReadBool("Dokumenty", "SprawdzajKontrah", false) && this["NIP"].AsString != "")
                        {
                            Company company = new REST().Company(this["NIP"].AsString);

                            // Only Status 0 is accepted here, whereas the NIP branch accepts any
                            // status except -1.
                            if (company != null && company.Status == 0)
                            {
                                // Case-insensitive comparison of name, address, postal code and
                                // town; e.g. 'ul. Polna 1' and 'UL. POLNA 1' count as equal, so no
                                // question is asked.
                                if (this["NAZWA"].AsString.ToLower() != Utils.ToString(company.Nazwa).ToLower() || this["ADRES"].AsString.ToLower() != Utils.ToString(company.Adres).ToLower() || this["KOD"].AsString.ToLower() != Utils.ToString(company.KodPocztowy).ToLower() || this["MIEJSCOWOSC"].AsString.ToLower() != Utils.ToString(company.Miejscowosc).ToLower())
                                {
                                    // Two separate questions: the first overwrites only the editor
                                    // fields, the second also updates the stored customer row.
                                    if (Controller.QuestionYesNo("Dane kontrahenta zapisane w bazie różnią się od danych widniejących w bazie REGON. Czy chcesz zaktualizować dane kontrahenta?"))
                                    {
                                        this["NAZWA"].Value = company.Nazwa;
                                        this["ADRES"].Value = company.Adres;
                                        this["KOD"].Value = company.KodPocztowy;
                                        this["MIEJSCOWOSC"].Value = company.Miejscowosc;
                                        Refresh();
                                        if (Controller.QuestionYesNo("Czy chcesz zaktualizować dane kontrahenta w bazie?"))
                                        {
                                            // The kontrahent row from the select is edited and
                                            // sent through DataBase.Post, so the change reaches
                                            // the database and not just this editor.
                                            kontrahent.BeginEdit();
                                            kontrahent["NAZWA"] = company.Nazwa;
                                            kontrahent["ADRES"] = company.Adres;
                                            kontrahent["KOD"] = company.KodPocztowy;
                                            kontrahent["MIEJSCOWOSC"] = company.Miejscowosc;
                                            DataBase.Post(kontrahent);
                                        }
                                    }
                                }
                            }
                        }
                        // Unlock and refresh run for every matched customer, whether or not the
                        // REST check ran.
                        UnlockNotify();
                        Refresh();
                    }
                });
                return;
            }
            else if (editorField.ColumnName == "NIP" && editorField.AsString != "")
            {
                // Sources are tried in order: REST company data, then KONTRAHENT by NIP, then a
                // NAGLOWEK row with the same PODMIOT3_NIP.
                Controller.Thread(delegate
                {
                    bool refreshEditor = false;
                    Company company = new REST().Company(editorField.Value.ToString());
                    if (company != null && company.Status != -1)
                    {
                        LockNotify();
                        // The customer is still looked up by NIP so its id can be stored and its
                        // terms applied on save, while the visible fields come from the REST data.
                        kontrahent = DataBase.TopSelect("K.*, P.IDENTYFIKATOR AS PLATNOSC", "KONTRAHENT K LEFT OUTER JOIN PLATNOSC P ON P.ID_PLATNOSC = K.ID_PLATNOSC", DataFunctions.WhereEquals("K.NIP", this["NIP"].AsString));
                        if (kontrahent != null)
                        {
                            // Also locks ID_KONTRAHENT's own notification, so assigning the id
                            // does not trigger that field's change handling.
                            this["ID_KONTRAHENT"].LockNotify = true;
                            this["ID_KONTRAHENT"].Value = kontrahent["ID_KONTRAHENT"];
                        }
                        this["NAZWA"].Value = company.Nazwa;
                        this["ADRES"].Value = company.Adres;
                        this["KOD"].Value = company.KodPocztowy;
                        this["MIEJSCOWOSC"].Value = company.Miejscowosc;
                        // REST company data is treated as domestic, so KRAJ is set to Polska.
                        this["KRAJ"].Value = "Polska";
                        if (kontrahent != null)
                        {
                            // With only REST data and no customer match, the flag stays as it was
                            // and the header's terms are not applied from this lookup.
                            ustawWarunkiKontrahenta = true;
                        }
                        UnlockNotify();
                        refreshEditor = true;
                    }
                    else
                    {
                        kontrahent = DataBase.TopSelect("K.*, P.IDENTYFIKATOR AS PLATNOSC", "KONTRAHENT K LEFT OUTER JOIN PLATNOSC P ON P.ID_PLATNOSC = K.ID_PLATNOSC", DataFunctions.WhereEquals("K.NIP", this["NIP"].AsString));
                        if (kontrahent != null)
                        {
                            LockNotify();
                            this["ID_KONTRAHENT"].LockNotify = true;
                            this["ID_KONTRAHENT"].Value = kontrahent["ID_KONTRAHENT"];
                            this["NAZWA"].Value = kontrahent["NAZWA"];
                            this["ADRES"].Value = kontrahent["ADRES"];
                            this["KOD"].Value = kontrahent["KOD"];
                            this["MIEJSCOWOSC"].Value = kontrahent["MIEJSCOWOSC"];
                            this["KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(kontrahent["ID_KRAJ"])));
                            ustawWarunkiKontrahenta = true;
                            UnlockNotify();
                            refreshEditor = true;
                        }
                        else
                        {
                            // Last fallback: reuse the third-party fields saved on a header with
                            // the same PODMIOT3_NIP; ID_KONTRAHENT takes that header's
                            // ID_PODMIOT3.
                            DataRow k = DataBase.TopSelect("*", "NAGLOWEK", DataFunctions.WhereEquals("PODMIOT3_NIP", this["NIP"].AsString));
                            if (k != null)
                            {
                                LockNotify();
                                this["ID_KONTRAHENT"].LockNotify = true;
                                this["ID_KONTRAHENT"].Value = k["ID_PODMIOT3"];
                                this["NAZWA"].Value = k["PODMIOT3_NAZWA"];
                                this["ADRES"].Value = k["PODMIOT3_ADRES"];
                                this["KOD"].Value = k["PODMIOT3_KOD"];
                                this["MIEJSCOWOSC"].Value = k["PODMIOT3_MIEJSCOWOSC"];
                                this["KRAJ"].Value = k["PODMIOT3_KRAJ"];
                                UnlockNotify();
                                refreshEditor = true;
                            }
                        }
                    }
                    // Refresh only when one of the sources filled the fields; with no match the
                    // typed NIP is left alone.
                    if (refreshEditor)
                    {
                        Refresh();
                    }
                });
                return;
            }
            else
            {
                // The postal-code lookup runs directly, not through Controller.Thread; a null or
                // empty city leaves MIEJSCOWOSC and KRAJ unchanged.
                if (editorField.ColumnName == "KOD")
                {
                    PostCode postCode = new REST().PostCode(editorField.Value.ToString());
                    if (postCode != null && Utils.ToString(postCode.City) != "")
                    {
                        this["MIEJSCOWOSC"].Value = postCode.City;
                        this["KRAJ"].Value = "Polska";
                    }
                }
                return;
            }
        }

        public override bool AbsoluteValidation(out string message)
        {
            message = "";
            // The NIP is checked only for a domestic or blank country; e.g. KRAJ 'polska'
            // uppercases to 'POLSKA' and is checked, while 'Niemcy' skips the check.
            if (this["KRAJ"].AsString.ToUpper() == "POLSKA" || this["KRAJ"].AsString == "")
            {
                // An empty NIP passes, and a non-empty one must satisfy Utils.IsNIPIdWew.
                if (this["NIP"].AsString != "" && !Utils.IsNIPIdWew(this["NIP"].AsString))
                {
                    // The tab label in the message comes from the Wydruk/OznaczeniePodmiot3
                    // setting.
                    message = "Nieprawidłowy NIP w polu \"NIP\" na zakładce \"" + Settings.ReadString("Wydruk", "OznaczeniePodmiot3", "") + "\"";
                    return false;
                }
            }
            return true;
        }

        protected override void SaveData()
        {
            // The base save runs first, so the third-party row is stored before the header is
            // updated.
            base.SaveData();
            // The header is read again here because the constructor may have had no owner view.
            naglowek = (OwnerView as GridPodmiotyTrzecie).Naglowek;
            // Requires a header, a customer row left by the latest name or NIP lookup, and the
            // flag set by a KONTRAHENT match.
            if (naglowek != null && kontrahent != null && ustawWarunkiKontrahenta)
            {
                naglowek.UstawWarunkiKontrahenta(kontrahent, false);
            }
        }
    }
}
