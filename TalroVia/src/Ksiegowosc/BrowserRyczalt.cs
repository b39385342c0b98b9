/*
 * Shows the RYCZALT table as a grid, with the Lp, dates, document and KSeF numbers, per-rate
 * revenue amounts, total and VAT status columns, and opens EditorRyczalt for editing. After every
 * open it shows a running revenue total: starting values from settings plus the summed RAZEM for
 * the year up to the period's last month. Deletion runs in two steps: Delete checks every selected
 * row and records it in usuwaneWpisy, then AfterDelete uses that list to clean up rows that are
 * really gone. Paste, renumbering and KSeF download all refuse to work in a closed period, checked
 * by quarter or by month depending on OkresKsiegowy.
 */
using Galnevex.Library;
using System;
using System.Collections.Generic;
using System.Data;

namespace TalroVia.Ksiegowosc
{
  public class BrowserRyczalt : WidokKsiegowy
  {
    /// <summary>
    /// Set by Delete only when every selected row passed the period check, and read and reset to
    /// null by AfterDelete; null means there is nothing to clean up.
    /// </summary>
    private List<UsuwanyWpis> usuwaneWpisy;

    public BrowserRyczalt()
    {
      Title = "Ewidencja przychodów";
      ImageFileName = "ksiega.png";

      Editor = typeof(EditorRyczalt);
    }

    protected override void Create()
    {
      // Limits the summary to rows whose RODZAJ_WPISU is 1 or null; UstawPodsumowanieRyczaltu
      // repeats the same condition, so the two should change together.
      WarunekSumy = "(RODZAJ_WPISU = 1 OR RODZAJ_WPISU IS NULL)";
      UstawDane("RYCZALT", "DATA_PRZYCHODU", "DATA_PRZYCHODU", 3, true, true);

      AddColumn("Lp", "LP", GridColumnType.Numeric);
      AddColumn("Data wpisu", "DATA_WPISU", GridColumnType.Date);
      AddColumn("Data przychodu", "DATA_PRZYCHODU", GridColumnType.Date);
      AddColumn("Numer dowodu", "NUMER", GridColumnType.Left);
      AddColumn("Numer KSeF", "KSEF", GridColumnType.Left);
      AddColumn("NIP", "NIP", GridColumnType.Left);
      AddColumn("Przychód wg 20% [zł]", "STAWKA200", GridColumnType.Currency);
      AddColumn("Przychód wg 17% [zł]", "STAWKA170", GridColumnType.Currency);
      AddColumn("Przychód wg 15% [zł]", "STAWKA150", GridColumnType.Currency);
      AddColumn("Przychód wg 14% [zł]", "STAWKA140", GridColumnType.Currency);
      AddColumn("Przychód wg 12,5% [zł]", "STAWKA125", GridColumnType.Currency);
      AddColumn("Przychód wg 12% [zł]", "STAWKA120", GridColumnType.Currency);
      AddColumn("Przychód wg 10% [zł]", "STAWKA100", GridColumnType.Currency);
      AddColumn("Przychód wg 8,5% [zł]", "STAWKA85", GridColumnType.Currency);
      AddColumn("Przychód wg 5,5% [zł]", "STAWKA55", GridColumnType.Currency);
      AddColumn("Przychód wg 3% [zł]", "STAWKA30", GridColumnType.Currency);
      AddColumn("Razem przychód [zł]", "RAZEM", GridColumnType.Currency);
      AddColumn("Uwagi", "UWAGI", GridColumnType.Message);
      AddColumn("Status VAT", "ID_REJESTRVAT", GridColumnType.Left);
      AddColumn("RODZAJ_WPISU");
      AddColumn("ZAPLACONO");
      AddColumn("DATA_TERMIN");
      AddColumn("NIEUWZGLEDNIAJ_ZDROWOTNE");

      // STAWKA200, DATA_WPISU, NIP and UWAGI are registered but hidden by default.
      SetDefaultVisible("LP, DATA_PRZYCHODU, NUMER, KSEF, STAWKA170, STAWKA150, STAWKA140, STAWKA125, STAWKA120, " +
                        "STAWKA100, STAWKA85, STAWKA55, STAWKA30, RAZEM, ID_REJESTRVAT");

      base.Create();

      AddOptionSeparator();
      AddOption(WartosciPoczatkoweClick, "Wartości", "ksiega.png", "Ustaw wartości początkowe dla ryczałtu...", "Control,W",
        "Kliknij, aby ustawić wartości początkowe dla ryczałtu...");
      AddOption(PrzenumerujClick, "Zmień LP", "ksiega.png", "Przenumeruj wpisy ryczałtu...", "Control,L",
        "Kliknij, aby przenumerować wpisy ryczałtu...");
      AddOptionSeparator();
      AddOption(ImportClick, "Import", "ksiega.png", "Pobierz zewnętrzne dane z pliku...", "Control,I",
        "Kliknij, aby pobrać zewnętrzne dane z pliku...");
      AddOption(UtworzJPKClick, "Utwórz JPK", "ksiega.png", "Utwórz Jednolity Plik Kontrolny JPK_EWP...", "Control,J",
        "Kliknij, aby utworzyć JPK_EWP...");
      AddOption(RejestrJPKClick, "Rejestr JPK", "ksiega.png", "Rejestr wysłanych dokumentów...", "", "Kliknij, aby otworzyć rejestr wysłanych dokumentów...");
      AddOptionSeparator();
      AddOption(PobierzKSeFClick, "Pobierz KSeF", "ksiega.png", "Pobierz dane z Krajowego Systemu e-Faktur...", "Control,K",
        "Kliknij, aby pobrać dane z KSeF...");
      AddOption(PodgladKSeFClick, "Podgląd KSeF", "ksiega.png", "Podgląd dokumentu z KSeF...", "", "Kliknij, aby wyświetlić dokument z KSeF...", true);

      AddPrint("Ewidencja przychodów", DrukujSzczegoly, true, false);
      AddPrint("Zbiorcze podsumowanie ewidencji przychodów", DrukujZbiorcze);
    }

