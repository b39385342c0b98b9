namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Koszty uzyskania przychodu w kalkulatorze płac, o wartościach z KosztUzyskania.
    /// </summary>
    public static class TKosztyUzyskaniaPrzychodu
    {
        public const int STANDARDOWY = KosztUzyskania.Standardowe;
    }
}
