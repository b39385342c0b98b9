/*
 * Shows cash and bank settlements in a grid with filter trees, sums, prints, a bank transfer
 * export and a bank statement import. The grid query is rebuilt on each open. It reads ROZRACHUNKI
 * and can add rows built from paid sales or purchase document headers, depending on the kind
 * picked in the lower left tree. The constructor sets up the columns, sums, options and trees that
 * later code relies on. Delete and Cut refuse rows that stand for documents paid up front. Delete
 * also detaches the SPLATA payments linked to each removed row and resets the affected headers.
 */
using Galnevex.Library;
using System;
using System.Data;
using System.IO;
using System.Text;
using TalroVia.Faktura;

namespace TalroVia.Faktura
{
  public class BrowserRozrachunki : Browser
  {
    public BrowserRozrachunki()
    {
      TableName = "ROZRACHUNKI";

      Title = "Kasa i bank";
      ImageFileName = "rozliczenia.png";

      SortColumn = "DATA";
      SortDescending = true;

      // Opening or editing a row uses EditorRozrachunki.
      Editor = typeof(EditorRozrachunki);

      // The initial query is built from whatever state TreeLeftBottom has at this point. OpenGrid
      // rebuilds it before every load.
      PrepareSQL();

      AddColumn("ID_ROZRACHUNKI_RODZAJ");
      // The query returns this name as ROZRACHUNKI_RODZAJ_NAZWA, which is the name
      // SetDefaultVisible uses below.
      AddColumn("Rodzaj wpłaty lub wypłaty", "NAZWA", "ROZRACHUNKI_RODZAJ");
      AddColumn("Data wpłaty lub wypłaty", "DATA", GridColumnType.Date);
      AddColumn("Numer lub identyfikator", "NUMER");
      AddColumn("Numer faktury w KSeF", "KSEF_REFERENCE_NUMBER");
      AddColumn("Nazwa kontrahenta", "KONTRAHENT_NAZWA", GridColumnType.Text);
      AddColumn("NIP kontrahenta", "KONTRAHENT_NIP");
      AddColumn("Adres kontrahenta", "KONTRAHENT_ADRES");
      AddColumn("Kod kontrahenta", "KONTRAHENT_KOD");
      AddColumn("Miejscowość kontrahenta", "KONTRAHENT_MIEJSCOWOSC");
      AddColumn("Kraj kontrahenta", "KONTRAHENT_KRAJ");
      AddColumn("Wpłata [zł]", "PRZYCHOD_PLN", GridColumnType.Currency);
      AddColumn("Wypłata [zł]", "ROZCHOD_PLN", GridColumnType.Currency);
      AddColumn("Do dyspozycji [zł]", "POZOSTALO_PLN", GridColumnType.Currency);
      AddColumn("Wpłata", "PRZYCHOD", GridColumnType.Currency);
      AddColumn("Wypłata", "ROZCHOD", GridColumnType.Currency);
      AddColumn("Do dyspozycji", "POZOSTALO", GridColumnType.Currency);
      AddColumn("Rozliczony", "ROZLICZONY", GridColumnType.Logico);
      AddColumn("Waluta", "WALUTA_IDENTYFIKATOR");
      AddColumn("Kurs [zł]", "WALUTA_KURS", GridColumnType.WholeNumbers);

      // The order of these three sums fixes the GridSums indexes 0, 1 and 2 that OpenGrid fills.
      AddSum("Różnica", "", "zł", "");
      AddSum("Suma wpłat", "", "zł", "");
      AddSum("Suma wypłat", "", "zł", "");

      AddOption(EksportClick, "Eksportuj do banku", "przelewexport.png", "Eksport poleceń przelewów do banku...");
      AddOption(ImportClick, "Import wyciągu", "przelewimport.png", "Import wyciągu bankowego...");

      SetDefaultVisible("ROZRACHUNKI_RODZAJ_NAZWA, DATA, NUMER, KONTRAHENT_NAZWA, PRZYCHOD, ROZCHOD, POZOSTALO, WALUTA_IDENTYFIKATOR, ROZLICZONY");

      SetLeftTopTreeDate("Daty wpłat i wypłat", "DATA", "ROZRACHUNKI");
      // The row selected in this tree decides whether PrepareSQL adds the paid sales and purchase
      // header parts.
      SetLeftBottomTreeList("Rodzaje wpłat i wypłat", "NAZWA", "ROZRACHUNKI_RODZAJ", "", "", "rozliczenia.png", null);
      SetRightTopTreeList("Kontrahenci", "NAZWA", "KONTRAHENT", null, null, null, typeof(EditorKontrahent));

      AddGridPreview(new BrowserRozrachunkiDokumenty(null), "");
    }

