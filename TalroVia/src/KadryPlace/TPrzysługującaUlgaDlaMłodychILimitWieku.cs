namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Rodzaj ulgi (ULGA_DLA_SREDNIEJ_RODZAJ) w kalkulatorze płac, o wartościach z
    /// UlgaDlaKlasySredniej.
    /// </summary>
    public static class TPrzysługującaUlgaDlaMłodychILimitWieku
    {
        public const int BEZ_ULGI = UlgaDlaKlasySredniej.Brak;
    }
}
