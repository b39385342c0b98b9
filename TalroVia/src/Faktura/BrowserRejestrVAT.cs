/*
 * Shows the monthly or quarterly VAT register of invoice headers (NAGLOWEK) as a grid and prints
 * it as a landscape report with running totals. It has one column pair and one sum pair per Polish
 * VAT rate, and the sales variant is recognised by `this is BrowserRejestrVATSprzedaz`. Create
 * reads the remembered period, register and kind and builds the option menus. Every menu handler
 * changes rok, miesiac, rodzaj or idDokument and reopens the browser, which brings it to OpenGrid.
 * OpenGrid rebuilds the SQL and the WHERE filter, renumbers LP in the database, saves the settings
 * and fills the grid sums. CreatePrint reuses the column visibility set by OpenGrid.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using Galnevex.Library;

namespace TalroVia.Faktura
{
  /// <summary>
  /// Shared by the sales and purchase registers; every wording and document-list difference is
  /// decided by a runtime type check against BrowserRejestrVATSprzedaz.
  /// </summary>
  public class BrowserRejestrVAT : Browser
  {
    /// <summary>
    /// Year of the shown period.
    /// </summary>
    private int rok;
    /// <summary>
    /// Month 1..12 of the shown period; in quarterly mode any month of the quarter stands for that
    /// quarter.
    /// </summary>
    private int miesiac;
    /// <summary>
    /// Selected register: 0 means every VAT document of this side; otherwise a DOKUMENT id or one
    /// of the two fiscal-report ids.
    /// </summary>
    private long idDokument;
    /// <summary>
    /// 0 for a monthly register, 1 for a quarterly one; it decides the month filter, the stepping
    /// of the period and the print labels.
    /// </summary>
    private int rodzaj;

    /// <summary>
    /// Menus kept so OznaczOkres and RodzajClick can tick the entry that matches the current state.
    /// </summary>
    private Option okresy;
    private Option rejestry;
    private Option rodzaje;

    /// <summary>
    /// Defines the grid layout; the per-rate columns from DodajKolumny sit between the gross value
    /// and the net total.
    /// </summary>
    public BrowserRejestrVAT()
    {
      TableName = "NAGLOWEK";
      // Filter slot 10 holds the period and document condition; OpenGrid rewrites the same slot
      // each time the grid opens.
      SetWhere(10, GetWhere());
      ImageFileName = "rejestryvat.png";

      // LP is written into the rows by NadajNumery, so a locked ascending sort on it shows the
      // register order.
      SortColumn = "LP";
      SortDescending = false;
      SortLocked = true;

      AddColumn("Lp", "LP", GridColumnType.Integer);
      AddColumn("Numer faktury", "NUMER", GridColumnType.String);
      AddColumn("Data powstania obowiązku podatkowego", "DATA_REJESTR", GridColumnType.Date);
      AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
      // Only the wording of the third date column differs between sales and purchases; both sides
      // read DATA_SPRZEDAZY.
      if (this is BrowserRejestrVATSprzedaz)
        AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.Date);
      else
        AddColumn("Data otrzymania", "DATA_SPRZEDAZY", GridColumnType.Date);
      AddColumn("NIP", "PLATNIK_NIP", GridColumnType.String);
      AddColumn("Nazwa (imię i nazwisko)", "PLATNIK_NAZWA", GridColumnType.Text);
      AddColumn("Adres (siedziba)", "ADRES", GridColumnType.String);
      AddColumn("Wartość brutto [zł]", "SUMA_BRUTTO_PLN", GridColumnType.Money);
      // Must run between the gross and net columns, and its AddSum order fixes the GridSums
      // indices used in OpenGrid.
      DodajKolumny();
      AddColumn("Wartość netto [zł]", "SUMA_NETTO_PLN", GridColumnType.Money);
      if (this is BrowserRejestrVATSprzedaz)
        AddColumn("Podatek należny [zł]", "SUMA_VAT_PLN", GridColumnType.Money);
      else
        AddColumn("Podatek naliczony [zł]", "SUMA_VAT_PLN", GridColumnType.Money);

      // Per-rate columns start hidden by default; OpenGrid later shows only those with a nonzero
      // amount.
      SetDefaultVisible("LP, NUMER, DATA_SPRZEDAZY, PLATNIK_NAZWA, SUMA_BRUTTO_PLN, SUMA_NETTO_PLN, SUMA_VAT_PLN");
    }

    /// <summary>
    /// Starts on the period, register and kind remembered by OpenGrid (the defaults are the current
    /// month of all documents) and builds the options that OznaczOkres ticks: the years with their
    /// months (tag yyyymm), the registers (tag idDokument) and the monthly or quarterly kind.
    /// </summary>
    protected override void Create()
    {
      base.Create();
      // Sales and purchases keep separate settings sections, so each register remembers its own
      // period and selection.
      string sekcja = this is BrowserRejestrVATSprzedaz ? "RejestrVATSprzedaz" : "RejestrVATZakupy";
      rok = Settings.ReadInt(sekcja, "Rok", DateTime.Now.Year);
      miesiac = Settings.ReadInt(sekcja, "Miesiac", DateTime.Now.Month);
      idDokument = Settings.ReadLong(sekcja, "Dokument", 0);
      rodzaj = Settings.ReadInt(sekcja, "Rodzaj", 0);

      // The years run from the earliest register date (this year when there is none) to next year.
      int min = Utils.ToInt(DataBase.SimpleSelect("MIN(YEAR(DATA_REJESTR))", "NAGLOWEK", "", "", ""));
      // A zero result (an empty table) or a year later than now falls back to the current year, so
      // the menu always has at least this year and the next.
      if (min == 0 || min > DateTime.Now.Year)
        min = DateTime.Now.Year;
      Options lata = new Options();
      for (int i = min; i <= DateTime.Now.Year + 1; i++)
      {
        Options miesiace = new Options();
        for (int j = 1; j <= 12; j++)
          miesiace.Add(new EventHandler(OkresClick), j.ToMonthString()).Tag = i * 100 + j;
        lata.Add(miesiace, i.ToString()).Tag = i;
      }

      Options dokumenty = new Options();
      // Tags are stored as long so OznaczOkres can compare them with idDokument through ToLong.
      dokumenty.Add(new EventHandler(DokumentClick), "Wszystkie dokumenty").Tag = 0L;
      // Only documents in the side's VAT list appear, ordered by PRIORYTET.
      string lista = this is BrowserRejestrVATSprzedaz ? Dokument.DokumentyPodlegajaceVATSprzedaz() : Dokument.DokumentyPodlegajaceVATZakupy();
      foreach (DataRow dokument in DataBase.Select("ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + lista + ")", "PRIORYTET", "", 0, 0).Rows)
        dokumenty.Add(new EventHandler(DokumentClick), dokument["NAZWA"].ToString()).Tag = Utils.ToLong(dokument["ID_DOKUMENT"]);
      if (this is BrowserRejestrVATSprzedaz)
      {
        // Two extra entries with fixed tags exist only in the sales register; GetWhere and
        // GenerujZapytanie treat the fiscal-report ids as aggregated views.
        dokumenty.Add(new EventHandler(DokumentClick), "Dobowe raporty fiskalne").Tag = 10000L;
        dokumenty.Add(new EventHandler(DokumentClick), "Miesięczne raporty fiskalne").Tag = 10010L;
      }

      Options rodzajeRejestru = new Options();
      // Tags match the rodzaj values: 0 monthly, 1 quarterly.
      rodzajeRejestru.Add(new EventHandler(RodzajClick), "Miesięczny").Tag = 0;
      rodzajeRejestru.Add(new EventHandler(RodzajClick), "Kwartalny").Tag = 1;

      AddOption(new EventHandler(PoprzedniClick), "", "poprzedni.png", "Poprzedni okres", "Control,Left", "Kliknij, aby przejść do poprzedniego okresu");
      okresy = AddOption(lata, "Okres", "calendar.png");
      AddOption(new EventHandler(NastepnyClick), "", "nastepny.png", "Następny okres", "Control,Right", "Kliknij, aby przejść do następnego okresu");
      rejestry = AddOption(dokumenty, "Rejestr", "rejestryvat.png");
      rodzaje = AddOption(rodzajeRejestru, "Rodzaj", "calendar.png");
      // Only the kind menu is ticked here; the period and register menus are ticked by OznaczOkres
      // on every OpenGrid.
      foreach (Option option in rodzaje.Options)
        option.Check = rodzaj == (int)option.Tag;
    }

    /// <summary>
    /// Adds a net and a VAT column per rate, keyed N&lt;ID_VAT&gt; and V&lt;ID_VAT&gt;, plus two
    /// sums per rate and then three totals. With three rates, GridSums 0..5 are the per-rate pairs
    /// and 6, 7 and 8 are net, gross and tax.
    /// </summary>
    private void DodajKolumny()
    {
      // The rate list is read again in GenerujZapytanie, OpenGrid and CreatePrint; all of them
      // rely on getting the same rows in the same order so keys and sum indices line up.
      DataTable Stawki = DataBase.Select("*", "VAT", "KRAJ LIKE 'POLSKA'", "", "");
      for (int i = 0; i < Stawki.Rows.Count; i++)
      {
        DataRow Stawka = Stawki.Rows[i];
        if (this is BrowserRejestrVATSprzedaz)
        {
          AddColumn("Sprzedaż netto wg stawki " + Stawka["IDENTYFIKATOR"]?.ToString() + " [zł]", "N" + Stawka["ID_VAT"]?.ToString(), GridColumnType.Money);
        }
        else
        {
          AddColumn("Zakupy netto wg stawki " + Stawka["IDENTYFIKATOR"]?.ToString() + " [zł]", "N" + Stawka["ID_VAT"]?.ToString(), GridColumnType.Money);
        }
        // Column field names must equal the N/V aliases produced in GenerujZapytanie, or the grid
        // finds no data for them.
        AddColumn("VAT wg stawki " + Stawka["IDENTYFIKATOR"]?.ToString() + " [zł]", "V" + Stawka["ID_VAT"]?.ToString(), GridColumnType.Money);
        // Sum captions only; their values are filled by position in OpenGrid.
        AddSum("Suma netto wg stawki " + Stawka["IDENTYFIKATOR"]?.ToString(), "", "zł");
        AddSum("Suma VAT wg stawki " + Stawka["IDENTYFIKATOR"]?.ToString(), "", "zł");
      }
      // These three follow the per-rate sums, so their indices are 2n, 2n+1 and 2n+2 for n rates.
      AddSum("Suma netto", "", "zł");
      AddSum("Suma brutto", "", "zł");
      if (this is BrowserRejestrVATSprzedaz)
        AddSum("Podatek należny", "", "zł");
      else
        AddSum("Podatek naliczony", "", "zł");
    }

    /// <summary>
    /// Builds the SELECT ... FROM text for one of three views: a per-day aggregate for the daily
    /// fiscal-report register, a per-month aggregate for the monthly one, or one row per header
    /// otherwise. The WHERE filter is not part of this text; OpenGrid supplies it through SetWhere.
    /// </summary>
    private void GenerujZapytanie()
    {
      DataTable Stawki = DataBase.Select("*", "VAT", "KRAJ LIKE 'POLSKA'", "", "");

      // The SQL buffer is reused, so it is cleared before every rebuild.
      SQL.Clear();
      if (idDokument == Dokument.DokumentSprzedazDobowyRaportFiskalny)
      {
        SQL.AppendLine("SELECT");
        // Daily view: NUMER becomes yyyymmdd, e.g. 15 March 2024 gives 2024*10000+3*100+15 =
        // 20240315, and the three date columns carry the day itself.
        SQL.AppendLine("YEAR(N.DATA_REJESTR) * 10000 + MONTH(N.DATA_REJESTR) * 100 + DAY(N.DATA_REJESTR) AS NUMER,");
        SQL.AppendLine("DATEVALUE(N.DATA_REJESTR) AS DATA_REJESTR,");
        SQL.AppendLine("DATEVALUE(N.DATA_REJESTR) AS DATA_WYSTAWIENIA,");
        SQL.AppendLine("DATEVALUE(N.DATA_REJESTR) AS DATA_SPRZEDAZY,");
        // Aggregated rows have no contractor, so these columns are empty strings to keep the grid
        // and print columns present.
        SQL.AppendLine("'' AS PLATNIK_NAZWA,");
        SQL.AppendLine("'' AS PLATNIK_NIP,");
        SQL.AppendLine("'' AS ADRES,");
        SQL.AppendLine("SUM(N.SUMA_NETTO_PLN) AS SUMA_NETTO_PLN,");
        SQL.AppendLine("SUM(N.SUMA_BRUTTO_PLN) AS SUMA_BRUTTO_PLN,");
        SQL.AppendLine("SUM(N.SUMA_VAT_PLN) AS SUMA_VAT_PLN");
        for (int i = 0; i < Stawki.Rows.Count; i++)
        {
          DataRow Stawka = Stawki.Rows[i];
          // Per-rate subquery correlated with the outer row by day, over the same documents as the
          // GetWhere filter for fiscal reports; quotes in the identifier are doubled and the rate
          // is written with a dot and 2 decimals so it matches VAT_STAWKA.
          SQL.AppendLine(",(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND Z.VAT_IDENTYFIKATOR = '" + Stawka["IDENTYFIKATOR"]?.ToString()?.Replace("'", "''") + "' AND Z.VAT_STAWKA = " + Stawka["STAWKA"].ToDoubleStringDot(2) + ") AS N" + Stawka["ID_VAT"]?.ToString());
          SQL.AppendLine(",(SELECT SUM(Z.WARTOSC_VAT_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND Z.VAT_IDENTYFIKATOR = '" + Stawka["IDENTYFIKATOR"]?.ToString()?.Replace("'", "''") + "' AND Z.VAT_STAWKA = " + Stawka["STAWKA"].ToDoubleStringDot(2) + ") AS V" + Stawka["ID_VAT"]?.ToString());
        }
        // Grouping by both the day number and the date lets NUMER and the date columns appear
        // without aggregation.
        GroupBy = "YEAR(N.DATA_REJESTR) * 10000 + MONTH(N.DATA_REJESTR) * 100 + DAY(N.DATA_REJESTR), DATEVALUE(N.DATA_REJESTR)";
        // The sort is unlocked only to install the grouped key and locked again at once.
        SortLocked = false;
        SortColumn = "YEAR(N.DATA_REJESTR) * 10000 + MONTH(N.DATA_REJESTR) * 100 + DAY(N.DATA_REJESTR), DATEVALUE(N.DATA_REJESTR)";
        SortLocked = true;
      }
      else if (idDokument == Dokument.DokumentSprzedazMiesiecznyRaportFiskalny)
      {
        SQL.AppendLine("SELECT");
        // Monthly view: NUMER becomes yyyymm, e.g. any day of February 2024 gives 202402, and the
        // dates are the month's last day.
        SQL.AppendLine("YEAR(N.DATA_REJESTR) * 100 + MONTH(N.DATA_REJESTR) AS NUMER,");
        if (DataBase.DataBaseEngine == DataBaseEngine.MSSQLServer)
        {
          SQL.AppendLine("LAST_DAY(N.DATA_REJESTR) AS DATA_REJESTR,");
          SQL.AppendLine("LAST_DAY(N.DATA_REJESTR) AS DATA_WYSTAWIENIA,");
          SQL.AppendLine("LAST_DAY(N.DATA_REJESTR) AS DATA_SPRZEDAZY,");
        }
        else if (DataBase.DataBaseEngine == DataBaseEngine.SQlite)
        {
          // SQLite form of the month's last day, e.g. 2024-02-10 becomes 2024-02-29.
          SQL.AppendLine("date(N.DATA_REJESTR, 'start of month', '+1 month', '-1 day') AS DATA_REJESTR,");
          SQL.AppendLine("date(N.DATA_REJESTR, 'start of month', '+1 month', '-1 day') AS DATA_WYSTAWIENIA,");
          SQL.AppendLine("date(N.DATA_REJESTR, 'start of month', '+1 month', '-1 day') AS DATA_SPRZEDAZY,");
        }
        else
        {
          // DateSerial/DateAdd form for other engines: first day of the month, plus one month,
          // minus one day.
          SQL.AppendLine("DateAdd('d', -1, DateAdd('m', 1, DateSerial(YEAR(N.DATA_REJESTR), MONTH(N.DATA_REJESTR), 1))) AS DATA_REJESTR,");
          SQL.AppendLine("DateAdd('d', -1, DateAdd('m', 1, DateSerial(YEAR(N.DATA_REJESTR), MONTH(N.DATA_REJESTR), 1))) AS DATA_WYSTAWIENIA,");
          SQL.AppendLine("DateAdd('d', -1, DateAdd('m', 1, DateSerial(YEAR(N.DATA_REJESTR), MONTH(N.DATA_REJESTR), 1))) AS DATA_SPRZEDAZY,");
        }
        SQL.AppendLine("'' AS PLATNIK_NAZWA,");
        SQL.AppendLine("'' AS PLATNIK_NIP,");
        SQL.AppendLine("'' AS ADRES,");
        SQL.AppendLine("SUM(N.SUMA_NETTO_PLN) AS SUMA_NETTO_PLN,");
        SQL.AppendLine("SUM(N.SUMA_BRUTTO_PLN) AS SUMA_BRUTTO_PLN,");
        SQL.AppendLine("SUM(N.SUMA_VAT_PLN) AS SUMA_VAT_PLN");
        for (int i = 0; i < Stawki.Rows.Count; i++)
        {
          DataRow Stawka = Stawki.Rows[i];
          // Same per-rate subquery as the daily view, but matched on year*100+month.
          SQL.AppendLine(",(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND YEAR(N.DATA_REJESTR) * 100 + MONTH(N.DATA_REJESTR) = YEAR(N2.DATA_REJESTR) * 100 + MONTH(N2.DATA_REJESTR) AND Z.VAT_IDENTYFIKATOR = '" + Stawka["IDENTYFIKATOR"]?.ToString()?.Replace("'", "''") + "' AND Z.VAT_STAWKA = " + Stawka["STAWKA"].ToDoubleStringDot(2) + ") AS N" + Stawka["ID_VAT"]?.ToString());
          SQL.AppendLine(",(SELECT SUM(Z.WARTOSC_VAT_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND YEAR(N.DATA_REJESTR) * 100 + MONTH(N.DATA_REJESTR) = YEAR(N2.DATA_REJESTR) * 100 + MONTH(N2.DATA_REJESTR) AND Z.VAT_IDENTYFIKATOR = '" + Stawka["IDENTYFIKATOR"]?.ToString()?.Replace("'", "''") + "' AND Z.VAT_STAWKA = " + Stawka["STAWKA"].ToDoubleStringDot(2) + ") AS V" + Stawka["ID_VAT"]?.ToString());
        }
        // The GROUP BY must repeat the engine-specific expression used in the SELECT for the date
        // columns.
        if (DataBase.DataBaseEngine == DataBaseEngine.MSSQLServer)
          GroupBy = "LAST_DAY(N.DATA_REJESTR)";
        else if (DataBase.DataBaseEngine == DataBaseEngine.SQlite)
          GroupBy = "date(N.DATA_REJESTR, 'start of month', '+1 month', '-1 day')";
        else
          GroupBy = "YEAR(N.DATA_REJESTR) * 100 + MONTH(N.DATA_REJESTR), DateAdd('d', -1, DateAdd('m', 1, DateSerial(YEAR(N.DATA_REJESTR), MONTH(N.DATA_REJESTR), 1)))";
        SortLocked = false;
        SortColumn = "YEAR(N.DATA_REJESTR) * 100 + MONTH(N.DATA_REJESTR)";
        SortLocked = true;
      }
      else
      {
        SQL.AppendLine("SELECT");
        SQL.AppendLine("N.*");
        // Joins street, postcode and town; when all three are empty the joined text is exactly ",
        // " plus " " (comma and two spaces), and the IIF turns that into an empty address.
        SQL.AppendLine(", IIF(PLATNIK_ADRES & ', ' & PLATNIK_KOD & ' ' & PLATNIK_MIEJSCOWOSC <> ',  ', PLATNIK_ADRES & ', ' & PLATNIK_KOD & ' ' & PLATNIK_MIEJSCOWOSC, '') AS ADRES");
        for (int i = 0; i < Stawki.Rows.Count; i++)
        {
          DataRow Stawka = Stawki.Rows[i];
          // Per-document amounts for one rate from that header's own ZESTAWIENIE_VAT rows with
          // RODZAJ = 1; a rate the document lacks gives NULL.
          SQL.AppendLine(",(SELECT SUM(WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_IDENTYFIKATOR = '" + Stawka["IDENTYFIKATOR"]?.ToString()?.Replace("'", "''") + "' AND VAT_STAWKA = " + Stawka["STAWKA"].ToDoubleStringDot(2) + ") AS N" + Stawka["ID_VAT"]?.ToString());
          SQL.AppendLine(",(SELECT SUM(WARTOSC_VAT_PLN) FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_IDENTYFIKATOR = '" + Stawka["IDENTYFIKATOR"]?.ToString()?.Replace("'", "''") + "' AND VAT_STAWKA = " + Stawka["STAWKA"].ToDoubleStringDot(2) + ") AS V" + Stawka["ID_VAT"]?.ToString());
        }
        // Clears any grouping left from an earlier aggregated view.
        GroupBy = "";
        SortLocked = false;
        SortColumn = "LP";
        SortLocked = true;
      }
      // Alias N is required, because GetWhere and every subquery refer to N.
      SQL.AppendLine("FROM");
      SQL.AppendLine("NAGLOWEK N");
    }

    /// <summary>
    /// Builds the filter shared by the grid, NadajNumery and the sums in OpenGrid: year, then month
    /// or quarter, then documents.
    /// </summary>
    private string GetWhere()
    {
      StringBuilder Where = new StringBuilder();

      Where.AppendLine("YEAR(N.DATA_REJESTR) = " + rok.ToString());
      Where.AppendLine("AND");
      // In quarterly mode the month is mapped to its quarter, e.g. a quarter value of 2 yields IN
      // (4, 5, 6); a value outside 1..4 appends no month condition.
      if (rodzaj == 0)
        Where.AppendLine("MONTH(N.DATA_REJESTR) = " + miesiac.ToString());
      else
      {
        switch (miesiac.MonthToQuarter())
        {
          case 1:
            Where.AppendLine("MONTH(N.DATA_REJESTR) IN (1, 2, 3)");
            break;
          case 2:
            Where.AppendLine("MONTH(N.DATA_REJESTR) IN (4, 5, 6)");
            break;
          case 3:
            Where.AppendLine("MONTH(N.DATA_REJESTR) IN (7, 8, 9)");
            break;
          case 4:
            Where.AppendLine("MONTH(N.DATA_REJESTR) IN (10, 11, 12)");
            break;
        }
      }
      Where.AppendLine("AND");

      // A plain register filters on its own id. Fiscal-report views on sales read headers of ids
      // 20 and 160. Otherwise, including 0, the side's whole VAT document list is used.
      if (idDokument > 0 && idDokument != Dokument.DokumentSprzedazDobowyRaportFiskalny && idDokument != Dokument.DokumentSprzedazMiesiecznyRaportFiskalny)
        Where.AppendLine("N.ID_DOKUMENT = " + idDokument.ToString());
      else if (this is BrowserRejestrVATSprzedaz)
      {
        if (idDokument == Dokument.DokumentSprzedazDobowyRaportFiskalny || idDokument == Dokument.DokumentSprzedazMiesiecznyRaportFiskalny)
          Where.AppendLine("N.ID_DOKUMENT IN (20, 160)");
        else
          Where.AppendLine("N.ID_DOKUMENT IN (" + Dokument.DokumentyPodlegajaceVATSprzedaz() + ")");
      }
      else
        Where.AppendLine("N.ID_DOKUMENT IN (" + Dokument.DokumentyPodlegajaceVATZakupy() + ")");

      return Where.ToString();
    }

    /// <summary>
    /// Order matters: the SQL and filter are rebuilt first, LP is renumbered before the grid loads,
    /// and base.OpenGrid runs last so it uses the new query and sums.
    /// </summary>
    public override void OpenGrid()
    {
      GenerujZapytanie();

      SetWhere(10, GetWhere());

      // Writes LP into the database rows of the current period before the grid reads them.
      NadajNumery();

      // Rodzaj is not saved here; RodzajClick stores it when it changes.
      if (this is BrowserRejestrVATSprzedaz)
      {
        Settings.WriteInt("RejestrVATSprzedaz", "Rok", rok);
        Settings.WriteInt("RejestrVATSprzedaz", "Miesiac", miesiac);
        Settings.WriteLong("RejestrVATSprzedaz", "Dokument", idDokument);
      }
      else
      {
        Settings.WriteInt("RejestrVATZakupy", "Rok", rok);
        Settings.WriteInt("RejestrVATZakupy", "Miesiac", miesiac);
        Settings.WriteLong("RejestrVATZakupy", "Dokument", idDokument);
      }

      DataTable Stawki = DataBase.Select("*", "VAT", "KRAJ LIKE 'POLSKA'", "", "");
      DataRow ROW;
      // For each rate, fills its GridSums pair at indices 2i and 2i+1; the order must match the
      // AddSum calls in DodajKolumny.
      for (int i = 0; i < Stawki.Rows.Count; i++)
      {
        DataRow Stawka = Stawki.Rows[i];
        // The displayed sums leave out headers whose OZNACZENIE_SPRZEDAZY is 'FP', while NULL
        // values stay in.
        ROW = DataBase.TopSelect("SUM(V.WARTOSC_NETTO_PLN) AS NETTO, SUM(V.WARTOSC_VAT_PLN) AS VAT", "NAGLOWEK N LEFT OUTER JOIN ZESTAWIENIE_VAT V ON V.ID_NAGLOWEK = N.ID_NAGLOWEK", DataFunctions.And(GetWhere(), "V.RODZAJ = 1 AND V.VAT_IDENTYFIKATOR = '" + Stawka["IDENTYFIKATOR"]?.ToString()?.Replace("'", "''") + "' AND VAT_STAWKA = " + Stawka["STAWKA"].ToDoubleStringDot(2) + " AND (N.OZNACZENIE_SPRZEDAZY <> 'FP' OR N.OZNACZENIE_SPRZEDAZY IS NULL)"), "", "");
        GridSums[i * 2].Value = ROW["NETTO"].ToDecimal();
        GridSums[i * 2 + 1].Value = ROW["VAT"].ToDecimal();
        // A second query without the 'FP' exclusion decides visibility, so a rate used only by
        // such documents still gets its columns shown.
        ROW = DataBase.TopSelect("SUM(V.WARTOSC_NETTO_PLN) AS NETTO, SUM(V.WARTOSC_VAT_PLN) AS VAT", "NAGLOWEK N LEFT OUTER JOIN ZESTAWIENIE_VAT V ON V.ID_NAGLOWEK = N.ID_NAGLOWEK", DataFunctions.And(GetWhere(), "V.RODZAJ = 1 AND V.VAT_IDENTYFIKATOR = '" + Stawka["IDENTYFIKATOR"]?.ToString()?.Replace("'", "''") + "' AND VAT_STAWKA = " + Stawka["STAWKA"].ToDoubleStringDot(2)), "", "");
        // Columns for rates with zero net or zero VAT in the period are hidden, and CreatePrint
        // prints only visible ones.
        this["N" + Stawka["ID_VAT"]?.ToString()].Visible = ROW["NETTO"].ToDecimal() != 0;
        this["V" + Stawka["ID_VAT"]?.ToString()].Visible = ROW["VAT"].ToDecimal() != 0;
      }
      // Period totals from the header sums, with the same 'FP' exclusion; e.g. with three rates
      // they go to indices 6 (net), 7 (gross) and 8 (tax).
      ROW = DataBase.TopSelect("SUM(N.SUMA_NETTO_PLN) AS NETTO, SUM(N.SUMA_VAT_PLN) AS VAT, SUM(N.SUMA_BRUTTO_PLN) AS BRUTTO", "NAGLOWEK N", DataFunctions.And(GetWhere(), "(N.OZNACZENIE_SPRZEDAZY <> 'FP' OR N.OZNACZENIE_SPRZEDAZY IS NULL)"), "", "");
      GridSums[Stawki.Rows.Count * 2].Value = ROW["NETTO"].ToDecimal();
      GridSums[Stawki.Rows.Count * 2 + 1].Value = ROW["BRUTTO"].ToDecimal();
      GridSums[Stawki.Rows.Count * 2 + 2].Value = ROW["VAT"].ToDecimal();

      // Syncs the menu ticks and the information panel with the state just used for the query.
      OznaczOkres();

      base.OpenGrid();
    }

    /// <summary>
    /// Steps back one month or one quarter, wrapping into the previous year, and reopens.
    /// </summary>
    private void PoprzedniClick(object sender, EventArgs e)
    {
      // Monthly: month 1 becomes 0 and wraps to 12 of the previous year.
      if (rodzaj == 0)
      {
        miesiac--;
        if (miesiac == 0)
        {
          miesiac = 12;
          rok--;
        }
      }
      else
      {
        // Quarterly: the field briefly holds a quarter number; quarter 1 minus one is 0, which
        // wraps to quarter 4 of the previous year before it is turned back into a month.
        miesiac = miesiac.MonthToQuarter() - 1;
        if (miesiac == 0)
        {
          miesiac = 4;
          rok--;
        }
        miesiac = miesiac.QuarterToMonth();
      }

      Open();
    }

    /// <summary>
    /// Mirror of PoprzedniClick: month 12 wraps to 1 of the next year, quarter 4 wraps to quarter 1
    /// of the next year.
    /// </summary>
    private void NastepnyClick(object sender, EventArgs e)
    {
      if (rodzaj == 0)
      {
        miesiac++;
        if (miesiac == 13)
        {
          miesiac = 1;
          rok++;
        }
      }
      else
      {
        miesiac = miesiac.MonthToQuarter() + 1;
        if (miesiac == 5)
        {
          miesiac = 1;
          rok++;
        }
        miesiac = miesiac.QuarterToMonth();
      }

      Open();
    }

    /// <summary>
    /// Splits the yyyymm tag, e.g. 202407 gives rok 2024 and miesiac 7; in quarterly mode that
    /// month selects its quarter.
    /// </summary>
    private void OkresClick(object sender, EventArgs e)
    {
      int T = ((Option)sender).Tag.ToInt();
      rok = T / 100;
      miesiac = T % 100;
      Open();
    }

    /// <summary>
    /// Changes the register kind, saves it at once and reticks the kind menu before reopening.
    /// </summary>
    private void RodzajClick(object sender, EventArgs e)
    {
      rodzaj = ((Option)sender).Tag.ToInt();
      if (this is BrowserRejestrVATSprzedaz)
        Settings.WriteInt("RejestrVATSprzedaz", "Rodzaj", rodzaj);
      else
        Settings.WriteInt("RejestrVATZakupy", "Rodzaj", rodzaj);
      foreach (Option Option in rodzaje.Options)
        Option.Check = rodzaj == (int)Option.Tag;
      Open();
    }

    /// <summary>
    /// Switches the register; OpenGrid then saves the choice and ticks the matching entry.
    /// </summary>
    private void DokumentClick(object sender, EventArgs e)
    {
      idDokument = ((Option)sender).Tag.ToInt();
      Open();
    }

    /// <summary>
    /// Ticks the register, year and month entries that match the current state and writes year,
    /// period and register name to the information area.
    /// </summary>
    private void OznaczOkres()
    {
      foreach (Option Option in rejestry.Options)
        Option.Check = idDokument == ((Option)Option).Tag.ToLong();

      // The year entry is ticked when its tag equals rok, and each month entry when its tag equals
      // rok*100+miesiac.
      foreach (Option Option1 in okresy.Options)
      {
        Option1.Check = ((Option)Option1).Tag.ToLong() == rok;
        foreach (Option Option2 in Option1.Options)
          Option2.Check = ((Option)Option2).Tag.ToLong() == rok * 100 + miesiac;
      }
      // The period caption follows rodzaj: a month name or a quarter label.
      SetInformation("Rok", rok.ToString());
      if (rodzaj == 0)
        SetInformation("Okres", miesiac.ToMonthString());
      else
        SetInformation("Okres", miesiac.MonthToQuarter().ToQuarterString());
      // A plain register's name is read from DOKUMENT by id; the two fiscal-report ids and 0 use
      // fixed captions.
      if (idDokument > 0)
      {
        if (idDokument == Dokument.DokumentSprzedazDobowyRaportFiskalny)
          SetInformation("Rodzaj rejestru", "Dobowe raporty fiskalne");
        else if (idDokument == Dokument.DokumentSprzedazMiesiecznyRaportFiskalny)
          SetInformation("Rodzaj rejestru", "Miesięczne raporty fiskalne");
        else
          SetInformation("Rodzaj rejestru", DataBase.SimpleSelect("NAZWA", "DOKUMENT", "ID_DOKUMENT = " + idDokument.ToString(), "", "").ToString());
      }
      else
        SetInformation("Rodzaj rejestru", "Wszystkie dokumenty");
    }

    /// <summary>
    /// Numbers the period's headers 1, 2, 3... by issue date, with the header id breaking ties, and
    /// stores them in LP inside one transaction. Example: dates 3rd, 1st, 1st with ids 7, 9, 5 give
    /// 5→1, 9→2, 7→3.
    /// </summary>
    private void NadajNumery()
    {
      DataBase.BeginTransaction();
      int NR = 0;
      // Uses the same filter as the grid, so numbering restarts at 1 for every period, register
      // and kind shown.
      foreach (DataRow ROW in DataBase.Select("N.*", "NAGLOWEK N", GetWhere(), "N.DATA_WYSTAWIENIA, N.ID_NAGLOWEK", "").Rows)
      {
        NR++;
        ROW.BeginEdit();
        ROW["LP"] = NR;
        // Each row is posted one by one; the commit after the loop makes the whole renumbering
        // take effect together.
        DataBase.Post(ROW);
      }
      DataBase.Commit();
    }

    /// <summary>
    /// Prints a landscape report whose header, body and three footer rows must keep the same column
    /// order, widths and sum keys so the page sums line up under their columns.
    /// </summary>
    public override void CreatePrint(PrintManager printManager)
    {
      PrintFunctions P = CreatePrintFunctions(printManager);
      P.FontScale = FontScale.Small;

      printManager.Title = Title;

      printManager.Landscape = true;
      printManager.BeginDocument();
      // Starts at 2 for the gross and tax columns, then counts each visible net column and each
      // visible VAT column of a nonzero rate.
      int Kolumny = 2;
      DataTable Stawki = DataBase.Select("*", "VAT", "KRAJ LIKE 'POLSKA'", "", "");
      foreach (DataRow Stawka in Stawki.Rows)
      {
        if (this[$"N{Stawka["ID_VAT"]?.ToString()}"] != null)
        {
          if (this[$"N{Stawka["ID_VAT"]?.ToString()}"].Visible)
            Kolumny++;
        }
        if (this[$"V{Stawka["ID_VAT"]?.ToString()}"] != null)
        {
          if (this[$"V{Stawka["ID_VAT"]?.ToString()}"].Visible && Stawka["STAWKA"].ToDecimal() != 0)
            Kolumny++;
        }
      }


      // The variable columns share 46.5 units and the fixed ones take 53.5 (2.5 + 4×6 + 7 + 10 +
      // 10), 100 in all; e.g. Kolumny 5 gives W = 9.3 each.
      float W = (float)46.5 / Kolumny;
      // WP spans the fixed columns, so the footer captions line up under them.
      float WP = (float)53.5;

      // Heading row; the VAT column of a zero rate is left out here and in every later row.
      PrintTable DaneNaglowka = P.Table();
      DaneNaglowka.NewRow();
      DaneNaglowka.Add(P.Text("Lp", (float)2.5, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
      DaneNaglowka.Add(P.Text("Numer faktury", 6, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
      DaneNaglowka.Add(P.Text("Data powstania obowiązku podatkowego", 6, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
      DaneNaglowka.Add(P.Text("Data wystawienia", 6, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
      if (this is BrowserRejestrVATSprzedaz)
        DaneNaglowka.Add(P.Text("Data sprzedaży", 6, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
      else
        DaneNaglowka.Add(P.Text("Data otrzymania", 6, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
      DaneNaglowka.Add(P.Text("NIP", 7, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
      DaneNaglowka.Add(P.Text("Nazwa (imię i nazwisko)", 10, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
      DaneNaglowka.Add(P.Text("Adres (siedziba)", 10, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
      DaneNaglowka.Add(P.Text("Wartość brutto [zł]", W, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
      foreach (DataRow Stawka in Stawki.Rows)
      {
        if (this[$"N{Stawka["ID_VAT"]?.ToString()}"] != null)
        {
          if (this[$"N{Stawka["ID_VAT"]?.ToString()}"].Visible)
          {
            if (this is BrowserRejestrVATSprzedaz)
              DaneNaglowka.Add(P.Text("Sprzedaż netto wg stawki " + Stawka["IDENTYFIKATOR"]?.ToString() + " [zł]", W, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
            else
              DaneNaglowka.Add(P.Text("Zakupy netto wg stawki " + Stawka["IDENTYFIKATOR"]?.ToString() + " [zł]", W, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
          }
        }
        if (this[$"V{Stawka["ID_VAT"]?.ToString()}"] != null)
        {
          if (this[$"V{Stawka["ID_VAT"]?.ToString()}"].Visible && Stawka["STAWKA"].ToDecimal() != 0)
            DaneNaglowka.Add(P.Text("VAT wg stawki " + Stawka["IDENTYFIKATOR"]?.ToString() + " [zł]", W, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
        }
      }
      if (this is BrowserRejestrVATSprzedaz)
        DaneNaglowka.Add(P.Text("Podatek należny [zł]", W, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);
      else
        DaneNaglowka.Add(P.Text("Podatek naliczony [zł]", W, 0.5f, StringAlignment.Center, true), PrintCellBorders.Double, P.Fill);

      DaneNaglowka.Close();

      // Body rows, one per grid row.
      PrintTable DaneBody = P.Table();

      DataRow[] rows;
      // With fewer than two rows selected the whole current view is printed in its view order;
      // otherwise only the selected rows are printed.
      if (SelectedCount < 2)
        rows = DataTable.DefaultView.ToTable().Rows.Cast<DataRow>().ToArray();
      else
        rows = SelectedRows.ToArray();

      foreach (DataRow ROW in rows)
      {
        DaneBody.NewRow();
        DaneBody.Add(P.Text(DataFunctions.GetValue(ROW, "LP") + ".", (float)2.5, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.Double);
        DaneBody.Add(P.Text(ROW["NUMER"].ToString(), 6, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.Double);
        DaneBody.Add(P.Text(Utils.ToDateString(ROW["DATA_REJESTR"]), 6, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.Double);
        DaneBody.Add(P.Text(Utils.ToDateString(ROW["DATA_WYSTAWIENIA"]), 6, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.Double);
        DaneBody.Add(P.Text(Utils.ToDateString(ROW["DATA_SPRZEDAZY"]), 6, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.Double);
        DaneBody.Add(P.Text(ROW["PLATNIK_NIP"].ToString(), 7, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.Double);
        DaneBody.Add(P.Text(ROW["PLATNIK_NAZWA"].ToString(), 10, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.Double);
        DaneBody.Add(P.Text(ROW["ADRES"].ToString(), 10, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.Double);
        // Rows not marked 'FP' print their amounts as keyed sum cells that feed the footer's page
        // and running sums.
        if (DataFunctions.GetValue(ROW, "OZNACZENIE_SPRZEDAZY") != "FP")
        {
          DaneBody.Add(P.Sum("SUMA_BRUTTO_PLN", ROW["SUMA_BRUTTO_PLN"], W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
          foreach (DataRow Stawka in Stawki.Rows)
          {
            if (this[$"N{Stawka["ID_VAT"]?.ToString()}"] != null)
            {
              if (this[$"N{Stawka["ID_VAT"]?.ToString()}"].Visible)
                DaneBody.Add(P.Sum("N" + Stawka["ID_VAT"]?.ToString(), ROW["N" + Stawka["ID_VAT"]?.ToString()], W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
            }
            if (this[$"V{Stawka["ID_VAT"]?.ToString()}"] != null)
            {
              if (this[$"V{Stawka["ID_VAT"]?.ToString()}"].Visible && Stawka["STAWKA"].ToDecimal() != 0)
                DaneBody.Add(P.Sum("V" + Stawka["ID_VAT"]?.ToString(), ROW["V" + Stawka["ID_VAT"]?.ToString()], W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
            }
          }
          DaneBody.Add(P.Sum("SUMA_VAT_PLN", ROW["SUMA_VAT_PLN"], W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
        }
        else
        {
          // Rows marked 'FP' print the same amounts as plain text, which fits their exclusion from
          // the grid totals in OpenGrid.
          DaneBody.Add(P.Text(Utils.ToCurrencyString(ROW["SUMA_BRUTTO_PLN"]), W, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.Double);
          foreach (DataRow Stawka in Stawki.Rows)
          {
            if (this[$"N{Stawka["ID_VAT"]?.ToString()}"] != null)
            {
              if (this[$"N{Stawka["ID_VAT"]?.ToString()}"].Visible)
                DaneBody.Add(P.Text(Utils.ToCurrencyString(ROW["N" + Stawka["ID_VAT"]?.ToString()]), W, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.Double);
            }
            if (this[$"V{Stawka["ID_VAT"]?.ToString()}"] != null)
            {
              if (this[$"V{Stawka["ID_VAT"]?.ToString()}"].Visible && Stawka["STAWKA"].ToDecimal() != 0)
                DaneBody.Add(P.Text(Utils.ToCurrencyString(ROW["V" + Stawka["ID_VAT"]?.ToString()]), W, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.Double);
            }
          }
          DaneBody.Add(P.Text(Utils.ToCurrencyString(ROW["SUMA_VAT_PLN"]), W, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.Double);
        }
      }

      DaneBody.Close();

      // Footer rows: the sum of this page, the total carried from earlier pages, and the total
      // since the start of the month or quarter.
      PrintTable WR = P.Table();
      WR.NewRow();
      // Each footer cell uses the sum key of the body cell above it; the net total column is not
      // printed here or in the body.
      WR.Add(P.Text("Suma strony [zł]:", WP, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
      WR.Add(P.PageSum("SUMA_BRUTTO_PLN", W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
      foreach (DataRow Stawka in Stawki.Rows)
      {
        if (this[$"N{Stawka["ID_VAT"]?.ToString()}"] != null)
        {
          if (this[$"N{Stawka["ID_VAT"]?.ToString()}"].Visible)
            WR.Add(P.PageSum("N" + Stawka["ID_VAT"]?.ToString(), W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
        }
        if (this[$"V{Stawka["ID_VAT"]?.ToString()}"] != null)
        {
          if (this[$"V{Stawka["ID_VAT"]?.ToString()}"].Visible && Stawka["STAWKA"].ToDecimal() != 0)
            WR.Add(P.PageSum("V" + Stawka["ID_VAT"]?.ToString(), W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
        }
      }
      WR.Add(P.PageSum("SUMA_VAT_PLN", W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
      WR.NewRow();
      WR.Add(P.Text("Przeniesienie z poprzedniej strony [zł]:", WP, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
      WR.Add(P.LastTotalSum("SUMA_BRUTTO_PLN", W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
      foreach (DataRow Stawka in Stawki.Rows)
      {
        if (this[$"N{Stawka["ID_VAT"]?.ToString()}"] != null)
        {
          if (this[$"N{Stawka["ID_VAT"]?.ToString()}"].Visible)
            WR.Add(P.LastTotalSum("N" + Stawka["ID_VAT"]?.ToString(), W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
        }
        if (this[$"V{Stawka["ID_VAT"]?.ToString()}"] != null)
        {
          if (this[$"V{Stawka["ID_VAT"]?.ToString()}"].Visible && Stawka["STAWKA"].ToDecimal() != 0)
            WR.Add(P.LastTotalSum("V" + Stawka["ID_VAT"]?.ToString(), W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
        }
      }
      WR.Add(P.LastTotalSum("SUMA_VAT_PLN", W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
      WR.NewRow();
      // The running-total caption follows rodzaj.
      if (rodzaj == 0)
        WR.Add(P.Text("Razem od początku miesiąca [zł]:", WP, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
      else
        WR.Add(P.Text("Razem od początku kwartału [zł]:", WP, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
      WR.Add(P.TotalSum("SUMA_BRUTTO_PLN", W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
      foreach (DataRow Stawka in Stawki.Rows)
      {
        if (this[$"N{Stawka["ID_VAT"]?.ToString()}"] != null)
        {
          if (this[$"N{Stawka["ID_VAT"]?.ToString()}"].Visible)
            WR.Add(P.TotalSum("N" + Stawka["ID_VAT"]?.ToString(), W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
        }
        if (this[$"V{Stawka["ID_VAT"]?.ToString()}"] != null)
        {
          if (this[$"V{Stawka["ID_VAT"]?.ToString()}"].Visible && Stawka["STAWKA"].ToDecimal() != 0)
            WR.Add(P.TotalSum("V" + Stawka["ID_VAT"]?.ToString(), W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
        }
      }
      WR.Add(P.TotalSum("SUMA_VAT_PLN", W, 0.5f, FontStyle.Regular, 8), PrintCellBorders.Double);
      WR.Close();

      // The report title is built from the side, the register name and the period, in the same way
      // as OznaczOkres.
      string S;
      if (this is BrowserRejestrVATSprzedaz)
        S = "Rejestr VAT sprzedaży - ";
      else
        S = "Rejestr VAT zakupów - ";

      if (idDokument == 0)
        S += "wszystkie dokumenty";
      else if (idDokument == Dokument.DokumentSprzedazDobowyRaportFiskalny)
        S += "dobowe raporty fiskalne";
      else if (idDokument == Dokument.DokumentSprzedazMiesiecznyRaportFiskalny)
        S += "miesięczne raporty fiskalne";
      else
        S += DataBase.SimpleSelect("NAZWA", "DOKUMENT", "ID_DOKUMENT = " + idDokument.ToString(), "", "").ToString();

      if (rodzaj == 0)
        S += " - " + miesiac.ToMonthString() + " " + rok.ToString();
      else
        S += " - " + miesiac.MonthToQuarter().ToQuarterString() + " " + rok.ToString();
      printManager.AddHeader(P.HeaderLarge(S, 100));
      // The company line is read from the DaneFirmy settings section; missing values print as
      // empty text between the separators.
      printManager.AddHeader(P.HeaderSmall(Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", NIP: " + Settings.ReadString("DaneFirmy", "NIP", "") + "", 100));
      printManager.AddHeader(P.Space());
      printManager.AddHeader(DaneNaglowka);

      // The heading table is a page header and WR a page footer, so both repeat on every page
      // around the body.
      printManager.Add(DaneBody);
      printManager.AddFooter(WR);
      printManager.EndDocument();
    }
  }
}
