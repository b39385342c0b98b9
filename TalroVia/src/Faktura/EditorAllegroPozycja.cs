/*
 * Defines the form for one ALLEGRO_POZYCJA line item, which GridAllegroPozycje opens and describes
 * by NAZWA. Its fields mirror that grid's columns, from the sale date through the price and VAT
 * rate to the quantity.
 */
namespace TalroVia.Faktura
{
    using Galnevex.Library;
    using System;

    public class EditorAllegroPozycja : Editor
    {
        public EditorAllegroPozycja()
        {
            TableName = "ALLEGRO_POZYCJA";
            DescriptionColumnName = "NAZWA";
            ImageFileName = "allegro.png";
        }

        public override void Create()
        {
            AddSection("Dane");
            AddDataField("Data sprzedaży", "DATA_SPRZEDAZY", EditorFieldType.DateTime, false, 0, "", null);
            AddDataField("Nazwa aukcji", "TYTUL", EditorFieldType.TextBox, false, 0, "", null);
            AddDataField("Nazwa towaru", "NAZWA", EditorFieldType.TextBox, false, 0, "", null);
            AddDataField("Cena brutto", "CENA_BRUTTO", EditorFieldType.Numeric, false, 0, "", null);
            AddDataField("Stawka VAT [%]", "VAT_STAWKA", EditorFieldType.Int, false, 0, "", null);
            AddDataField("Ilość", "ILOSC", EditorFieldType.Double, false, 0, "", null);
        }

        /// <summary>
        /// The body is empty, so a new line item gets no defaults from this editor.
        /// </summary>
        protected override void SetDefault()
        {

        }
    }
}
