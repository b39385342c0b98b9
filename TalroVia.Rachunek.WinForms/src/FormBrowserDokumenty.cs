/*
 * Adds e-mail sending, optional fiscal receipt printing and save-to-PDF actions to the document
 * browser form. AfterSetBrowser registers the e-mail option, and the receipt option when fiscal
 * printer support is enabled in settings. FormLoad puts PDF items into the grid context menu and
 * the first main menu. Each action works on the browser's selected rows or current Id. After a
 * successful send or fiscalization, the matching NAGLOWEK row is flagged and the browser is
 * reopened so the list shows the new state.
 */
using Galnevex.Library;
using Galnevex.WinForms;
using System;
using System.Windows.Forms;

namespace TalroVia.Rachunek.WinForms
{
  class FormBrowserDokumenty : FormBrowser
  {
    public FormBrowserDokumenty() : base()
    {
      this.Browser = new BrowserDokumenty();
    }

    protected override void AfterSetBrowser()
    {
      this.Browser.AddOptionSeparator();
      this.Browser.AddOption(this.Wyslij, "E-mail", "mailsend.png", "Wyślij dokument e-mailem...", "M, Control", "Wyślij dokument e-mailem...", true);

      // The receipt option appears only when DrukarkaFiskalna/Obsluga is true; with the setting
      // absent the default is false, so no option is added.
      if (Settings.ReadBool("DrukarkaFiskalna", "Obsluga", false))
      {
        this.Browser.AddOptionSeparator();
        this.Browser.AddOption(this.Fiskalizuj, "Paragon", "fiscal.png", "Fiskalizuj dokument", "", "Wydrukuj paragon i fiskalizuj dokument...", true);
      }
    }

    protected override void FormLoad(object sender, EventArgs e)
    {
      base.FormLoad(sender, e);
      // Two separate items are needed because a ToolStripItem can sit in only one menu at a time.
      ToolStripMenuItem file = new ToolStripMenuItem("Zapisz do PDF", Schemas.Image("pdf.png", 16, 16));
      ToolStripMenuItem edit = new ToolStripMenuItem("Zapisz do PDF", Schemas.Image("pdf.png", 16, 16));

      // With OryginalKopia1 on, each menu gets two sub-items tagged 1 and 2; otherwise the top
      // item itself is clickable, tagged 3, and gets an ellipsis.
      if (Settings.ReadBool("Wydruk", "OryginalKopia1", false))
      {
        file.DropDownItems.Add("Oryginał...", null, this.ZapiszDoPDF).Tag = 1;
        edit.DropDownItems.Add("Oryginał...", null, this.ZapiszDoPDF).Tag = 1;
        file.DropDownItems.Add("Kopia...", null, this.ZapiszDoPDF).Tag = 2;
        edit.DropDownItems.Add("Kopia...", null, this.ZapiszDoPDF).Tag = 2;
      }
      else
      {
        file.Tag = 3;
        edit.Tag = 3;
        file.Click += this.ZapiszDoPDF;
        edit.Click += this.ZapiszDoPDF;
        file.Text += "...";
        edit.Text += "...";
      }

      // Both items are inserted at position 5 of their menus.
      base.DataGridViewManager.DataGridView.ContextMenuStrip.Items.Insert(5, file);

      // The main menu item is added only when the menu has at least one top-level entry to hold
      // it.
      if (this.MainMenuStrip.Items.Count > 0)
        (this.MainMenuStrip.Items[0] as ToolStripMenuItem).DropDownItems.Insert(5, edit);
    }

    private void ZapiszDoPDF(object sender, EventArgs e)
    {
      // Uses the first print definition, whereas Wyslij uses MainPrint.
      PrintItem item = this.Browser.PrintItems[0];

      item.Rows = this.Browser.SelectedRows;

      EditorSection parameters = new EditorSection("");
      parameters.AddDataField("", "Dokument.JestOryginal", EditorFieldType.checkbox, false);
      parameters.AddDataField("", "Dokument.JestKopia", EditorFieldType.checkbox, false);
      parameters.AddDataField("", "Dokument.JestOryginalKopia", EditorFieldType.checkbox, false);
      // The sender's Tag sets exactly one flag; for example, Tag 2 from "Kopia..." gives
      // JestOryginal false, JestKopia true and JestOryginalKopia false.
      parameters["Dokument.JestOryginal"].Value = Utils.ToInt((sender as ToolStripMenuItem).Tag) == 1;
      parameters["Dokument.JestKopia"].Value = Utils.ToInt((sender as ToolStripMenuItem).Tag) == 2;
      parameters["Dokument.JestOryginalKopia"].Value = Utils.ToInt((sender as ToolStripMenuItem).Tag) == 3;

      item.SetParameters(parameters);

      FormController.SaveToPDF(item, null);
    }

