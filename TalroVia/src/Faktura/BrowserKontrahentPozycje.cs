/*
 * A read-only list of document line items (POZYCJA), each shown with its document header,
 * counterparty and document definition. The newest issue date comes first. The constructor builds
 * the query, adds the columns, hides lines whose header is cancelled, and picks which columns show
 * by default. `OpenGrid` briefly rewrites some sort column names into table-qualified expressions
 * while the base class opens the grid, then puts the stored name back.
 */
using Galnevex.Library;
using System.Text;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Przeglądarka towarów i usług kontrahenta (pozycji dokumentów handlowych).
    /// </summary>
    public class BrowserKontrahentPozycje : Browser
    {
        #region Public

        #region Constructors

        /// <summary>
        /// Tworzy klasę.
        /// </summary>
        public BrowserKontrahentPozycje()
        {
            base.TableName = "POZYCJA";
            this.Title = "Towary i usługi";
            base.ImageFileName = "kartoteki.png";

            StringBuilder sb = new StringBuilder();

            // The default sort is by the header's issue date, descending, so the most recently
            // issued documents appear first.
            base.SortColumn = "DATA_WYSTAWIENIA";
            base.SortDescending = true;

            sb.AppendLine("SELECT");
            sb.AppendLine("P.*,");
            sb.AppendLine("T1592396184.NUMER, T1592396184.DATA_WYSTAWIENIA, T1592396184.DATA_SPRZEDAZY, T1592396184.WALUTA_IDENTYFIKATOR,");
            sb.AppendLine("D.RODZAJ, D.NAZWA AS DOKUMENT_NAZWA");
            // Left joins keep every line item even when it has no matching header, counterparty or
            // document definition; the joined columns are then null.
            sb.AppendLine("FROM (((POZYCJA P");
            sb.AppendLine("LEFT OUTER JOIN NAGLOWEK T1592396184 ON P.ID_NAGLOWEK = T1592396184.ID_NAGLOWEK)");
            sb.AppendLine("LEFT OUTER JOIN KONTRAHENT K ON K.ID_KONTRAHENT = T1592396184.ID_KONTRAHENT)");
            sb.AppendLine("LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = T1592396184.ID_DOKUMENT)");

            base.SetQuery(sb.ToString());

            // The document type column is only added when `Faktura.JestSprzedazMagazyn` is set,
            // and the default visible list below includes `RODZAJ` under the same condition.
            if (Faktura.JestSprzedazMagazyn)
                this.AddColumn("Typ dokumentu", "RODZAJ", new DokumentTyp());

            this.AddColumn("Rodzaj dokumentu", "DOKUMENT_NAZWA");
            this.AddColumn("Numer dokumentu", "NUMER");
            this.AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
            this.AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.Date);
            this.AddColumn("Nazwa towaru lub usługi", "NAZWA", GridColumnType.Text);
            this.AddColumn("GTIN", "GTIN");
            this.AddColumn("Kod kreskowy", "EAN");
            // The caption of the `KOD` column is read from the "Ogolne"/"Cecha" setting, so it can
            // be blank when that setting is unset.
            this.AddColumn(Settings.ReadString("Ogolne", "Cecha", ""), "KOD");
            this.AddColumn("PKWiU / CN", "PKWIU");
            this.AddColumn("PKOB", "PKOB");
            this.AddColumn("JM", "JM_IDENTYFIKATOR");
            // The quantity column type is computed as an offset from `Decimal0`; for example,
            // `PrecyzjaJM` = 3 picks the enum member three positions after `Decimal0`.
            this.AddColumn("Ilość", "ILOSC", (GridColumnType)((int)GridColumnType.Decimal0 + Settings.ReadInt("Ogolne", "PrecyzjaJM", 0)));
            this.AddColumn("Cena netto", "CENA", IloscMiejscCena.GridColumnType);
            this.AddColumn("Cena brutto", "CENA_BRUTTO", IloscMiejscCena.GridColumnType);
            this.AddColumn("Cena netto po rabacie", "CENA_NETTO_RABAT", IloscMiejscCena.GridColumnType);
            this.AddColumn("Cena brutto po rabacie", "CENA_BRUTTO_RABAT", IloscMiejscCena.GridColumnType);
            this.AddColumn("Rabat [%]", "RABAT", GridColumnType.Percent);
            this.AddColumn("Wartość netto [zł]", "WARTOSC_NETTO_PLN", GridColumnType.Currency);
            this.AddColumn("Stawka VAT", "VAT_IDENTYFIKATOR");
            this.AddColumn("Wartość VAT [zł]", "WARTOSC_VAT_PLN", GridColumnType.Currency);
            this.AddColumn("Wartość brutto [zł]", "WARTOSC_BRUTTO_PLN", GridColumnType.Currency);
            this.AddColumn("Wartość netto", "WARTOSC_NETTO", GridColumnType.Currency);
            this.AddColumn("Wartość VAT", "WARTOSC_VAT", GridColumnType.Currency);
            this.AddColumn("Wartość brutto", "WARTOSC_BRUTTO", GridColumnType.Currency);
            this.AddColumn("Waluta", "WALUTA_IDENTYFIKATOR");
            // Lines whose header is not cancelled pass this filter, and so do lines with no
            // header, because the left join leaves `ANULOWANY` null for them.
            base.SetWhere(20, "T1592396184.ANULOWANY = FALSE OR T1592396184.ANULOWANY IS NULL");

            if (Faktura.JestSprzedazMagazyn)
                this.SetDefaultVisible("RODZAJ, DOKUMENT_NAZWA, NUMER, DATA_WYSTAWIENIA, NAZWA, JM_IDENTYFIKATOR, ILOSC, CENA_NETTO, VAT_IDENTYFIKATOR, CENA_BRUTTO, WARTOSC_NETTO, WARTOSC_VAT, WARTOSC_BRUTTO, WALUTA_IDENTYFIKATOR");
            else
                this.SetDefaultVisible("DOKUMENT_NAZWA, NUMER, DATA_WYSTAWIENIA, NAZWA, JM_IDENTYFIKATOR, ILOSC, CENA_NETTO, VAT_IDENTYFIKATOR, CENA_BRUTTO, WARTOSC_NETTO, WARTOSC_VAT, WARTOSC_BRUTTO, WALUTA_IDENTYFIKATOR");

            base.IsReadOnly = true;
            base.IsPrint = false;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Otwiera siatkę.
        /// </summary>
        public override void OpenGrid()
        {
            // `NAZWA`, `KOD` and `RABAT` are prefixed with the line item alias `P`, and
            // `DOKUMENT_NAZWA` is replaced by the expression it aliases. For example, "KOD"
            // becomes "P.KOD" only while `base.OpenGrid` runs.
            bool fixSortName = false;
            string oldSortColumn = base.SortColumn;

            if (base.SortColumn == "NAZWA" || base.SortColumn == "KOD" || base.SortColumn == "RABAT")
            {
                base.SortColumn = "P." + base.SortColumn;
                fixSortName = true;
            }
            else if (base.SortColumn == "DOKUMENT_NAZWA")
            {
                base.SortColumn = "D.NAZWA";
                fixSortName = true;
            }

            base.OpenGrid();

            // Restoring the old name keeps `SortColumn` equal to the grid column's own name after
            // the query has run.
            if (fixSortName)
                base.SortColumn = oldSortColumn;
        }

        #endregion Methods

        #endregion Public
    }
}
