namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Znacznik widoków księgowych w wersji uproszczonej; WidokKsiegowy sprawdza go przez "is".
    /// </summary>
    public interface WidokUproszczony
    {
    }
}
