namespace TalroVia.Rachunek
{
    /// <summary>
    /// The company data asked for at the first start. The bill program asks what the invoice
    /// program asks without the warehouse edition's VAT flag, so the invoice editor serves it
    /// under this name (the program's FormEditorDaneFirmy is found by it).
    /// </summary>
    public class EditorDaneFirmy : TalroVia.Faktura.EditorDaneFirmy
    {
    }
}
