/*
 * A grid of the extra descriptions (`DODATKOWY_OPIS`), showing the order number, key and value of
 * each entry.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Siatka dodatkowych opisów.
    /// </summary>
    public class GridDokumentOpisy : Grid
    {
        /// <summary>
        /// Tworzy klasę.
        /// </summary>
        public GridDokumentOpisy()
        {
            base.TableName = "DODATKOWY_OPIS";
            this.Title = "Dodatkowe opisy";
            base.ImageFileName = "opisy.png";
            // Adding or editing a row opens `EditorDokumentOpis`, which rejects an order number
            // below 1.
            base.Editor = typeof(EditorDokumentOpis);

            this.AddColumn("Lp", "LP", GridColumnType.Integer);
            this.AddColumn("Klucz", "KLUCZ", GridColumnType.Text);
            this.AddColumn("Wartość", "WARTOSC", GridColumnType.Text);
        }
    }
}
