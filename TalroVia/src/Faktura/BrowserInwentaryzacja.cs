/*
 * Shows the inventory headers from INWENTARYZACJA_NAGLOWEK, newest date first. Each header can be
 * closed or reopened, and can be printed as a stock-count sheet. The constructor sets up the
 * columns, the position preview and a single toggle option, which AfterSelect relabels to match
 * the selected row's ZAMKNIETA flag. ZmienStanClick flips that flag and saves it, and it
 * recalculates warehouse stock when no later closed inventory exists. CreatePrintInwentaryzacja
 * reads the current header and its positions by Id and lays out the sheet. The closed flag decides
 * which quantity columns and totals the sheet shows.
 */
using Galnevex.Library;
using System;
using System.Data;
using System.Drawing;

namespace TalroVia.Faktura
{
    public class BrowserInwentaryzacja : Browser
    {
        /// <summary>
        /// Holds the option created in the constructor, so AfterSelect can later swap its caption
        /// and icon between the close and reopen states.
        /// </summary>
        private Option stanInwentaryzacji;

        public BrowserInwentaryzacja()
        {
            TableName = "INWENTARYZACJA_NAGLOWEK";

            SortColumn = "DATA";
            SortDescending = true;

            Title = "Inwentaryzacje";
            ImageFileName = "inwentaryzacja.png";

            Editor = typeof(EditorInwentaryzacja);

            AddColumn("Data inwentaryzacji", "DATA", GridColumnType.Date);
            AddColumn("Rodzaj inwentaryzacji", "RODZAJ", GridColumnType.Text);
            AddColumn("Sposób przeprowadzenia", "SPOSOB", GridColumnType.Text);
            AddColumn("Przedmiot spisu", "PRZEDMIOT", GridColumnType.Text);
            AddColumn("Osoba odpowiedzialna materialnie", "OSOBA", GridColumnType.Text);
            AddColumn("Rodzaj cen", "RODZAJ_CEN", new RodzajeInwentaryzacji());
            AddColumn("Wartość księgowa [zł]", "WARTOSC_KSIEGOWA", GridColumnType.Currency);
            AddColumn("Wartość stwierdzona [zł]", "WARTOSC_SPISANA", GridColumnType.Currency);
            AddColumn("Różnica [zł]", "ROZNICA", GridColumnType.Currency);
            AddColumn("Zamknięta", "ZAMKNIETA", GridColumnType.Bool);

            AddGridPreview(new BrowserInwentaryzacjaPozycja(null), "");

            // The starting caption and lock icon describe an open inventory. AfterSelect
            // overwrites them as soon as a row is selected, so the option matches that row.
            stanInwentaryzacji = this.AddOption(this.ZmienStanClick, "Zamknij inwentaryzację", "lock.png", "", "", "", true);

            SetDefaultVisible("DATA, RODZAJ_CEN, WARTOSC_KSIEGOWA, WARTOSC_SPISANA, ROZNICA, ZAMKNIETA");
        }

        /// <summary>
        /// Calls the base Create first, then registers the count-sheet printout.
        /// </summary>
        protected override void Create()
        {
            base.Create();
            AddPrint("Arkusz spisu z natury", CreatePrintInwentaryzacja);
        }

        /// <summary>
        /// Only the foreground colour varies: open inventories (ZAMKNIETA false) get blue text and
        /// closed ones get an empty string. The background is always left empty.
        /// </summary>
        public override void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
        {
            foreColor = (Utils.ToBool(dataRow["ZAMKNIETA"]) == false) ? "blue" : "";
            backColor = "";
        }