    public override string RowValueAsString(DataRow dataRow, string columnName)
    {
      // An Lp of zero is shown blank; the Contains check sends tables without the column on to the
      // base formatting.
      if (columnName == "LP" && dataRow.Table.Columns.Contains(columnName) && Utils.ToLong(dataRow[columnName]) == 0)
        return "";
      // Any positive VAT register id reads as booked, and zero or a negative value reads as not
      // booked.
      if (columnName == "ID_REJESTRVAT" && dataRow.Table.Columns.Contains(columnName))
        return Utils.ToLong(dataRow[columnName]) > 0 ? "Zaksięgowano" : "Niezaksięgowano";

      return base.RowValueAsString(dataRow, columnName);
    }

    public override void AfterOpen()
    {
      base.AfterOpen();
      // Recomputed after the base has loaded the data, so the total follows every reopen.
      UstawPodsumowanieRyczaltu();
    }

    private decimal UstawienieRyczaltu(string klucz)
    {
      // A missing key defaults to "0", so an unset starting value adds nothing to the total.
      return Utils.ToDecimal(Settings.ReadString("Ryczalt", klucz, "0"));
    }

    private decimal Suma(DataRow suma, string kolumna)
    {
      // A missing summary row or column counts as 0, so an empty table still yields a total.
      if (suma == null || !suma.Table.Columns.Contains(kolumna))
        return 0m;

      return Utils.ToDecimal(suma[kolumna]);
    }

    private void UstawPodsumowanieRyczaltu()
    {
      // Covers the whole year from January to OstatniMiesiacOkresu; for example, Rok 2024 with 6
      // sums January to June 2024, counting only RODZAJ_WPISU 1 or null.
      string warunek = DataFunctions.And(string.Format("YEAR(DATA_PRZYCHODU) = {0}", Rok),
        string.Format("MONTH(DATA_PRZYCHODU) <= {0}", OstatniMiesiacOkresu),
        "(RODZAJ_WPISU = 1 OR RODZAJ_WPISU IS NULL)");
      DataRow suma = DataBase.TopSelect(
        "SUM(STAWKA200) AS _STAWKA200, SUM(STAWKA170) AS _STAWKA170, SUM(STAWKA150) AS _STAWKA150, " +
        "SUM(STAWKA140) AS _STAWKA140, SUM(STAWKA125) AS _STAWKA125, SUM(STAWKA120) AS _STAWKA120, " +
        "SUM(STAWKA100) AS _STAWKA100, SUM(STAWKA85) AS _STAWKA85, SUM(STAWKA55) AS _STAWKA55, " +
        "SUM(STAWKA30) AS _STAWKA30, SUM(RAZEM) AS _RAZEM", "RYCZALT", warunek, "");

      // Only _RAZEM from the query is used, and the per-rate sums are ignored; for example, a
      // Stawka85 starting value of 1000 plus entries totalling 5000 shows 6000.
      decimal przychod = UstawienieRyczaltu("Stawka200") + UstawienieRyczaltu("Stawka170") + UstawienieRyczaltu("Stawka150") +
        UstawienieRyczaltu("Stawka140") + UstawienieRyczaltu("Stawka125") + UstawienieRyczaltu("Stawka120") + UstawienieRyczaltu("Stawka100") +
        UstawienieRyczaltu("Stawka85") + UstawienieRyczaltu("Stawka55") + UstawienieRyczaltu("Stawka30") + Suma(suma, "_RAZEM");
      SetInformation("Przychód narastająco", Utils.ToCurrencyString(przychod, 2) + " zł");
    }

