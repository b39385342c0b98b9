namespace TalroVia.Rachunek
{
    /// <summary>
    /// Bill made from the linked pro forma; EditorDokument.SetDefaultLink makes it for this type.
    /// </summary>
    public class EditorDokumentRealizuj : EditorDokument
    {
    }
}
