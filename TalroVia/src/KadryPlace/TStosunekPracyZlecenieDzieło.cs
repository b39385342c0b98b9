namespace TalroVia.KadryPlace
{
    /// <summary>
    /// STOSUNEK w kalkulatorze płac. Wynagrodzenia.Przelicz reads it as the share of the month
    /// worked and scales the author's costs by it; a new payment under a contract gets 1.
    /// </summary>
    public static class TStosunekPracyZlecenieDzieło
    {
        public const int UMOWA_O_PRACĘ = 1;
    }
}
