/*
 * Builds a monthly sugar-fee summary for a chosen year and month. CreatePrint loads each
 * sales-document line whose catalogue card is flagged for the fee and sorts its volume into five
 * groups, adding to local decimal totals in one pass over the query result. It then prints one
 * table row per group under a title and a company header. A single line can feed several rows,
 * because the caffeine, juice and isotonic checks are separate ifs that run after the sugar
 * branch.
 */
using System;
using System.Data;
using System.Collections.ObjectModel;
using System.Drawing;

using Galnevex.Library;

namespace TalroVia.Faktura
{
   public class WydrukOplataCukrowa : PrintModule
   {
      public WydrukOplataCukrowa(PrintManager printManager, Collection<DataRow> dataRows)
         : base(printManager, dataRows)
      {
      }

      protected override void CreateParameters()
      {
         SaveParameters = true;

         // Both parameters are read back by the 'WydrukOplataCukrowa' group with the 'Rok' and
         // 'Miesiac' keys, and CreatePrint uses the same pairs in the query and the title, so
         // renaming a key here means changing every GetParameter call below.
         AddParameter("Rok", "WydrukOplataCukrowa", "Rok", new Years("DATA_SPRZEDAZY", "NAGLOWEK"), null, true);
         AddParameter("Miesiąc", "WydrukOplataCukrowa", "Miesiac", new Months(), null, true);
      }

