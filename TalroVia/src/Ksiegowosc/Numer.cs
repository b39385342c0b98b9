namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Rodzaje numeracji dla Numerator.Przenumeruj, o wartościach z RodzajNumeracji.
    /// </summary>
    public static class Numer
    {
        /// <summary>
        /// Also the Miesieczna value of RodzajNumeracjiDokumentow (1).
        /// </summary>
        public const int MIESIECZNIE = RodzajNumeracji.Miesieczna;
        public const int KWARTALNIE = RodzajNumeracji.Kwartalna;
        public const int ROCZNIE = RodzajNumeracji.Roczna;
    }
}