        /// <summary>
        /// Builds the sheet from the header row whose ID_INWENTARYZACJA_NAGLOWEK equals the current
        /// Id and from that header's positions, ordered by LP. Every table is built first and then
        /// added to printManager in a fixed order below. Building a table does not place it; only
        /// the printManager.Add calls decide what appears and in what sequence.
        /// </summary>
        void CreatePrintInwentaryzacja(PrintManager printManager)
        {
            DataRow r = DataBase.TopSelect("*", "INWENTARYZACJA_NAGLOWEK", $"ID_INWENTARYZACJA_NAGLOWEK = {Id}");

            DataTable tabela;

            // When UKRYJ_ZEROWE is set, a position is skipped only if both quantities are zero. A
            // row with ILOSC_SPISANA 0 and ILOSC_KSIEGOWA 3 is still printed.
            if (Utils.ToBool(r["UKRYJ_ZEROWE"]))
            {
                tabela = DataBase.Select("*", "INWENTARYZACJA_POZYCJA", $"(ILOSC_SPISANA <> 0 OR ILOSC_KSIEGOWA <> 0) AND ID_INWENTARYZACJA_NAGLOWEK = {Id}", "LP");
            }
            else
            {
                tabela = DataBase.Select("*", "INWENTARYZACJA_POZYCJA", $"ID_INWENTARYZACJA_NAGLOWEK = {Id}", "LP");
            }

            // Each optional column (feature code, EAN, GTIN) is printed only if at least one
            // loaded position has a non-empty value for it. The three flags apply to the header
            // row and to every data row, so cells stay aligned.
            bool cechy = tabela.Select("KOD <> ''").Length > 0;
            bool ean = tabela.Select("EAN <> ''").Length > 0;
            bool gtin = tabela.Select("GTIN <> ''").Length > 0;

            printManager.BeginDocument(Title, "", "");

            PrintFunctions p = this.CreatePrintFunctions(printManager);

            printManager.Title = Title;

            // Header details of the inventory: a bold label at width 30 beside its value at width
            // 70.
            PrintTable footer0 = p.Table();

            footer0.NewRow();
            footer0.Add(p.Text("Rodzaj inwentaryzacji", 30, 0.5f, StringAlignment.Near, false, FontStyle.Bold), p.Fill);
            footer0.Add(p.Text(r["RODZAJ"].ToString(), 70, 0.5f, StringAlignment.Near, false, FontStyle.Regular));

            footer0.NewRow();
            footer0.Add(p.Text("Sposób przeprowadzenia", 30, 0.5f, StringAlignment.Near, false, FontStyle.Bold), p.Fill);
            footer0.Add(p.Text(r["SPOSOB"].ToString(), 70, 0.5f, StringAlignment.Near, false, FontStyle.Regular));

            footer0.NewRow();
            footer0.Add(p.Text("Przedmiot spisu", 30, 0.5f, StringAlignment.Near, false, FontStyle.Bold), p.Fill);
            footer0.Add(p.Text(r["PRZEDMIOT"].ToString(), 70, 0.5f, StringAlignment.Near, false, FontStyle.Regular));

            footer0.NewRow();
            footer0.Add(p.Text("Osoba odpowiedzialna materialnie", 30, 0.5f, StringAlignment.Near, false, FontStyle.Bold), p.Fill);
            footer0.Add(p.Text(r["OSOBA"].ToString(), 70, 0.5f, StringAlignment.Near, false, FontStyle.Regular));

            footer0.Close();

            // Two side-by-side lists with a title row and five empty rows, left blank for the
            // committee and other attendees to be written in by hand.
            PrintTable footer1 = p.Table();

            footer1.NewRow();
            footer1.Add(p.Text("Skład komisji inwentaryzacyjnej\r\n(imię, nazwisko, stanowisko służbowe)", 50, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);
            footer1.Add(p.Text("Inne osoby obecne przy spisie\r\n(imię, nazwisko, stanowisko służbowe)", 50, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);

            footer1.NewRow();
            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));
            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));

