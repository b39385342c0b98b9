/*
 * Builds the contractor list over the KONTRAHENT table: its columns, a category tree, three
 * preview grids and toolbar options for e-mail and the web page. The constructor does all of the
 * setup, and it reads two settings once, when the list is built. The two click handlers read a
 * field from Row and pass it to Process.Start, so the address opens in whatever program the system
 * links to it.
 */
using Galnevex.Library;
using System;
using System.Diagnostics;

namespace TalroVia.Ksiegowosc
{
  /// <summary>
  /// Contractor list; editing opens EditorKontrahent.
  /// </summary>
  public class BrowserKontrahenci : Browser
  {
    public BrowserKontrahenci()
    {
      this.TableName = "KONTRAHENT";
      this.Title = "Kontrahenci";
      ImageFileName = "kontrahenci.png";
      SortColumn = "NAZWA";
      Editor = typeof(EditorKontrahent);
      // The form with an extra table name reads the column from that table, KONTRAHENT_KATEGORIA
      // here and KRAJ for the country column below.
      AddColumn("Rodzaj kontrahenta", "IDENTYFIKATOR", "KONTRAHENT_KATEGORIA", GridColumnType.Text);
      AddColumn("NIP", "NIP", GridColumnType.Text);
      // The identifier column is shown only when the "StarzyKontrahenci" setting is on, the same
      // switch EditorKontrahent uses for its field.
      if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))
        AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.Text);
      AddColumn("Nazwa firmy (lub imię i nazwisko)", "NAZWA", GridColumnType.TextMulti);
      AddColumn("Ulica, nr budynku, nr lokalu", "ADRES", GridColumnType.TextMulti);
      AddColumn("Kod pocztowy", "KOD", GridColumnType.Text);
      AddColumn("Miejscowość", "MIEJSCOWOSC", GridColumnType.Text);
      AddColumn("Kraj", "NAZWA", "KRAJ", GridColumnType.Text);
      AddColumn("Nazwa adresata", "ADRESAT_NAZWA", GridColumnType.Text);
      AddColumn("Adres adresata", "ADRESAT_ADRES", GridColumnType.Text);
      AddColumn("Kod pocztowy adresata", "ADRESAT_KOD", GridColumnType.Text);
      AddColumn("Ulica, nr budynku, nr lokalu adresata", "ADRESAT_MIEJSCOWOSC", GridColumnType.Text);
      AddColumn("Osoba kontaktowa", "OSOBA_KONTAKTOWA", GridColumnType.Text);
      AddColumn("Telefon", "TELEFON", GridColumnType.Text);
      AddColumn("Faks", "FAKS", GridColumnType.Text);
      AddColumn("E-mail", "EMAIL", GridColumnType.Text);
      AddColumn("www", "WWW", GridColumnType.Text);
      // Each preview is a separate browser object added in this order.
      AddGridPreview(new BrowserKsiegaUproszczony());
      AddGridPreview(new BrowserVATSprzedazUproszczony());
      AddGridPreview(new BrowserVATZakupyUproszczony());
      // Mail way 1 opens the system mail client through a mailto link; any other value uses the
      // SendMail action.
      if (Settings.ReadInt("Mail", "Way", 0) == 1)
      {
        AddOption(new EventHandler(EmailClick), "E-mail", "email.png", "Wyślij e-mail do kontrahenta...", "M,Control",
          "Kliknij, aby wysłać e-mail do kontrahenta...", true);
      }
      else
      {
        AddOption(typeof(SendMail), OptionActions.Open, "E-mail", "email.png", "Wyślij e-mail do kontrahenta...", "M,Control",
          "Kliknij, aby wysłać e-mail do kontrahenta...", true);
      }
      AddOption(new EventHandler(WWWClick), "www", "www.png", "Idź do strony www kontrahenta...", "W,Control",
        "Kliknij, aby otworzyć stronę www kontrahenta...", true);
      // The left-hand tree uses the same category table and column as the first grid column, and
      // its entries are edited with EditorKontrahentRodzaj.
      SetLeftTopTreeList("Rodzaje kontrahentów", "IDENTYFIKATOR", "KONTRAHENT_KATEGORIA", null, null, null, typeof(EditorKontrahentRodzaj));
      // Columns are named by their column names, not by their captions.
      SetDefaultVisible("NIP, NAZWA, ADRES, MIEJSCOWOSC, TELEFON, EMAIL");
    }
    void EmailClick(object sender, System.EventArgs e)
    {
      string s = Row["EMAIL"].ToString();
      // Nothing happens when the address does not pass Utils.IsEmails, including when it is empty.
      if (Utils.IsEmails(s))
        Process.Start("mailto:" + s);
    }
    /// <summary>
    /// An empty address does nothing.
    /// </summary>
    void WWWClick(object sender, System.EventArgs e)
    {
      string s = Row["WWW"].ToString();
      if (s != "")
      {
        if (s.IndexOf("http://") == 0 || s.IndexOf("https://") == 0)
          Process.Start(s);
        else
          Process.Start("http://" + s);
      }
    }
  }
}
