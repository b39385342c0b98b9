/*
 * Builds the window for editing one document position. For positions of a non-correction document,
 * it adds a "Użyj z listy" button beside KOD that fills the position from the goods and services
 * list and then moves focus to ILOSC. The same focus jump happens on opening when the editor
 * starts with an item already chosen. After a successful save, the form offers to store a new item
 * in the catalogue.
 */
namespace TalroVia.Rachunek.WinForms
{
    using Galnevex.Library;
    using Galnevex.WinForms;
    using System.Drawing;
    using System.Windows.Forms;

    #region FormEditorPozycja

    /// <summary>
    /// Reprezentuje formularz edytora pozycji dokumentu.
    /// </summary>
    public class FormEditorPozycja : Galnevex.WinForms.FormEditor
    {
        /// <summary>
        /// Tworzy obiekt klasy FormEditorPozycja.
        /// </summary>
        public FormEditorPozycja()
        {
            this.Editor = new EditorPozycja();
        }

        /// <summary>
        /// Tworzy formularz.
        /// </summary>
        protected override void CreateForm()
        {
            base.CreateForm();

            int editWidth = Galnevex.WinForms.Schemas.Scale(90);

            // Correction documents, identified by the header's ID_DOKUMENT, get no pick button, so
            // their item cannot be swapped from the list.
            if (!Dokument.Korekta((this.Editor as EditorPozycja).Naglowek["ID_DOKUMENT"].AsInt))
            {
                // The button goes on the first tab page, where KOD and PKWIU live.
                this.LastParentControl = (Control)this.LastTabControl.TabPages[0];
                // The button's right edge lines up with KOD's right edge, and its height of Space
                // + TextBoxHeight + 1 covers the KOD and PKWIU rows.
                this.AddSpeedButton(this.LastParentControl.Controls["KOD"].Left + this.LastParentControl.Controls["KOD"].Width - editWidth,this.MarginTop, editWidth, this.Space + this.TextBoxHeight + 1, "Użyj z listy", "", new System.EventHandler(this.TowarUslugaClick));
                // KOD and PKWIU are shortened by the button width plus the gap between rows (Space
                // - TextBoxHeight), so both end before the button.
                this.LastParentControl.Controls["KOD"].Width -= editWidth + this.Space - this.TextBoxHeight;
                this.LastParentControl.Controls["PKWIU"].Width -= editWidth + this.Space - this.TextBoxHeight;
                // Named so that code looking the button up by name can find it.
                this.LastButton.Name = "Button_ID_KARTOTEKA";
                this.LastButton.Font = new Font("Segoe UI", Schemas.TextScale(9));
                this.LastButton.Image = Galnevex.WinForms.Schemas.Image("kartoteki.png", 24, 24);
                this.LastButton.TextImageRelation = TextImageRelation.ImageAboveText;
                this.LastButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                this.LastButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
                this.LastButton.FlatStyle = FlatStyle.Flat;

            }
            

        }

        /// <summary>
        /// Event wyboru danych z listy towarów
        /// </summary>
        /// <param name="sender">Obiekt zgłaszający zdarzenie.</param>
        /// <param name="e">Parametr zdarzenia.</param>
        private void TowarUslugaClick(object sender, System.EventArgs e)
        {
            // Opens the goods and services list; the position changes only when the list returns
            // OK with a selected row.
            Galnevex.WinForms.FormBrowser browser = Galnevex.WinForms.FormController.ShowDictionary(typeof(BrowserKartoteki)) as Galnevex.WinForms.FormBrowser;

            if (browser.DialogResult == DialogResult.OK && browser.Browser.Row != null)
            {
                this.Editor["ID_KARTOTEKA"].Clear();
                this.Editor["ID_KARTOTEKA"].Value = browser.Browser.Row["ID_KARTOTEKA"];
                this.RefreshFields(true);

                // After a pick the user usually enters the quantity next, so focus moves to ILOSC
                // if that control exists.
                Control control = this.GetControl("ILOSC", null);
                if (control != null)
                    control.Focus();
            }
        }

        /// <summary>
        /// Event zachodzący w chwili otwarcia formularza.
        /// </summary>
        /// <param name="sender">Obiekt zgłaszający zdarzenie.</param>
        /// <param name="e">Parametr zdarzenia.</param>
        protected override void FormShown(object sender, System.EventArgs e)
        {
            base.FormShown(sender, e);
            // The focus jump happens only when the editor was opened with an automatic action on a
            // non-zero ID_KARTOTEKA in mode None.
            if (this.Editor.AutoActionFieldName == "ID_KARTOTEKA" && this.Editor["ID_KARTOTEKA"].AsLong != 0 && this.Editor.EditorMode == EditorMode.None)
            {
                Control control = this.GetControl("ILOSC", null);
                if (control != null)
                    control.Focus();
            }
        }

        /// <summary>
        /// Zatwierdza zmiany wprowadzone przez użytkownika.
        /// </summary>
        /// <returns>Flaga określająca powodzenie operacji.</returns>
        protected override bool Post()
        {
            // The catalogue question is asked only after the base save succeeds.
            bool post = base.Post();

            // The cast result is used only when the save succeeded.
            EditorPozycja editor = this.Editor as EditorPozycja;

            // jeżeli post zakonczony sukcesem..
            if (post)
            {
                // .. i towar lub usługa nie istnieje w bazie danych.. 
                if (editor.KartotekaDoZapisu())
                {
                    // .. a użytkownik chce zapisać nowy towar lub usługę do bazy..
                    if (Controller.QuestionYesNo("Czy chcesz zapisać towar lub usługę do bazy, aby w przyszłości nie było konieczności wpisywania wszystkich jego danych?"))
                    {
                        // .. to wykonaj zapis kartoteki;
                        editor.ZapiszKartoteke();
                    }
                }


            }

            // The base save result is returned regardless of the catalogue answer.
            return post;
        }
    }

    #endregion
}
