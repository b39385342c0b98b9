/*
 * Computes VAT amounts for invoice lines: conversions between net, VAT and gross at a given rate,
 * and the discounted unit prices and line totals of one position in the invoice currency and in
 * złoty. Each conversion has three overloads, and the long and string ones fetch the rate through
 * Stawka and hand it to the decimal overload that does the arithmetic. ObliczWartosci combines
 * these conversions with Zaokraglij, which rounds unit prices to a configured precision, while
 * line totals are rounded to two places.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
  public class KalkulatorCen
  {
    /// <summary>
    /// Rounds a unit price to the place count held in IloscMiejscCena.LiczbaMiejsc at call time, so
    /// changing that setting changes every discounted unit price ObliczWartosci produces.
    /// </summary>
    public decimal Zaokraglij(decimal wartosc)
    {
      if (IloscMiejscCena.LiczbaMiejsc == 2)
        return Utils.Round2(wartosc);
      else
        return Utils.RoundN(wartosc, IloscMiejscCena.LiczbaMiejsc);
    }

    /// <summary>
    /// Reads STAWKA from the VAT row matching ID_VAT; the rate is a percentage (23 means 23%), as
    /// every conversion's division by 100 assumes.
    /// </summary>
    public decimal Stawka(long idVAT)
    {
      return Utils.ToDecimal(DataBase.SimpleSelect("STAWKA", "VAT", "ID_VAT = " + idVAT.ToString(), "", ""));
    }

    /// <summary>
    /// Same rate lookup keyed on IDENTYFIKATOR, with the condition built by
    /// DataFunctions.WhereEquals.
    /// </summary>
    public decimal Stawka(string identyfikator)
    {
      return Utils.ToDecimal(DataBase.SimpleSelect("STAWKA", "VAT", DataFunctions.WhereEquals("IDENTYFIKATOR", identyfikator), "", ""));
    }

    /// <summary>
    /// VAT is net times rate over 100, rounded to precyzja places: 100 at 23 gives 23.00.
    /// </summary>
    public decimal ObliczVATOdNetto(decimal netto, decimal stawka, int precyzja)
    {
      if (precyzja == 2)
        return Utils.Round2(netto * stawka / 100);
      else
        return Utils.RoundN(netto * stawka / 100, precyzja);
    }

    public decimal ObliczVATOdNetto(decimal netto, long idVAT, int precyzja)
    {
      return ObliczVATOdNetto(netto, Stawka(idVAT), precyzja);
    }

    public decimal ObliczVATOdNetto(decimal netto, string identyfikator, int precyzja)
    {
      return ObliczVATOdNetto(netto, Stawka(identyfikator), precyzja);
    }

    /// <summary>
    /// Gross is net plus the already rounded VAT, so net and VAT add up to it exactly: 100 at 23
    /// gives 123.00.
    /// </summary>
    public decimal ObliczBruttoOdNetto(decimal netto, decimal stawka, int precyzja)
    {
      return netto + ObliczVATOdNetto(netto, stawka, precyzja);
    }

    public decimal ObliczBruttoOdNetto(decimal netto, long idVAT, int precyzja)
    {
      return ObliczBruttoOdNetto(netto, Stawka(idVAT), precyzja);
    }

    public decimal ObliczBruttoOdNetto(decimal netto, string identyfikator, int precyzja)
    {
      return ObliczBruttoOdNetto(netto, Stawka(identyfikator), precyzja);
    }

    /// <summary>
    /// Divides the rate back out: 123 at 23 gives 123 / 1.23 = 100.00.
    /// </summary>
    public decimal ObliczNettoOdBrutto(decimal brutto, decimal stawka, int precyzja)
    {
      if (precyzja == 2)
        return Utils.Round2(brutto / (1 + (stawka / 100)));
      else
        return Utils.RoundN(brutto / (1 + (stawka / 100)), precyzja);
    }

    public decimal ObliczNettoOdBrutto(decimal brutto, long idVAT, int precyzja)
    {
      return ObliczNettoOdBrutto(brutto, Stawka(idVAT), precyzja);
    }

    public decimal ObliczNettoOdBrutto(decimal netto, string identyfikator, int precyzja)
    {
      return ObliczNettoOdBrutto(netto, Stawka(identyfikator), precyzja);
    }

    /// <summary>
    /// VAT is whatever remains after the rounded net, so net and VAT always add back to the given
    /// gross: 123 at 23 gives 23.00.
    /// </summary>
    public decimal ObliczVATOdBrutto(decimal brutto, decimal stawka, int precyzja)
    {
      return brutto - ObliczNettoOdBrutto(brutto, stawka, precyzja);
    }

    public decimal ObliczVATOdBrutto(decimal brutto, long idVAT, int precyzja)
    {
      return ObliczVATOdBrutto(brutto, Stawka(idVAT), precyzja);
    }

    public decimal ObliczVATOdBrutto(decimal netto, string identyfikator, int precyzja)
    {
      return ObliczVATOdBrutto(netto, Stawka(identyfikator), precyzja);
    }

    /// <summary>
    /// Inverts VAT = net × rate: 23 at 23 gives 23 / 0.23 = 100.00; a rate of 0 divides by zero and
    /// throws DivideByZeroException.
    /// </summary>
    public decimal ObliczNettoOdVAT(decimal vat, decimal stawka, int precyzja)
    {
      if (precyzja == 2)
        return Utils.Round2(vat / (stawka / 100));
      else
        return Utils.RoundN(vat / (stawka / 100), precyzja);
    }

    public decimal ObliczNettoOdVAT(decimal vat, long idVAT, int precyzja)
    {
      return ObliczNettoOdVAT(vat, Stawka(idVAT), precyzja);
    }

    public decimal ObliczNettoOdVAT(decimal vat, string identyfikator, int precyzja)
    {
      return ObliczNettoOdVAT(vat, Stawka(identyfikator), precyzja);
    }

    /// <summary>
    /// Gross = VAT × (1 + rate) / rate: 23 at 23 gives 23 × 1.23 / 0.23 = 123.00; a zero rate
    /// throws as above.
    /// </summary>
    public decimal ObliczBruttoOdVAT(decimal vat, decimal stawka, int precyzja)
    {
      if (precyzja == 2)
        return Utils.Round2(vat * (1 + (stawka / 100)) / (stawka / 100));
      else
        return Utils.RoundN(vat * (1 + (stawka / 100)) / (stawka / 100), precyzja);
    }

    public decimal ObliczBruttoOdVAT(decimal vat, long idVAT, int precyzja)
    {
      return ObliczBruttoOdVAT(vat, Stawka(idVAT), precyzja);
    }

    public decimal ObliczBruttoOdVAT(decimal vat, string identyfikator, int precyzja)
    {
      return ObliczBruttoOdVAT(vat, Stawka(identyfikator), precyzja);
    }

    public void ObliczWartosci(int wyliczanieCen, bool rabatOdWartosci, decimal cenaZakupu, decimal cenaNetto, decimal cenaBrutto, decimal rabat, decimal ilosc, decimal stawkaVAT, out decimal cenaNettoRabat, out decimal cenaBruttoRabat, out decimal wartoscNetto, out decimal wartoscVAT, out decimal wartoscBrutto, out decimal wartoscNettoPLN, out decimal wartoscVATPLN, out decimal wartoscBruttoPLN, decimal kurs, bool proceduraMarzy, bool korekta)
    {
      // Turns the discount percentage into a multiplier: rabat 10 gives 0.9, rabat 0 gives 1.
      decimal tmpRabat = (100 - rabat) / 100;

      if (proceduraMarzy)
      {
        // Margin scheme: VAT is charged only on the margin, and wyliczanieCen and rabatOdWartosci
        // are not used in this branch. r1 is the discounted gross price minus the purchase price
        // divided by kurs, times quantity, in the invoice currency; r2 is the same margin in
        // złoty. Gross 200, purchase 77, kurs 1 and quantity 1 give r1 = 123, VAT 23 and net 100.
        // A kurs of 0 throws.
        decimal r1 = (cenaBrutto * tmpRabat - (cenaZakupu / kurs)) * ilosc;
        decimal r2 = (cenaBrutto * tmpRabat * kurs - cenaZakupu) * ilosc;

        // The discount factor is applied to the unit net price, as outside the margin scheme.
        cenaNettoRabat = Zaokraglij(cenaNetto * tmpRabat);
        cenaBruttoRabat = Zaokraglij(cenaBrutto * tmpRabat);
        wartoscVAT = ObliczVATOdBrutto(r1, stawkaVAT, 2);
        // A purchase price above the selling price makes the margin and its VAT negative; outside
        // corrections that VAT is forced to 0, and the net then carries the whole negative margin.
        if (wartoscVAT < 0 && !korekta)
          wartoscVAT = 0;
        wartoscNetto = r1 - wartoscVAT;
        // Gross is the full discounted line value, not the margin, so net plus VAT does not equal
        // gross in this branch.
        wartoscBrutto = Utils.Round2(cenaBrutto * tmpRabat * ilosc);
        wartoscVATPLN = ObliczVATOdBrutto(r2, stawkaVAT, 2);
        if (wartoscVATPLN < 0 && !korekta)
          wartoscVATPLN = 0;
        wartoscNettoPLN = r2 - wartoscVATPLN;
        wartoscBruttoPLN = Utils.Round2(cenaBrutto * tmpRabat * ilosc * kurs);
      }
      else
      {
        cenaNettoRabat = Zaokraglij(cenaNetto * tmpRabat);
        cenaBruttoRabat = Zaokraglij(cenaBrutto * tmpRabat);

        // The net branch fixes the net total and adds VAT to it, while the gross branch fixes the
        // gross total and splits it, so each keeps its own starting side exact.
        if (wyliczanieCen == WyliczanieCen.OdNetto)
        {
          // With rabatOdWartosci the discount is applied to the rounded undiscounted line total,
          // so unit-price rounding is not multiplied by quantity. Net 10, quantity 3 and rabat 10
          // give 27 either way; the two paths differ only when the discounted unit price needs
          // rounding.
          if (rabatOdWartosci)
            wartoscNetto = Utils.Round2(Zaokraglij(cenaNetto * ilosc) * tmpRabat);
          else
            wartoscNetto = Utils.Round2(cenaNettoRabat * ilosc);
          // Złoty VAT comes from the złoty net, not from the currency VAT times kurs, so each
          // currency's net, VAT and gross add up on their own.
          wartoscNettoPLN = Utils.Round2(wartoscNetto * kurs);
          wartoscVAT = ObliczVATOdNetto(wartoscNetto, stawkaVAT, 2);
          wartoscVATPLN = ObliczVATOdNetto(wartoscNettoPLN, stawkaVAT, 2);
          wartoscBrutto = wartoscNetto + wartoscVAT;
          wartoscBruttoPLN = wartoscNettoPLN + wartoscVATPLN;
        }
        else
        {
          if (rabatOdWartosci)
            wartoscBrutto = Utils.Round2(Zaokraglij(cenaBrutto * ilosc) * tmpRabat);
          else
            wartoscBrutto = Utils.Round2(cenaBruttoRabat * ilosc);
          wartoscBruttoPLN = Utils.Round2(wartoscBrutto * kurs);
          // Net is derived from the rounded gross and VAT is the remainder, so a gross total of
          // 123 at 23 gives net 100 and VAT 23.
          wartoscNetto = ObliczNettoOdBrutto(wartoscBrutto, stawkaVAT, 2);
          wartoscNettoPLN = ObliczNettoOdBrutto(wartoscBruttoPLN, stawkaVAT, 2);
          wartoscVAT = wartoscBrutto - wartoscNetto;
          wartoscVATPLN = wartoscBruttoPLN - wartoscNettoPLN;
        }
      }
    }
  }
}
