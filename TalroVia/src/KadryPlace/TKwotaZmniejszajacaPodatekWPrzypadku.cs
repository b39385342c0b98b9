namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Podział kwoty zmniejszającej podatek (KWOTA_ZMNIEJSZAJACA_PODATEK) w kalkulatorze płac, o
    /// wartościach z KwotaZmniejszajacaPodatek.
    /// </summary>
    public static class TKwotaZmniejszajacaPodatekWPrzypadku
    {
        /// <summary>
        /// No split with other payers: the whole monthly amount (1/12), as for a new contract.
        /// Whether the amount is deducted at all is UWZGLEDNIJ_KWOTE_WOLNA.
        /// </summary>
        public const int NIE_PRZYSLUGUJE = KwotaZmniejszajacaPodatek.Przez12;
    }
}
