/*
 * Prints a summary payroll list for one month, with employees laid out as columns and pay items as
 * numbered rows, spread over as many pages as the data needs. CreatePrint first reads the year and
 * month from settings. It then builds a WHERE clause in WarunekListy and loads the matching
 * payroll rows into the shared dane table. After that it adds the header from Naglowek, one Tabela
 * grid per page and, once at the end, the signature block from Stopka. Each page holds up to six
 * employee columns, and the last page holds at most five because its sixth slot becomes a totals
 * column. The Dodaj helpers all read dane, so they only work after CreatePrint has filled it, and
 * rok and miesiac must be set before the header and filter are built.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Text;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class WydrukZbiorczaListaPlac : PrintModule
    {
        /// <summary>
        /// Payroll rows loaded by CreatePrint, sorted by employee name. A row's index is also its
        /// column position in the printed grid across all pages, so index 0 is the first column on
        /// page 1 and index 6 is the first column on page 2.
        /// </summary>
        private DataTable dane;
        /// <summary>
        /// Payroll year, read from the Wyplaty settings with 0 as the fallback. It is used in the
        /// title, the header line and the WHERE clause.
        /// </summary>
        private int rok;
        /// <summary>
        /// Payroll month number, read next to rok from the same settings section with 0 as the
        /// fallback. It feeds the month name in the title and header and the M.MIESIAC test in the
        /// WHERE clause.
        /// </summary>
        private int miesiac;

        public WydrukZbiorczaListaPlac(PrintManager printManager, System.Collections.ObjectModel.Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
            // Turns off the base module's Separate option for this print. All data loading happens
            // later, in CreatePrint.
            Separate = false;
        }

        /// <summary>
        /// Defines no parameters of its own and only asks the base module to save parameters.
        /// </summary>
        protected override void CreateParameters()
        {
            SaveParameters = true;
        }

        /// <summary>
        /// Builds the page header from three rows. The first is a centred 12-point title with the
        /// month name and year. The second is a bold 8-point line with the company name, address,
        /// postal code, town and tax number, taken from the DaneFirmy settings. The third is an
        /// empty spacer row. Every setting falls back to an empty string, so an unconfigured
        /// company still prints the separators, giving ", ,  , NIP: ".
        /// </summary>
        private PrintTable Naglowek()
        {
            PrintTable wynik = PrintFunctions.Cross();
            wynik.NewRow();
            wynik.Add(PrintFunctions.Text(String.Format("LISTA PŁAC za {0} {1}", Utils.ToMonthString(Utils.ToInt(miesiac)), rok), 100, 0, StringAlignment.Center, true, FontStyle.Regular, 12));
            wynik.NewRow();
            wynik.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim() + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", NIP: " + Settings.ReadString("DaneFirmy", "NIP", ""), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            wynik.NewRow();
            wynik.Add(PrintFunctions.Space());
            wynik.Close();
            return wynik;
        }

        /// <summary>
        /// Adds one right-aligned amount cell for the employee at the given row index, formatted as
        /// currency with " zł" appended. When the index is past the end of dane, as on a partly
        /// filled page, it adds a blank cell instead so that every row keeps the same number of
        /// cells and the columns stay lined up. For example, with 8 rows, page 2 asks for indexes 6
        /// to 10 and gets two amounts and three blanks.
        /// </summary>
        private void DodajLiczbe(PrintTable printTable, int index, string pole)
        {
            if (index < dane.Rows.Count)
            {
                printTable.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane.Rows[index][pole]) + " zł", 12.5f, 0.25f, StringAlignment.Far, true, FontStyle.Bold, 8));
            }
            else
            {
                printTable.Add(PrintFunctions.Text(" ", 12.5f, 0.25f, StringAlignment.Near, true, FontStyle.Bold, 8));
            }
        }

        /// <summary>
        /// Adds the totals cell for one field by summing that field over every row in dane, not
        /// just the rows on the current page. The totals column on the last page therefore shows
        /// the grand total for the whole list. Tabela calls this only while building the last page.
        /// With no rows the sum stays 0 and prints as a zero amount.
        /// </summary>
        private void DodajSume(PrintTable printTable, string pole)
        {
            decimal suma;
            suma = 0;
            for (int i = 0; i < dane.Rows.Count; i++)
            {
                suma += Utils.ToDecimal(dane.Rows[i][pole]);
            }
            printTable.Add(PrintFunctions.Text(Utils.ToCurrencyString(suma) + " zł", 12.5f, 0.25f, StringAlignment.Far, true, FontStyle.Bold, 8));
        }

        /// <summary>
        /// Text counterpart of DodajLiczbe: it centres the field's value as a string and is used
        /// for the employee-name row. Past the end of dane it adds an empty cell so that the column
        /// count still matches the amount rows below.
        /// </summary>
        private void DodajTekst(PrintTable printTable, int index, string pole)
        {
            if (index < dane.Rows.Count)
            {
                printTable.Add(PrintFunctions.Text(Utils.ToString(dane.Rows[index][pole]), 12.5f, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8));
            }
            else
            {
                printTable.Add(PrintFunctions.Text("", 12.5f, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8));
            }
        }

        private void DodajTekstPrawo(PrintTable printTable, int index, string pole)
        {
            if (index < dane.Rows.Count)
            {
                printTable.Add(PrintFunctions.Text(Utils.ToString(dane.Rows[index][pole]), 12.5f, 0.25f, StringAlignment.Far, true, FontStyle.Bold, 8));
            }
            else
            {
                printTable.Add(PrintFunctions.Text(" ", 12.5f, 0.25f, StringAlignment.Far, true, FontStyle.Bold, 8));
            }
        }

        /// <summary>
        /// Builds the full grid for one page. strona is 1-based, and the page covers dane rows
        /// (strona - 1) * 6 up to that value plus 5, so page 3 covers rows 12 to 17. The grid is
        /// made of sub-tables joined under section headings in Wszystko: names, earnings,
        /// contributions and tax, other items, deductions, net payout, and payment form with
        /// signature. Every amount row gets one extra totals cell on the last page, so all rows end
        /// up with the same width.
        /// </summary>
        private PrintTable Tabela(int strona, bool ostatnia)
        {
            int i;
            int ost;
            int numer;
            PrintTable Potracenia;
            PrintTable ForamPłatnościPracownikaIPodpis;
            PrintTable Wszystko;
            // The first row index on this page. ost is the last index, and on the last page it
            // drops by one so that five employee columns plus the totals cell fill the same six
            // slots. Example: for the last page 2, i = 6 and ost = 10.
            i = (strona - 1) * 6;
            ost = i + 5;
            if (ostatnia)
            {
                ost--;
            }
            // numer numbers the rows continuously across all sub-tables, and each labelled row
            // takes the next value through ++numer. The payout row is the only row without a
            // number, so it does not advance the count.
            numer = 0;
            PrintTable nazwiskaIImiona;
            nazwiskaIImiona = PrintFunctions.Table();
            nazwiskaIImiona.NewRow();
            // Every row follows this pattern: a 2-wide number cell, a 25-wide label cell, one
            // 12.5-wide cell for each column from i to ost, and on the last page one more cell for
            // the totals column.
            nazwiskaIImiona.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            nazwiskaIImiona.Add(PrintFunctions.Text("Nazwisko i imię pracownika", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajTekst(nazwiskaIImiona, column, "PRACOWNIK");
            }
            // The RAZEM heading labels the totals column. It appears only on the last page, which
            // matches the extra cell that DodajSume adds to each amount row there.
            if (ostatnia)
            {
                nazwiskaIImiona.Add(PrintFunctions.Text("RAZEM", 12.5f, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8));
            }
            nazwiskaIImiona.Close();
            PrintTable Podstawowe;
            Podstawowe = PrintFunctions.Table();
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Podstawowe.Add(PrintFunctions.Text("Płaca podstawowa", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "PLACA_PODSTAWOWA");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "PLACA_PODSTAWOWA");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            // The labels of the three allowance rows come from Preferencje settings, with default
            // texts as fallbacks. A user can rename the rows, but each row still reads the same
            // fixed field, DODATEK1 to DODATEK3.
            Podstawowe.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Dodatek1", "Dodatek funkcyjny"), 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "DODATEK1");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "DODATEK1");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Podstawowe.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Dodatek2", "Dodatek stażowy"), 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "DODATEK2");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "DODATEK2");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Podstawowe.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Dodatek3", "Premia uznaniowa"), 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "DODATEK3");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "DODATEK3");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Podstawowe.Add(PrintFunctions.Text("Wynagrodzenie za pracę w nadgodzinach", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "NADGODZINY");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "NADGODZINY");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Podstawowe.Add(PrintFunctions.Text("Wynagrodzenie za czas urlopu wypoczynkowego", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "URLOP");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "URLOP");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Podstawowe.Add(PrintFunctions.Text("Dodatek za pracę w porze nocnej", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "NOCKI");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "NOCKI");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Podstawowe.Add(PrintFunctions.Text("Ekwiwalent urlopowy", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "EKWIWALENT_URLOPOWY");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "EKWIWALENT_URLOPOWY");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Podstawowe.Add(PrintFunctions.Text("Wynagrodzenie za okres niezdolności do pracy", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            // The benefit row reads the ZASILEK field. Its label lists several benefit kinds that
            // all print from this one field.
            Podstawowe.Add(PrintFunctions.Text("Zasiłek (chor., opiekuńczy, macierzyński, świad. rehab.)", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "ZASILEK");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "ZASILEK");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            // The two "other benefits" labels follow the same settings pattern as the allowances,
            // while the fields they print stay fixed.
            Podstawowe.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "SwiadczeniaPodlegajaceZUS", "Inne świadczenia podlegające ZUS, ale niepodl. PDOF"), 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "SWIADCZENIE_PODLEGAJACE_ZUS");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "SWIADCZENIE_PODLEGAJACE_ZUS");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Podstawowe.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "SwiadczeniaPodlegajacePDOF", "Inne świadczenia podlegające PDOF, niepodl. ZUS"), 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "SWIADCZENIE_PODLEGAJACE_PDOF");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "SWIADCZENIE_PODLEGAJACE_PDOF");
            }
            Podstawowe.NewRow();
            Podstawowe.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            // The gross row prints the stored BRUTTO field. Nothing in this method adds up the
            // rows above it.
            Podstawowe.Add(PrintFunctions.Text("Ogółem, wynagrodzenie brutto", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Podstawowe, column, "BRUTTO");
            }
            if (ostatnia)
            {
                DodajSume(Podstawowe, "BRUTTO");
            }
            Podstawowe.Close();
            // Second section: the social insurance base and contributions, health contribution
            // rows, income costs, the tax-reducing amount, the tax base and the advance tax. The
            // percentages inside the labels are fixed text and are not used in any calculation
            // here.
            PrintTable składki;
            składki = PrintFunctions.Table();
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Podstawa wymiaru składek na ubezpieczenia społeczne", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "PODSTAWA_NALICZANIA_SPOLECZNEGO");
            }
            if (ostatnia)
            {
                DodajSume(składki, "PODSTAWA_NALICZANIA_SPOLECZNEGO");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Ubezpieczenie emerytalne (9,76%)", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "SKLADKA_UBEZPIECZENIA_EMERYTALNEGO");
            }
            if (ostatnia)
            {
                DodajSume(składki, "SKLADKA_UBEZPIECZENIA_EMERYTALNEGO");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Ubezpieczenie rentowe (1,5%)", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "SKLADKA_UBEZPIECZENIA_RENTOWEGO");
            }
            if (ostatnia)
            {
                DodajSume(składki, "SKLADKA_UBEZPIECZENIA_RENTOWEGO");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Ubezpieczenie chorobowe (2,45%)", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "SKLADKA_UBEZPIECZENIA_CHOROBOWEGO");
            }
            if (ostatnia)
            {
                DodajSume(składki, "SKLADKA_UBEZPIECZENIA_CHOROBOWEGO");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Suma składek na ubezpieczenia społeczne do pobrania", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "SUMA_UBEZPIECZEN_SPOLECZNYCH");
            }
            if (ostatnia)
            {
                DodajSume(składki, "SUMA_UBEZPIECZEN_SPOLECZNYCH");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Składki na ubezp. społeczne do odliczenia od dochodu", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "SPOLECZNE_DO_ODLICZENIA");
            }
            if (ostatnia)
            {
                DodajSume(składki, "SPOLECZNE_DO_ODLICZENIA");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Podstawa wymiaru składki na ubezpieczenie zdrowotne", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "PODSTAWA_NALICZANIA_ZDROWOTNEGO");
            }
            if (ostatnia)
            {
                DodajSume(składki, "PODSTAWA_NALICZANIA_ZDROWOTNEGO");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Składka zdrowotna wyliczona (9%)", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO");
            }
            if (ostatnia)
            {
                DodajSume(składki, "SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            // Rows whose label ends in "*)" refer to the footnote printed at the bottom of the
            // grid in Wszystko.
            składki.Add(PrintFunctions.Text("Składka zdrowotna pobrania *)", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO");
            }
            if (ostatnia)
            {
                DodajSume(składki, "SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Składka zdrowotna do odliczona od podatku (7,75%) *)", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "ODLICZENIE_SKLADKI_ZDROWOTNEJ");
            }
            if (ostatnia)
            {
                DodajSume(składki, "ODLICZENIE_SKLADKI_ZDROWOTNEJ");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Koszty uzyskania przychodów", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "KOSZT_UZYSKANIA");
            }
            if (ostatnia)
            {
                DodajSume(składki, "KOSZT_UZYSKANIA");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Kwota zmniejszająca zaliczkę", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "KWOTA_ZMNIEJSZAJACA_ZALICZKE");
            }
            if (ostatnia)
            {
                DodajSume(składki, "KWOTA_ZMNIEJSZAJACA_ZALICZKE");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Podstawa naliczenia zaliczki na podatek dochodowy", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "PODSTAWA_OPODATKOWANIA");
            }
            if (ostatnia)
            {
                DodajSume(składki, "PODSTAWA_OPODATKOWANIA");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Zaliczka na podatek dochodowy", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "ZALICZKA_PODATEK");
            }
            if (ostatnia)
            {
                DodajSume(składki, "ZALICZKA_PODATEK");
            }
            składki.NewRow();
            składki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            składki.Add(PrintFunctions.Text("Pobrana zaliczka na podatek dochodowy", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(składki, column, "POBRANA_ZALICZKA");
            }
            if (ostatnia)
            {
                DodajSume(składki, "POBRANA_ZALICZKA");
            }
            składki.Close();
            PrintTable Dodatki;
            // Third section: the DODATEK and INNE_SWIADCZENIA amounts, printed under the heading
            // for items outside contributions and tax.
            Dodatki = PrintFunctions.Table();
            Dodatki.NewRow();
            Dodatki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Dodatki.Add(PrintFunctions.Text("Dodatki", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Dodatki, column, "DODATEK");
            }
            if (ostatnia)
            {
                DodajSume(Dodatki, "DODATEK");
            }
            Dodatki.NewRow();
            Dodatki.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Dodatki.Add(PrintFunctions.Text("Inne świadczenia", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Dodatki, column, "INNE_SWIADCZENIA");
            }
            if (ostatnia)
            {
                DodajSume(Dodatki, "INNE_SWIADCZENIA");
            }
            Dodatki.Close();
            Potracenia = PrintFunctions.Table();
            // The PPK row is added only when the OdliczajPPK preference is on. Because numer is
            // incremented inside this branch, turning the option on shifts the number of every
            // later row, including the payment-form and signature rows, by one.
            if (Settings.ReadBool("Preferencje", "OdliczajPPK", false))
            {
                Potracenia.NewRow();
                Potracenia.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
                Potracenia.Add(PrintFunctions.Text("Pracownicze Plany Kapitałowe", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

                for (int column = i; column <= ost; column++)
                {
                    DodajLiczbe(Potracenia, column, "PPK_PRACOWNIK");
                }
                if (ostatnia)
                {
                    DodajSume(Potracenia, "PPK_PRACOWNIK");
                }
            }
            Potracenia.NewRow();
            Potracenia.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Potracenia.Add(PrintFunctions.Text("Zajęcie komornicze", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Potracenia, column, "ZAJECIE_KOMORNICZE");
            }
            if (ostatnia)
            {
                DodajSume(Potracenia, "ZAJECIE_KOMORNICZE");
            }
            Potracenia.NewRow();
            Potracenia.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            // The labels of the insurance and other-deduction rows come from Preferencje with
            // defaults, while the fields UBEZPIECZENIE and INNE stay fixed.
            Potracenia.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Inne1", "Składka grupowego ubezpieczenia na życie"), 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Potracenia, column, "UBEZPIECZENIE");
            }
            if (ostatnia)
            {
                DodajSume(Potracenia, "UBEZPIECZENIE");
            }
            Potracenia.NewRow();
            Potracenia.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            Potracenia.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Inne2", "Inne"), 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(Potracenia, column, "INNE");
            }
            if (ostatnia)
            {
                DodajSume(Potracenia, "INNE");
            }
            Potracenia.Close();
            PrintTable DoWyplaty;
            DoWyplaty = PrintFunctions.Table();
            DoWyplaty.NewRow();
            // The payout row has no number cell. Its 27-wide label equals the 2-wide number plus
            // the 25-wide label of the other rows, so its amount cells line up with the columns
            // above. The Fill argument is passed together with the label cell.
            DoWyplaty.Add(PrintFunctions.Text("D O    W Y P Ł A T Y", 27, 0.25f, StringAlignment.Near, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            for (int column = i; column <= ost; column++)
            {
                DodajLiczbe(DoWyplaty, column, "WYPLATA");
            }
            if (ostatnia)
            {
                DodajSume(DoWyplaty, "WYPLATA");
            }
            DoWyplaty.Close();
            ForamPłatnościPracownikaIPodpis = PrintFunctions.Table();
            ForamPłatnościPracownikaIPodpis.NewRow();
            ForamPłatnościPracownikaIPodpis.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            ForamPłatnościPracownikaIPodpis.Add(PrintFunctions.Text("Forma płatności wynagrodzenia", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            // Each payment-form cell shows the name that FormaPlatnosciWynagrodzenia.Nazwa returns
            // for the row's ID_PLATNOSC value. Past the end of dane a blank cell keeps the column
            // aligned.
            for (int column = i; column <= ost; column++)
            {
                if (column < dane.Rows.Count)
                {
                    ForamPłatnościPracownikaIPodpis.Add(PrintFunctions.Text(FormaPlatnosciWynagrodzenia.Nazwa(Utils.ToInt(dane.Rows[column]["ID_PLATNOSC"])), 12.5f, 0.25f, StringAlignment.Far, true, FontStyle.Bold, 8));
                }
                else
                {
                    ForamPłatnościPracownikaIPodpis.Add(PrintFunctions.Text(" ", 12.5f, 0.25f, StringAlignment.Far, true, FontStyle.Bold, 8));
                }
            }
            // Payment form has no total, so the totals column gets a blank cell here to keep the
            // row as wide as the amount rows.
            if (ostatnia)
            {
                ForamPłatnościPracownikaIPodpis.Add(PrintFunctions.Text(" ", 12.5f, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            ForamPłatnościPracownikaIPodpis.NewRow();
            ForamPłatnościPracownikaIPodpis.Add(PrintFunctions.Text(String.Format("{0}.", ++numer), 2, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            // The signature row has blank cells for every column, plus the totals column on the
            // last page, to be signed by hand. The trailing line break gives the label a second,
            // empty line.
            ForamPłatnościPracownikaIPodpis.Add(PrintFunctions.Text("Data i podpis pracownika\r\n", 25, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            for (int column = i; column <= ost; column++)
            {
                ForamPłatnościPracownikaIPodpis.Add(PrintFunctions.Text(" ", 12.5f, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            if (ostatnia)
            {
                ForamPłatnościPracownikaIPodpis.Add(PrintFunctions.Text(" ", 12.5f, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            ForamPłatnościPracownikaIPodpis.Close();
            // Wszystko stacks the sub-tables top to bottom in this order. Between them sit
            // full-width, bold, spaced-letter section headings, each passed with Fill.
            Wszystko = PrintFunctions.Table();
            Wszystko.NewRow();
            Wszystko.Add(nazwiskaIImiona);
            Wszystko.NewRow();
            Wszystko.Add(PrintFunctions.Text("S K Ł A D N I K I    W Y N A G R O D Z E N I A", 100, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            Wszystko.NewRow();
            Wszystko.Add(Podstawowe);
            Wszystko.NewRow();
            Wszystko.Add(PrintFunctions.Text("O D L I C Z E N I A", 100, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            Wszystko.NewRow();
            Wszystko.Add(składki);
            Wszystko.NewRow();
            Wszystko.Add(PrintFunctions.Text("I N N E    N I E P O D L E G A J Ą C E    O B C I Ą Ż E N I O M    S K Ł A D K O W O - P O D A T K O W Y M", 100, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            Wszystko.NewRow();
            Wszystko.Add(Dodatki);
            Wszystko.NewRow();
            Wszystko.Add(PrintFunctions.Text("P O T R Ą C E N I A", 100, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            Wszystko.NewRow();
            Wszystko.Add(Potracenia);
            Wszystko.NewRow();
            Wszystko.Add(DoWyplaty);
            Wszystko.NewRow();
            Wszystko.Add(ForamPłatnościPracownikaIPodpis);
            Wszystko.NewRow();
            // The footnote explaining the "*)" rows closes every page's grid in a 6-point font
            // with no cell borders.
            Wszystko.Add(PrintFunctions.Text("*) W przypadku gdy składka na ubezpieczenie zdrowotne jest wyższa od zaliczki na podatek dochodowy od osób fizycznych, składkę obliczoną za poszczególne miesiące obniża się do wysokości tej zaliczki (art. 83 ust. 1 ustawy z dnia 27 sierpnia 2004 r. o świadczeniach opieki zdrowotnej finansowanych ze środków publicznych).\r\n", 100, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 6), PrintCellBorders.None);
            Wszystko.Close();
            return Wszystko;
        }

        /// <summary>
        /// Builds the signature block that CreatePrint adds once after the last page. It has three
        /// label-and-line pairs with widths 16, 16, 18, 18, 16 and 16, which add up to 100. A
        /// second row puts a "data i podpis" caption under each line and leaves blanks under the
        /// labels.
        /// </summary>
        private PrintTable Stopka()
        {
            PrintTable wynik = PrintFunctions.Cross();
            wynik.NewRow();
            wynik.Add(PrintFunctions.Text("Sporządził:", 16, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            wynik.Add(PrintFunctions.Text("_____________________", 16, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
            wynik.Add(PrintFunctions.Text("Zatwierdził:", 18, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            wynik.Add(PrintFunctions.Text("_____________________", 18, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
            wynik.Add(PrintFunctions.Text("Wypłacił:", 16, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            wynik.Add(PrintFunctions.Text("_____________________", 16, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
            wynik.NewRow();
            wynik.Add(PrintFunctions.Text(" ", 16, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            wynik.Add(PrintFunctions.Text("data i podpis", 16, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
            wynik.Add(PrintFunctions.Text(" ", 18, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            wynik.Add(PrintFunctions.Text("data i podpis", 18, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
            wynik.Add(PrintFunctions.Text(" ", 16, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
            wynik.Add(PrintFunctions.Text("data i podpis", 16, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
            wynik.Close();
            return wynik;
        }

        private void BeforeOpen()
        {
        }

        /// <summary>
        /// Builds the WHERE clause for the query in CreatePrint, one condition per line. It relies
        /// on rok and miesiac already being set, since both are written straight into the text.
        /// </summary>
        private string WarunekListy()
        {
            StringBuilder wynik;
            Collection<DataRow> rows;
            wynik = new StringBuilder();
            // When more than one row was passed in, the list is limited to those rows. Otherwise
            // VisibleRows is used, so a single passed row is not used on its own.
            if (DataRows.Count > 1)
            {
                rows = DataRows;
            }
            else
            {
                rows = VisibleRows;
            }
            // The contract-in-month condition on alias U comes first, and the month and year tests
            // on alias M follow. Each AND sits on its own line between conditions.
            wynik.AppendLine(Wynagrodzenia.WarunekUmowyWMiesiacu(rok, miesiac, "U"));
            wynik.AppendLine("AND");
            wynik.AppendLine(String.Format("M.MIESIAC = {0}", miesiac));
            wynik.AppendLine("AND");
            wynik.AppendLine(String.Format("M.ROK = {0}", rok));
            // With null or empty rows no ID filter is added. The list then contains every payroll
            // for that month that meets the other conditions.
            if ((rows != null) && (rows.Count > 0))
            {
                wynik.AppendLine("AND");
                // The chosen rows become an IN condition on W.ID_WYPLATA built by
                // DataFunctions.In.
                wynik.AppendLine(DataFunctions.In("W.ID_WYPLATA", rows));
            }
            // When PominZerowych is on, payrolls are kept only if both the gross amount and the
            // payout are greater than zero.
            if (Settings.ReadBool("Preferencje", "PominZerowych", false))
            {
                wynik.AppendLine("AND");
                wynik.AppendLine("W.BRUTTO > 0 AND W.WYPLATA > 0");
            }
            return wynik.ToString();
        }

        /// <summary>
        /// Produces the whole document between BeginDocument and EndDocument. The order matters:
        /// font scale, settings, query, title, header, one grid per page, then the footer.
        /// </summary>
        public override void CreatePrint()
        {
            int strony;
            BeginDocument();
            PrintFunctions.SetFontScale(FontScale.Size10);
            // These reads must come before WarunekListy and Naglowek, because both use rok and
            // miesiac.
            rok = Settings.ReadInt("Wyplaty", "Rok", 0);
            miesiac = Settings.ReadInt("Wyplaty", "Miesiac", 0);
            // Joins WYPLATA with MIESIAC, UMOWA and PRACOWNIK through left outer joins. It selects
            // all payroll columns plus a PRACOWNIK column of surname, a space and first name, and
            // sorts by that same expression so the columns run in name order.
            dane = DataBase.Select("W.*, P.NAZWISKO & ' ' & P.IMIE AS PRACOWNIK", "((WYPLATA W LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = W.ID_MIESIAC) LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", WarunekListy(), "P.NAZWISKO & ' ' & P.IMIE");
            // Under a multi-database license the title also carries the company name from
            // DaneFirmy.
            if (License.IsMultiDataBase)
            {
                Title = $"Zbiorcza lista płac - {rok} - {Utils.ToMonthString(miesiac)} - {Settings.ReadString("DaneFirmy", "NazwaFirmy", "")}";
            }
            else
            {
                Title = $"Zbiorcza lista płac - {rok} - {Utils.ToMonthString(miesiac)}";
            }
            PrintManager.AddHeader(Naglowek());
            // The page count is the ceiling of (rows + 1) / 6, where the extra 1 reserves the slot
            // the totals column takes on the last page. Example: 11 rows gives 12 / 6 = 2 pages,
            // six names and then five names plus totals. 12 rows gives 13 / 6 = 2 remainder 1, so
            // 3 pages, and the third holds only blank columns and totals. 0 rows gives one page of
            // blank columns with zero totals.
            strony = ((dane.Rows.Count + 1) / 6);
            if (((dane.Rows.Count + 1) % 6) > 0)
            {
                strony++;
            }
            // Every page after the first starts with NextPage. Only the final pass sets ostatnia,
            // which turns on the totals column.
            for (int i = 1; i <= strony; i++)
            {
                if (i > 1)
                {
                    PrintManager.NextPage();
                }
                PrintManager.Add(Tabela(i, i == strony));
            }
            // The signature block is added once, after the grid of the last page.
            PrintManager.Add(Stopka());
            EndDocument();
        }
    }
}
