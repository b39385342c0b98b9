/*
 * Enumerations for the Faktura namespace. Three of them give their members explicit numbers, so
 * stored values keep their meaning if members are reordered.
 */
namespace TalroVia.Faktura
{
  /// <summary>
  /// Numbering starts at 1, so a zero value matches no member.
  /// </summary>
  public enum Aplikacja
  {
    FakturaVAT = 1,
    SprzedazMagazyn = 2
  }

  public enum WidokZestawieniaVAT
  {
    PLN,
    Waluta,
    Podglad
  }

  public enum HistoriaObrotuRodzaj
  {
    StanPoczatkowy = 1,
    Dokument = 2,
    Inwentaryzacja = 3
  }

  public enum KsiegowanieStatusOperacji
  {
    BrakPolaczenia,
    NiewlasciwaFormaKsiegowa,
    OkresZamkniety,
    DokumentNiepodlegaKsiegowaniu,
    Zaksiegowano,
    Wyksiegowano,
    Blad,
    Niezaksiegowany
  }

  public enum TranslatorLanguage
  {
    Polish,
    English,
    German,
    French,
    Spanish,
    Italian,
    Czech,
    Slovak,
    Ukrainian,
    Russian,
    Hungarian,
    Sweden
  }
}