            footer1.NewRow();

            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));
            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));


            footer1.NewRow();

            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));
            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));


            footer1.NewRow();

            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));
            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));


            footer1.NewRow();

            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));
            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));


            footer1.NewRow();

            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));
            footer1.Add(p.Text("", 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular));

            footer1.Close();

            // Only labels are filled here. The date and the start and end times of the count are
            // left blank to be written on paper.
            PrintTable footer2 = p.Table();

            footer2.NewRow();
            footer2.Add(p.Text("Spis z natury na dzień", 30, 0.5f, StringAlignment.Near, false, FontStyle.Bold), p.Fill);
            footer2.Add(p.Text("", 70, 0.5f, StringAlignment.Near, false, FontStyle.Regular));

            footer2.NewRow();
            footer2.Add(p.Text("Spis rozpoczęto (data i godzina)", 30, 0.5f, StringAlignment.Near, false, FontStyle.Bold), p.Fill);
            footer2.Add(p.Text("", 70, 0.5f, StringAlignment.Near, false, FontStyle.Regular));

            footer2.NewRow();
            footer2.Add(p.Text("Spis zakończono (data i godzina)", 30, 0.5f, StringAlignment.Near, false, FontStyle.Bold), p.Fill);
            footer2.Add(p.Text("", 70, 0.5f, StringAlignment.Near, false, FontStyle.Regular));

            footer2.Close();

            // Remaining width for the name column. Each optional column subtracts exactly its own
            // width, so the total row width never changes. Example: with feature codes and EAN
            // present, no GTIN, and a closed inventory, the width is 56.5 - 10 - 10 - 8 = 28.5.
            float width = 56.5f;

            PrintTable table = p.Table();

            table.NewRow();

            table.Add(p.Text("Lp", 4.5f, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);

            if (cechy)
            {
                table.Add(p.Text(Settings.ReadString("Ogolne", "Cecha", ""), 10, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);
                width -= 10;
            }

            if (ean)
            {
                table.Add(p.Text("Kod kreskowy", 10, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);
                width -= 10;
            }

            if (gtin)
            {
                table.Add(p.Text("GTIN", 5, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);
                width -= 5;
            }

            // A closed inventory adds the 8-wide book-quantity column, so the name column gives up
            // the same 8.
            if (Utils.ToBool(r["ZAMKNIETA"]))
            {
                width -= 8f;
            }

            // Header cells must appear in the same order as the data cells added in the loop
            // below. A new column has to be added in both places and taken off the width.
            table.Add(p.Text("Nazwa składnika", width, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);
            table.Add(p.Text("JM", 5, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);

            if (Utils.ToBool(r["ZAMKNIETA"]))
            {
                table.Add(p.Text("Ilość\nksięgowa", 8, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);
            }

            // The counted-quantity column is always present. For open inventories it stays empty
            // so the count can be written in by hand.
            table.Add(p.Text("Ilość\nustalona\npodczas\nspisu", 8, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);

            // The price and value headers use the currency symbol from Waluta, while the totals
            // section below is labelled in zł.
            table.Add(p.Text("Cena jedn.\n[" + Waluta.Symbol() + "]", 8, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);
            table.Add(p.Text("Wartość\n[" + Waluta.Symbol() + "]", 8, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);
            table.Add(p.Text("Uwagi", 13, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);

            foreach (DataRow row in tabela.Rows)
            {
                table.NewRow();

                table.Add(p.Text(row["LP"].ToString(), 4.5f, 0.5f, StringAlignment.Far, false, FontStyle.Regular));

                if (cechy)
                {
                    table.Add(p.Text(row["KOD"].ToString(), 10, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
                }

                if (ean)
                {
                    table.Add(p.Text(row["EAN"].ToString(), 10, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
                }

                if (gtin)
                {
                    table.Add(p.Text(row["GTIN"].ToString(), 5, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
                }

                table.Add(p.Text(row["NAZWA"].ToString(), width, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
                table.Add(p.Text(row["JM_IDENTYFIKATOR"].ToString(), 5, 0.5f, StringAlignment.Near, true, FontStyle.Regular));

                // Book quantities print only for a closed inventory, matching the header cell that
                // was added under the same condition.
                if (Utils.ToBool(r["ZAMKNIETA"]))
                {
                    table.Add(p.Text(Utils.ToCurrencyString(row["ILOSC_KSIEGOWA"], 2), 8, 0.5f, StringAlignment.Far, true, FontStyle.Regular));
                }

                // An open inventory leaves the counted quantity blank. Quantities go through
                // ToCurrencyString with 2 decimals, like the money values.
                if (Utils.ToBool(r["ZAMKNIETA"]))
                {
                    table.Add(p.Text(Utils.ToCurrencyString(row["ILOSC_SPISANA"], 2), 8, 0.5f, StringAlignment.Far, true, FontStyle.Regular));
                }
                else
                {
                    table.Add(p.Text("", 8, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
                }

                // The unit price is printed whether the inventory is open or closed. The value is
                // printed only when it is closed.
                table.Add(p.Text(Utils.ToCurrencyString(row["CENA"], 2), 8, 0.5f, StringAlignment.Far, true, FontStyle.Regular));

                if (Utils.ToBool(r["ZAMKNIETA"]))
                {
                    table.Add(p.Text(Utils.ToCurrencyString(row["WARTOSC_SPISANA"], 2), 8, 0.5f, StringAlignment.Far, true, FontStyle.Regular));
                }
                else
                {
                    table.Add(p.Text("", 8, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
                }

                // The remarks cell is always empty, to be written on paper.
                table.Add(p.Text("", 13, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
            }

            table.Close();

            // Book value, counted value and difference, all read from the header row. This table
            // is added to the document only for a closed inventory.
            PrintTable footer3 = p.Table();

            footer3.NewRow();
            footer3.Add(p.Text("Podsumowanie wartości księgowej [zł]", 50, 0.5f, StringAlignment.Near, false, FontStyle.Bold), p.Fill);
            footer3.Add(p.Text(Utils.ToCurrencyString(r["WARTOSC_KSIEGOWA"], 2), 50, 0.5f, StringAlignment.Far, false, FontStyle.Regular));

            footer3.NewRow();
            footer3.Add(p.Text("Podsumowanie wartości spisanej [zł]", 50, 0.5f, StringAlignment.Near, false, FontStyle.Bold), p.Fill);
            footer3.Add(p.Text(Utils.ToCurrencyString(r["WARTOSC_SPISANA"], 2), 50, 0.5f, StringAlignment.Far, false, FontStyle.Regular));

            footer3.NewRow();
            footer3.Add(p.Text("Różnica pomiędzy wartością spisaną, a księgową [zł]", 50, 0.5f, StringAlignment.Near, false, FontStyle.Bold), p.Fill);
            footer3.Add(p.Text(Utils.ToCurrencyString(r["ROZNICA"], 2), 50, 0.5f, StringAlignment.Far, false, FontStyle.Regular));

            footer3.Close();

            // Two columns of signature space for committee members: a title row followed by five
            // empty rows.
            PrintTable footer4 = p.Table();

            footer4.NewRow();
            footer4.Add(p.Text("Podpisy członków komisji inwentaryzacyjnej", 50, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);
            footer4.Add(p.Text("Podpisy członków komisji inwentaryzacyjnej", 50, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);

            footer4.NewRow();
            footer4.Add(p.Text("", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
            footer4.Add(p.Text("", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));

            footer4.NewRow();

            footer4.Add(p.Text("", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
            footer4.Add(p.Text("", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));


            footer4.NewRow();

            footer4.Add(p.Text("", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
            footer4.Add(p.Text("", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));


            footer4.NewRow();

            footer4.Add(p.Text("", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
            footer4.Add(p.Text("", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));


            footer4.NewRow();

            footer4.Add(p.Text("", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));
            footer4.Add(p.Text("", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));

            footer4.Close();

            // One row pairing the label with an empty cell for the signature of the materially
            // responsible person.
            PrintTable footer5 = p.Table();

            footer5.NewRow();
            footer5.Add(p.Text("Podpis osoby odpowiedzialnej materialnie", 50, 0.5f, StringAlignment.Center, false, FontStyle.Bold), p.Fill);
            footer5.Add(p.Text("", 50, 0.5f, StringAlignment.Near, true, FontStyle.Regular));

            footer5.Close();

            ///////////////////////////////////// nagłówki

            printManager.AddHeader(p.HeaderLarge("Arkusz spisu z natury", 100));

            // The company line is added only when the company name setting is non-empty. The
            // address, postal code and town are joined in even if they are empty.
            if (Settings.ReadString("DaneFirmy", "NazwaFirmy", "") != "")
            {
                printManager.AddHeader(p.HeaderSmall($"{Settings.ReadString("DaneFirmy", "NazwaFirmy", "")}, {Settings.ReadString("DaneFirmy", "Adres", "")}, {Settings.ReadString("DaneFirmy", "Kod", "")} {Settings.ReadString("DaneFirmy", "Miejscowosc", "")}", 100));
            }

            printManager.AddHeader(p.Space());

            // Document order: the header details, the committee lists, the count dates, the
            // position table, the totals (closed only), the committee signatures, then the
            // responsible person's signature, each separated by a space.
            printManager.Add(footer0);

            printManager.Add(p.Space());

            printManager.Add(footer1);

            printManager.Add(p.Space());

            printManager.Add(footer2);

            printManager.Add(p.Space());

            printManager.Add(table);

            // Uses the same condition as the book-quantity column, so totals appear only when the
            // table holds printed counts and values.
            if (Utils.ToBool(r["ZAMKNIETA"]))
            {
                printManager.Add(p.Space());

                printManager.Add(footer3);
            }

            printManager.Add(p.Space());

            printManager.Add(footer4);

            printManager.Add(p.Space());

            printManager.Add(footer5);

            printManager.EndDocument();
        }

        /// <summary>
        /// Flips the closed flag of the selected inventory, saves it, and calls Open. It then
        /// recalculates warehouse stock, but only when this inventory is not older than any other
        /// closed one.
        /// </summary>
        private void ZmienStanClick(Object sender, EventArgs e)
        {
            // Must be computed before the flag flips. It is true when no other closed inventory
            // has a later DATA, whichever way this row is being switched. Example: toggling an
            // inventory dated in March while another closed one is dated in June gives a count of
            // 1, so stock is not recalculated.
            bool syncStocks = (DataFunctions.Count("INWENTARYZACJA_NAGLOWEK", $"ZAMKNIETA = TRUE AND ID_INWENTARYZACJA_NAGLOWEK <> {Id} AND DATA > {Utils.ToOADateString(Row["DATA"])}") == 0);

            Row.BeginEdit();
            Row["ZAMKNIETA"] = !Utils.ToBool(Row["ZAMKNIETA"]);
            // The row is posted before Open and before the stock recalculation, so the
            // recalculation runs after the new flag has been saved.
            DataBase.Post(Row);

            Open();

            if (syncStocks)
            {
                // On Firebird the recalculation runs inline with no explicit transaction. On other
                // engines it runs in Controller.Thread, wrapped in BeginTransaction and Commit.
                if (DataBase.DataBaseEngine == DataBaseEngine.FirebirdSql)
                {
                    Magazyn.UstawStanyMagazynowe();
                }
                else
                {
                    Controller.Thread(() =>
                    {
                        DataBase.BeginTransaction();
                        Magazyn.UstawStanyMagazynowe();
                        DataBase.Commit();
                    });
                }
            }
        }

        /// <summary>
        /// Keeps the toggle option in step with the selected row. With no row selected it returns
        /// early and leaves the previous caption and icon in place.
        /// </summary>
        public override void AfterSelect()
        {
            if (Row == null)
            {
                return;
            }

            // A closed row offers reopening with the unlock icon. An open row offers closing with
            // the lock icon, the same state the constructor starts with.
            if (Utils.ToBool(Row["ZAMKNIETA"]))
            {
                stanInwentaryzacji.Caption = "Otwórz inwentaryzację";
                stanInwentaryzacji.ImageFileName = "unlock.png";
            }
            else
            {
                stanInwentaryzacji.Caption = "Zamknij inwentaryzację";
                stanInwentaryzacji.ImageFileName = "lock.png";
            }
        }
    }
}
