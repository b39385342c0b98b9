/*
 * Edits one VAT summary row of a document, then recomputes the totals on the document header.
 * Create takes the header editor from the owning BrowserZestawienieVAT and lays out złoty fields,
 * plus currency fields for currency documents. SaveData marks the row as changed and, for
 * non-currency documents, mirrors the złoty values into the currency columns. It then saves and
 * re-sums ZESTAWIENIE_VAT by RODZAJ into different header fields, depending on whether the
 * document is a correction, an advance or a final invoice.
 */
using System.Data;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Prezentuje na ekranie szczegóły pozycji zestawienia VAT należącej do dokumentu.
    /// </summary>
    public class EditorZestawienieVAT : Editor
    {
        /// <summary>
        /// This is assigned in Create, so SaveData needs Create to have run first on the same
        /// instance.
        /// </summary>
        private EditorDokument naglowek;

        public EditorZestawienieVAT()
        {
            TableName = "ZESTAWIENIE_VAT";
            DescriptionColumnName = "VAT_IDENTYFIKATOR";
            ImageFileName = "stawkivat.png";
        }

        /// <summary>
        /// Tworzy pola edycji pozycji zestawienia VAT.
        /// </summary>
        public override void Create()
        {
            // If OwnerView is not a BrowserZestawienieVAT, the as-cast yields null and reading
            // Naglowek throws.
            naglowek = (OwnerView as BrowserZestawienieVAT).Naglowek;

            // A currency document shows currency fields labelled with its symbol and then the
            // złoty fields; any other document shows only the złoty fields.
            if (Dokument.Walutowy(naglowek["ID_DOKUMENT"].AsLong))
            {
                AddSection("Sumy wartości w walucie");

                AddDataField("Wartość netto [" + naglowek["WALUTA_SYMBOL"].AsString + "]", "WARTOSC_NETTO", EditorFieldType.NaturalNumberDecimals, true, 0, "", null);
                AddDataField("Wartość VAT [" + naglowek["WALUTA_SYMBOL"].AsString + "]", "WARTOSC_VAT", EditorFieldType.NaturalNumberDecimals, true, 0, "", null);
                AddDataField("Wartość brutto [" + naglowek["WALUTA_SYMBOL"].AsString + "]", "WARTOSC_BRUTTO", EditorFieldType.NaturalNumberDecimals, true, 0, "", null);

                AddSeparator("Sumy wartości w przeliczeniu na złote");
            }
            else
            {
                AddSection("Sumy wartości");
            }

            AddDataField("Wartość netto [zł]", "WARTOSC_NETTO_PLN", EditorFieldType.NaturalNumberDecimals, true, 0, "", null);
            AddDataField("Wartość VAT [zł]", "WARTOSC_VAT_PLN", EditorFieldType.NaturalNumberDecimals, true, 0, "", null);
            AddDataField("Wartość brutto [zł]", "WARTOSC_BRUTTO_PLN", EditorFieldType.NaturalNumberDecimals, true, 0, "", null);
        }

        /// <summary>
        /// Zapisuje zmiany dokonane w pozycji zestawienia VAT i przelicza sumy dokumentu.
        /// </summary>
        protected override void SaveData()
        {
            this["ZMIENIONY"].Value = true;

            // For a non-currency document, the plain columns copy the złoty ones so both sums
            // agree; for example, WARTOSC_NETTO_PLN 100 makes WARTOSC_NETTO 100.
            if(!Dokument.Walutowy(naglowek["ID_DOKUMENT"].AsLong))
            {
                this["WARTOSC_NETTO"].Value = this["WARTOSC_NETTO_PLN"].Value;
                this["WARTOSC_VAT"].Value = this["WARTOSC_VAT_PLN"].Value;
                this["WARTOSC_BRUTTO"].Value = this["WARTOSC_BRUTTO_PLN"].Value;
            }

            // The sums below query ZESTAWIENIE_VAT through DataBase, so the edited row must be
            // stored before they run for its new values to count.
            base.SaveData();

            // Kind 1 is always summed, kinds 2 and 3 only for corrections, and kind 4 only for
            // advance or final invoices.
            for (int rodzaj = 1; rodzaj <= 4; rodzaj++)
            {

                if (rodzaj == 1
                    || (rodzaj == 2 && Dokument.Korekta(naglowek["ID_DOKUMENT"].AsLong))
                    || (rodzaj == 3 && Dokument.Korekta(naglowek["ID_DOKUMENT"].AsLong))
                    || (rodzaj == 4 && (Dokument.Zaliczka(naglowek["ID_DOKUMENT"].AsLong) || Dokument.Koncowa(naglowek["ID_DOKUMENT"].AsLong))))
                {
                    // This adds all six value columns over this header's rows of the current kind.
                    DataRow row = DataBase.TopSelect("SUM(WARTOSC_NETTO) AS SUMA_NETTO, SUM(WARTOSC_VAT) AS SUMA_VAT, SUM(WARTOSC_BRUTTO) AS SUMA_BRUTTO, SUM(WARTOSC_NETTO_PLN) AS SUMA_NETTO_PLN, SUM(WARTOSC_VAT_PLN) AS SUMA_VAT_PLN, SUM(WARTOSC_BRUTTO_PLN) AS SUMA_BRUTTO_PLN",
                        "ZESTAWIENIE_VAT",
                        "ID_NAGLOWEK = " + naglowek.Id + " AND RODZAJ = " + rodzaj,
                        "",
                        "");
                        
                    // Kind 4 is tested first, then correction kinds 2 and 3; whatever falls
                    // through, which is kind 1 given the filter above, fills the SUMA_* totals.
                    if ((Dokument.Zaliczka(naglowek["ID_DOKUMENT"].AsLong) || Dokument.Koncowa(naglowek["ID_DOKUMENT"].AsLong))
                        && rodzaj == 4)
                    {
                        naglowek["SUMA_NETTO_PRZED"].Value = row["SUMA_NETTO"];
                        naglowek["SUMA_VAT_PRZED"].Value = row["SUMA_VAT"];
                        naglowek["SUMA_BRUTTO_PRZED"].Value = row["SUMA_BRUTTO"];
                        naglowek["SUMA_NETTO_PRZED_PLN"].Value = row["SUMA_NETTO_PLN"];
                        naglowek["SUMA_VAT_PRZED_PLN"].Value = row["SUMA_VAT_PLN"];
                        naglowek["SUMA_BRUTTO_PRZED_PLN"].Value = row["SUMA_BRUTTO_PLN"];
                    }
                    else if(Dokument.Korekta(naglowek["ID_DOKUMENT"].AsLong) && rodzaj == 2)
                    {
                        naglowek["ROZNICA_NETTO"].Value = row["SUMA_NETTO"];
                        naglowek["ROZNICA_VAT"].Value = row["SUMA_VAT"];
                        naglowek["ROZNICA_BRUTTO"].Value = row["SUMA_BRUTTO"];
                        naglowek["ROZNICA_NETTO_PLN"].Value = row["SUMA_NETTO_PLN"];
                        naglowek["ROZNICA_VAT_PLN"].Value = row["SUMA_VAT_PLN"];
                        naglowek["ROZNICA_BRUTTO_PLN"].Value = row["SUMA_BRUTTO_PLN"];
                    }
                    else if (Dokument.Korekta(naglowek["ID_DOKUMENT"].AsLong) && rodzaj == 3)
                    {
                        // Kind 3 sums are stored negated; for example, a netto sum of -500 gives
                        // PRZED_NETTO 500.
                        naglowek["PRZED_NETTO"].Value = -Utils.ToDecimal(row["SUMA_NETTO"]);
                        naglowek["PRZED_VAT"].Value = -Utils.ToDecimal(row["SUMA_VAT"]);
                        naglowek["PRZED_BRUTTO"].Value = -Utils.ToDecimal(row["SUMA_BRUTTO"]);
                        naglowek["PRZED_NETTO_PLN"].Value = -Utils.ToDecimal(row["SUMA_NETTO_PLN"]);
                        naglowek["PRZED_VAT_PLN"].Value = -Utils.ToDecimal(row["SUMA_VAT_PLN"]);
                        naglowek["PRZED_BRUTTO_PLN"].Value = -Utils.ToDecimal(row["SUMA_BRUTTO_PLN"]);
                    }
                    else
                    {
                        naglowek["SUMA_NETTO"].Value = row["SUMA_NETTO"];
                        naglowek["SUMA_VAT"].Value = row["SUMA_VAT"];
                        naglowek["SUMA_BRUTTO"].Value = row["SUMA_BRUTTO"];
                        naglowek["SUMA_NETTO_PLN"].Value = row["SUMA_NETTO_PLN"];
                        naglowek["SUMA_VAT_PLN"].Value = row["SUMA_VAT_PLN"];
                        naglowek["SUMA_BRUTTO_PLN"].Value = row["SUMA_BRUTTO_PLN"];
                    }
                }

                // This sits outside the if, so it runs on every pass, but only kind 1 sets
                // SUMA_BRUTTO. For example, SUMA_BRUTTO 1230 with POTRACENIA 230 gives DO_ZAPLATY
                // 1000.
                naglowek["DO_ZAPLATY"].Value = naglowek["SUMA_BRUTTO"].AsDecimal - naglowek["POTRACENIA"].AsDecimal;
                // The złoty amount is SUMA_BRUTTO_PLN minus the same POTRACENIA value used on the
                // line above.
                naglowek["DO_ZAPLATY_PLN"].Value = naglowek["SUMA_BRUTTO_PLN"].AsDecimal - naglowek["POTRACENIA"].AsDecimal;
            }
        }
    }
}
