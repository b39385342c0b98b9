/*
 * Lists unsettled documents as a read-only grid of amounts, due dates and payment state. The
 * constructor defines the columns, sums and the settlement option. OpenGrid briefly turns some
 * sort columns into SQL ordering expressions, opens the grid, then puts the user's sort settings
 * back. The default sort column DATA_TERMIN2 is a computed alias, so the first open already goes
 * through that rewrite.
 */
using Galnevex.Library;

namespace TalroVia.Faktura {
  public class BrowserNaleznosciZobowiazania : Browser {

    public BrowserNaleznosciZobowiazania() {
      TableName = "NAGLOWEK";
      SortColumn = "DATA_TERMIN2";
      // Shows only documents with ROZLICZONY false, so rows leave the list once they are settled.
      SetWhere(10, "ROZLICZONY = FALSE");
      DefiniujKolumny();
      SubTitle = "@NAZWA";
    }

    protected virtual void DefiniujKolumny() {
      AddColumn("ID_DOKUMENT");
      AddColumn("DATA_TERMIN");
      AddColumn("Rodzaj dokumentu", "NAZWA", "DOKUMENT", GridColumnType.AlphaNumeric);
      AddColumn("Numer dokumentu", "NUMER", GridColumnType.AlphaNumeric);
      AddColumn("Dotyczy zamówienia", "NUMER_DODATKOWY", GridColumnType.AlphaNumeric);
      AddColumn("Osoba wystawiająca", "OSOBA_WYSTAWIAJACA", GridColumnType.AlphaNumeric);
      AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
      AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.Date);
      AddColumn("Suma netto [zł]", "SUMA_NETTO_PLN", GridColumnType.Number);
      AddColumn("Suma VAT [zł]", "SUMA_VAT_PLN", GridColumnType.Number);
      AddColumn("Suma brutto [zł]", "SUMA_BRUTTO_PLN", GridColumnType.Number);
      AddColumn("Suma netto", "SUMA_NETTO", GridColumnType.Number);
      AddColumn("Suma VAT", "SUMA_VAT", GridColumnType.Number);
      AddColumn("Suma brutto", "SUMA_BRUTTO", GridColumnType.Number);
      AddColumn("Symbol waluty", "WALUTA_SYMBOL", GridColumnType.AlphaNumeric);
      AddColumn("Do zapłaty", "DO_ZAPLATY", GridColumnType.Number);
      AddColumn("Do zapłaty [zł]", "DO_ZAPLATY_PLN", GridColumnType.Number);
      AddColumn("Forma płatności", "PLATNOSC_IDENTYFIKATOR", GridColumnType.AlphaNumeric);
      AddColumn("Zapłacono", "ZAPLACONO", GridColumnType.Boolean);
      AddColumn("Split payment", "SPLIT_PAYMENT", GridColumnType.Boolean);
      // The due date appears only while the document is unpaid: the expression gives NULL once
      // ZAPLACONO is TRUE. It is exposed as DATA_TERMIN2 so it stays separate from the raw
      // DATA_TERMIN column added above.
      AddColumn(Columns.Visible, "Termin płatności", "IIf(ZAPLACONO = TRUE, NULL, DATA_TERMIN)", "DATA_TERMIN2", GridColumnType.Date);
      AddColumn(Columns.Visible, "Liczba dni terminu płatności", "IIf(ZAPLACONO = TRUE, NULL, DNI_TERMIN)", "DNI_TERMIN2", GridColumnType.SortingSmallNumber);
      AddColumn("Zapłacono", "KWOTA_ZAPLACONO", GridColumnType.Number);
      AddColumn("Zapłacono [zł]", "KWOTA_ZAPLACONO_PLN", GridColumnType.Number);
      AddColumn("Pozostało do zapłaty", "KWOTA_POZOSTALO", GridColumnType.Number);
      AddColumn("Pozostało do zapłaty [zł]", "KWOTA_POZOSTALO_PLN", GridColumnType.Number);
      AddColumn("Identyfikator waluty", "WALUTA_IDENTYFIKATOR", GridColumnType.AlphaNumeric);
      AddColumn("Kurs walutowy [zł]", "WALUTA_KURS", GridColumnType.Rate);
      // Totals are added only for the columns converted to zł, not for the amounts in the document
      // currency.
      AddSum("Do zapłaty [zł]", "DO_ZAPLATY_PLN", "zł", "");
      AddSum("Zapłacono [zł]", "KWOTA_ZAPLACONO_PLN", "zł", "");
      AddSum("Pozostało do zapłaty [zł]", "KWOTA_POZOSTALO_PLN", "zł", "");
      // Settlement goes through EditorDokumentRozlicz, bound to Ctrl+Z, because the grid itself is
      // read-only.
      AddOption(typeof(EditorDokumentRozlicz), OptionActions.Settlement, "Rozlicz", "rozliczenia.png", "Rozlicz dokument...", "Z,Control", "Kliknij, aby rozliczyć dokument...");
      SetDefaultVisible("DOKUMENT_NAZWA, NUMER, DATA_WYSTAWIENIA, PLATNIK_NAZWA, PLATNIK_MIEJSCOWOSC, PLATNOSC_IDENTYFIKATOR, DATA_TERMIN2, KWOTA_POZOSTALO_PLN");
      IsReadOnly = true;
    }

    /// <summary>
    /// SortColumn and SortDescending are swapped for an explicit ordering only for the duration of
    /// base.OpenGrid. Any other sort column passes through unchanged.
    /// </summary>
    public override void OpenGrid() {
      bool UlatwionoSortowanie = false;
      string SortColumnOryginal = SortColumn;
      bool SortDescendingOryginal = SortDescending;
      // Sorting by number or by issue date both order by issue date, then header ID to break ties.
      // For example, NUMER descending becomes "DATA_WYSTAWIENIA DESC, T730393937.ID_NAGLOWEK
      // DESC".
      if (SortColumn == "NUMER" | SortColumn == "DATA_WYSTAWIENIA") {
        if (SortDescending)
          SortColumn = "DATA_WYSTAWIENIA DESC, T730393937.ID_NAGLOWEK DESC";
        else
          SortColumn = "DATA_WYSTAWIENIA, T730393937.ID_NAGLOWEK";
        // The direction is already written into the string, so the separate descending flag is
        // cleared for the base call.
        SortDescending = false;
        UlatwionoSortowanie = true;
      }
      else if (SortColumn == "DATA_TERMIN2") {
        if (SortDescending)
          SortColumn = "IIf(ZAPLACONO = TRUE, NULL, DATA_TERMIN) DESC";
        else
          SortColumn = "IIf(ZAPLACONO = TRUE, NULL, DATA_TERMIN)";
        SortDescending = false;
        UlatwionoSortowanie = true;
      }
      else if (SortColumn == "DNI_TERMIN2") {
        if (SortDescending)
          SortColumn = "IIf(ZAPLACONO = TRUE, NULL, DNI_TERMIN) DESC";
        else
          SortColumn = "IIf(ZAPLACONO = TRUE, NULL, DNI_TERMIN)";
        SortDescending = false;
        UlatwionoSortowanie = true;
      }
      base.OpenGrid();
      // The original column and direction are restored only when they were rewritten, so the grid
      // keeps reporting the column the user picked.
      if (UlatwionoSortowanie) {
        SortColumn = SortColumnOryginal;
        SortDescending = SortDescendingOryginal;
      }
    }
  }
}
