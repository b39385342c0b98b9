/*
 * Lists POZYCJA rows joined to NAGLOWEK, DOKUMENT, KONTRAHENT and KARTOTEKA, with every quantity
 * and value multiplied by both the POZYCJA and the NAGLOWEK MNOZNIK columns.
 * BrowserZestawieniePozycji builds the SELECT in its constructor and filters it with the virtual
 * Warunek. The two subclasses override Warunek to choose document id sets, and the base
 * constructor tests the runtime type to switch a label and a tree filter. Each OpenGrid reopens
 * the list, runs a separate aggregate query for the three footer sums, and then has the attached
 * GridZestawieniePozycjiZestawienieIlosci rebuild its per-JM totals from the browser's Where and
 * Warunek.
 */
using System.Data;
using Galnevex.Library;

namespace TalroVia.Faktura
{
  /// <summary>
  /// Preview grid with the total quantity per unit of measure. It has no filter of its own and
  /// reads the owning browser's filter on every refresh.
  /// </summary>
  public class GridZestawieniePozycjiZestawienieIlosci : Grid
  {
    /// <summary>
    /// Set in the constructor. Odswiez reads Where and Warunek through it, so it must be non-null
    /// before Odswiez runs.
    /// </summary>
    private BrowserZestawieniePozycji browserZestawieniePozycji;

    public GridZestawieniePozycjiZestawienieIlosci(BrowserZestawieniePozycji browserZestawieniePozycji)
    {
      TableName = "POZYCJA_JM";
      Title = "Zestawienie ilości wg JM";
      ImageFileName = "jm.png";

      SortLocked = true;

      AddColumn("JM", "JM", GridColumnType.Left);
      // The column type is the PrecyzjaJM setting offset by 7, so the number of decimals follows
      // that setting; with the default 2, the same as in Odswiez, the type value is 9.
      AddColumn("Ilość", "ILOSC", (GridColumnType)(Settings.ReadInt("Ogolne", "PrecyzjaJM", 2) + 7));

      // Preview only: editing and pasting are switched off and printing is left on.
      IsInsert = false;
      IsDelete = false;
      IsUpdate = false;
      IsPaste = false;
      IsPrint = true;

      this.browserZestawieniePozycji = browserZestawieniePozycji;
    }