    private void PrepareSQL()
    {
      // Clearing first keeps repeated calls from OpenGrid from stacking copies of the query.
      SQL.Clear();
      SQL.AppendLine("SELECT");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".ID_ROZRACHUNKI,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".ID_ROZRACHUNKI_RODZAJ,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".ID_KONTRAHENT,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".DATA,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".NUMER,");
      // Rows stored in ROZRACHUNKI get an empty KSeF number. Only the header rows added below
      // carry a real one.
      SQL.AppendLine("'' AS KSEF_REFERENCE_NUMBER,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".KONTRAHENT_NAZWA,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".KONTRAHENT_NIP,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".KONTRAHENT_ADRES,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".KONTRAHENT_KOD,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".KONTRAHENT_MIEJSCOWOSC,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".KONTRAHENT_KRAJ,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".PRZYCHOD,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".ROZCHOD,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".POZOSTALO,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".ROZLICZONY,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".SUMA_SPLAT,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".UWAGI,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".PRZYCHOD_PLN,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".ROZCHOD_PLN,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".POZOSTALO_PLN,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".WALUTA,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".WALUTA_IDENTYFIKATOR,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".WALUTA_SYMBOL,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".WALUTA_KURS,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".WALUTA_DATA,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".WALUTA_TABELA,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".WALUTA_PRZELICZNIK,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".SUMA_SPLAT_PLN,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".ZA_DOKUMENTY,");
      // Z_GORY is 0 for stored settlements and 1 for rows built from document headers, so it
      // records where each row came from.
      SQL.AppendLine("0 AS Z_GORY,");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI_RODZAJ") + ".NAZWA AS ROZRACHUNKI_RODZAJ_NAZWA");
      SQL.AppendLine("FROM");
      SQL.AppendLine("((ROZRACHUNKI " + DataFunctions.Alias("ROZRACHUNKI"));
      SQL.AppendLine("LEFT OUTER JOIN ROZRACHUNKI_RODZAJ " + DataFunctions.Alias("ROZRACHUNKI_RODZAJ") + " ON " + DataFunctions.Alias("ROZRACHUNKI_RODZAJ") + ".ID_ROZRACHUNKI_RODZAJ = " + DataFunctions.Alias("ROZRACHUNKI") + ".ID_ROZRACHUNKI_RODZAJ)");
      SQL.AppendLine("LEFT OUTER JOIN KONTRAHENT " + DataFunctions.Alias("KONTRAHENT") + " ON " + DataFunctions.Alias("KONTRAHENT") + ".ID_KONTRAHENT = " + DataFunctions.Alias("ROZRACHUNKI") + ".ID_KONTRAHENT)");
      SQL.AppendLine("WHERE");
      // This condition is always true. The hidden-row test is the filter that takes effect.
      SQL.AppendLine("123 <> 456");
      SQL.AppendLine("AND");
      SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI") + ".UKRYTY = FALSE");

