/*
 * Edits a single RYCZALT entry. SetDefault fills a new entry with the Ewidencja kind and the
 * default booking date. AbsoluteValidation checks the date range, the closed period and duplicate
 * document numbers. SaveData normalises the amounts, computes RAZEM, saves, syncs the VAT link
 * (saving again if it changed) and renumbers. A button rotates amounts between rate columns.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Ksiegowosc
{
  public class EditorRyczalt : Editor
  {
    public EditorRyczalt() : base()
    {
      TableName = "RYCZALT";
      DescriptionColumnName = "NUMER";
      ImageFileName = "ksiega.png";
    }

    public override void Create()
    {
      base.Create();

      AddSection("Dane podstawowe");
      AddDataField("Rodzaj wpisu", "RODZAJ_WPISU", new RodzajWpisuRyczaltu(), false);
      AddDataField("Data wpisu", "DATA_WPISU", EditorFieldType.Date, true);
      AddDataField("Data przychodu", "DATA_PRZYCHODU", EditorFieldType.Date, true);
      AddDataField("Numer dowodu księgowego", "NUMER", EditorFieldType.String, true);
      AddDataField("Numer KSeF", "KSEF", EditorFieldType.String, false);
      AddDataField("NIP", "NIP", EditorFieldType.NIP, false);

      AddSeparator("Płatność");
      AddDataField("Zapłacono", "ZAPLACONO", EditorFieldType.Check, false);
      AddDataField("Termin płatności", "DATA_TERMIN", EditorFieldType.Date, false);

      AddSeparator("Kwoty przychodów");
      AddDataField("Według stawki 20%", "STAWKA200", EditorFieldType.Currency, false);
      AddDataField("Według stawki 17%", "STAWKA170", EditorFieldType.Currency, false);
      AddDataField("Według stawki 15%", "STAWKA150", EditorFieldType.Currency, false);
      AddDataField("Według stawki 14%", "STAWKA140", EditorFieldType.Currency, false);
      AddDataField("Według stawki 12,5%", "STAWKA125", EditorFieldType.Currency, false);
      AddDataField("Według stawki 12%", "STAWKA120", EditorFieldType.Currency, false);
      AddDataField("Według stawki 10%", "STAWKA100", EditorFieldType.Currency, false);
      AddDataField("Według stawki 8,5%", "STAWKA85", EditorFieldType.Currency, false);
      AddDataField("Według stawki 5,5%", "STAWKA55", EditorFieldType.Currency, false);
      AddDataField("Według stawki 3%", "STAWKA30", EditorFieldType.Currency, false);
      AddDataField("Nie uwzględniaj przy składce zdrowotnej", "NIEUWZGLEDNIAJ_ZDROWOTNE", EditorFieldType.Check, false);
      AddDataField("Uwagi", "UWAGI", "TRESC", "TRESC", "UWAGA", "", "TRESC", false, typeof(BrowserUwagi), "TRESC");

      AddButton("Rotacja stawek", "ksiega.png", RotacjaStawekClick);
    }

    /// <summary>
    /// The entry and payment due dates start equal to the default revenue date.
    /// </summary>
    protected override void SetDefault()
    {
      base.SetDefault();
      this["RODZAJ_WPISU"].Value = RodzajWpisuRyczaltu.Ewidencja;
      this["DATA_PRZYCHODU"].Value = DomyslneWartosciKsiegowe.DataKsiegowa();
      this["DATA_WPISU"].Value = this["DATA_PRZYCHODU"].Value;
      this["ZAPLACONO"].Value = false;
      this["DATA_TERMIN"].Value = this["DATA_PRZYCHODU"].Value;
      this["NIEUWZGLEDNIAJ_ZDROWOTNE"].Value = false;
    }

    /// <summary>
    /// Checks run in order and the first failure returns its message: date range, closed period,
    /// then duplicate number.
    /// </summary>
    public override bool AbsoluteValidation(out string message)
    {
      message = "";

      DateTime dataWpisu = this["DATA_WPISU"].AsDateTime;
      DateTime dataPrzychodu = this["DATA_PRZYCHODU"].AsDateTime;
      // Both years must fall between 2010 and two years after the current one; in 2025 that is
      // 2027.
      int maksymalnyRok = DateTime.Now.Year + 2;
      if (dataPrzychodu.Year < 2010 || dataPrzychodu.Year > maksymalnyRok)
      {
        message = string.Format("Data przychodu musi mieścić się w zakresie od 2010 do {0} roku.", maksymalnyRok);
        return false;
      }

      if (dataWpisu.Year < 2010 || dataWpisu.Year > maksymalnyRok)
      {
        message = string.Format("Data wpisu musi mieścić się w zakresie od 2010 do {0} roku.", maksymalnyRok);
        return false;
      }

      // The period kind comes from the Ksiega/Rodzaj setting (default 0), and the check uses
      // DATA_WPISU, not the revenue date.
      OkresKsiegowy okresKsiegowy = (OkresKsiegowy)Settings.ReadInt("Ksiega", "Rodzaj", 0);
      Okresy okresy = new Okresy();
      bool okresZamkniety = okresKsiegowy == OkresKsiegowy.Kwartalny ?
        okresy.KwartalZamkniety(1, dataWpisu.Year, Utils.MonthToQuarter(dataWpisu.Month)) :
        okresy.MiesiacZamkniety(1, dataWpisu.Year, dataWpisu.Month);

      if (okresZamkniety)
      {
        message = (okresKsiegowy == OkresKsiegowy.Kwartalny ? "Kwartał" : "Miesiąc") +
          " do którego chcesz dodać wpis został zamknięty.";
        return false;
      }

      // An empty number skips the duplicate check, and in Edit mode the row itself is excluded;
      // the user may still confirm saving a duplicate.
      if (!string.IsNullOrEmpty(this["NUMER"].AsString))
      {
        string warunek = DataFunctions.And(DataFunctions.WhereEquals("NUMER", this["NUMER"].AsString),
          string.Format("YEAR(DATA_PRZYCHODU) = {0}", dataPrzychodu.Year));
        if (EditorMode == EditorMode.Edit)
          warunek = DataFunctions.And(warunek, string.Format("ID_RYCZALT <> {0}", Id));

        if (DataBase.TopSelect("*", "RYCZALT", warunek, "") != null &&
          !Controller.QuestionYesNo("Wpis o takim numerze dowodu istnieje już w tym roku. Czy mimo to zapisać dokument?"))
        {
          message = "Zapis anulowany z powodu powtórzonego numeru dowodu.";
          return false;
        }
      }

      return true;
    }

    protected override void SaveData()
    {
      // Each rate is rewritten with its decimal value before summing.
      this["STAWKA200"].Value = this["STAWKA200"].AsDecimal;
      this["STAWKA170"].Value = this["STAWKA170"].AsDecimal;
      this["STAWKA150"].Value = this["STAWKA150"].AsDecimal;
      this["STAWKA140"].Value = this["STAWKA140"].AsDecimal;
      this["STAWKA125"].Value = this["STAWKA125"].AsDecimal;
      this["STAWKA120"].Value = this["STAWKA120"].AsDecimal;
      this["STAWKA100"].Value = this["STAWKA100"].AsDecimal;
      this["STAWKA85"].Value = this["STAWKA85"].AsDecimal;
      this["STAWKA55"].Value = this["STAWKA55"].AsDecimal;
      this["STAWKA30"].Value = this["STAWKA30"].AsDecimal;
      // RAZEM is the sum of all ten rates; for example, 100 at 8.5% and 50 at 3% gives 150.
      this["RAZEM"].Value = this["STAWKA200"].AsDecimal + this["STAWKA170"].AsDecimal + this["STAWKA150"].AsDecimal +
        this["STAWKA140"].AsDecimal + this["STAWKA125"].AsDecimal + this["STAWKA120"].AsDecimal + this["STAWKA100"].AsDecimal +
        this["STAWKA85"].AsDecimal + this["STAWKA55"].AsDecimal + this["STAWKA30"].AsDecimal;

      // Empty entry and due dates fall back to the revenue date.
      if (this["DATA_WPISU"].IsNull)
        this["DATA_WPISU"].Value = this["DATA_PRZYCHODU"].Value;
      if (this["DATA_TERMIN"].IsNull)
        this["DATA_TERMIN"].Value = this["DATA_PRZYCHODU"].Value;

      Settings.WriteDate("Ksiega", "OstatniaWpisanaData", this["DATA_PRZYCHODU"].AsDateTime);

      base.SaveData();

      // The VAT id is captured before Synchronizuj so the row is saved a second time only if the
      // link changed.
      long poprzedniIdVat = this["ID_REJESTRVAT"].AsLong;
      RyczaltVat.Synchronizuj(this);
      if (poprzedniIdVat != this["ID_REJESTRVAT"].AsLong)
        base.SaveData();

      // Renumbers from the revenue date with the same ordering the grid uses.
      Numerator numerator = new Numerator();
      numerator.Przenumeruj("RYCZALT", 3, "DATA_PRZYCHODU", "RODZAJ_WPISU, DATA_PRZYCHODU, ID_RYCZALT",
        this["DATA_PRZYCHODU"].AsDateTime);
    }

    /// <summary>
    /// Moves each amount one rate column lower, and the lowest wraps to the highest; every value is
    /// read before any is written. Before 2022 the cycle covers 20% down to 3% and leaves 14% and
    /// 12% untouched. From 2022 it covers 17% down to 3% and leaves 20% untouched; for example, an
    /// amount in 8.5% moves to 5.5%, and 3% moves to 17%.
    /// </summary>
    private void RotacjaStawekClick(object sender, EventArgs e)
    {
      if (this["DATA_PRZYCHODU"].AsDateTime.Year < 2022)
      {
        object stawka200 = this["STAWKA200"].Value;
        object stawka170 = this["STAWKA170"].Value;
        object stawka150 = this["STAWKA150"].Value;
        object stawka125 = this["STAWKA125"].Value;
        object stawka100 = this["STAWKA100"].Value;
        object stawka85 = this["STAWKA85"].Value;
        object stawka55 = this["STAWKA55"].Value;
        object stawka30 = this["STAWKA30"].Value;

        this["STAWKA200"].Value = stawka30;
        this["STAWKA170"].Value = stawka200;
        this["STAWKA150"].Value = stawka170;
        this["STAWKA125"].Value = stawka150;
        this["STAWKA100"].Value = stawka125;
        this["STAWKA85"].Value = stawka100;
        this["STAWKA55"].Value = stawka85;
        this["STAWKA30"].Value = stawka55;
        return;
      }

      object stawka170b = this["STAWKA170"].Value;
      object stawka150b = this["STAWKA150"].Value;
      object stawka140 = this["STAWKA140"].Value;
      object stawka125b = this["STAWKA125"].Value;
      object stawka120 = this["STAWKA120"].Value;
      object stawka100b = this["STAWKA100"].Value;
      object stawka85b = this["STAWKA85"].Value;
      object stawka55b = this["STAWKA55"].Value;
      object stawka30b = this["STAWKA30"].Value;

      this["STAWKA170"].Value = stawka30b;
      this["STAWKA150"].Value = stawka170b;
      this["STAWKA140"].Value = stawka150b;
      this["STAWKA125"].Value = stawka140;
      this["STAWKA120"].Value = stawka125b;
      this["STAWKA100"].Value = stawka120;
      this["STAWKA85"].Value = stawka100b;
      this["STAWKA55"].Value = stawka85b;
      this["STAWKA30"].Value = stawka55b;
    }
  }
}
