using System;
using System.Data;
using Library = Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
  /// <summary>
  /// Przeglądarka środków trwałych.
  /// </summary>
  public class BrowserSrodkiTrwale : WidokKsiegowy
  {
    /// <summary>
    /// Register of fixed assets; every Open recalculates depreciation up to the chosen year and
    /// month and writes it back to the table.
    /// </summary>
    public BrowserSrodkiTrwale()
    {
      Title = "Ewidencja środków trwałych";
      ImageFileName = "srodkitrwale.png";
      Editor = typeof(EditorSrodkiTrwale);
    }

    protected override void Create()
    {
      // Tworzy przeglądarkę
      UstawDane("SRODKI_TRWALE", "", "DATA_PRZYJECIA", 3, true, true);
      AddColumn("Lp", "LP", Library.GridColumnType.Number0);
      AddColumn("KŚT", "KST", Library.GridColumnType.Text);
      AddColumn("Określenie środka trwałego lub wartości niematerialnej i prawnej", "NAZWA", Library.GridColumnType.TextBreak);
      AddColumn("Data nabycia", "DATA_NABYCIA", Library.GridColumnType.Date);
      AddColumn("Data przyjęcia", "DATA_PRZYJECIA", Library.GridColumnType.Date);
      AddColumn("Dokument stwierdzający nabycie", "DOKUMENT", Library.GridColumnType.Text);
      AddColumn("Wartość. początkowa [zł]", "NOWA_WARTOSC_POCZATKOWA", Library.GridColumnType.Number2);
      AddColumn("Wartość umorzenia [zł]", "WARTOSC_UMORZENIA_DO_DNIA", Library.GridColumnType.Number2);
      AddColumn("Amortyzacja jednorazowa [zł]", "AMORTYZACJA_JEDNORAZOWA", Library.GridColumnType.Number2);
      AddColumn("Stawka [%]", "STAWKA", Library.GridColumnType.Number2);
      AddColumn("Kwota odpisu za rok [zł]", "ZA_ROK", Library.GridColumnType.Number2);
      AddColumn("Kwota odpisu za miesiąc [zł]", "ZA_MIESIAC", Library.GridColumnType.Number2);

      AddColumn("Data likwidacji lub sprzedaży", "DATA_LIKWIDACJI", Library.GridColumnType.Date);
      AddColumn("Przyczyna likwidacji", "PRZYCZYNA_LIKWIDACJI", Library.GridColumnType.TextBreak);

      AddColumn("Podlega odliczeniu od podatku", "PODLEGA_ODLICZENIU", Library.GridColumnType.CheckBox);


      AddColumn("Metoda", "METODA", new MetodaAmortyzacji());
      AddColumn("Współczynnik podwyższający", "WSPOLCZYNNIK_PODWYZSZAJACY", Library.GridColumnType.Number2);
      AddColumn("Numer inwentarzowy", "NUMER_INWENTARZOWY", Library.GridColumnType.Text);
      AddColumn("Dostawca / Wykonwaca / Producent", "PRODUCENT", Library.GridColumnType.Text);
      AddColumn("Rok produkcji", "ROK_PRODUKCJI", Library.GridColumnType.Text);
      AddColumn("Numer fabryczny", "NUMER_FABRYCZNY", Library.GridColumnType.Text);
      AddColumn("Miejsce użytkowania", "MIEJSCE_UZYTKOWANIA", Library.GridColumnType.Text);
      AddColumn("Osoba odpowiedzialna materialnie", "OSOBA_ODPOWIEDZIALNA", Library.GridColumnType.Text);
      AddColumn("Numer dokumentu OT", "NUMER_OT", Library.GridColumnType.Text);
      AddColumn("Uwagi", "UWAGI", Library.GridColumnType.TextBreak);

      // The improvements browser is shown as a preview under the selected asset.
      AddGridPreview(new BrowserSrodkiTrwaleUlepszenia(), "");

      SetDefaultVisible("LP, NAZWA, DATA_NABYCIA, STAWKA, NOWA_WARTOSC_POCZATKOWA, WARTOSC_UMORZENIA_DO_DNIA, ZA_ROK, ZA_MIESIAC");
      // Base creation runs after the columns and default visibility are set.
      base.Create();

      AddPrint("Ewidencja środków trwałych", this.DrukujSzczegoly, true, false);
      AddPrint("Zbiorcze podsumowanie ewidencji środków trwałych", this.DrukujZbiorcze, false, false);
    }

    /// <summary>
    /// One-off write-off: the whole initial value is written off at once; annual and monthly
    /// amounts are filled only in the year and month of acceptance.
    /// </summary>
    private void AmortyzacjaJednorazowa(DataRow srodekTrwaly)
    {
      // Za rok
      srodekTrwaly["ZA_ROK"] = DBNull.Value;
      // Both amounts are cleared first so that assets accepted in other periods show nothing.
      srodekTrwaly["ZA_MIESIAC"] = DBNull.Value;
      if (Library.Utils.ToDate(srodekTrwaly["DATA_PRZYJECIA"]).Year == Rok)
      {
        srodekTrwaly["ZA_ROK"] = srodekTrwaly["WARTOSC_POCZATKOWA"];

        // Za miesiąc
        if (Library.Utils.ToDate(srodekTrwaly["DATA_PRZYJECIA"]).Month == Miesiac)
          srodekTrwaly["ZA_MIESIAC"] = srodekTrwaly["ZA_ROK"];
      }

      // Umorzenie
      srodekTrwaly["WARTOSC_UMORZENIA_DO_DNIA"] = srodekTrwaly["WARTOSC_POCZATKOWA"];

      // Ustaw amortyzację jednorazową
      srodekTrwaly["AMORTYZACJA_JEDNORAZOWA"] = srodekTrwaly["WARTOSC_POCZATKOWA"];
    }

    /// <summary>
    /// Sums improvement values for one asset that already count at the given year and month. With
    /// proportional counting an improvement counts from the month after its date; without it, only
    /// from the next year. Example: dated 2023-05, it counts from 2023-06 proportionally, or from
    /// 2024-01 otherwise.
    /// </summary>
    private decimal PoliczUlepszenieDoDnia(DataTable ulepszenia, int rok, int miesiac, long idSrodkiTrwale, bool proporcjonalnie)
    {
      decimal wartoscUlepszenia;

      wartoscUlepszenia = 0;

      foreach (DataRow ulepszenie in ulepszenia.Rows)
      {
        if (Library.Utils.ToLong(ulepszenie["ID_SRODKI_TRWALE"]) == idSrodkiTrwale)
        {
          var dataUlepszenia = Library.Utils.ToDate(ulepszenie["DATA_ULEPSZENIA"]);

          if (proporcjonalnie)
          {
            // Za rok naliczaj wszystkie miesiące
            if (rok > dataUlepszenia.Year)
              wartoscUlepszenia = wartoscUlepszenia + Library.Utils.ToDecimal(ulepszenie["WARTOSC"]);

            // Za miesiąc naliczaj, gdy odpowiedni miesiąc
            if (rok == dataUlepszenia.Year && miesiac > dataUlepszenia.Month)
              wartoscUlepszenia = wartoscUlepszenia + Library.Utils.ToDecimal(ulepszenie["WARTOSC"]);
          }
          else
          {
            // Za rok naliczaj wszystkie miesiące
            if (rok > dataUlepszenia.Year)
              wartoscUlepszenia = wartoscUlepszenia + Library.Utils.ToDecimal(ulepszenie["WARTOSC"]);
          }
        }
      }

      return wartoscUlepszenia;
    }

    /// <summary>
    /// Straight-line method: sums one monthly write-off per month from the month after acceptance
    /// up to the chosen month, with each month's base raised by the improvements that count by
    /// then.
    /// </summary>
    private void AmortyzacjaLiniowa(DataRow srodekTrwaly, DataTable ulepszenia)
    {
      decimal wartoscUlepszenia = PoliczUlepszenieDoDnia(ulepszenia, Rok, Miesiac, Library.Utils.ToLong(srodekTrwaly["ID_SRODKI_TRWALE"]), true);

      // Nowa wartość początkowa
      srodekTrwaly["NOWA_WARTOSC_POCZATKOWA"] = Library.Utils.ToDecimal(srodekTrwaly["WARTOSC_POCZATKOWA"]) + wartoscUlepszenia;

      // Roczny i miesięczny odpis za pierwszy miesiąc
      decimal nowaWartoscPoczatkowa = Library.Utils.ToDecimal(srodekTrwaly["WARTOSC_POCZATKOWA"]);

      // Example: value 12000 at 20% gives 2400 a year and 200 a month.
      decimal rocznyOdpis = nowaWartoscPoczatkowa * Library.Utils.ToDecimal(srodekTrwaly["STAWKA"]) / 100;
      decimal miesiecznyOdpis = rocznyOdpis / 12;

      // Dodaj odpis za kolejne miesiące, aż do wskazanego roku i miesiąca
      decimal odpis = 0;
      decimal wartoscNaRokPrzed = 0;
      // Depreciation starts in the month after acceptance; for an asset accepted in December this
      // moves the start to January of the next year.
      DateTime dataPRzyjecia = Library.Utils.ToDate(srodekTrwaly["DATA_PRZYJECIA"]).AddMonths(1);
      int miesiacPoczatkowy = 1;

      // przyjmuję jeśli środek trwały przyjęty 29 kwietnia, reszta wartości z kwietnia jest amortyzowana
      for (int rok = dataPRzyjecia.Year; rok <= Rok; rok++)
      {
        if (rok == dataPRzyjecia.Year)
          miesiacPoczatkowy = dataPRzyjecia.Month;
        else
          miesiacPoczatkowy = 1;

        // Past years run through December; the chosen year stops at the chosen month.
        int miesiacKoncowy;
        if (rok == Rok)
          miesiacKoncowy = Miesiac;
        else
          miesiacKoncowy = 12;

        // Holds the total written off before the current year started; after the loop it is the
        // total before the chosen year.
        wartoscNaRokPrzed = odpis;
        for (int miesiac = miesiacPoczatkowy; miesiac <= miesiacKoncowy; miesiac++)
        {
          // Policz wartość ulepszenia
          wartoscUlepszenia = PoliczUlepszenieDoDnia(ulepszenia, rok, miesiac, Library.Utils.ToLong(srodekTrwaly["ID_SRODKI_TRWALE"]), true);
          nowaWartoscPoczatkowa = Library.Utils.ToDecimal(srodekTrwaly["WARTOSC_POCZATKOWA"]) + wartoscUlepszenia;

          // Policz amortyzację i dodaj do księgowań
          rocznyOdpis = nowaWartoscPoczatkowa * Library.Utils.ToDecimal(srodekTrwaly["STAWKA"]) / 100;
          miesiecznyOdpis = rocznyOdpis / 12;

          odpis = odpis + miesiecznyOdpis;
        }
      }

      // Jeśli umorzenie jest równe wartości początkowej, nie amortyzuj
      if (wartoscNaRokPrzed >= nowaWartoscPoczatkowa)
      {
        // Already fully written off before this year, so no annual amount is shown.
        srodekTrwaly["ZA_ROK"] = DBNull.Value;
      }
      else
      {
        // Jeżeli rocznym odpis doprowadzi do umorzenia, ogranicz wartość odpisu za rok
        if (wartoscNaRokPrzed + rocznyOdpis >= nowaWartoscPoczatkowa)
          srodekTrwaly["ZA_ROK"] = nowaWartoscPoczatkowa - wartoscNaRokPrzed;
        else
          // Za rok zwiększ odpis o przypadający miesiące pierwszego roku dla zadanej stawki
          srodekTrwaly["ZA_ROK"] = (rocznyOdpis * (13 - miesiacPoczatkowy) / 12);
      }

      // Jeżeli kwota umorzenia przekracza wartość początkową, ogranicz do wartości początkowej
      decimal wartoscOdpisuPonadStan = odpis - nowaWartoscPoczatkowa;
      // The total cannot go above the base; the monthly amount shrinks by the excess or is cleared
      // when the whole month is over the limit. Example: base 1000, total 1050, month 200 gives a
      // monthly amount of 150.
      if (wartoscOdpisuPonadStan > 0)
      {
        odpis = nowaWartoscPoczatkowa;
        // Jeżeli umorzenie w miesiącu doprowadzi do całkowitego umorzenia
        if (wartoscOdpisuPonadStan >= miesiecznyOdpis)
          srodekTrwaly["ZA_MIESIAC"] = DBNull.Value;
        else
          srodekTrwaly["ZA_MIESIAC"] = (miesiecznyOdpis - wartoscOdpisuPonadStan);
      }
      else
        srodekTrwaly["ZA_MIESIAC"] = miesiecznyOdpis;


      // Ustaw umorzenie i wyczyść amortyzacje
      srodekTrwaly["WARTOSC_UMORZENIA_DO_DNIA"] = odpis;
      srodekTrwaly["AMORTYZACJA_JEDNORAZOWA"] = DBNull.Value;
    }

    /// <summary>
    /// Declining-balance method: each year takes the larger of the declining amount, from the
    /// remaining value times the rate times the raising factor, and the straight-line amount from
    /// the full value.
    /// </summary>
    private void AmortyzacjaDegresywna(DataRow srodekTrwaly, DataTable ulepszenia)
    {
      // Here improvements count only from the year after their date.
      decimal wartoscUlepszenia = PoliczUlepszenieDoDnia(ulepszenia, Rok, Miesiac, Library.Utils.ToLong(srodekTrwaly["ID_SRODKI_TRWALE"]), false);

      // Nowa wartość początkowa
      srodekTrwaly["NOWA_WARTOSC_POCZATKOWA"] = Library.Utils.ToDecimal(srodekTrwaly["WARTOSC_POCZATKOWA"]) + wartoscUlepszenia;

      // Roczny i miesięczny odpis za pierwszy miesiąc
      decimal nowaWartoscPoczatkowa = Library.Utils.ToDecimal(srodekTrwaly["WARTOSC_POCZATKOWA"]);
      decimal wartoscOdpisu = nowaWartoscPoczatkowa;
      decimal rocznyOdpis = 0;
      decimal miesiecznyOdpis = 0;
      decimal odpis = 0;
      decimal wartoscNaRokPrzed = 0;
      decimal wartoscNaRokPrzedSumaryczna = 0;
      int miesiacPoczatkowy = 1;
      DateTime dataPRzyjecia = Library.Utils.ToDate(srodekTrwaly["DATA_PRZYJECIA"]).AddMonths(1);

      for (int rok = dataPRzyjecia.Year; rok <= Rok; rok++)
      {
        if (rok == dataPRzyjecia.Year)
          miesiacPoczatkowy = dataPRzyjecia.Month;
        else
          miesiacPoczatkowy = 1;

        // The remaining value drops by what the previous year wrote off before that year's amounts
        // are computed.
        wartoscOdpisu = wartoscOdpisu - wartoscNaRokPrzed;
        wartoscNaRokPrzed = 0;

        wartoscNaRokPrzedSumaryczna = odpis;

        // Every year runs through December so that the yearly amount for the next year is right,
        // but only months up to the chosen one are added to the total.
        for (int miesiac = miesiacPoczatkowy; miesiac <= 12; miesiac++)
        {
          // Policz wartość ulepszenia
          if (rok < Rok || (rok == Rok && miesiac <= Miesiac))
            wartoscUlepszenia = PoliczUlepszenieDoDnia(ulepszenia, rok, miesiac, Library.Utils.ToLong(srodekTrwaly["ID_SRODKI_TRWALE"]), false);

          // An empty WSPOLCZYNNIK_PODWYZSZAJACY converts to 0, which makes the declining amount
          // zero, so the straight-line amount is used instead.
          decimal degresywna = (wartoscOdpisu + wartoscUlepszenia) * Library.Utils.ToDecimal(srodekTrwaly["STAWKA"]) * Library.Utils.ToDecimal(srodekTrwaly["WSPOLCZYNNIK_PODWYZSZAJACY"]) / 100;
          decimal liniowa = (nowaWartoscPoczatkowa + wartoscUlepszenia) * Library.Utils.ToDecimal(srodekTrwaly["STAWKA"]) / 100;

          // Taking the larger amount switches to straight-line once the declining amount falls
          // below it.
          if (liniowa > degresywna)
            rocznyOdpis = liniowa;
          else
            rocznyOdpis = degresywna;
          miesiecznyOdpis = rocznyOdpis / 12;

          wartoscNaRokPrzed = wartoscNaRokPrzed + miesiecznyOdpis;

          // Naliczaj odpis od wartości początkowej sumarycznie
          // W ten sposób odpisane kwoty nie wpływają na wysokość odpisu
          if (rok < Rok || (rok == Rok && miesiac <= Miesiac))
            odpis = odpis + miesiecznyOdpis;
        }
      }

      // Jeśli umorzenie jest równe wartości początkowej, nie amortyzuj
      // Jeżeli rocznym odpis doprowadzi do umorzenia, ogranicz wartość odpisu za rok

      if (wartoscNaRokPrzedSumaryczna >= nowaWartoscPoczatkowa + wartoscUlepszenia)
      {
        srodekTrwaly["ZA_ROK"] = DBNull.Value;
      }
      else if (wartoscNaRokPrzedSumaryczna + rocznyOdpis >= nowaWartoscPoczatkowa + wartoscUlepszenia)
      {
        srodekTrwaly["ZA_ROK"] = nowaWartoscPoczatkowa + wartoscUlepszenia - wartoscNaRokPrzedSumaryczna;
      }
      else
      {
        // In the year of acceptance only the months from the start month count. Example: start
        // month 10 gives 3/12 of the yearly amount.
        srodekTrwaly["ZA_ROK"] = rocznyOdpis * (13 - miesiacPoczatkowy) / 12;
      }

      // Jeżeli kwota umorzenia przekracza wartość początkową, ogranicz do wartości początkowej
      decimal wartoscOdpisuPonadStan = odpis - (nowaWartoscPoczatkowa + wartoscUlepszenia);
      if (wartoscOdpisuPonadStan > 0)
      {
        odpis = (nowaWartoscPoczatkowa + wartoscUlepszenia);
        // Jeżeli umorzenie w miesiącu doprowadzi do całkowitego umorzenia
        if (wartoscOdpisuPonadStan >= miesiecznyOdpis)
          srodekTrwaly["ZA_MIESIAC"] = DBNull.Value;
        else
          srodekTrwaly["ZA_MIESIAC"] = (miesiecznyOdpis - wartoscOdpisuPonadStan);
      }
      else
        srodekTrwaly["ZA_MIESIAC"] = miesiecznyOdpis;

      // Ustaw umorzenie i wyczyść amortyzacje
      srodekTrwaly["WARTOSC_UMORZENIA_DO_DNIA"] = odpis;
      srodekTrwaly["AMORTYZACJA_JEDNORAZOWA"] = DBNull.Value;
    }

    /// <summary>
    /// Numbers the assets from the LP setting for the chosen year, ordered by acceptance date and
    /// then by id, picks a method for each asset, computes its amounts and saves the row.
    /// </summary>
    private void ObliczAmortyzacjeDoDnia()
    {
      // Bieżący początek LP
      int lp = Galnevex.Library.Settings.ReadInt(string.Format("SrodkiTrwale.{0}", Rok), "LP", 1);

      // Pobierz dane ulepszeń
      var ulepszenia = Library.DataBase.Select("*", "ULEPSZENIE", "", "", "", 0, 0);

      // Przelicz wartości ŚT, sortuj według daty przyjęcia i LP
      var srodkiTrwale = Library.DataBase.Select("*", "SRODKI_TRWALE", "", "DATA_PRZYJECIA, ID_SRODKI_TRWALE", "", 0, 0);
      // Every asset is recalculated and posted on each open, whether or not it changed.
      foreach (DataRow srodekTrwaly in srodkiTrwale.Rows)
      {
        // Edycja
        srodekTrwaly.BeginEdit();
        srodekTrwaly["LP"] = lp;

        // Dokonaj obliczeń
        if (Library.Utils.ToInt(srodekTrwaly["METODA"]) == MetodaAmortyzacji.Degresywna)
        {
          // METODA 1 is declining balance; METODA 2 or a 100% rate is a one-off write-off;
          // anything else is straight-line.
          AmortyzacjaDegresywna(srodekTrwaly, ulepszenia);
        }
        else if (Library.Utils.ToInt(srodekTrwaly["METODA"]) == MetodaAmortyzacji.Jednorazowa || Library.Utils.ToDecimal(srodekTrwaly["STAWKA"]) == 100)
        {
          AmortyzacjaJednorazowa(srodekTrwaly);
        }
        else
        {
          AmortyzacjaLiniowa(srodekTrwaly, ulepszenia);
        }

        // Zapisz dane
        Library.DataBase.Post(srodekTrwaly);

        // Zwiększ numer
        lp++;
      }
    }

    /// <summary>
    /// Przelicza amortyzacje do dnia, gdy ewidencja musi być zawsze na aktualną datę.
    /// </summary>
    public override void Open()
    {
      // Przelicz amortyzacje
      ObliczAmortyzacjeDoDnia();

      // Wywołaj metodę bazową
      base.Open();
    }

    private void DrukujSzczegoly(Library.PrintManager printManager)
    {
      // Utwórz raport
      new WydrukSrodkiTrwaleSzczegoly(printManager, DataTable, Rok, Miesiac, Kwartal, OkresKsiegowy.Miesieczny).CreatePrint();
    }

    private void DrukujZbiorcze(Library.PrintManager printManager)
    {
      // Utwórz raport
      new WydrukSrodkiTrwaleZbiorczy(printManager, Rok).CreatePrint();
    }
  }
}
