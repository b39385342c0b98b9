using System.Data;
using Galnevex.Library;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Document editor opened from the catalogue view; each selected catalogue item becomes one line
    /// of the new document.
    /// </summary>
    public class EditorDokumentKartoteka : EditorDokument
    {
        /// <summary>
        /// The base Create must run first, because the lines are tied to this header's Id and read
        /// it through the header's grid of lines.
        /// </summary>
        public override void Create()
        {
            base.Create();

            if (OwnerView.SelectedCount == 0)
            {
                return;
            }

            foreach (DataRow row in DataBase.Select("ID_KARTOTEKA", "KARTOTEKA", "ID_KARTOTEKA IN (" + OwnerView.SelectedRowsIds + ")", "", "", 0, 0).Rows)
            {
                EditorPozycja editorPozycja = new EditorPozycja();

                editorPozycja.OwnerView = BrowserPozycje;
                editorPozycja["ID_NAGLOWEK"].Value = Id;
                // The catalogue id is set after Insert, so the line's own handling fills in the
                // name, unit and price from the item.
                editorPozycja.Insert();
                editorPozycja["ID_KARTOTEKA"].Value = row["ID_KARTOTEKA"];
                // Each item is added with quantity 1.
                editorPozycja["ILOSC"].Value = 1;
                editorPozycja.Commit();
            }
        }
    }
}