    /// <summary>
    /// One selected row in a closed period aborts the whole delete before base.Delete runs, and the
    /// list is nulled so AfterDelete does nothing.
    /// </summary>
    public override void Delete()
    {
      usuwaneWpisy = new List<UsuwanyWpis>();

      Okresy okresy = new Okresy();

      foreach (DataRow row in SelectedRows)
      {
        DateTime dataPrzychodu = Utils.ToDateTime(row["DATA_PRZYCHODU"]);
        // A May date in quarterly mode checks quarter 2, while monthly mode checks month 5; the
        // first argument is always 1.
        bool okresZamkniety = OkresKsiegowy == OkresKsiegowy.Kwartalny ?
          !okresy.KwartalOtwarty(1, dataPrzychodu.Year, Utils.MonthToQuarter(dataPrzychodu.Month)) :
          !okresy.MiesiacOtwarty(1, dataPrzychodu.Year, dataPrzychodu.Month);

        if (okresZamkniety)
        {
          Controller.Warning("Nie można usunąć wpisu z zamkniętego okresu.");
          usuwaneWpisy = null;
          return;
        }

        // row[0] is taken as the row id, and the date and VAT id are kept because they are needed
        // after the row is gone.
        usuwaneWpisy.Add(new UsuwanyWpis
        {
          Id = Utils.ToLong(row[0]),
          IdRejestruVat = Utils.ToLong(row["ID_REJESTRVAT"]),
          DataPrzychodu = dataPrzychodu
        });
      }

      base.Delete();
    }

    /// <summary>
    /// Each recorded entry is looked up again by id, and it is cleaned up only if it no longer
    /// exists, so a row that was not deleted keeps its VAT link and numbering.
    /// </summary>
    public override void AfterDelete()
    {
      base.AfterDelete();
      if (usuwaneWpisy == null)
        return;

      foreach (UsuwanyWpis usuwany in usuwaneWpisy)
      {
        DataRow row = DataBase.TopSelect("*", "RYCZALT", DataFunctions.WhereIdentity("RYCZALT", usuwany.Id), "");
        if (row == null)
        {
          RyczaltVat.UsunPowiazanyVat(usuwany.IdRejestruVat);

          Numerator numerator = new Numerator();
          // Renumbers from the deleted entry's date using the same ordering as PrzenumerujClick,
          // once for each deleted entry.
          numerator.Przenumeruj("RYCZALT", 3, "DATA_PRZYCHODU", "RODZAJ_WPISU, DATA_PRZYCHODU, ID_RYCZALT", usuwany.DataPrzychodu);
        }
      }

      usuwaneWpisy = null;
    }

    /// <summary>
    /// The date is asked for first, defaulting to today, and a closed period stops the paste before
    /// anything is inserted.
    /// </summary>
    public override void Paste()
    {
      object value;
      if (Controller.Input("Podaj datę dla kopiowanego wpisu ryczałtu:", out value, DateTime.Now.Date) != Result.OK)
        return;

      DateTime dataPrzychodu = Utils.ToDateTime(value);
      Okresy okresy = new Okresy();
      bool okresOtwarty = OkresKsiegowy == OkresKsiegowy.Kwartalny ?
        okresy.KwartalOtwarty(1, dataPrzychodu.Year, Utils.MonthToQuarter(dataPrzychodu.Month)) :
        okresy.MiesiacOtwarty(1, dataPrzychodu.Year, dataPrzychodu.Month);
      if (!okresOtwarty)
      {
        Controller.Warning("Nie można wkleić wpisu do zamkniętego okresu.");
        return;
      }

      System.Collections.ObjectModel.Collection<long> identyfikatory = Galnevex.Library.Clipboard.Paste(TableName, MasterTableName, FilterId, "");
      // A null result ends the paste without any refresh.
      if (identyfikatory == null)
        return;

      foreach (long id in identyfikatory)
      {
        DataRow row = DataBase.TopSelect("*", "RYCZALT", DataFunctions.WhereIdentity("RYCZALT", id), "");
        if (row != null)
        {
          row.BeginEdit();
          row["DATA_WPISU"] = dataPrzychodu;
          row["DATA_PRZYCHODU"] = dataPrzychodu;
          row["DATA_TERMIN"] = dataPrzychodu;
          // The copy loses its VAT register link and KSeF number, so it is not tied to the
          // original's VAT record or e-invoice; KSEF is cleared only when that column exists.
          row["ID_REJESTRVAT"] = DBNull.Value;
          if (row.Table.Columns.Contains("KSEF"))
            row["KSEF"] = "";
          DataBase.Post(row);
        }
      }

      // The period is set from the pasted date before Open reloads the grid, and Id is assigned
      // afterwards so the selection lands on Clipboard.LastInsertedId.
      UstawOkres(dataPrzychodu);

      AfterPaste(identyfikatory);
      Open();
      Id = Galnevex.Library.Clipboard.LastInsertedId;
    }

