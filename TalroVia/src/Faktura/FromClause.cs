namespace TalroVia.Faktura
{
    /// <summary>
    /// Indexes of View.SetWhere slots.
    /// </summary>
    public static class FromClause
    {
        /// <summary>
        /// The browser's own filter, slot 10 as in the other browsers; the library keeps 12 to 15
        /// for itself.
        /// </summary>
        public const int Where = 10;
    }
}
