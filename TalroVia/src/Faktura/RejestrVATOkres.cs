/*
 * Two integer period codes for the VAT register: Miesieczny is 0 and Kwartalny is 1.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class RejestrVATOkres
    {
        public const int Miesieczny = 0;

        public const int Kwartalny = 1;
    }
}
