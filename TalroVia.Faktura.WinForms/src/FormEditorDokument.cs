/*
 * Builds the document editor window and keeps its layout in step with the window size. The
 * constructor creates an EditorDokument and wires the resize and close handlers. RozdzielZakladki
 * moves the section pages from one tab control into separate cards: document data on the left,
 * parties on the right, line items across the middle, and payment and summary cards along the
 * bottom. It stores those cards in fields. FormEditorDokumentResize then reads them on every
 * resize to recompute the column split and to reposition named fields and totals. The pierwszy
 * flag controls when the items grid's name column is refitted. When the window handle is
 * destroyed, the owning browser is refreshed and the saved document is printed or fiscalised.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;

namespace TalroVia.Faktura.WinForms
{
  /// <summary>
  /// Formatka edytora dokumentu.
  /// </summary>
  public class FormEditorDokument : FormEditor
  {
    /// <summary>
    /// Dokument.
    /// </summary>
    protected EditorDokument EditorDokument => Editor as EditorDokument;

    #region [Zakładki]
    /// <summary>
    /// Cards created by RozdzielZakladki; each stays null until that method runs, and the resize
    /// handler checks most of them before use.
    /// </summary>
    TabControl tabControlDokument;
    TabControl tabControlKontrahent;
    TabControl tabControlPlatnosc;
    TabControl tabControlPodsumowanie;
    TabControl tabControlPozycje;
    #endregion

    #region [Stałe]
    /// <summary>
    /// Share of the client width given to the left column; the right column gets the remainder, and
    /// each side loses 10 px.
    /// </summary>
    private const double ProporcjeSekcji = 0.44f;
    /// <summary>
    /// Fraction of the left column's width at which field edit boxes start.
    /// </summary>
    private const double PodzialSekcjiLewej = 1f / 3;
    private const double PodzialSekcjiPrawej = 1f / 3;
    /// <summary>
    /// Unscaled width of the large "Wybierz z listy" buttons; it is always passed through
    /// Schemas.Scale before use.
    /// </summary>
    private const int szerokoscButtona = 75;
    #endregion

    /// <summary>
    /// Menadżer kontrolki <see cref="DataGridView"/>
    /// </summary>
    DataGridViewManager dataGridViewManagerPozycje;

    /// <summary>
    /// Określa ilość kolumn <see cref="DataGridView"/>.
    /// </summary>
    int iloscKolumn;

    /// <summary>
    /// Określa czy jest to pierwsza aktywacja formatki.
    /// </summary>
    bool pierwszy;

    /// <summary>
    /// Określa czy jako się pokazuje PESEL.
    /// </summary>
    bool widocznyPESEL;

    /// <summary>
    /// Obsługuje formatkę edytora dokumentu.
    /// </summary>
    public FormEditorDokument()
    {
      // The editor is created before any layout values are set, because the base form builds its
      // sections from it.
      Editor = new EditorDokument();
      MarginTop = Schemas.Scale(10);
      MarginBottom = Schemas.Scale(10);
      // Vertical pitch of one field row: a text box plus a scaled 5 px gap. Every card height in
      // RozdzielZakladki is a multiple of this.
      Space = TextBoxHeight + Schemas.Scale(5);

      FormBorderStyle = FormBorderStyle.Sizable;

      // Zdarzenia
      HandleDestroyed += FormHandleDestroyed;

      // Both events run the same handler, so a change of either the outer size or the client size
      // repositions the fields.
      Resize += FormEditorDokumentResize;
      ClientSizeChanged += FormEditorDokumentResize;

      MaximizeBox = true;
      // Stays true until the end of the first activation. It keeps the resize handler from
      // refitting columns before FormActivated has done it once.
      pierwszy = true;
      widocznyPESEL = false;
    }

    /// <summary>
    /// Ładuje kontrolki graficzne.
    /// </summary>
    protected override void FormLoad(object sender, EventArgs e)
    {
      // The size is captured before base.FormLoad and restored after it, so whatever the base load
      // does to Height and Width is undone.
      var wysokosc = Height;
      var szerokosc = Width;
      base.FormLoad(sender, e);
      Height = wysokosc;
      Width = szerokosc;
      // Shows NIP or PESEL on top according to which one the loaded document already has filled.
      WybierzNIPlubPESEL();
    }

    /// <summary>
    /// Ładuje kontrolki graficzne po aktywowaniu formatki.
    /// </summary>
    protected override void FormActivated(object sender, EventArgs e)
    {
      // On the first activation only, the name column is fitted here. The resize call below then
      // skips its own refit because pierwszy is still true.
      base.FormActivated(sender, e);
      if (pierwszy)
      {
        WyrownajKolumny();
      }
      // Toolbar options and buttons are hidden again on every activation, and the layout is
      // recalculated before pierwszy is cleared.
      WylaczOpcje();
      FormEditorDokumentResize(sender, e);
      pierwszy = false;
    }

    /// <summary>
    /// Dopasowuje kolumny po zmianie danych pozycji.
    /// </summary>
    void PozycjeDataChange(ViewManager viewManager)
    {
      // The grid is refitted only when the number of visible columns changes. For example, going
      // from 7 to 8 visible columns stores 8 and widens or narrows NAZWA; a data change that keeps
      // 7 columns does nothing.
      int nowaIloscKolumn = ObliczIloscKolumn();
      if (nowaIloscKolumn != iloscKolumn)
      {
        iloscKolumn = nowaIloscKolumn;
        WyrownajKolumny();
      }
    }

    /// <summary>
    /// Wykonuje dodatkowe operacje przed zapisem dokumentu.
    /// </summary>
    protected override void BeforeInsert()
    {
      // sprawdzamy czy dokument wymaga wyboru numeracji (np. faktura sprzedażowa lub faktura VAT RR)
      var dokument = DataBase.TopSelect("*", "DOKUMENT", "ID_DOKUMENT = " + Editor.Choice.Id, "", "");
      // No numbering check is made when the document type row is missing, or for a purchase
      // document unless it is an RR invoice.
      if ((dokument == null) || (Dokument.Zakup(dokument["ID_DOKUMENT"]) && !Dokument.FakturaRR(dokument["ID_DOKUMENT"])))
      {
        return;
      }
      // The numbering dialog opens only when NUMERACJA or WYLICZANIE is empty. If its Update
      // returns false, Editor.Abort is called with an empty message.
      if ((Utils.ToString(dokument["NUMERACJA"]).Length == 0) || (Utils.ToString(dokument["WYLICZANIE"]).Length == 0))
      {
        if (!new FormEditorWyborNumeracji().Update(Editor.Choice.Id))
        {
          Editor.Abort("");
        }
      }
    }

    #region [Metody]

    /// <summary>
    /// Rozdziela kontrolki na zakładki.
    /// </summary>
    protected void RozdzielZakladki()
    {
      #region [Deklaracja zmiennych]
      // Works out the height of the top-left card and the bottom cards from field counts, then the
      // height left over for the items card. It moves pages into new tab controls and adds the
      // party, remarks and NIP/PESEL buttons.
      int szerokoscLewa;
      int szerokoscPrawa;
      int ileInformacjiNaKartceLewej;
      int wysokoscLewa;
      string oznaczenieSprzedawcy;
      string oznaczenieNabywcy;
      string oznaczenieOdbiorcy;
      int wysokoscPrawa;
      #endregion
      #region [Wyliczenia początkowe]
      // Example: with a client width of 1010, the left column is (int)(1010*0.44-10) = 434 and the
      // right is (int)(1010*0.56-10) = 555.
      szerokoscLewa = (int)(ClientSize.Width * ProporcjeSekcji - 10);
      szerokoscPrawa = (int)(ClientSize.Width * (1 - ProporcjeSekcji) - 10);
      ileInformacjiNaKartceLewej = 0;
      wysokoscLewa = 0;
      // Section titles come from the printout settings, so page lookups use these configured
      // labels rather than fixed names.
      oznaczenieSprzedawcy = Settings.ReadString("Wydruk", "OznaczenieSprzedawca", "");
      oznaczenieNabywcy = Settings.ReadString("Wydruk", "OznaczenieNabywca", "");
      if (Dokument.FakturaRR(Editor["ID_DOKUMENT"].AsLong))
      {
        // For an RR invoice the buyer section is looked up under this fixed title instead of the
        // configured one.
        oznaczenieNabywcy = "Dane rolnika ryczałtowego";
      }
      oznaczenieOdbiorcy = Settings.ReadString("Wydruk", "OznaczenieOdbiorca", "");
      // kartka "Dokument"
      if (Editor.GetSection(oznaczenieNabywcy) != null)
      {
        // With a buyer section, the top row holds the larger of the buyer fields and the Dokument
        // fields plus one. Example: buyer 6 and Dokument 5 gives 6; buyer 4 and Dokument 5 gives
        // 6.
        if (Editor.GetSection(oznaczenieNabywcy).Fields.Count > Editor.GetSection("Dokument").Fields.Count)
        {
          ileInformacjiNaKartceLewej = Editor.GetSection(oznaczenieNabywcy).Fields.Count;
        }
        else
        {
          ileInformacjiNaKartceLewej = Editor.GetSection("Dokument").Fields.Count + 1;
        }
      }
      else if (Editor.GetSection(oznaczenieSprzedawcy) != null)
      {
        // With only a seller section, its field count is used, but at least 3 rows are kept.
        ileInformacjiNaKartceLewej = Editor.GetSection(oznaczenieSprzedawcy).Fields.Count;
        if (ileInformacjiNaKartceLewej < 3)
        {
          ileInformacjiNaKartceLewej = 3;
        }
      }
      else
      {
        ileInformacjiNaKartceLewej = Editor.GetSection("Dokument").Fields.Count + 1;
      }
      // Example: 6 rows gives TabsHeight + 6*Space + MarginTop + MarginBottom.
      wysokoscLewa = TabsHeight + (ileInformacjiNaKartceLewej * Space) + MarginTop + MarginBottom;
      var ileInformacjiNaKartceDolenej = 0;
      var wysokoscDolnaKartki = 0;
      if (Editor.GetSection("Waluta") != null)
      {
        // The bottom cards take the larger of the Waluta and Płatność counts plus one, with a
        // minimum of 4. Example: Waluta 3 and Płatność 5 gives 6.
        if (Editor.GetSection("Waluta").Fields.Count > Editor.GetSection("Płatność").Fields.Count)
        {
          ileInformacjiNaKartceDolenej = Editor.GetSection("Waluta").Fields.Count + 1;
        }
        else
        {
          ileInformacjiNaKartceDolenej = Editor.GetSection("Płatność").Fields.Count + 1;
        }
        if (ileInformacjiNaKartceDolenej < 4)
        {
          ileInformacjiNaKartceDolenej = 4;
        }
        wysokoscDolnaKartki = TabsHeight + (ileInformacjiNaKartceDolenej * Space) + MarginTop + MarginBottom;
      }
      else if (Editor.GetSection("Płatność") != null)
      {
        ileInformacjiNaKartceDolenej = Editor.GetSection("Płatność").Fields.Count + 1;
        if (ileInformacjiNaKartceDolenej < 4)
        {
          ileInformacjiNaKartceDolenej = 4;
        }
        wysokoscDolnaKartki = TabsHeight + (ileInformacjiNaKartceDolenej * Space) + MarginTop + MarginBottom;
      }
      else if (Editor.GetSection("Treść prawidłowa") != null)
      {
        ileInformacjiNaKartceDolenej = Editor.GetSection("Treść prawidłowa").Fields.Count + 1;
        if (ileInformacjiNaKartceDolenej < 4)
        {
          ileInformacjiNaKartceDolenej = 4;
        }
        wysokoscDolnaKartki = TabsHeight + (ileInformacjiNaKartceDolenej * Space) + MarginTop + MarginBottom;
      }
      else if (Editor.GetSection("Zestawienie VAT") != null)
      {
        // With only a VAT summary, a fixed 5 rows is used.
        ileInformacjiNaKartceDolenej = 5;
        wysokoscDolnaKartki = TabsHeight + (ileInformacjiNaKartceDolenej * Space) + MarginTop + MarginBottom;
      }
      else
      {
        // With none of these sections there is no bottom row, and the items card takes the height.
        ileInformacjiNaKartceDolenej = 0;
        wysokoscDolnaKartki = 0;
      }
      // Whatever height the top cards, bottom cards, buttons and 40 px of gaps leave goes to the
      // items card.
      wysokoscPrawa = ClientSize.Height - wysokoscLewa - wysokoscDolnaKartki - 40 - ButtonsHeight;
      #endregion
      #region [Kartka lewa]
      // The last tab control built by the base form holds every section page. It becomes the left
      // card, and the pages below are moved out of it into new controls.
      tabControlDokument = LastTabControl;
      tabControlDokument.Width = szerokoscLewa;
      tabControlDokument.Height = wysokoscLewa;
      tabControlDokument.Anchor = AnchorStyles.Left | AnchorStyles.Top;
      #endregion
      #region [Sekcja prawej kartki]
      // The party card sits 12 px to the right of the left card, at the same top and height.
      AddTabControl(szerokoscLewa + 12, tabControlDokument.Top, szerokoscPrawa, tabControlDokument.Height);
      tabControlKontrahent = LastTabControl;
      if (Editor.GetSection(oznaczenieSprzedawcy) != null)
      {
        // Only one seller page is moved: the configured title if present, otherwise "Sprzedawca".
        tabControlKontrahent.TabPages.Add(tabControlDokument.TabPages[oznaczenieSprzedawcy]);
      }
      else if (Editor.GetSection("Sprzedawca") != null)
      {
        tabControlKontrahent.TabPages.Add(tabControlDokument.TabPages["Sprzedawca"]);
      }
      if (Editor.GetSection(oznaczenieNabywcy) != null)
      {
        tabControlKontrahent.TabPages.Add(tabControlDokument.TabPages[oznaczenieNabywcy]);
      }
      if (Editor.GetSection(oznaczenieOdbiorcy) != null)
      {
        tabControlKontrahent.TabPages.Add(tabControlDokument.TabPages[oznaczenieOdbiorcy]);
      }
      if (Editor.GetSection("Dostawca") != null)
      {
        tabControlKontrahent.TabPages.Add(tabControlDokument.TabPages["Dostawca"]);
      }
      tabControlKontrahent.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
      var lewoPozycji = 8;
      var goraPozycji = wysokoscLewa + 16;
      // The items card spans the full width with 8 px on each side, 16 px below the top row.
      AddTabControl(lewoPozycji, goraPozycji, ClientSize.Width - 16, wysokoscPrawa);
      tabControlPozycje = LastTabControl;
      if (tabControlDokument.TabPages["Pozycje"] != null)
      {
        LastTabControl.TabPages.Add(tabControlDokument.TabPages["Pozycje"]);
      }
      if (tabControlDokument.TabPages["Treść korygowana"] != null)
      {
        LastTabControl.TabPages.Add(tabControlDokument.TabPages["Treść korygowana"]);
      }
      // Kept so that the buttons on the items card's pages can be pushed to the bottom later.
      var tabDlaAnchor = LastTabControl;
      if (tabControlDokument.TabPages["Płatność"] != null)
      {
        // The payment card sits bottom-left under the items card, as wide as the left column.
        AddTabControl(8, wysokoscLewa + wysokoscPrawa + 24, szerokoscLewa, wysokoscDolnaKartki);
        tabControlPlatnosc = LastTabControl;
        if (tabControlDokument.TabPages["Płatność"] != null)
        {
          tabControlPlatnosc.TabPages.Add(tabControlDokument.TabPages["Płatność"]);
          tabControlPlatnosc.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
          // For currency documents the Waluta page joins the payment card, and for currency
          // corrections the "Kurs przed korektą" page does too.
          if (Dokument.Walutowy(EditorDokument["ID_DOKUMENT"].AsLong))
          {
            tabControlPlatnosc.TabPages.Add(tabControlDokument.TabPages["Waluta"]);
            if (Dokument.Korekta(EditorDokument["ID_DOKUMENT"].AsLong))
            {
              tabControlPlatnosc.TabPages.Add(tabControlDokument.TabPages["Kurs przed korektą"]);
            }
          }
        }
        if (tabControlDokument.TabPages["Wpłata"] != null)
        {
          tabControlPlatnosc.TabPages.Add(tabControlDokument.TabPages["Wpłata"]);
        }
      }
      // Treść prawidłowa goes to whichever card was added last: the payment card if one was
      // created, otherwise the items card. That card is stretched to the full width.
      if (tabControlDokument.TabPages["Treść prawidłowa"] != null)
      {
        LastTabControl.TabPages.Add(tabControlDokument.TabPages["Treść prawidłowa"]);
        LastTabControl.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        LastTabControl.Width = ClientSize.Width - 16;
      }
      if (tabControlPlatnosc != null)
      {
        // The summary card takes the right column beside the payment card, or the whole items
        // width when there is no payment card.
        AddTabControl(szerokoscLewa + 12, wysokoscLewa + wysokoscPrawa + 24, szerokoscPrawa, wysokoscDolnaKartki);
      }
      else
      {
        AddTabControl(tabControlPozycje.Left, wysokoscLewa + wysokoscPrawa + 24, tabControlPozycje.Width, wysokoscDolnaKartki);
      }
      if (tabControlDokument.TabPages["Zestawienie VAT"] != null)
      {
        LastTabControl.TabPages.Add(tabControlDokument.TabPages["Zestawienie VAT"]);
      }
      if (tabControlDokument.TabPages["Zestawienie VAT [zł]"] != null)
      {
        LastTabControl.TabPages.Add(tabControlDokument.TabPages["Zestawienie VAT [zł]"]);
      }
      if (tabControlDokument.TabPages["FPPRS"] != null)
      {
        LastTabControl.TabPages.Add(tabControlDokument.TabPages["FPPRS"]);
      }
      if (tabControlDokument.TabPages["Podsumowanie"] != null)
      {
        LastTabControl.TabPages.Add(tabControlDokument.TabPages["Podsumowanie"]);
      }
      if (tabControlDokument.TabPages["Uwagi"] != null)
      {
        LastTabControl.TabPages.Add(tabControlDokument.TabPages["Uwagi"]);
      }
      if (tabControlDokument.TabPages["Notatki"] != null)
      {
        LastTabControl.TabPages.Add(tabControlDokument.TabPages["Notatki"]);
      }
      // The summary card collects whichever of these pages exist, in this order.
      tabControlPodsumowanie = LastTabControl;
      tabControlPodsumowanie.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      #endregion
      #region [Przycisk wyboru uwag]
      var textBoxUWAGI = GetControl("UWAGI", typeof(TextBox)) as TextBox;
      if (tabControlPodsumowanie.TabPages["Uwagi"] != null)
      {
        LastParentControl = tabControlPodsumowanie.TabPages["Uwagi"];
        // The button sits at the right edge of the page, and its height covers the bottom rows
        // minus two plus one text box. The remarks box below is narrowed so it does not overlap.
        AddSpeedButton(LastParentControl.Width - Schemas.Scale(szerokoscButtona + 5), MarginTop,
            Schemas.Scale(szerokoscButtona), (ileInformacjiNaKartceDolenej - 2) * Space + TextBoxHeight + 1,
            "\nWybierz z listy", "", UwagiClick);
        LastButton.Image = Schemas.Image("information.png", 48, 48);
        LastButton.TextImageRelation = TextImageRelation.ImageAboveText;
        LastButton.ImageAlign = ContentAlignment.MiddleCenter;
        LastButton.Name = "Button_UWAGI";
        LastButton.Font = new Font("Segoe UI", 9f);
        LastButton.TextAlign = ContentAlignment.MiddleCenter;
        LastButton.FlatStyle = FlatStyle.Flat;
        textBoxUWAGI.Width = LastParentControl.Width - Schemas.Scale(szerokoscButtona + 5) - 2 * MarginTop;
      }
      #endregion
      #region [Przyciski NIP]
      // The party-pick button is sized from the top-row count in the same way as the remarks
      // button.
      if (tabControlKontrahent != null)
      {
        // The party-pick button goes on the buyer page, falling back to the configured seller page,
        // "Sprzedawca" and then "Dostawca". One of these pages must exist.
        LastParentControl = tabControlKontrahent.TabPages[oznaczenieNabywcy];
        if (LastParentControl == null)
        {
          LastParentControl = tabControlKontrahent.TabPages[oznaczenieSprzedawcy];
        }
        if (LastParentControl == null)
        {
          LastParentControl = tabControlKontrahent.TabPages["Sprzedawca"];
        }
        if (LastParentControl == null)
        {
          LastParentControl = tabControlKontrahent.TabPages["Dostawca"];
        }
        AddSpeedButton(LastParentControl.Width - Schemas.Scale(szerokoscButtona + 5), MarginTop,
            Schemas.Scale(szerokoscButtona), (ileInformacjiNaKartceLewej - 2) * Space + TextBoxHeight + 1,
            "\nWybierz z listy", "", KontrahentClick);
        LastButton.Image = Schemas.Image("kontrahenci.png", 48, 48);
        LastButton.TextImageRelation = TextImageRelation.ImageAboveText;
        LastButton.ImageAlign = ContentAlignment.MiddleCenter;
        LastButton.Name = "Button_ID_PLATNIK";
        LastButton.Font = new Font("Segoe UI", 9f);
        LastButton.TextAlign = ContentAlignment.MiddleCenter;
        LastButton.FlatStyle = FlatStyle.Flat;
        var textBoxPLATNIK_PESEL = GetControl("PLATNIK_PESEL", null) as TextBox;
        var labelPLATNIK_PESEL = GetControl("Label_PLATNIK_PESEL", null) as Label;
        var textBoxPLATNIK_NIP = GetControl("PLATNIK_NIP", null) as TextBox;
        var labelPLATNIK_NIP = GetControl("Label_PLATNIK_NIP", null) as Label;
        var textBoxPLATNIK_NAZWA = GetControl("PLATNIK_NAZWA", null) as TextBox;
        var labelPLATNIK_NAZWA = GetControl("Label_PLATNIK_NAZWA", null) as Label;
        // The name box is made two rows high and moved up to PESEL's row. PESEL is moved onto
        // NIP's row, so NIP and PESEL overlap and are switched by z-order.
        textBoxPLATNIK_NAZWA.Multiline = true;
        textBoxPLATNIK_NAZWA.Top = textBoxPLATNIK_PESEL.Top;
        textBoxPLATNIK_NAZWA.Height = Space + textBoxPLATNIK_NIP.Height;
        labelPLATNIK_NAZWA.Top = labelPLATNIK_PESEL.Top;
        textBoxPLATNIK_PESEL.Top = textBoxPLATNIK_NIP.Top;
        labelPLATNIK_PESEL.Top = labelPLATNIK_NIP.Top;
        // przełącznik PESEL / NIP
        AddSpeedButton(textBoxPLATNIK_NIP.Left + textBoxPLATNIK_NIP.Width - ButtonWidth + 19, textBoxPLATNIK_NIP.Top,
            ButtonWidth, textBoxPLATNIK_NIP.Height, "", "nippesel.png", NIPPESELClick);
        // The name identifies the button for MoveControl in the resize handler.
        LastButton.Name = "Button_NIPPESEL";
      }
      #endregion
      #region [Przyciski NIP odbiorcy/nabywcy]
      if (tabControlKontrahent != null)
      {
        // The recipient page gets its own pick button only when that page exists.
        LastParentControl = tabControlKontrahent.TabPages[oznaczenieOdbiorcy];
        if (LastParentControl != null)
        {
          AddSpeedButton(LastParentControl.Width - Schemas.Scale(szerokoscButtona + 5), MarginTop,
              Schemas.Scale(szerokoscButtona), (ileInformacjiNaKartceLewej - 2) * Space + TextBoxHeight + 1,
              "\nWybierz z listy", "", AdresatClick);
          LastButton.Image = Schemas.Image("kontrahenci.png", 48, 48);
          LastButton.TextImageRelation = TextImageRelation.ImageAboveText;
          LastButton.ImageAlign = ContentAlignment.MiddleCenter;
          LastButton.Name = "Button_ID_ADRESAT";
          LastButton.Font = new Font("Segoe UI", 9f);
          LastButton.TextAlign = ContentAlignment.MiddleCenter;
          LastButton.FlatStyle = FlatStyle.Flat;
        }
      }
      #endregion
      #region [Ustawienie odpowiedniego rozmiaru prawej kartki]
      var bottomCounter = 0;
      // Every button on the items card's pages is moved to the bottom of its page, MarginTop above
      // the edge.
      foreach (TabPage page in tabDlaAnchor.TabPages)
      {
        foreach (Control control in page.Controls)
        {
          if (control is Button)
          {
            bottomCounter = control.Top - (page.Height - control.Height - MarginTop);
            control.Top = page.Height - control.Height - MarginTop;
          }
        }
      }
      bottomCounter += MarginTop / 2;
      // On both VAT summary pages the buttons are disabled and hidden, and each grid fills the
      // page between the top and bottom margins.
      if (tabControlPodsumowanie.TabPages["Zestawienie VAT"] != null)
      {
        foreach (Control control in tabControlPodsumowanie.TabPages["Zestawienie VAT"].Controls)
        {
          if (control is Button)
          {
            control.Enabled = false;
            control.Visible = false;
          }
          else if (control is DataGridView)
          {
            control.Top = MarginTop;
            control.Height = control.Parent.Height - MarginBottom - MarginTop;
          }
        }
      }
      if (tabControlPodsumowanie.TabPages["Zestawienie VAT [zł]"] != null)
      {
        foreach (Control control in tabControlPodsumowanie.TabPages["Zestawienie VAT [zł]"].Controls)
        {
          if (control is Button)
          {
            control.Enabled = false;
            control.Visible = false;
          }
          else if (control is DataGridView)
          {
            control.Top = MarginTop;
            control.Height = control.Parent.Height - MarginBottom - MarginTop;
          }
        }
      }
      #endregion
    }

    /// <summary>
    /// Dopasowuje <see cref="DataGridView"/> do <see cref="EditorDokument"/>.
    /// </summary>
    void WyrownajKolumny()
    {
      // Nothing is done until a manager for the items grid exists.
      if (dataGridViewManagerPozycje == null)
      {
        return;
      }
      var szerokoscKolumn = 0;
      // Sums the widths of visible columns other than NAZWA.
      foreach (DataGridViewColumn column in dataGridViewManagerPozycje.DataGridView.Columns)
      {
        if (column.Visible)
          if (column.DataPropertyName != "NAZWA")
            szerokoscKolumn += column.Width;
      }
      // NAZWA takes the remaining grid width minus a scaled 25 px, but never less than a scaled
      // 250. Example at unit scale: grid 900 and other columns 500 gives 375; other columns 700
      // gives 250.
      var szerokoscNazwy = dataGridViewManagerPozycje.DataGridView.Width - szerokoscKolumn - Schemas.Scale(25);
      if (szerokoscNazwy > Schemas.Scale(250))
      {
        dataGridViewManagerPozycje.DataGridView.Columns["NAZWA"].Width = szerokoscNazwy;
      }
      else
      {
        dataGridViewManagerPozycje.DataGridView.Columns["NAZWA"].Width = Schemas.Scale(250);
      }
    }

    /// <summary>
    /// Ukrywa opcje z ToolStrip <see cref="DataGridView"/>.
    /// </summary>
    void WylaczOpcje()
    {
      // Nothing is hidden until a manager for the items grid exists.
      if (dataGridViewManagerPozycje == null)
      {
        return;
      }
      // Only the first context-menu item with the text "Opcje" is hidden.
      foreach (ToolStripItem item in dataGridViewManagerPozycje.DataGridView.ContextMenuStrip.Items)
      {
        if (item.Text == "Opcje")
        {
          item.Visible = false;
          break;
        }
      }
      // Buttons next to the grid are matched by their Text, and those with the listed texts are
      // hidden.
      foreach (Control item in dataGridViewManagerPozycje.DataGridView.Parent.Controls)
      {
        if (item is Button)
        {
          Button button = item as Button;
          if (button.Text == "WYLICZANIE"
              || button.Text == "CZYNNY_PODATNIK"
              || button.Text == "USTAW_RABAT"
              || button.Text == "POPRAW_WARTOSCI"
              || button.Text == "HISTORIA_OBROTOW"
              || button.Text == "HISTORIA_DOSTAW"
              || button.Text == "DOKUMENTY_KONTRAHENTA")
            button.Visible = false;
        }
      }
    }

    /// <summary>
    /// Wyrównuje sumy dokumentu.
    /// </summary>
    void WyrownajSume(string kolumna, int polozenie, int rozmiar)
    {
      // The search includes child controls, so the total is found inside any card. Only the first
      // match is used.
      var kontrolki = Controls.Find(kolumna, true);
      if (kontrolki.Length != 0)
      {
        var suma = kontrolki[0] as TextBox;
        // The value fills the right third of the given span. Example: position 10 and size 300
        // gives width 100 and left 210.
        suma.Width = rozmiar / 3;
        suma.Left = polozenie + rozmiar - suma.Width;
        suma.TextAlign = HorizontalAlignment.Right;
        suma.BorderStyle = BorderStyle.None;
        suma.BackColor = BackColor;
        suma.ReadOnly = true;
        suma.Font = new Font(Font.FontFamily, Font.Size, FontStyle.Bold);
        // Removing "_PLN" aligns a base-currency total with the row of its transaction-currency
        // counterpart, so both columns line up.
        suma.Top = GetControl(kolumna.Replace("_PLN", ""), null).Top;
      }
      kontrolki = Controls.Find("Label_" + kolumna, true);
      if (kontrolki.Length != 0)
      {
        var label = kontrolki[0] as Label;
        // The label starts at the span's left edge, on the same row as its value.
        label.Left = polozenie;
        label.TextAlign = ContentAlignment.MiddleLeft;
        label.Top = GetControl(kolumna.Replace("_PLN", ""), null).Top;
        label.AutoSize = true;
      }
    }

    /// <summary>
    /// Pozycjonowania kontrolek na zmianę wielkości formatki.
    /// </summary>
    private void FormEditorDokumentResize(object sender, EventArgs e)
    {
      // przeliczenia zmiennych
      var szerokoscLewa = (int)(ClientSize.Width * ProporcjeSekcji - 10);
      // These widths are recomputed from the current client size in the same way as in
      // RozdzielZakladki, so the cards and fields stay in step.
      var szerokoscPrawa = (int)(ClientSize.Width * (1 - ProporcjeSekcji) - 10);
      var szerokoscPodzialSekcjiLewej = (int)(szerokoscLewa * PodzialSekcjiLewej);
      var szerokoscPodzialSekcjiPrawej = (int)(szerokoscPrawa * PodzialSekcjiPrawej);
      // Example with left width 434 and MarginTop 10: split (int)(434/3) = 144 and width
      // (int)(434*2/3-10-10) = 279.
      var polozenieLabelEdit = (int)(szerokoscLewa * (1 - PodzialSekcjiLewej) - 10 - MarginTop);
      // Right-side fields also leave room for the scaled pick button on their right.
      var polozenieLabelEditPrawej = (int)(szerokoscPrawa * (1 - PodzialSekcjiPrawej) - 10 - MarginTop) -
                                        Schemas.Scale(szerokoscButtona + 5);
      if (tabControlDokument != null)
      {
        tabControlDokument.Width = szerokoscLewa;
      }
      // For documents other than a receipt, the payment card follows the left column's width.
      if (tabControlPlatnosc != null && EditorDokument["ID_DOKUMENT"].AsLong!=Dokument.DokumentSprzedazParagon)
      {
        tabControlPlatnosc.Width = szerokoscLewa;
      }
      else if (tabControlDokument != null && 
               EditorDokument["ID_DOKUMENT"].AsLong == Dokument.DokumentSprzedazParagon)
      {
        // For a receipt, the items card and the payment card share the space below the top card
        // equally, with the payment card 10 px below the items card.
        int wysokoscPola =
            (ClientSize.Height - tabControlDokument.Height - ButtonsHeight - 40) / 2;
        tabControlPozycje.Height = wysokoscPola;
        if (tabControlPlatnosc != null)
        {
          tabControlPlatnosc.Height = wysokoscPola;
          tabControlPlatnosc.Top = tabControlPozycje.Top + tabControlPozycje.Height + 10;
        }
      }
      if (tabControlKontrahent != null)
      {
        tabControlKontrahent.Left = szerokoscLewa + 12;
        tabControlKontrahent.Width = szerokoscPrawa;
      }
      // The summary card is moved into the right column only when a payment card occupies the
      // left.
      if (tabControlPodsumowanie != null && tabControlPlatnosc != null)
      {
        tabControlPodsumowanie.Left = szerokoscLewa + 12;
        tabControlPodsumowanie.Width = szerokoscPrawa;
      }
      // pozycjonowanie lewej kartki
      MoveControl("NUMER", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("NUMER_DODATKOWY", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("DATA_WYSTAWIENIA", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("DATA_SPRZEDAZY", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("MIEJSCE_WYSTAWIENIA", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("POWOD_KOREKTY", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("OSOBA_WYSTAWIAJACA", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("NUMER_KOREKTY", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("DATA_KOREKTY", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("DATA_SPRZEDAZY_KOREKTY", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("WPLATA", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("WPLATA_PLN", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("DNI_TERMIN", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("DATA_TERMIN", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("PLATNOSC_IDENTYFIKATOR", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("ZAPLACONO", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("KONTO", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("SPLIT_PAYMENT", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("ZALICZKA", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("ZALICZKA_PLN", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("DATA_ZALICZKI", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("WALUTA_IDENTYFIKATOR", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("WALUTA_KURS", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("WALUTA_DATA", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("WALUTA_TABELA", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("KONTO_WALUTOWE", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("PLN_NA_WALUTOWYCH", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("WALUTA_KURS_KOREKTA", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("WALUTA_DATA_KOREKTA", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      MoveControl("WALUTA_TABELA_KOREKTA", szerokoscPodzialSekcjiLewej, polozenieLabelEdit);
      // pozycjonowanie prawej kartki
      MoveControl("PLATNIK_PESEL", szerokoscPodzialSekcjiPrawej, polozenieLabelEditPrawej - ButtonWidth - 4);
      MoveControl("PLATNIK_NIP", szerokoscPodzialSekcjiPrawej, polozenieLabelEditPrawej - ButtonWidth - 4);
      MoveControl("PLATNIK_NAZWA", szerokoscPodzialSekcjiPrawej, polozenieLabelEditPrawej);
      MoveControl("PLATNIK_ADRES", szerokoscPodzialSekcjiPrawej, polozenieLabelEditPrawej);
      // The postal code gets a fixed scaled 50. The town starts a scaled 55 further right and is
      // 55 narrower, so the pair fills the same span as one full field.
      MoveControl("PLATNIK_KOD", szerokoscPodzialSekcjiPrawej, Schemas.Scale(50));
      MoveControl("PLATNIK_MIEJSCOWOSC", szerokoscPodzialSekcjiPrawej + Schemas.Scale(55), polozenieLabelEditPrawej - Schemas.Scale(55));
      MoveControl("PLATNIK_KRAJ", szerokoscPodzialSekcjiPrawej, polozenieLabelEditPrawej);
      MoveControl("Button_ID_PLATNIK", szerokoscPodzialSekcjiPrawej + polozenieLabelEditPrawej + 8, Schemas.Scale(75));
      MoveControl("Button_NIPPESEL", szerokoscPodzialSekcjiPrawej + polozenieLabelEditPrawej - ButtonWidth, ButtonWidth);
      MoveControl("ADRESAT_NAZWA", szerokoscPodzialSekcjiPrawej, polozenieLabelEditPrawej);
      MoveControl("ADRESAT_ADRES", szerokoscPodzialSekcjiPrawej, polozenieLabelEditPrawej);
      MoveControl("ADRESAT_KOD", szerokoscPodzialSekcjiPrawej, Schemas.Scale(50));
      MoveControl("ADRESAT_MIEJSCOWOSC", szerokoscPodzialSekcjiPrawej + Schemas.Scale(55), polozenieLabelEditPrawej - Schemas.Scale(55));
      MoveControl("ADRESAT_KRAJ", szerokoscPodzialSekcjiPrawej, polozenieLabelEditPrawej);
      MoveControl("ADRESAT_EMAIL", szerokoscPodzialSekcjiPrawej, polozenieLabelEditPrawej);
      MoveControl("OSOBA_ODBIERAJACA", szerokoscPodzialSekcjiPrawej, polozenieLabelEditPrawej);
      // Without a currency there is a single column of totals: the right column's width beside a
      // payment card, or both columns' widths otherwise.
      if (!Dokument.Walutowy(EditorDokument["ID_DOKUMENT"].AsLong))
      {
        int szerokoscSumy;
        if (tabControlPlatnosc != null)
        {
          szerokoscSumy = szerokoscPrawa - 3 * MarginTop;
        }
        else
        {
          szerokoscSumy = szerokoscLewa + szerokoscPrawa - 3 * MarginTop;
        }
        WyrownajSume("SUMA_NETTO", MarginTop, szerokoscSumy);
        WyrownajSume("SUMA_VAT", MarginTop, szerokoscSumy);
        WyrownajSume("SUMA_BRUTTO", MarginTop, szerokoscSumy);
        WyrownajSume("POTRACENIE", MarginTop, szerokoscSumy);
        WyrownajSume("DO_ZAPLATY", MarginTop, szerokoscSumy);
      }
      else
      {
        // For a currency document there are two blocks of totals, each 3/7 of the right width
        // minus two margins. Base currency starts at MarginTop and transaction currency at 4/7.
        // Example: right width 555 and MarginTop 10 gives blocks 217 wide, with the second
        // starting at 317.
        int szerokoscSumy = szerokoscPrawa * 3 / 7 - 2 * MarginTop;
        // waluta podstawowa
        int polozenieSumyDoZaplaty = MarginTop;
        int polozenieSumyDoZInfo = szerokoscPrawa * 4 / 7;
        WyrownajSume("SUMA_NETTO_PLN", polozenieSumyDoZaplaty, szerokoscSumy);
        WyrownajSume("SUMA_VAT_PLN", polozenieSumyDoZaplaty, szerokoscSumy);
        WyrownajSume("SUMA_BRUTTO_PLN", polozenieSumyDoZaplaty, szerokoscSumy);
        WyrownajSume("DO_ZAPLATY_PLN", polozenieSumyDoZaplaty, szerokoscSumy);
        // waluta transakcji
        WyrownajSume("SUMA_NETTO", polozenieSumyDoZInfo, szerokoscSumy);
        WyrownajSume("SUMA_VAT", polozenieSumyDoZInfo, szerokoscSumy);
        WyrownajSume("SUMA_BRUTTO", polozenieSumyDoZInfo, szerokoscSumy);
        WyrownajSume("DO_ZAPLATY", polozenieSumyDoZInfo, szerokoscSumy);
      }

      MoveControl("Button_ID_ADRESAT", szerokoscPodzialSekcjiPrawej + polozenieLabelEditPrawej + 8, Schemas.Scale(75));
      // The remarks button follows the right column when a payment card exists, otherwise the
      // right edge of the full-width card.
      if (tabControlPlatnosc != null)
      {
        MoveControl("Button_UWAGI", szerokoscPodzialSekcjiPrawej + polozenieLabelEditPrawej + 8, Schemas.Scale(75));
      }
      else
      {
        MoveControl("Button_UWAGI", szerokoscLewa + szerokoscPrawa - Schemas.Scale(szerokoscButtona) - 2 * MarginTop + 8, Schemas.Scale(75));
      }
      // After the first activation, every resize also refits the name column.
      if (!pierwszy)
      {
        WyrownajKolumny();
      }
    }

    /// <summary>
    /// Pobiera dane kontrahenta.
    /// </summary>
    private void KontrahentClick(object sender, EventArgs e)
    {
      // The party id is replaced only when the dialog is confirmed and a row is selected.
      var browserCrm = FormController.ShowDictionary(typeof(BrowserKontrahenci)) as FormBrowser;
      if ((browserCrm.DialogResult == DialogResult.OK) && (browserCrm.Browser.Row != null))
      {
        // The field is cleared before the new id is assigned, then all fields are refreshed from
        // it.
        Editor["ID_KONTRAHENT"].Clear();
        Editor["ID_KONTRAHENT"].Value = browserCrm.Browser.Row["ID_KONTRAHENT"];
        RefreshFields();
        // The newly chosen party may have only NIP or only PESEL filled, so the visible one is
        // chosen again.
        WybierzNIPlubPESEL();
      }
    }

    /// <summary>
    /// Pobiera dane odbiorcy/nabywcy.
    /// </summary>
    private void AdresatClick(object sender, EventArgs e)
    {
      var browserCrm = FormController.ShowDictionary(typeof(BrowserKontrahenci)) as FormBrowser;
      if ((browserCrm.DialogResult == DialogResult.OK) && (browserCrm.Browser.Row != null))
      {
        Editor["ID_ADRESAT"].Clear();
        // The recipient gets the chosen row's ID_KONTRAHENT. NIP/PESEL is not touched, because
        // those fields belong to the payer.
        Editor["ID_ADRESAT"].Value = browserCrm.Browser.Row["ID_KONTRAHENT"];
        RefreshFields();
      }
    }

    /// <summary>
    /// Wyświetla z przodu formatki pole NIP.
    /// </summary>
    private void PokazNIP()
    {
      GetControl("PLATNIK_NIP", null).BringToFront();
      GetControl("Label_PLATNIK_NIP", null).BringToFront();
      // The flag records which box is on top, so the toggle button knows what to switch to.
      widocznyPESEL = false;
    }

    /// <summary>
    /// Wyświetla z przodu formatki pole PESEL.
    /// </summary>
    private void PokazPESEL()
    {
      GetControl("PLATNIK_PESEL", null).BringToFront();
      GetControl("Label_PLATNIK_PESEL", null).BringToFront();
      widocznyPESEL = true;
    }

    /// <summary>
    /// Na zmianę, wyświetla z przodu formatki pole NIP lub PESEL.
    /// </summary>
    private void WybierzNIPlubPESEL()
    {
      // A box is brought forward only when exactly one of the two values is filled. When both or
      // neither are filled, the current order is kept.
      if (Editor["PLATNIK_PESEL"].AsString.Length > 0 && Editor["PLATNIK_NIP"].AsString.Length == 0)
      {
        PokazPESEL();
      }
      else if (Editor["PLATNIK_PESEL"].AsString.Length == 0 && Editor["PLATNIK_NIP"].AsString.Length > 0)
      {
        PokazNIP();
      }
    }

    /// <summary>
    /// Pokazuje NIP lub PESEL zależnie od naciśnięcia przycisku.
    /// </summary>
    private void NIPPESELClick(object sender, EventArgs e)
    {
      // Each click swaps the box in front, based on the flag set by PokazNIP or PokazPESEL.
      if (widocznyPESEL == true)
      {
        PokazNIP();
      }
      else
      {
        PokazPESEL();
      }
    }

    /// <summary>
    /// Pobiera treść uwag z listy.
    /// </summary>
    private void UwagiClick(object sender, EventArgs e)
    {
      var brwUwagi = FormController.ShowDictionary(typeof(BrowserUwagi)) as FormBrowser;
      // The remark text replaces UWAGI only when the dialog is confirmed and a row is selected.
      if ((brwUwagi.DialogResult == DialogResult.OK) && (brwUwagi.Browser.Row != null))
      {
        Editor["UWAGI"].Value = brwUwagi.Browser.Row["TRESC"];
        RefreshFields();
      }
    }
    #endregion

    #region [Aspekty formatki]

    /// <summary>
    /// Zapytuje użytkownika o dodanie nowego kontrahenta.
    /// </summary>
    protected override bool Post()
    {
      // The result of base.Post is returned unchanged. The question about saving the party is
      // asked only after a successful post, and only when EditorDokument.KontrahentDoZapisu
      // returns true.
      var sukces = base.Post();
      if (sukces && EditorDokument.KontrahentDoZapisu())
      {
        var czyDodawanieKontrahenta = Controller.QuestionYesNo(
            "Czy chcesz zapisać kontrahenta do bazy kontrahentów, aby w przyszłości nie było konieczności wpisywania wszystkich jego danych?");
        if (czyDodawanieKontrahenta) EditorDokument.ZapiszKontrahenta();
      }
      return sukces;
    }

    /// <summary>
    /// Obsługuje zdarzenia po zamknięciu formatki.
    /// </summary>
    private void FormHandleDestroyed(object sender, EventArgs e)
    {
      // logika drukowania podglądu faktury
      if (Editor.OwnerView is BrowserDokumenty)
      {
        // The owning document browser is reopened and then set to the edited record's id.
        Editor.OwnerView.Open();
        Editor.OwnerView.Id = Editor.Id;
      }
      // Printing and fiscalisation happen only when the editor has ended in Browse mode.
      if (Editor.EditorMode == EditorMode.Browse)
      {
        // A receipt goes only to the fiscal printer when the fiscal printer is enabled. The return
        // skips the print preview and the later fiscalisation proposal.
        if (Settings.ReadBool("DrukarkaFiskalna", "Obsluga", false)
            && Dokument.Paragon(Editor["ID_DOKUMENT"].AsLong))
        {
          var wydrukFiskalny = new WydrukFiskalny();
          wydrukFiskalny.Fiskalizuj(Editor.Id);
          return;
        }


        // The print job holds just the edited document's row and uses the report name from the
        // settings.
        var printItem =
            new PrintItem(Settings.ReadString("Wydruk", "Nazwa", ""), typeof(WydrukDokument), false);
        var rows = new Collection<DataRow>();
        printItem.Rows = rows;
        rows.Add(Editor.DataRow);
        // The print window opens when the configuration asks for it after saving.
        if (Settings.ReadBool("Wydruk", "AutomatyczniePoZapisie", true))
          new FormPrint(printItem).Open();
        // Fiscalisation after printing needs the fiscal printer enabled, the proposal setting on,
        // and a document type that is subject to fiscalisation.
        if (Settings.ReadBool("DrukarkaFiskalna", "Obsluga", false)
            && Settings.ReadBool("Dokumenty", "ProponujFiskalizacje", false)
            && Dokument.PodlegaFiskalizacji(Editor["ID_DOKUMENT"].AsLong))
        {
          var wydrukFiskalny = new WydrukFiskalny();
          wydrukFiskalny.Fiskalizuj(Editor.Id);
        }
      }
    }
    #endregion

    #region [Pomocnicze]
    /// <summary>
    /// Oblicza ilość kolumn <see cref="ViewManager.Columns"/>.
    /// </summary>
    private int ObliczIloscKolumn()
    {
      // Counts visible columns by casting each managed column to DataGridViewColumn.
      // PozycjeDataChange compares this count against the one it stored.
      int ilosc = 0;
      foreach (var column in dataGridViewManagerPozycje.Columns)
      {
        if (((DataGridViewColumn)column).Visible)
        {
          ilosc++;
        }
      }
      return ilosc;
    }
    #endregion
  }
}
