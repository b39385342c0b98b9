/*
 * Enumerations and groups of int constants for the Ksiegowosc namespace. The constant groups are
 * plain int fields, so they compare directly with stored numbers without casts.
 */
namespace TalroVia.Ksiegowosc
{
  public enum Aplikacja
  {
    Ksiega,
    Ryczalt,
    MalaKsiegowosc,
    PelnaRachunkowosc,
  }

  public enum OkresKsiegowy
  {
    Miesieczny,
    Kwartalny,
    Roczny
  }

  public static class RodzajDokumentuVat
  {
    public const int
      SprzedazFakturaVat = 2,
      ZakupFakturaVat = 10,
      ZakupWnt = 82;
  }

  public static class RodzajOdwrotnegoObciazenia
  {
    /// <summary>
    /// Brak is -1, outside the 0 to 1 range taken by the other two members.
    /// </summary>
    public const int
      Brak = -1,
      DostawaTowarow = 0,
      SwiadczenieUslug = 1;
  }

  public static class RodzajSrodkaTrwalego
  {
    public const int
      SrodekTrwaly = 0;
  }

  public static class RodzajZdarzeniaKsiegowego
  {
    public const int
      RemanentPoczatkowy = 0,
      Zwykle = 1,
      RemanentKoncowy = 2;
  }

  public static class SposobNabyciaSrodkaTrwalego
  {
    public const int Faktura = 4;
  }

  /// <summary>
  /// Declared internal, so it is visible only inside this assembly.
  /// </summary>
  internal enum RodzajZaliczkiPodatkowej
  {
    Ksiega,
    Ryczalt
  }
}
