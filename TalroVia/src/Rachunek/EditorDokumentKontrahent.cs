namespace TalroVia.Rachunek
{
    /// <summary>
    /// Document editor opened from the contractor view, with the selected contractor already filled
    /// in.
    /// </summary>
    public class EditorDokumentKontrahent : EditorDokument
    {
        protected override void SetDefault()
        {
            base.SetDefault();

            // ValueChanged is called by hand so that filling the contractor in code runs the same
            // handling as a user choosing it.
            this["ID_KONTRAHENT"].Value = OwnerView.Id;

            ValueChanged(this["ID_KONTRAHENT"]);
        }
    }
}
