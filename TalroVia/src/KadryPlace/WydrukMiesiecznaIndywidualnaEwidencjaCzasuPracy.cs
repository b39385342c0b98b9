/*
 * Prints a one-employee monthly time record for the OBECNOSC row whose ID_OBECNOSC equals Id.
 * CreatePrint loads that row, joined with the employee's NAZWISKO and IMIE, into dane, and loads
 * its per-day OBECNOSC_DZIEN rows into obecnosciDni. It then adds the header from Naglowek and the
 * body from Sumy between BeginDocument and EndDocument. Sumy lays out a grid with one column per
 * calendar day plus a totals column, filling day cells through ObecnoscDzien and the hour rows
 * through Godziny. Every helper reads the two fields, so they work only after CreatePrint has
 * loaded them.
 */
using System;
using System.ComponentModel;
using Galnevex.Library;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;

namespace TalroVia.KadryPlace
{
  public class WydrukMiesiecznaIndywidualnaEwidencjaCzasuPracy : PrintModule
  {
    /// <summary>
    /// The single OBECNOSC row for Id, carrying ROK, MIESIAC, the monthly totals as paired _G/_M
    /// columns, and NAZWISKO and IMIE from the joined PRACOWNIK table; it is null until CreatePrint
    /// runs.
    /// </summary>
    private DataRow dane;
    /// <summary>
    /// Per-day rows of the same record ordered by DATA, each with a DZIEN number and the SYMBOL
    /// joined from NIEOBECNOSC; days are looked up in it by DZIEN, not by position.
    /// </summary>
    private DataTable obecnosciDni;

    public WydrukMiesiecznaIndywidualnaEwidencjaCzasuPracy(PrintManager printManager, Collection<DataRow> dataRows)
      : base(printManager, dataRows)
    { 
    }

    protected override void CreateParameters()
    {
      SaveParameters = true;
    }

    /// <summary>
    /// Column count of the grid, taken from the calendar month in dane; for example ROK 2024 and
    /// MIESIAC 2 give 29. It is recomputed on every call and on every loop test.
    /// </summary>
    public int LiczbaDni()
    {
      return DateTime.DaysInMonth(Utils.ToInt(dane["ROK"]), Utils.ToInt(dane["MIESIAC"]));
    }


    /// <summary>
    /// Width of one day column, so that the fixed 15 label width, all day columns and the 3.7
    /// totals width add up to 100, the same total the header and signature rows use; for 31 days
    /// each column is about 2.62, for 28 days about 2.90.
    /// </summary>
    public float Szerokosc()
    {
      return 81.3f / LiczbaDni();
    }

    /// <summary>
    /// Company name, address, postal code, town and NIP come from the DaneFirmy settings with empty
    /// defaults, so a missing value leaves the separators in place rather than failing.
    /// </summary>
    private PrintTable Naglowek()
    {
      PrintTable tabela = PrintFunctions.Cross();

      tabela.NewRow();
      tabela.Add(PrintFunctions.Text("MIESIĘCZNA EWIDENCJA CZASU PRACY za miesiąc " + Utils.ToMonthString(Utils.ToInt(dane["MIESIAC"])) + ", za rok " + dane["ROK"]?.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 12));

      tabela.NewRow();
      tabela.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim() + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", NIP: " + Settings.ReadString("DaneFirmy", "NIP", "") + "", 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));

      tabela.NewRow();
      tabela.Add(PrintFunctions.Space());

      tabela.Close();

