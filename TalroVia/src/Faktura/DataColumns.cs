namespace TalroVia.Faktura
{
    /// <summary>
    /// Nazwy kolumn bazy danych; callers take them through nameof, so each value is its own name.
    /// </summary>
    public static class DataColumns
    {
        public const string DATA_TERMIN = nameof(DATA_TERMIN);
        public const string IDENTYFIKATOR = nameof(IDENTYFIKATOR);
        public const string ID_DOKUMENT = nameof(ID_DOKUMENT);
        public const string ID_KONTRAHENT = nameof(ID_KONTRAHENT);
        public const string ID_KRAJ = nameof(ID_KRAJ);
        public const string KRAJ = nameof(KRAJ);
        public const string NAZWA = nameof(NAZWA);
        public const string PLATNIK_NIP = nameof(PLATNIK_NIP);
        public const string PLN_NA_WALUTOWYCH = nameof(PLN_NA_WALUTOWYCH);
        public const string ROZLICZONY = nameof(ROZLICZONY);
        public const string WALUTA_IDENTYFIKATOR = nameof(WALUTA_IDENTYFIKATOR);
    }
}
