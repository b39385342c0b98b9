using System;
using Library = Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
  /// <summary>
  /// Edytor środka trwałego.
  /// </summary>
  public class EditorSrodkiTrwale : Library.Editor
  {
    /// <summary>
    /// Editor for a fixed asset; the fields are added in Create, after the base editor has been
    /// created.
    /// </summary>
    public EditorSrodkiTrwale()
    {
      TableName = "SRODKI_TRWALE";
      ImageFileName = "srodkitrwale.png";
    }

    /// <summary>
    /// The base Create must run before the sections are added.
    /// </summary>
    public override void Create()
    {
      base.Create();

      // Stwórz sekcję danych podstawowych
      AddSection("Dane podstawowe");
      AddDataField("Określenie środka trwałego", "NAZWA", Library.EditorFieldType.Text, true, 0, "", null);
      AddDataField("Symbol ST", "KST", Library.EditorFieldType.Text, true, 0, "", null);
      // The method is stored as a number; the calculation reads 1 as declining balance and 2 as a
      // one-off write-off.
      AddDataField("Metoda amortyzacji", "METODA", new MetodaAmortyzacji(), true, null, false);
      AddDataField("Stawka amortyzacji", "STAWKA", Library.EditorFieldType.Number2, true, 0, "", null);
      // This field is optional, but declining balance only raises the write-off when it is filled.
      AddDataField("Współczynnik podwyższający", "WSPOLCZYNNIK_PODWYZSZAJACY", Library.EditorFieldType.Number2, false, 0, "", null);
      AddDataField("Amortyzacja podlega odliczeniu od podatku", "PODLEGA_ODLICZENIU", Library.EditorFieldType.CheckBox, false, 0, "", null);
      AddDataField("Data nabycia", "DATA_NABYCIA", Library.EditorFieldType.Date, true, 0, "", null);
      AddDataField("Data przyjęcia do użytkowania", "DATA_PRZYJECIA", Library.EditorFieldType.Date, true, 0, "", null);
      AddDataField("Dokument stwierdzający nabycie", "DOKUMENT", Library.EditorFieldType.Text, true, 0, "", null);
      AddDataField("Wartość początkowa", "WARTOSC_POCZATKOWA", Library.EditorFieldType.Number2, true, 0, "", null);

      // Stwórz sekcję danych dodatkowych
      AddSection("Dane dodatkowe");
      AddDataField("Numer inwentarzowy", "NUMER_INWENTARZOWY", Library.EditorFieldType.Text, false, 0, "", null);
      AddDataField("Dostawca / Wykonwaca / Producent", "PRODUCENT", Library.EditorFieldType.Text, false, 0, "", null);
      AddDataField("Rok produkcji", "ROK_PRODUKCJI", Library.EditorFieldType.Text, false, 0, "", null);
      AddDataField("Numer fabryczny", "NUMER_FABRYCZNY", Library.EditorFieldType.Text, false, 0, "", null);
      AddDataField("Miejsce użytkowania", "MIEJSCE_UZYTKOWANIA", Library.EditorFieldType.Text, false, 0, "", null);
      AddDataField("Osoba odpowiedzialna materialnie", "OSOBA_ODPOWIEDZIALNA", Library.EditorFieldType.Text, false, 0, "", null);
      AddDataField("Numer dokumentu OT", "NUMER_OT", Library.EditorFieldType.Text, false, 0, "", null);
      AddDataField("Uwagi", "UWAGI", Library.EditorFieldType.TextBreak, false, 0, "", null);

      // Stwórz sekcję ulepszeń
      AddSection("Ulepszenia", new BrowserSrodkiTrwaleUlepszenia(), false);

      // Stwórz sekcję likwidacji
      AddSection("Likwidacja");
      AddDataField("Środek trwały zlikwidowany", "ZLIKWIDOWANY", Library.EditorFieldType.CheckBox, false, 0, "", null);
      AddDataField("Data likwidacji lub zbycia", "DATA_LIKWIDACJI", Library.EditorFieldType.DateEmpty, false, 0, "", null);
      AddDataField("Przyczyna likwidacji", "PRZYCZYNA_LIKWIDACJI", Library.EditorFieldType.Text, false, 0, "", null);
    }

    /// <summary>
    /// Defaults for a new asset: straight-line (METODA 0), deductible, and all dates set to today.
    /// </summary>
    protected override void SetDefault()
    {
      // Ustaw domyślne wartości
      this["RODZAJ"].Value = 0;
      this["RODZAJ_DOKUMENTU"].Value = 4;
      this["DATA_NABYCIA"].Value = DateTime.Now.Date;
      this["DATA_PRZYJECIA"].Value = DateTime.Now.Date;
      // The liquidation date is filled with today even though the asset is not marked as
      // liquidated.
      this["DATA_LIKWIDACJI"].Value = DateTime.Now.Date;
      this["ZLIKWIDOWANY"].Value = false;
      this["PODLEGA_ODLICZENIU"].Value = true;
      this["METODA"].Value = MetodaAmortyzacji.Liniowa;
    }

    protected override void SaveData()
    {
      // Zapisz dane
      base.SaveData();
    }
  }
}
