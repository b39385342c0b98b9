/*
 * Lists the VAT summary rows of a single document in a grid. It shows either the złoty columns or
 * the document-currency columns. The constructor fixes the table, the row filter, the column set
 * and which actions are allowed. For the currency view, AfterOpen then puts the document's
 * currency symbol into the column captions. The header editor passed in is exposed as Naglowek so
 * that EditorZestawienieVAT can reach the document header.
 */
using Galnevex.Library;
using System.Data;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Browser przechowujący zestawienie VAT należące do dokumentu.
    /// </summary>
    public class BrowserZestawienieVAT : Browser
    {
        private EditorDokument editorDokument;
        private WidokZestawieniaVAT widokZestawieniaVAT;

        /// <summary>
        /// Tworzy przeglądarkę do wyświetlenia zestawienia VAT w wybranej walucie.
        /// </summary>
        /// <param name="editorDokument">Naglówek dokumentu, do którego należy zestawienie.</param>
        /// <param name="widokZestawieniaVAT">Waluta w jakej wyświetlane będą sumy.</param>
        public BrowserZestawienieVAT(EditorDokument editorDokument, WidokZestawieniaVAT widokZestawieniaVAT)
        {
            // The two known views get different names; any other enum value leaves Name unchanged.
            if (widokZestawieniaVAT == WidokZestawieniaVAT.PLN)
                Name = "BrowserZestawienieVATPLN";
            else if (widokZestawieniaVAT == WidokZestawieniaVAT.Waluta)
                Name = "BrowserZestawienieVATWaluta";

            this.editorDokument = editorDokument;
            this.widokZestawieniaVAT = widokZestawieniaVAT;

            TableName = "ZESTAWIENIE_VAT";
            Title = "Zestawienie VAT";
            ImageFileName = "stawkivat.png";
            SortLocked = true;
            Editor = typeof(EditorZestawienieVAT);
            // Only rows with RODZAJ = 1 are listed, even though the editor's save also sums kinds
            // 2 to 4.
            SetWhere(10, "RODZAJ = 1");

            AddColumn("Stawka VAT", "VAT_IDENTYFIKATOR", GridColumnType.Text);

            // The PLN view binds the *_PLN columns; any other view binds the plain columns, whose
            // captions AfterOpen completes.
            if (widokZestawieniaVAT == WidokZestawieniaVAT.PLN)
            {
                AddColumn("Wartość netto [zł]", "WARTOSC_NETTO_PLN", GridColumnType.Numeric);
                AddColumn("Wartość VAT [zł]", "WARTOSC_VAT_PLN", GridColumnType.Numeric);
                AddColumn("Wartość brutto [zł]", "WARTOSC_BRUTTO_PLN", GridColumnType.Numeric);
            }
            else
            {
                AddColumn("Wartość netto", "WARTOSC_NETTO", GridColumnType.Numeric);
                AddColumn("Wartość VAT", "WARTOSC_VAT", GridColumnType.Numeric);
                AddColumn("Wartość brutto", "WARTOSC_BRUTTO", GridColumnType.Numeric);
            }

            IsInsert = false;
            // This reads editorDokument through Naglowek, so it depends on the assignment above;
            // editing is enabled only when a header editor was supplied.
            IsUpdate = (Naglowek != null);
            IsDelete = false;
            IsPaste = false;
            IsPrint = false;
        }

        public override void AfterOpen()
        {
            base.AfterOpen();

            // Currency captions are set here rather than in the constructor, because the symbol
            // comes from the header or from a query.
            if (this.widokZestawieniaVAT != WidokZestawieniaVAT.PLN)
            {
                string symbolWaluty;
                // With no header editor, the symbol is read from the NAGLOWEK row whose
                // ID_NAGLOWEK equals FilterId, and "zł" is used when no row comes back.
                if (Naglowek == null)
                {
                    DataRow daneDokumentu = DataBase.TopSelect("WALUTA_SYMBOL", "NAGLOWEK", "ID_NAGLOWEK = " + FilterId.ToString(), "", "");
                    if (daneDokumentu != null)
                        symbolWaluty = daneDokumentu["WALUTA_SYMBOL"].ToString();
                    else
                        symbolWaluty = "zł";
                }
                else
                    symbolWaluty = Naglowek["WALUTA_SYMBOL"].AsString;

                // These keys exist only because the constructor took its non-PLN branch, which
                // matches the condition above.
                GridColumns["WARTOSC_NETTO"].Caption = "Wartość netto [" + symbolWaluty + "]";
                GridColumns["WARTOSC_VAT"].Caption = "Wartość VAT [" + symbolWaluty + "]";
                GridColumns["WARTOSC_BRUTTO"].Caption = "Wartość brutto [" + symbolWaluty + "]";
            }
        }

        public EditorDokument Naglowek
        {
            get
            {
                return editorDokument;
            }
        }
    }
}
