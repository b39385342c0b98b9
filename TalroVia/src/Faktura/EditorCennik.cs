/*
 * Edits one WARUNKI price row. A new row is seeded from a KARTOTEKA row that the user picks, and
 * net and gross prices are then kept consistent through KalkulatorCen. A VAT change reroutes to a
 * net or gross recalculation, and each price edit writes its counterpart.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class EditorCennik : Editor
    {
        public EditorCennik()
            : base()
        {
            this.TableName = "WARUNKI";
            this.ImageFileName = "cennik.png";
        }

        public override void Create()
        {
            // POLA DANYCH
            this.AddSection("Cena indywidualna");
            this.AddDataField("Cena netto [" + Waluta.Symbol() + "]", "CENA_NETTO", EditorFieldType.Decimal);
            this.AddDataField("Stawka VAT", "ID_VAT", "ID_VAT", "IDENTYFIKATOR", "VAT", "", "IDENTYFIKATOR", true, typeof(BrowserVAT), "ID_VAT");
            this.AddDataField("Cena brutto [" + Waluta.Symbol() + "]", "CENA_BRUTTO", EditorFieldType.Decimal);
        }

        protected override void SetDefault()
        {
            // The KARTOTEKA row chosen here supplies the item link, its VAT rate, identifier, EAN
            // and KOD. If the user picks nothing, BrowserOpen returns false and Abort is called
            // with an empty message.
            BrowserKartoteki browser = new BrowserKartoteki();

            if (Controller.BrowserOpen(browser, true))
            {
                this["ID_KARTOTEKA"].Value = browser.Row["ID_KARTOTEKA"];
                this["ID_VAT"].Value = browser.Row["ID_VAT"];
                this["IDENTYFIKATOR"].Value = browser.Row["IDENTYFIKATOR"];
                this["EAN"].Value = browser.Row["EAN"];
                this["KOD"].Value = browser.Row["KOD"];
            }
            else
                Abort("");
        }

        protected override void ValueChanged(EditorField editorField)
        {
            KalkulatorCen k = new KalkulatorCen();

            // A VAT change recomputes prices from the leading one. When setting
            // Ogolne/WyliczanieCen is 1, gross is computed from net. For any other value,
            // including the default 0, net is computed from gross.
            if (editorField.ColumnName == "ID_VAT")
            {
                if (Galnevex.Library.Settings.ReadInt("Ogolne", "WyliczanieCen", 0) == 1)
                    ValueChanged(this["CENA_NETTO"]);
                else
                    ValueChanged(this["CENA_BRUTTO"]);

                return;
            }

            if (editorField.ColumnName == "CENA_NETTO")
            {
                // The derived write sits between LockNotify and UnlockNotify. Nothing between them
                // returns, so the unlock is always reached.
                LockNotify();
                // The calculator receives the net price, the ID_VAT value and
                // IloscMiejscCena.LiczbaMiejsc.
                this["CENA_BRUTTO"].Value = k.ObliczBruttoOdNetto(this["CENA_NETTO"].AsDecimal, this["ID_VAT"].AsLong, IloscMiejscCena.LiczbaMiejsc);
                UnlockNotify();
                return;
            }

            if (editorField.ColumnName == "CENA_BRUTTO")
            {
                LockNotify();
                this["CENA_NETTO"].Value = k.ObliczNettoOdBrutto(this["CENA_BRUTTO"].AsDecimal, this["ID_VAT"].AsLong, IloscMiejscCena.LiczbaMiejsc);
                UnlockNotify();
                return;
            }
        }

        /// <summary>
        /// No cross-field checks are made; every row passes with an empty message.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            message = "";
            return true;
        }
    }
}