    /// <summary>
    /// Uses the same open-period test as Delete and Paste, applied to one row's DATA_PRZYCHODU.
    /// </summary>
    private bool WpisOtwarty(DataRow row)
    {
      DateTime dataPrzychodu = Utils.ToDateTime(row["DATA_PRZYCHODU"]);
      Okresy okresy = new Okresy();
      if (OkresKsiegowy == OkresKsiegowy.Kwartalny)
        return okresy.KwartalOtwarty(1, dataPrzychodu.Year, Utils.MonthToQuarter(dataPrzychodu.Month));

      return okresy.MiesiacOtwarty(1, dataPrzychodu.Year, dataPrzychodu.Month);
    }

    /// <summary>
    /// Gives the current row the typed Lp, numbers later open rows upward from it and earlier open
    /// rows downward from one less. Rows in closed periods are skipped and keep their Lp. The scope
    /// is the whole year when NumeracjaRoczna is set (default true), otherwise the current period.
    /// </summary>
    private void PrzenumerujClick(object sender, EventArgs e)
    {
      if (Row == null)
        return;

      if (!BiezacyOkresOtwarty(1))
      {
        Controller.Warning("Nie można przenumerować wpisów w zamkniętym okresie.");
        return;
      }

      object value;
      if (Controller.Input("Podaj numer LP dla zaznaczonego wpisu:", out value, Utils.ToLong(Row["LP"])) != Result.OK)
        return;

      int noweLp = Utils.ToInt(value);
      if (noweLp <= 0)
      {
        Controller.Warning("Numer LP musi być większy od zera.");
        return;
      }

      long idRyczaltu = Utils.ToLong(Row[0]);
      string warunek = Settings.ReadBool("Ryczalt", "NumeracjaRoczna", true) ?
        string.Format("YEAR(DATA_PRZYCHODU) = {0}", Rok) : WarunekOkresu("DATA_PRZYCHODU", Rok, Miesiac);
      DataTable dataTable = DataBase.Select("*", "RYCZALT", warunek, "RODZAJ_WPISU, DATA_PRZYCHODU, ID_RYCZALT");

      // Finds the selected row's index and counts the open rows before it, which sets the lowest
      // Lp allowed.
      int indeksZaznaczonego = -1;
      int liczbaWczesniejszychOtwartych = 0;
      for (int i = 0; i < dataTable.Rows.Count; i++)
      {
        if (Utils.ToLong(dataTable.Rows[i]["ID_RYCZALT"]) == idRyczaltu)
          indeksZaznaczonego = i;
        else if (indeksZaznaczonego < 0 && WpisOtwarty(dataTable.Rows[i]))
          liczbaWczesniejszychOtwartych++;
      }

      // If the selected row is outside the scope, nothing happens and no message is shown.
      if (indeksZaznaczonego < 0)
        return;

      // With 3 earlier open rows, an Lp of 3 would give them 2, 1 and 0, so it is rejected; an Lp
      // of 4 gives them 3, 2 and 1.
      if (noweLp <= liczbaWczesniejszychOtwartych)
      {
        Controller.Warning("Wybrany numer LP jest za niski dla liczby wcześniejszych wpisów w otwartych okresach.");
        return;
      }

      // All Lp updates and the counter write share one transaction, and any exception rolls them
      // back and shows its message.
      try
      {
        DataBase.BeginTransaction();
        int numer = noweLp;
        for (int i = indeksZaznaczonego; i < dataTable.Rows.Count; i++)
        {
          if (!WpisOtwarty(dataTable.Rows[i]))
            continue;

          dataTable.Rows[i].BeginEdit();
          dataTable.Rows[i]["LP"] = numer++;
          DataBase.Post(dataTable.Rows[i]);
        }

        numer = noweLp - 1;
        for (int i = indeksZaznaczonego - 1; i >= 0; i--)
        {
          if (!WpisOtwarty(dataTable.Rows[i]))
            continue;

          dataTable.Rows[i].BeginEdit();
          dataTable.Rows[i]["LP"] = numer--;
          DataBase.Post(dataTable.Rows[i]);
        }

        // The year's counter becomes the larger of the year's highest Lp and noweLp; this uses the
        // whole year even when numbering is per period.
        Settings.WriteInt("Ryczalt." + Rok, "LP", Math.Max(Utils.ToInt(DataFunctions.Max("LP", "RYCZALT", string.Format("YEAR(DATA_PRZYCHODU) = {0}", Rok))), noweLp));
        DataBase.Commit();
        Open();
      }
      catch (Exception ex)
      {
        DataBase.Rollback();
        Controller.Error(ex.Message);
      }
    }

