namespace TalroVia.Faktura
{
    /// <summary>
    /// Nazwy tabel bazy danych; callers take them through nameof, so each value is its own name.
    /// </summary>
    public static class DataTables
    {
        public const string KONTRAHENT = nameof(KONTRAHENT);
        public const string KRAJ = nameof(KRAJ);
        public const string WALUTA = nameof(WALUTA);
    }
}