      public override void CreatePrint()
      {
         BeginDocument();

         // Running totals, one set per table row: volume, excess, the fixed and variable fee parts
         // and the sum, though not every group fills all of them.
         decimal MlCukru5 = 0, OplataCukru5 = 0, SumaCukru5 = 0;
         decimal MlCukruPowyzej5 = 0, NadwyzkaCukru = 0, OplataStalaCukru = 0, OplataZmiennaCukru = 0, SumaCukruPowyzej5 = 0;
         decimal MlKofeina = 0, OplataKofeina = 0, SumaKofeina = 0;
         decimal MlSok = 0, NadwyzkaSok = 0, OplataZmiennaSok = 0, SumaSok = 0;
         decimal MlIzotoniczne = 0, NadwyzkaIzotoniczne = 0, OplataZmiennaIzotoniczne = 0, SumaIzotoniczne = 0;

         // Left joins pull each line's quantity plus every catalogue column. The month and year
         // filter uses the invoice issue date and only the document types listed by
         // Dokument.DokumentySprzedazy; the parameters go in through AsInt, so only digits enter
         // the filter text there.
         foreach (DataRow item in DataBase.Select("P.ID_POZYCJA, P.ILOSC, K.*", "(POZYCJA P LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA) LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK",
            "K.JEST_OPLATA_CUKROWA = TRUE AND YEAR(N.DATA_WYSTAWIENIA) = " + GetParameter("WydrukOplataCukrowa", "Rok").AsInt + " AND MONTH(N.DATA_WYSTAWIENIA) = " + GetParameter("WydrukOplataCukrowa", "Miesiac").AsInt + " AND N.ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ")", "", "", 0, 0).Rows)
         {
            // Quantity times unit volume times 1000 gives the figure printed in the millilitre
            // column; for example, 12 units of 0.5 give 6000.
            decimal IloscLitrow = Utils.ToDecimal(item["ILOSC"]) * Utils.ToDecimal(item["OBJETOSC_JM"]) * 1000;
            // The excess over 5 per 100 ml, times the volume, is negative when sugar is under 5;
            // sugar 8 with 6000 gives 18000. Only the over-5 branch adds it unclamped, and the
            // juice and isotonic rows clamp it at zero.
            decimal Nadwyzka = (Utils.ToDecimal(item["ILOSC_CUKRU_100ML"]) - 5) * IloscLitrow;
            decimal Oplata;
            // A sweetener flag sends the line here whatever its sugar content, so it never reaches
            // the over-5 branch; a line with zero sugar and no sweetener matches neither branch
            // and can only add to the later rows.
            if ((Utils.ToDecimal(item["ILOSC_CUKRU_100ML"]) > 0 && Utils.ToDecimal(item["ILOSC_CUKRU_100ML"]) <= 5) || Utils.ToBool(item["JEST_SLODZIK"]))
            {
               // Juices and isotonic drinks are left to their own rows below and are not counted
               // in this group.
               if (!Utils.ToBool(item["JEST_SOK_20PROC"]) && !Utils.ToBool(item["JEST_ELEKTROLIT"]))
               {
                  Oplata = 0.50m;
                  MlCukru5 += IloscLitrow;
                  // The fixed part is 0.05 per 100 of volume: 6000 gives 3.00, the same as the
                  // 0.50 rate times 12 × 0.5 that is added to the sum.
                  OplataCukru5 += 0.05m * IloscLitrow / 100;
                  SumaCukru5 += Oplata * Utils.ToDecimal(item["ILOSC"]) * Utils.ToDecimal(item["OBJETOSC_JM"]);
               }
            }
            else
            if (Utils.ToDecimal(item["ILOSC_CUKRU_100ML"]) > 5 && !Utils.ToBool(item["JEST_SOK_20PROC"]) && !Utils.ToBool(item["JEST_ELEKTROLIT"]))
            {
               // The rate is 0.50 plus 0.05 per started gram of excess, capped at 1.20. Sugar 8.2
               // gives ceil(3.2)=4 and a rate of 0.70; any sugar above 18 reaches the cap.
               Oplata = 0.50m + Math.Ceiling(Utils.ToDecimal(item["ILOSC_CUKRU_100ML"]) - 5) * 0.05m;
               if (Oplata > 1.20m)
               {
                  Oplata = 1.20m;
               }
               MlCukruPowyzej5 += IloscLitrow;
               NadwyzkaCukru += Nadwyzka;
               OplataStalaCukru += 0.05m * IloscLitrow / 100;
               // 0.05 times the exact excess is rounded up to a whole unit and divided by 1000, so
               // 18000 gives 900 and 0.90. These two columns use the exact excess with no cap,
               // while the sum uses the rounded, capped rate. For sugar 8.2 on 6000 the columns
               // give 3.00 + 0.96, but the sum gets 0.70 × 6 = 4.20.
               OplataZmiennaCukru += Math.Ceiling(0.05m * Nadwyzka) / 1000;
               SumaCukruPowyzej5 += Oplata * Utils.ToDecimal(item["ILOSC"]) * Utils.ToDecimal(item["OBJETOSC_JM"]);
            }
            // This check is independent of the sugar branches, so a caffeinated drink is also
            // counted in its sugar row. The fee is a flat 0.10 per unit of volume: 6000 gives 0.60
            // in both the fee and the sum.
            if (Utils.ToBool(item["JEST_KOFEINA"]))
            {
               Oplata = 0.10m;
               if (Oplata > 1.20m)
               {
                  Oplata = 1.20m;
               }
               MlKofeina += IloscLitrow;
               OplataKofeina += IloscLitrow * 0.1m / 1000;
               SumaKofeina += Oplata * Utils.ToDecimal(item["ILOSC"]) * Utils.ToDecimal(item["OBJETOSC_JM"]);
            }
            if (Utils.ToBool(item["JEST_SOK_20PROC"]))
            {
               // There is no fixed part here, only the rounded-up excess times 0.05. When sugar is
               // 5 or less the excess is clamped at zero, so the result is zero.
               Oplata = Math.Max(0m, Math.Ceiling(Utils.ToDecimal(item["ILOSC_CUKRU_100ML"]) - 5)) * 0.05m;
               if (Oplata > 1.20m)
               {
                  Oplata = 1.20m;
               }
               MlSok += IloscLitrow;
               // Only positive excess is added, so a low-sugar juice adds volume but no excess and
               // no variable fee.
               NadwyzkaSok += Math.Max(0m, Nadwyzka);
               OplataZmiennaSok += Math.Ceiling(0.05m * Math.Max(0m, Nadwyzka)) / 1000;
               SumaSok += Oplata * Utils.ToDecimal(item["ILOSC"]) * Utils.ToDecimal(item["OBJETOSC_JM"]);
            }
            if (Utils.ToBool(item["JEST_ELEKTROLIT"]))
            {
               // Isotonic drinks use the same rounded-excess rate and zero clamp as juices; a line
               // flagged as both is counted in both rows.
               Oplata = Math.Max(0m, Math.Ceiling(Utils.ToDecimal(item["ILOSC_CUKRU_100ML"]) - 5)) * 0.05m;
               if (Oplata > 1.20m)
               {
                  Oplata = 1.20m;
               }
               MlIzotoniczne += IloscLitrow;
               NadwyzkaIzotoniczne += Math.Max(0m, Nadwyzka);
               OplataZmiennaIzotoniczne += Math.Ceiling(0.05m * Math.Max(0m, Nadwyzka)) / 1000;
               SumaIzotoniczne += Oplata * Utils.ToDecimal(item["ILOSC"]) * Utils.ToDecimal(item["OBJETOSC_JM"]);
            }
         }

         // The header has seven columns, matching the seven cells of each data row; a '-' marks a
         // column that does not apply to that group.
         PrintTable Table = PrintFunctions.Table();
         Table.NewRow();
         Table.Add(PrintFunctions.HeaderSmall("Opis", 34), PrintFunctions.Fill);
         Table.Add(PrintFunctions.HeaderSmall("Liczba mililitrów [ml]", 10), PrintFunctions.Fill);
         Table.Add(PrintFunctions.HeaderSmall("Nadwyżka powyżej 5g cukru w 100ml [mg]", 10), PrintFunctions.Fill);
         Table.Add(PrintFunctions.HeaderSmall("Opłata wg art.12f ust.1 pkt.1 [zł]", 10), PrintFunctions.Fill);
         Table.Add(PrintFunctions.HeaderSmall("Opłata wg art.12f ust.1 pkt.2 [zł]", 10), PrintFunctions.Fill);
         Table.Add(PrintFunctions.HeaderSmall("Opłata wg art.12f ust.3 [zł]", 10), PrintFunctions.Fill);
         Table.Add(PrintFunctions.HeaderSmall("Suma\r\nopłat [zł]", 10), PrintFunctions.Fill);
         Table.NewRow();
         Table.Add(PrintFunctions.Text("Napoje o zawartości cukrów 5g lub mniej w 100ml lub zawierające słodzik", 34, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
         // Every figure, the volumes and excess included, is formatted by ToCurrencyString with
         // two decimals.
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(MlCukru5, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text("-", 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(OplataCukru5, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text("-", 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text("-", 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(SumaCukru5, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.NewRow();
         Table.Add(PrintFunctions.Text("Napoje o zawartości cukrów powyżej 5g w 100ml", 34, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(MlCukruPowyzej5, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(NadwyzkaCukru, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(OplataStalaCukru, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(OplataZmiennaCukru, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text("-", 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(SumaCukruPowyzej5, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.NewRow();
         Table.Add(PrintFunctions.Text("Napoje z dodatkiem kofeiny lub tauryny", 34, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(MlKofeina, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text("-", 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text("-", 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text("-", 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(OplataKofeina, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(SumaKofeina, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.NewRow();
         Table.Add(PrintFunctions.Text("Napoje zawierające co najmniej 20% soku", 34, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(MlSok, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(NadwyzkaSok, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text("-", 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(OplataZmiennaSok, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text("-", 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(SumaSok, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.NewRow();
         Table.Add(PrintFunctions.Text("Napoje izotoniczne", 34, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(MlIzotoniczne, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(NadwyzkaIzotoniczne, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text("-", 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(OplataZmiennaIzotoniczne, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text("-", 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Add(PrintFunctions.Text(Utils.ToCurrencyString(SumaIzotoniczne, 2), 11, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
         Table.Close();

         // The title and the large heading both repeat the chosen month name and year. The
         // heading, the company line and a space are added ahead of the table, which was built
         // first but is added last.
         Title = "Zestawienie opłaty cukrowej za " + Utils.ToMonthString(GetParameter("WydrukOplataCukrowa", "Miesiac").AsInt) + " " + GetParameter("WydrukOplataCukrowa", "Rok").AsInt;
         PrintManager.Add(PrintFunctions.HeaderLarge("Zestawienie opłaty cukrowej\r\nZa " + Utils.ToMonthString(GetParameter("WydrukOplataCukrowa", "Miesiac").AsInt) + " " + GetParameter("WydrukOplataCukrowa", "Rok").AsInt + " roku", 100));
         // The company line joins the DaneFirmy settings; a missing key reads as an empty string
         // and leaves a bare comma.
         PrintManager.Add(PrintFunctions.HeaderSmall(Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 100));
         PrintManager.Add(PrintFunctions.Space());
         PrintManager.Add(Table);

         EndDocument();
      }
   }
}