      // The sales part is added only when TreeLeftBottom exists and either no kind is selected or
      // the paid sales kind is selected. If TreeLeftBottom is null, the part is left out.
      if (((TreeLeftBottom != null) && (TreeLeftBottom.Row != null) && (Utils.ToLong(TreeLeftBottom.Row["ID_ROZRACHUNKI_RODZAJ"]) == RodzajeRozrachunkow.OplaconyDokumentSprzedazy)) || ((TreeLeftBottom != null) && (TreeLeftBottom.Row == null)))
      {
        SQL.AppendLine("UNION");
        SQL.AppendLine("SELECT");
        // Header ids are shifted by 1000000 so they fall apart from stored ROZRACHUNKI ids, for
        // example header 42 becomes 1000042. Each SELECT in a UNION must list its columns in the
        // same order and count as the first part.
        SQL.AppendLine("1000000 + " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK AS ID_ROZRACHUNKI,");
        SQL.AppendLine("5 AS ID_ROZRACHUNKI_RODZAJ,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".ID_KONTRAHENT,");
        // Header rows are dated by their sale date. BeforeOpen relies on that when it rewrites
        // date functions.
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".DATA_SPRZEDAZY AS DATA,");
        // Builds the number from the document's print name and the header number, for example
        // "Faktura nr 7".
        SQL.AppendLine(DataFunctions.Alias("DOKUMENT") + ".NAZWA_WYDRUK + ' nr ' + " + DataFunctions.Alias("NAGLOWEK") + ".NUMER AS NUMER,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".KSEF_REFERENCE_NUMBER,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_NAZWA AS KONTRAHENT_NAZWA,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_NIP AS KONTRAHENT_NIP,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_ADRES AS KONTRAHENT_ADRES,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_KOD AS KONTRAHENT_KOD,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_MIEJSCOWOSC AS KONTRAHENT_MIEJSCOWOSC,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_KRAJ AS KONTRAHENT_KRAJ,");
        // A paid sales document counts as income for its full gross amount, with nothing left
        // over.
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".SUMA_BRUTTO AS PRZYCHOD,");
        SQL.AppendLine("0 AS ROZCHOD,");
        SQL.AppendLine("0 AS POZOSTALO,");
        // The WHERE clause keeps only paid headers, so this column is always true in these rows.
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".ZAPLACONO AS ROZLICZONY,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".SUMA_BRUTTO_PLN AS SUMA_SPLAT,");
        SQL.AppendLine("'' AS UWAGI,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".SUMA_BRUTTO_PLN AS PRZYCHOD_PLN,");
        SQL.AppendLine("0 AS ROZCHOD_PLN,");
        SQL.AppendLine("0 AS POZOSTALO_PLN,");
        // WALUTA is true when the header's currency identifier is anything other than PLN.
        SQL.AppendLine("CBOOL(" + DataFunctions.Alias("NAGLOWEK") + ".WALUTA_IDENTYFIKATOR <> 'PLN') AS WALUTA,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_IDENTYFIKATOR,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_SYMBOL,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_KURS,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_DATA,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_TABELA,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_PRZELICZNIK,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".SUMA_BRUTTO_PLN AS SUMA_SPLAT_PLN,");
        SQL.AppendLine("TRUE AS ZA_DOKUMENTY,");
        SQL.AppendLine("1 AS Z_GORY,");
        SQL.AppendLine("'Opłacony dokument sprzedaży' AS ROZRACHUNKI_RODZAJ_NAZWA");
        SQL.AppendLine("FROM");
        SQL.AppendLine("(((NAGLOWEK " + DataFunctions.Alias("NAGLOWEK"));
        SQL.AppendLine("LEFT OUTER JOIN DOKUMENT " + DataFunctions.Alias("DOKUMENT") + " ON " + DataFunctions.Alias("DOKUMENT") + ".ID_DOKUMENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT)");
        SQL.AppendLine("LEFT OUTER JOIN KONTRAHENT " + DataFunctions.Alias("KONTRAHENT") + " ON " + DataFunctions.Alias("NAGLOWEK") + ".ID_KONTRAHENT = " + DataFunctions.Alias("KONTRAHENT") + ".ID_KONTRAHENT)");
        // The join condition holds for every kind whose id and header id are not null. Each header
        // pairs with all kinds, and the filter on id 5 below keeps one pair. If kind 5 is absent,
        // this part returns no rows.
        SQL.AppendLine("LEFT OUTER JOIN ROZRACHUNKI_RODZAJ " + DataFunctions.Alias("ROZRACHUNKI_RODZAJ") + " ON " + DataFunctions.Alias("ROZRACHUNKI_RODZAJ") + ".ID_ROZRACHUNKI_RODZAJ + " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK * 0 = " + DataFunctions.Alias("ROZRACHUNKI_RODZAJ") + ".ID_ROZRACHUNKI_RODZAJ)");
        SQL.AppendLine("WHERE");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".ZAPLACONO = TRUE");
        SQL.AppendLine("AND");
        // Only headers whose document type is in the list returned by DokumentySprzedazy are
        // included.
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ")");
        SQL.AppendLine("AND");
        SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI_RODZAJ") + ".ID_ROZRACHUNKI_RODZAJ = 5");
      }

      // Same test as the sales part, but for the paid purchase kind. With no kind selected, both
      // parts are added.
      if (((TreeLeftBottom != null) && (TreeLeftBottom.Row != null) && (Utils.ToLong(TreeLeftBottom.Row["ID_ROZRACHUNKI_RODZAJ"]) == RodzajeRozrachunkow.OplaconyDokumentZakupu)) || ((TreeLeftBottom != null) && (TreeLeftBottom.Row == null)))
      {
        SQL.AppendLine("UNION");
        SQL.AppendLine("SELECT");
        SQL.AppendLine("1000000 + " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK AS ID_ROZRACHUNKI,");
        SQL.AppendLine("6 AS ID_ROZRACHUNKI_RODZAJ,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".ID_KONTRAHENT,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".DATA_SPRZEDAZY AS DATA,");
        SQL.AppendLine(DataFunctions.Alias("DOKUMENT") + ".NAZWA_WYDRUK + ' nr ' + " + DataFunctions.Alias("NAGLOWEK") + ".NUMER AS NUMER,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".KSEF_REFERENCE_NUMBER,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_NAZWA AS KONTRAHENT_NAZWA,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_NIP AS KONTRAHENT_NIP,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_ADRES AS KONTRAHENT_ADRES,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_KOD AS KONTRAHENT_KOD,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_MIEJSCOWOSC AS KONTRAHENT_MIEJSCOWOSC,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".PLATNIK_KRAJ AS KONTRAHENT_KRAJ,");
        SQL.AppendLine("0 AS PRZYCHOD,");
        // Mirrors the sales part: the gross amount goes to expense instead of income, in both
        // currency and PLN.
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".SUMA_BRUTTO AS ROZCHOD,");
        SQL.AppendLine("0 AS POZOSTALO,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".ZAPLACONO AS ROZLICZONY,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".SUMA_BRUTTO_PLN AS SUMA_SPLAT,");
        SQL.AppendLine("'' AS UWAGI,");
        SQL.AppendLine("0 AS PRZYCHOD_PLN,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".SUMA_BRUTTO_PLN AS ROZCHOD_PLN,");
        SQL.AppendLine("0 AS POZOSTALO_PLN,");
        SQL.AppendLine("CBOOL(" + DataFunctions.Alias("NAGLOWEK") + ".WALUTA_IDENTYFIKATOR <> 'PLN') AS WALUTA,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_IDENTYFIKATOR,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_SYMBOL,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_KURS,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_DATA,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_TABELA,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".WALUTA_PRZELICZNIK,");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".SUMA_BRUTTO_PLN AS SUMA_SPLAT_PLN,");
        SQL.AppendLine("TRUE AS ZA_DOKUMENTY,");
        SQL.AppendLine("1 AS Z_GORY,");
        SQL.AppendLine("'Opłacony dokument zakupu' AS ROZRACHUNKI_RODZAJ_NAZWA");
        SQL.AppendLine("FROM");
        SQL.AppendLine("(((NAGLOWEK " + DataFunctions.Alias("NAGLOWEK"));
        SQL.AppendLine("LEFT OUTER JOIN DOKUMENT " + DataFunctions.Alias("DOKUMENT") + " ON " + DataFunctions.Alias("DOKUMENT") + ".ID_DOKUMENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT)");
        SQL.AppendLine("LEFT OUTER JOIN KONTRAHENT " + DataFunctions.Alias("KONTRAHENT") + " ON " + DataFunctions.Alias("NAGLOWEK") + ".ID_KONTRAHENT = " + DataFunctions.Alias("KONTRAHENT") + ".ID_KONTRAHENT)");
        SQL.AppendLine("LEFT OUTER JOIN ROZRACHUNKI_RODZAJ " + DataFunctions.Alias("ROZRACHUNKI_RODZAJ") + " ON " + DataFunctions.Alias("ROZRACHUNKI_RODZAJ") + ".ID_ROZRACHUNKI_RODZAJ + " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK * 0 = " + DataFunctions.Alias("ROZRACHUNKI_RODZAJ") + ".ID_ROZRACHUNKI_RODZAJ)");
        SQL.AppendLine("WHERE");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".ZAPLACONO = TRUE");
        SQL.AppendLine("AND");
        SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ")");
        SQL.AppendLine("AND");
        SQL.AppendLine(DataFunctions.Alias("ROZRACHUNKI_RODZAJ") + ".ID_ROZRACHUNKI_RODZAJ = 6");
      }
    }

