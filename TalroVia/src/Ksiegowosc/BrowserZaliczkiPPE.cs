/*
 * Lists and edits lump-sum tax advance records in PODATEK_DOCHODOWY and yearly health-contribution
 * settlements in ZDROWOTNE_ROCZNE. The advance browser reads a year and an owner from settings
 * when it is created. It builds a filter from them before each open and reuses that same filter
 * after opening to total the shown rows. The advance editor hands the calculation to
 * ZaliczkiPodatkuDochodowego.WyliczRyczalt whenever period, owner or amount inputs change, and
 * again before saving. It guards against nested recalculation with a flag, and on save it writes
 * year and owner back to the settings the browser reads. The yearly editor derives a difference, a
 * surcharge and a refund from the due and paid contribution.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Ksiegowosc
{
   /// <summary>
   /// Carries three contribution amounts as public decimal fields. Each starts at zero until set by
   /// the caller.
   /// </summary>
   internal class Skladki
   {
      public decimal Spoleczne;
      public decimal ZdrowotneOdliczenie;
      public decimal ZdrowotneKoszty;
   }
   
   /// <summary>
   /// Carries one decimal per rate field plus Razem. Nothing in this class computes Razem or keeps
   /// it equal to the sum of the other fields, so whoever fills it must set it.
   /// </summary>
   internal class PrzychodyRyczaltu
   {
      public decimal Stawka200;
      public decimal Stawka170;
      public decimal Stawka150;
      public decimal Stawka140;
      public decimal Stawka125;
      public decimal Stawka120;
      public decimal Stawka100;
      public decimal Stawka85;
      public decimal Stawka55;
      public decimal Stawka30;
      public decimal Razem;
   }
   
   #region	void TPodatekRyczaltowy.BrowserConstructor

   /// <summary>
   /// Grid of tax advance rows restricted to one year and one owner. Create loads both, BeforeOpen
   /// turns them into the filter, AfterOpen sums the filtered rows, and the popup options change
   /// either value and reopen.
   /// </summary>
   public class BrowserZaliczkiPPE : Galnevex.Library.Browser
   {
      /// <summary>
      /// Tax year in the filter; loaded in Create, changed only by WybierzRokClick.
      /// </summary>
      private int rok;
      
               /// <summary>
               /// Owner identifier in the filter; loaded in Create, changed only by
               /// WybierzWlascicielaClick.
               /// </summary>
               private long wlasciciel;
      
               /// <summary>
               /// Filter text built in BeforeOpen and read again in AfterOpen, so the totals cover
               /// exactly the rows the grid shows. It is null until BeforeOpen has run once.
               /// </summary>
               private string biezacyWarunek;

      public BrowserZaliczkiPPE()
      {
         this.Title = @"Zaliczki na ryczałt";
         this.TableName = @"PODATEK_DOCHODOWY";
         this.SortColumn = @"OKRES_OD";
         this.SortDescending = true;
         this.ImageFileName = @"ksiega.png";
         // Rows opened from this grid are edited with EditorZaliczkaPPE, whose SaveData writes the
         // same settings keys read in Create.
         this.Editor = typeof(EditorZaliczkaPPE);
      }
   #endregion TPodatekRyczaltowy.BrowserConstructor

      #region	void TPodatekRyczaltowy.BrowserCreate

      /// <summary>
      /// Ustawia definicję kolumn przeglądarki.
      /// </summary>
      protected override void Create()
      {
         // Falls back to the current calendar year when no year has been stored yet. The value is
         // read only here, so later changes to the stored setting reach this browser only when
         // Create runs again.
         rok = Settings.ReadInt("PodatekRyczaltowy", "Rok", DateTime.Now.Year);
         // Falls back to the default owner when none has been stored.
         wlasciciel = Settings.ReadLong("PodatekRyczaltowy", "Wlasciciel", ZaliczkiPodatkuDochodowego.DomyslnyWlasciciel());
         this.AddColumn("Rok", "ROK", GridColumnType.Number);
         this.AddColumn("Miesiąc", "MIESIAC", new Months());
         this.AddColumn("Kwartał", "KWARTAL", new Quarters());
         this.AddColumn("Okres od", "OKRES_OD", GridColumnType.Date);
         this.AddColumn("Okres do", "OKRES_DO", GridColumnType.Date);
         // The owner name comes from the WLASCICIEL table. The visible-column list below therefore
         // refers to it as WLASCICIEL_NAZWISKOIMIE rather than NAZWISKOIMIE.
         this.AddColumn("Właściciel", "NAZWISKOIMIE", "WLASCICIEL", GridColumnType.Text);
         this.AddColumn("Przychód [zł]", "PRZYCHOD", GridColumnType.Currency);
         this.AddColumn("Składki społeczne [zł]", "KOSZTY", GridColumnType.Currency);
         this.AddColumn("Składka zdrowotna do odliczenia od podstawy [zł]", "ZDROWOTNE_KOSZTY", GridColumnType.Currency);
         this.AddColumn("Odliczenie składki zdrowotnej od ryczałtu [zł]", "ODLICZENIE_ZDROWOTNEJ", GridColumnType.Currency);
         this.AddColumn("Podstawa opodatkowania [zł]", "PODSTAWA_OPODATKOWANIA", GridColumnType.Currency);
         this.AddColumn("Kwota obniżenia podstawy za poprzedni okres [zł]", "PRZENIESIENIE_PODSTAWY_Z_POPRZEDNIEGO", GridColumnType.Currency);
         this.AddColumn("Kwota obniżenia ryczałtu za poprzedni okres [zł]", "PRZENIESIENIE_Z_POPRZEDNIEGO", GridColumnType.Currency);
         this.AddColumn("Kwota ryczałtu [zł]", "KWOTA", GridColumnType.Currency);
         this.AddColumn("Kwota obniżenia podstawy w następnym okresie [zł]", "PRZENIESIENIE_PODSTAWY_NA_NASTEPNY", GridColumnType.Currency);
         this.AddColumn("Kwota obniżenia ryczałtu w następnym okresie [zł]", "PRZENIESIENIE_NA_NASTEPNY", GridColumnType.Currency);
         this.AddColumn("Data opłacenia", "DATA_WPLATY", GridColumnType.Date);
         this.AddColumn("Zapłacono", "ZAPLACONY", GridColumnType.Boolean);
         this.SetDefaultVisible("ROK, MIESIAC, KWARTAL, WLASCICIEL_NAZWISKOIMIE, PRZYCHOD, PODSTAWA_OPODATKOWANIA, KWOTA, ZAPLACONY, DATA_WPLATY");
         this.AddOption(WybierzRokClick, "Rok", "ksiega.png", "Zmień rok podatku ryczałtowego...", "Control,R", "Kliknij, aby zmienić rok podatku ryczałtowego...");
         // The owner count is checked once, during Create. With one owner or none, the option to
         // switch owner is never offered and the filter keeps the owner loaded from settings.
         if (ZaliczkiPodatkuDochodowego.IloscWlascicieli() > 1)
         {
            this.AddOption(WybierzWlascicielaClick, "Właściciel", "ksiega.png", "Zmień właściciela dla podatku ryczałtowego...", "Control,W", "Kliknij, aby zmienić właściciela...");
         }
         this.AddOptionSeparator();
         this.AddOption(DrukujPrzelewClick, "Przelew", "ksiega.png", "Drukuj polecenie przelewu ryczałtu...", "", "Kliknij, aby wydrukować polecenie przelewu...");
         this.AddOption(DrukujWyliczenieClick, "Wyliczenie", "ksiega.png", "Drukuj zestawienie składników ryczałtu...", "", "Kliknij, aby wydrukować zestawienie składników...");
      }

      #endregion TPodatekRyczaltowy.BrowserCreate

      
      #region TPodatekRyczaltowy.BrowserBeforeOpen

      /// <summary>
      /// Przed otwarciem aktualizuje warunek oraz wyświetla wybrany rok w oknie informacyjnym.
      /// </summary>
      public override void BeforeOpen()
      {
         // Rebuilding the condition on every open means a year or owner changed by the popup
         // options takes effect on the following Open call.
         biezacyWarunek = ZaliczkiPodatkuDochodowego.WarunekRoku(rok, wlasciciel);
         this.SetWhere(10, biezacyWarunek);
         this.SetInformation("Rok", rok.ToString(), "calendar.png");
         // Same owner-count test as in Create, so the owner label appears only when the owner can
         // also be changed.
         if (ZaliczkiPodatkuDochodowego.IloscWlascicieli() > 1)
         {
            this.SetInformation("Właściciel", ZaliczkiPodatkuDochodowego.NazwaWlasciciela(wlasciciel), "groupofusers.png");
         }
         base.BeforeOpen();
      }

      #endregion TPodatekRyczaltowy.BrowserBeforeOpen

      #region TPodatekRyczaltowy.BrowserAfterOpen

      /// <summary>
      /// Po otwarciu oblicza sumy ryczałtu, przychodu i przeniesień dla wyświetlanych okresów.
      /// </summary>
      public override void AfterOpen()
      {
         // Runs the base open first, then issues a separate aggregate query with the stored
         // filter. The summaries therefore reflect the database at the moment of opening.
         base.AfterOpen();
         var podsumowanie = DataBase.TopSelect("SUM(KWOTA) AS KWOTA, SUM(PRZYCHOD) AS PRZYCHOD, SUM(PRZENIESIENIE_NA_NASTEPNY) AS PRZENIESIENIE", this.TableName, biezacyWarunek);
         // When the query returns no row, each summary falls back to 0 so the labels still show an
         // amount.
         this.SetInformation("Suma ryczałtu", Utils.ToCurrencyString(podsumowanie == null ? 0 : podsumowanie["KWOTA"]) + " zł", "");
         this.SetInformation("Przychód", Utils.ToCurrencyString(podsumowanie == null ? 0 : podsumowanie["PRZYCHOD"]) + " zł", "");
         this.SetInformation("Przeniesienie", Utils.ToCurrencyString(podsumowanie == null ? 0 : podsumowanie["PRZENIESIENIE"]) + " zł", "");
      }

      #endregion TPodatekRyczaltowy.BrowserAfterOpen

      #region PopupClick

      /// <summary>
      /// Zmienia rok, dla którego wyświetlane są zaliczki ryczałtu.
      /// </summary>
      private void WybierzRokClick(object sender, EventArgs e)
      {
         object wartosc;
         // If the dialog is not completed successfully, the method returns and the year, the
         // settings and the grid stay unchanged.
         if (Controller.Input("Podaj rok podatku ryczałtowego:", out wartosc, rok) != Result.Successful)
         {
            return;
         }
         int nowyRok = Utils.ToInt(wartosc);
         // Accepts years 1900 to 2500 inclusive. For example, 1899 or 2501 shows a warning and
         // leaves the current year in place.
         if (nowyRok < 1900 || nowyRok > 2500)
         {
            Controller.Warning(@"Podano nieprawidłowy rok.");
            return;
         }
         rok = nowyRok;
         // The year is stored before reopening, so the next Create of this browser, or a new
         // browser, starts on it.
         Settings.WriteInt("PodatekRyczaltowy", "Rok", rok);
         // Open runs BeforeOpen again, which rebuilds the filter with the new year before the rows
         // are reloaded.
         this.Open();
      }

      /// <summary>
      /// Wybiera właściciela, dla którego będą wyświetlane wpisy ryczałtu.
      /// </summary>
      private void WybierzWlascicielaClick(object sender, EventArgs e)
      {
         object wartosc;
         if (Controller.Input("Podaj identyfikator właściciela:", out wartosc, wlasciciel) != Result.Successful)
         {
            return;
         }
         long nowyWlasciciel = Utils.ToLong(wartosc);
         // Because of short-circuit evaluation, a zero or negative identifier is rejected without
         // querying the database. A positive one must also match a row in WLASCICIEL, and a
         // missing match gives the same warning.
         if (nowyWlasciciel <= 0 || DataBase.TopSelect("*", "WLASCICIEL", $"ID_WLASCICIEL = {nowyWlasciciel}") == null)
         {
            Controller.Warning(@"Nie znaleziono właściciela o podanym identyfikatorze.");
            return;
         }
         // The stored value changes only after the identifier has been found, then it is persisted
         // and the grid reopens with the new filter.
         wlasciciel = nowyWlasciciel;
         Settings.WriteLong("PodatekRyczaltowy", "Wlasciciel", wlasciciel);
         this.Open();
      }

      /// <summary>
      /// Informuje, że wydruk polecenia przelewu ryczałtu nie jest jeszcze dostępny.
      /// </summary>
      private void DrukujPrzelewClick(object sender, EventArgs e)
      {
         Controller.Warning(@"Wydruk polecenia przelewu ryczałtu wymaga jeszcze przeniesienia modułu wydruku z Delphi.");
      }

      /// <summary>
      /// Informuje, że wydruk zestawienia składników ryczałtu nie jest jeszcze dostępny.
      /// </summary>
      private void DrukujWyliczenieClick(object sender, EventArgs e)
      {
         Controller.Warning(@"Wydruk zestawienia składników ryczałtu wymaga jeszcze przeniesienia raportu z Delphi.");
      }

      #endregion PopupClick

   }

   #region	void TPodatekRyczaltowy.EditorConstructor

   /// <summary>
   /// Form for one tax advance row. Period and amount fields feed a shared calculation, and the
   /// result fields are rewritten by it on load defaults, on relevant edits, on the button and
   /// before save.
   /// </summary>
   public class EditorZaliczkaPPE : Galnevex.Library.Editor
   {
      /// <summary>
      /// True only while Przelicz runs. ValueChanged checks it so that fields written by the
      /// calculation do not start another calculation.
      /// </summary>
      private bool przeliczanie;
      
      public EditorZaliczkaPPE()
      {
         this.TableName = @"PODATEK_DOCHODOWY";
         this.ImageFileName = @"ksiega.png";
      }
   #endregion TPodatekRyczaltowy.EditorConstructor

   #region TPodatekRyczaltowy.EditorCreate

      public override void Create()
      {
         this.AddSection("Zaliczka PPE");
         this.AddDataField("Właściciel", "ID_WLASCICIEL", "ID_WLASCICIEL", "NAZWISKOIMIE", "WLASCICIEL", "", "NAZWISKOIMIE", true, typeof(BrowserWspolnicy), "ID_WLASCICIEL");
         this.AddDataField("Rok", "ROK", EditorFieldType.Number, true);
         this.AddDataField("Miesiąc", "MIESIAC", new Months());
         this.AddDataField("Kwartał", "KWARTAL", new Quarters());
         this.AddDataField("Okres od", "OKRES_OD", EditorFieldType.Date, false);
         this.AddDataField("Okres do", "OKRES_DO", EditorFieldType.Date, false);
         this.AddButton("Przelicz", "ksiega.png", PrzeliczClick);
         this.AddSeparator("Przeniesienie z poprzedniego okresu");
         this.AddDataField("Kwota obniżenia podstawy [zł]", "PRZENIESIENIE_PODSTAWY_Z_POPRZEDNIEGO", EditorFieldType.Currency);
         this.AddDataField("Kwota obniżenia ryczałtu [zł]", "PRZENIESIENIE_Z_POPRZEDNIEGO", EditorFieldType.Currency);
         this.AddSeparator("Obliczenie ryczałtu");
         this.AddDataField("Przychód [zł]", "PRZYCHOD", EditorFieldType.Currency);
         this.AddDataField("Składki społeczne [zł]", "KOSZTY", EditorFieldType.Currency);
         this.AddDataField("Składka zdrowotna do odliczenia od podstawy [zł]", "ZDROWOTNE_KOSZTY", EditorFieldType.Currency);
         this.AddDataField("Odliczenie składki zdrowotnej od ryczałtu [zł]", "ODLICZENIE_ZDROWOTNEJ", EditorFieldType.Currency);
         this.AddDataField("Podstawa opodatkowania [zł]", "PODSTAWA_OPODATKOWANIA", EditorFieldType.Currency);
         this.AddDataField("Kwota ryczałtu [zł]", "KWOTA", EditorFieldType.Currency);
         this.AddSeparator("Przeniesienie na następny okres");
         this.AddDataField("Kwota obniżenia podstawy [zł]", "PRZENIESIENIE_PODSTAWY_NA_NASTEPNY", EditorFieldType.Currency);
         this.AddDataField("Kwota obniżenia ryczałtu [zł]", "PRZENIESIENIE_NA_NASTEPNY", EditorFieldType.Currency);
         this.AddSeparator("Status");
         this.AddDataField("Pokaż wyliczenie na wydruku", "POKAZ_WYLICZENIE", EditorFieldType.Boolean);
         this.AddDataField("Zapłacono", "ZAPLACONY", EditorFieldType.Boolean);
         this.AddDataField("Data opłacenia", "DATA_WPLATY", EditorFieldType.Date);
      }

   #endregion TPodatekRyczaltowy.EditorCreate

   #region TPodatekRyczaltowy.EditorSetDefault

      /// <summary>
      /// Fills owner, payment and print flags, then lets the shared helper set the period for the
      /// advance kind Ryczalt. It calls Przelicz last so a new record opens already showing
      /// computed amounts.
      /// </summary>
      protected override void SetDefault()
      {
         this["ID_WLASCICIEL"].Value = ZaliczkiPodatkuDochodowego.DomyslnyWlasciciel();
         this["ZAPLACONY"].Value = false;
         this["POKAZ_WYLICZENIE"].Value = true;
         ZaliczkiPodatkuDochodowego.UstawDomyslnyOkres(this, RodzajZaliczkiPodatkowej.Ryczalt);
         Przelicz();
      }

   #endregion TPodatekRyczaltowy.EditorSetDefault

      #region TPodatekRyczaltowy.EditorSaveData

      protected override void SaveData()
      {
         // Recalculating before the base save keeps the stored result fields consistent with the
         // inputs, even if some input change did not pass through ValueChanged.
         Przelicz();
         // These are the same keys the browser reads in Create, so saving an entry moves the
         // browser's next year and owner to this record's values.
         Settings.WriteInt("PodatekRyczaltowy", "Rok", this["ROK"].AsInt);
         Settings.WriteLong("PodatekRyczaltowy", "Wlasciciel", this["ID_WLASCICIEL"].AsLong);
         base.SaveData();
      }

      #endregion TPodatekRyczaltowy.EditorSaveData

      #region TPodatekRyczaltowy.EditorValueChanged

      protected override void ValueChanged(EditorField editorField)
      {
         // The base handler runs first, before the reentrancy check, so it still sees changes made
         // during a calculation.
         base.ValueChanged(editorField);
         if (przeliczanie)
         {
            return;
         }
         // Changing the period or the owner recomputes everything and returns, so the amount test
         // below is skipped for these columns.
         if (editorField.ColumnName == "ROK" || editorField.ColumnName == "MIESIAC" || editorField.ColumnName == "KWARTAL" || editorField.ColumnName == "ID_WLASCICIEL")
         {
            Przelicz();
            return;
         }
         // Only user-entered inputs trigger recalculation here. Edits to computed fields such as
         // PODSTAWA_OPODATKOWANIA or KWOTA are left as typed until the next trigger or save, which
         // calls Przelicz and overwrites them.
         if (editorField.ColumnName == "PRZYCHOD" || editorField.ColumnName == "KOSZTY" || editorField.ColumnName == "ZDROWOTNE_KOSZTY" || editorField.ColumnName == "ODLICZENIE_ZDROWOTNEJ" || editorField.ColumnName == "PRZENIESIENIE_PODSTAWY_Z_POPRZEDNIEGO" || editorField.ColumnName == "PRZENIESIENIE_Z_POPRZEDNIEGO")
         {
            Przelicz();
         }
      }

      #endregion TPodatekRyczaltowy.EditorValueChanged

      #region TPodatekRyczaltowy.EditorAbsoluteValidation

      public override bool AbsoluteValidation(out string message)
      {
         message = "";
         // The period is set first so the closed-period and duplicate checks both work on the
         // period the record will be saved with.
         ZaliczkiPodatkuDochodowego.UstawOkres(this);
         // The closed-period check runs before the duplicate check. A record failing both reports
         // only the closed period.
         if (!ZaliczkiPodatkuDochodowego.OkresPodatkuOtwarty(this))
         {
            message = @"Okres podatku ryczałtowego " + ZaliczkiPodatkuDochodowego.OkresOpis(this) + @" jest zamknięty.";
            return false;
         }
         if (ZaliczkiPodatkuDochodowego.DuplikatOkresu(this))
         {
            message = @"Zaliczka ryczałtu dla okresu " + ZaliczkiPodatkuDochodowego.OkresOpis(this) + @" już istnieje.";
            return false;
         }
         // Passing returns true with an empty message.
         return true;
      }

      #endregion TPodatekRyczaltowy.EditorAbsoluteValidation

      #region PopupClick

      /// <summary>
      /// Wykonuje ręczne przeliczenie ryczałtu i przeniesień.
      /// </summary>
      private void PrzeliczClick(object sender, EventArgs e)
      {
         Przelicz();
      }

      /// <summary>
      /// Liczy ryczałt na podstawie aktualnego wpisu podatkowego.
      /// </summary>
      private void Przelicz()
      {
         try
         {
            // The flag is raised before notifications are locked. Any ValueChanged reaching this
            // editor during WyliczRyczalt then returns before calling Przelicz again.
            przeliczanie = true;
            this.LockNotify();
            ZaliczkiPodatkuDochodowego.WyliczRyczalt(this);
         }
         finally
         {
            // The finally block unlocks notifications and clears the flag even if WyliczRyczalt
            // throws. Without it, a single failure would leave the editor never recalculating
            // again.
            this.UnlockNotify();
            przeliczanie = false;
         }
      }

      #endregion PopupClick

   }
   
   #region	void TRokowanieZdrowotneOkresowe.BrowserConstructor

   /// <summary>
   /// Grid of yearly health-contribution settlements. Unlike the advance browser, it defines its
   /// columns in the constructor and applies no year or owner filter of its own.
   /// </summary>
   public class BrowserZdrowotneRoczne : Galnevex.Library.Browser
   {
      public BrowserZdrowotneRoczne()
      {
         this.TableName = @"ZDROWOTNE_ROCZNE";
         this.SortColumn = @"ROK";
         this.SortDescending = true;
         this.Title = @"Roczne rozliczenie składki zdrowotnej";
         this.ImageFileName = @"zus.png";
         this.Editor = typeof(EditorZdrowotneRoczne);
         this.AddColumn("Rok", "ROK", GridColumnType.Number);
         this.AddColumn("Właściciel", "NAZWISKOIMIE", "WLASCICIEL", GridColumnType.Text);
         this.AddColumn("Dochód [zł]", "DOCHOD", GridColumnType.Currency);
         this.AddColumn("Podstawa [zł]", "PODSTAWA", GridColumnType.Currency);
         this.AddColumn("Składka należna [zł]", "SKLADKA", GridColumnType.Currency);
         this.AddColumn("Zapłacone [zł]", "ZAPLACONE", GridColumnType.Currency);
         this.AddColumn("Różnica [zł]", "ROZNICA", GridColumnType.Currency);
         this.AddColumn("Dopłata [zł]", "DOPLATA", GridColumnType.Currency);
         this.AddColumn("Zwrot [zł]", "ZWROT", GridColumnType.Currency);
         this.AddColumn("Miesiące", "MIESIACE", GridColumnType.Number);
         this.AddColumn("Naliczone", "NALICZONE", GridColumnType.Boolean);
         this.SetDefaultVisible("ROK, WLASCICIEL_NAZWISKOIMIE, DOCHOD, SKLADKA, ZAPLACONE, DOPLATA, ZWROT");
         // Totals for surcharges and refunds are kept as separate sums, since
         // EditorZdrowotneRoczne stores each as a non-negative amount in its own column.
         this.AddSum("Suma dopłat", "DOPLATA", "zł", "");
         this.AddSum("Suma zwrotów", "ZWROT", "zł", "");
      }
   #endregion TRokowanieZdrowotneOkresowe.BrowserConstructor

   
   }
   
   #region	void TRokowanieZdrowotneOkresowe.EditorConstructor

   /// <summary>
   /// Form for one yearly settlement. Due and paid contribution are entered, and difference,
   /// surcharge and refund are derived from them on change and before save.
   /// </summary>
   public class EditorZdrowotneRoczne : Galnevex.Library.Editor
   {
      public EditorZdrowotneRoczne()
      {
         this.TableName = @"ZDROWOTNE_ROCZNE";
         // The year serves as the description column for this record.
         this.DescriptionColumnName = @"ROK";
         this.ImageFileName = @"zus.png";
      }
   #endregion TRokowanieZdrowotneOkresowe.EditorConstructor

   #region TRokowanieZdrowotneOkresowe.EditorCreate

      public override void Create()
      {
         this.AddSection("Rozliczenie roczne");
         this.AddDataField("Rok", "ROK", EditorFieldType.Number, true);
         this.AddDataField("Właściciel", "ID_WLASCICIEL", "ID_WLASCICIEL", "NAZWISKOIMIE", "WLASCICIEL", "", "NAZWISKOIMIE", true,
                           typeof(BrowserWspolnicy), "ID_WLASCICIEL");
         this.AddDataField("Liczba miesięcy", "MIESIACE", EditorFieldType.Number, false);
         this.AddDataField("Naliczone", "NALICZONE", EditorFieldType.Boolean, false);
         this.AddSeparator("Podstawa i składka");
         this.AddDataField("Dochód [zł]", "DOCHOD", EditorFieldType.Currency, false);
         this.AddDataField("Podstawa [zł]", "PODSTAWA", EditorFieldType.Currency, false);
         this.AddDataField("Składka należna [zł]", "SKLADKA", EditorFieldType.Currency, false);
         this.AddDataField("Zapłacone [zł]", "ZAPLACONE", EditorFieldType.Currency, false);
         this.AddDataField("Różnica [zł]", "ROZNICA", EditorFieldType.Currency, false);
         this.AddDataField("Dopłata [zł]", "DOPLATA", EditorFieldType.Currency, false);
         this.AddDataField("Zwrot [zł]", "ZWROT", EditorFieldType.Currency, false);
      }

   #endregion TRokowanieZdrowotneOkresowe.EditorCreate

   #region TRokowanieZdrowotneOkresowe.EditorSetDefault

      protected override void SetDefault()
      {
         // A new settlement defaults to the previous calendar year with 12 months, not yet marked
         // as charged.
         this["ROK"].Value = DateTime.Now.Year - 1;
         this["MIESIACE"].Value = 12;
         this["NALICZONE"].Value = false;
      }

   #endregion TRokowanieZdrowotneOkresowe.EditorSetDefault

      #region TRokowanieZdrowotneOkresowe.EditorValueChanged

      protected override void ValueChanged(EditorField editorField)
      {
         base.ValueChanged(editorField);
         // Only the due and paid amounts trigger recalculation. Przelicz writes ROZNICA, DOPLATA
         // and ZWROT, none of which are in this test, so no reentrancy flag is needed here.
         if (editorField.ColumnName == "SKLADKA" || editorField.ColumnName == "ZAPLACONE")
         {
            Przelicz();
         }
      }

      #endregion TRokowanieZdrowotneOkresowe.EditorValueChanged

      #region TRokowanieZdrowotneOkresowe.EditorSaveData

      protected override void SaveData()
      {
         // Recomputes before the base save so the stored difference, surcharge and refund match
         // the due and paid amounts even if those were filled without passing through
         // ValueChanged.
         Przelicz();
         base.SaveData();
      }

      #endregion TRokowanieZdrowotneOkresowe.EditorSaveData

      #region PopupClick

      /// <summary>
      /// Wylicza różnicę do dopłaty lub zwrotu.
      /// </summary>
      private void Przelicz()
      {
         // The difference is rounded to two decimals before being split. A positive value means
         // more is due than was paid, and a negative value means overpayment.
         decimal roznica = Utils.Round2(this["SKLADKA"].AsDecimal - this["ZAPLACONE"].AsDecimal);
         this["ROZNICA"].Value = roznica;
         // Exactly one of DOPLATA and ZWROT is non-zero unless the difference is 0, when both are
         // 0. For example, SKLADKA 1200.00 and ZAPLACONE 1350.50 give ROZNICA -150.50, DOPLATA 0
         // and ZWROT 150.50.
         this["DOPLATA"].Value = roznica > 0 ? roznica : 0;
         this["ZWROT"].Value = roznica < 0 ? -roznica : 0;
      }

      #endregion PopupClick

   }
}