    protected void Wyslij(object sender, EventArgs e)
    {
      PrintItem item = this.Browser.PrintItems.MainPrint;

      item.Rows = this.Browser.SelectedRows;

      // The WYSLANY flag is set and the list reloaded only when the send dialog reports success.
      if (FormSendMail.OpenSendMail(item))
      {
        DataBase.Command("UPDATE NAGLOWEK SET WYSLANY = TRUE WHERE ID_NAGLOWEK = " + this.Browser.Id.ToString());
        this.Browser.Open();
      }
    }

    private void Fiskalizuj(object sender, EventArgs e)
    {
      System.Data.DataRow naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + this.Browser.Id.ToString(), "", "");

      if (!Dokument.PodlegaFiskalizacji(naglowek["ID_DOKUMENT"]))
      {
        Controller.Information("Dokument nie podlega fiskalizacji");
        return;
      }

      // An already fiscalized document gets a different confirmation question, but declining
      // either one ends without printing.
      if (Utils.ToBool(naglowek["FISKALIZOWANY"]))
      {
        if (!Controller.QuestionYesNo("Dokument był już fiskalizowany. Czy fiskalizować ponownie?"))
          return;
      }
      else
      {
        if (!Controller.QuestionYesNo("Czy na pewno fiskalizować dokument?"))
          return;
      }

      int precyzjaJM = Settings.ReadInt("Ogolne", "PrecyzjaJM", 2);

      DrukarkaFiskalna drukarka;

      // A Protokol value of 2 selects Posnet; any other value, including the default 0, selects
      // Thermal.
      if (Settings.ReadInt("DrukarkaFiskalna", "Protokol", 0) == 2)
        drukarka = new Galnevex.WinForms.Posnet();
      else
        drukarka = new Galnevex.WinForms.Thermal();

      // Otworz runs before the try, so Zamknij runs only once opening has succeeded. An exception
      // inside the try still closes the printer, then propagates and skips the FISKALIZOWANY
      // update below.
      drukarka.Otworz();
      try
      {

      System.Data.DataTable pozycje = DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + this.Browser.Id.ToString(), "", "", 0);

      // Start needs the position count, which is why the positions are read first.
      drukarka.Start(naglowek["NUMER"].ToString(), naglowek["PLATNIK_NIP"].ToString(), pozycje.Rows.Count);

      foreach (System.Data.DataRow pozycja in pozycje.Rows)
        drukarka.Linia(Utils.ToInt(pozycja["LP"]), pozycja["NAZWA"].ToString(), Utils.ToFloat(pozycja["ILOSC"]), pozycja["JM_IDENTYFIKATOR"].ToString(), "E", Utils.ToDecimal(pozycja["CENA"]), Utils.ToDecimal(pozycja["WARTOSC"]),Utils.ToDecimal(pozycja["RABAT"]), precyzjaJM);

      drukarka.FormaPlatnosci(naglowek["PLATNOSC_IDENTYFIKATOR"].ToString(), Utils.ToDecimal(naglowek["WARTOSC"]));
      // The header total WARTOSC is passed as both Stop arguments.
      drukarka.Stop(Utils.ToDecimal(naglowek["WARTOSC"]), Utils.ToDecimal(naglowek["WARTOSC"]));
      }
      finally
      {
        drukarka.Zamknij();
      }

      DataBase.Command("UPDATE NAGLOWEK SET FISKALIZOWANY = TRUE WHERE ID_NAGLOWEK = " + this.Browser.Id.ToString());

      this.Browser.Open();
    }
  }
}