      return tabela;
    }


    /// <summary>
    /// Returns the first row matching the DataTable filter expression, such as "DZIEN = 5", or null
    /// when the day has no row; because the table is sorted by DATA, a duplicated DZIEN yields the
    /// earliest date.
    /// </summary>
    private DataRow ObecnoscDzien(string warunek)
    {
      DataRow[] wiele = obecnosciDni.Select(warunek);

      if (wiele.Length > 0)
      {
        return wiele[0];
      }

      return null;
    }


    /// <summary>
    /// Appends one cell per day plus a totals cell for the hour category named by pole, reading the
    /// columns pole + "_G" and pole + "_M", so "NOCKI" reads NOCKI_G and NOCKI_M. A day with no
    /// row, or one flagged NIEDOTYCZY, gets a blank cell so the columns stay aligned.
    /// </summary>
    private void Godziny(PrintTable wiersz, string pole)
    {
      DataRow wymiar;
      int czas;


      for (int dzien = 1; dzien <= LiczbaDni(); dzien++)
      {
        wymiar = ObecnoscDzien("DZIEN = " + dzien);
        if (wymiar != null && !Utils.ToBool(wymiar["NIEDOTYCZY"]))
        {
          // Hours and minutes are merged into total minutes before formatting; 7 hours and 30
          // minutes give 7 * 60 + 30 = 450.
          czas = Utils.ToInt(wymiar[pole + "_G"]) * 60 + Utils.ToInt(wymiar[pole + "_M"]);
          wiersz.Add(PrintFunctions.Text(Utils.ToHours(czas, false), Szerokosc(), 0.25f, StringAlignment.Center, false, FontStyle.Regular, 8));
        }
        else
        {
          wiersz.Add(PrintFunctions.Text(" ", Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
        }

      }

      // The last column is the monthly total stored in dane under the same column names, not a sum
      // of the day cells above.
      czas = Utils.ToInt(dane[pole + "_G"]) * 60 + Utils.ToInt(dane[pole + "_M"]);
      wiersz.Add(PrintFunctions.Text(Utils.ToHours(czas, false), 3.7f, 0.25f, StringAlignment.Center, false, FontStyle.Regular, 8));
    }


    /// <summary>
    /// Fills the start/end time row; a cell gets times only when the day applies and
    /// RodzajNieobecnosci.Obecnosc accepts its ID_NIEOBECNOSC, otherwise it is blank.
    /// </summary>
    private void GodzinyPracy(PrintTable wiersz)
    {
      DataRow wymiar;
      int start;
      int koniec;
      int czas;


      for (int dzien = 1; dzien <= LiczbaDni(); dzien++)
      {
        wymiar = ObecnoscDzien("DZIEN = " + dzien);
        if (wymiar != null && !Utils.ToBool(wymiar["NIEDOTYCZY"])
          && RodzajNieobecnosci.Obecnosc(wymiar["ID_NIEOBECNOSC"]))
        {
          string godziny = "";
          start = Utils.ToInt(wymiar["GODZINY_START_G"]) * 60 + Utils.ToInt(wymiar["GODZINY_START_M"]);
          koniec = Utils.ToInt(wymiar["GODZINY_KONIEC_G"]) * 60 + Utils.ToInt(wymiar["GODZINY_KONIEC_M"]);
          // Equal start and end, such as 0:00 to 0:00, leave the cell text empty, so a day with no
          // recorded span prints nothing.
          if (start != koniec)
          {
            czas = Utils.ToInt(wymiar["GODZINY_START_G"]) * 60 + Utils.ToInt(wymiar["GODZINY_START_M"]);
            godziny += Utils.ToHours(czas, true);
            godziny += "\r\n";
            czas = Utils.ToInt(wymiar["GODZINY_KONIEC_G"]) * 60 + Utils.ToInt(wymiar["GODZINY_KONIEC_M"]);
            godziny += Utils.ToHours(czas, true);
          }
          // Font size 6 lets the two-line start/end text fit in the narrow day column.
          wiersz.Add(PrintFunctions.Text(godziny, Szerokosc(), 0.25f, StringAlignment.Center, false, FontStyle.Regular, 6));
        }
        else
        {
          wiersz.Add(PrintFunctions.Text(" ", Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
        }

      }

      // This row has no monthly total, so the totals column gets a blank cell to keep the row the
      // full width.
      wiersz.Add(PrintFunctions.Text(" ", 3.7f, 0.25f, StringAlignment.Center, false, FontStyle.Regular, 8));
    }

    /// <summary>
    /// Builds the whole body: a name line, the day grid, the signature boxes and a legend, stacked
    /// in that order into one Cross table.
    /// </summary>
    private PrintTable Sumy()
    {
      PrintTable tabelka = PrintFunctions.Table();
      tabelka.NewRow();
      tabelka.Add(PrintFunctions.Text("Nazwisko i imię pracownika:", 25, 0.3f, StringAlignment.Near, true, FontStyle.Regular, 8));
      tabelka.Add(PrintFunctions.Text(dane["NAZWISKO"]?.ToString() + " " + dane["IMIE"]?.ToString(), 75, 0.3f, StringAlignment.Near, true, FontStyle.Bold, 8));
      tabelka.Close();


      PrintTable wiersz = PrintFunctions.Table();
      wiersz.NewRow();
      // The day-number header row passes PrintFunctions.Fill, unlike the data rows below it.
      wiersz.Add(PrintFunctions.Text("Dzień", 15, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
      for (int dzien = 1; dzien <= LiczbaDni(); dzien++)
      {
        wiersz.Add(PrintFunctions.Text(dzien.ToString(), Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
      }
      wiersz.Add(PrintFunctions.Text("Razem\r\ngodzin", 3.7f, 0.25f, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("Dzień tygodnia", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      for (int dzien = 1; dzien <= LiczbaDni(); dzien++)
      {
        DataRow wymiar = ObecnoscDzien("DZIEN = " + dzien);
        if (wymiar != null && !Utils.ToBool(wymiar["NIEDOTYCZY"]))
        {
          // DayOfWeek is cast to int, where Sunday is 0 and Saturday 6, before it is turned into a
          // short day name.
          wiersz.Add(PrintFunctions.Text(Utils.ToDayInTheWeekShortString((int)Utils.ToDateTime(wymiar["DATA"]).DayOfWeek), Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
        }
        else
        {
          wiersz.Add(PrintFunctions.Text(" ", Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
        }

      }
      // This row ends with a Space element where the other rows have a 3.7-wide text cell.
      wiersz.Add(PrintFunctions.Space());
      wiersz.NewRow();

      wiersz.Add(PrintFunctions.Text("Symbol", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      for (int dzien = 1; dzien <= LiczbaDni(); dzien++)
      {
        DataRow wymiar = ObecnoscDzien("DZIEN = " + dzien);
        if (wymiar != null && !Utils.ToBool(wymiar["NIEDOTYCZY"]))
        {
          // A P day with zero actual hours but paid childcare time is shown as PO; this test runs
          // before the SW test, so a day with both childcare and SILA_WYZSZA time shows PO.
          if (Utils.ToString(wymiar["SYMBOL"]) == "P" && Utils.ToDecimal(wymiar["ILOSC_FAKTYCZNA_G"]) == 0 && Utils.ToDecimal(wymiar["ILOSC_FAKTYCZNA_M"]) == 0)
          {
            if(Utils.ToDecimal(wymiar["PLATNA_OPIEKA_DZIECKO_G"]) > 0 || Utils.ToDecimal(wymiar["PLATNA_OPIEKA_DZIECKO_M"]) > 0)
            {
              wiersz.Add(PrintFunctions.Text("PO", Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
              continue;
            }
          }
          // Same condition as above, reached only when no childcare time was found; such a day
          // shows SW when SILA_WYZSZA time is set.
          if (Utils.ToString(wymiar["SYMBOL"]) == "P" && Utils.ToDecimal(wymiar["ILOSC_FAKTYCZNA_G"]) == 0 && Utils.ToDecimal(wymiar["ILOSC_FAKTYCZNA_M"]) == 0)
          {
            if (Utils.ToDecimal(wymiar["SILA_WYZSZA_G"]) > 0 || Utils.ToDecimal(wymiar["SILA_WYZSZA_M"]) > 0)
            {
              wiersz.Add(PrintFunctions.Text("SW", Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
              continue;
            }
          }
          // A single-space symbol gets a calendar marker: the holiday check comes first, so a
          // holiday falling on a Saturday or Sunday shows Ś, not S or N, and a plain working day
          // stays blank.
          if (Utils.ToString(wymiar["SYMBOL"]) == " ")
          {
            if (KalendarzPracy.Swieto(Utils.ToDate(wymiar["DATA"])))
            {
              wiersz.Add(PrintFunctions.Text("Ś", Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
            }
            else if (Utils.ToDate(wymiar["DATA"]).DayOfWeek == DayOfWeek.Saturday)
            {
              wiersz.Add(PrintFunctions.Text("S", Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
            }
            else if (Utils.ToDate(wymiar["DATA"]).DayOfWeek == DayOfWeek.Sunday)
            {
              wiersz.Add(PrintFunctions.Text("N", Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
            }
            else
            {
              wiersz.Add(PrintFunctions.Text(" ", Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
            }
          }
          else
          {
            // Any other symbol is printed as stored, so P days without the PO or SW cases show P.
            wiersz.Add(PrintFunctions.Text(Utils.ToString(wymiar["SYMBOL"]), Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
          }
        }
        else
        {
          wiersz.Add(PrintFunctions.Text(" ", Szerokosc(), 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
        }

      }
      wiersz.Add(PrintFunctions.Text(" ", 3.7f, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

      // The start/end time row is printed only when the Preferencje/EwidencjaGodzinowa setting is
      // on, and it defaults to on when the setting is absent.
      if (Settings.ReadBool("Preferencje", "EwidencjaGodzinowa", true))
      {
        wiersz.NewRow();
        wiersz.Add(PrintFunctions.Text("Godziny pracy\r\n", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
        GodzinyPracy(wiersz);
      }
      
      // Each following row pairs a label with one category prefix passed to Godziny; adding a
      // category needs matching _G/_M columns in both OBECNOSC and OBECNOSC_DZIEN.
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("Podst. wg normy dziennej", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "ILOSC_FAKTYCZNA");
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("Nadgodziny z dopłatą 50%", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "NADGODZINY50");
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("Nadgodziny z dopłatą 100%", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "NADGODZINY100");
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("W niedziele i święta", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "SWIETA");
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("W dni dodatkowo wolne od pracy", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "DNI_WOLNE");
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("W porze nocnej", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "NOCKI");
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("W porze dyżuru", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "DUZYR");
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("Młodocianego przy pracach wzbr.", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "MLODOCIANY");
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("Płatna opieka nad dzieckiem", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "PLATNA_OPIEKA_DZIECKO");
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("Zwolnienie z powodu siły wyższej", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "SILA_WYZSZA");
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("Inne", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "INNE");
      wiersz.NewRow();
      wiersz.Add(PrintFunctions.Text("Bezpłatna przerwa", 15, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
      Godziny(wiersz, "PRZERWA");
      wiersz.Close();

      PrintTable podpisy = PrintFunctions.Table();
      podpisy.NewRow();
      podpisy.Add(PrintFunctions.Text("Sporządził: (podpis)\r\n\r\n", 50, 0.3f, StringAlignment.Near, true, FontStyle.Regular, 8));
      podpisy.Add(PrintFunctions.Text("Zatwierdził: (podpis)\r\n\r\n", 50, 0.3f, StringAlignment.Near, true, FontStyle.Regular, 8));
      podpisy.Close();

      string legenda = "";
      // The legend lists the symbol and name of every NIEOBECNOSC row, leaving out the entry whose
      // symbol is a single space, since that symbol is replaced by calendar markers in the grid.
      foreach (DataRow wiersz2 in DataBase.Select("*", "NIEOBECNOSC", "", "", "", 0, 0).Rows)
      {
        if (legenda != "")
        {
          legenda = legenda + ", ";
        }
        if (Utils.ToString(wiersz2["SYMBOL"]) != " ")
        {
          legenda = legenda + wiersz2["SYMBOL"]?.ToString() + " - " + wiersz2["NAZWA"]?.ToString();
        }
      }
      // PO, S, N and Ś are produced only by this print, not stored in NIEOBECNOSC, so they are
      // described here by hand.
      legenda = legenda + ", PO - Całodzienna płatna opieka nad dzieckiem, S - Sobota, N - Niedziela, Ś - Dzień świąteczny";


      //Na podstawie zebranych danych generujemy raport czasu pracy
      PrintTable generuj = PrintFunctions.Cross();
      generuj.NewRow();
      generuj.Add(tabelka);
      generuj.NewRow();
      generuj.Add(PrintFunctions.Space());
      generuj.NewRow();
      generuj.Add(wiersz);
      generuj.NewRow();
      generuj.Add(PrintFunctions.Space());
      generuj.NewRow();
      generuj.Add(podpisy);
      generuj.NewRow();
      generuj.Add(PrintFunctions.Space());
      generuj.NewRow();
      generuj.Add(PrintFunctions.Space());
      generuj.NewRow();
      generuj.Add(PrintFunctions.LargeText("legenda:\r\n", 0f));
      generuj.NewRow();
      generuj.Add(PrintFunctions.Text(legenda, 100, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
      generuj.Close();

      return generuj;
    }

    public override void CreatePrint()
    {
      BeginDocument();
      // Both queries must run before Naglowek and Sumy, which read dane and obecnosciDni; the
      // outer joins keep the record even when the contract or employee row is missing, which
      // leaves NAZWISKO and IMIE empty.
      dane = DataBase.TopSelect("O.*, P.NAZWISKO, P.IMIE", "(OBECNOSC O LEFT OUTER JOIN UMOWA U ON O.ID_UMOWA = U.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", "O.ID_OBECNOSC = " + Id, "", "");
      obecnosciDni = DataBase.Select("OD.*, N.SYMBOL", "OBECNOSC_DZIEN OD LEFT OUTER JOIN NIEOBECNOSC N ON OD.ID_NIEOBECNOSC = N.ID_NIEOBECNOSC", "ID_OBECNOSC = " + Id, "DATA", "", 0, 0);
      // In multi-database mode the company name is appended to the title.
      if (Galnevex.Library.License.IsMultiDataBase)
      {
        Title = "Miesięczna indywidualna ewidencja czasu pracy - " + dane["NAZWISKO"] + " " + dane["IMIE"] + " - " + dane["ROK"] + " - " + Utils.ToMonthString(dane["MIESIAC"]) + " - " + Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
      }
      else
      {
        Title = "Miesięczna indywidualna ewidencja czasu pracy - " + dane["NAZWISKO"] + " " + dane["IMIE"] + " - " + dane["ROK"] + " - " + Utils.ToMonthString(dane["MIESIAC"]);
      }
      // Header and body are added in this order between BeginDocument and EndDocument, so the
      // header prints above the grid.
      PrintManager.Add(Naglowek());
      PrintManager.Add(Sumy());
      EndDocument();
    }
  }
}
