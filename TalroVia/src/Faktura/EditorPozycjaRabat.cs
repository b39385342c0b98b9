/*
 * Defines editors for invoice line items and a set of document browsers. The discount editor
 * accepts a percentage strictly between 0 and 100, writes it to every selected row, and then has
 * the document header recalculate. The value-correction editor shows currency fields only for
 * foreign-currency documents; for other documents it copies the złoty values into the base value
 * columns before saving. Most browsers differ only in the filter they pass to SetWhere. One
 * browser builds its own item-to-header query with overdue columns and temporarily rewrites one
 * sort column while its grid opens.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.Faktura
{
    public class EditorPozycjaRabat : Editor
    {
        public EditorPozycjaRabat()
        {
            TableName = "POZYCJA";
            ImageFileName = "przecena.png";
        }

        public override void Create()
        {
            AddSection("Dane podstawowe"); 
            AddDataField("Procent rabatu [%]", "RABAT", EditorFieldType.Decimal, true);
        }

        public override bool AbsoluteValidation(out string message)
        {
            message = "";
            // Both bounds are exclusive: 0 and 100 are rejected, while a value such as 5.5 passes.
            if (this["RABAT"].AsDecimal <= 0 || this["RABAT"].AsDecimal >= 100)
            {
                message = "Rabat może przyjmować wyłącznie wartości większe od 0% i mniejsze od 100%.";
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Applies the entered discount to every row selected in the owning view, not just one.
        /// Each row is posted on its own, and the header recalculates the document once, after the
        /// loop.
        /// </summary>
        protected override void SaveData()
        {
            foreach (DataRow r in OwnerView.SelectedRows)
            {
                r.BeginEdit();
                // A zero discount is stored as null rather than 0.
                if (this["RABAT"].AsFloat != 0)
                    r["RABAT"] = this["RABAT"].AsFloat;
                else
                    r["RABAT"] = null;
                DataBase.Post(r);
            }

            (OwnerView as BrowserPozycje).Naglowek.PrzeliczDokument(true);
        }
    }

    public class EditorPozycjaPoprawWartosci : Editor
    {
        /// <summary>
        /// The header editor of the owning browser is captured in Create and read again in
        /// SaveData, so Create must run before any save.
        /// </summary>
        private EditorDokument naglowek;

        public EditorPozycjaPoprawWartosci()
        {
            TableName = "POZYCJA";
            DescriptionColumnName = "VAT_IDENTYFIKATOR";
            ImageFileName = "stawkivat.png";
        }

        public override void Create()
        {
            naglowek = (OwnerView as BrowserPozycje).Naglowek;

            // For a foreign-currency document, three fields in that currency come first, labelled
            // with its symbol. For example, with symbol EUR the first label reads "Wartość netto
            // [EUR]".
            if (Dokument.Walutowy(naglowek["ID_DOKUMENT"].AsLong))
            {
                AddSection("Wartości w walucie");
                AddDataField("Wartość netto [" + naglowek["WALUTA_SYMBOL"].AsString + "]", "WARTOSC_NETTO", EditorFieldType.Decimal, true);
                AddDataField("Wartość VAT [" + naglowek["WALUTA_SYMBOL"].AsString + "]", "WARTOSC_VAT", EditorFieldType.Decimal, true);
                AddDataField("Wartość brutto [" + naglowek["WALUTA_SYMBOL"].AsString + "]", "WARTOSC_BRUTTO", EditorFieldType.Decimal, true);
                AddSeparator("Wartości w przeliczeniu na złote");
            }
            else
                AddSection("Wartości");

            AddDataField("Wartość netto [zł]", "WARTOSC_NETTO_PLN", EditorFieldType.Decimal, true);
            AddDataField("Wartość VAT [zł]", "WARTOSC_VAT_PLN", EditorFieldType.Decimal, true);
            AddDataField("Wartość brutto [zł]", "WARTOSC_BRUTTO_PLN", EditorFieldType.Decimal, true);
        }

        protected override void SaveData()
        {
            // For a złoty document the currency fields are not shown. The base value columns are
            // therefore filled from the złoty fields before the base save, which keeps both sets
            // equal.
            if (!Dokument.Walutowy(naglowek["ID_DOKUMENT"].AsLong))
            {
                this["WARTOSC_NETTO"].Value = this["WARTOSC_NETTO_PLN"].Value;
                this["WARTOSC_VAT"].Value = this["WARTOSC_VAT_PLN"].Value;
                this["WARTOSC_BRUTTO"].Value = this["WARTOSC_BRUTTO_PLN"].Value;
            }
            base.SaveData();
        }
    }

    public class BrowserKartotekiDokumenty : BrowserDokumenty
    {
        /// <summary>
        /// An optional where clause is ANDed, in parentheses, after the fixed filter. Null or empty
        /// adds nothing.
        /// </summary>
        public BrowserKartotekiDokumenty(string where = null)
        {
            TableName = "NAGLOWEK";
            if (Faktura.JestSprzedazMagazyn)
                Title = "Dokumenty";
            else
                Title = "Faktury";
            ImageFileName = "dokumenty.png";
            SQL.AppendLine("SELECT");
            // Lists item rows under the header alias, joined to their header NK and document type
            // D. Each result row is one item carrying all header columns.
            SQL.AppendLine(DataFunctions.Alias("NAGLOWEK") + ".ID_POZYCJA, NK.*,");
            SQL.AppendLine("D.NAZWA AS DOKUMENT_NAZWA,");
            // Paid documents get a null due date and a null day count, so no deadline is shown for
            // them.
            SQL.AppendLine("IIF(ZAPLACONO = TRUE, NULL, DATA_TERMIN) AS DATA_TERMIN2,");
            SQL.AppendLine("IIF(ZAPLACONO = TRUE, NULL, DNI_TERMIN) AS DNI_TERMIN2,");
            // True when the due date has passed and the document is not settled.
            SQL.AppendLine("DATA_TERMIN < NOW AND NOT ROZLICZONY AS PO_TERMINIE,");
            // Counts days overdue. For example, an unsettled document due 10 days ago gives 10. A
            // difference of zero or less, or a settled document, gives null.
            SQL.AppendLine("IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL) AS ILOSC_DNI_PO_TERMINIE");
            SQL.AppendLine("FROM");
            SQL.AppendLine("((POZYCJA " + DataFunctions.Alias("NAGLOWEK"));
            SQL.AppendLine("LEFT OUTER JOIN NAGLOWEK NK ON " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK = NK.ID_NAGLOWEK)");
            SQL.AppendLine("LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = NK.ID_DOKUMENT)");
            // Excludes cancelled headers and items flagged ROZNICOWA, treating null in either
            // column as false.
            SetWhere(19, "((NK.ANULOWANY = FALSE OR NK.ANULOWANY IS NULL) AND (" + DataFunctions.Alias("NAGLOWEK") + ".ROZNICOWA = FALSE OR " + DataFunctions.Alias("NAGLOWEK") + ".ROZNICOWA IS NULL))" + (string.IsNullOrEmpty(where) ? "" : " AND (" + where + ")"));
            SubTitle = "towar lub usługa \"@NAZWA\"";
            IsDelete = false;
        }

        public void UstawZakresDat(DateTime dataOd, DateTime dataDo)
        {
            // Time parts are dropped, and the upper bound is the start of the day after dataDo,
            // exclusive. So dataOd equal to dataDo covers exactly that whole day.
            SetWhere(18, "DATA_SPRZEDAZY >= " + Utils.ToOADateString(dataOd.Date) + " AND DATA_SPRZEDAZY < " + Utils.ToOADateString(dataDo.Date.AddDays(1)));
        }

        /// <summary>
        /// A sort on ID_DOKUMENT is qualified with NK so that it uses the header column. The
        /// direction is folded into the column text and SortDescending is cleared, so the direction
        /// is not applied twice. Both values are restored after the grid opens, so the stored sort
        /// setting stays unchanged.
        /// </summary>
        public override void OpenGrid()
        {
            bool z = false;
            string sc = SortColumn;
            bool d = SortDescending;
            if (SortColumn == "ID_DOKUMENT")
            {
                if (SortDescending)
                    SortColumn = "NK.ID_DOKUMENT DESC";
                else
                    SortColumn = "NK.ID_DOKUMENT";
                SortDescending = false;
                z = true;
            }
            base.OpenGrid();
            if (z)
            {
                SortColumn = sc;
                SortDescending = d;
            }
        }
    }

    public class BrowserDokumentyParagony : BrowserDokumenty
    {
        public BrowserDokumentyParagony()
        {
            Title = "Paragony";
            SetWhere(15, DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (20)");
        }
    }

    public class BrowserDokumentyZaliczki : BrowserDokumenty
    {
        public BrowserDokumentyZaliczki()
        {
            Title = "Zaliczki";
            SetWhere(15, DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (21, 220)");
        }
    }

    public class BrowserDokumentyZamowieniaDoDostawcow : BrowserDokumenty
    {
        public BrowserDokumentyZamowieniaDoDostawcow()
        {
            Title = "Zamówienia dla dostawócw";
            // Filters to the type list that Dokument returns for supplier orders.
            SetWhere(16, DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZamowieniaDoDostawcow() + ")");
        }
    }

    public class BrowserDokumentyZamowieniaOdOdbiorcow : BrowserDokumenty
    {
        public BrowserDokumentyZamowieniaOdOdbiorcow()
        {
            Title = "Zamówienia od odbiorców";
            // Three type lists are ORed together: orders from customers, pro forma documents and
            // offers.
            SetWhere(16, "(" + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZamowieniaOdOdbiorcow() + ") OR " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyProforma() + ") OR " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + "))");
        }
    }

    public class BrowserDokumentySprzedazy : BrowserDokumenty
    {
        public BrowserDokumentySprzedazy()
        {
            Title = "Dokumenty sprzedaży";
            // Sales types, minus any type that also appears in the order, pro forma or offer
            // lists.
            SetWhere(16, DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ") AND NOT " +
                DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZamowienia() + ") AND NOT " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyProforma() + ") AND NOT " +
                DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + ")");
        }
    }

    public class BrowserDokumentyZakupu : BrowserDokumenty
    {
        public BrowserDokumentyZakupu()
        {
            Title = "Dokumenty zakupu";
            // Purchase types, minus those that are also supplier orders.
            SetWhere(16, DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ") AND NOT " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZamowieniaDoDostawcow() + ")");
        }
    }

    public class BrowserDokumentyMagazynowe : BrowserDokumenty
    {
        public BrowserDokumentyMagazynowe()
        {
            Title = "Dokumenty magazynowe";
            // Filters to the warehouse document type list only.
            SetWhere(16, DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyMagazynowe() + ")");
        }
    }
}
