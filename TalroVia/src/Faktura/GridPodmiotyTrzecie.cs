/*
 * Grid of the third parties attached to a document, stored as NAGLOWEK_PODMIOT3 rows and edited
 * with EditorPodmiotTrzeci. The owning EditorDokument is kept and exposed through Naglowek.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
    public class GridPodmiotyTrzecie : Grid
    {
        EditorDokument naglowek;

        public GridPodmiotyTrzecie(EditorDokument naglowek)
        {
            this.naglowek = naglowek;
            this.TableName = "NAGLOWEK_PODMIOT3";
            this.Title = "Podmioty trzecie";
            this.ImageFileName = "kontrahenci.png";
            // Rows are ordered by ascending ID, and the locked sort keeps that order.
            this.SortColumn = "ID_NAGLOWEK_PODMIOT3";
            this.SortLocked = true;
            this.Editor = typeof(EditorPodmiotTrzeci);

            AddColumn("NIP", "NIP", GridColumnType.String);
            AddColumn("Nazwa", "NAZWA", GridColumnType.MultilineString);
            AddColumn("Adres", "ADRES", GridColumnType.String);
            AddColumn("Kod pocztowy", "KOD", GridColumnType.String);
            AddColumn("Miejscowość", "MIEJSCOWOSC", GridColumnType.String);
            AddColumn("Kraj odbiorcy", "KRAJ", GridColumnType.String);
            AddColumn("GLN odbiorcy", "GLN", GridColumnType.String);
            // The role column takes a Podmiot3Rola instance rather than a plain column type.
            AddColumn("Rola odbiorcy", "ROLA", new TalroVia.Rachunek.Podmiot3Rola());

            SetDefaultVisible("NAZWA, ROLA");
        }

        public EditorDokument Naglowek
        {
            get
            {
                return naglowek;
            }
        }

    }
}
