using System;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Edytor okresów rejestru VAT
    /// </summary>
    public class EditorPodatekVAT : Editor
    {
        /// <summary>
        /// Konstruktor edytora
        /// </summary>
        public EditorPodatekVAT()
        {
            //ustawienie właściwości obsługi edytora
            TableName = "PODATEK_VAT";
            ImageFileName = "podatekvat.png";
        }

        /// <summary>
        /// Utwórz edytor
        /// </summary>
        public override void Create()
        {
            //okres rozliczeniowy
            AddSection("Okres rozliczeniowy");
            // Only the period start and end are passed true, so the payment deadline may stay
            // empty.
            AddDataField("Okres od", "OKRES_OD", EditorFieldType.Date, true);
            AddDataField("Okres do", "OKRES_DO", EditorFieldType.Date, true);
            AddDataField("Termin płatności", "TERMIN", EditorFieldType.Date);

            //informacje o VAT
            AddSection("Rozliczenie VAT", "podatekvat.png");
            AddDataField("Kwota podatku [zł]", "KWOTA", EditorFieldType.Currency);
            AddDataField("Nadwyżka podatku naliczonego [zł]", "NADWYZKA", EditorFieldType.Currency);
            AddDataField("ID deklaracji", "ID_DEKLARACJA", EditorFieldType.Int);
            AddDataField("Nowy wpis", "NOWY_WPIS", EditorFieldType.YesNo);

            //informacje o wpłatach
            AddSection("Status płatności", "podatekvat.png");
            AddDataField("Zapłacono", "ZAPLACONY", EditorFieldType.YesNo);
            AddDataField("Data opłacenia", "DATA_WPLATY", EditorFieldType.Date);
        }

        /// <summary>
        /// Ustaw wartości domyślne okresu VAT
        /// </summary>
        protected override void SetDefault()
        {
            //wartości domyślne dla nowego okresu
            DateTime okres = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            // A new record defaults to the current calendar month, for example 1 to 31 March.
            this["OKRES_OD"].Value = okres;
            this["OKRES_DO"].Value = okres.AddMonths(1).AddDays(-1);
            // The deadline is the 25th of the following month: the first of the month plus one
            // month plus 24 days, so for March it is 25 April.
            this["TERMIN"].Value = okres.AddMonths(1).AddDays(24);
            this["NOWY_WPIS"].Value = true;
            this["ZAPLACONY"].Value = false;
        }

        /// <summary>
        /// Obsługa zmian wartości w polach edytora
        /// </summary>
        /// <param name="editorField"></param>
        protected override void ValueChanged(EditorField editorField)
        {
            // The base handler runs first, and then the deadline is recomputed.
            base.ValueChanged(editorField);

            // Changing the period start always overwrites the deadline, even one entered by hand;
            // changing the period end leaves it as it is.
            if (editorField.ColumnName == "OKRES_OD")
                this["TERMIN"].Value = this["OKRES_OD"].AsDateTime.AddMonths(1).AddDays(24);
        }
    }
}
