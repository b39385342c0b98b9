/*
 * Lists each stock card's quantities received and issued between two user-chosen dates. Przelicz
 * totals movement lines in that range and stores them in KARTOTEKA's PRZYCHOD and ROZCHOD columns,
 * which the grid then displays. The range is kept in two "Kartoteki" settings. Przelicz and
 * OpenGrid both read it, and OpenGrid also passes it to the three preview grids so they show the
 * same period. Changing the range in the dialog recalculates first and reopens afterwards.
 */
using Galnevex.Library;
using TalroVia.Faktura;
using System;
using System.Data;

namespace TalroVia.Classes.Faktura
{
    public class BrowserZestawienieMagazynu : Browser
    {
        public BrowserZestawienieMagazynu()
        {
            DateTime dateFrom = Settings.ReadDate("Kartoteki", "ZestawienieMagazynuOd", DateTime.Now.AddYears(-1));
            DateTime dateTo = Settings.ReadDate("Kartoteki", "ZestawienieMagazynuDo", DateTime.Now);

            TableName = "KARTOTEKA";
            Title = "Zestawienie magazynu";
            ImageFileName = "zestawieniemagazynu.png";
            SortColumn = "IDENTYFIKATOR";

            AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
            AddColumn("Nazwa", "NAZWA", GridColumnType.Text);
            AddColumn("Ilość przyjęta", "PRZYCHOD", GridColumnType.Quant + Settings.ReadInt("Ogolne", "PrecyzjaJM", 0));
            AddColumn("Ilość wydana", "ROZCHOD", GridColumnType.Quant + Settings.ReadInt("Ogolne", "PrecyzjaJM", 0));
            AddColumn("JM", "IDENTYFIKATOR", "JM", GridColumnType.String);

            // Services and composite items are excluded, since they carry no stock of their own.
            SetWhere(10, "USLUGA <> TRUE AND SKLADNIKI <> TRUE");

            // References to the previews are kept so OpenGrid can pass each of them the current
            // date range.
            AddGridPreview(browserKartotekiDokumenty = new BrowserKartotekiDokumenty(null));
            AddGridPreview(gridHistoriaObrotow = new GridHistoriaObrotow());
            AddGridPreview(gridHistoriaDostaw = new GridHistoriaDostaw());

            AddOption(UstawDatyClick, "Ustaw zakres dat", "calendar.png", "Ustaw zakres dat...", "Control,D", "Kliknij, aby ustawić zakres dat zestawienia...");

            IsDelete = false;
            IsPaste = false;
        }

        /// <summary>
        /// Rebuilds the received and issued totals for the stored date range in one transaction.
        /// </summary>
        private void Przelicz()
        {
            DateTime datafirstsell = Settings.ReadDate("Kartoteki", "ZestawienieMagazynuOd", DateTime.Now);
            DateTime datalastsell = Settings.ReadDate("Kartoteki", "ZestawienieMagazynuDo", DateTime.Now);

            DataBase.BeginTransaction();
            // All cards are cleared first so that a card with no movements in the new range shows
            // empty, not its totals from the previous range.
            DataBase.Command("UPDATE KARTOTEKA SET PRZYCHOD = NULL, ROZCHOD = NULL");
            // Lines with multiplier 1 count as received and lines with -1 as issued, and lines
            // with any other multiplier add to neither. The grouping on P.ID_KARTOTEKA yields one
            // row per card that has movements.
            string columns = "P.ID_KARTOTEKA, SUM(IIF(P.MNOZNIK = 1, P.ILOSC, 0)) AS PRZYCHOD, SUM(IIF(P.MNOZNIK = -1, P.ILOSC, 0)) AS ROZCHOD";
            string joinTables = "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK";
            // Only headers marked PRZELICZANY = 1 are counted. Both ends of the range are
            // inclusive by day: the upper bound is midnight after the "to" day. For example, from
            // D to D covers [D 00:00, D+1 00:00). Because the condition is on N's columns, lines
            // without a header drop out despite the outer join.
            string where = "N.PRZELICZANY = 1 AND N.DATA_SPRZEDAZY >= " + Utils.ToOADateString(datafirstsell.Date) + " AND N.DATA_SPRZEDAZY < " + Utils.ToOADateString(datalastsell.Date.AddDays(1));
            DataTable dataTable = DataBase.Select(columns, joinTables, where, "", "P.ID_KARTOTEKA");
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // A result row whose card cannot be opened for update is skipped.
                DataRow rowKartoteka = DataBase.Update("KARTOTEKA", Utils.ToLong(dataRow["ID_KARTOTEKA"]));
                if (rowKartoteka != null)
                {
                    rowKartoteka["PRZYCHOD"] = dataRow["PRZYCHOD"];
                    rowKartoteka["ROZCHOD"] = dataRow["ROZCHOD"];
                    DataBase.Post(rowKartoteka);
                }
            }
            DataBase.Commit();
        }

        public override void OpenGrid()
        {
            // The defaults are written, and a calculation run, only when neither bound is stored.
            // If just one bound exists, the other falls back to the current time when read, and no
            // recalculation happens here.
            if (!Settings.Exists("Kartoteki", "ZestawienieMagazynuOd") && !Settings.Exists("Kartoteki", "ZestawienieMagazynuDo"))
            {
                Settings.WriteDate("Kartoteki", "ZestawienieMagazynuOd", DateTime.Now);
                Settings.WriteDate("Kartoteki", "ZestawienieMagazynuDo", DateTime.Now);
                Przelicz();
            }
            DateTime dateFrom = Settings.ReadDate("Kartoteki", "ZestawienieMagazynuOd", DateTime.Now);
            DateTime dateTo = Settings.ReadDate("Kartoteki", "ZestawienieMagazynuDo", DateTime.Now);
            SetInformation("Zestawienie magazynu", Utils.ToDateString(dateFrom) + " - " + Utils.ToDateString(dateTo), "calendar.png");
            // The previews receive the range before base.OpenGrid, so their contents match the
            // period of the totals.
            browserKartotekiDokumenty.UstawZakresDat(dateFrom, dateTo);
            gridHistoriaObrotow.UstawZakresDat(dateFrom, dateTo);
            gridHistoriaDostaw.UstawZakresDat(dateFrom, dateTo);
            base.OpenGrid();
        }

        private void UstawDatyClick(object sender, EventArgs e)
        {
            Configuration configuration = new Configuration();
            configuration.IsTabs = false;
            configuration.Title = "Ustaw zakres dat";
            configuration.ImageFileName = "calendar.png";
            configuration.AddSection("Zakres dat zestawienia");
            configuration.AddDataField("Od dnia", "Kartoteki", "ZestawienieMagazynuOd", EditorFieldType.Date);
            configuration.AddDataField("Do dnia", "Kartoteki", "ZestawienieMagazynuDo", EditorFieldType.Date);
            // Both bounds are written to the settings by the dialog. Przelicz must run before
            // Open, otherwise the grid would reload totals from the old range.
            if (Controller.Update(configuration, 0))
            {
                Przelicz();
                Open();
            }
        }

        private BrowserKartotekiDokumenty browserKartotekiDokumenty;

        private GridHistoriaObrotow gridHistoriaObrotow;

        private GridHistoriaDostaw gridHistoriaDostaw;
    }
}
