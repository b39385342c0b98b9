namespace TalroVia.Rachunek
{
    /// <summary>
    /// Correction of the linked document; EditorDokument.SetDefaultLink makes the correction for
    /// this type.
    /// </summary>
    public class EditorDokumentKoryguj : EditorDokument
    {
    }
}