    // zmiana funkcji YEAR, MONTH i DAY na DATA_SPRZEDAZY (WYPLATA i WPLATA)
    public override void BeforeOpen()
    {
      // IndexOf returns -1 when no header part was added. The query starts with SELECT, so a found
      // UNION is never at position 0.
      int i = SQL.ToString().IndexOf("UNION");

      if (i > 0)
      {
        // Only text from the first UNION onward is rewritten, because NAGLOWEK has DATA_SPRZEDAZY
        // where ROZRACHUNKI has DATA. The first SELECT keeps DATA.
        SQL = SQL.Replace("YEAR(DATA)", "YEAR(DATA_SPRZEDAZY)", i, SQL.Length - i);
        SQL = SQL.Replace("MONTH(DATA)", "MONTH(DATA_SPRZEDAZY)", i, SQL.Length - i);
        SQL = SQL.Replace("DAY(DATA)", "DAY(DATA_SPRZEDAZY)", i, SQL.Length - i);
      }
    }

    public override void OpenGrid()
    {
      // Rebuilding first makes the loaded query follow the current tree selection.
      PrepareSQL();
      base.OpenGrid();

      if (DataTable != null)
      {
        // Totals are taken from the loaded DataTable, so they cover only the rows the current
        // filters show.
        var sums = DataFunctions.Sums(DataTable, "POZOSTALO_PLN, PRZYCHOD_PLN, ROZCHOD_PLN", "");
        // The difference is income minus expense in PLN. For example, PLN income of 1500 and
        // expense of 400 gives 1100.
        GridSums[0].Value = sums["PRZYCHOD_PLN"] - sums["ROZCHOD_PLN"];
        GridSums[1].Value = sums["PRZYCHOD_PLN"];
        GridSums[2].Value = sums["ROZCHOD_PLN"];
      }
    }

