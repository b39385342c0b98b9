namespace TalroVia.Faktura
{
    /// <summary>
    /// Nazwy sekcji i kluczy ustawień parametrów wydruków.
    /// </summary>
    public static class Constants
    {
        public static class Configs
        {
            /// <summary>
            /// Sections, the same as the Rachunek printouts use.
            /// </summary>
            public static class Extensions
            {
                public const string NotaOdsetkowa = "NotaOdsetkowa";
            }

            /// <summary>
            /// Keys of the interest note parameters.
            /// </summary>
            public static class NotaOdsetkowa
            {
                public const string RodzajOdsetek = nameof(RodzajOdsetek);
                public const string StopaProcentowa = nameof(StopaProcentowa);
                public const string IloscDni = nameof(IloscDni);
                public const string PodpisWierzyciela = nameof(PodpisWierzyciela);
            }
        }
    }
}
