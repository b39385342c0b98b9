/*
 * Recomputes the invoice editor's dependent fields whenever one field changes. After the base
 * handler runs, a single branch chosen by the field's column name does the work. The date branches
 * keep the issue, sale, register, advance and due dates consistent with the day count. The
 * contractor and NIP branches fill the payer, third-party and addressee fields from KONTRAHENT
 * rows, earlier NAGLOWEK rows or REST registry lookups. The bank-account branches look up the bank
 * name and SWIFT code, and the currency branches fetch NBP rates and recalculate the document.
 * Every pass ends by clearing browserWaluty, including the pass made by the recursive call in the
 * DATA_WYSTAWIENIA branch.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.Faktura
{
  public partial class EditorDokument : Editor
  {
    protected override void ValueChanged(EditorField editorField)
    {
      // The base handler runs before any branch, so whatever it sets is already visible when the
      // dependent fields below are derived.
      base.ValueChanged(editorField);

      if (editorField.ColumnName == "DATA_WYSTAWIENIA")
      {
        // Numbering is redone only when the document's NUMERACJA is not 1. While appending, it is
        // redone only if blokadaKomunikatow is set; in any other mode it is redone whenever
        // NUMERACJA is not 1.
        if (Utils.ToLong(dokument["NUMERACJA"]) != 1)
        {
          if ((EditorMode != EditorMode.Append) || (blokadaKomunikatow))
            NadajNumer();
        }

        // When messages are not blocked, the issue date is passed through Dokument.KolejnaData,
        // together with this document's Id, before anything else is derived from it. The sale and
        // register dates below therefore start from the adjusted value.
        if (!BlokadaKomunikatow)
          this["DATA_WYSTAWIENIA"].Value = Dokument.KolejnaData("DATA_WYSTAWIENIA", this["DATA_WYSTAWIENIA"].AsDateTime, this.Id, 0);

        // The sale date and the register date follow the issue date. The register date is copied
        // from the sale date, so the two always match after this branch.
        this["DATA_SPRZEDAZY"].Value = this["DATA_WYSTAWIENIA"].AsDateTime;
        this["DATA_REJESTR"].Value = this["DATA_SPRZEDAZY"].Value;

        // For a proforma document, the handler calls itself on DATA_SPRZEDAZY. That pass runs the
        // sale-date branch further down (currency date, KolejnaData on the sale date, and the RR
        // and advance terms), and it also clears browserWaluty before control returns here.
        if (Dokument.Proforma(dokument["ID_DOKUMENT"]))
          ValueChanged(this["DATA_SPRZEDAZY"]);

        // FakturaRR documents skip this step because their due date is counted from DATA_SPRZEDAZY
        // in the DNI_TERMIN and sale-date branches. For any other document, a DNI_TERMIN of 14
        // gives a DATA_TERMIN 14 days after the issue date. A DNI_TERMIN of 2190 or more puts the
        // due date on the issue date itself.
        if (!Dokument.FakturaRR(this["ID_DOKUMENT"].AsLong))
        {
          if (this["DNI_TERMIN"].AsInt < 2190)
            this["DATA_TERMIN"].Value = this["DATA_WYSTAWIENIA"].AsDateTime.AddDays(this["DNI_TERMIN"].AsInt);
          else
            this["DATA_TERMIN"].Value = this["DATA_WYSTAWIENIA"].AsDateTime;
        }

        // For advance documents, the advance date is reset to the issue date.
        if (Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong))
          this["DATA_ZALICZKI"].Value = this["DATA_WYSTAWIENIA"].AsDateTime;

        // DNI_TERMIN is recomputed from the dates just set, so it always matches them. A count of
        // 14 stays 14, while a count of 3000, which put the due date on the issue date, becomes 0.
        if (!Dokument.FakturaRR(this["ID_DOKUMENT"].AsLong))
          this["DNI_TERMIN"].Value = (this["DATA_TERMIN"].AsDateTime - this["DATA_WYSTAWIENIA"].AsDateTime).Days;
      }
      else if (editorField.ColumnName == "ID_KONTRAHENT")
      {
        // A zero id means no contractor is selected, so nothing is looked up and the payer fields
        // keep their values.
        if (editorField.AsLong != 0)
        {
          // The lookup and the optional registry check run through Controller.Thread, so
          // ValueChanged returns before the payer fields are filled. The lambda captures
          // editorField and reads its value when the thread runs.
          Controller.Thread(new System.Threading.ThreadStart(() =>
          {
            // The join adds the payment method's IDENTYFIKATOR to the contractor row as a PLATNOSC
            // column. The row is then handed whole to UstawWarunkiKontrahenta.
            DataRow drKontrahent = DataBase.TopSelect("K.*, P.IDENTYFIKATOR AS PLATNOSC", "KONTRAHENT K LEFT OUTER JOIN PLATNOSC P ON P.ID_PLATNOSC = K.ID_PLATNOSC", "K.ID_KONTRAHENT = " + editorField.AsLong.ToString(), "", "");
            if (drKontrahent != null)
            {
              // The payer fields are written between LockNotify and UnlockNotify. If no contractor
              // row is found, none of this happens and the form is left unchanged.
              LockNotify();
              this["PLATNIK_NIP"].Value = drKontrahent["NIP"];
              this["PLATNIK_PESEL"].Value = drKontrahent["PESEL"];
              this["PLATNIK_NAZWA"].Value = drKontrahent["NAZWA"];
              this["PLATNIK_ADRES"].Value = drKontrahent["ADRES"];
              this["PLATNIK_KOD"].Value = drKontrahent["KOD"];
              this["PLATNIK_MIEJSCOWOSC"].Value = drKontrahent["MIEJSCOWOSC"];
              this["PLATNIK_GLN"].Value = drKontrahent["GLN"];
              // The country is stored by name, looked up in KRAJ using the contractor's ID_KRAJ.
              this["PLATNIK_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(drKontrahent["ID_KRAJ"]).ToString(), "", ""));
              // true selects the payer side; the ID_PODMIOT3 branch passes false for the same
              // call.
              UstawWarunkiKontrahenta(drKontrahent, true);
              Refresh();

              // The registry comparison is off unless the Dokumenty/SprawdzajKontrah setting is
              // true. It is also skipped when the contractor has no NIP.
              if (Settings.ReadBool("Dokumenty", "SprawdzajKontrah", false) && (this["PLATNIK_NIP"].AsString != ""))
              {
                Company company = new REST().Company(this["PLATNIK_NIP"].AsString);

                // Only a registry answer with Status 0 is compared against the form. The NIP
                // branches below accept any Status other than -1.
                if ((company != null) && (company.Status == 0))
                {
                  // Name, address, postcode and town are compared case-insensitively, and a
                  // difference in any one of them triggers the question. NIP, PESEL, GLN and
                  // country are not compared.
                  if ((this["PLATNIK_NAZWA"].AsString.ToLower() != Utils.ToString(company.Nazwa).ToLower()) ||
                      (this["PLATNIK_ADRES"].AsString.ToLower()  != Utils.ToString(company.Adres).ToLower()) ||
                      (this["PLATNIK_KOD"].AsString.ToLower()    != Utils.ToString(company.KodPocztowy).ToLower()) ||
                      (this["PLATNIK_MIEJSCOWOSC"].AsString.ToLower() != Utils.ToString(company.Miejscowosc).ToLower()))
                  {
                    // There are two separate confirmations. The first copies the registry data
                    // into the form only. The second, asked only after a yes to the first, also
                    // writes it back to the KONTRAHENT row through BeginEdit and DataBase.Post.
                    if (Controller.QuestionYesNo("Dane kontrahenta zapisane w bazie różnią się od danych widniejących w bazie REGON. Czy chcesz zaktualizować dane kontrahenta?"))
                    {
                      this["PLATNIK_NAZWA"].Value = company.Nazwa;
                      this["PLATNIK_ADRES"].Value = company.Adres;
                      this["PLATNIK_KOD"].Value = company.KodPocztowy;
                      this["PLATNIK_MIEJSCOWOSC"].Value = company.Miejscowosc;

                      Refresh();

                      if (Controller.QuestionYesNo("Czy chcesz zaktualizować dane kontrahenta w bazie?"))
                      {
                        drKontrahent.BeginEdit();
                        drKontrahent["NAZWA"] = company.Nazwa;
                        drKontrahent["ADRES"] = company.Adres;
                        drKontrahent["KOD"] = company.KodPocztowy;
                        drKontrahent["MIEJSCOWOSC"] = company.Miejscowosc;
                        DataBase.Post(drKontrahent);
                      }
                    }
                  }
                }
              }

              // Which field receives the contractor's contact person depends on
              // Dokument.DokumentProgram. When it returns false, MIEJSCE_WYSTAWIENIA is also taken
              // from the payer's town, which by now may already hold the registry value.
              if (!Dokument.DokumentProgram(this["ID_DOKUMENT"].AsLong))
              {
                this["MIEJSCE_WYSTAWIENIA"].Value = this["PLATNIK_MIEJSCOWOSC"].AsString;
                this["OSOBA_WYSTAWIAJACA"].Value = (drKontrahent["OSOBA_KONTAKTOWA"]);
              }
              else
              {
                this["OSOBA_ODBIERAJACA"].Value = (drKontrahent["OSOBA_KONTAKTOWA"]);
              }

              // Refresh is also called after UnlockNotify, so the form shows the final values,
              // including any that came from the registry.
              UnlockNotify();
              Refresh();
            }
          }));
        }
      }
      else if (editorField.ColumnName == "ID_PODMIOT3")
      {
        // This branch mirrors the ID_KONTRAHENT branch for the PODMIOT3_* fields. It calls
        // UstawWarunkiKontrahenta with false and does not touch the place of issue or the contact
        // person fields.
        if (editorField.AsLong != 0)
        {
          Controller.Thread(new System.Threading.ThreadStart(() =>
          {
            DataRow drKontrahent = DataBase.TopSelect("K.*, P.IDENTYFIKATOR AS PLATNOSC", "KONTRAHENT K LEFT OUTER JOIN PLATNOSC P ON P.ID_PLATNOSC = K.ID_PLATNOSC", "K.ID_KONTRAHENT = " + editorField.AsLong.ToString(), "", "");
            if (drKontrahent != null)
            {
              LockNotify();
              this["PODMIOT3_NIP"].Value = drKontrahent["NIP"];
              this["PODMIOT3_PESEL"].Value = drKontrahent["PESEL"];
              this["PODMIOT3_NAZWA"].Value = drKontrahent["NAZWA"];
              this["PODMIOT3_ADRES"].Value = drKontrahent["ADRES"];
              this["PODMIOT3_KOD"].Value = drKontrahent["KOD"];
              this["PODMIOT3_MIEJSCOWOSC"].Value = drKontrahent["MIEJSCOWOSC"];
              this["PODMIOT3_GLN"].Value = drKontrahent["GLN"];
              this["PODMIOT3_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(drKontrahent["ID_KRAJ"]).ToString(), "", ""));
              UstawWarunkiKontrahenta(drKontrahent, false);
              Refresh();

              // The same Dokumenty/SprawdzajKontrah setting that controls the payer check also
              // controls the check here, this time keyed on PODMIOT3_NIP.
              if (Settings.ReadBool("Dokumenty", "SprawdzajKontrah", false) && (this["PODMIOT3_NIP"].AsString != ""))
              {
                Company company = new REST().Company(this["PODMIOT3_NIP"].AsString);

                if ((company != null) && (company.Status == 0))
                {
                  if ((this["PODMIOT3_NAZWA"].AsString.ToLower() != Utils.ToString(company.Nazwa).ToLower()) ||
                      (this["PODMIOT3_ADRES"].AsString.ToLower() != Utils.ToString(company.Adres).ToLower()) ||
                      (this["PODMIOT3_KOD"].AsString.ToLower() != Utils.ToString(company.KodPocztowy).ToLower()) ||
                      (this["PODMIOT3_MIEJSCOWOSC"].AsString.ToLower() != Utils.ToString(company.Miejscowosc).ToLower()))
                  {
                    if (Controller.QuestionYesNo("Dane kontrahenta zapisane w bazie różnią się od danych widniejących w bazie REGON. Czy chcesz zaktualizować dane kontrahenta?"))
                    {
                      this["PODMIOT3_NAZWA"].Value = company.Nazwa;
                      this["PODMIOT3_ADRES"].Value = company.Adres;
                      this["PODMIOT3_KOD"].Value = company.KodPocztowy;
                      this["PODMIOT3_MIEJSCOWOSC"].Value = company.Miejscowosc;

                      Refresh();

                      // Confirming here writes the registry data back into the shared KONTRAHENT
                      // row. The same contractor record therefore changes for every document that
                      // uses it.
                      if (Controller.QuestionYesNo("Czy chcesz zaktualizować dane kontrahenta w bazie?"))
                      {
                        drKontrahent.BeginEdit();
                        drKontrahent["NAZWA"] = company.Nazwa;
                        drKontrahent["ADRES"] = company.Adres;
                        drKontrahent["KOD"] = company.KodPocztowy;
                        drKontrahent["MIEJSCOWOSC"] = company.Miejscowosc;
                        DataBase.Post(drKontrahent);
                      }
                    }
                  }
                }
              }

              UnlockNotify();
              Refresh();
            }
          }));
        }
      }
      else if (editorField.ColumnName == "ID_ADRESAT")
      {
        // Here only positive ids trigger the lookup, whereas the branches above react to any
        // non-zero id. The query runs synchronously and reads KONTRAHENT without the PLATNOSC
        // join.
        if (editorField.AsLong > 0)
        {
          DataRow drKontrahent = DataBase.TopSelect("*", "KONTRAHENT", "ID_KONTRAHENT = " + editorField.AsLong.ToString(), "", "");
          if (drKontrahent != null)
          {
            // The addressee fields, including ADRESAT_EMAIL, are filled between LockNotify and
            // UnlockNotify. Refresh is not called in this branch.
            LockNotify();
            this["ADRESAT_NAZWA"].Value = drKontrahent["NAZWA"];
            this["ADRESAT_ADRES"].Value = drKontrahent["ADRES"];
            this["ADRESAT_KOD"].Value = drKontrahent["KOD"];
            this["ADRESAT_MIEJSCOWOSC"].Value = drKontrahent["MIEJSCOWOSC"];
            this["ADRESAT_GLN"].Value = drKontrahent["GLN"];
            this["ADRESAT_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(drKontrahent["ID_KRAJ"]).ToString(), "", ""));
            this["ADRESAT_EMAIL"].Value = drKontrahent["EMAIL"];
            UnlockNotify();
          }
        }
      }
      else if (editorField.ColumnName == "PLATNIK_NIP")
      {
        // An empty NIP, or messages being blocked, skips every lookup for this field.
        if ((editorField.AsString != "") && (!BlokadaKomunikatow))
          Controller.Thread(new System.Threading.ThreadStart(() =>
          {
            // The form is refreshed once at the end, and only if one of the lookup paths below has
            // filled something.
            bool refresh = false;

            Company company = new REST().Company(editorField.Value.ToString());

            // There are three sources, tried in order: the registry answer (any Status except -1),
            // a local KONTRAHENT row with the same NIP, and then any NAGLOWEK row already issued
            // to that NIP. If all three fail, only the country is guessed.
            if ((company != null) && (company.Status != -1))
            {
              LockNotify();
              // With a registry hit, the local contractor row supplies only the ID_KONTRAHENT link
              // and the trading conditions. The name, address and postcode always come from the
              // registry.
              DataRow drKontrahent = DataBase.TopSelect("K.*, P.IDENTYFIKATOR AS PLATNOSC", "KONTRAHENT K LEFT OUTER JOIN PLATNOSC P ON P.ID_PLATNOSC = K.ID_PLATNOSC", DataFunctions.WhereEquals("K.NIP", this["PLATNIK_NIP"].AsString), "", "");
              if (drKontrahent != null)
              {
                // LockNotify is raised on ID_KONTRAHENT itself before its value is assigned. In
                // this path the form-level LockNotify has already been called a few lines earlier.
                this["ID_KONTRAHENT"].LockNotify = true;
                this["ID_KONTRAHENT"].Value = drKontrahent["ID_KONTRAHENT"];
              }

              this["PLATNIK_NAZWA"].Value = company.Nazwa;
              this["PLATNIK_ADRES"].Value = company.Adres;
              this["PLATNIK_KOD"].Value = company.KodPocztowy;
              this["PLATNIK_MIEJSCOWOSC"].Value = company.Miejscowosc;
              // A registry hit also sets fixed values: GLN is blanked, the country becomes Polska,
              // and the JST, GRUPA_VAT and PODMIOT_POWIAZANY flags are cleared. The e-mail from
              // the registry goes into ADRESAT_EMAIL.
              this["PLATNIK_GLN"].Value = "";
              this["PLATNIK_KRAJ"].Value = "Polska";
              this["ADRESAT_EMAIL"].Value = company.Email;
              this["JST"].Value = false;
              this["GRUPA_VAT"].Value = false;
              this["PODMIOT_POWIAZANY"].Value = false;

              if (drKontrahent != null)
                UstawWarunkiKontrahenta(drKontrahent, true);

              UnlockNotify();
              refresh = true;
            }
            else
            {
              // Without a usable registry answer, a local contractor with this NIP supplies every
              // payer field, the e-mail and the trading conditions.
              DataRow drKontrahent = DataBase.TopSelect("K.*, P.IDENTYFIKATOR AS PLATNOSC", "KONTRAHENT K LEFT OUTER JOIN PLATNOSC P ON P.ID_PLATNOSC = K.ID_PLATNOSC", DataFunctions.WhereEquals("K.NIP", this["PLATNIK_NIP"].AsString), "", "");
              if (drKontrahent != null)
              {
                LockNotify();
                this["ID_KONTRAHENT"].LockNotify = true;
                this["ID_KONTRAHENT"].Value = drKontrahent["ID_KONTRAHENT"];
                this["PLATNIK_NAZWA"].Value = drKontrahent["NAZWA"];
                this["PLATNIK_ADRES"].Value = drKontrahent["ADRES"];
                this["PLATNIK_KOD"].Value = drKontrahent["KOD"];
                this["PLATNIK_MIEJSCOWOSC"].Value = drKontrahent["MIEJSCOWOSC"];
                this["PLATNIK_GLN"].Value = drKontrahent["GLN"];
                this["PLATNIK_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(drKontrahent["ID_KRAJ"]).ToString(), "", ""));
                this["ADRESAT_EMAIL"].Value = drKontrahent["EMAIL"];
                UstawWarunkiKontrahenta(drKontrahent, true);
                UnlockNotify();
                refresh = true;
              }
              else
              {
                // As a last resort, the payer and addressee fields are copied from a NAGLOWEK row
                // with the same PLATNIK_NIP. The empty order argument means the query does not
                // choose which matching document is used. No UstawWarunkiKontrahenta call is made
                // on this path.
                DataRow drFaktura = DataBase.TopSelect("*", "NAGLOWEK", DataFunctions.WhereEquals("PLATNIK_NIP", this["PLATNIK_NIP"].AsString), "", "");
                if (drFaktura != null)
                {
                  LockNotify();
                  this["ID_KONTRAHENT"].LockNotify = true;
                  this["ID_KONTRAHENT"].Value = drFaktura["ID_KONTRAHENT"];
                  this["PLATNIK_NAZWA"].Value = drFaktura["PLATNIK_NAZWA"];
                  this["PLATNIK_ADRES"].Value = drFaktura["PLATNIK_ADRES"];
                  this["PLATNIK_KOD"].Value = drFaktura["PLATNIK_KOD"];
                  this["PLATNIK_MIEJSCOWOSC"].Value = drFaktura["PLATNIK_MIEJSCOWOSC"];
                  this["PLATNIK_GLN"].Value = drFaktura["PLATNIK_GLN"];
                  this["PLATNIK_KRAJ"].Value = drFaktura["PLATNIK_KRAJ"];
                  this["ADRESAT_NAZWA"].Value = drFaktura["ADRESAT_NAZWA"];
                  this["ADRESAT_ADRES"].Value = drFaktura["ADRESAT_ADRES"];
                  this["ADRESAT_KOD"].Value = drFaktura["ADRESAT_KOD"];
                  this["ADRESAT_MIEJSCOWOSC"].Value = drFaktura["ADRESAT_MIEJSCOWOSC"];
                  this["ADRESAT_GLN"].Value = drFaktura["ADRESAT_GLN"];
                  this["ADRESAT_KRAJ"].Value = drFaktura["ADRESAT_KRAJ"];
                  this["ADRESAT_EMAIL"].Value = drFaktura["ADRESAT_EMAIL"];
                  UnlockNotify();
                  refresh = true;
                }
                else
                {
                  // When nothing matches, only PLATNIK_KRAJ is set. Its value is the KRAJ name
                  // whose SKROT equals what Utils.GetCountry returns for the NIP.
                  this["PLATNIK_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", DataFunctions.WhereEquals("SKROT", Utils.GetCountry(this["PLATNIK_NIP"].AsString)), "", ""));
                  refresh = true;
                }
              }
            }

            if (refresh)
              Refresh();
          }));
      }
      else if (editorField.ColumnName == "PODMIOT3_NIP")
      {
        // This branch mirrors the PLATNIK_NIP branch for the third party. It does not set
        // ADRESAT_EMAIL or the JST, GRUPA_VAT and PODMIOT_POWIAZANY flags, and it passes false to
        // UstawWarunkiKontrahenta.
        if ((editorField.AsString != "") && (!BlokadaKomunikatow))
          Controller.Thread(new System.Threading.ThreadStart(() =>
          {
            bool refresh = false;

            Company company = new REST().Company(editorField.Value.ToString());

            if ((company != null) && (company.Status != -1))
            {
              LockNotify();
              DataRow drKontrahent = DataBase.TopSelect("K.*, P.IDENTYFIKATOR AS PLATNOSC", "KONTRAHENT K LEFT OUTER JOIN PLATNOSC P ON P.ID_PLATNOSC = K.ID_PLATNOSC", DataFunctions.WhereEquals("K.NIP", this["PODMIOT3_NIP"].AsString), "", "");
              if (drKontrahent != null)
              {
                this["ID_PODMIOT3"].LockNotify = true;
                this["ID_PODMIOT3"].Value = drKontrahent["ID_KONTRAHENT"];
              }

              this["PODMIOT3_NAZWA"].Value = company.Nazwa;
              this["PODMIOT3_ADRES"].Value = company.Adres;
              this["PODMIOT3_KOD"].Value = company.KodPocztowy;
              this["PODMIOT3_MIEJSCOWOSC"].Value = company.Miejscowosc;
              this["PODMIOT3_GLN"].Value = "";
              this["PODMIOT3_KRAJ"].Value = "Polska";

              if (drKontrahent != null)
                UstawWarunkiKontrahenta(drKontrahent, false);

              UnlockNotify();
              refresh = true;
            }
            else
            {
              DataRow drKontrahent = DataBase.TopSelect("K.*, P.IDENTYFIKATOR AS PLATNOSC", "KONTRAHENT K LEFT OUTER JOIN PLATNOSC P ON P.ID_PLATNOSC = K.ID_PLATNOSC", DataFunctions.WhereEquals("K.NIP", this["PODMIOT3_NIP"].AsString), "", "");
              if (drKontrahent != null)
              {
                LockNotify();
                this["ID_PODMIOT3"].LockNotify = true;
                this["ID_PODMIOT3"].Value = drKontrahent["ID_KONTRAHENT"];
                this["PODMIOT3_NAZWA"].Value = drKontrahent["NAZWA"];
                this["PODMIOT3_ADRES"].Value = drKontrahent["ADRES"];
                this["PODMIOT3_KOD"].Value = drKontrahent["KOD"];
                this["PODMIOT3_MIEJSCOWOSC"].Value = drKontrahent["MIEJSCOWOSC"];
                this["PODMIOT3_GLN"].Value = drKontrahent["GLN"];
                this["PODMIOT3_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(drKontrahent["ID_KRAJ"]).ToString(), "", ""));
                UstawWarunkiKontrahenta(drKontrahent, false);
                UnlockNotify();
                refresh = true;
              }
              else
              {
                // The fallback document is matched on its PODMIOT3_NIP column, and only the
                // PODMIOT3_* fields are copied from it.
                DataRow drFaktura = DataBase.TopSelect("*", "NAGLOWEK", DataFunctions.WhereEquals("PODMIOT3_NIP", this["PODMIOT3_NIP"].AsString), "", "");
                if (drFaktura != null)
                {
                  LockNotify();
                  this["ID_PODMIOT3"].LockNotify = true;
                  this["ID_PODMIOT3"].Value = drFaktura["ID_PODMIOT3"];
                  this["PODMIOT3_NAZWA"].Value = drFaktura["PODMIOT3_NAZWA"];
                  this["PODMIOT3_ADRES"].Value = drFaktura["PODMIOT3_ADRES"];
                  this["PODMIOT3_KOD"].Value = drFaktura["PODMIOT3_KOD"];
                  this["PODMIOT3_MIEJSCOWOSC"].Value = drFaktura["PODMIOT3_MIEJSCOWOSC"];
                  this["PODMIOT3_GLN"].Value = drFaktura["PODMIOT3_GLN"];
                  this["PODMIOT3_KRAJ"].Value = drFaktura["PODMIOT3_KRAJ"];
                  UnlockNotify();
                  refresh = true;
                }
                else
                {
                  this["PODMIOT3_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", DataFunctions.WhereEquals("SKROT", Utils.GetCountry(this["PODMIOT3_NIP"].AsString)), "", ""));
                  refresh = true;
                }
              }
            }

            if (refresh)
              Refresh();
          }));
      }
      else if (editorField.ColumnName == "PLATNIK_KOD")
      {
        // The postcode lookup runs synchronously on the calling thread. Town and country change
        // only when the service returns a non-empty city; otherwise the existing values stay.
        if ((editorField.AsString != "") && (!BlokadaKomunikatow))
        {
          PostCode postCode = new REST().PostCode(editorField.Value.ToString());
          if ((postCode != null) && (Utils.ToString(postCode.City) != ""))
          {
            this["PLATNIK_MIEJSCOWOSC"].Value = postCode.City;
            this["PLATNIK_KRAJ"].Value = "Polska";
          }
        }
      }
      else if (editorField.ColumnName == "ADRESAT_KOD")
      {
        // Unlike PLATNIK_KOD, there is no empty-value check before the lookup; only the message
        // block stops it.
        if (!BlokadaKomunikatow)
        {
          PostCode postCode = new REST().PostCode(editorField.Value.ToString());
          if ((postCode != null) && (Utils.ToString(postCode.City) != ""))
          {
            this["ADRESAT_MIEJSCOWOSC"].Value = postCode.City;
            this["ADRESAT_KRAJ"].Value = "Polska";
          }
        }
      }
      else if (editorField.ColumnName == "PODMIOT3_KOD")
      {
        if (!BlokadaKomunikatow)
        {
          PostCode postCode = new REST().PostCode(editorField.Value.ToString());
          if ((postCode != null) && (Utils.ToString(postCode.City) != ""))
          {
            this["PODMIOT3_MIEJSCOWOSC"].Value = postCode.City;
            this["PODMIOT3_KRAJ"].Value = "Polska";
          }
        }
      }
      else if (editorField.ColumnName == "ZAPLACONO")
      {
        // The due date and day count stay editable while the document is unpaid. For a proforma
        // document they also stay editable when it is marked as paid.
        this["DATA_TERMIN"].Enabled = (!this["ZAPLACONO"].AsBoolean || Dokument.Proforma(this["ID_DOKUMENT"].AsLong));
        this["DNI_TERMIN"].Enabled = (!this["ZAPLACONO"].AsBoolean || Dokument.Proforma(this["ID_DOKUMENT"].AsLong));

        // Marking the document as paid clears both payment amounts and disables them. Unmarking it
        // re-enables them but does not restore the cleared amounts.
        if (editorField.AsBoolean)
        {
          this["WPLATA"].Clear();
          this["WPLATA_PLN"].Clear();
        }

        this["WPLATA"].Enabled = !this["ZAPLACONO"].AsBoolean;
        this["WPLATA_PLN"].Enabled = !this["ZAPLACONO"].AsBoolean;
      }
      else if (editorField.ColumnName == "PLATNOSC_IDENTYFIKATOR")
      {
        // For trade documents that are not advances, the paid flag is taken from the ZAPLACONO
        // column of the PLATNOSC row with the chosen identifier.
        if (Dokument.Handlowy(this["ID_DOKUMENT"].AsLong) && !Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong))
          this["ZAPLACONO"].Value = DataBase.SimpleSelect("ZAPLACONO", "PLATNOSC", DataFunctions.WhereEquals("IDENTYFIKATOR", this["PLATNOSC_IDENTYFIKATOR"].AsString), "", "");
      }
      else if (editorField.ColumnName == "KONTO")
      {
        // The account number is normalised with Utils.FormatIBAN before it is stored in konto.
        // bank and swift are read before the loop below, so they hold the BANK and SWIFT values
        // from before this change.
        this["KONTO"].Value = Utils.FormatIBAN(this["KONTO"].AsString);
        konto = this["KONTO"].AsString;
        bank = this["BANK"].AsString;
        swift = this["SWIFT"].AsString;

        bool accept = false;

        // The digits of the account are compared with the company's configured accounts Konto1 to
        // Konto4. Because there is no break, when two entries match, the Bank and SWIFT values of
        // the later one are kept.
        for (int i = 1; i <= 4; i++)
        {
          if (Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "Konto" + i.ToString(), "")) == Utils.OnlyNumbers(editorField.AsString))
          {
            accept = true;
            this["BANK"].Value = Settings.ReadString("DaneFirmy", "Bank" + i.ToString(), "");
            this["SWIFT"].Value = Settings.ReadString("DaneFirmy", "SWIFT" + i.ToString(), "");
          }
        }

        // Only an account that is not one of the configured ones is sent to the IBAN service. If
        // the service returns null, BANK and SWIFT are cleared rather than left holding the
        // previous account's values.
        if (!accept)
        {
          IBAN iban = new REST().IBAN(editorField.AsString);
          if (iban != null)
          {
            this["BANK"].Value = iban.Bank;
            this["SWIFT"].Value = iban.SWIFT;
          }
          else
          {
            this["BANK"].Clear();
            this["SWIFT"].Clear();
          }
        }
      }
      else if (editorField.ColumnName == "KONTO_WALUTOWE")
      {
        // The same four DaneFirmy accounts are checked for the foreign-currency account, but the
        // result goes into the BANK_WALUTOWE and SWIFT_WALUTOWE fields. The konto, bank and swift
        // fields are not updated here.
        this["KONTO_WALUTOWE"].Value = Utils.FormatIBAN(this["KONTO_WALUTOWE"].AsString);

        bool accept = false;

        for (int i = 1; i <= 4; i++)
        {
          if (Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "Konto" + i.ToString(), "")) == Utils.OnlyNumbers(editorField.AsString))
          {
            accept = true;
            this["BANK_WALUTOWE"].Value = Settings.ReadString("DaneFirmy", "Bank" + i.ToString(), "");
            this["SWIFT_WALUTOWE"].Value = Settings.ReadString("DaneFirmy", "SWIFT" + i.ToString(), "");
          }
        }

        if (!accept)
        {
          IBAN iban = new REST().IBAN(editorField.AsString);
          if (iban != null)
          {
            this["BANK_WALUTOWE"].Value = iban.Bank;
            this["SWIFT_WALUTOWE"].Value = iban.SWIFT;
          }
          else
          {
            this["BANK_WALUTOWE"].Clear();
            this["SWIFT_WALUTOWE"].Clear();
          }
        }
      }
      else if ((editorField.ColumnName == "WALUTA_IDENTYFIKATOR") || (editorField.ColumnName == "WALUTA_DATA") || (editorField.ColumnName == "WALUTA_DATA_KOREKTA"))
      {
        if ((editorField.ColumnName == "WALUTA_IDENTYFIKATOR") || (editorField.ColumnName == "WALUTA_DATA"))
        {
          // A non-null browserWaluty sends control to the else part instead of the NBP lookup.
          // browserWaluty is also cleared at the end of every call, so it only affects the pass
          // that immediately follows its assignment.
          if (browserWaluty == null)
          {
            // The NBP table A for WALUTA_DATA is searched for the first rate whose code matches
            // WALUTA_IDENTYFIKATOR. If no code matches, the rate fields keep their old values.
            ExchangeRatesTableA ExchangeRatesTable = new REST().NBPA(this["WALUTA_DATA"].AsDateTime);
            if (ExchangeRatesTable != null)
            {
              foreach (RateA exchangeRate in ExchangeRatesTable.rates)
              {
                if (exchangeRate.Code == this["WALUTA_IDENTYFIKATOR"].AsString)
                {
                  // WALUTA_DATA is overwritten with the table's effectiveDate, which may differ
                  // from the date that was requested.
                  this["WALUTA_DATA"].Value = ExchangeRatesTable.effectiveDate;
                  this["WALUTA_TABELA"].Value = ExchangeRatesTable.no;
                  this["WALUTA_KURS"].Value = exchangeRate.Mid;
                  this["WALUTA_PRZELICZNIK"].Value = 1;

                  // Correction documents keep their separate *_KOREKTA rate. Any other document
                  // gets the base date, table, rate and converter copied into the *_KOREKTA
                  // fields.
                  if (Dokument.Korekta(this["ID_DOKUMENT"].AsLong))
                    break;

                  this["WALUTA_DATA_KOREKTA"].Value = this["WALUTA_DATA"].Value;
                  this["WALUTA_TABELA_KOREKTA"].Value = this["WALUTA_TABELA"].Value;
                  this["WALUTA_KURS_KOREKTA"].Value = this["WALUTA_KURS"].Value;
                  this["WALUTA_PRZELICZNIK_KOREKTA"].Value = this["WALUTA_PRZELICZNIK"].Value;
                  break;
                }
              }
            }
            else
            {
              // A null table, whatever caused it, is reported through BladKursu. The rate fields
              // are left unchanged.
              BladKursu();
            }

            this["WALUTA_SYMBOL"].Value = DataBase.SimpleSelect("SYMBOL", "WALUTA", DataFunctions.WhereEquals("IDENTYFIKATOR", this["WALUTA_IDENTYFIKATOR"].AsString), "", "");

            // The foreign-currency account is swapped for the one stored under the per-currency
            // setting key whenever the two differ after trimming. The bank and SWIFT code are
            // swapped together with it.
            if (this["KONTO_WALUTOWE"].AsString.Trim() != Settings.ReadString("EditorDokument", "KONTO_WALUTOWE." + this["WALUTA_IDENTYFIKATOR"].AsString, "").Trim())
            {
              this["KONTO_WALUTOWE"].Value = Settings.ReadString("EditorDokument", "KONTO_WALUTOWE." + this["WALUTA_IDENTYFIKATOR"].AsString, "");
              this["BANK_WALUTOWE"].Value = Settings.ReadString("EditorDokument", "BANK_WALUTOWE." + this["WALUTA_IDENTYFIKATOR"].AsString, "");
              this["SWIFT_WALUTOWE"].Value = Settings.ReadString("EditorDokument", "SWIFT_WALUTOWE." + this["WALUTA_IDENTYFIKATOR"].AsString, "");

              // Unless messages are blocked, the form is refreshed before the warning. The warning
              // either says that no account is configured for the currency or asks the user to
              // verify the new account.
              if (!BlokadaKomunikatow)
              {
                Refresh();

                if (this["KONTO_WALUTOWE"].AsString.Length == 0)
                  Controller.Warning("Uwaga! Dla podanej waluty nie wskazano konta walutowego.");
                else
                  Controller.Warning("Uwaga! Zmieniono konto do wpłat w walucie. Zweryfikuj poprawność wskazanego konta.");
              }
            }

          }
          else
          {
            browserWaluty = null;
            // On the browser path, the currency date comes from the Waluty/Data setting, or the
            // current time if that setting is absent. It is copied unchanged to the correction
            // date, and no rate is fetched.
            this["WALUTA_DATA"].Value = Settings.ReadDate("Waluty", "Data", DateTime.Now);
            this["WALUTA_DATA_KOREKTA"].Value = this["WALUTA_DATA"].Value;
          }

          if (Dokument.DostawaWewnatrzwspolnotowa(this["ID_DOKUMENT"].AsLong))
          {
            // For intra-community supply in PLN, the rates are fixed at 1.0, the table numbers are
            // blanked, and neither table number is required. Choosing any other currency makes
            // both table numbers required again.
            if ((editorField.ColumnName == "WALUTA_IDENTYFIKATOR") && (this["WALUTA_IDENTYFIKATOR"].AsString == "PLN"))
            {
              this["WALUTA_SYMBOL"].Value = "zł";
              this["WALUTA_KURS"].Value = 1.0;
              this["WALUTA_PRZELICZNIK"].Value = 1.0;
              this["WALUTA_TABELA"].Value = "";
              this["WALUTA_TABELA"].Requiered = false;
              this["WALUTA_KURS_KOREKTA"].Value = 1.0;
              this["WALUTA_PRZELICZNIK_KOREKTA"].Value = 1.0;
              this["WALUTA_TABELA_KOREKTA"].Value = "";
              this["WALUTA_TABELA_KOREKTA"].Requiered = false;
            }
            else
            {
              this["WALUTA_TABELA"].Requiered = true;
              this["WALUTA_TABELA_KOREKTA"].Requiered = true;
            }
          }

          // Changing the currency triggers renumbering only when NUMERACJA is 4 and the editor is
          // not appending.
          if ((editorField.ColumnName == "WALUTA_IDENTYFIKATOR") && (Utils.ToLong(dokument["NUMERACJA"]) == 4) && (EditorMode != EditorMode.Append))
            NadajNumer();
        }
        else if (editorField.ColumnName == "WALUTA_DATA_KOREKTA")
        {
          // A changed correction date reloads only the *_KOREKTA rate fields, still keyed on
          // WALUTA_IDENTYFIKATOR. The correction date itself becomes the table's effectiveDate.
          ExchangeRatesTableA ExchangeRatesTable = new REST().NBPA(this["WALUTA_DATA_KOREKTA"].AsDateTime);
          if (ExchangeRatesTable != null)
          {
            foreach (RateA exchangeRate in ExchangeRatesTable.rates)
            {
              if (exchangeRate.Code == this["WALUTA_IDENTYFIKATOR"].AsString)
              {
                this["WALUTA_DATA_KOREKTA"].Value = ExchangeRatesTable.effectiveDate;
                this["WALUTA_TABELA_KOREKTA"].Value = ExchangeRatesTable.no;
                this["WALUTA_KURS_KOREKTA"].Value = exchangeRate.Mid;
                this["WALUTA_PRZELICZNIK_KOREKTA"].Value = 1;
                break;
              }
            }
          }
          else
          {
            BladKursu();
          }
        }

        // Whichever of the three currency fields changed, the captions are rebuilt from
        // WALUTA_SYMBOL, which may have just been reloaded above.
        if (Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong))
          this["ZALICZKA"].Caption = "Zaliczka[" + this["WALUTA_SYMBOL"].AsString + "]";

        if (Dokument.JestPlatnoscCzesciowa(this["ID_DOKUMENT"].AsLong))
          this["WPLATA"].Caption = "Kwota wpłaty [" + this["WALUTA_SYMBOL"].AsString + "]";

        if (Dokument.JestZestawienieVAT(this["ID_DOKUMENT"].AsLong))
        {
          this["SUMA_NETTO"].Caption = "Suma netto [" + this["WALUTA_SYMBOL"].AsString + "]";
          this["SUMA_VAT"].Caption = "Suma VAT [" + this["WALUTA_SYMBOL"].AsString + "]";
          this["SUMA_BRUTTO"].Caption = "Suma brutto [" + this["WALUTA_SYMBOL"].AsString + "]";
          this["DO_ZAPLATY"].Caption = "Do zapłaty [" + this["WALUTA_SYMBOL"].AsString + "]";
        }

        // When the line-item browser exists, the unit of its first grid sum is updated and the
        // whole document is recalculated at the new rate.
        if (browserPozycje != null)
        {
          browserPozycje.GridSums[0].Unit = this["WALUTA_SYMBOL"].AsString;
          PrzeliczDokument(true);
        }
      }
      else
      {
        if ((editorField.ColumnName == "WALUTA_KURS") || (editorField.ColumnName == "WALUTA_KURS_KOREKTA"))
        {
          // A manually entered rate forces recalculation only for foreign-currency documents.
          if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong))
            PrzeliczDokument(true);
        }
        else if (editorField.ColumnName == "DNI_TERMIN")
        {
          // FakturaRR documents count the term from the sale date, while all others count it from
          // the issue date. A count of 30 gives a due date 30 days after that base date.
          if (Dokument.FakturaRR(this["ID_DOKUMENT"].AsLong))
            this["DATA_TERMIN"].Value = this["DATA_SPRZEDAZY"].AsDateTime.AddDays(editorField.AsInt);
          else
            this["DATA_TERMIN"].Value = this["DATA_WYSTAWIENIA"].AsDateTime.AddDays(editorField.AsInt);
        }
        else if (editorField.ColumnName == "DATA_TERMIN")
        {
          // TimeSpan.Days drops any fraction and is negative when the due date falls before the
          // base date. For example, a due date 10 days before the issue date gives -10.
          if (Dokument.FakturaRR(this["ID_DOKUMENT"].AsLong))
            this["DNI_TERMIN"].Value = (this["DATA_TERMIN"].AsDateTime - this["DATA_SPRZEDAZY"].AsDateTime).Days;
          else
            this["DNI_TERMIN"].Value = (this["DATA_TERMIN"].AsDateTime - this["DATA_WYSTAWIENIA"].AsDateTime).Days;
        }
        else if ((editorField.ColumnName == "DATA_SPRZEDAZY") || (editorField.ColumnName == "DATA_ZALICZKI"))
        {
          // For foreign-currency documents that are not corrections, the rate date becomes the
          // result of Utils.BeforeWorkingDay for the new date. It is copied to the correction rate
          // date as well.
          if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong) && (!Dokument.Korekta(this["ID_DOKUMENT"].AsLong)))
          {
            this["WALUTA_DATA"].Value = Utils.BeforeWorkingDay(editorField.AsDateTime);
            this["WALUTA_DATA_KOREKTA"].Value = this["WALUTA_DATA"].Value;
          }

          // Only a user-edited sale date, with messages not blocked, is passed through
          // KolejnaData. The register date then follows the adjusted sale date.
          if ((editorField.ColumnName == "DATA_SPRZEDAZY") && (!BlokadaKomunikatow))
          {
            this["DATA_SPRZEDAZY"].Value = Dokument.KolejnaData("DATA_SPRZEDAZY", this["DATA_SPRZEDAZY"].AsDateTime, Id, 0);
            this["DATA_REJESTR"].Value = this["DATA_SPRZEDAZY"].Value;
          }

          if (Dokument.FakturaRR(this["ID_DOKUMENT"].AsLong))
          {
            // For FakturaRR documents, the due date is re-based on the new sale date while keeping
            // the same day count. The count is then recomputed from the two dates.
            this["DATA_TERMIN"].Value = this["DATA_SPRZEDAZY"].AsDateTime.AddDays(this["DNI_TERMIN"].AsInt);
            this["DNI_TERMIN"].Value = (this["DATA_TERMIN"].AsDateTime - this["DATA_SPRZEDAZY"].AsDateTime).Days;
          }

          if (Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong))
          {
            // The two dates are compared by day only. An advance date 5 days after the issue date
            // becomes the due date with a count of about 5, since the subtraction uses full
            // date-times. An advance date on or before the issue date puts the due date on the
            // issue date with a count of 0.
            if (this["DATA_ZALICZKI"].AsDateTime.Date > this["DATA_WYSTAWIENIA"].AsDateTime.Date)
            {
              this["DATA_TERMIN"].Value = this["DATA_ZALICZKI"].AsDateTime;
              this["DNI_TERMIN"].Value = (this["DATA_TERMIN"].AsDateTime - this["DATA_WYSTAWIENIA"].AsDateTime).Days;
            }
            else
            {
              this["DATA_TERMIN"].Value = this["DATA_WYSTAWIENIA"].AsDateTime;
              this["DNI_TERMIN"].Value = 0;
            }
          }
        }
        else if (editorField.ColumnName == "WPLATA")
        {
          // The PLN amount is the currency amount times WALUTA_KURS, passed through Utils.Round2.
          // For example, 100 at a rate of 4.32157 gives 432.157 before rounding.
          this["WPLATA_PLN"].Value = Utils.Round2(this["WPLATA"].AsDecimal * this["WALUTA_KURS"].AsDecimal);
          PrzeliczDokument(true);
        }
        else if (editorField.ColumnName == "WPLATA_PLN")
        {
          // A zero rate would make the decimal division throw DivideByZeroException, so the
          // currency amount is set to 0 instead.
          if (this["WALUTA_KURS"].AsDecimal != 0)
            this["WPLATA"].Value = Utils.Round2(this["WPLATA_PLN"].AsDecimal / this["WALUTA_KURS"].AsDecimal);
          else
            this["WPLATA"].Value = 0;
          PrzeliczDokument(true);

        }
        else if (editorField.ColumnName == "ZALICZKA")
        {
          // Advance amounts convert the same way as payments, and each change is followed by a
          // full recalculation.
          this["ZALICZKA_PLN"].Value = Utils.Round2(this["ZALICZKA"].AsDecimal * this["WALUTA_KURS"].AsDecimal);
          PrzeliczDokument(true);
        }
        else if (editorField.ColumnName == "ZALICZKA_PLN")
        {
          if (this["WALUTA_KURS"].AsDecimal != 0)
            this["ZALICZKA"].Value = Utils.Round2(this["ZALICZKA_PLN"].AsDecimal / this["WALUTA_KURS"].AsDecimal);
          else
            this["ZALICZKA"].Value = 0;
          PrzeliczDokument(true);

        }
        else if (editorField.ColumnName == "ZALICZKA_ZWROT")
        {
          // Advance refund amounts follow the same multiply-or-divide pair. Each side is
          // recomputed from the other whenever one of them changes.
          this["ZALICZKA_ZWROT_PLN"].Value = Utils.Round2(this["ZALICZKA_ZWROT"].AsDecimal * this["WALUTA_KURS"].AsDecimal);
          PrzeliczDokument(true);
        }
        else if (editorField.ColumnName == "ZALICZKA_ZWROT_PLN")
        {
          if (this["WALUTA_KURS"].AsDecimal != 0)
            this["ZALICZKA_ZWROT"].Value = Utils.Round2(this["ZALICZKA_ZWROT_PLN"].AsDecimal / this["WALUTA_KURS"].AsDecimal);
          else
            this["ZALICZKA_ZWROT"].Value = 0;
          PrzeliczDokument(true);
        }
      }

      // browserWaluty is cleared at the end of every call, whichever branch ran. The next currency
      // change therefore goes to the NBP lookup unless browserWaluty is set again in between.
      browserWaluty = null;
    }
  }
}
