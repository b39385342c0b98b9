/*
 * Builds the window for editing a document: the four derived forms only replace the editor object,
 * while the base form splits the single tab control produced by the framework into separate
 * panels. These are the document data at top left, the contractor sections at top right, the
 * positions grid across the middle, payment and currency at bottom left, and remarks at bottom
 * right. The constructor wires the handlers. CreateForm calls the base first and then
 * RozdzielZakladki, which moves the pages, adds the "pick from list" buttons and fixes panel
 * heights from field counts. The resize handler re-spreads widths and field positions. Activation
 * also realigns the grid columns. PLATNIK_NIP and PLATNIK_PESEL share one slot, and widocznyPESEL
 * tracks which one is in front. After a save, the form offers to store a new contractor, and
 * closing it in Realize mode refreshes the owner list and can open the printout.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;

namespace TalroVia.Rachunek.WinForms
{
    #region FormEditorDokumentKoryguj

    /// <summary>
    /// Reprezentuje formularz edycji dokumentu do korygowania.
    /// </summary>
    public class FormEditorDokumentKoryguj : FormEditorDokument
    {
        /// <summary>
        /// Tworzy obiekt klasy FormEditorDokumentKoryguj.
        /// </summary>
        public FormEditorDokumentKoryguj()
            : base()
        {
            // The base constructor has already assigned an EditorDokument; this assignment
            // replaces it, so the form uses the correction editor instead.
            this.Editor = new EditorDokumentKoryguj();
        }
    }

    #endregion

    #region FormEditorDokumentRealizuj

    /// <summary>
    /// Reprezentuje formularz edycji dokumentu do realizacji.
    /// </summary>
    public class FormEditorDokumentRealizuj : FormEditorDokument
    {
        /// <summary>
        /// Tworzy obiekt klasy FormEditorDokumentRealizuj.
        /// </summary>
        public FormEditorDokumentRealizuj()
            : base()
        {
            // Replaces the EditorDokument set by the base constructor with the realization editor.
            this.Editor = new EditorDokumentRealizuj();
        }
    }

    #endregion

    #region FormEditorDokumentKontrahent

    /// <summary>
    /// Reprezentuje formularz edycji dokumentu kontrahenta.
    /// </summary>
    public class FormEditorDokumentKontrahent : FormEditorDokument
    {
        /// <summary>
        /// Tworzy obiekt klasy FormEditorDokumentKontrahent.
        /// </summary>
        public FormEditorDokumentKontrahent()
            : base()
        {
            // Replaces the EditorDokument set by the base constructor with the contractor-document
            // editor.
            this.Editor = new EditorDokumentKontrahent();
        }
    }

    #endregion

    #region FormEditorDokumentKartoteka

    /// <summary>
    /// Reprezentuje formularz edycji dokumentu do zaksięgowania.
    /// </summary>
    public class FormEditorDokumentKartoteka : FormEditorDokument
    {
        /// <summary>
        /// Tworzy obiekt klasy FormEditorDokumentKartoteka.
        /// </summary>
        public FormEditorDokumentKartoteka()
            : base()
        {
            // Replaces the EditorDokument set by the base constructor with the catalogue-document
            // editor.
            this.Editor = new EditorDokumentKartoteka();
        }
    }

    #endregion

    #region FormEditorDokument

    /// <summary>
    /// Reprezentuje klasę-bazę do generowania formularzy 
    /// służących do modyfikowania zawartości folderów dokumentów.
    /// </summary>
    public class FormEditorDokument : Galnevex.WinForms.FormEditor
    {
        #region Metody i pola prywatne

        /// <summary>
        /// Okna dokumentu.
        /// </summary>
        System.Windows.Forms.TabControl tabControlDokument;

        /// <summary>
        /// Okna kontrahentów.
        /// </summary>
        System.Windows.Forms.TabControl tabControlKontrahent;

        /// <summary>
        /// Okna informacji o płatności i walucie.
        /// </summary>
        System.Windows.Forms.TabControl tabControlPlatnosc;

        /// <summary>
        /// Okna dodatkowych informacji (np. uwag).
        /// </summary>
        System.Windows.Forms.TabControl tabControlUwagi;

        #endregion

        #region Stałe prywatne

        /// <summary>
        /// Określa proporcje okna.
        /// </summary>
        private const double ProporcjeSekcji = 0.44f;

        /// <summary>
        /// Określa proporcje okna.
        /// </summary>
        private const double PodzialSekcjiLewej = 1.0f / 3.0f;

        /// <summary>
        /// Określa proporcje okna.
        /// </summary>
        private const double PodzialSekcjiPrawej = 1.0f / 3.0f;

        /// <summary>
        /// Szerokość przycisków.
        /// </summary>
        private const int szerokoscButtona = 75; // [px]

        #endregion

        /// <summary>
        /// Flaga określająca, czy widoczny jest PESEL płatnika.
        /// </summary>
        bool widocznyPESEL;

        /// <summary>
        /// Tworzy obiekt klasy FormEditorDokument.
        /// </summary>
        public FormEditorDokument()
        {
            // This is the default editor; derived forms overwrite it after this constructor
            // returns.
            this.Editor = new EditorDokument();
            this.MarginTop = Schemas.Scale(10);
            this.MarginBottom = Schemas.Scale(10);
            // Row pitch is one text box height plus a scaled 5 px gap; RozdzielZakladki multiplies
            // field counts by it to get panel heights.
            this.Space = this.TextBoxHeight + Schemas.Scale(5);

            // A sizable border lets the user resize the window, which drives the layout handler
            // below.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

            // When the window handle goes away, this handler refreshes the owning document list
            // and may open the printout, but only in Realize mode.
            this.HandleDestroyed += new System.EventHandler(FormHandleDestroyed);
            // Resize and ClientSizeChanged go to the same handler; it only sets positions and
            // widths from ClientSize, so running it twice gives the same layout.
            this.Resize += new System.EventHandler(FormEditorDokumentResize);
            this.ClientSizeChanged += new System.EventHandler(FormEditorDokumentResize);

            // umożliwienie maksymalizacji formuarza.
            this.MaximizeBox = true;
        }

        /// <summary>
        /// Tworzy formularz.
        /// </summary>
        protected override void CreateForm()
        {
            // The base call must come first: it builds LastTabControl with one page per editor
            // section, and RozdzielZakladki then moves those pages out.
            base.CreateForm();

            // Keeps the window from shrinking below the same scaled 850 x 680 that serve as
            // defaults for the saved size.
            this.MinimumSize = new Size(Schemas.Scale(850), Schemas.Scale(680));
            // The saved size is stored per form Name and scaled here; the 850 and 680 defaults
            // apply when nothing is saved yet. Setting Width already raises Resize, before any
            // panel fields exist.
            this.Width = Galnevex.WinForms.Schemas.Scale(Settings.ReadInt(this.Name, "Width", 850));
            this.Height = Galnevex.WinForms.Schemas.Scale(Settings.ReadInt(this.Name, "Height", 680));

            // This must run after the size is set, because it reads ClientSize to compute section
            // widths and the height left for the positions grid.
            this.RozdzielZakladki();

            // dopasowanie kolumny nazwy towaru lub usługi.
            DataGridViewManager positionManager = this.GetDataGridViewManager("BrowserPozycje", 0);
            // Each data change in the positions grid re-fits the NAZWA column to the remaining
            // width.
            positionManager.ViewManagerDataChange += new Galnevex.WinForms.ViewManagerDataChange(this.PozycjeDataChange);

            // create context menu
            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            // Each item is created with a shortcut string and then hidden, so none of them shows
            // when the menu opens.
            this.AddToolStripMenuItem(contextMenuStrip, "Dodaj..", "insert.png", new System.EventHandler(positionManager.InsertClick), "Control,N").Visible = false;
            this.AddToolStripMenuItem(contextMenuStrip, "Wybierz kontrahenta...", "kontrahenci.png", new System.EventHandler(this.KontrahentClick), "Control,K").Visible = false;
            this.AddToolStripMenuItem(contextMenuStrip, "Podsumowanie wartości...", "calculator.png", new System.EventHandler(positionManager.ViewSummaryClick), "Control,U").Visible = false;


            this.ContextMenuStrip = contextMenuStrip;
        }

        /// <summary>
        /// Event zachodzący po załadowaniu okna.
        /// </summary>
        /// <param name="sender">Obiekt zgłaszający zdarzenie.</param>
        /// <param name="e">Parametr zdarzenia.</param>
        protected override void FormLoad(object sender, System.EventArgs e)
        {
            // The size is saved around base.FormLoad and reapplied afterwards, so the form keeps
            // the size chosen in CreateForm whatever the base load does to it.
            int h = this.Height;
            int w = this.Width;

            base.FormLoad(sender, e);
            this.Height = h;
            this.Width = w;

            // Field values are available after the base load, so the NIP/PESEL choice reflects the
            // loaded contractor.
            this.WybierzNIPlubPESEL();
        }

        /// <summary>
        /// Event zachodzący po aktywaji okna.
        /// </summary>
        /// <param name="sender">Obiekt zgłaszający zdarzenie.</param>
        /// <param name="e">Parametr zdarzenia.</param>
        protected override void FormActivated(object sender, System.EventArgs e)
        {
            base.FormActivated(sender, e);

            // The NAZWA column and field positions are recomputed on every activation, not only on
            // resize, so the first display is laid out too.
            this.WyrownajKolumny();
            FormEditorDokumentResize(sender, e);
        }

        /// <summary>
        /// Event zmiany danych
        /// </summary>
        /// <param name="viewManager">Menedżer widoków</param>
        void PozycjeDataChange(ViewManager viewManager)
        {
            // Any data change can alter the column set or widths, so the name column takes up the
            // remaining space again.
            this.WyrownajKolumny();
        }

        /// <summary>
        /// Event zachodzący przed utworzeniem nowego rekordu bazodanowego.
        /// </summary>
        protected override void BeforeInsert()
        {
            // jeżeli w  bazie nie było żadnych dokumentów..
            if (DataFunctions.Count("NAGLOWEK", "") == 0)
            {
                // .. i nie udało się wygenerować otwrzeć formualrza wyboru numeracji 
                if (!new FormEditorWyborNumeracji().Update(0))
                    // wymuszenie zamknięcia formularza
                    this.Editor.Abort("");
            }
        }

        /// <summary>
        /// Funkcja rozdzielająca część okien formularza.
        /// </summary>
        protected void RozdzielZakladki()
        {
            // Obliczanie szerokości sekcji.
            int leftWidth = (int)(this.ClientSize.Width * ProporcjeSekcji - 10);
            // The left part takes 44% and the right part 56% of the client width, each less 10 px.
            // For example, width 834 gives (int)356.96 = 356 on the left and (int)457.04 = 457 on
            // the right. The resize handler uses the same formula.
            int rightWidth = (int)(this.ClientSize.Width * (1-ProporcjeSekcji) - 10); 

            // wyodrębnienie jednych sekcji z drugich
            string sekcjaDokumentu = Settings.ReadString("Wydruk", "NazwaWystawcy", "");
            // The printout setting names double as section and tab page names; if a setting does
            // not match an editor section, that section is treated as absent.
            string sekcjaNabywcy = Settings.ReadString("Wydruk", "NazwaOdbiorcy", "");
            string sekcjaAdresata = Settings.ReadString("Wydruk", "NazwaKoresp", "");

            int iFieldsCount1, leftHeight;

            
            // X1
            // ważne, żeby sekcja kontrahenta lub adresata mieściły wszystkie pola (+ margines wewnątrz)
            if (this.Editor.GetSection(sekcjaNabywcy) != null)
            {
                // With a buyer section, the top row is sized by whichever is larger, buyer or
                // Dokument; when Dokument wins or ties, one extra row is added. For example, buyer
                // 7 and Dokument 9 give 10 rows, and 9 and 9 also give 10.
                if (this.Editor.GetSection(sekcjaNabywcy).Fields.Count > this.Editor.GetSection("Dokument").Fields.Count)
                    iFieldsCount1 = this.Editor.GetSection(sekcjaNabywcy).Fields.Count;
                else
                    iFieldsCount1 = this.Editor.GetSection("Dokument").Fields.Count + 1;

                // Panel height is the tab strip plus one Space per row plus the top and bottom
                // margins.
                leftHeight = TabsHeight + iFieldsCount1 * Space + MarginTop + MarginBottom;
            }
            else
            {
                // Without a buyer section, the height comes from the issuer section, which is not
                // null-checked here, with a floor of 3 rows.
                iFieldsCount1 = this.Editor.GetSection(sekcjaDokumentu).Fields.Count;
                if (iFieldsCount1 < 3)
                    iFieldsCount1 = 3;
                leftHeight = TabsHeight + iFieldsCount1 * Space + MarginTop + MarginBottom;
            }

            // Y2

            int iFieldsCount2, rightHeight, bottomHeight;
            
            // The currency section may be absent, so its field count is only compared when it
            // exists.
            if (this.Editor.GetSection("Waluta") != null)
            {
                // As on the left, the larger section wins and Płatność gets one extra row; either
                // way at least 4 rows are used, which the remarks button height later relies on.
                if (this.Editor.GetSection("Waluta").Fields.Count > this.Editor.GetSection("Płatność").Fields.Count)
                    iFieldsCount2 = this.Editor.GetSection("Waluta").Fields.Count;
                else
                    iFieldsCount2 = this.Editor.GetSection("Płatność").Fields.Count + 1;

                if (iFieldsCount2 < 4)
                    iFieldsCount2 = 4;

                rightHeight = TabsHeight + iFieldsCount2 * Space + MarginTop + MarginBottom;
            }
            else
            {
                // Without currency, only Płatność plus one row counts, with a minimum of 4.
                iFieldsCount2 = this.Editor.GetSection("Płatność").Fields.Count + 1;
                    
                if (iFieldsCount2 < 4)
                    iFieldsCount2 = 4;

                rightHeight = TabsHeight + iFieldsCount2 * Space + MarginTop + MarginBottom;
            }

            // Z - najmniejszy kawałek z prawej strony
            bottomHeight = this.ClientSize.Height - leftHeight - rightHeight - 40 - this.ButtonsHeight; //32 = toolstrip height, 8 = spacing after toolstrip

            // wymiary i właściwości
            this.tabControlDokument = this.LastTabControl;
            // The framework's original tab control is reused as the top-left document panel. It is
            // anchored only top and left, so the resize handler sets its width.
            this.tabControlDokument.Width = leftWidth;
            this.tabControlDokument.Height = leftHeight;
            this.tabControlDokument.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            
            // dodawanie nowego Tab Controla
            this.AddTabControl(leftWidth + 12, this.tabControlDokument.Top, rightWidth, this.tabControlDokument.Height);
            // The contractor panel starts 12 px right of the document panel, with the same top and
            // height.
            this.tabControlKontrahent = this.LastTabControl;

            // rozrzucanie pól do właściwych sekcji
            if (this.Editor.GetSection(sekcjaDokumentu) != null)
                this.tabControlKontrahent.TabPages.Add(this.tabControlDokument.TabPages[sekcjaDokumentu]);
            // Adding a TabPage to another TabControl removes it from its old parent, so each
            // present contractor page moves rather than being copied.
            if (this.Editor.GetSection(sekcjaNabywcy) != null)
                this.tabControlKontrahent.TabPages.Add(this.tabControlDokument.TabPages[sekcjaNabywcy]);
            if (this.Editor.GetSection(sekcjaAdresata) != null)
                this.tabControlKontrahent.TabPages.Add(this.tabControlDokument.TabPages[sekcjaAdresata]);

            // Anchored right so it stretches with the window; the resize handler also resets its
            // Left and Width.
            this.tabControlKontrahent.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;

            // dodaj pozycje z dokumentu 
            this.AddTabControl(8, leftHeight + 16, this.ClientSize.Width - 16, bottomHeight);

            // The middle panel spans the full width less 8 px on each side, starting 16 px below
            // the top panels with height bottomHeight. The Pozycje page moves there only if it
            // exists.
            if (this.tabControlDokument.TabPages["Pozycje"] != null)
                this.LastTabControl.TabPages.Add(this.tabControlDokument.TabPages["Pozycje"]);

            // Kept for the loop at the end, which pins the grid buttons to the bottom of their
            // pages.
            TabControl lastTabs = this.LastTabControl;

            // add third tab control and move payment
            this.AddTabControl(8, leftHeight + bottomHeight + 24, leftWidth, rightHeight);
            // The payment panel sits 8 px below the middle panel (leftHeight + 16 + bottomHeight +
            // 8). The Płatność page is moved without a null check, unlike the contractor pages.
            this.tabControlPlatnosc = this.LastTabControl;
            this.tabControlPlatnosc.TabPages.Add(this.tabControlDokument.TabPages["Płatność"]);

            this.tabControlPlatnosc.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;

            var currentRowEditorDokument = this.EditorDokument["ID_DOKUMENT"];
            // The Waluta page moves here only for foreign-currency documents, decided from
            // ID_DOKUMENT; otherwise it stays in the top-left document control.
            if (Dokument.Walutowy(currentRowEditorDokument.AsInt))
                this.tabControlPlatnosc.TabPages.Add(this.tabControlDokument.TabPages["Waluta"]);

            // dodawanie
            this.AddTabControl(leftWidth + 12, leftHeight + bottomHeight + 24, rightWidth, rightHeight);
            // The remarks panel mirrors the payment panel on the right, with the same top and
            // rightHeight.
            this.LastTabControl.TabPages.Add(this.tabControlDokument.TabPages["Uwagi"]);
            this.tabControlUwagi = this.LastTabControl;
            this.tabControlUwagi.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            
            // Fetched now so its width can be reduced once the pick button takes space beside it.
            TextBox textBoxUwagi = this.GetControl("UWAGI", typeof(TextBox)) as TextBox;
            
            // drobna korekta..
            this.LastParentControl = (Control)this.tabControlUwagi.TabPages["Uwagi"]; // bez tego odejmowanko bez sensu
            // Setting LastParentControl makes AddSpeedButton place the button on the remarks page
            // and lets the x position use that page's width. The button spans (iFieldsCount2 - 2)
            // rows plus one text box height plus 1; with 4 rows that is 2 * Space + TextBoxHeight
            // + 1.
            this.AddSpeedButton(this.LastParentControl.Width - Schemas.Scale(80), this.MarginTop, Schemas.Scale(75), (iFieldsCount2 - 2) * this.Space + this.TextBoxHeight + 1, "\nWybierz z listy", "", new System.EventHandler(this.UwagiClick));
            this.LastButton.Image = Schemas.Image("information.png", 48, 48);
            this.LastButton.TextImageRelation = TextImageRelation.ImageAboveText;
            this.LastButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // The resize handler finds the button by this name, so both must match.
            this.LastButton.Name = ("Button_UWAGI");
            this.LastButton.Font = new Font("Segoe UI", Schemas.TextScale(9));
            this.LastButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LastButton.FlatStyle = FlatStyle.Flat;
            
            // skoro stworzyliśmy również button - tekst uwag mniejszy o szerokość buttona
            textBoxUwagi.Width = this.LastParentControl.Width - Schemas.Scale(80) - 2 * this.MarginTop;


            // drobna korekta..
            if (this.Editor.GetSection(sekcjaNabywcy) != null)
            {
            // The same pick button goes on the buyer page, sized by iFieldsCount1, and opens the
            // contractor list.
            this.LastParentControl = (Control)this.tabControlKontrahent.TabPages[sekcjaNabywcy]; // bez tego odejmowanko bez sensu
            this.AddSpeedButton(this.LastParentControl.Width - Schemas.Scale(80), this.MarginTop, Schemas.Scale(75), (iFieldsCount1 - 2) * this.Space + this.TextBoxHeight + 1, "\nWybierz z listy", "", new System.EventHandler(this.KontrahentClick));
            this.LastButton.Image = Schemas.Image("kontrahenci.png", 48, 48);
            this.LastButton.TextImageRelation = TextImageRelation.ImageAboveText;
            this.LastButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // The resize handler moves the button by this name.
            this.LastButton.Name = ("Button_ID_KONTRAHENT");
            this.LastButton.Font = new Font("Segoe UI", Schemas.TextScale(9));
            this.LastButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LastButton.FlatStyle = FlatStyle.Flat;
            }

            // Pesel i NIP
            TextBox contractorNIP = this.GetControl("PLATNIK_PESEL") as TextBox;
            Label contractorNIPLabel = this.GetControl("Label_PLATNIK_PESEL") as Label;

            // Go by the names as they stand: contractorNIP holds the PLATNIK_PESEL controls and
            // contractorPESEL holds the PLATNIK_NIP controls. All six controls are cast with "as"
            // and are used without null checks.
            TextBox contractorPESEL = this.GetControl("PLATNIK_NIP") as TextBox;
            Label contractorPESELLabel = this.GetControl("Label_PLATNIK_NIP") as Label;

            TextBox contractorAddress = this.GetControl("PLATNIK_NAZWA") as TextBox;
            Label contractorAddressLabel = this.GetControl("Label_PLATNIK_NAZWA") as Label;

            // The payer name box becomes two rows tall and moves up into the PLATNIK_PESEL row.
            // PLATNIK_PESEL then drops into the PLATNIK_NIP row, so the two boxes overlap and
            // BringToFront decides which one shows.
            contractorAddress.Multiline = true;
            contractorAddress.Top = contractorNIP.Top;
            contractorAddress.Height = this.Space + contractorPESEL.Height;

            contractorAddressLabel.Top = contractorNIPLabel.Top;

            contractorNIP.Top = contractorPESEL.Top;
            contractorNIPLabel.Top = contractorPESELLabel.Top;

            // The toggle button is 16 px at 96 DPI, scaled, plus 10; for example, 144 DPI gives 24
            // + 10 = 34.
            int sizeOfButton = (int)(Schemas.DPI * 16 / 96.0f) + 10;

            // drobna korekta..
            this.AddSpeedButton(contractorPESEL.Left + contractorPESEL.Width - sizeOfButton + 19, contractorPESEL.Top, sizeOfButton, contractorPESEL.Height, "", "nippesel.png", new System.EventHandler(this.NIPPESELClick));
            // The resize handler moves this toggle by name to the right end of the NIP/PESEL slot.
            this.LastButton.Name = ("Button_NIPPESEL");

            // drobna korekta..
            if (this.Editor.GetSection(sekcjaAdresata) != null)
            {
            // This is the addressee page version of the pick button. It uses the left-side row
            // count iFieldsCount1 and writes ID_ADRESAT.
            this.LastParentControl = (Control)this.tabControlKontrahent.TabPages[sekcjaAdresata]; // bez tego odejmowanko bez sensu
            this.AddSpeedButton(this.LastParentControl.Width - Schemas.Scale(80), this.MarginTop, Schemas.Scale(75), (iFieldsCount1 - 2) * this.Space + this.TextBoxHeight + 1, "\nWybierz z listy", "", new System.EventHandler(this.AdresatClick));
            this.LastButton.Image = Schemas.Image("kontrahenci.png", 48, 48);
            this.LastButton.TextImageRelation = TextImageRelation.ImageAboveText;
            this.LastButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // Name used by the resize handler to move this button.
            this.LastButton.Name = ("Button_ID_ADRESAT");
            this.LastButton.Font = new Font("Segoe UI", Schemas.TextScale(9));
            this.LastButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LastButton.FlatStyle = FlatStyle.Flat;
            }


            int yDiff = 0;
            // Every Button on the positions panel's pages is moved so that its bottom edge sits
            // MarginTop above the bottom of its page.
            foreach (TabPage tabPage in lastTabs.TabPages)
            {
                foreach (Control control in tabPage.Controls)
                    if (control is Button)
                    {
                        yDiff = control.Top - (tabPage.Height - control.Height - this.MarginTop);
                        control.Top = tabPage.Height - control.Height - this.MarginTop;
                    }
            }
            yDiff += MarginTop / 2;
        }

        /// <summary>
        /// Metoda wyrównująca kolumny w polach pozycji.
        /// </summary>
        private void WyrownajKolumny()
        {
            // The grid is looked up again on each call, so the method works whenever the manager
            // exists.
            System.Windows.Forms.DataGridView view = this.GetDataGridViewManager("BrowserPozycje", 0).DataGridView;

            int widths = 0;
            foreach (DataGridViewColumn column in view.Columns)
                if (column.Visible && column.DataPropertyName != "NAZWA")
                    widths += column.Width;
            // NAZWA gets what is left after the other visible columns and a scaled 25 px. For
            // example, grid width 800 with other columns totalling 500 gives 275 at 96 DPI. A
            // column named NAZWA must exist, because the indexer result is used directly.
            view.Columns["NAZWA"].Width = view.Width - widths - Schemas.Scale(25);
        }

        /// <summary>
        /// Event zachodzący w chwili zmiany pozycji okna przez użytkownika.
        /// </summary>
        /// <param name="sender">Obiekt zgłaszający zdarzenie.</param>
        /// <param name="e">Parametr zdarzenia.</param>
        private void FormEditorDokumentResize(object sender, System.EventArgs e)
        {
            // Obliczanie szerokości sekcji.
            int leftWidth = (int)(this.ClientSize.Width * ProporcjeSekcji - 10);
            // This must stay identical to the split in RozdzielZakladki, or the panels will not
            // line up with their original placement.
            int rightWidth = (int)(this.ClientSize.Width * (1 - ProporcjeSekcji) - 10);

            // Labels take the first third of each side, so input fields start at the one-third
            // mark.
            int leftThird = (int)(leftWidth * PodzialSekcjiLewej);
            int rightThird = (int)(rightWidth * PodzialSekcjiPrawej);

            // Input width is two thirds less 10 and MarginTop. For example, leftWidth 356 with
            // MarginTop 10 gives (int)217.33 = 217. The right column also gives up a scaled 80 for
            // the pick buttons.
            int firstColumnWidth = (int)(leftWidth * (1.0f - PodzialSekcjiLewej) - 10 - this.MarginTop);
            int secondColumnWidth = (int)(rightWidth * (1.0f - PodzialSekcjiPrawej) - 10 - this.MarginTop) - Galnevex.WinForms.Schemas.Scale(80);

            // The panel fields stay null until RozdzielZakladki runs, but Resize already fires
            // when CreateForm sets Width, hence the checks.
            if (this.tabControlDokument != null)
                this.tabControlDokument.Width = leftWidth;

            if (this.tabControlPlatnosc != null)
                this.tabControlPlatnosc.Width = leftWidth;

            if (this.tabControlKontrahent != null)
            {
                // The right panels follow the left width and start 12 px after it.
                tabControlKontrahent.Left = leftWidth + 12;
                tabControlKontrahent.Width = rightWidth;
            }
            if (this.tabControlUwagi != null)
            {
                tabControlUwagi.Left = leftWidth + 12;
                tabControlUwagi.Width = rightWidth;
            }

            // Each document, payment and currency field is placed at the left one-third mark with
            // the common input width.
            this.MoveControl("NUMER", leftThird, firstColumnWidth);
            this.MoveControl("NUMER_DODATKOWY", leftThird, firstColumnWidth);
            this.MoveControl("DATA_WYSTAWIENIA", leftThird, firstColumnWidth);
            this.MoveControl("DATA_SPRZEDAZY", leftThird, firstColumnWidth);
            this.MoveControl("MIEJSCE_WYSTAWIENIA", leftThird, firstColumnWidth);
            this.MoveControl("POWOD_KOREKTY", leftThird, firstColumnWidth);
            this.MoveControl("TYP_KOREKTY", leftThird, firstColumnWidth);
            this.MoveControl("OSOBA_WYSTAWIAJACA", leftThird, firstColumnWidth);
            this.MoveControl("DNI_TERMIN", leftThird, firstColumnWidth);
            this.MoveControl("DATA_TERMIN", leftThird, firstColumnWidth);
            this.MoveControl("PLATNOSC_IDENTYFIKATOR", leftThird, firstColumnWidth);
            this.MoveControl("ZAPLACONO", leftThird, firstColumnWidth);
            this.MoveControl("KONTO", leftThird, firstColumnWidth);
            this.MoveControl("WALUTA_IDENTYFIKATOR", leftThird, firstColumnWidth);
            this.MoveControl("WALUTA_KURS", leftThird, firstColumnWidth);
            this.MoveControl("WALUTA_DATA", leftThird, firstColumnWidth);
            this.MoveControl("WALUTA_TABELA", leftThird, firstColumnWidth);

            // Same size formula as the toggle button created in RozdzielZakladki.
            int sizeOfButton = (int)(Galnevex.WinForms.Schemas.DPI * 16 / 96.0f) + 10;

            // Both overlapping tax id boxes are narrowed by the toggle width plus 4, so
            // Button_NIPPESEL fits at their right end.
            this.MoveControl("PLATNIK_PESEL", rightThird, secondColumnWidth - sizeOfButton - 4);
            this.MoveControl("PLATNIK_NIP", rightThird, secondColumnWidth - sizeOfButton - 4);

            this.MoveControl("PLATNIK_NAZWA", rightThird, secondColumnWidth);
            this.MoveControl("PLATNIK_ADRES", rightThird, secondColumnWidth);
            // The postal code box is a scaled 50 px wide. The town starts 55 px later and is 55 px
            // shorter, so the two share one row within the column width.
            this.MoveControl("PLATNIK_KOD", rightThird, Schemas.Scale(50));
            this.MoveControl("PLATNIK_MIEJSCOWOSC", rightThird + Schemas.Scale(55), secondColumnWidth - Schemas.Scale(55));
            this.MoveControl("PLATNIK_KRAJ", rightThird, secondColumnWidth);
            // Pick buttons sit 8 px right of the input column, 75 px wide, in the space reserved
            // by the 80 px deduction.
            this.MoveControl("Button_ID_KONTRAHENT", rightThird + secondColumnWidth + 8, Schemas.Scale(75));
            
            this.MoveControl("Button_NIPPESEL", rightThird + secondColumnWidth - sizeOfButton, sizeOfButton);

            this.MoveControl("ADRESAT_NAZWA", rightThird, secondColumnWidth);
            this.MoveControl("ADRESAT_ADRES", rightThird, secondColumnWidth);
            this.MoveControl("ADRESAT_KOD", rightThird, Schemas.Scale(50));
            this.MoveControl("ADRESAT_MIEJSCOWOSC", rightThird + Schemas.Scale(55), secondColumnWidth - Schemas.Scale(55));
            this.MoveControl("ADRESAT_KRAJ", rightThird, secondColumnWidth);
            this.MoveControl("ADRESAT_EMAIL", rightThird, secondColumnWidth);
            this.MoveControl("OSOBA_ODBIERAJACA", rightThird, secondColumnWidth);
            this.MoveControl("Button_ID_ADRESAT", rightThird + secondColumnWidth + 8, Schemas.Scale(75));

            this.MoveControl("Button_UWAGI", rightThird + secondColumnWidth + 8, Schemas.Scale(75));
        }

        /// <summary>
        /// Event wyboru danych z listy kontrahentów.
        /// </summary>
        /// <param name="sender">Obiekt zgłaszający zdarzenie.</param>
        /// <param name="e">Parametr zdarzenia.</param>
        private void KontrahentClick(object sender, System.EventArgs e)
        {
            // Opens the contractor dictionary; changes happen only when it returns OK with a
            // selected row.
            Galnevex.WinForms.FormBrowser browser = Galnevex.WinForms.FormController.ShowDictionary(typeof(BrowserKontrahenci)) as Galnevex.WinForms.FormBrowser;

            if (browser.DialogResult == DialogResult.OK && browser.Browser.Row != null)
            {
                // After the contractor id is set, RefreshFields reloads the controls, and the
                // NIP/PESEL choice is made again for the new contractor's data.
                this.Editor["ID_KONTRAHENT"].Clear();
                this.Editor["ID_KONTRAHENT"].Value = browser.Browser.Row["ID_KONTRAHENT"];
                this.RefreshFields();

                WybierzNIPlubPESEL();
            }
        }

        /// <summary>
        /// Event wyboru danych z listy kontrahentów.
        /// </summary>
        /// <param name="sender">Obiekt zgłaszający zdarzenie.</param>
        /// <param name="e">Parametr zdarzenia.</param>
        private void AdresatClick(object sender, System.EventArgs e)
        {
            // Uses the same contractor dictionary, but stores the chosen ID_KONTRAHENT into
            // ID_ADRESAT and leaves the NIP/PESEL display as it is.
            Galnevex.WinForms.FormBrowser browser = Galnevex.WinForms.FormController.ShowDictionary(typeof(BrowserKontrahenci)) as Galnevex.WinForms.FormBrowser;

            if (browser.DialogResult == DialogResult.OK && browser.Browser.Row != null)
            {
                this.Editor["ID_ADRESAT"].Clear();
                this.Editor["ID_ADRESAT"].Value = browser.Browser.Row["ID_KONTRAHENT"];
                this.RefreshFields();
            }
        }

        /// <summary>
        /// Event wyboru danych z listy uwag.
        /// </summary>
        /// <param name="sender">Obiekt zgłaszający zdarzenie.</param>
        /// <param name="e">Parametr zdarzenia.</param>
        private void UwagiClick(object sender, System.EventArgs e)
        {
            // The chosen entry's TRESC replaces the whole UWAGI text rather than being appended.
            Galnevex.WinForms.FormBrowser browser = Galnevex.WinForms.FormController.ShowDictionary(typeof(BrowserUwagi)) as Galnevex.WinForms.FormBrowser;

            if (browser.DialogResult == DialogResult.OK && browser.Browser.Row != null)
            {
                this.Editor["UWAGI"].Value = browser.Browser.Row["TRESC"];
                this.RefreshFields();
            }
        }

        /// <summary>
        /// Pokazanie NIP
        /// </summary>
        private void PokazNIP()
        {
            // jeżeli we wskazanym miejscu nalezy wyświetlić NIP..
            this.GetControl("PLATNIK_NIP").BringToFront();
                // Bringing the box and its label forward covers the PESEL pair in the same place;
                // the flag tells the toggle which one is showing.
                this.GetControl("Label_PLATNIK_NIP").BringToFront();
            this.widocznyPESEL = false;

        }

        /// <summary>
        /// Pokazanie PESEL
        /// </summary>
        private void PokazPESEL()
        {
            // jeżeli we wskazanym miejscu nalezy wyświetlić PESEL..
            this.GetControl("PLATNIK_PESEL").BringToFront();
                // The mirror of PokazNIP: the PESEL pair goes on top and the flag is set.
                this.GetControl("Label_PLATNIK_PESEL").BringToFront();
            this.widocznyPESEL = true;

        }

        /// <summary>
        /// Wybieranie wyświetlania NIP lub PESEL
        /// </summary>
        private void WybierzNIPlubPESEL()
        {
            // jeżeli we wskazanym miejscu nalezy wyświetlić PESEL..
            if (this.Editor["PLATNIK_PESEL"].AsString.Length > 0 && this.Editor["PLATNIK_NIP"].AsString.Length == 0)
                this.PokazPESEL();
            else
                if (this.Editor["PLATNIK_PESEL"].AsString.Length == 0 && this.Editor["PLATNIK_NIP"].AsString.Length > 0)
                    this.PokazNIP();
        }

        /// <summary>
        /// Event wywołany klikięciem przycisku przełączającego wyświetlanie NIP i PESEL
        /// </summary>
        /// <param name="sender">Obiekt zgłaszający zdarzenie.</param>
        /// <param name="e">Parametr zdarzenia.</param>
        private void NIPPESELClick(object sender, System.EventArgs e)
        {
            // The toggle flips the current display without looking at which field holds data.
            if (this.widocznyPESEL)
                this.PokazNIP();
            else
                this.PokazPESEL();
        }

        /// <summary>
        /// Zatwierdza zmiany wprowadzone przez użytkownika.
        /// </summary>
        /// <returns>Flaga określająca powodzenie operacji.</returns>
        protected override bool Post()
        {
            // The contractor question is asked only after the base save succeeds.
            bool post = base.Post();

            // jeżeli post zakonczony sukcesem..
            if (post)
            {
                // .. i kontrahent istnieje lub nie istnieje w bazie danych.. 
                if (this.EditorDokument.KontrahentDoZapisu())
                {
                    // .. a użytkownik chce zapisać nowego kontrahenta do bazy..
                    if (Controller.QuestionYesNo("Czy chcesz zapisać kontrahenta do bazy kontrahentów, aby w przyszłości nie było konieczności wpisywania wszystkich jego danych?"))
                    {
                        // .. to wykonaj zapis kontrahenta;
                        this.EditorDokument.ZapiszKontrahenta();
                    }
                }
            }

            // The base save result is returned unchanged, whatever the user answers about the
            // contractor.
            return post;
        }

        /// <summary>
        /// Event wywołany zniszczeniem formularza.
        /// </summary>
        /// <param name="sender">Obiekt zgłaszający zdarzenie.</param>
        /// <param name="e">Parametr zdarzenia.</param>
        private void FormHandleDestroyed(object sender, System.EventArgs e)
        {
            // Only in Realize mode does closing refresh the list and prepare a printout.
            if (this.Editor.EditorMode == EditorMode.Realize)
            {
                // A document list owner is reopened and positioned on the saved record's Id.
                if (this.Editor.OwnerView is BrowserDokumenty)
                {
                    this.Editor.OwnerView.Open();
                    this.Editor.OwnerView.Id = this.Editor.Id;
                }

                // The print item is named from the Wydruk/Nazwa setting, uses WydrukDokument and
                // holds one row, the editor's DataRow.
                PrintItem printItem = new PrintItem(Settings.ReadString("Wydruk", "Nazwa", ""), typeof(WydrukDokument), false);
                Collection<DataRow> rows = new Collection<DataRow>();
                printItem.Rows = rows;
                rows.Add(this.Editor.DataRow);

                // The print form is constructed even when the setting keeps it closed.
                Galnevex.WinForms.FormPrint printForm = new Galnevex.WinForms.FormPrint(printItem);
                // The print window opens when the configuration asks for it after saving.
                if (Settings.ReadBool("Wydruk", "AutomatyczniePoZapisie", true))
                    ((FormEditor)printForm).Open();
            }
        }
        
        /// <summary>
        /// EditorDokument generyczny.
        /// </summary>
        protected EditorDokument EditorDokument
        {
            get
            {
                // Returns null when Editor is not an EditorDokument; RozdzielZakladki and Post
                // dereference the result without a check.
                return this.Editor as EditorDokument;
            }
        }
    }

    #endregion
}
