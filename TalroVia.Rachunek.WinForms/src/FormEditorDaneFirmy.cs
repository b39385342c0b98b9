namespace TalroVia.Rachunek.WinForms
{
    #region FormEditorDaneFirmy

    /// <summary>
    /// Reprezentuje formularz edycji danych firmy.
    /// </summary>
    public class FormEditorDaneFirmy : Galnevex.WinForms.FormEditor
    {
        /// <summary>
        /// Tworzy obiekt klasy FormEditorDaneFirmy.
        /// </summary>
        public FormEditorDaneFirmy()
        {
            this.Editor = new EditorDaneFirmy();
            this.MarginTop = Galnevex.WinForms.Schemas.Scale(16);
            this.Space = Galnevex.WinForms.Schemas.Scale(25);

            this.ShowInTaskbar = true;
        }

        /// <summary>
        /// Tworzy formularz.
        /// </summary>
        protected override void CreateForm()
        {
            base.CreateForm();

            // Anchored on all sides so the tab control grows with the form.
            this.LastTabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            // The form is widened by Scale(65), and the 48x48 picture goes into that strip,
            // Scale(65) in from the tab control's right edge.
            this.Width = this.Width + Galnevex.WinForms.Schemas.Scale(65);
            this.AddPictureBox(this.LastTabControl.Width - Galnevex.WinForms.Schemas.Scale(65), (int)(this.MarginTop * 1.5), "danefirmy.png", 48, 48);
        }

        /// <summary>
        /// Event zachodzący w chwili otwarcia formularza.
        /// </summary>
        /// <param name="sender">Obiekt zgłaszający zdarzenie.</param>
        /// <param name="e">Parametr zdarzenia.</param>
        protected override void FormShown(object sender, System.EventArgs e)
        {
            base.FormShown(sender, e);
            // Runs after the base handler, so the NIP field is the one left with focus.
            this.GetControl("DaneFirmy.NIP", null).Focus();
        }
    }

    #endregion
}