    /// <summary>
    /// Rebuilds the grid in three steps: one aggregated query, an XML document with one POZYCJA_JM
    /// element per unit, and Open on the resulting stream. BrowserZestawieniePozycji.OpenGrid calls
    /// it after each reopen, so the totals follow the list's current filter.
    /// </summary>
    public void Odswiez()
    {
      // Each row adds ILOSC times both MNOZNIK columns to its unit, so ILOSC 3 with
      // POZYCJA.MNOZNIK 1 and NAGLOWEK.MNOZNIK -1 adds -3. The joins repeat the browser's FROM so
      // that conditions in Where and Warunek can use any alias. Because SUM sits beside the plain
      // JM column, the query groups by JM_IDENTYFIKATOR, which both trailing arguments name.
      DataTable FDTGridZestawRS = DataBase.Select(DataFunctions.Alias("POZYCJA") + ".JM_IDENTYFIKATOR AS JM, SUM(" + DataFunctions.Alias("POZYCJA") + ".ILOSC * " + DataFunctions.Alias("POZYCJA") + ".MNOZNIK * " + DataFunctions.Alias("NAGLOWEK") + ".MNOZNIK) AS ILOSC",
                                                  "((((POZYCJA " + DataFunctions.Alias("POZYCJA") + " LEFT OUTER JOIN NAGLOWEK " + DataFunctions.Alias("NAGLOWEK") + " ON " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK = " + DataFunctions.Alias("POZYCJA") + ".ID_NAGLOWEK) LEFT OUTER JOIN DOKUMENT " + DataFunctions.Alias("DOKUMENT") + " ON " + DataFunctions.Alias("DOKUMENT") + ".ID_DOKUMENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT) LEFT OUTER JOIN KONTRAHENT " + DataFunctions.Alias("KONTRAHENT") + " ON " + DataFunctions.Alias("KONTRAHENT") + ".ID_KONTRAHENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_KONTRAHENT) LEFT OUTER JOIN KARTOTEKA " + DataFunctions.Alias("KARTOTEKA") + " ON " + DataFunctions.Alias("KARTOTEKA") + ".ID_KARTOTEKA = " + DataFunctions.Alias("POZYCJA") + ".ID_KARTOTEKA)",
                                                  DataFunctions.And(browserZestawieniePozycji.Where, browserZestawieniePozycji.Warunek()),
                                                  DataFunctions.Alias("POZYCJA") + ".JM_IDENTYFIKATOR", DataFunctions.Alias("POZYCJA") + ".JM_IDENTYFIKATOR");
      // Read once before the loop, so every row is formatted with the same number of decimals.
      int PrecyzjaJM = Settings.ReadInt("Ogolne", "PrecyzjaJM", 2);

      XMLBuilder XB = new XMLBuilder();
      // The per-row element name equals the TableName set in the constructor. With no matching
      // rows, the root element is closed empty.
      XB.Open("ZESTAWIENIE_JM");
      foreach (DataRow FDTrow in FDTGridZestawRS.Rows)
      {
        XB.Open("POZYCJA_JM");
        XB.Add("JM", FDTrow["JM"]);
        // The quantity goes in as preformatted text rather than as a number.
        XB.Add2("ILOSC", Utils.ToCurrencyString(FDTrow["ILOSC"], PrecyzjaJM));
        XB.Close2("POZYCJA_JM");
      }
      XB.Close2("ZESTAWIENIE_JM");

      // Stream is assigned first and Open follows, so the grid opens on the XML just built.
      Stream = XB.ToStream();
      Open();
    }
  }

  /// <summary>
  /// Differs from BrowserZestawieniePozycji only in its title and Warunek. The base constructor
  /// also checks for this exact type to choose the date label and the DOKUMENT tree filter.
  /// </summary>
  public class BrowserZestawieniePozycjiSprzedaz : BrowserZestawieniePozycji
  {
      public BrowserZestawieniePozycjiSprzedaz()
      {
          Title = "Zestawienie sprzedanych towarów i usług według dokumentów";
      }

      public override string Warunek()
      {
          // Keeps headers whose ID_DOKUMENT is in the DokumentySprzedazy list and drops any that
          // are also in the DokumentyZamowienia, DokumentyProforma or DokumentyOferty lists. Each
          // Dokument call supplies the text placed inside its IN (...).
          return (
            DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ") AND NOT " +
            DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZamowienia() + ") AND NOT " +
            DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyProforma() + ") AND NOT " +
            DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + ")"
            );
      }
  }

  /// <summary>
  /// Differs from BrowserZestawieniePozycji only in its title and Warunek, and it gets the else
  /// branches of the base constructor's type checks.
  /// </summary>
  public class BrowserZestawieniePozycjiZakupy : BrowserZestawieniePozycji
  {
      public BrowserZestawieniePozycjiZakupy()
      {
          Title = "Zestawienie zakupionych towarów i usług według dokumentów";
      }

      public override string Warunek()
      {
          // Uses the same three exclusions as BrowserZestawieniePozycjiSprzedaz, starting from
          // DokumentyZakupu instead.
          return (
            DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ") AND NOT " +
            DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZamowienia() + ") AND NOT " +
            DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyProforma() + ") AND NOT " +
            DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + ")"
            );
      }
  }

  public class BrowserZestawieniePozycji : Browser
  {
    /// <summary>
    /// Created at the end of the constructor and refreshed in OpenGrid, which relies on it being
    /// set.
    /// </summary>
    private GridZestawieniePozycjiZestawienieIlosci gridZestawieniePozycjiZestawienieIlosci;

    public BrowserZestawieniePozycji()
    {
      SetDefaultSize(1050, 750, true);

      TableName = "POZYCJA";
      ImageFileName = "kartoteki.png";

      SortColumn = "DATA_WYSTAWIENIA";
      SortDescending = true;

      Editor = typeof(EditorDokument);

      // The SELECT is built line by line in SQL. Each quantity and value column is multiplied by
      // both MNOZNIK columns and given a 2-suffixed alias, so the grid columns below bind to
      // ILOSC2, WARTOSC_NETTO2 and so on, not to the raw columns.
      SQL.AppendLine("SELECT");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".ID_POZYCJA, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".ID_NAGLOWEK, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".NAZWA, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".EAN, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".KOD, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".CENA, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".VAT_IDENTYFIKATOR, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".CENA_BRUTTO, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".ILOSC * " + DataFunctions.Alias("POZYCJA") + ".MNOZNIK * " + DataFunctions.Alias("NAGLOWEK") + ".MNOZNIK AS ILOSC2, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".JM_IDENTYFIKATOR, ");
      // With WARTOSC_NETTO 100, POZYCJA.MNOZNIK 1 and NAGLOWEK.MNOZNIK -1 the row shows -100, and
      // the column sum takes that sign too.
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".WARTOSC_NETTO * " + DataFunctions.Alias("POZYCJA") + ".MNOZNIK * " + DataFunctions.Alias("NAGLOWEK") + ".MNOZNIK AS WARTOSC_NETTO2, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".WARTOSC_VAT * " + DataFunctions.Alias("POZYCJA") + ".MNOZNIK * " + DataFunctions.Alias("NAGLOWEK") + ".MNOZNIK AS WARTOSC_VAT2, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".WARTOSC_BRUTTO * " + DataFunctions.Alias("POZYCJA") + ".MNOZNIK * " + DataFunctions.Alias("NAGLOWEK") + ".MNOZNIK AS WARTOSC_BRUTTO2, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".WARTOSC_NETTO_PLN * " + DataFunctions.Alias("POZYCJA") + ".MNOZNIK * " + DataFunctions.Alias("NAGLOWEK") + ".MNOZNIK AS WARTOSC_NETTO_PLN2, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".WARTOSC_VAT_PLN * " + DataFunctions.Alias("POZYCJA") + ".MNOZNIK * " + DataFunctions.Alias("NAGLOWEK") + ".MNOZNIK AS WARTOSC_VAT_PLN2, ");
      SQL.AppendLine(DataFunctions.Alias("POZYCJA") + ".WARTOSC_BRUTTO_PLN * " + DataFunctions.Alias("POZYCJA") + ".MNOZNIK * " + DataFunctions.Alias("NAGLOWEK") + ".MNOZNIK AS WARTOSC_BRUTTO_PLN2, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".NUMER, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".DATA_WYSTAWIENIA, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".DATA_SPRZEDAZY, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_NAZWA, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_NIP, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_PESEL, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_ADRES, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_KOD, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_MIEJSCOWOSC, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_KRAJ, ");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_IDENTYFIKATOR,");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".UWAGI,");
      SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".UWAGI_UKRYTE,");
      SQL.AppendLine(DataFunctions.Alias("DOKUMENT") + ".NAZWA AS DOKUMENT_NAZWA");
      // The four opening parentheses close one per join. The same FROM text is repeated in
      // OpenGrid and in the quantity grid's Odswiez, so a join changed here has to be changed in
      // both places.
      SQL.AppendLine("FROM ((((POZYCJA " + DataFunctions.Alias("POZYCJA"));
      SQL.AppendLine("LEFT OUTER JOIN NAGLOWEK " + DataFunctions.Alias("NAGLOWEK") + " ON " + DataFunctions.Alias("POZYCJA") + ".ID_NAGLOWEK = " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK)");
      SQL.AppendLine("LEFT OUTER JOIN DOKUMENT " + DataFunctions.Alias("DOKUMENT") + " ON " + DataFunctions.Alias("DOKUMENT") + ".ID_DOKUMENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT)");
      SQL.AppendLine("LEFT OUTER JOIN KONTRAHENT " + DataFunctions.Alias("KONTRAHENT") + " ON " + DataFunctions.Alias("KONTRAHENT") + ".ID_KONTRAHENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_KONTRAHENT)");
      SQL.AppendLine("LEFT OUTER JOIN KARTOTEKA " + DataFunctions.Alias("KARTOTEKA") + " ON " + DataFunctions.Alias("KARTOTEKA") + ".ID_KARTOTEKA = " + DataFunctions.Alias("POZYCJA") + ".ID_KARTOTEKA)");

      // Warunek is virtual and this runs in the base constructor, so a subclass override executes
      // before that subclass's constructor body. Overrides must not rely on fields set there.
      SetWhere(15, Warunek());

      AddColumn("Rodzaj dokumentu", "DOKUMENT_NAZWA", GridColumnType.Text);
      AddColumn("Numer dokumentu", "NUMER", GridColumnType.Text);
      AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
      // During the base constructor the runtime type is already the subclass. Only
      // BrowserZestawieniePozycjiSprzedaz gets the first label; the Zakupy subclass and a plain
      // base instance get the second. Both labels bind DATA_SPRZEDAZY.
      if (this is BrowserZestawieniePozycjiSprzedaz)
      {
        AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.Date);
      }
      else
      {
        AddColumn("Data zakupu", "DATA_SPRZEDAZY", GridColumnType.Date);
      }
      AddColumn("Nazwa kontrahenta", "PLATNIK_NAZWA", GridColumnType.Left);
      AddColumn("NIP kontrahenta", "PLATNIK_NIP", GridColumnType.Text);
      AddColumn("PESEL kontrahenta", "PLATNIK_PESEL", GridColumnType.Text);
      AddColumn("Adres kontrahenta", "PLATNIK_ADRES", GridColumnType.Text);
      AddColumn("Kod pocztowy kontrahenta", "PLATNIK_KOD", GridColumnType.Text);
      AddColumn("Miejscowość kontrahenta", "PLATNIK_MIEJSCOWOSC", GridColumnType.Text);
      AddColumn("Kraj kontrahenta", "PLATNIK_KRAJ", GridColumnType.Text);
      AddColumn("Nazwa towaru lub usługi", "NAZWA", GridColumnType.Left);
      AddColumn("Kod kreskowy", "EAN", GridColumnType.Text);
      // The header text comes from the Ogolne/Cecha setting rather than a fixed label.
      AddColumn(Settings.ReadString("Ogolne", "Cecha",""), "KOD", GridColumnType.Text);
      AddColumn("Waluta", "WALUTA_IDENTYFIKATOR", GridColumnType.Text);
      AddColumn("Cena netto", "CENA", GridColumnType.Sum);
      AddColumn("Stawka VAT", "VAT_IDENTYFIKATOR", GridColumnType.Text);
      AddColumn("Cena brutto", "CENA_BRUTTO", GridColumnType.Sum);
      // PrecyzjaJM offset by 7 gives the column type. The fallback here is 0, so with no stored
      // setting the type value is 7.
      AddColumn("Ilość", "ILOSC2", (GridColumnType)(Settings.ReadInt("Ogolne", "PrecyzjaJM", 0) + 7));
      AddColumn("JM", "JM_IDENTYFIKATOR", GridColumnType.Text);
      AddColumn("Wartość netto", "WARTOSC_NETTO2", GridColumnType.Sum);
      AddColumn("Wartość VAT", "WARTOSC_VAT2", GridColumnType.Sum);
      AddColumn("Wartość brutto", "WARTOSC_BRUTTO2", GridColumnType.Sum);
      AddColumn("Wartość netto [zł]", "WARTOSC_NETTO_PLN2", GridColumnType.Sum);
      AddColumn("Wartość VAT [zł]", "WARTOSC_VAT_PLN2", GridColumnType.Sum);
      AddColumn("Wartość brutto [zł]", "WARTOSC_BRUTTO_PLN2", GridColumnType.Sum);
      AddColumn("Uwagi", "UWAGI", GridColumnType.Left);
      AddColumn("Notatki", "UWAGI_UKRYTE", GridColumnType.Left);

      // OpenGrid fills these by index in this order: 0 BRUTTO, 1 NETTO, 2 VAT. Reordering these
      // calls would put each total in the wrong footer.
      AddSum("Podsumowanie brutto", "", "zł", "");
      AddSum("Podsumowanie netto", "", "zł", "");
      AddSum("Podsumowanie VAT", "", "zł", "");

      SetDefaultVisible("DATA_WYSTAWIENIA, DOKUMENT_NAZWA, NUMER, PLATNIK_NAZWA, NAZWA, CENA, VAT_IDENTYFIKATOR, CENA_BRUTTO, ILOSC2, JM_IDENTYFIKATOR, WARTOSC_NETTO2, WARTOSC_BRUTTO2, WALUTA_IDENTYFIKATOR");

      // The date tree uses NAGLOWEK.DATA_WYSTAWIENIA, the same column as the default sort.
      SetLeftTopTreeDate("Daty wystawienia", "DATA_WYSTAWIENIA", "NAGLOWEK", null, null);

      // The same type check as for the date label. The DOKUMENT tree uses ID_DOKUMENT_ID 1001 for
      // BrowserZestawieniePozycjiSprzedaz and 1002 for any other type.
      if (this is BrowserZestawieniePozycjiSprzedaz)
      {
        SetLeftBottomTreeList("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE AND ID_DOKUMENT_ID = 1001", "", "dokumenty.png", null);
      }
      else
      {
        SetLeftBottomTreeList("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE AND ID_DOKUMENT_ID = 1002", "", "dokumenty.png", null);
      }

      SetRightTopTreeList("Kontrahenci", "NAZWA", "KONTRAHENT", null, null, null, null);
      SetRightBottomTreeList("Towary i usługi", "NAZWA", "KARTOTEKA", null, null, null, null);

      // The preview is given this browser so that it reads the live Where and Warunek. It is
      // created after SetWhere and the column setup.
      gridZestawieniePozycjiZestawienieIlosci = new GridZestawieniePozycjiZestawienieIlosci(this);
      AddGridPreview(gridZestawieniePozycjiZestawienieIlosci);

      IsInsert = false;
      IsPaste = false;
      IsDelete = false;
    }

    /// <summary>
    /// Reopens the list, then computes the footer totals and the per-JM preview with one separate
    /// query each, both using the list's Where and Warunek.
    /// </summary>
    public override void OpenGrid()
    {
      bool ZmianaSortu = false;
      // NAZWA exists on both POZYCJA and DOKUMENT in the joined FROM. The sort column is therefore
      // qualified with the POZYCJA alias for base.OpenGrid, then set back to the plain name the
      // grid column is bound to.
      if (SortColumn == "NAZWA")
      {
        SortColumn = DataFunctions.Alias("POZYCJA") + ".NAZWA";
        ZmianaSortu = true;
      }

      base.OpenGrid();

      if (ZmianaSortu)
      {
        SortColumn = "NAZWA";
      }

      // Sums the PLN value columns with the same MNOZNIK product as the list columns, over the
      // same joins, for every row matching Where and Warunek. TopSelect returns a single row
      // holding the three sums.
      DataRow DR = DataBase.TopSelect("SUM(" + DataFunctions.Alias("POZYCJA") + ".WARTOSC_NETTO_PLN * " + DataFunctions.Alias("POZYCJA") + ".MNOZNIK * " + DataFunctions.Alias("NAGLOWEK") + ".MNOZNIK) AS NETTO, SUM(" + DataFunctions.Alias("POZYCJA") + ".WARTOSC_BRUTTO_PLN * " + DataFunctions.Alias("POZYCJA") + ".MNOZNIK * " + DataFunctions.Alias("NAGLOWEK") + ".MNOZNIK) AS BRUTTO, SUM(" + DataFunctions.Alias("POZYCJA") + ".WARTOSC_VAT_PLN * " + DataFunctions.Alias("POZYCJA") + ".MNOZNIK * " + DataFunctions.Alias("NAGLOWEK") + ".MNOZNIK) AS VAT",
                                         "((((POZYCJA " + DataFunctions.Alias("POZYCJA") + " LEFT OUTER JOIN NAGLOWEK " + DataFunctions.Alias("NAGLOWEK") + " ON " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK = " + DataFunctions.Alias("POZYCJA") + ".ID_NAGLOWEK) LEFT OUTER JOIN DOKUMENT " + DataFunctions.Alias("DOKUMENT") + " ON " + DataFunctions.Alias("DOKUMENT") + ".ID_DOKUMENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT) LEFT OUTER JOIN KONTRAHENT " + DataFunctions.Alias("KONTRAHENT") + " ON " + DataFunctions.Alias("KONTRAHENT") + ".ID_KONTRAHENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_KONTRAHENT) LEFT OUTER JOIN KARTOTEKA " + DataFunctions.Alias("KARTOTEKA") + " ON " + DataFunctions.Alias("KARTOTEKA") + ".ID_KARTOTEKA = " + DataFunctions.Alias("POZYCJA") + ".ID_KARTOTEKA)",
                                         DataFunctions.And(Where, Warunek()));

      // These are PLN columns, which matches the zł unit given to each AddSum.
      GridSums[0].Value = Utils.ToDecimal(DR["BRUTTO"]);
      GridSums[1].Value = Utils.ToDecimal(DR["NETTO"]);
      GridSums[2].Value = Utils.ToDecimal(DR["VAT"]);

      // Refreshes the per-JM preview each time the list is opened, so it tracks the same filter.
      gridZestawieniePozycjiZestawienieIlosci.Odswiez();
    }

    /// <summary>
    /// Base filter, combined with Where in OpenGrid and Odswiez and passed to SetWhere in the
    /// constructor. Both subclasses override it with their document id conditions.
    /// </summary>
    public virtual string Warunek()
    {
      return "";
    }
  }
}
