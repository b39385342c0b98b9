/*
 * Defines a general document browser form and six variants, each of which only swaps in its own
 * browser object. The base constructor assigns a generic BrowserDokumenty first, and the variant
 * constructors run after it, so the browser that remains is the specialised one. AfterSetBrowser
 * adds e-mail and fiscal-receipt options according to the browser's flags. FormLoad hides the
 * "Zestawienie" toolbar item for sales documents and adds a "Zapisz do PDF" entry to the grid's
 * context menu and to the main menu. The PDF, e-mail and fiscal handlers read the selected rows or
 * the current Id from the browser and pass them on to the print, mail or fiscal helpers.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Galnevex.WinForms;
using Galnevex.Library;

namespace TalroVia.Faktura.WinForms
{
    /// <summary>
    /// Przeglądarka dokumentów sprzedaży
    /// </summary>
    class FormBrowserDokumentySprzedazy : FormBrowserDokumenty
    {
        /// <summary>
        /// Konstruowanie formularza
        /// </summary>
        public FormBrowserDokumentySprzedazy()
            : base()
        {
            // Runs after the base constructor, so it replaces the generic BrowserDokumenty that
            // was assigned there.
            Browser = new BrowserDokumentySprzedazy();
        }
    }

    /// <summary>
    /// Przeglądarka dokumentów zakupu
    /// </summary>
    class FormBrowserDokumentyZakupu : FormBrowserDokumenty
    {
        /// <summary>
        /// Konstruowanie formularza
        /// </summary>
        public FormBrowserDokumentyZakupu()
            : base()
        {
            Browser = new BrowserDokumentyZakupu();
        }
    }

    /// <summary>
    /// Przeglądarka dokumentów magazynowych
    /// </summary>
    class FormBrowserDokumentyMagazynowe : FormBrowserDokumenty
    {
        /// <summary>
        /// Konstruowanie formularza
        /// </summary>
        public FormBrowserDokumentyMagazynowe()
            : base()
        {
            Browser = new BrowserDokumentyMagazynowe();
        }
    }

    /// <summary>
    /// Przeglądarka faktur ProForma
    /// </summary>
    class FormBrowserDokumentyProforma : FormBrowserDokumenty
    {
        /// <summary>
        /// Konstruowanie formularza
        /// </summary>
        public FormBrowserDokumentyProforma()
            : base()
        {
            Browser = new BrowserDokumentyProforma();
        }
    }

    /// <summary>
    /// Przeglądarka dokumentów zamówień od odbiorców
    /// </summary>
    class FormBrowserDokumentyZamowieniaOdOdbiorcow : FormBrowserDokumenty
    {
        /// <summary>
        /// Konstruowanie formularza
        /// </summary>
        public FormBrowserDokumentyZamowieniaOdOdbiorcow()
            : base()
        {
            Browser = new BrowserDokumentyZamowieniaOdOdbiorcow();
        }
    }

    /// <summary>
    /// Przeglądarka dokumentów zamówień do dostawców
    /// </summary>
    class FormBrowserDokumentyZamowieniaDoDostawcow : FormBrowserDokumenty
    {
        /// <summary>
        /// Konstruowanie formularza
        /// </summary>
        public FormBrowserDokumentyZamowieniaDoDostawcow()
            : base()
        {
            Browser = new BrowserDokumentyZamowieniaDoDostawcow();
        }
    }

    /// <summary>
    /// Przeglądarka dokumentów
    /// </summary>
    class FormBrowserDokumenty : FormBrowser
    {
        /// <summary>
        /// Konstruowanie formularza
        /// </summary>
        public FormBrowserDokumenty()
            : base()
        {
            // Default browser; each subclass overwrites it in its own constructor, which runs
            // after this one.
            Browser = new BrowserDokumenty();
        }

        /// <summary>
        /// Operacje wykonywane po przypisaniu przeglądarki
        /// </summary>
        protected override void AfterSetBrowser()
        {
            // The e-mail option is left out only for purchase documents when the invoice is not a
            // VAT invoice; in every other case it is added.
            if ((Faktura.JestFakturaVAT) || (!Dokumenty.DokumentyZakupu))
            {
                Browser.AddOptionSeparator();
                Browser.AddOption(new EventHandler(Wyslij), "E-mail", "mailsend.png", "Wyślij dokument e-mailem...", "M, Control", "Wyślij dokument e-mailem...", true);
            }
            // Requires the "DrukarkaFiskalna"/"Obsluga" setting, which is false when absent, and a
            // browser showing sales documents.
            if ((Settings.ReadBool("DrukarkaFiskalna", "Obsluga", false)) && (Dokumenty.DokumentySprzedazy))
            {
                Browser.AddOptionSeparator();
                Browser.AddOption(new EventHandler(Fiskalizuj), "Fiskalizuj", "fiscal.png", "Fiskalizuj dokument", "", "Wydrukuj paragon i fiskalizuj dokument...", true);
            }
        }

        /// <summary>
        /// Operacje wykonywane po załadowaniu formularza
        /// </summary>
        protected override void FormLoad(object sender, EventArgs e)
        {
            base.FormLoad(sender, e);
            // Hides only the first toolbar item whose text is exactly "Zestawienie"; the break
            // stops the search after it.
            if (Dokumenty.DokumentySprzedazy)
            {
                foreach (ToolStripItem toolStripItem in toolStrip.Items)
                    if (toolStripItem.Text == "Zestawienie")
                    {
                        toolStripItem.Visible = false;
                        break;
                    }
            }

            // Two separate items are built because a WinForms ToolStripItem belongs to only one
            // owner collection, so one item cannot appear in both menus.
            ToolStripMenuItem dataGridMenu = new ToolStripMenuItem("Zapisz do PDF", Schemas.Image("pdf.png", 16, 16));
            ToolStripMenuItem mainMenu = new ToolStripMenuItem("Zapisz do PDF", Schemas.Image("pdf.png", 16, 16));
            // With original/copy printing on, each menu gets sub-items tagged 1 (original) and 2
            // (copy). Otherwise the item itself is clickable and tagged 3. ZapiszDoPDF reads these
            // tags back from the clicked item.
            if (Settings.ReadBool("Wydruk", "OryginalKopia", false))
            {
                dataGridMenu.DropDownItems.Add("Oryginał...", null, ZapiszDoPDF).Tag = 1;
                mainMenu.DropDownItems.Add("Oryginał...", null, ZapiszDoPDF).Tag = 1;
                dataGridMenu.DropDownItems.Add("Kopia...", null, ZapiszDoPDF).Tag = 2;
                mainMenu.DropDownItems.Add("Kopia...", null, ZapiszDoPDF).Tag = 2;
            }
            else
            {
                dataGridMenu.Tag = 3;
                mainMenu.Tag = 3;
                dataGridMenu.Click += ZapiszDoPDF;
                mainMenu.Click += ZapiszDoPDF;
                // The ellipsis goes on the top-level text only when that item saves directly; in
                // the other case the sub-items carry it.
                dataGridMenu.Text += "...";
                mainMenu.Text += "...";
            }
            // Index 5 requires at least five existing items, otherwise Insert throws
            // ArgumentOutOfRangeException. The main-menu insert goes into the first top-level
            // item's drop-down, and only if the strip has any items.
            DataGridViewManager.DataGridView.ContextMenuStrip.Items.Insert(5, dataGridMenu);
            if (MainMenuStrip.Items.Count > 0) 
                ((MainMenuStrip.Items[0] as ToolStripMenuItem).DropDownItems).Insert(5, mainMenu);
        }

        /// <summary>
        /// Zapisuje dokument do pliku PDF
        /// </summary>
        private void ZapiszDoPDF(object sender, EventArgs e)
        {
            // Uses the first print item, whereas Wyslij uses MainPrint. Assigning the selected
            // rows makes every selected document part of the output.
            PrintItem printItem = Browser.PrintItems[0];
            printItem.Rows = Browser.SelectedRows;
            EditorSection editorSection = new EditorSection("");
            editorSection.AddDataField("", "Dokument.JestOryginal", EditorFieldType.Bool, false, 0, "", null);
            editorSection.AddDataField("", "Dokument.JestKopia", EditorFieldType.Bool, false, 0, "", null);
            editorSection.AddDataField("", "Dokument.JestOryginalKopia", EditorFieldType.Bool, false, 0, "", null);
            // Exactly one flag becomes true. For example, clicking "Kopia..." gives Tag 2, so
            // JestOryginal=false, JestKopia=true and JestOryginalKopia=false. The sender is
            // whichever menu item was clicked, either a sub-item or a top-level item.
            editorSection["Dokument.JestOryginal"].Value = (Utils.ToInt((sender as ToolStripMenuItem).Tag) == 1);
            editorSection["Dokument.JestKopia"].Value = (Utils.ToInt((sender as ToolStripMenuItem).Tag) == 2);
            editorSection["Dokument.JestOryginalKopia"].Value = (Utils.ToInt((sender as ToolStripMenuItem).Tag) == 3);
            printItem.SetParameters(editorSection);
            FormController.SaveToPDF(printItem, (PrinterSettings)null);
        }

        /// <summary>
        /// Wysyła wybrane dokumenty na podane adresy e-mail
        /// </summary>
        protected void Wyslij(object sender, EventArgs e)
        {
            // Like the PDF path, this works on all selected rows, and the browser is opened again
            // only when OpenSendMail returns true.
            PrintItem printItem = Browser.PrintItems.MainPrint;
            printItem.Rows = Browser.SelectedRows;
            if (FormSendMail.OpenSendMail(printItem))
                Browser.Open();
        }

        /// <summary>
        /// Drukuje paragon na drukarce fiskalnej i fiskalizuje dokument
        /// </summary>
        protected void Fiskalizuj(object sender, EventArgs e)
        {
            WydrukFiskalny wydrukFiskalny = new WydrukFiskalny();
            // Acts on the single current document Id, not the selection, and opens the browser
            // again only when fiscalisation returns true.
            if (wydrukFiskalny.Fiskalizuj(Browser.Id))
                Browser.Open();
        }

        /// <summary>
        /// Właściwość - zwraca przeglądarkę rozszerzoną
        /// </summary>
        private BrowserDokumenty Dokumenty
        {
            // Yields null when Browser is not a BrowserDokumenty; every caller above dereferences
            // the result directly.
            get { return Browser as BrowserDokumenty; }
        }
    }
}
