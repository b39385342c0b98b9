using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Kodowanie polskich znaków drukarki fiskalnej (DrukarkaFiskalna.StronaKodowa)
    /// </summary>
    public class DrukarkaFiskalnaStronaKodowa : Collection<DataFieldListItem>
    {
        /// <summary>
        /// 0 is the default set by both programs at start-up.
        /// </summary>
        public const int Windows1250 = 0;
        public const int Mazovia = 1;
        public const int Latin2 = 2;
        public const int BezPolskichZnakow = 3;

        public DrukarkaFiskalnaStronaKodowa()
            : base()
        {
            Add(new DataFieldListItem(Windows1250, "Windows-1250"));
            Add(new DataFieldListItem(Mazovia, "Mazovia"));
            Add(new DataFieldListItem(Latin2, "Latin 2 (CP852)"));
            Add(new DataFieldListItem(BezPolskichZnakow, "Bez polskich znaków"));
        }
    }
}
