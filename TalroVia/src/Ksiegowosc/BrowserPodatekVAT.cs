/*
 * Sets up the grid listing VAT periods from PODATEK_VAT, newest period first, with
 * EditorPodatekVAT opening a row. Create defines nine columns, shows seven at first, adds a date
 * tree over OKRES_OD and puts tax and surplus totals under the grid.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Przeglądarka okresów VAT
    /// </summary>
    public class BrowserPodatekVAT : Browser
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public BrowserPodatekVAT()
        {
            //ustawienie właściwości obsługi przeglądarki
            Title = "Podatek VAT";
            // The editor uses the same table name, so the rows listed here are the rows it edits.
            TableName = "PODATEK_VAT";
            SortColumn = "OKRES_OD";
            SortDescending = true;
            ImageFileName = "podatekvat.png";
            Editor = typeof(EditorPodatekVAT);
        }

        /// <summary>
        /// Utwórz przeglądarkę
        /// </summary>
        protected override void Create()
        {
            //dodajemy kolumny do przeglądarki
            //elementy podstawowe
            AddColumn("Okres od", "OKRES_OD", GridColumnType.Date);
            AddColumn("Okres do", "OKRES_DO", GridColumnType.Date);
            AddColumn("Termin płatności", "TERMIN", GridColumnType.Date);
            AddColumn("Kwota podatku [zł]", "KWOTA", GridColumnType.Currency);
            AddColumn("Nadwyżka [zł]", "NADWYZKA", GridColumnType.Currency);
            AddColumn("Zapłacono", "ZAPLACONY", GridColumnType.YesNo);
            AddColumn("Data opłacenia", "DATA_WPLATY", GridColumnType.Date);
            // ID_DEKLARACJA and NOWY_WPIS are defined as columns but left out of the default
            // visible set below, so they show only when the user turns them on.
            AddColumn("ID deklaracji", "ID_DEKLARACJA", GridColumnType.Int);
            AddColumn("Nowy wpis", "NOWY_WPIS", GridColumnType.YesNo);

            //ustawiamy kolumny początkowo widoczne
            SetDefaultVisible("OKRES_OD, OKRES_DO, TERMIN, KWOTA, NADWYZKA, ZAPLACONY, DATA_WPLATY");

            //menu drzewa okresów rejestru VAT
            SetLeftTopTreeDate("Okresy VAT", "OKRES_OD", "PODATEK_VAT");

            //pod przeglądarką sumy
            AddSum("Suma podatku", "KWOTA", "zł");
            AddSum("Suma nadwyżek", "NADWYZKA", "zł");
        }
    }
}
