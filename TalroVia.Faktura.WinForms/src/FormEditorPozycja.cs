/*
 * Provides the editor form for one document line. Unless the parent document is a correction or a
 * debit note, CreateForm places a picker button at the right edge of the NAZWA field. The button
 * opens the stock-card dictionary, copies the chosen ID_KARTOTEKA into the editor, refreshes the
 * fields and moves focus to ILOSC. FormShown does the same focusing when a line is inserted with a
 * card already preset. Post offers to store the entered goods or service as a card after a
 * successful save.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.WinForms;
using Galnevex.Library;

namespace TalroVia.Faktura.WinForms
{
    public class FormEditorPozycja : FormEditor
    {
        /// <summary>
        /// Konstruowanie formularza
        /// </summary>
        public FormEditorPozycja()
            : base()
        {
            Editor = new EditorPozycja();
        }

        /// <summary>
        /// Tworzenie formularza
        /// </summary>
        protected override void CreateForm()
        {
            base.CreateForm();
            // The document Id comes from the editor's header row.
            if ((!Dokument.Korekta((Editor as EditorPozycja).Naglowek["ID_DOKUMENT"].AsLong)) &&
                (!Dokument.NotaObciazeniowa((Editor as EditorPozycja).Naglowek["ID_DOKUMENT"].AsLong)))
            {
                LastParentControl = LastTabControl.TabPages[0];
                // Scales the 16-pixel icon to the screen DPI and adds 10 pixels of padding. At 96
                // DPI this gives 16+10=26, and at 144 DPI it gives 24+10=34.
                int width = (int)(Schemas.DPI * 16 / 96) + 10;
                // The position is computed from NAZWA's full width before the field is shrunk. The
                // field then loses width+4 pixels, so the button sits inside that space with a
                // 4-pixel gap.
                AddSpeedButton(LastParentControl.Controls["NAZWA"].Left + LastParentControl.Controls["NAZWA"].Width - width, MarginTop, width, LastParentControl.Controls["NAZWA"].Height, "", "", new EventHandler(TowarUslugaClick));
                LastParentControl.Controls["NAZWA"].Width -= (width + 4);
                LastButton.Name = "Button_ID_KARTOTEKA";
                LastButton.Font = new Font("Segoe UI", 9F);
                LastButton.Image = Schemas.Image("wybierztowarusluga.png", 16, 96);
                LastButton.TextImageRelation = TextImageRelation.ImageAboveText;
                LastButton.TextAlign = ContentAlignment.MiddleCenter;
                LastButton.ImageAlign = ContentAlignment.MiddleCenter;
                LastButton.FlatStyle = FlatStyle.Flat;
            }
        }

        /// <summary>
        /// Kliknięcie na przycisk do wybierania towaru lub usługi i przypisania go do pozycji dokumentu
        /// </summary>
        private void TowarUslugaClick(object sender, EventArgs e)
        {
            FormBrowser formBrowser = FormController.ShowDictionary(typeof(BrowserKartoteki)) as FormBrowser;
            // A cancelled dialog, or an accepted one with no current row, leaves the line
            // unchanged.
            if ((formBrowser.DialogResult == DialogResult.OK) && (formBrowser.Browser.Row != null))
            {
                Editor["ID_KARTOTEKA"].Clear();
                Editor["ID_KARTOTEKA"].Value = formBrowser.Browser.Row["ID_KARTOTEKA"];
                RefreshFields(true);
                Control control = GetControl("ILOSC", null);
                if (control != null)
                    control.Focus();
            }
        }

        /// <summary>
        /// Operacje wykonywane po pokazaniu formularza
        /// </summary>
        protected override void FormShown(object sender, EventArgs e)
        {
            base.FormShown(sender, e);
            // All three must hold: the auto-action targets ID_KARTOTEKA, a nonzero card is already
            // set, and the editor is inserting. Only then does focus skip to ILOSC.
            if ((Editor.AutoActionFieldName == "ID_KARTOTEKA") && (Editor["ID_KARTOTEKA"].AsLong != 0) && (Editor.EditorMode == EditorMode.Insert))
            {
                Control control = GetControl("ILOSC", null);
                if (control != null)
                    control.Focus();
            }
        }

        /// <summary>
        /// Zatwierdzenie zmian
        /// </summary>
        protected override bool Post()
        {
            // The base save runs first. The question is asked only when that save succeeded and
            // KartotekaDoZapisu reports a card to store. Answering No leaves the returned result
            // unchanged.
            bool post = base.Post();
            EditorPozycja editorPozycja = Editor as EditorPozycja;
            if ((post) && (editorPozycja.KartotekaDoZapisu()))
            {
                if (Controller.QuestionYesNo("Czy chcesz zapisać towar lub usługę do bazy, aby w przyszłości nie było konieczności wpisywania wszystkich jego danych?"))
                    editorPozycja.ZapiszKartoteke();
            }

            return post;
        }
    }
}
