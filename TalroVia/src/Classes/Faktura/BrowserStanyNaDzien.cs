/*
 * Shows each stock card's quantity, with its values at up to four configured prices and at the
 * average purchase price, as of one day chosen by the user. The per-day quantity and purchase
 * prices are not computed on display: Przelicz writes them into the STAN_NA_DZIEN and
 * CENA_ZAKUPU_NA_DZIEN_* columns of KARTOTEKA, and the grid only reads them back and multiplies.
 * The chosen day lives in the "Kartoteki/StanyNaDzien" setting, which Przelicz and OpenGrid both
 * read. The date dialog rewrites that setting, then recalculates before reopening the grid. On the
 * first open, with no setting stored, the setting is set to the current time and a recalculation
 * runs.
 */
using Galnevex.Library;
using TalroVia.Faktura;
using System;
using System.Collections.Generic;
using System.Data;

namespace TalroVia.Classes.Faktura
{
    public class BrowserStanyNaDzien : Browser
    {
        public BrowserStanyNaDzien()
        {
            // The constructor only sets up the grid's layout. Values are read from the stored
            // per-day columns, so any change of day must go through Przelicz before the grid is
            // reopened.
            TableName = "KARTOTEKA";
            Title = "Stany magazynowe na dzień";
            ImageFileName = "calendar.png";
            SortColumn = "IDENTYFIKATOR";

            AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
            AddColumn("Nazwa", "NAZWA", GridColumnType.Text);
            // Quantities use the "PrecyzjaJM" setting (default 0), the same precision that
            // OpenGrid uses to round stock in the hide-unavailable filter.
            AddColumn("Ilość", "STAN_NA_DZIEN", GridColumnType.Quant + Settings.ReadInt("Ogolne", "PrecyzjaJM", 0));
            AddColumn("JM", "IDENTYFIKATOR", "JM", GridColumnType.String);
            // Each value column is computed as an expression over the stored per-day quantity,
            // under an alias that OpenGrid later totals. The header takes its price name from the
            // "Ogolne/CenaN" setting and the currency symbol.
            AddColumn(0, "Wartość netto wg " + Settings.ReadString("Ogolne", "Cena1") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * CENA1", "WARTOSC_NETTO1", GridColumnType.Real);
            AddColumn(0, "Wartość netto wg " + Settings.ReadString("Ogolne", "Cena2") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * CENA2", "WARTOSC_NETTO2", GridColumnType.Real);
            AddColumn(0, "Wartość netto wg " + Settings.ReadString("Ogolne", "Cena3") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * CENA3", "WARTOSC_NETTO3", GridColumnType.Real);
            AddColumn(0, "Wartość netto wg " + Settings.ReadString("Ogolne", "Cena4") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * CENA4", "WARTOSC_NETTO4", GridColumnType.Real);
            AddColumn(0, "Wartość VAT wg " + Settings.ReadString("Ogolne", "Cena1") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * WARTOSC_VAT1", "WARTOSCVAT1", GridColumnType.Real);
            AddColumn(0, "Wartość VAT wg " + Settings.ReadString("Ogolne", "Cena2") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * WARTOSC_VAT2", "WARTOSCVAT2", GridColumnType.Real);
            AddColumn(0, "Wartość VAT wg " + Settings.ReadString("Ogolne", "Cena3") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * WARTOSC_VAT3", "WARTOSCVAT3", GridColumnType.Real);
            AddColumn(0, "Wartość VAT wg " + Settings.ReadString("Ogolne", "Cena4") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * WARTOSC_VAT4", "WARTOSCVAT4", GridColumnType.Real);
            AddColumn(0, "Wartość brutto wg " + Settings.ReadString("Ogolne", "Cena1") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * CENA_BRUTTO1", "WARTOSC_BRUTTO1", GridColumnType.Real);
            AddColumn(0, "Wartość brutto wg " + Settings.ReadString("Ogolne", "Cena2") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * CENA_BRUTTO2", "WARTOSC_BRUTTO2", GridColumnType.Real);
            AddColumn(0, "Wartość brutto wg " + Settings.ReadString("Ogolne", "Cena3") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * CENA_BRUTTO3", "WARTOSC_BRUTTO3", GridColumnType.Real);
            AddColumn(0, "Wartość brutto wg " + Settings.ReadString("Ogolne", "Cena4") + " [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * CENA_BRUTTO4", "WARTOSC_BRUTTO4", GridColumnType.Real);
            AddColumn(0, "Wartość netto wg śr. ceny z ost. dostaw na dzień [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * CENA_ZAKUPU_NA_DZIEN_NETTO", "WARTOSC_ZAKUPU_NA_DZIEN_NETTO", GridColumnType.Real);
            AddColumn(0, "Wartość brutto wg śr. ceny z ost. dostaw na dzień [" + Waluta.Symbol() + "]", "STAN_NA_DZIEN * CENA_ZAKUPU_NA_DZIEN_BRUTTO", "WARTOSC_ZAKUPU_NA_DZIEN_BRUTTO", GridColumnType.Real);
            // The fourteen sums are added in exactly the order OpenGrid fills GridSums[0] to
            // GridSums[13]. Reordering, adding or removing one here without changing OpenGrid puts
            // totals under the wrong label or indexes past the end.
            AddSum("Wartość netto według " + Settings.ReadString("Ogolne", "Cena1"), "", Waluta.Symbol());
            AddSum("Wartość netto według " + Settings.ReadString("Ogolne", "Cena2"), "", Waluta.Symbol());
            AddSum("Wartość netto według " + Settings.ReadString("Ogolne", "Cena3"), "", Waluta.Symbol());
            AddSum("Wartość netto według " + Settings.ReadString("Ogolne", "Cena4"), "", Waluta.Symbol());
            AddSum("Wartość VAT według " + Settings.ReadString("Ogolne", "Cena1"), "", Waluta.Symbol());
            AddSum("Wartość VAT według " + Settings.ReadString("Ogolne", "Cena2"), "", Waluta.Symbol());
            AddSum("Wartość VAT według " + Settings.ReadString("Ogolne", "Cena3"), "", Waluta.Symbol());
            AddSum("Wartość VAT według " + Settings.ReadString("Ogolne", "Cena4"), "", Waluta.Symbol());
            AddSum("Wartość brutto według " + Settings.ReadString("Ogolne", "Cena1"), "", Waluta.Symbol());
            AddSum("Wartość brutto według " + Settings.ReadString("Ogolne", "Cena2"), "", Waluta.Symbol());
            AddSum("Wartość brutto według " + Settings.ReadString("Ogolne", "Cena3"), "", Waluta.Symbol());
            AddSum("Wartość brutto według " + Settings.ReadString("Ogolne", "Cena4"), "", Waluta.Symbol());
            AddSum("Wartość netto według średniej ceny z ostatnich dostaw na dzień", "", Waluta.Symbol());
            AddSum("Wartość brutto według średniej ceny z ostatnich dostaw na dzień", "", Waluta.Symbol());
            // Only identifier, name, quantity and unit are visible by default. All monetary
            // columns start hidden.
            SetDefaultVisible("IDENTYFIKATOR, NAZWA, STAN_NA_DZIEN, JM");

            // This filter stays fixed under key 15. Services and composite items (SKLADNIKI) have
            // no stock of their own and are left out, matching the rows Przelicz recalculates.
            SetWhere(15, "USLUGA <> TRUE AND SKLADNIKI <> TRUE");

            // A reference to this preview is kept so OpenGrid can refresh it after each reload.
            gridStanyNaDzienZestawienieIlosci = new GridStanyNaDzienZestawienieIlosci();
            AddGridPreview(gridStanyNaDzienZestawienieIlosci);
            AddGridPreview(new BrowserKartotekiDokumenty(null));
            AddGridPreview(new GridHistoriaObrotow());
            AddGridPreview(new GridHistoriaDostaw());

            AddOption(UstawDatyClick, "Ustaw dzień", "calendar.png", "Ustaw dzień...", "Control,D", "Kliknij, aby ustawić datę stanów na dzień...");

            AddOptionSeparator();
            optionUkryj = AddOption(UkryjZeroweClick, "Ukrywaj niedostępne", "zero.png", "Ukrywaj towary niedostępne");
            // The checkmark starts from the same setting that OpenGrid reads to decide whether to
            // filter, so the menu and the filter agree from the first open.
            optionUkryj.Check = Settings.ReadBool("Kartoteki", "UkryjKartoteki");

            IsDelete = false;
            IsPaste = false;
        }

        /// <summary>
        /// Recomputes every non-service, non-composite card's stock and average purchase prices as
        /// of the end of the stored day. All writes happen inside one transaction.
        /// </summary>
        private void Przelicz()
        {
            DataBase.BeginTransaction();
            MagazynNaDzien magazynNaDzien;
            DataTable dataTable;
            dataTable = DataBase.Select("*", "KARTOTEKA", "USLUGA <> TRUE AND SKLADNIKI <> TRUE", "", "");
            // The stored date may carry a time of day. Taking its date, adding one day and later
            // subtracting 1 ms gives the last instant of that day. For example, any time on day D
            // becomes D 23:59:59.999, so all movements on D are counted.
            DateTime dateOfLeastAction = Settings.ReadDate("Kartoteki", "StanyNaDzien", DateTime.Now);
            dateOfLeastAction = dateOfLeastAction.Date;
            dateOfLeastAction = dateOfLeastAction.AddDays(1);
            // MagazynNaDzien gets the whole card table plus that cut-off instant. The loop below
            // only looks up its per-card results by ID; cards it does not return are left
            // untouched.
            magazynNaDzien = new MagazynNaDzien(dateOfLeastAction.AddMilliseconds(-1), dataTable.Rows, 0, 0);
            foreach (DataRow dataRowKartoteka in dataTable.Rows)
            {
                Kartoteka kartoteka = magazynNaDzien.Kartoteka(Utils.ToLong(dataRowKartoteka["ID_KARTOTEKA"]));
                if (kartoteka != null)
                {
                    // A row is rewritten when its stored quantity differs or when any of the three
                    // per-day columns is still null. That way, cards never calculated before get
                    // prices even if their quantity happens to match, and unchanged rows cost no
                    // write.
                    if (
                        Utils.ToDecimal(dataRowKartoteka["STAN_NA_DZIEN"]) != kartoteka.Ilosc ||
                        dataRowKartoteka["STAN_NA_DZIEN"] == DBNull.Value ||
                        dataRowKartoteka["CENA_ZAKUPU_NA_DZIEN_NETTO"] == DBNull.Value ||
                        dataRowKartoteka["CENA_ZAKUPU_NA_DZIEN_BRUTTO"] == DBNull.Value
                        )
                    {
                        dataRowKartoteka.BeginEdit();
                        dataRowKartoteka["STAN_NA_DZIEN"] = kartoteka.Ilosc;
                        dataRowKartoteka["CENA_ZAKUPU_NA_DZIEN_NETTO"] = kartoteka.SredniaDostawNetto;
                        dataRowKartoteka["CENA_ZAKUPU_NA_DZIEN_BRUTTO"] = kartoteka.SredniaDostawBrutto;
                        DataBase.Post(dataRowKartoteka);
                    }
                }
            }
            DataBase.Commit();
        }

        public override void OpenGrid()
        {
            // On the first use there is no stored day, so today is stored and the per-day columns
            // are filled. Without this, the grid would show whatever values the columns held
            // before.
            if (!Settings.Exists("Kartoteki", "StanyNaDzien"))
            {
                Settings.WriteDate("Kartoteki", "StanyNaDzien", DateTime.Now);
                Przelicz();
            }
            if (Settings.ReadBool("Kartoteki", "UkryjKartoteki"))
            {
                // Under key 10, this filter replaces any earlier one on each open. Stock is
                // rounded to the unit precision first, so with precision 2 a residue of 0.004
                // rounds to 0.00 and the card is hidden as unavailable.
                SetWhere(10, "ROUND(STAN_NA_DZIEN, " + Settings.ReadInt("Ogolne", "PrecyzjaJM", 0) + ") > 0 OR USLUGA = TRUE");
            }
            else
            {
                SetWhere(10, "");
            }
            // The title and information bar are rebuilt from the setting on each open, so they
            // follow a date changed in the dialog.
            DateTime data = Settings.ReadDate("Kartoteki", "StanyNaDzien", DateTime.Now);
            Title = "Stany magazynowe na " + Utils.ToDateString(data);
            SetInformation("Stan na dzień", Utils.ToDateString(data), "calendar.png");
            base.OpenGrid();
            // Totals are taken after base.OpenGrid so that DataTable holds the freshly loaded,
            // filtered rows. Hidden cards therefore do not count toward the sums.
            IDictionary<string, decimal> sumy = DataFunctions.Sums(DataTable, "WARTOSC_NETTO1, WARTOSC_NETTO2, WARTOSC_NETTO3, WARTOSC_NETTO4, WARTOSCVAT1, WARTOSCVAT2, WARTOSCVAT3, WARTOSCVAT4, WARTOSC_BRUTTO1, WARTOSC_BRUTTO2, WARTOSC_BRUTTO3, WARTOSC_BRUTTO4, WARTOSC_ZAKUPU_NA_DZIEN_NETTO, WARTOSC_ZAKUPU_NA_DZIEN_BRUTTO");
            GridSums[0].Value = sumy["WARTOSC_NETTO1"];
            GridSums[1].Value = sumy["WARTOSC_NETTO2"];
            GridSums[2].Value = sumy["WARTOSC_NETTO3"];
            GridSums[3].Value = sumy["WARTOSC_NETTO4"];
            GridSums[4].Value = sumy["WARTOSCVAT1"];
            GridSums[5].Value = sumy["WARTOSCVAT2"];
            GridSums[6].Value = sumy["WARTOSCVAT3"];
            GridSums[7].Value = sumy["WARTOSCVAT4"];
            GridSums[8].Value = sumy["WARTOSC_BRUTTO1"];
            GridSums[9].Value = sumy["WARTOSC_BRUTTO2"];
            GridSums[10].Value = sumy["WARTOSC_BRUTTO3"];
            GridSums[11].Value = sumy["WARTOSC_BRUTTO4"];
            GridSums[12].Value = sumy["WARTOSC_ZAKUPU_NA_DZIEN_NETTO"];
            GridSums[13].Value = sumy["WARTOSC_ZAKUPU_NA_DZIEN_BRUTTO"];
            gridStanyNaDzienZestawienieIlosci.Odswiez();
        }

        /// <summary>
        /// The data field binds directly to the "Kartoteki/StanyNaDzien" setting. When the dialog
        /// is confirmed, Przelicz reads the new day, and only then does Open reload the grid from
        /// the rewritten columns.
        /// </summary>
        private void UstawDatyClick(object sender, EventArgs e)
        {
            Configuration configuration = new Configuration();
            configuration.IsTabs = false;
            configuration.Title = "Ustaw datę";
            configuration.ImageFileName = "calendar.png";
            configuration.AddSection("Stany ilościowe na dany dzień");
            configuration.AddDataField("Data", "Kartoteki", "StanyNaDzien", EditorFieldType.Date);
            if (Controller.Update(configuration, 0))
            {
                Przelicz();
                Open();
            }
        }

        /// <summary>
        /// The setting is written before Open because OpenGrid reads the setting, not the option's
        /// checkmark, to choose the filter.
        /// </summary>
        private void UkryjZeroweClick(object sender, EventArgs e)
        {
            optionUkryj.Check = !optionUkryj.Check;
            Settings.WriteBool("Kartoteki", "UkryjKartoteki", optionUkryj.Check);
            Open();
        }

        private Option optionUkryj;

        private GridStanyNaDzienZestawienieIlosci gridStanyNaDzienZestawienieIlosci;
    }
}