    private void WartosciPoczatkoweClick(object sender, EventArgs e)
    {
      // Reopening afterwards makes AfterOpen recompute the running total with the new starting
      // values.
      Controller.Update(new EditorWartosciPoczatkoweRyczalt(Rok), 0);
      Open();
    }

    private void ImportClick(object sender, EventArgs e)
    {
      Controller.Warning("Import zewnętrznych danych z pliku wymaga jeszcze przeniesienia modułu TPobierzZewnetrzneDane z Delphi.");
    }

    private void UtworzJPKClick(object sender, EventArgs e)
    {
      Controller.Warning("Generator JPK_EWP nie jest jeszcze dostępny w części C#. Otwieram rejestr JPK.");
      Controller.BrowserOpen(new BrowserJPK(), false);
    }

    private void RejestrJPKClick(object sender, EventArgs e)
    {
      Controller.BrowserOpen(new BrowserJPK(), false);
    }

    private void PobierzKSeFClick(object sender, EventArgs e)
    {
      // Checks the current period before asking the user, then reloads the grid after the
      // download.
      if (!BiezacyOkresOtwarty(1))
      {
        Controller.Warning("Nie można pobrać danych z KSeF do zamkniętego okresu.");
        return;
      }

      if (!Controller.QuestionYesNo("Czy pobrać dokumenty z Krajowego Systemu e-Faktur?"))
        return;

      TalroVia.KSeF.KSeF.PobierzFaktury();
      Open();
    }

    private void PodgladKSeFClick(object sender, EventArgs e)
    {
      string numerKSeF = RowValueAsString("KSEF");
      if (string.IsNullOrEmpty(numerKSeF))
      {
        Controller.Warning("Zaznaczony wpis nie ma numeru KSeF.");
        return;
      }

      // The _KSEF_DOCUMENT lookup runs only if that table is in the DataSet; otherwise the invoice
      // is fetched directly and the hash stays empty.
      DataRow row = DataBase.DataSet.Tables.Contains("_KSEF_DOCUMENT") ?
        DataBase.TopSelect("*", "_KSEF_DOCUMENT", DataFunctions.WhereEquals("KSEF_NUMBER", numerKSeF), "") : null;
      string xml;
      string hash = "";
      if (row == null)
      {
        xml = TalroVia.KSeF.KSeF.PobierzFakture(numerKSeF);
      }
      else
      {
        xml = Utils.ToString(row["XML"]);
        hash = Utils.ToString(row["INVOICE_HASH"]);
        // A stored row without XML is filled with the fetched XML and marked DOWNLOADED, so the
        // next preview uses the stored copy.
        if (string.IsNullOrEmpty(xml))
        {
          row.BeginEdit();
          xml = TalroVia.KSeF.KSeF.PobierzFakture(numerKSeF);
          row["XML"] = xml;
          row["DOWNLOADED"] = true;
          DataBase.Post(row);
        }
      }

      TalroVia.KSeF.KSeF.Wizualizuj(xml, numerKSeF, hash);
    }

    private void DrukujSzczegoly(PrintManager printManager)
    {
      // The detailed print uses the grid's current DataTable and period, while the summary print
      // below takes only the year.
      new WydrukRyczaltSzczegoly(printManager, DataTable, Rok, Miesiac, Kwartal, OkresKsiegowy).CreatePrint();
    }

    private void DrukujZbiorcze(PrintManager printManager)
    {
      new WydrukRyczaltZbiorczy(printManager, Rok).CreatePrint();
    }

    /// <summary>
    /// Holds the values of a deleted row that AfterDelete still needs.
    /// </summary>
    private class UsuwanyWpis
    {
      public long Id;
      public long IdRejestruVat;
      public DateTime DataPrzychodu;
    }
  }
}
