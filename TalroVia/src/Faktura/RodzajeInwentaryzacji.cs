using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Lista rodzajów cen do inwentaryzacji (INWENTARYZACJA_NAGLOWEK.RODZAJ_CEN)
    /// </summary>
    public class RodzajeInwentaryzacji : Collection<DataFieldListItem>
    {
        /// <summary>
        /// 0-3 and 7-10 are the card's net and gross prices 1 to 4; 4-6 and 11-13 the net and
        /// gross prices from stock as of the stock-take date; 14 the price from the latest closed
        /// stock-take. The numbers follow Inwentaryzacja.PodajCene.
        /// </summary>
        public const int Cena1Netto = 0;
        public const int Cena2Netto = 1;
        public const int Cena3Netto = 2;
        public const int Cena4Netto = 3;
        public const int OstatniaNetto = 4;
        public const int SredniaNetto = 5;
        public const int SredniaDostawNetto = 6;
        public const int Cena1Brutto = 7;
        public const int Cena2Brutto = 8;
        public const int Cena3Brutto = 9;
        public const int Cena4Brutto = 10;
        public const int OstatniaBrutto = 11;
        public const int SredniaBrutto = 12;
        public const int SredniaDostawBrutto = 13;
        public const int OstatniaInwentaryzacja = 14;

        public RodzajeInwentaryzacji()
            : base()
        {
            // The names of prices 1 to 4 come from the Ogolne settings, as in RodzajeCen.
            for (int i = 1; i <= 4; i++)
                Add(new DataFieldListItem(Cena1Netto + i - 1, Settings.ReadString("Ogolne", "Cena" + i, "") + " netto"));
            Add(new DataFieldListItem(OstatniaNetto, "Ostatnia cena zakupu netto"));
            Add(new DataFieldListItem(SredniaNetto, "Średnia cena zakupu netto"));
            Add(new DataFieldListItem(SredniaDostawNetto, "Średnia cena zakupu netto z ostatnich dostaw"));
            for (int i = 1; i <= 4; i++)
                Add(new DataFieldListItem(Cena1Brutto + i - 1, Settings.ReadString("Ogolne", "Cena" + i, "") + " brutto"));
            Add(new DataFieldListItem(OstatniaBrutto, "Ostatnia cena zakupu brutto"));
            Add(new DataFieldListItem(SredniaBrutto, "Średnia cena zakupu brutto"));
            Add(new DataFieldListItem(SredniaDostawBrutto, "Średnia cena zakupu brutto z ostatnich dostaw"));
            Add(new DataFieldListItem(OstatniaInwentaryzacja, "Cena z ostatniej inwentaryzacji"));
        }

        /// <summary>
        /// Tells whether the prices of a stock-take are net or gross, as WyliczanieCen.OdNetto or
        /// WyliczanieCen.OdBrutto. Codes 7 to 13 are gross; every other code, 14 included, is net.
        /// </summary>
        public static int RodzajCeny(int rodzajCen)
        {
            if (rodzajCen >= Cena1Brutto && rodzajCen <= SredniaDostawBrutto)
                return WyliczanieCen.OdBrutto;
            return WyliczanieCen.OdNetto;
        }
    }
}
