/*
 * Builds printable payslips for one payroll month. CreatePrint reads the year and month from
 * settings and selects the matching payment rows joined with employee names. For each row it
 * stores the row in the shared dane field, then appends three blocks built from it: a header, the
 * itemised table and a footer. The block builders read only dane and settings, so dane must be set
 * before each of them runs. Most table lines appear only when their amount is above zero, and one
 * running counter numbers them. A page break follows every second slip, and a dashed line
 * separates the two slips in between.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;

using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Payslip print module whose builder methods share one piece of state, the current payment
    /// row.
    /// </summary>
    public class WydrukPaskiPlacowe : PrintModule
    {
        /// <summary>
        /// Current payment row, holding the WYPLATA columns plus NAZWISKO and IMIE. CreatePrint
        /// reassigns it for each slip, and Naglowek, Tabela and Stopka take every per-employee
        /// value from it, so calling them before the first assignment would index a null row.
        /// </summary>
        private DataRow dane;

        public WydrukPaskiPlacowe(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
            // Clears the base module's Separate flag at construction, before CreatePrint runs.
            // Page breaks in this print come from the explicit NextPage call every second slip.
            Separate = false;
        }

        /// <summary>
        /// Left empty: the year and month for this print come from the Wyplaty settings read in
        /// CreatePrint.
        /// </summary>
        protected override void CreateParameters()
        {
        }

        /// <summary>
        /// Builds the slip header. An inner table holds three label/value rows (employer, employee,
        /// pay title), with labels in a 20-wide cell and bold values in an 80-wide cell, so each
        /// row spans 100.
        /// </summary>
        private PrintTable Naglowek(PrintManager printManager)
        {
            PrintTable section = PrintFunctions.Cross();
            section.NewRow();
            section.Add(PrintFunctions.Text("Pracodawca: ", 20, 0.15, StringAlignment.Near));
            // Employer line is assembled as "name, code town, address" from the DaneFirmy
            // settings; only the company name is trimmed.
            section.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim() + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", ""), 80, 0.15, StringAlignment.Near, true, FontStyle.Bold));
            section.NewRow();
            section.Add(PrintFunctions.Text("Nazwisko i imię pracownika: ", 20, 0.15, StringAlignment.Near));
            // Employee name is printed surname first. The null-conditional only guards a null
            // object; a DBNull value becomes an empty string through DBNull.ToString.
            section.Add(PrintFunctions.Text(dane["NAZWISKO"]?.ToString() + " " + dane["IMIE"]?.ToString(), 80, 0.15, StringAlignment.Near, true, FontStyle.Bold));
            section.NewRow();
            section.Add(PrintFunctions.Text("Tytuł wypłaty: ", 20, 0.15, StringAlignment.Near));
            // Pay title uses the row's own MIESIAC and ROK, turned into month text by
            // Utils.ToMonthString, rather than the settings used for the query.
            section.Add(PrintFunctions.Text($"Wynagrodzenie za {Utils.ToMonthString(dane["MIESIAC"])} {dane["ROK"]?.ToString()}", 80, 0.15, StringAlignment.Near, true, FontStyle.Bold));
            section.Close();

            // Outer wrapper holds the header as a single cell plus a spacing row after it, and
            // returns both as one block.
            PrintTable table = PrintFunctions.Cross();
            table.NewRow();
            table.Add(section);
            table.NewRow();
            table.Add(PrintFunctions.Space());
            table.Close();

            return table;
        }

        /// <summary>
        /// Builds the itemised body: earnings, deductions, other untaxed items and withholdings
        /// sub-tables, an optional PPK table and the net total, stacked under spaced-out headings
        /// in one outer table. Each item row has three cells 3/78/19 wide: ordinal, label and bold
        /// amount followed by " zł".
        /// </summary>
        private PrintTable Tabela(PrintManager printManager)
        {
            // Running ordinal shared by every sub-table, so numbering continues across sections
            // instead of restarting. For example, base pay plus DODATEK1 and BRUTTO numbers 1, 2,
            // 3, and the first deduction line becomes 4. It is a local, so each slip starts again
            // at 1.
            int iLp = 1;

            //cz. składników wynagrodzenia
            PrintTable skladnikiWynagrodzenia = PrintFunctions.Table();
            // Base pay is the one earnings line added unconditionally, so this sub-table has at
            // least one row even when the amount is zero.
            skladnikiWynagrodzenia.NewRow();
            skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
            skladnikiWynagrodzenia.Add(PrintFunctions.Text("Płaca podstawowa", 78, 0.15, StringAlignment.Near));
            skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["PLACA_PODSTAWOWA"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));

            // The lines below follow one rule: a line is added only when Utils.ToDecimal of its
            // column is above zero. Zero and negative amounts are hidden and do not use up an
            // ordinal.
            if (Utils.ToDecimal(dane["DODATEK1"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                // Labels of the three allowances come from Preferencje settings, with the given
                // text as the default.
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Dodatek1", "Dodatek funkcyjny"), 78, 0.15, StringAlignment.Near));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["DODATEK1"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["DODATEK2"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Dodatek2", "Dodatek stażowy"), 78, 0.15, StringAlignment.Near));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["DODATEK2"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["DODATEK3"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Dodatek3", "Premia uznaniowa"), 78, 0.15, StringAlignment.Near));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["DODATEK3"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            // Overtime line: the amount cell also shows the total overtime time when an attendance
            // record for this contract, year and month is found.
            if (Utils.ToDecimal(dane["NADGODZINY"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text("Wynagrodzenie za pracę w nadgodzinach", 78, 0.15, StringAlignment.Near));

                if (Utils.ToDecimal(dane["NADGODZINY"]) > 0)
                {
                    // Fetches overtime hours and minutes for both the 50% and 100% kinds from the
                    // attendance (OBECNOSC) record matching the row's contract, year and month.
                    DataRow ob = DataBase.TopSelect("NADGODZINY50_G, NADGODZINY50_M, NADGODZINY100_G, NADGODZINY100_M",
                        "OBECNOSC O LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = O.ID_UMOWA) LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = O.ID_MIESIAC)",
                        $"O.ID_UMOWA = {dane["ID_UMOWA"]} AND O.ROK = {dane["ROK"]} AND O.MIESIAC = {dane["MIESIAC"]}");
                    if (ob != null)
                    {
                        // Converts both overtime kinds to one count of minutes by multiplying
                        // hours by 60, adding minutes and summing. Example: 2 h 30 min at 50% and
                        // 1 h 15 min at 100% gives 120+30+60+15 = 225 minutes, which Utils.ToHours
                        // formats for the cell.
                        int ilosc_godzin = Utils.ToInt(ob["NADGODZINY50_G"]) * 60 + Utils.ToInt(ob["NADGODZINY50_M"]) + Utils.ToInt(ob["NADGODZINY100_G"]) * 60 + Utils.ToInt(ob["NADGODZINY100_M"]);

                        // Amount cell reads "(<time>) <amount> zł", so the row keeps three cells
                        // like the others.
                        skladnikiWynagrodzenia.Add(PrintFunctions.Text($"({Utils.ToHours(ilosc_godzin)}) {Utils.ToCurrencyString(dane["NADGODZINY"])} zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
                    }
                    else
                        skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["NADGODZINY"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
                }
                else
                {
                    skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["NADGODZINY"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
                }
            }

            if (Utils.ToDecimal(dane["NOCKI"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text("Dodatek za pracę w porze nocnej", 78, 0.15, StringAlignment.Near));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["NOCKI"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["URLOP"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                // Vacation-pay label embeds the number of vacation days read from OBECNOSC for
                // this contract and ID_MIESIAC, giving a label ending in "(<days> dni)". This
                // lookup runs only when URLOP is above zero.
                skladnikiWynagrodzenia.Add(PrintFunctions.Text("Wynagrodzenie za czas urlopu wypoczynkowego (" + DataBase.SimpleSelect("URLOP_WYPOCZYNKOWY", "OBECNOSC",
                    "ID_UMOWA = " + dane["ID_UMOWA"]?.ToString() + " AND ID_MIESIAC = " + dane["ID_MIESIAC"]?.ToString()) + " dni)", 78, 0.15, StringAlignment.Near));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["URLOP"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["EKWIWALENT_URLOPOWY"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text("Ekwiwalent urlopowy", 78, 0.15, StringAlignment.Near));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["EKWIWALENT_URLOPOWY"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text("Wynagrodzenie za okres niezdolności do pracy", 78, 0.15, StringAlignment.Near));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["ZASILEK"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text("Zasiłek (chorobowy, opiekuńczy, macierzyński, świadczenie rehabilitacyjne)", 78, 0.15, StringAlignment.Near));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["ZASILEK"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["SWIADCZENIE_PODLEGAJACE_ZUS"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                // Labels for the two "other benefits" lines can be set in Preferencje, like the
                // allowances.
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "SwiadczeniaPodlegajaceZUS", "Inne świadczenia podlegające ZUS, ale niepodl. PDOF"), 78, 0.15, StringAlignment.Near));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["SWIADCZENIE_PODLEGAJACE_ZUS"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["SWIADCZENIE_PODLEGAJACE_PDOF"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "SwiadczeniaPodlegajacePDOF", "Inne świadczenia podlegające PDOF, niepodl. ZUS"), 78, 0.15, StringAlignment.Near));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["SWIADCZENIE_PODLEGAJACE_PDOF"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            // Gross total closes the earnings section. It is read from the row's BRUTTO column,
            // not summed from the lines above.
            if (Utils.ToDecimal(dane["BRUTTO"]) > 0)
            {
                skladnikiWynagrodzenia.NewRow();
                skladnikiWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text("Ogółem, wynagrodzenie brutto", 78, 0.15, StringAlignment.Near));
                skladnikiWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["BRUTTO"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }
            // Each sub-table is closed once its rows are added, and only then nested in the outer
            // table below.
            skladnikiWynagrodzenia.Close();

            //cz. obciążenia wynagrodzenia
            PrintTable obciazenieWynagrodzenia = PrintFunctions.Table();

            // Deductions section: contribution bases, social insurance contributions and their
            // sum, health contribution lines, deductible costs, the tax reduction and the tax
            // advance. Every line uses the above-zero rule and continues the ordinal.
            if (Utils.ToDecimal(dane["PODSTAWA_NALICZANIA_SPOLECZNEGO"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Podstawa wymiaru składek na ubezpieczenia społeczne", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["PODSTAWA_NALICZANIA_SPOLECZNEGO"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                // Percentages in these labels are fixed text; the amounts beside them come
                // straight from the row and are not computed here.
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Ubezpieczenie emerytalne (9,76%)", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Ubezpieczenie rentowe (1,5%)", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Ubezpieczenie chorobowe (2,45%)", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["SUMA_UBEZPIECZEN_SPOLECZNYCH"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Suma składek na ubezpieczenia społeczne do pobrania", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["SUMA_UBEZPIECZEN_SPOLECZNYCH"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["PODSTAWA_NALICZANIA_ZDROWOTNEGO"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Podstawa wymiaru składki na ubezpieczenie zdrowotne", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["PODSTAWA_NALICZANIA_ZDROWOTNEGO"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            // Second line keyed on the same health base. Instead of a stored column, it prints the
            // base times 0.09, matching its 9% label. Example: a base of 4000.00 prints 360.00 zł.
            // This line and the one above always appear or vanish together.
            if (Utils.ToDecimal(dane["PODSTAWA_NALICZANIA_ZDROWOTNEGO"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Składka zdrowotna wyliczona (9%)", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(Utils.ToDecimal(dane["PODSTAWA_NALICZANIA_ZDROWOTNEGO"]) * (decimal)0.09) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                // The stored health contribution is printed separately from the computed one
                // above, so the two amounts can differ on the slip.
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Składka zdrowotna pobrania *)", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["ODLICZENIE_SKLADKI_ZDROWOTNEJ"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Składka zdrowotna do odliczenia od podatku (7,75%) *)", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["ODLICZENIE_SKLADKI_ZDROWOTNEJ"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["KOSZT_UZYSKANIA"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Koszty uzyskania przychodów", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["KOSZT_UZYSKANIA"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["KWOTA_ZMNIEJSZAJACA_ZALICZKE"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Kwota zmniejszająca zaliczkę", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["KWOTA_ZMNIEJSZAJACA_ZALICZKE"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["PODSTAWA_OPODATKOWANIA"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Podstawa naliczenia zaliczki na podatek dochodowy", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["PODSTAWA_OPODATKOWANIA"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["ZALICZKA_PODATEK"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Zaliczka na podatek dochodowy", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["ZALICZKA_PODATEK"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            // The computed advance (ZALICZKA_PODATEK) and the advance withheld (POBRANA_ZALICZKA)
            // each get their own numbered line when above zero.
            if (Utils.ToDecimal(dane["POBRANA_ZALICZKA"]) > 0)
            {
                obciazenieWynagrodzenia.NewRow();
                obciazenieWynagrodzenia.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text("Pobrana zaliczka na podatek dochodowy", 78, 0.15, StringAlignment.Near));
                obciazenieWynagrodzenia.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["POBRANA_ZALICZKA"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }
            obciazenieWynagrodzenia.Close();

            //cz. inne nie podlegajace obc. skl-podat.
            PrintTable innyNiePodlegajacyObc = PrintFunctions.Table();

            // Items not subject to contributions or tax. Both labels come from Preferencje
            // settings, with defaults.
            if (Utils.ToDecimal(dane["DODATEK"]) > 0)
            {
                innyNiePodlegajacyObc.NewRow();
                innyNiePodlegajacyObc.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                innyNiePodlegajacyObc.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "InneObciazenia1", "Dodatki"), 78, 0.15, StringAlignment.Near));
                innyNiePodlegajacyObc.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["DODATEK"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["INNE_SWIADCZENIA"]) > 0)
            {
                innyNiePodlegajacyObc.NewRow();
                innyNiePodlegajacyObc.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                innyNiePodlegajacyObc.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "InneObciazenia2", "Inne świadczenia"), 78, 0.15, StringAlignment.Near));
                innyNiePodlegajacyObc.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["INNE_SWIADCZENIA"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }
            innyNiePodlegajacyObc.Close();

            //cz. potracenia i dodatki
            PrintTable inneCzPCP = PrintFunctions.Table();

            // Withholdings section: bailiff seizure, travel refund, group life insurance and
            // other. The last two labels can be set in Preferencje.
            if (Utils.ToDecimal(dane["ZAJECIE_KOMORNICZE"]) > 0)
            {
                inneCzPCP.NewRow();
                inneCzPCP.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                inneCzPCP.Add(PrintFunctions.Text("Zajęcie komornicze", 78, 0.15, StringAlignment.Near));
                inneCzPCP.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["ZAJECIE_KOMORNICZE"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["ZWROT_DELEGACJI"]) > 0)
            {
                inneCzPCP.NewRow();
                inneCzPCP.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                inneCzPCP.Add(PrintFunctions.Text("Zwrot kosztów delegacji", 78, 0.15, StringAlignment.Near));
                inneCzPCP.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["ZWROT_DELEGACJI"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["UBEZPIECZENIE"]) > 0)
            {
                inneCzPCP.NewRow();
                inneCzPCP.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                inneCzPCP.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Inne1", "Składka grupowego ubezpieczenia na życie"), 78, 0.15, StringAlignment.Near));
                inneCzPCP.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["UBEZPIECZENIE"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }

            if (Utils.ToDecimal(dane["INNE"]) > 0)
            {
                inneCzPCP.NewRow();
                inneCzPCP.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                inneCzPCP.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Inne2", "Inne"), 78, 0.15, StringAlignment.Near));
                inneCzPCP.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["INNE"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            }
            // This sub-table may end up with no rows; the row-count check further down decides
            // whether it is shown.
            inneCzPCP.Close();

            //ogółem
            PrintTable ogolem = PrintFunctions.Table();
            ogolem.NewRow();
            // Net pay row has an 81-wide label plus the 19-wide amount, so the amount column lines
            // up with the 3+78 label cells of the item rows above.
            ogolem.Add(PrintFunctions.Text("D O    W Y P Ł A T Y", 81, 0.15, StringAlignment.Near, true, FontStyle.Bold), PrintFunctions.Fill);
            ogolem.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["WYPLATA"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
            ogolem.Close();

            // Outer table stacks headings and sub-tables in a fixed order: earnings, deductions,
            // the optional other and withholdings sections, the optional PPK block, and finally
            // net pay.
            PrintTable oTabela = PrintFunctions.Table();
            oTabela.NewRow();
            oTabela.Add(PrintFunctions.Text("S K Ł A D N I K I    W Y N A G R O D Z E N I A",
                100, 0.15, StringAlignment.Center, true, FontStyle.Bold), PrintFunctions.Fill);
            oTabela.NewRow();
            // Earnings and deductions are added with their headings even when a section has no
            // lines; only the two sections below are guarded by their row count.
            oTabela.Add(skladnikiWynagrodzenia);
            oTabela.NewRow();
            oTabela.Add(PrintFunctions.Text("O D L I C Z E N I A",
                100, 0.15, StringAlignment.Center, true, FontStyle.Bold), PrintFunctions.Fill);
            oTabela.NewRow();
            oTabela.Add(obciazenieWynagrodzenia);

            // The section for items not subject to contributions or tax, with its heading, is
            // printed only when at least one of its lines was added.
            if (innyNiePodlegajacyObc.Rows.Count > 0)
            {
                oTabela.NewRow();
                oTabela.Add(PrintFunctions.Text("I N N E    N I E P O D L E G A J Ą C E    O B C I Ą Ż E N I O M    S K Ł A D K O W O - P O D A T K O W Y M",
                    100, 0.15, StringAlignment.Center, true, FontStyle.Bold), PrintFunctions.Fill);
                oTabela.NewRow();
                oTabela.Add(innyNiePodlegajacyObc);
            }

            if (inneCzPCP.Rows.Count > 0)
            {
                oTabela.NewRow();
                oTabela.Add(PrintFunctions.Text("P O T R Ą C E N I A",
                    100, 0.15, StringAlignment.Center, true, FontStyle.Bold), PrintFunctions.Fill);
                oTabela.NewRow();
                oTabela.Add(inneCzPCP);
            }

            // PPK block appears only when the OdliczajPPK preference is on and the row's JEST_PPK
            // flag is true. Unlike the other lines, its employer and employee amounts print even
            // when zero, and they take the next two ordinals.
            if (Settings.ReadBool("Preferencje", "OdliczajPPK") && Utils.ToBool(dane["JEST_PPK"]))
            {
                PrintTable tPPK = PrintFunctions.Table();
                tPPK.NewRow();
                tPPK.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                tPPK.Add(PrintFunctions.Text("Pracodawca", 78, 0.15, StringAlignment.Near));
                tPPK.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["PPK_PRACODAWCA"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
                tPPK.NewRow();
                tPPK.Add(PrintFunctions.Text($"{iLp++}.", 3, 0.15, StringAlignment.Far));
                tPPK.Add(PrintFunctions.Text("Pracownik", 78, 0.15, StringAlignment.Near));
                tPPK.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["PPK_PRACOWNIK"]) + " zł", 19, 0.15, StringAlignment.Far, true, FontStyle.Bold));
                tPPK.Close();

                oTabela.NewRow();
                oTabela.Add(PrintFunctions.Text("P R A C O W N I C Z E    P L A N Y    K A P I T A Ł O W E",
                    100, 0.15, StringAlignment.Center, true, FontStyle.Bold), PrintFunctions.Fill);
                oTabela.NewRow();
                oTabela.Add(tPPK);
            }
            // Net pay row is added after all optional sections, so each slip's table ends with the
            // amount to pay out.
            oTabela.NewRow();
            oTabela.Add(ogolem);
            oTabela.NewRow();
            // Trailing spacer row is drawn without borders, leaving a gap under the table.
            oTabela.Add(PrintFunctions.Space(), PrintCellBorders.None);
            oTabela.Close();

            return oTabela;
        }

        /// <summary>
        /// Builds the footer: net pay in words, the payment form, a spacer, and a signature grid at
        /// the bottom.
        /// </summary>
        private PrintTable Stopka(PrintManager printManager)
        {
            PrintTable t1 = PrintFunctions.Cross();
            t1.NewRow();
            // Signature grid uses 40/20/40 columns. Each label row leaves the date and signature
            // cells blank, and the caption row under it puts "data" and "podpis" beneath those
            // blanks. The pattern repeats for the preparer and for the employee's receipt.
            t1.Add(PrintFunctions.Text("Sporządził: ", 40, 0.3, StringAlignment.Near));
            t1.Add(PrintFunctions.Text(" ", 20, 0.3, StringAlignment.Near));
            t1.Add(PrintFunctions.Text(" ", 40, 0.3, StringAlignment.Near));
            t1.NewRow();
            t1.Add(PrintFunctions.Text("", 40, 0.3, StringAlignment.Center));
            t1.Add(PrintFunctions.Text("data", 20, 0.3, StringAlignment.Center));
            t1.Add(PrintFunctions.Text("podpis", 40, 0.3, StringAlignment.Center));
            t1.NewRow();
            t1.Add(PrintFunctions.Text("Kwituję odbiór wynagrodzenia: ", 40, 0.3, StringAlignment.Near));
            t1.Add(PrintFunctions.Text(" ", 20, 0.3, StringAlignment.Near));
            t1.Add(PrintFunctions.Text(" ", 40, 0.3, StringAlignment.Near));
            t1.NewRow();
            t1.Add(PrintFunctions.Text("", 40, 0.3, StringAlignment.Center));
            t1.Add(PrintFunctions.Text("data", 20, 0.3, StringAlignment.Center));
            t1.Add(PrintFunctions.Text("podpis", 40, 0.3, StringAlignment.Center));
            t1.Close();

            PrintTable t2 = PrintFunctions.Cross();
            t2.NewRow();
            // Net pay from WYPLATA, the same column as the total in Tabela, is written out in
            // words by Utils.ToAmountInWords with currency PLN.
            t2.Add(PrintFunctions.DoubleText("Słownie do wypłaty: ", Utils.ToAmountInWords(Utils.ToDecimal(dane["WYPLATA"]), "PLN"), 100, StringAlignment.Near));
            t2.NewRow();
            // Payment form name is looked up from the row's ID_PLATNOSC through
            // FormaPlatnosciWynagrodzenia.Nazwa.
            t2.Add(PrintFunctions.DoubleText("Forma płatności wynagrodzenia: ", FormaPlatnosciWynagrodzenia.Nazwa(Utils.ToInt(dane["ID_PLATNOSC"])), 100, StringAlignment.Near));
            t2.NewRow();
            t2.Add(PrintFunctions.Space());
            t2.NewRow();
            // Signature grid is nested as the footer's last row, below the spacer.
            t2.Add(t1);
            t2.Close();

            return t2;
        }

        /// <summary>
        /// Builds the whole document between BeginDocument and EndDocument, one slip per selected
        /// payment.
        /// </summary>
        public override void CreatePrint()
        {
            BeginDocument();

            // Font scale is set before any content is added, so every slip uses the normal scale.
            PrintFunctions.SetFontScale(FontScale.Normal);

            // Year and month for the query and the title come from the Wyplaty settings, so the
            // print follows the payroll period chosen there.
            int iRok = Settings.ReadInt("Wyplaty", "Rok");
            int iMiesiac = Settings.ReadInt("Wyplaty", "Miesiac");

            // When the license covers several databases, the title also carries the company name,
            // which tells prints of different companies apart.
            if (License.IsMultiDataBase)
                Title = $"Paski płacowe - {iRok} - {Utils.ToMonthString(iMiesiac)} - {Settings.ReadString("DaneFirmy", "NazwaFirmy")}";
            else
                Title = $"Paski płacowe - {iRok} - {Utils.ToMonthString(iMiesiac)}";

            // Uses the passed rows only when more than one was given; otherwise it falls back to
            // VisibleRows. Example: passing a single row prints every visible row, not just that
            // one.
            Collection<DataRow> dataRows = DataRows.Count > 1 ? DataRows : VisibleRows;
            // The filter always limits the query to the period. When there are rows to use,
            // DataFunctions.In narrows it further to their payment ids; a null or empty collection
            // leaves only the period filter, so every payment of the month is printed.
            string sFilter = $"W.ROK = {iRok} AND W.MIESIAC = {iMiesiac}";
            if (dataRows != null && dataRows.Count > 0)
                sFilter += " AND " + DataFunctions.In("W.ID_WYPLATA", dataRows);

            // Joins employee names onto each payment row and orders slips by the surname and first
            // name joined with a space.
            DataTable tabela = DataBase.Select("W.*, P.NAZWISKO, P.IMIE",
                "WYPLATA W LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = W.ID_PRACOWNIK", sFilter,
                "P.NAZWISKO & ' ' & P.IMIE");
            for (int i = 0; i < tabela.Rows.Count; i++)
            {
                // The shared row is assigned before the three builders run, since each of them
                // reads it.
                dane = tabela.Rows[i];
                PrintManager.Add(Naglowek(PrintManager));
                PrintManager.Add(Tabela(PrintManager));
                PrintManager.Add(Stopka(PrintManager));

                // Two slips per page: after the second slip of a pair (odd i) the page is
                // advanced. After the first, a spacer, a dashed line and another spacer separate
                // it from the next. Example: i=0 gets the line, i=1 ends page one, i=2 gets the
                // line again; with an odd total, the last slip is followed by the dashed line.
                if (i % 2 == 1 && i > 0)
                    PrintManager.NextPage();
                else
                {
                    PrintManager.Add(PrintFunctions.Space());
                    PrintManager.Add(PrintFunctions.Text("------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------", 0, 0, StringAlignment.Center, false));
                    PrintManager.Add(PrintFunctions.Space());
                }
            }

            // Ends the document after the loop; with no matching payments the document is begun
            // and ended with no slips.
            EndDocument();
        }
    }
}