    protected override void Create()
    {
      base.Create();

      // The transfer order print is registered only when Utils.IsWinForms is true. The other
      // prints are always added.
      if (Utils.IsWinForms)
      {
        AddPrint("Polecenie przelewu / wpłaty gotówkowej", typeof(WydrukPoleceniePrzelewuRozrachunki), false, false);
      }

      AddPrint("Dowód wpłaty / wypłaty", typeof(WydrukDokumentKasowyRozrachunki), false, false);

      AddPrintSeparator();

      AddPrint("Wyciąg bankowy", typeof(WydrukWyciagBankowy), false, false);
      AddPrint("Raport kasowy", typeof(WydrukRaportKasowy), false, false);
    }

    public override void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
    {
      // Both colours are set to empty strings whatever the row holds.
      foreColor = "";
      backColor = "";
    }

    public override void AfterDelete()
    {
      base.AfterDelete();
    }

    public override void Delete()
    {
      // Every selected row is checked before anything changes. One blocked row stops the whole
      // delete with a warning, and no row is removed.
      foreach (DataRow row in SelectedRows)
      {
        // Rows of the paid-up-front kinds cannot be deleted. The same applies to rows referenced
        // by a SPLATA entry marked as an initial payment.
        if (RodzajeRozrachunkow.Oplacony(row["ID_ROZRACHUNKI_RODZAJ"]))
        {
          Controller.Warning("Nie można usunąć rozliczenia ponieważ dotyczy dokumentu rozliczonego z góry.");
          return;
        }
        else if (DataFunctions.Count("SPLATA", "WPLATA_POCZATKOWA = TRUE AND ID_ROZRACHUNKI = " + row["ID_ROZRACHUNKI"]?.ToString()) > 0)
        {
          Controller.Warning("Nie można usunąć rozliczenia ponieważ dotyczy wpłaty początkowej zdefiniowanej na dokumencie.");
          return;
        }
      }

      // One Rozrachunki instance is reused to recalculate every header touched below.
      Rozrachunki rozrachunki = new Rozrachunki();

      foreach (DataRow dataRow in SelectedRows)
      {
        // Loads the SPLATA entries linked to this settlement, with the header each one pays.
        DataRowCollection splaty = DataBase.Select("ID_SPLATA, ID_NAGLOWEK", "SPLATA", "ID_ROZRACHUNKI = " + dataRow["ID_ROZRACHUNKI"]?.ToString()).Rows;

        foreach (DataRow splata in splaty)
        {
          // The header is opened for update. Its amounts due are rewritten through Utils.ToDecimal
          // and its payment fields are emptied, then it is posted.
          DataRow naglowek = DataBase.Update("NAGLOWEK", Utils.ToLong(splata["ID_NAGLOWEK"]));
          naglowek["DO_ZAPLATY"] = Utils.ToDecimal(naglowek["DO_ZAPLATY"]);
          naglowek["DO_ZAPLATY_PLN"] = Utils.ToDecimal(naglowek["DO_ZAPLATY_PLN"]);
          naglowek["WPLATA"] = DBNull.Value;
          naglowek["WPLATA_PLN"] = DBNull.Value;
          DataBase.Post(naglowek);
          // The SPLATA entry is deleted before PrzeliczSplaty runs for its header. A header paid
          // by two linked entries is recalculated twice.
          DataBase.Delete("SPLATA", "ID_SPLATA = " + splata["ID_SPLATA"]?.ToString());
          rozrachunki.PrzeliczSplaty(Utils.ToLong(splata["ID_NAGLOWEK"]));
        }
      }

      // The settlement rows themselves are removed only after all linked payments are detached.
      base.Delete();
    }

