/*
 * Enumerations numbered from zero in declaration order, so reordering members changes their
 * numeric values.
 */
namespace TalroVia.Rachunek
{
  public enum KsiegowanieStatusOperacji
  {
    BrakPolaczenia,
    NiewlasciwaFormaKsiegowa,
    OkresZamkniety,
    DokumentNiepodlegaKsiegowaniu,
    Zaksiegowano,
    Wyksiegowano,
    Blad,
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
