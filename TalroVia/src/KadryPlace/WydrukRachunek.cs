/*
 * Builds a printed bill for a selected payout made under a contract, laid out as a header grid, an
 * amounts table and two footer blocks. CreateParameters first runs one count over all selected
 * payouts and calls Abort with a message if any of them fails the contract check. CreatePrint then
 * loads a single joined payout, contract and employee row for Id. It returns quietly when that row
 * is missing or fails the Umowa.Zlecenia / Umowa.Dzielo test, and otherwise fills the blocks
 * between BeginDocument and EndDocument. Most wording switches on Umowa.Zlecenia, with the other
 * branch used for every remaining accepted row, and company details and payment terms come from
 * Settings.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;

namespace TalroVia.KadryPlace
{
  /// <summary>
  /// Print module for the bill. DataRows, Id, Abort, PrintManager, BeginDocument and EndDocument
  /// are used here but not declared in this class.
  /// </summary>
  public class WydrukRachunek : PrintModule
  {
    /// <summary>
    /// Hands the print manager and the selected payout rows straight to the base constructor and
    /// keeps no state of its own.
    /// </summary>
    public WydrukRachunek(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
    {
    }

    protected override void CreateParameters()
    {
      SaveParameters = true;

      // Counts selected payouts whose contract is unsuitable. The LEFT OUTER JOIN keeps payouts
      // with no matching UMOWA row, giving them a NULL ID_ZATRUDNIENIE. The IS NULL branch is
      // needed because NOT IN alone never matches NULL, so such payouts would otherwise slip past
      // the check. DataFunctions.In restricts the count to the W.ID_WYPLATA values of DataRows.
      if (Utils.ToInt(Galnevex.Library.DataBase.SimpleSelect(
        "COUNT(*)",
        "WYPLATA W LEFT OUTER JOIN UMOWA U ON W.ID_UMOWA = U.ID_UMOWA",
        DataFunctions.In("W.ID_WYPLATA", DataRows) +
        " AND (U.ID_ZATRUDNIENIE IS NULL OR U.ID_ZATRUDNIENIE NOT IN " +
        String.Format("({0}, {1}, {2}))", 5, 7, 6),
        "",
        "")) > 0)
      {
        // A count of one is enough to trigger this, so a single unsuitable payout in the selection
        // stops the check for all of them.
        Abort("Rachunek można wydrukować tylko dla umowy zlecenia lub umowy o dzieło.");
      }
    }

    public override void CreatePrint()
    {
      // Every joined column is aliased with a RACHUNEK_ prefix so it cannot collide with a column
      // of the same name from W.*. RACHUNEK_PASZPORT holds P.NUMER_DOKUMENTU only when
      // P.RODZAJ_DOKUMENTU equals 2, and an empty string otherwise. It later decides whether the
      // passport or the PESEL line is printed.
      DataRow rachunek = DataBase.TopSelect(
        "W.*, U.ID_ZATRUDNIENIE AS RACHUNEK_ID_ZATRUDNIENIE, U.DATA_UMOWY AS RACHUNEK_DATA_UMOWY, U.ID_PLATNOSC AS RACHUNEK_ID_PLATNOSC, " +
        "IIF(P.RODZAJ_DOKUMENTU = 2, P.NUMER_DOKUMENTU, '') AS RACHUNEK_PASZPORT, P.NAZWISKO AS RACHUNEK_NAZWISKO, P.IMIE AS RACHUNEK_IMIE, P.ADRES AS RACHUNEK_ADRES, P.KOD_POCZTOWY AS RACHUNEK_KOD_POCZTOWY, " +
        "P.MIEJSCOWOSC AS RACHUNEK_MIEJSCOWOSC, P.PESEL AS RACHUNEK_PESEL, P.NIP AS RACHUNEK_NIP, P.KONTO AS RACHUNEK_KONTO",
        "((WYPLATA W LEFT OUTER JOIN UMOWA U ON W.ID_UMOWA = U.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK)",
        String.Format("W.ID_WYPLATA = {0}", Id),
        "",
        "");

      // With no row for Id the method leaves before BeginDocument, so nothing at all is emitted
      // for this payout.
      if (rachunek == null)
      {
        return;
      }

      var idZatrudnienie = rachunek["RACHUNEK_ID_ZATRUDNIENIE"];
      // This per-record check also runs before BeginDocument, so a row accepted by neither
      // Umowa.Zlecenia nor Umowa.Dzielo produces no output.
      if (!Umowa.Zlecenia(idZatrudnienie) && !Umowa.Dzielo(idZatrudnienie))
        return;

      BeginDocument();

      // A zero or unconvertible NUMER_RACHUNKU leaves the title as just "Rachunek ". Otherwise the
      // number, month and year of DATA are joined with slashes. For example, NUMER_RACHUNKU 15
      // with DATA in March gives "nr 15 / 3 / " followed by that year.
      var numerRachunku = Utils.ToInt(rachunek["NUMER_RACHUNKU"]) != 0 ? $"nr {rachunek["NUMER_RACHUNKU"]} / {Utils.ToDate(rachunek["DATA"]).Month} / {Utils.ToDate(rachunek["DATA"]).Year}" : "";

      // The header is a two-column grid with 50-wide cells. Each NewRow is followed by one left
      // and one right cell, and the " " cells fill a side that has nothing to show so the rows
      // stay aligned.
      var naglowek = PrintFunctions.Cross();
      naglowek.NewRow();
      naglowek.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
      if (Umowa.Zlecenia(rachunek["RACHUNEK_ID_ZATRUDNIENIE"]))
      {
        naglowek.Add(PrintFunctions.Text("Rachunek " + numerRachunku, 50, 0, StringAlignment.Far, true, FontStyle.Bold, 12));
      }
      else
      {
        naglowek.Add(PrintFunctions.Text("Rachunek " + numerRachunku, 50, 0, StringAlignment.Far, true, FontStyle.Bold, 12));
      }
      naglowek.NewRow();
      if (Umowa.Zlecenia(rachunek["RACHUNEK_ID_ZATRUDNIENIE"]))
      {
        naglowek.Add(PrintFunctions.Text("Zleceniodawca:", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
      }
      else
      {
        naglowek.Add(PrintFunctions.Text("Zamawiający:", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
      }

      if (Umowa.Zlecenia(rachunek["RACHUNEK_ID_ZATRUDNIENIE"]))
      {
        naglowek.Add(PrintFunctions.Text(
          "Dotyczy umowy zlecenia z dnia " +
          Utils.ToDateString(rachunek["RACHUNEK_DATA_UMOWY"]), 50, 0, StringAlignment.Far, true, FontStyle.Bold, 8));
      }
      else
      {
        naglowek.Add(PrintFunctions.Text(
          "Dotyczy umowy o dzieło z dnia " +
          Utils.ToDateString(rachunek["RACHUNEK_DATA_UMOWY"]), 50, 0, StringAlignment.Far, true, FontStyle.Bold, 8));
      }
      naglowek.NewRow();
      naglowek.Add(PrintFunctions.Text(
        Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));

      naglowek.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
      naglowek.NewRow();
      naglowek.Add(PrintFunctions.Text(
        Settings.ReadString("DaneFirmy", "Adres", ""), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
      naglowek.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
      naglowek.NewRow();
      naglowek.Add(PrintFunctions.Text(
        Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
      // The place of issue reuses the company city setting that is also printed on the left of
      // this row.
      naglowek.Add(PrintFunctions.DoubleText(
        "Miejsce wystawienia", Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50, StringAlignment.Far, 8, false));
      naglowek.NewRow();
      naglowek.Add(PrintFunctions.DoubleText(
        "NIP", Settings.ReadString("DaneFirmy", "NIP", ""), 50, StringAlignment.Near, 8, false));
      naglowek.Add(PrintFunctions.DoubleText(
        "Data wystawienia", Utils.ToDateString(rachunek["DATA"]), 50, StringAlignment.Far, 8, false));

      naglowek.NewRow();
      naglowek.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
      naglowek.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));

      naglowek.NewRow();
      if (Umowa.Zlecenia(rachunek["RACHUNEK_ID_ZATRUDNIENIE"]))
      {
        naglowek.Add(PrintFunctions.Text("Zleceniobiorca:", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
      }
      else
      {
        naglowek.Add(PrintFunctions.Text("Wykonujący:", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
      }
      // The payment form label is looked up from RACHUNEK_ID_PLATNOSC after conversion with
      // Utils.ToInt.
      naglowek.Add(PrintFunctions.DoubleText(
        "Forma płatności", FormaPlatnosciWynagrodzenia.Nazwa(Utils.ToInt(rachunek["RACHUNEK_ID_PLATNOSC"])), 50, StringAlignment.Far, 8, false));
      naglowek.NewRow();
      naglowek.Add(PrintFunctions.Text(
        rachunek["RACHUNEK_NAZWISKO"].ToString() + " " + rachunek["RACHUNEK_IMIE"].ToString(), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
      // The due date is DATA plus the Preferencje/TerminPlatnosci day count, which defaults to 0.
      // With a setting of 14, it falls 14 days after the issue date; with no setting, it equals
      // the issue date.
      naglowek.Add(PrintFunctions.DoubleText(
        "Termin płatności", Utils.ToDateString(Utils.ToDate(rachunek["DATA"]).AddDays(Settings.ReadInt("Preferencje", "TerminPlatnosci", 0))), 50, StringAlignment.Far, 8, false));
      naglowek.NewRow();
      naglowek.Add(PrintFunctions.Text(
          rachunek["RACHUNEK_ADRES"].ToString(), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
      naglowek.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
      naglowek.NewRow();
      naglowek.Add(PrintFunctions.Text(
        rachunek["RACHUNEK_KOD_POCZTOWY"].ToString() + " " + rachunek["RACHUNEK_MIEJSCOWOSC"].ToString(), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
      naglowek.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
      naglowek.NewRow();
      // Exactly one identity line is printed: the passport number when RACHUNEK_PASZPORT is
      // non-empty, otherwise PESEL.
      if (Utils.ToString(rachunek["RACHUNEK_PASZPORT"]) != "")
      {
        naglowek.Add(PrintFunctions.DoubleText(
          "Numer paszportu", rachunek["RACHUNEK_PASZPORT"]?.ToString(), 50, StringAlignment.Near, 8, false));
      }
      else
      {
        naglowek.Add(PrintFunctions.DoubleText(
          "PESEL", rachunek["RACHUNEK_PESEL"]?.ToString(), 50, StringAlignment.Near, 8, false));
      }
      naglowek.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
      naglowek.NewRow();
      naglowek.Add(PrintFunctions.DoubleText(
        "NIP", rachunek["RACHUNEK_NIP"]?.ToString(), 50, StringAlignment.Near, 8, false));
      naglowek.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
      // NewRow sits inside the condition, so an empty account number leaves no blank row in the
      // header.
      if (Utils.ToString(rachunek["RACHUNEK_KONTO"]) != "")
      {
        naglowek.NewRow();
        naglowek.Add(PrintFunctions.DoubleText(
          "konto", rachunek["RACHUNEK_KONTO"]?.ToString(), 50, StringAlignment.Near, 8, false));
        naglowek.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
      }
      naglowek.Close();

      // The amounts table uses a 60/40 split between the label and amount columns.
      var tabela = PrintFunctions.Table();
      tabela.NewRow();
      // Only the column headings get PrintFunctions.Fill.
      tabela.Add(PrintFunctions.Text(
        "Składnik", 60, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
      tabela.Add(PrintFunctions.Text(
        "Kwota [zł]", 40, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
      tabela.NewRow();
      tabela.Add(PrintFunctions.Text(
        "Wynagrodzenie brutto", 60, 0.5f, StringAlignment.Near, true, FontStyle.Bold, 8));
      tabela.Add(PrintFunctions.Text(
        Utils.ToCurrencyString(rachunek["BRUTTO"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 8));
      // The social insurance block appears only when Umowa.Zlecenia accepts the row. Labels and
      // amounts are both joined with \r\n, so the fourth line pairs with the fourth line: the
      // total first, then its three parts in the same order as the labels.
      if (Umowa.Zlecenia(rachunek["RACHUNEK_ID_ZATRUDNIENIE"]))
      {
        tabela.NewRow();
        tabela.Add(PrintFunctions.Text(
          "Składki na ubezpieczenie społeczne finansowane ze środków Zleceniobiorcy\r\n" +
          "  emerytalna (9,76%)\r\n" +
          "  rentowa (1,5%)\r\n" +
          "  chorobowa (2,45%)",
          60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
        tabela.Add(PrintFunctions.Text(
          Utils.ToCurrencyString(rachunek["SUMA_UBEZPIECZEN_SPOLECZNYCH"], 2) + "\r\n" +
          Utils.ToCurrencyString(rachunek["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"], 2) + "\r\n" +
          Utils.ToCurrencyString(rachunek["SKLADKA_UBEZPIECZENIA_RENTOWEGO"], 2) + "\r\n" +
          Utils.ToCurrencyString(rachunek["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
      }
      tabela.NewRow();
      tabela.Add(PrintFunctions.Text(
        "Koszty uzyskania przychodu", 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
      tabela.Add(PrintFunctions.Text(
        Utils.ToCurrencyString(rachunek["KOSZT_UZYSKANIA"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
      tabela.NewRow();
      tabela.Add(PrintFunctions.Text(
        "Podstawa opodatkowania [zł]", 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
      tabela.Add(PrintFunctions.Text(
        Utils.ToCurrencyString(rachunek["PODSTAWA_OPODATKOWANIA"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
      tabela.NewRow();
      tabela.Add(PrintFunctions.Text(
        "Podatek dochodowy", 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
      // The case constants are int patterns applied to the boxed column value. A case matches only
      // when the value is an int equal to that constant; otherwise no rate cell is added, and the
      // label row has no amount beside it.
      switch (rachunek["PROG_PODATKOWY"])
      {
        case 0:
        {
          // For bracket 0, the year and month of DATA pick one of three printed rates: the
          // earliest period prints 18%, the middle 17% and the latest 12%. Because the month tests
          // use >=, a DATA in either boundary month already falls into the later period.
          if (Utils.ToDate(rachunek["DATA"]).Year > 2019 || Utils.ToDate(rachunek["DATA"]).Year == 2019 && Utils.ToDate(rachunek["DATA"]).Month >= 10)
          {
            if (Utils.ToDate(rachunek["DATA"]).Year > 2022 || Utils.ToDate(rachunek["DATA"]).Year == 2022 && Utils.ToDate(rachunek["DATA"]).Month >= 7)
            {
              tabela.Add(PrintFunctions.Text(
                "12%", 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            }
            else
            {
              tabela.Add(PrintFunctions.Text(
                "17%", 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            }
          }
          else
          {
            tabela.Add(PrintFunctions.Text(
              "18%", 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
          }

          break;
        }
        case 1:
        {
          tabela.Add(PrintFunctions.Text(
            "32%", 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
          break;
        }
        case 2:
        {
          tabela.Add(PrintFunctions.Text(
            "20%", 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
          break;
        }
      }

      // Both health insurance rows follow the same Umowa.Zlecenia condition as the social
      // insurance block, so they appear only on those rows.
      if (Umowa.Zlecenia(rachunek["RACHUNEK_ID_ZATRUDNIENIE"]))
      {
        tabela.NewRow();
        tabela.Add(PrintFunctions.Text(
          "Składka na ubezpieczenie zdrowotne (9%) [zł]", 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
        tabela.Add(PrintFunctions.Text(
          Utils.ToCurrencyString(rachunek["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
        tabela.NewRow();
        tabela.Add(PrintFunctions.Text(
          "Składka na ubezpieczenie zdrowotne podlegające odliczeniu (7,75%) [zł]", 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
        tabela.Add(PrintFunctions.Text(
          Utils.ToCurrencyString(rachunek["ODLICZENIE_SKLADKI_ZDROWOTNEJ"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
      }
      tabela.NewRow();
      tabela.Add(PrintFunctions.Text(
        "Zaliczka na podatek dochodowy [zł]", 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
      tabela.Add(PrintFunctions.Text(
          Utils.ToCurrencyString(rachunek["ZALICZKA_PODATEK"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
      tabela.NewRow();
      tabela.Add(PrintFunctions.Text(
        "Pobrana zaliczka na podatek dochodowy [zł]", 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
      tabela.Add(PrintFunctions.Text(
          Utils.ToCurrencyString(rachunek["POBRANA_ZALICZKA"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
      // Like the two optional rows after it, this row is printed only for a strictly positive
      // amount. Zero, negative or unconvertible values leave the row out entirely.
      if (Utils.ToDecimal(rachunek["UBEZPIECZENIE"]) > 0)
      {
        tabela.NewRow();
        tabela.Add(PrintFunctions.Text(
          "Składka grupowego ubezpieczenia na życie [zł]", 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
        tabela.Add(PrintFunctions.Text(
          Utils.ToCurrencyString(rachunek["UBEZPIECZENIE"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
      }
      if (Utils.ToDecimal(rachunek["ZAJECIE_KOMORNICZE"]) > 0)
      {
        tabela.NewRow();
        tabela.Add(PrintFunctions.Text(
          "Zajęcie komornicze [zł]", 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
        tabela.Add(PrintFunctions.Text(
          Utils.ToCurrencyString(rachunek["ZAJECIE_KOMORNICZE"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
      }
      // The label comes from the Preferencje/Inne2 setting and falls back to "Inne" when that
      // setting is absent.
      if (Utils.ToDecimal(rachunek["INNE"]) > 0)
      {
        tabela.NewRow();
        tabela.Add(PrintFunctions.Text(
          Settings.ReadString("Preferencje", "Inne2", "Inne") + " [zł]", 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
        tabela.Add(PrintFunctions.Text(
          Utils.ToCurrencyString(rachunek["INNE"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
      }
      // The amount to pay is always the last table row and the only bold amount in it. The same
      // WYPLATA value is repeated in the footer below.
      tabela.NewRow();
      tabela.Add(PrintFunctions.Text(
        "Do wypłaty [zł]", 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
      tabela.Add(PrintFunctions.Text(
        Utils.ToCurrencyString(rachunek["WYPLATA"], 2), 40, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 8));
      tabela.Close();

      // The first footer is a two-column grid: a spacer row, then dotted signature lines, then the
      // two party captions. The captions switch with Umowa.Zlecenia in the same way as the header
      // labels.
      var stopka1 = PrintFunctions.Cross();
      stopka1.NewRow();
      stopka1.Add(PrintFunctions.Space());
      stopka1.Add(PrintFunctions.Space());
      stopka1.NewRow();
      stopka1.Add(PrintFunctions.Text(
        "......................................", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
      stopka1.Add(PrintFunctions.Text(
        "......................................", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
      stopka1.NewRow();
      if (Umowa.Zlecenia(rachunek["RACHUNEK_ID_ZATRUDNIENIE"]))
      {
        stopka1.Add(PrintFunctions.Text(
          "Podpis Zleceniodawcy", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
        stopka1.Add(PrintFunctions.Text(
          "Podpis Zleceniobiorcy", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
      }
      else
      {
        stopka1.Add(PrintFunctions.Text(
          "Podpis Zamawiającego", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
        stopka1.Add(PrintFunctions.Text(
          "Podpis Wykonawcy", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
      }
      stopka1.Close();

      // The second footer uses full-width 100 cells for the amount to pay, once in figures with "
      // zł" and once in words from Utils.ToAmountInWords.
      var stopka2 = PrintFunctions.Cross();
      stopka2.NewRow();
      stopka2.Add(PrintFunctions.DoubleText(
        "Do wypłaty",
        Utils.ToCurrencyString(rachunek["WYPLATA"], 2) + " zł", 100, StringAlignment.Near, 8, false));
      stopka2.NewRow();
      stopka2.Add(PrintFunctions.DoubleText(
        "Słownie złotych",
        Utils.ToAmountInWords(Utils.ToDecimal(rachunek["WYPLATA"]), "PLN", true), 100, StringAlignment.Near, 8, false));

      stopka2.Close();

      // Blocks reach PrintManager only here, after every block has been closed. The
      // amount-in-words footer (stopka2) is placed before the signature footer (stopka1), and each
      // pair of blocks is separated by two spacers.
      PrintManager.Add(naglowek);
      PrintManager.Add(PrintFunctions.Space());
      PrintManager.Add(PrintFunctions.Space());
      PrintManager.Add(tabela);
      PrintManager.Add(PrintFunctions.Space());
      PrintManager.Add(PrintFunctions.Space());
      PrintManager.Add(stopka2);
      PrintManager.Add(PrintFunctions.Space());
      PrintManager.Add(PrintFunctions.Space());
      PrintManager.Add(stopka1);

      // Closes the document opened by BeginDocument; the early returns above happen before that
      // call, so they never leave a document half open.
      EndDocument();
    }
  }
}
