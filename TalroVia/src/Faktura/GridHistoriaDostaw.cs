/*
 * Lists, for one stock item, the recent deliveries that make up its current stock.
 * GridHistoriaDostaw.OpenGrid reads the item by FilterId and selects its incoming document lines,
 * newest first. If UstawZakresDat was called beforehand, those lines are limited to that date
 * range. OpenGrid turns the lines into an XML stream of rows, and the base browser loads that
 * stream. Toolbar options open the row's document or line and reload the grid when the editor
 * reports a change, or open the item itself. EditorHistoriaDostaw and EditorHistoriaObrotow are
 * item editors that each host a single grid section.
 */
using Galnevex.Library;
using TalroVia.Faktura;
using System;
using System.Data;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Item editor over KARTOTEKA whose only content is the delivery history grid, titled by the
    /// item's NAZWA.
    /// </summary>
    public class EditorHistoriaDostaw : Galnevex.Library.Editor
    {
        public EditorHistoriaDostaw()
        {
            TableName = "KARTOTEKA";
            DescriptionColumnName = "NAZWA";

            ImageFileName = "historiadostaw.png";
            
            this.SetDefaultSize(800, 600, true);
        }

        /// <summary>
        /// The grid is added as the editor's single section under the same title the grid uses.
        /// </summary>
        public override void Create()
        {
            this.AddSection("Ostatnie dostawy", new GridHistoriaDostaw(), false);
        }
    }

    /// <summary>
    /// Read-only browser over DOSTAWA rows built in memory by OpenGrid rather than read straight
    /// from a table.
    /// </summary>
    public class GridHistoriaDostaw : Galnevex.Library.Browser
    {
        /// <summary>
        /// An always-true condition, so with no date range set the history is unfiltered.
        /// </summary>
        private string warunek = "TRUE = TRUE";

        public GridHistoriaDostaw()
        {
            TableName = "DOSTAWA";
            Title = "Ostatnie dostawy";
            
            ImageFileName = "historiadostaw.png";

            // Sorting is locked to DATA descending, matching the order in which OpenGrid walks the
            // deliveries.
            SortColumn = "DATA";
            SortDescending = true;
            SortLocked = true;

            this.AddColumn("Data", "DATA", GridColumnType.DateTimeOADate);
            this.AddColumn("Dokument", "DOKUMENT", GridColumnType.String);
            this.AddColumn("Kontrahent", "KONTRAHENT", GridColumnType.String);
            this.AddColumn("JM", "JM", GridColumnType.Text);
            // Quantity column precision comes from the unit-precision setting added to the integer
            // column type.
            this.AddColumn("Ilość", "PRZYCHOD", GridColumnType.Integer + Settings.ReadInt("Ogolne", "PrecyzjaJM", 0L));
            this.AddColumn("Cena netto [zł]", "CENA_NETTO", GridColumnType.Decimal);
            this.AddColumn("Cena brutto [zł]", "CENA_BRUTTO", GridColumnType.Decimal);

            // Each option works on the selected row or the filtered item and is bound to the
            // keyboard shortcut given in its fifth argument.
            this.AddOption(DokumentClick, "Dokument", "dokumenty.png", "Pokaż dokument...", "D,Control", "Otwórz dokument zawierający zaznaczoną dostawę...");
            this.AddOption(PozycjaClick, "Pozycja dokumentu", "dokumenty.png", "Pokaż pozycję dokumentu...", "I,Control", "Otwórz okno edycji pozycji zaznaczonej dostawy...");
            this.AddOption(KartotekaClick, "Towar", "kartoteki.png", "Pokaż towar...", "Control,T", "Otwórz okno edycji towaru...");

            // Rows are derived from documents, so inserting, deleting, editing and pasting in the
            // grid itself are all turned off; only printing stays on.
            this.IsInsert = false;
            this.IsDelete = false;
            this.IsUpdate = false;
            this.IsPaste = false;
            this.IsPrint = true;
            this.IsViewSummary = false;

            this.SetDefaultSize(800, 600, true);
        }

        /// <summary>
        /// Replaces the default always-true condition; it applies from the next OpenGrid call on.
        /// Example: 3 to 5 March gives DATA_SPRZEDAZY &gt;= 3 March and &lt; 6 March.
        /// </summary>
        public void UstawZakresDat(DateTime dataOd, DateTime dataDo)
        {
            // Upper bound is midnight of the day after dataDo, so the whole end day is included.
            warunek = "DATA_SPRZEDAZY >= " + dataOd.Date.ToOADateString() + " AND DATA_SPRZEDAZY < " + dataDo.Date.AddDays(1).ToOADateString();
        }

        private void DokumentClick(object sender, EventArgs e)
        {
            // Nothing is selected, so there is no document to open.
            if (Row is null)
            {
                return;
            }

            // The grid is rebuilt only when the document editor reports a change, so quantities
            // and prices reflect the edit.
            if (Controller.Update(new EditorDokument(), Row["ID_NAGLOWEK"].ToLong()))
            {
                Open();
            }
        }

        private void PozycjaClick(object sender, EventArgs e)
        {
            if (Row is null)
            {
                return;
            }

            // The header is loaded first so the line editor can be given its document through
            // Naglowek.
            var naglowek = new EditorDokument();

            naglowek.Update(Row["ID_NAGLOWEK"].ToLong());

            // Header Commit and the reload run only when the line editor reports a change; a
            // cancelled edit leaves the header uncommitted.
            if (Controller.Update(new EditorPozycja() { Naglowek = naglowek }, Row["ID_POZYCJA"].ToLong()))
            {
                naglowek.Commit();

                Open();
            }
        }

        private void KartotekaClick(object sender, EventArgs e)
        {
            // Opens the filtered item, not a row value, so it works with no selection; the grid is
            // not reloaded afterwards.
            Controller.Update(new EditorKartoteka(), FilterId);
        }

        public override void OpenGrid()
        {
            // Without a stock item the grid is emptied, not left showing the previous item.
            DataRow row = DataBase.TopSelect("*", "KARTOTEKA", "ID_KARTOTEKA = " + FilterId);

            if (row is null)
            {
                Stream = null;

                if (DataTable != null && DataTable.Rows != null)
                {
                    DataTable.Rows.Clear();
                }

                return;
            }

            // The item name becomes both the grid subtitle and the information line.
            SubTitle = row["NAZWA"].ToString();

            SetInformation("Nazwa towaru", row["NAZWA"].ToString(), "kartoteki.png");

            // Services and composite items have no stock to match deliveries against, so every row
            // is listed in full.
            bool checkBites = row["USLUGA"].ToBool() || row["SKLADNIKI"].ToBool();

            // Only recalculated headers (PRZELICZANY = 1) with positive-multiplier lines, newest
            // first. These are the incoming deliveries.
            var sprzedaze = DataBase.Select("N.ID_NAGLOWEK, N.ID_DOKUMENT, P.ID_POZYCJA, N.NUMER, N.PLATNIK_NAZWA, D.NAZWA, N.PRZELICZANY, P.MNOZNIK, P.ILOSC, N.DATA_SPRZEDAZY, N.NUMER, P.CENA, P.CENA_BRUTTO, N.WALUTA_KURS, P.WARTOSC_NETTO, P.WARTOSC_BRUTTO, P.WARTOSC_NETTO_PLN, P.WARTOSC_BRUTTO_PLN, P.JM_IDENTYFIKATOR", "NAGLOWEK N, POZYCJA P, DOKUMENT D", string.Format("N.PRZELICZANY = 1 AND P.ID_NAGLOWEK = N.ID_NAGLOWEK AND N.ID_DOKUMENT = D.ID_DOKUMENT AND P.MNOZNIK = 1 AND P.ID_KARTOTEKA = {0} AND {1}", FilterId, warunek), "N.DATA_SPRZEDAZY DESC");

            // Walks back from the current stock through newest deliveries until that stock is
            // covered, FIFO style.
            decimal ilosc = row["STAN_AKTUALNY"].ToDecimal();

            bool check = false;

            // Quantity precision for the PRZYCHOD values, defaulting to 2 places when the setting
            // is absent.
            int precision = Settings.ReadInt("Ogolne", "PrecyzjaJM", 2L);

            // Rows are written as a DOSTAWY element holding one DOSTAWA element per listed
            // delivery.
            var xml = new XMLBuilder();

            xml.Open("DOSTAWY");

            // Example for an ordinary item with stock 10 and deliveries of 4, 4 and 8: the rows
            // show 4 and 4, leaving 2; the third row shows 2 and ends the list. With zero stock,
            // the first delivery of positive quantity shows 0 and the list ends.
            foreach (DataRow invoice in sprzedaze.Rows)
            {
                xml.Open("DOSTAWA");

                xml.Add("ID_INWENTARYZACJA_NAGLOWEK", 0);
                xml.Add("ID_INWENTARYZACJA_POZYCJA", 0);

                xml.Add("ID_NAGLOWEK", invoice["ID_NAGLOWEK"]);
                xml.Add("ID_DOKUMENT", invoice["ID_DOKUMENT"]);
                xml.Add("ID_POZYCJA", invoice["ID_POZYCJA"]);
                xml.Add("DATA", invoice["DATA_SPRZEDAZY"].ToDateTimeString());
                // Document label is the document type name followed by " nr " and the number.
                xml.Add("DOKUMENT", invoice["NAZWA"]?.ToString() + " nr " + invoice["NUMER"]?.ToString());
                xml.Add("KONTRAHENT", invoice["PLATNIK_NAZWA"]);
                xml.Add("JM", invoice["JM_IDENTYFIKATOR"]);

                decimal cenaNetto;
                decimal cenaBrutto;

                // The query admits only MNOZNIK = 1, so multi is 1 and the stock arithmetic below
                // uses the plain quantity.
                int multi = invoice["MNOZNIK"].ToInt();

                // Unit prices come from the PLN line values, so foreign-currency documents show
                // złoty prices. Zero quantity avoids division by zero and shows "-".
                if (invoice["ILOSC"].ToDecimal() != 0)
                {
                    cenaNetto = invoice["WARTOSC_NETTO_PLN"].ToDecimal() / invoice["ILOSC"].ToDecimal();
                    cenaBrutto = invoice["WARTOSC_BRUTTO_PLN"].ToDecimal() / invoice["ILOSC"].ToDecimal();
                }
                else
                {
                    cenaNetto = 0;
                    cenaBrutto = 0;
                }

                // When a delivery exceeds the remaining stock, only the remainder is shown and the
                // listing stops after this row. Example: stock 5 and a delivery of 8 shows 5.
                if (ilosc - invoice["ILOSC"].ToDecimal() * multi < 0 && !checkBites)
                {
                    xml.Add2("PRZYCHOD", ilosc.ToCurrencyString(precision));
                    check = true;
                }
                else
                {
                    xml.Add2("PRZYCHOD", invoice["ILOSC"].ToCurrencyString(precision));
                }

                // A zero price, whether from zero quantity or a zero-value line, is shown as "-"
                // in both price columns.
                if (cenaNetto != 0 && cenaBrutto != 0)
                {
                    xml.Add2("CENA_NETTO", cenaNetto.ToCurrencyString(2));
                    xml.Add2("CENA_BRUTTO", cenaBrutto.ToCurrencyString(2));
                }
                else
                {
                    xml.Add("CENA_NETTO", "-");
                    xml.Add("CENA_BRUTTO", "-");
                }

                xml.Close2("DOSTAWA");

                // The full delivery quantity is subtracted even when only the remainder was shown,
                // so ilosc goes to zero or below and the next check ends the loop.
                ilosc -= invoice["ILOSC"].ToDecimal() * multi;

                // Services and composite items never stop early, so every matching line is listed.
                if (checkBites)
                {
                    continue;
                }

                // Stops once current stock is covered by the listed deliveries.
                if (check || (ilosc <= 0))
                {
                    break;
                }
            }

            xml.Close2("DOSTAWY");

            // Each source row writes one DOSTAWA element, so a non-empty result means the stream
            // has rows to load; otherwise the grid is cleared as it is for a missing item.
            if (sprzedaze.Rows.Count > 0)
            {
                Stream = xml.ToStream();
                
                base.OpenGrid();
            }
            else
            {
                Stream = null;

                if (DataTable != null && DataTable.Rows != null)
                {
                    DataTable.Rows.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Item editor over KARTOTEKA, built the same way as EditorHistoriaDostaw but with its own
    /// icon, hosting a turnover history section.
    /// </summary>
    public class EditorHistoriaObrotow : Galnevex.Library.Editor
    {
        public EditorHistoriaObrotow()
        {
            TableName = "KARTOTEKA";
            DescriptionColumnName = "NAZWA";

            ImageFileName = "historiaobrotow.png";

            this.SetDefaultSize(800, 600, true);
        }

        /// <summary>
        /// The single section is a GridHistoriaObrotow titled "Historia obrotów".
        /// </summary>
        public override void Create()
        {
            this.AddSection("Historia obrotów", new GridHistoriaObrotow(), false);
        }
    }
}
