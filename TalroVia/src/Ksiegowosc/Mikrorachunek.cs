/*
 * Builds formatted bank account numbers from a NIP. A fixed digit prefix plus the NIP digits gets
 * two IBAN-style check digits in front and is then split into space-separated groups. Podatkowy
 * and ZUS differ only in their prefix and the trailing zeros.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class Mikrorachunek
    {
        /// <summary>
        /// Computes mod 97 over the digits plus a fixed suffix, one character at a time, keeping
        /// the running value small. The result is 98 minus the remainder, zero-padded; for example,
        /// a remainder of 90 gives "08".
        /// </summary>
        private string SumaKontrolna(string iban)
        {
            string wartosc = iban + "252100";
            int suma = 0;
            for (int i = 0; i < wartosc.Length; i++)
            {
                suma = (10 * suma + Utils.ToInt(wartosc[i])) % 97;
            }
            suma = 98 - suma;
            string sumaString = suma.ToString();
            if (sumaString.Length == 1)
            {
                return "0" + sumaString;
            }
            return sumaString;
        }

        /// <summary>
        /// Each space shifts the rest of the string, so the positions grow by 5. A 26-character
        /// number becomes 2 characters followed by six groups of 4. Input shorter than 22
        /// characters makes Insert throw ArgumentOutOfRangeException.
        /// </summary>
        private string Formatuj(string iban)
        {
            iban = iban.Insert(2, " ");
            iban = iban.Insert(7, " ");
            iban = iban.Insert(12, " ");
            iban = iban.Insert(17, " ");
            iban = iban.Insert(22, " ");
            iban = iban.Insert(27, " ");
            return iban;
        }

        public string Podatkowy(string nip)
        {
            string iban = "101000712222" + Utils.OnlyNumbers(nip) + "00";
            return Formatuj(SumaKontrolna(iban) + iban);
        }

        public string ZUS(string nip)
        {
            string iban = "60000002026001" + Utils.OnlyNumbers(nip);
            return Formatuj(SumaKontrolna(iban) + iban);
        }
    }
}
