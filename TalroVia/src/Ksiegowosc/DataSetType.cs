namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Indexes of View.SetWhere slots.
    /// </summary>
    public static class DataSetType
    {
        /// <summary>
        /// The filter of the rows shown, slot 10 as in the other book views.
        /// </summary>
        public const int Visible = 10;
    }
}
