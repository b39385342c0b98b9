/*
 * Derives a company's tax and ZUS micro-account numbers from its NIP. Each public method builds a
 * fixed-prefix digit string, prepends two mod-97 check digits from SumaKontrolna, and spaces the
 * result with Formatuj.
 */
namespace TalroVia.KadryPlace
{
  public class Mikrorachunek
  {
    private string SumaKontrolna(string iban)
    {
      string s = iban + "252100";
      int suma = 0;
      for (int n = 0; n < s.Length; n++)
      {
        suma = ((10 * suma) + Galnevex.Library.Utils.ToInt(s[n])) % 97;
      }
      suma = 98 - suma;
      string znaki = suma.ToString();
      // The result of 98 minus a remainder from 0 to 96 lies between 2 and 98, so padding keeps it
      // two characters. For example, a remainder of 95 gives 3, which becomes "03".
      if (znaki.Length == 1)
        return "0" + znaki;
      return znaki;

    }

    private string Formatuj(string iban)
    {
      // Each index already counts the spaces added before it, which gives 2 characters and then
      // groups of 4: 26 digits become "CC DDDD DDDD DDDD DDDD DDDD DDDD". Input shorter than 22
      // characters makes the last Insert throw.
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
      var iban = "101000712222" + Galnevex.Library.Utils.OnlyNumbers(nip) + "00";
      return Formatuj(SumaKontrolna(iban) + iban);
    }

    public string ZUS(string nip)
    {
      var iban = "60000002026001" + Galnevex.Library.Utils.OnlyNumbers(nip);
      return Formatuj(SumaKontrolna(iban) + iban);
    }
  }
}
