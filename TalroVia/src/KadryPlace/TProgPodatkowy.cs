namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Próg podatkowy (PROG_PODATKOWY) w kalkulatorze płac, o wartościach z RodzajPodatku.
    /// </summary>
    public static class TProgPodatkowy
    {
        /// <summary>
        /// The first bracket, taxed at 17% until June 2022 and at 12% since.
        /// </summary>
        public const int PODATEK_17_PROC = RodzajPodatku.Prog1;
    }
}
