/*
 * Configures the contractor list over the KONTRAHENT table in its constructor: grid columns, two
 * preview grids, toolbar options, a category tree and the default visible columns. Settings are
 * read only here, so changes to them affect only browsers constructed afterwards. The e-mail and
 * www options act on the selected Row through the two click handlers, which pass an address or URL
 * to Process.Start.
 */
using System;
using Galnevex.Library;

namespace TalroVia.Rachunek
{
    public class BrowserKontrahenci : Browser
    {
        public BrowserKontrahenci()
        {
            TableName = "KONTRAHENT";
            Title = "Kontrahenci";
            ImageFileName = "kontrahenci.png";
            Editor = typeof(EditorKontrahent);
            SortColumn = "NAZWA";
            AddColumn("Rodzaj kontrahenta", "IDENTYFIKATOR", "KONTRAHENT_KATEGORIA", GridColumnType.Text);
            AddColumn("NIP", "NIP");
            AddColumn("PESEL", "PESEL");
            // The Identyfikator column appears only when Ogolne/StarzyKontrahenci is true;
            // EditorKontrahent checks the same setting for its field and lookups, so the two
            // should stay in step.
            if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))
            {
                AddColumn("Identyfikator", "IDENTYFIKATOR");
            }
            AddColumn("Nazwa firmy (lub imię i nazwisko)", "NAZWA", GridColumnType.MultipleText);
            AddColumn("Ulica, nr budynku, nr lokalu", "ADRES", GridColumnType.MultipleText);
            AddColumn("Kod pocztowy", "KOD");
            AddColumn("Miejscowość", "MIEJSCOWOSC");
            AddColumn("Kraj", "NAZWA", "KRAJ");            
            AddColumn("Nazwa adresata", "ADRESAT_NAZWA");
            AddColumn("Adres adresata", "ADRESAT_ADRES");
            AddColumn("Kod pocztowy adresata", "ADRESAT_KOD");
            AddColumn("Ulica, nr budynku, nr lokalu adresata", "ADRESAT_MIEJSCOWOSC");
            AddColumn("Osoba kontaktowa", "OSOBA_KONTAKTOWA");
            AddColumn("Telefon", "TELEFON");
            AddColumn("Faks", "FAKS");
            AddColumn("E-mail", "EMAIL");
            AddColumn("www", "WWW");            
            AddColumn("Uwagi", "UWAGI", GridColumnType.MultipleText);
            AddColumn("Jednostka samorządu terytorialnego", "JST", GridColumnType.Boolean);
            AddGridPreview(new BrowserDokumenty(), "");
            AddGridPreview(new BrowserNaleznosci(true), "");
            // With Mail/Way equal to 1 the option calls EmailClick to open a mailto link; any
            // other value, including the default 0, binds the option to the SendMail type with
            // OptionActions.SendMail instead.
            if (Settings.ReadInt("Mail", "Way", 0) == 1)
            {
                AddOption(new System.EventHandler(EmailClick), "E-mail", "email.png", "Wyślij e-mail do kontrahenta...", "M,Control", "Kliknij, aby wysłać e-mail do kontrahenta...", true);
            }
            else
            {
                AddOption(typeof(SendMail), OptionActions.SendMail, "E-mail", "email.png", "Wyślij e-mail do kontrahenta...", "M,Control", "Kliknij, aby wysłać e-mail do kontrahenta...", true);
            }
            AddOption(new System.EventHandler(WWWClick), "www", "www.png", "Idź do strony www kontrahenta...", "W,Control", "Kliknij, aby otworzyć stronę www kontrahenta...", true);
            AddOptionSeparator();
            AddOption(typeof(EditorDokumentKontrahent), OptionActions.NewDocument, "Dokument", "dokumenty.png", "Utwórz dokument dla kontrahenta...", "D,Control", "Kliknij, aby utworzyć dokument dla zaznaczonego kontrahenta...", true);
            SetLeftTopTreeList("Rodzaje kontrahentów", "IDENTYFIKATOR", "KONTRAHENT_KATEGORIA", null, null, "groupofusers.png", typeof(EditorKontrahentRodzaj));
            // Takes a comma-separated list of column names as given to AddColumn, not display
            // labels.
            SetDefaultVisible("NIP, NAZWA, ADRES, MIEJSCOWOSC, TELEFON, EMAIL");
            EnableAttributes();
        }

        private void EmailClick(object sender, EventArgs e)
        {
            // Reads EMAIL from the selected row and starts nothing unless Utils.IsEmails accepts
            // the string, so a value it rejects opens no link.
            string email = Row["EMAIL"].ToString();
            if (Utils.IsEmails(email))
            {
                System.Diagnostics.Process.Start("mailto:" + email);
            }
        }

        private void WWWClick(object sender, EventArgs e)
        {
            string www = Row["WWW"].ToString();
            if (www != "")
            {
                if (www.IndexOf("http://") == 0)
                {
                    System.Diagnostics.Process.Start(www);
                }
                else if (www.IndexOf("https://") == 0)
                {
                    System.Diagnostics.Process.Start(www);
                }
                else
                {
                    System.Diagnostics.Process.Start("http://" + www);
                }
            }
        }
    }
}
