/*
 * Lists document headers from NAGLOWEK as receivables, left-joined to KONTRAHENT, with two
 * computed columns (overdue flag and days overdue) whose SQL depends on the database engine.
 * Filtering uses numbered where slots: slot 1 for settlement status, slot 2 to exclude pro forma
 * document types, and slot 3 for the overdue-only filter. With tylkoNaleznosci set, slot 1 is
 * fixed to unsettled rows and no filter menu is built. Otherwise three checkable options,
 * persisted in Settings under the browser's Name, rebuild slots 1 and 3 each time OpenGrid runs.
 * OpenGrid also swaps some sort columns for raw expressions for the length of the base call.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.Rachunek
{
  /// <summary>
  /// Przeglądarka należności
  /// </summary> 
  public class BrowserNaleznosci : Browser
  {
    #region Private fields
    /// <summary>
    /// When true, slot 1 is fixed in the constructor and OpenGrid leaves slots 1 and 3 alone; the
    /// three Option fields stay null in that mode, and every access to them is guarded by this
    /// flag.
    /// </summary>
    private bool tylkoNaleznosci = false;
    /// <summary>
    /// Read once in the constructor from the Dokumenty/PoTerminieNaCzerwono setting, defaulting to
    /// false; it turns on red text for unsettled overdue rows in SetRowColor.
    /// </summary>
    private bool wyroznijNierozliczone = false;
    private Option optionPrzeterminowane;
    private Option optionRozliczone;
    private Option optionNierozliczone;
    #endregion

    /// <summary>
    /// Chains with false, so the filter menu is built and the settlement filter comes from the
    /// options.
    /// </summary>
    public BrowserNaleznosci() : this(false) { }

    /// <summary>
    /// Przeglądarka należności
    /// </summary> 
    /// <param name="tylkoNaleznosci">Tylko należności?</param>
    public BrowserNaleznosci(bool tylkoNaleznosci)
    {
      TableName = "NAGLOWEK";
      Title = "Należności";
      ImageFileName = "rozliczenia.png";
      // Both branches set PO_TERMINIE true when the due date is before today and the row is
      // unsettled. In that case ILOSC_DNI_PO_TERMINIE is the day difference, otherwise NULL; for
      // example, an unsettled document due two days ago gives true and 2.
      if (DataBase.DataBaseEngine == DataBaseEngine.MySQL)
        SetQuery("SELECT T730393937.*, DATE(T730393937.DATA_TERMIN) < DATE(NOW) AND NOT T730393937.ROZLICZONY AS PO_TERMINIE, IF(DATE(DATA_TERMIN) < DATE(NOW) AND NOT ROZLICZONY, DATEDIFF(NOW, DATA_TERMIN), NULL) AS ILOSC_DNI_PO_TERMINIE FROM NAGLOWEK T730393937 LEFT OUTER JOIN KONTRAHENT T1321367715 ON T1321367715.ID_KONTRAHENT = T730393937.ID_KONTRAHENT");
      else
        SetQuery("SELECT T730393937.*, DATEDIFF('d', T730393937.DATA_TERMIN, NOW) > 0 AND NOT T730393937.ROZLICZONY AS PO_TERMINIE, IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL) AS ILOSC_DNI_PO_TERMINIE FROM NAGLOWEK T730393937 LEFT OUTER JOIN KONTRAHENT T1321367715 ON T1321367715.ID_KONTRAHENT = T730393937.ID_KONTRAHENT");

      this.tylkoNaleznosci = tylkoNaleznosci;
      if (tylkoNaleznosci)
      {
        // Slot 1 is set here only in this mode, because OpenGrid rewrites it whenever the options
        // exist.
        SetWhere(1, "T730393937.ROZLICZONY = FALSE");
      }
      // Applied in both modes: rows whose document type is among Dokument.Proformy() are never
      // listed.
      SetWhere(2, "NOT T730393937.ID_DOKUMENT IN (" + Dokument.Proformy() + ")");

      IsDelete = false;

      wyroznijNierozliczone = Settings.ReadBool("Dokumenty", "PoTerminieNaCzerwono", false);

      AddColumn("Rodzaj dokumentu", "ID_DOKUMENT", new Dokument(false));
      AddColumn("Numer dokumentu", "NUMER", GridColumnType.Text);
      AddColumn("Numer KSeF", "KSEF_REFERENCE_NUMBER", GridColumnType.Text);
      AddColumn("Dotyczy zamówienia", "NUMER_DODATKOWY", GridColumnType.Text);
      AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.DateTime);
      AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.DateTime);
      AddColumn("Nazwa kontrahenta", "PLATNIK_NAZWA", GridColumnType.String);
      AddColumn("NIP kontrahenta", "PLATNIK_NIP", GridColumnType.Text);
      AddColumn("PESEL kontrahenta", "PLATNIK_PESEL", GridColumnType.Text);
      AddColumn("Adres kontrahenta", "PLATNIK_ADRES", GridColumnType.Text);
      AddColumn("Kod kontrahenta", "PLATNIK_KOD", GridColumnType.Text);
      AddColumn("Miejscowość kontrahenta", "PLATNIK_MIEJSCOWOSC", GridColumnType.Text);
      AddColumn("Kraj kontrahenta", "PLATNIK_KRAJ", GridColumnType.Text);
      AddColumn("Suma [zł]", "WARTOSC", GridColumnType.Currency);
      AddColumn("Suma", "WARTOSC_WALUTA", GridColumnType.Currency);
      AddColumn("Symbol waluty", "WALUTA_SYMBOL", GridColumnType.Text);
      AddColumn("Identyfikator waluty", "WALUTA_IDENTYFIKATOR", GridColumnType.Text);
      AddColumn("Kurs walutowy", "WALUTA_KURS", GridColumnType.Numeric);
      AddColumn("Forma płatności", "PLATNOSC_IDENTYFIKATOR", GridColumnType.Text);
      AddColumn("Termin płatności", "DATA_TERMIN", GridColumnType.DateTime);
      AddColumn("Ilość dni terminu płatności", "DNI_TERMIN", GridColumnType.Int);
      AddColumn("Zapłacono", "ZAPLACONO", GridColumnType.Boolean);
      AddColumn("Rozliczony", "ROZLICZONY", GridColumnType.Boolean);
      AddColumn("Przekroczony termin płatności", "PO_TERMINIE", GridColumnType.Boolean);
      AddColumn("Liczba dni po terminie", "ILOSC_DNI_PO_TERMINIE", GridColumnType.Int);
      AddColumn("Data rozliczenia", "ROZLICZENIE_DATA", GridColumnType.DateTime);
      AddColumn("Forma rozliczenia", "ROZLICZENIE_PLATNOSC_IDENTYFIKATOR", GridColumnType.Text);
      AddColumn("Numer dok. potw. rozliczenie", "ROZLICZENIE_NUMER", GridColumnType.Text);

      AddSum("Podsumowanie", "WARTOSC", "zł", "");
      AddGridPreview(new BrowserPozycje(null), "");

    // Defaults when nothing is stored are overdue-only on, settled off and unsettled on, so a
    // first opening shows unsettled overdue documents.
    if (!tylkoNaleznosci)
      {
        Options options = new Options();
        optionPrzeterminowane = options.Add(PrzeterminowaneClick, "Pokazuj tylko przeterminowane");
        optionPrzeterminowane.Check = Settings.ReadBool(Name, "Przeterminowane", true);
        options.AddSeparator();

        optionRozliczone = options.Add(RozliczoneClick, "Pokazuj dokumenty rozliczone");
        optionRozliczone.Check = Settings.ReadBool(Name, "Rozliczone", false);

        optionNierozliczone = options.Add(NierozliczoneClick, "Pokazuj dokumenty nierozliczone");
        optionNierozliczone.Check = Settings.ReadBool(Name, "Nierozliczone", true);

        AddOption(options, "Filtry", "filter.png", "Wybierz status wyświetlanych dokumentów");
        AddOptionSeparator();
      }
      // Added in both modes; opens EditorNaleznosc on the selected row to edit its settlement
      // fields.
      AddOption(typeof(EditorNaleznosc), OptionActions.BrowserEdit, "Rozlicz", "rozliczenia.png", "Rozlicz dokument...", "O,Control", "Kliknij, aby rozliczyć dokument...", true);

      SetLeftTopTreeDate("Terminy płatności", "DATA_TERMIN", "NAGLOWEK");
      SetRightTopTreeList("Kontrahenci", "NAZWA", "KONTRAHENT", null, null, null, typeof(EditorKontrahent));

      SetDefaultVisible("ID_DOKUMENT, NUMER, DATA_WYSTAWIENIA, PLATNIK_NAZWA, PLATNIK_MIEJSCOWOSC, PLATNOSC_IDENTYFIKATOR, DATA_TERMIN, WARTOSC, ROZLICZONY");
    }


    /// <summary>
    /// Funkcja ustawia wygląd wiersza
    /// </summary>
    /// <param name="dataRow">Wiersz danych</param>
    /// <param name="backColor">Kolor tła wiersza</param>
    /// <param name="foreColor">Kolor czcionki wiersza</param>
    public override void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
    {
      // Only unsettled rows can turn red, and only when the setting is on; the background colour
      // is always left empty.
      if (wyroznijNierozliczone && !Utils.ToBool(dataRow["ROZLICZONY"]))
      {
        // Compares dates only. A document due 10 March viewed on 11 March gives a positive result
        // and red text, while one due today gives zero and no colour.
        if (DateTime.Compare(DateTime.Now.Date, Utils.ToDateTime(dataRow["DATA_TERMIN"]).Date) > 0)
        {
          foreColor = "red";
        }
        else
        {
          foreColor = "";
        }
      }
      else
      {
        foreColor = "";
      }
      backColor = "";
    }



    public override void OpenGrid()
    {
      if (!tylkoNaleznosci)
      {
        // A status is picked only when exactly one of the two options is checked; both checked or
        // both unchecked clear slot 1, and either way all rows are shown.
        if (optionRozliczone.Check && !optionNierozliczone.Check)
        {
          SetWhere(1, "ROZLICZONY = TRUE");
        }
        else if (!optionRozliczone.Check && optionNierozliczone.Check)
        {
          SetWhere(1, "ROZLICZONY <> TRUE");
        }
        else
        {
          SetWhere(1, "");
        }
        // Keeps rows whose due date is strictly before today, the same day test as PO_TERMINIE but
        // without the settlement condition.
        if (optionPrzeterminowane.Check)
        {
          if (DataBase.DataBaseEngine == DataBaseEngine.MySQL)
            SetWhere(3, "DATE(DATA_TERMIN) < DATE(NOW)");
          else
            SetWhere(3, "DATEDIFF('d', DATA_TERMIN, NOW) > 0");
        }
        else
        {
          SetWhere(3, "");
        }
      }

      bool zmiana = false;
      // The requested sort is saved and put back after the base call, so the user's choice is
      // unchanged for the next opening.
      string OldSortKeys = SortColumn;
      bool Oldsortedactivated = SortDescending;
      // Sorting by document number or issue date is done by ID_NAGLOWEK, then DATA_WYSTAWIENIA,
      // instead of the NUMER text.
      if (SortColumn == "NUMER" || SortColumn == "DATA_WYSTAWIENIA")
      {

        if (SortDescending)
          SortColumn = "ID_NAGLOWEK DESC, DATA_WYSTAWIENIA DESC";
        else
          SortColumn = "ID_NAGLOWEK, DATA_WYSTAWIENIA";

        // The direction is now written inside the sort string, so the flag is cleared while the
        // base call runs.
        SortDescending = false;
        zmiana = true;
      }
      else if (SortColumn == "ILOSC_DNI_PO_TERMINIE")
      {
        // The computed alias is replaced by the IIF expression that produces it, with the
        // direction appended to the string.
        if (SortDescending)
          SortColumn = "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL) DESC";
        else
          SortColumn = "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL)";
        SortDescending = false;
        zmiana = true;
      }
      else if (SortColumn == "PO_TERMINIE")
      {
        // Sorts by the overdue condition itself rather than the PO_TERMINIE alias.
        if (SortDescending)
          SortColumn = "DATA_TERMIN < NOW AND NOT ROZLICZONY DESC";
        else
          SortColumn = "DATA_TERMIN < NOW AND NOT ROZLICZONY";
        SortDescending = false;
        zmiana = true;
      }
      base.OpenGrid();
      if (zmiana)
      {
        SortColumn = OldSortKeys;
        SortDescending = Oldsortedactivated;
      }


    }

    protected override void Create()
    {
      base.Create();
      // Four print templates are registered after the base creation step.
      AddPrint("Dowód wpłaty KP / BP", typeof(WydrukDowodWplaty), true, false);
      AddPrint("Polecenie przelewu / wpłaty gotówkowej", typeof(WydrukPoleceniePrzelewu), false);
      AddPrint("Wezwanie do zapłaty", typeof(WydrukWezwanieDoZaplaty), false);
      AddPrint("Nota odsetkowa", typeof(WydrukNotaOdsetkowa), false);


    }
    #region Event Handling
    #region MenuItem events
    /// <summary>
    /// Each of the three handlers flips its option, stores the new state under Name so it is
    /// restored by the constructor next time, then reopens the view.
    /// </summary>
    private void PrzeterminowaneClick(object sender, EventArgs e)
    {
      optionPrzeterminowane.Check = !optionPrzeterminowane.Check;
      Settings.WriteBool(Name, "Przeterminowane", optionPrzeterminowane.Check);
      ((View)this).Open();

    }

    private void RozliczoneClick(object sender, EventArgs e)
    {
      optionRozliczone.Check = !optionRozliczone.Check;
      Settings.WriteBool(Name, "Rozliczone", optionRozliczone.Check);
      ((View)this).Open();
    }

    private void NierozliczoneClick(object sender, EventArgs e)
    {
      optionNierozliczone.Check = !optionNierozliczone.Check;
      Settings.WriteBool(Name, "Nierozliczone", optionNierozliczone.Check);
      ((View)this).Open();
    }
    #endregion
    #endregion

  }
}
