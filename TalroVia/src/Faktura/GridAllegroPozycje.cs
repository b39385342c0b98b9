/*
 * Lists order line items from ALLEGRO_POZYCJA, newest sale first, and opens EditorAllegroPozycja
 * for a row. BrowserAllegro shows this grid as a preview, and EditorAllegro embeds it as the
 * ordered items section.
 */
namespace TalroVia.Faktura
{
	using Galnevex.Library;
	using System;

	public class GridAllegroPozycje : Grid
	{
		protected override void Create()
		{
			this.TableName = "ALLEGRO_POZYCJA";
			this.Title = "Pozycje";
			this.ImageFileName = "kartoteki.png";
			this.SortColumn = "DATA_SPRZEDAZY";
			this.SortDescending = true;
			this.Editor = typeof(EditorAllegroPozycja);

			AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.DateTime);
			AddColumn("Nazwa aukcji",  "TYTUL", GridColumnType.Text);
			AddColumn("Nazwa towaru",  "NAZWA", GridColumnType.Text);
			AddColumn("Cena brutto", "CENA_BRUTTO", GridColumnType.Real);
			AddColumn("Stawka VAT [%]", "VAT_STAWKA", GridColumnType.Int);
			AddColumn("Ilość", "ILOSC", GridColumnType.Double);
		}
	}
}
