namespace TalroVia.Faktura
{
    /// <summary>
    /// First argument of Browser.AddColumn(int, caption, sql, columnName, type).
    /// </summary>
    public static class Columns
    {
        /// <summary>
        /// A visible computed column; every other caller passes 0 here.
        /// </summary>
        public const int Visible = 0;
    }
}