    public override void Cut()
    {
      // Cut does not clear the linked SPLATA records.
      if ((Row != null) && (RodzajeRozrachunkow.Oplacony(Row["ID_ROZRACHUNKI_RODZAJ"])))
      {
        Controller.Warning("Tego rozliczenia nie można wyciąć ponieważ dotyczy dokumentu opłaconego z góry.");
        return;
      }

      base.Cut();
    }

    private string Filter(object value, int maxLength)
    {
      // Every double quote character is dropped, then the text is cut to maxLength. For example,
      // Firma "Alfa" becomes Firma Alfa.
      string s = value.ToString();
      string r = "";

      for (int i = 0; i < s.Length; i++)
      {
        if (s[i] != '"')
        {
          r += s[i].ToString();
        }
      }

      // A 40-character value with a maxLength of 35 keeps only its first 35 characters.
      if (r.Length > maxLength)
      {
        r = r.Substring(0, maxLength);
      }

      return r;
    }

    private void EksportClick(object sender, EventArgs e)
    {
      // Export goes ahead only if every selected row is of kind BW. One row of another kind aborts
      // it before the file dialog opens.
      foreach (DataRow dataRow in SelectedRows)
      {
        if (Utils.ToLong(dataRow["ID_ROZRACHUNKI_RODZAJ"]) != RodzajeRozrachunkow.BW)
        {
          Controller.Warning("Co najmniej jedno zaznaczone rozliczenie nie jest przelewem wychodzącym.");
          return;
        }
      }

      string plik = Controller.SaveFileBox("Eksport poleceń przelewów", "Pliki tekstowe (*.txt)|*.txt|Wszystkie pliki (*.*)|*.*", "txt", "");

      // An empty path from SaveFileBox means no file was chosen, so nothing is written.
      if (plik != "")
      {
        StringBuilder s = new StringBuilder();

        // The full ROZRACHUNKI records are read again by the selected ids, which gives access to
        // columns such as KONTO that the grid query does not load.
        foreach (DataRow row in DataBase.Select("*", "ROZRACHUNKI", "ID_ROZRACHUNKI IN (" + SelectedRowsIds + ")").Rows)
        {
          // One comma-separated line is written per record, and the fixed values such as 110 and
          // 51 are written as given.
          s.Append("110,");
          s.Append(Utils.ToDateString(DateTime.Now).Replace("-", "") + ",");
          // The PLN expense is multiplied by 100 and written as an integer, so 123.45 becomes
          // 12345.
          s.Append(Utils.ToInt(Utils.ToDecimal(row["ROZCHOD_PLN"]) * 100).ToString() + ",");
          s.Append(",");
          s.Append("0,");
          // The company account comes from the DaneFirmy/Konto1 setting and the payee account from
          // KONTO, both reduced to digits only.
          s.Append("\"" + Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "Konto1", "")) + "\",");
          s.Append("\"" + Utils.OnlyNumbers(row["KONTO"].ToString()) + "\",");
          s.Append("\"\",");
          s.Append("\"");
          // Name, address, and postcode with town each go through Filter with a 35-character
          // limit, joined by "|" inside one quoted field.
          s.Append(Filter(row["KONTRAHENT_NAZWA"], 35) + "|");
          s.Append(Filter(row["KONTRAHENT_ADRES"], 35) + "|");
          s.Append(Filter(row["KONTRAHENT_KOD"].ToString() + " " + row["KONTRAHENT_MIEJSCOWOSC"].ToString(), 35));
          s.Append("\",");
          s.Append("0,");
          s.Append(",");
          // The settlement number becomes the transfer title. Quotes are stripped so it cannot
          // break the quoted field.
          s.Append("\"" + Filter(row["NUMER"], 35) + "\",");
          s.Append("\"\",");
          s.Append("\"\",");
          s.Append("\"51\"");
          s.AppendLine();
        }

        try
        {
          // The whole file is written in one call. Any exception is caught and shown to the user
          // as a failure message.
          File.WriteAllText(plik, s.ToString());
          Controller.Information("Plik z poleceniami przelewów został utworzony.");
        }
        catch (Exception)
        {
          Controller.Information("Utworzenie pliku z poleceniami przelewów jest niemożliwe.");
        }
      }
    }

    private void ImportClick(object sender, EventArgs e)
    {
      string plik = Controller.OpenFileBox("Import wyciągu bankowego", "Pliki tekstowe (*.txt)|*.txt|Pliki CSV (*.csv)|*.csv|Wyciąg bankowy MT-940 (*.sta)|*.sta|Wyciąg bankowy MT-940 (*.mt940)|*.mt940|Wszystkie pliki (*.*)|*.*", "*.*", "");

      // An empty path means the dialog was cancelled and nothing is imported.
      if (plik != "")
      {
        RozrachunkiImport rozrachunkiImport = new RozrachunkiImport();
        rozrachunkiImport.Import(plik);
        // Open reloads the grid afterwards so the imported settlements become visible.
        Open();
      }
    }
  }
}
