/*
 * Builds a printable individual pay sheet for one payout record. CreatePrint loads the payout row,
 * with the employee's name and employment id, into the dane field and sets the document title. It
 * then adds three blocks in order: header, amounts table and footer, all between BeginDocument and
 * EndDocument. Naglowek, Tabela and Stopka all read dane, so they work only after CreatePrint has
 * filled it. Each block asks Umowa.OsobaWspolpracujaca about the row's employment id and changes
 * its layout for a cooperating person: an extra title line, employer contributions instead of tax
 * deductions, no PPK section and no footnote.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Text;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Print module for a single payout; the record is chosen by the base module's Id, and the
    /// layout is built in code, with some labels taken from Settings.
    /// </summary>
    public class WydrukIndywidualnaListaPlac : PrintModule
    {
        /// <summary>
        /// Payout row shared by all three block builders. It is null until CreatePrint runs its
        /// query, so calling Naglowek, Tabela or Stopka earlier would fail. The DataRow indexer
        /// throws for a column name not in the query result, so every column read here must come
        /// from WYPLATA (W.*) or be one of the three joined columns selected in CreatePrint.
        /// </summary>
        private DataRow dane;

        /// <summary>
        /// Stores nothing itself and hands both arguments to the base. CreatePrint later reads its
        /// row through Id, not from dataRows directly.
        /// </summary>
        public WydrukIndywidualnaListaPlac(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        /// <summary>
        /// Defines no print parameters of its own.
        /// </summary>
        protected override void CreateParameters()
        {
            // Only switches on the base module's SaveParameters flag; no other parameter is set up
            // here.
            this.SaveParameters = true;
        }

        /// <summary>
        /// Builds the top of the page from three parts. On the left is the employer block from the
        /// DaneFirmy settings; on the right is the sheet title with the payout date; below them is
        /// a bordered table with the employee's name and the pay period. All are stacked in one
        /// Cross table with spacing rows. It reads dane, so it must run after CreatePrint has
        /// loaded the row.
        /// </summary>
        private PrintTable Naglowek()
        {
            // Each setting is read with an empty default, so a missing company setting prints an
            // empty line instead of failing; the layout keeps its six rows either way.
            PrintTable kadry = this.PrintFunctions.Cross();
            kadry.NewRow();
            kadry.Add(PrintFunctions.Text("Pracodawca:", 50, 0, StringAlignment.Near, size: 8));
            kadry.NewRow();
            // Only the company name is trimmed; the address and the other fields are printed
            // exactly as stored.
            kadry.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim(), 50, 0, font: FontStyle.Bold, size: 8));
            kadry.NewRow();
            kadry.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Adres", ""), 50, 0, font: FontStyle.Bold, size: 8));
            kadry.NewRow();
            // Postal code and town are joined with one space, so with both settings empty a lone
            // space is printed.
            kadry.Add(PrintFunctions.Text($"{Settings.ReadString("DaneFirmy", "Kod", "")} {Settings.ReadString("DaneFirmy", "Miejscowosc", "")}", 50, 0, font: FontStyle.Bold, size: 8));
            kadry.NewRow();
            // NIP label and value go in one DoubleText cell, so the label is not repeated in the
            // settings value.
            kadry.Add(PrintFunctions.DoubleText("NIP: ", Settings.ReadString("DaneFirmy", "NIP", ""), 50, StringAlignment.Near, 8, false));
            kadry.NewRow();
            kadry.Add(PrintFunctions.Space());
            kadry.Close();

            // Right-hand block, aligned Far so it sits against the right edge opposite the
            // employer block.
            PrintTable prawo = this.PrintFunctions.Cross();
            string tresc = "INDYWIDUALNA LISTA PŁAC";
            // For a cooperating person the title grows by two more lines through embedded CRLF
            // breaks, giving a three-line title in the same cell.
            if(Umowa.OsobaWspolpracujaca(dane["ID_ZATRUDNIENIE"]))
            {
                tresc += "\r\nPRACOWNIKA POSIADAJĄCEGO\r\nSTATUS OSOBY WSPÓŁPRACUJĄCEJ";
            }
            prawo.NewRow();
            prawo.Add(PrintFunctions.Text($"{tresc}", 50, 0, StringAlignment.Far, false, size: 12, font: FontStyle.Bold));
            prawo.NewRow();
            // Payout date comes from the row's DATA column, formatted by Utils.ToDateString.
            prawo.Add(PrintFunctions.DoubleText("Z dnia: ", Utils.ToDateString(dane["DATA"]), 50, StringAlignment.Far, 8, false));
            prawo.Close();

            // One row with two cells places the employer block and the title block side by side.
            PrintTable table = this.PrintFunctions.Cross();
            table.NewRow();
            table.Add(kadry);
            table.Add(prawo);
            table.Close();

            // Table, not Cross, is used here, so this part is drawn as a table with label and
            // value cells.
            PrintTable tabela = this.PrintFunctions.Table();
            tabela.NewRow();
            tabela.Add(PrintFunctions.Text($"Nazwisko i imię pracownika: ", 50, 0.15f, StringAlignment.Near, true, size: 8));
            tabela.Add(PrintFunctions.Text($"{dane["NAZWISKO"]} {dane["IMIE"]}", 50, 0.15f, StringAlignment.Near, size: 8, font: FontStyle.Bold));
            tabela.NewRow();
            tabela.Add(PrintFunctions.Text($"Tytuł wypłaty: ", 50, 0.15f, StringAlignment.Near, true, size: 8));
            // MIESIAC is converted to int before Utils.ToMonthString; ROK is printed exactly as
            // stored in the row.
            tabela.Add(PrintFunctions.Text($"Wynagrodzenie za {Utils.ToMonthString(Utils.ToInt(dane["MIESIAC"]))} {dane["ROK"]}", 50, 0.15f, StringAlignment.Near, size: 8, font: FontStyle.Bold));
            tabela.Close();

            // Stacks the side-by-side top part, the employee table and spacing rows into the
            // single table returned to CreatePrint.
            PrintTable naglowek = this.PrintFunctions.Cross();
            naglowek.NewRow();
            naglowek.Add(table);
            naglowek.Add(PrintFunctions.Space());
            naglowek.NewRow();
            naglowek.Add(tabela);
            naglowek.NewRow();
            naglowek.Add(PrintFunctions.Space());
            naglowek.Close();

            return naglowek;
        }

        /// <summary>
        /// Builds the main amounts table in five sections: earnings, deductions or employer burden,
        /// extras outside contributions and tax, withholdings, and an optional PPK part, followed
        /// by the net pay line. One counter numbers the rows across all of them, so the numbering
        /// continues from section to section. Rows that appear only under some conditions shift the
        /// numbers of every row after them.
        /// </summary>
        private PrintTable Tabela()
        {
            // Worked out once and reused for the deductions branch, the section title and the PPK
            // condition, so these three stay in step.
            bool osobaWspolpracujaca = Umowa.OsobaWspolpracujaca(dane["ID_ZATRUDNIENIE"]);

            // Running row number. Each ++tresc both increments it and prints it, so numbers follow
            // the order in which rows are built. Here that order matches the order in which the
            // sections are shown.
            int tresc = 0;

            // Earnings section with 13 fixed rows, numbered 1 to 13. Each row has three cells:
            // number, label and amount, with widths 5, 70 and 25. These add up to 100, the width
            // used by the full-width section titles below.
            PrintTable wypłata = this.PrintFunctions.Table();
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            wypłata.Add(PrintFunctions.Text($"Płaca podstawowa", 70f, 0.15F, StringAlignment.Near, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PLACA_PODSTAWOWA"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            // Labels of the three allowance rows can be renamed through Preferencje, and the
            // defaults apply when nothing is set. The amounts always come from DODATEK1, DODATEK2
            // and DODATEK3 whatever the label says.
            wypłata.Add(PrintFunctions.Text($"{Settings.ReadString("Preferencje","Dodatek1","Dodatek funkcyjny")}", 70f, 0.15F, StringAlignment.Near, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["DODATEK1"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Settings.ReadString("Preferencje","Dodatek2","Dodatek stażowy")}", 70f, 0.15F, StringAlignment.Near, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["DODATEK2"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Settings.ReadString("Preferencje","Dodatek3","Premia uznaniowa")}", 70f, 0.15F, StringAlignment.Near, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["DODATEK3"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            wypłata.Add(PrintFunctions.Text($"Wynagrodzenie za pracę w nadgodzinach", 70f, 0.15F, StringAlignment.Near, size: 8));
            // The overtime amount gets an hours prefix only when it is above zero and an
            // attendance record exists. In every other case just the amount is printed, so a zero
            // or negative amount never triggers the extra query.
            if(Utils.ToDecimal(dane["NADGODZINY"])>0)
            {
                // Reads the overtime hours and minutes at the 50% and 100% rates from the
                // attendance record of the same contract and month as the payout.
                var sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.AppendLine("NADGODZINY50_G,");
                sql.AppendLine("NADGODZINY50_M,");
                sql.AppendLine("NADGODZINY100_G,");
                sql.AppendLine("NADGODZINY100_M");
                sql.AppendLine("FROM ((");
                sql.AppendLine("OBECNOSC O");
                sql.AppendLine("LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = O.ID_UMOWA)");
                sql.AppendLine("LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = O.ID_MIESIAC)");
                sql.AppendLine("WHERE");
                // Both ids are converted with Utils.ToLong before being placed in the SQL text, so
                // only numbers reach the WHERE clause.
                sql.AppendLine($"O.ID_UMOWA = {Utils.ToLong(dane["ID_UMOWA"])}");
                sql.AppendLine("AND");
                sql.AppendLine($"O.ID_MIESIAC = {Utils.ToLong(dane["ID_MIESIAC"])}");
                
                DataTable obecnosc = DataBase.Select(sql.ToString());
                // When several attendance rows match, only the first is used.
                if(obecnosc.Rows.Count>0)
                {
                    DataRow r = obecnosc.Rows[0];
                    // Totals all overtime in minutes. For example, 3 h 30 min at 50% and 1 h 45
                    // min at 100% give 3*60 + 30 + 1*60 + 45 = 315 minutes. That total goes to
                    // Utils.ToHours.
                    int godziny = Utils.ToInt(r["NADGODZINY50_G"])*60 + Utils.ToInt(r["NADGODZINY50_M"]) + Utils.ToInt(r["NADGODZINY100_G"])*60 + Utils.ToInt(r["NADGODZINY100_M"]);
                    
                    wypłata.Add(PrintFunctions.Text($"({Utils.ToHours(godziny, true)}) {Utils.ToCurrencyString(dane["NADGODZINY"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                }
                else
                {
                    // Attendance record missing: the amount is printed without hours, same as the
                    // non-overtime case.
                    wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["NADGODZINY"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                }
            }
            else
            {
                wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["NADGODZINY"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            }
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            wypłata.Add(PrintFunctions.Text($"Dodatek za pracę w porze nocnej", 70f, 0.15F, StringAlignment.Near, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["NOCKI"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            // Number of vacation days is a separate database read from OBECNOSC, using the same
            // contract and month filter as the overtime query. It is placed in brackets inside the
            // label, not in the amount cell.
            wypłata.Add(PrintFunctions.Text($"Wynagrodzenie za czas urlopu wypoczynkowego ({Utils.ToString(DataBase.SimpleSelect("URLOP_WYPOCZYNKOWY","OBECNOSC",$"ID_UMOWA = {Utils.ToLong(dane["ID_UMOWA"])} AND ID_MIESIAC = {Utils.ToLong(dane["ID_MIESIAC"])}"))} dni)", 70f, 0.15F, StringAlignment.Near, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["URLOP"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            wypłata.Add(PrintFunctions.Text($"Ekwiwalent urlopowy", 70f, 0.15F, StringAlignment.Near, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["EKWIWALENT_URLOPOWY"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            wypłata.Add(PrintFunctions.Text($"Wynagrodzenie za okres niezdolności do pracy", 70f, 0.15F, StringAlignment.Near, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            wypłata.Add(PrintFunctions.Text($"Zasiłek (chorobowy, opiekuńczy, macierzyński, świadczenie rehabilitacyjne)", 70f, 0.15F, StringAlignment.Near, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["ZASILEK"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            // Labels of the two 'other benefits' rows can be changed in Preferencje; the amounts
            // still come from the SWIADCZENIE_PODLEGAJACE_ZUS and SWIADCZENIE_PODLEGAJACE_PDOF
            // columns.
            wypłata.Add(PrintFunctions.Text($"{Settings.ReadString("Preferencje","SwiadczeniaPodlegajaceZUS","Inne świadczenia podlegające ZUS, ale niepodl. PDOF")}", 70f, 0.15F, StringAlignment.Near, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["SWIADCZENIE_PODLEGAJACE_ZUS"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Settings.ReadString("Preferencje","SwiadczeniaPodlegajacePDOF","Inne świadczenia podlegające PDOF, niepodl. ZUS")}", 70f, 0.15F, StringAlignment.Near, size: 8));
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["SWIADCZENIE_PODLEGAJACE_PDOF"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.NewRow();
            wypłata.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            wypłata.Add(PrintFunctions.Text($"Ogółem, wynagrodzenie brutto", 70f, 0.15F, StringAlignment.Near, size: 8));
            // Gross total is read from BRUTTO as stored and is not summed from the rows above, so
            // the printed total can differ from the sum of the printed items.
            wypłata.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["BRUTTO"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            wypłata.Close();

            // Second section. Its rows depend on the cooperating-person check: 15 rows (14 to 28)
            // for an ordinary employee and 13 rows (14 to 26) for a cooperating person. This
            // changes the numbers of every later row.
            PrintTable skladniki = this.PrintFunctions.Table();
            // Ordinary employee: shows the employee's own social contributions, the health
            // contribution and the income tax advance calculation.
            if(!osobaWspolpracujaca)
            {
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Podstawa wymiaru składek na ubezpieczenia społeczne", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PODSTAWA_NALICZANIA_SPOLECZNEGO"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                // Rates in these labels are fixed text. The amounts are the stored contribution
                // columns and are not recomputed from the rate.
                skladniki.Add(PrintFunctions.Text($"Ubezpieczenie emerytalne (9,76%)", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Ubezpieczenie rentowe (1,5%)", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["SKLADKA_UBEZPIECZENIA_RENTOWEGO"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Ubezpieczenie chorobowe (2,45%)", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Suma składek na ubezpieczenia społeczne do pobrania", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["SUMA_UBEZPIECZEN_SPOLECZNYCH"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Składki na ubezpieczenie społeczne do odliczenia od dochodu", 70f, 0.15F, StringAlignment.Near, size: 8));
                // Printed as a fixed zero rather than read from the row, so this row always shows
                // 0.
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(0)} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Podstawa wymiaru składki na ubezpieczenie zdrowotne", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PODSTAWA_NALICZANIA_ZDROWOTNEGO"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Składka zdrowotna wyliczona (9%)", 70f, 0.15F, StringAlignment.Near, size: 8));
                // Computed here at 9% of the health base, not read from the row. For example, a
                // base of 4000.00 gives 360.00. It stands next to the stored amount actually
                // deducted, shown in the following row, so the two can differ.
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(Utils.ToDecimal(dane["PODSTAWA_NALICZANIA_ZDROWOTNEGO"])*0.09M)} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Składka zdrowotna pobrania *)", 70f, 0.15F, StringAlignment.Near, size: 8));
                // Stored amount actually deducted; the '*)' marker refers to the footnote Stopka
                // prints for a person who is not cooperating.
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Składka zdrowotna do odliczenia od podatku (7,75%) *)", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["ODLICZENIE_SKLADKI_ZDROWOTNEJ"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Koszty uzyskania przychodów", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["KOSZT_UZYSKANIA"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Kwota zmniejszająca zaliczkę", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["KWOTA_ZMNIEJSZAJACA_ZALICZKE"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Podstawa naliczenia zaliczki na podatek dochodowy", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PODSTAWA_OPODATKOWANIA"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Zaliczka na podatek dochodowy", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["ZALICZKA_PODATEK"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Pobrana zaliczka na podatek dochodowy", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["POBRANA_ZALICZKA"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            }
            else
            {
                // Cooperating person: each social contribution row shows the employee part plus
                // the employer part. For example, 195.20 + 195.20 gives 390.40 for pension. The
                // accident contribution has only an employer part.
                decimal emerytalna = Utils.ToDecimal(dane["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])+Utils.ToDecimal(dane["PRACODAWCA_SKLADKA_EMERYTALNA"]);
                decimal rentowa = Utils.ToDecimal(dane["SKLADKA_UBEZPIECZENIA_RENTOWEGO"])+Utils.ToDecimal(dane["PRACODAWCA_SKLADKA_RENTOWA"]);
                decimal chorobowa = Utils.ToDecimal(dane["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])+Utils.ToDecimal(dane["PRACODAWCA_SKLADKA_CHOROBOWA"]);
                decimal wypadkowa = Utils.ToDecimal(dane["PRACODAWCA_SKLADKA_WYPADKOWA"]);

                // Social contributions only; the health and fund contributions are added after the
                // 'Razem' row has been printed.
                decimal suma = emerytalna + rentowa + chorobowa + wypadkowa;

                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Podstawa wymiaru składek na ubezpieczenia społeczne", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PODSTAWA_NALICZANIA_SPOLECZNEGO"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                // Rates in these labels are fixed text and describe the combined contribution; the
                // amounts are the sums computed above.
                skladniki.Add(PrintFunctions.Text($"Ubezpieczenie emerytalne (19,52%)", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(emerytalna)} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Ubezpieczenie rentowe (8%)", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(rentowa)} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Ubezpieczenie chorobowe (2,45%)", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(chorobowa)} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Ubezpieczenie wypadkowe", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(wypadkowa)} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Razem składki na ubezpieczenia społeczne", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(suma)} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Podstawa wymiaru składki na ubezpieczenie zdrowotne", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PODSTAWA_NALICZANIA_ZDROWOTNEGO"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Składka zdrowotna (9%)", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Składka zdrowotna do odliczenia od podatku (7,75%) *)", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["ODLICZENIE_SKLADKI_ZDROWOTNEJ"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Składki na Fundusz Pracy i Fundusz Społeczny (2,45%)", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PRACODAWCA_FP"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Składka na Fundusz Gwarantowanych Świadczeń Pracowniczych", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PRACODAWCA_FGSP"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Składka na Fundusz Emerytur Pomostowych", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PRACODAWCA_FEP"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));

                // Must stay after the 'Razem' row so that row shows only social contributions. For
                // example, a social total of 632.80 plus health 300.00, FP 49.00, FGSP 2.00 and
                // FEP 0 gives a total burden of 983.80.
                suma += Utils.ToDecimal(dane["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"])+Utils.ToDecimal(dane["PRACODAWCA_FP"])+Utils.ToDecimal(dane["PRACODAWCA_FGSP"])+Utils.ToDecimal(dane["PRACODAWCA_FEP"]);

                skladniki.NewRow();
                skladniki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                skladniki.Add(PrintFunctions.Text($"Łączne obciążenia przedsiębiorcy", 70f, 0.15F, StringAlignment.Near, size: 8));
                skladniki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(suma)} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            }
            // Closed after either branch, so both layouts end up in the same section slot.
            skladniki.Close();

            // Extras outside contributions and tax: two fixed rows, and a third only when
            // WIRTUALNA_DIETA is above zero.
            PrintTable dodatki = this.PrintFunctions.Table();
            dodatki.NewRow();
            dodatki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            dodatki.Add(PrintFunctions.Text($"Dodatki", 70f, 0.15F, StringAlignment.Near, size: 8));
            dodatki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["DODATEK"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            dodatki.NewRow();
            dodatki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            dodatki.Add(PrintFunctions.Text($"Inne świadczenia", 70f, 0.15F, StringAlignment.Near, size: 8));
            dodatki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["INNE_SWIADCZENIA"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            // A zero or negative virtual allowance leaves the row out, and the following numbers
            // stay one lower.
            if(Utils.ToDecimal(dane["WIRTUALNA_DIETA"])>0)
            {
                dodatki.NewRow();
                dodatki.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                dodatki.Add(PrintFunctions.Text($"Wirtualna dieta", 70f, 0.15F, StringAlignment.Near, size: 8));
                dodatki.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["WIRTUALNA_DIETA"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            }
            dodatki.Close();

            // Withholdings section. The PPK employee row and the travel cost row are optional, and
            // each one that appears moves the later numbers up by one.
            PrintTable potracenia = this.PrintFunctions.Table();
            // PPK employee deduction appears only when three conditions all hold: the person is
            // not cooperating, OdliczajPPK is set (default false) and the row's JEST_PPK is true.
            // The same test is repeated for the PPK section below, so both must be changed
            // together.
            if(!osobaWspolpracujaca && Settings.ReadBool("Preferencje","OdliczajPPK",false) && Utils.ToBool(dane["JEST_PPK"]))
            {
                potracenia.NewRow();
                potracenia.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                potracenia.Add(PrintFunctions.Text($"Pracownicze Plany Kapitałowe", 70f, 0.15F, StringAlignment.Near, size: 8));
                potracenia.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PPK_PRACOWNIK"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            }
            potracenia.NewRow();
            potracenia.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            potracenia.Add(PrintFunctions.Text($"Zajęcie komornicze", 70f, 0.15F, StringAlignment.Near, size: 8));
            potracenia.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["ZAJECIE_KOMORNICZE"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            // Travel cost refund is listed only when it is above zero.
            if(Utils.ToDecimal(dane["ZWROT_DELEGACJI"])>0)
            {
                potracenia.NewRow();
                potracenia.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                potracenia.Add(PrintFunctions.Text($"Zwrot kosztów delegacji", 70f, 0.15F, StringAlignment.Near, size: 8));
                potracenia.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["ZWROT_DELEGACJI"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            }
            potracenia.NewRow();
            potracenia.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            // Labels of the last two withholdings can be renamed in Preferencje; the amounts stay
            // UBEZPIECZENIE and INNE.
            potracenia.Add(PrintFunctions.Text($"{Settings.ReadString("Preferencje","Inne1","Składka grupowego ubezpieczenia na życie")}", 70f, 0.15F, StringAlignment.Near, size: 8));
            potracenia.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["UBEZPIECZENIE"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            potracenia.NewRow();
            potracenia.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
            potracenia.Add(PrintFunctions.Text($"{Settings.ReadString("Preferencje","Inne2","Inne")}", 70f, 0.15F, StringAlignment.Near, size: 8));
            potracenia.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["INNE"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            potracenia.Close();

            // Net pay line with no row number. Its 75 and 25 widths make up the same 100 as a
            // numbered row. WYPLATA is printed as stored, and Stopka reuses it for the amount in
            // words.
            PrintTable podsumowanie = this.PrintFunctions.Table();
            podsumowanie.NewRow();
            podsumowanie.Add(PrintFunctions.Text($"D O    W Y P Ł A T Y", 75f, 0.15F, StringAlignment.Near, true, FontStyle.Bold, 8), this.PrintFunctions.Fill);
            podsumowanie.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["WYPLATA"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
            podsumowanie.Close();

            // Puts the sections together in print order, each under a full-width title with Fill.
            PrintTable tabela = this.PrintFunctions.Table();
            tabela.NewRow();
            tabela.Add(PrintFunctions.Text($"S K Ł A D N I K I    W Y N A G R O D Z E N I A", 100, 0.15F, StringAlignment.Center, size: 8, font: FontStyle.Bold), this.PrintFunctions.Fill);
            tabela.NewRow();
            tabela.Add(wypłata);
            tabela.NewRow();
            // Title of the second section matches the branch chosen above: employer burden for a
            // cooperating person, deductions otherwise.
            string tytul = osobaWspolpracujaca?"O B C I Ą Ż E N I A    P R Z E D S I Ę B I O R C Y":"O D L I C Z E N I A";
            tabela.Add(PrintFunctions.Text($"{tytul}", 100, 0.15F, StringAlignment.Center, size: 8, font: FontStyle.Bold), this.PrintFunctions.Fill);
            tabela.NewRow();
            tabela.Add(skladniki);
            tabela.NewRow();
            tabela.Add(PrintFunctions.Text($"I N N E    N I E P O D L E G A J Ą C E    O B C I Ą Ż E N I O M    S K Ł A D K O W O - P O D A T K O W Y M", 100, 0.15F, StringAlignment.Center, size: 8, font: FontStyle.Bold), this.PrintFunctions.Fill);
            tabela.NewRow();
            tabela.Add(dodatki);
            tabela.NewRow();
            tabela.Add(PrintFunctions.Text($"P O T R Ą C E N I A", 100, 0.15F, StringAlignment.Center, size: 8, font: FontStyle.Bold), this.PrintFunctions.Fill);
            tabela.NewRow();
            tabela.Add(potracenia);
            // Same three-part condition as the PPK withholding row, so the PPK section is shown
            // exactly when that row is.
            if(!osobaWspolpracujaca && Settings.ReadBool("Preferencje","OdliczajPPK",false) && Utils.ToBool(dane["JEST_PPK"]))
            {
                // Built after the withholdings, so its two rows take the numbers that follow the
                // last withholding row. The employee amount here repeats the PPK_PRACOWNIK value
                // shown there.
                PrintTable ppk = this.PrintFunctions.Table();
                ppk.NewRow();
                ppk.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                ppk.Add(PrintFunctions.Text($"Pracodawca", 70f, 0.15F, StringAlignment.Near, size: 8));
                ppk.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PPK_PRACODAWCA"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                ppk.NewRow();
                ppk.Add(PrintFunctions.Text($"{++tresc}.", 5f, 0.15F, StringAlignment.Far, size: 8));
                ppk.Add(PrintFunctions.Text($"Pracownik", 70f, 0.15F, StringAlignment.Near, size: 8));
                ppk.Add(PrintFunctions.Text($"{Utils.ToCurrencyString(dane["PPK_PRACOWNIK"])} zł", 25f, 0.15F, StringAlignment.Far, size: 8, font: FontStyle.Bold));
                ppk.Close();
                tabela.NewRow();
                tabela.Add(PrintFunctions.Text($"P R A C O W N I C Z E    P L A N Y    K A P I T A Ł O W E", 100, 0.15F, StringAlignment.Center, size: 8, font: FontStyle.Bold));
                tabela.NewRow();
                tabela.Add(ppk);
            }
            // Net pay always comes last, after the optional PPK section.
            tabela.NewRow();
            tabela.Add(podsumowanie);
            tabela.Close();

            return tabela;
        }

        /// <summary>
        /// Builds the footer: the net pay in words, the payment form, four signature blocks and,
        /// for a person who is not cooperating, the footnote on lowering the health contribution.
        /// It reads dane, so it must run after CreatePrint.
        /// </summary>
        private PrintTable Stopka()
        {
            // Four pairs of rows, one pair each for prepared by, approved by, paid by and receipt
            // of pay. The first row of a pair holds the label and empty cells to sign in; the
            // second holds small 'data' and 'podpis' captions under those cells.
            PrintTable podpisy = this.PrintFunctions.Table();
            podpisy.NewRow();
            podpisy.Add(PrintFunctions.Text("Sporządził: ", 30, 0.3f, StringAlignment.Near, size: 8));
            podpisy.Add(PrintFunctions.Text(" ", 20, 0.3f, StringAlignment.Near, size: 8));
            podpisy.Add(PrintFunctions.Text(" ", 40, 0.3f, StringAlignment.Near, size: 8));
            podpisy.NewRow();
            podpisy.Add(PrintFunctions.Text("", 30, 0, StringAlignment.Center, size: 8), 0);
            podpisy.Add(PrintFunctions.Text("data", 30, 0, StringAlignment.Center, false, size: 6), 0);
            podpisy.Add(PrintFunctions.Text("podpis", 40, 0, StringAlignment.Center, false, size: 6), 0);
            podpisy.NewRow();
            podpisy.Add(PrintFunctions.Text($"Zatwierdził: ", 30, 0.3f, StringAlignment.Near, size: 8));
            podpisy.Add(PrintFunctions.Text($" ", 20, 0.3f, StringAlignment.Near, size: 8));
            podpisy.Add(PrintFunctions.Text($" ", 40, 0.3f, StringAlignment.Near, size: 8));
            podpisy.NewRow();
            podpisy.Add(PrintFunctions.Text("", 30, 0, StringAlignment.Center, size: 8), 0);
            podpisy.Add(PrintFunctions.Text("data", 30, 0, StringAlignment.Center, false, size: 6), 0);
            podpisy.Add(PrintFunctions.Text("podpis", 40, 0, StringAlignment.Center, false, size: 6), 0);
            podpisy.NewRow();
            podpisy.Add(PrintFunctions.Text($"Wypłacił: ", 30, 0.3f, StringAlignment.Near, size: 8));
            podpisy.Add(PrintFunctions.Text($" ", 20, 0.3f, StringAlignment.Near, size: 8));
            podpisy.Add(PrintFunctions.Text($" ", 40, 0.3f, StringAlignment.Near, size: 8));
            podpisy.NewRow();
            podpisy.Add(PrintFunctions.Text("", 30, 0, StringAlignment.Center, size: 8), 0);
            podpisy.Add(PrintFunctions.Text("data", 30, 0, StringAlignment.Center, false, size: 6), 0);
            podpisy.Add(PrintFunctions.Text("podpis", 40, 0, StringAlignment.Center, false, size: 6), 0);
            podpisy.NewRow();
            podpisy.Add(PrintFunctions.Text($"Kwituję odbiór wynagrodzenia: ", 30, 0.3f, StringAlignment.Near, size: 8));
            podpisy.Add(PrintFunctions.Text($" ", 20, 0.3f, StringAlignment.Near, size: 8));
            podpisy.Add(PrintFunctions.Text($" ", 40, 0.3f, StringAlignment.Near, size: 8));
            podpisy.NewRow();
            podpisy.Add(PrintFunctions.Text("", 30, 0, StringAlignment.Center, size: 8), 0);
            podpisy.Add(PrintFunctions.Text("data", 30, 0, StringAlignment.Center, false, size: 6), 0);
            podpisy.Add(PrintFunctions.Text("podpis", 40, 0, StringAlignment.Center, false, size: 6), 0);
            podpisy.Close();

            PrintTable razem = this.PrintFunctions.Cross();
            razem.NewRow();
            razem.Add(PrintFunctions.Space());
            razem.NewRow();
            // Amount in words is made from the same WYPLATA value as the net pay line in the
            // table, with currency code PLN, so the two always come from one column.
            razem.Add(PrintFunctions.DoubleText("Słownie do wypłaty", Utils.ToAmountInWords(Utils.ToDecimal(dane["WYPLATA"]), "PLN", true), 100, StringAlignment.Near, 8, false));
            razem.NewRow();
            // Payment form name is looked up by ID_PLATNOSC, converted to int.
            razem.Add(PrintFunctions.DoubleText("Forma płatności wynagrodzenia", FormaPlatnosciWynagrodzenia.Nazwa(Utils.ToInt(dane["ID_PLATNOSC"])), 100, StringAlignment.Near, 8, false));
            razem.NewRow();
            razem.Add(PrintFunctions.Space());
            razem.NewRow();
            razem.Add(podpisy);
            // Footnote explaining the '*)' health contribution rows, printed only when the person
            // is not cooperating.
            if(!Umowa.OsobaWspolpracujaca(dane["ID_ZATRUDNIENIE"]))
            {
                razem.NewRow();
                razem.Add(PrintFunctions.Space());
                razem.NewRow();
                razem.Add(PrintFunctions.Text("*) W przypadku gdy składka na ubezpieczenie zdrowotne jest wyższa od zaliczki na podatek dochodowy od osób fizycznych, składkę obliczoną za poszczególne miesiące obniża się do wysokości tej zaliczki (art. 83 ust. 1 ustawy z dnia 27 sierpnia 2004 r. o świadczeniach opieki zdrowotnej finansowanych ze środków publicznych).", 100, 0, StringAlignment.Near, size: 6));
            }
            razem.Close();
            return razem;
        }

        /// <summary>
        /// Loads the payout row and builds the document. Order matters: dane must be set before
        /// Naglowek, Tabela and Stopka run, and the three blocks are added to PrintManager in page
        /// order between BeginDocument and EndDocument.
        /// </summary>
        public override void CreatePrint()
        {
            BeginDocument();

            // Reads the payout by Id. It takes every WYPLATA column plus ID_ZATRUDNIENIE from
            // UMOWA and the name from PRACOWNIK. Both joins are LEFT OUTER, so a payout without a
            // matching contract or employee still returns a row, with nulls in those joined
            // columns.
            dane = DataBase.TopSelect("W.*, U.ID_ZATRUDNIENIE, P.IMIE, P.NAZWISKO", "(WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = W.ID_PRACOWNIK", $"W.ID_WYPLATA = {Id}", "", "");

            // In multi-database mode the title also ends with the company name from the DaneFirmy
            // settings; otherwise it has only the name, year and month.
            if (License.IsMultiDataBase)
            {
                this.Title = $"Indywidualna lista płaca - {dane["NAZWISKO"]} {dane["IMIE"]} - {dane["ROK"]} -  {Utils.ToMonthString(dane["MIESIAC"])} - {Settings.ReadString("DaneFirmy", "NazwaFirmy", "")}";
            }
            else
            {
                this.Title = $"Indywidualna lista płaca - {dane["NAZWISKO"]} {dane["IMIE"]} - {dane["ROK"]} - {Utils.ToMonthString(dane["MIESIAC"])}";
            }

            // NAGŁÓWEK
            this.PrintManager.Add(Naglowek());
            // TABELA
            this.PrintManager.Add(Tabela());
            // STOPKA
            this.PrintManager.Add(Stopka());

            // Closes the document after all three blocks have been added.
            EndDocument();
        }

    }
}
