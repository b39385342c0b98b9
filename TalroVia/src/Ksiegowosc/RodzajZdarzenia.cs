namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Values of KSIEGA.RODZAJ_ZDARZENIA, which also order the entries when they are numbered.
    /// </summary>
    public static class RodzajZdarzenia
    {
        /// <summary>
        /// The opening stock count (1 January); ordinary entries are 1.
        /// </summary>
        public const int SpisZNatury = 0;

        /// <summary>
        /// The closing stock count (31 December).
        /// </summary>
        public const int SpisZNaturyKoncowy = 2;
    }
}
