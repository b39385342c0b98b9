namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Values of Company.Status.
    /// </summary>
    public static class CompanyStatus
    {
        /// <summary>
        /// The lookup found nothing; the other callers compare Status with -1.
        /// </summary>
        public const int ERROR = -1;
    }
}
