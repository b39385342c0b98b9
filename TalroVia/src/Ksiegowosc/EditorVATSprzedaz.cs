/*
 * Edits one row of the VATSPRZEDAZ sales register. Create lays out the form, then unpacks the
 * stored OZNACZENIA_GTU and OZNACZENIA_PROCEDUR bit masks and RODZAJ_OO into separate checkbox
 * fields. SaveData packs those checkboxes back into the same columns and recomputes the tax and
 * gross totals before calling the base save. While the user types, ValueChanged keeps net, VAT and
 * gross of each rate in step through the price calculator, refreshes the totals, and fills
 * counterparty data from a NIP lookup or the KONTRAHENT table. AbsoluteValidation refuses closed
 * periods and empty numbers, and asks before saving a number already used that year.
 */
using Galnevex.Library;
using TalroVia.Faktura;
using System;
using System.Data;

namespace TalroVia.Ksiegowosc
{
    public class EditorVATSprzedaz : EdytorKsiegowy
    {
        /// <summary>
        /// Shared by every ValueChanged call to derive the other two of net, VAT and gross for a
        /// rate, rounded to 2 decimal places.
        /// </summary>
        private TalroVia.Faktura.KalkulatorCen kalkulatorCen;

        public EditorVATSprzedaz()
        {
            base.TableName = "VATSPRZEDAZ";
            base.ImageFileName = "rejestrvatsprzedazy.png";
            base.UstawDane("VATSPRZEDAZ", "DATA_UJECIA", "ID_VATSPRZEDAZ_RODZAJ, DATA_UJECIA, DATA_SPRZEDAZY, ID_VATSPRZEDAZ", 1, true);
            this.kalkulatorCen = new TalroVia.Faktura.KalkulatorCen();
        }

        public override void Create()
        {
            base.Create();
            base.AddSection("Dane podstawowe");
            base.AddDataField("Rodzaj rejestru", "ID_VATSPRZEDAZ_RODZAJ", "ID_VATSPRZEDAZ_RODZAJ", "IDENTYFIKATOR", "VATSPRZEDAZ_RODZAJ", "", "IDENTYFIKATOR", false, typeof(BrowserVATSprzedazRodzaje), "ID_VATSPRZEDAZ_RODZAJ", false);
            base.AddDataField("Numer faktury", "NUMER", EditorFieldType.STRING, true, 0, "", null);
            base.AddDataField("Numer KSeF", "KSEF", EditorFieldType.STRING, false, 0, "", null);
            base.AddDataField("Data ujęcia", "DATA_UJECIA", EditorFieldType.DATE, true, 0, "", null);
            base.AddDataField("Data sprzedaży", "DATA_SPRZEDAZY", EditorFieldType.DATE, true, 0, "", null);
            base.AddDataField("Data wystawienia", "DATA_WYSTAWIENIA", EditorFieldType.DATE, true, 0, "", null);
            base.AddSeparator("Kontrahent");
            base.AddDataField("Numer identyfikacyjny", "NIP", EditorFieldType.NIP, false, 0, "", null);
            base.AddDataField("Nazwa (imię i nazwisko)", "FIRMA", typeof(BrowserKontrahenci), "NAZWA", EditorFieldType.STRING, true);
            base.AddDataField("Adres (siedziba)", "ADRES", EditorFieldType.STRING, true, 0, "", null);
            base.AddSeparator("Kwoty");
            base.AddDataField("Wartość sprzedaży brutto [zł]", "SPRZEDAZ_BRUTTO", EditorFieldType.MONEY, false, 0, "", null);
            base.AddSection("Kwoty");
            base.AddSeparator("Sprzedaż według stawki 23%");
            base.AddDataField("Wartość brutto 23% [zł]", "BRUTTO23", EditorFieldType.MONEY, false, 0, "", null);
            base.AddDataField("Wartość netto 23% [zł]", "NETTO23", EditorFieldType.MONEY, false, 0, "", null);
            base.AddDataField("Wartość VAT 23% [zł]", "VAT23", EditorFieldType.MONEY, false, 0, "", null);
            base.AddSeparator("Sprzedaż według stawki 8%");
            base.AddDataField("Wartość brutto 8% [zł]", "BRUTTO8", EditorFieldType.MONEY, false, 0, "", null);
            base.AddDataField("Wartość netto 8% [zł]", "NETTO8", EditorFieldType.MONEY, false, 0, "", null);
            base.AddDataField("Wartość VAT 8% [zł]", "VAT8", EditorFieldType.MONEY, false, 0, "", null);
            base.AddSeparator("Sprzedaż według stawki 5%");
            base.AddDataField("Wartość brutto 5% [zł]", "BRUTTO5", EditorFieldType.MONEY, false, 0, "", null);
            base.AddDataField("Wartość netto 5% [zł]", "NETTO5", EditorFieldType.MONEY, false, 0, "", null);
            base.AddDataField("Wartość VAT 5% [zł]", "VAT5", EditorFieldType.MONEY, false, 0, "", null);
            base.AddSeparator("Pozostałe");
            base.AddDataField("Sprzedaż krajowa 0% [zł]", "KRAJOWA0", EditorFieldType.MONEY, false, 0, "", null);
            base.AddDataField("WDT [zł]", "WDT", EditorFieldType.MONEY, false, 0, "", null);
            base.AddDataField("WŚU [zł]", "WSU", EditorFieldType.MONEY, false, 0, "", null);
            base.AddDataField("Eksport 0% [zł]", "EKSPORT0", EditorFieldType.MONEY, false, 0, "", null);
            base.AddDataField("Sprzedaż zwolniona [zł]", "SPRZEDAZ_ZWOLNIONA", EditorFieldType.MONEY, false, 0, "", null);
            base.AddDataField("Odwrotne obciążenie [zł]", "ODWROTNE_OBCIAZENIE", EditorFieldType.MONEY, false, 0, "", null);

            base.AddSection("Płatność");
            base.AddDataField("Zapłacono", "ZAPLACONO", EditorFieldType.BOOL, false, 0, "", null);
            base.AddDataField("Termin płatności", "DATA_TERMIN", EditorFieldType.DATE, false, 0, "", null);

            base.AddSection("Opcje");
            base.AddDataField("Oznaczenie dowodu sprzedaży", "OZNACZENIE_SPRZEDAZY", new TypDokumentuSprzedazy(), false, null, false);
            base.AddDataField("Nabywca usługi zobowiązany do zapłaty VAT", "ART100", EditorFieldType.BOOL, false, 0, "", null);
            base.AddDataField("Transakcja trójstronna", "TRANSAKCJA_TROJSTRONNA", EditorFieldType.BOOL, false, 0, "", null);
            // These two fields use their labels as column names and stand in for RODZAJ_OO: Create
            // fills them from it, SaveData writes it back from them, and ValueChanged clears one
            // when the other is ticked.
            base.AddDataField("Świadczenie usług", "Świadczenie usług", EditorFieldType.BOOL, false, 0, "", null);
            base.AddDataField("Dostawa towarów", "Dostawa towarów", EditorFieldType.BOOL, false, 0, "", null);
            base.AddDataField("Metoda podzielonej płatności", "SPLIT_PAYMENT", EditorFieldType.BOOL, false, 0, "", null);
            base.AddDataField("Ulga za złe długi", "ULGA_ZA_ZLE_DLUGI", EditorFieldType.BOOL, false, 0, "", null);
            base.AddDataField("VAT-OSS", "JEST_VATOSS", EditorFieldType.BOOL, false, 0, "", null);

            base.AddSection("GTU");
            // Each GTU_nn checkbox maps to bit nn of OZNACZENIA_GTU through MaskaGTU and
            // UstawOznaczeniaZMaski, so the number in the column name must match its bit.
            base.AddDataField("GTU 01 - Dostawa napojów alkoholowych", "GTU_01", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 02 - Dostawa towarów, o których mowa w art. 103 ust. 5aa ustawy.", "GTU_02", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 03 - Dostawa oleju opałowego oraz smarówowych", "GTU_03", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 04 - Dostawa wyrobów tytoniowych oraz płynu do papierosów elektronicznych", "GTU_04", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 05 - Dostawa odpadów", "GTU_05", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 06 - Dostawa urządzeń elektronicznych oraz części i materiałów do nich", "GTU_06", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 07 - Dostawa pojazdów oraz części samochodowych", "GTU_07", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 08 - Dostawa metali szlachetnych oraz nieszlachetnych", "GTU_08", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 09 - Dostawa leków oraz wyrobów medycznych", "GTU_09", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 10 - Dostawa budynków, budowli i gruntów", "GTU_10", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 11 - Świadczenie usług w zakresie przenoszenia uprawnień do emisji gazów cieplarnianych", "GTU_11", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 12 - Świadczenie usług o charakterze niematerialnym", "GTU_12", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("GTU 13 - Świadczenie usług transportowych i gospodarki magazynowej", "GTU_13", EditorFieldType.BOOLLIST, false, 0, "", null);

            base.AddSection("Procedury");
            // Procedure checkboxes map to bits of OZNACZENIA_PROCEDUR that do not follow the
            // listing order: WSTO_EE is bit 14, IED is bit 15, TP to B_MPV_PROWIZJA are bits 3 to
            // 12, and MPP is bit 13.
            base.AddDataField("WSTO_EE - Wewnątrzwspólnotowa sprzedaż na odległość oraz usługi TBE", "WSTO_EE", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("IED - Dostawa przez interfejs elektroniczny poza procedurą szczególną", "IED", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("TP - Istniejące powiązania między nabywcą a dostawcą towarów lub usługodawcą", "TP", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("TT_WNT - Wewnątrzwspólnotowe nabycie towarów przez drugiego podatnika VAT", "TT_WNT", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("TT_D - Dostawa towarów poza kraj dokonana przez drugiego podatnika VAT", "TT_D", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("MR_T - Świadczenie usług turystyki opodatkowane na zasadach marży", "MR_T", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("MR_UZ - Dostawa towarów używanych, dzieł sztuki, przedmiotów kolekcjonerskich i antyków", "MR_UZ", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("I_42 - WDT następująca po imporcie w ramach procedury celnej 42 (import)", "I_42", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("I_63 - WDT następująca po imporcie w ramach procedury celnej 63 (import)", "I_63", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("B_SPV - Transfer bonu dokonany przez podatnika działającego we własnym imieniu", "B_SPV", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("B_SPV_DOSTAWA - Dostawa towarów i usług, których dotyczy bon na rzecz emitenta bonu", "B_SPV_DOSTAWA", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("B_MPV_PROWIZJA - Pośrednictwo oraz usługi dotyczące transferu bonów różnego przeznaczenia", "B_MPV_PROWIZJA", EditorFieldType.BOOLLIST, false, 0, "", null);
            base.AddDataField("MPP - Mechanizm podzielonej płatności", "MPP", EditorFieldType.BOOLLIST, false, 0, "", null);

            // Must run after all the fields above exist, since both calls write into them;
            // SaveData performs the reverse conversion.
            this.UstawOznaczeniaZMaski();
            this.UstawRodzajOdwrotnegoObciazeniaZPola();
        }

        protected override void SetDefault()
        {
            base.SetDefault();
            base["ID_VATSPRZEDAZ_RODZAJ"].Value = 2;
            base["JEST_ODWROTNE_OBCIAZENIE"].Value = false;
            base["TRANSAKCJA_TROJSTRONNA"].Value = false;
            base["JEST_IMPORT_TOWAROW"].Value = false;
            base["JEST_IMPORT_USLUG"].Value = false;
            base["JEST_KOREKTA_OSS"].Value = false;
            base["SPLIT_PAYMENT"].Value = false;
            // -1 marks neither reverse-charge kind; the settings below may replace it, and
            // DostawaTowarow wins when both settings are on.
            base["RODZAJ_OO"].Value = -1;

            if (Settings.ReadBool("VAT", "DostawaTowarow", false))
            {
                base["RODZAJ_OO"].Value = 0;
                base["Dostawa towarów"].Value = true;
            }
            else if (Settings.ReadBool("VAT", "SwiadczenieUslug", false))
            {
                base["RODZAJ_OO"].Value = 1;
                base["Świadczenie usług"].Value = true;
            }

            // All four dates start from ZwrocDate: the sale and booking dates copy the issue date,
            // and the due date copies the sale date, which holds that same value.
            base["DATA_WYSTAWIENIA"].Value = ZwrocDate;
            base["DATA_SPRZEDAZY"].Value = base["DATA_WYSTAWIENIA"].Value;
            base["DATA_UJECIA"].Value = base["DATA_WYSTAWIENIA"].Value;
            base["ZAPLACONO"].Value = false;
            base["DATA_TERMIN"].Value = base["DATA_SPRZEDAZY"].Value;
            base["ULGA_ZA_ZLE_DLUGI"].Value = false;
            base["ART100"].Value = false;
            base["JEST_VATOSS"].Value = false;

            // A nonzero setting n sets bit n, the same layout MaskaGTU uses; for example, 5 gives
            // 1 << 5 = 32, the GTU_05 bit. Only the mask column is set here, not the GTU_nn
            // checkboxes.
            int domyslneGTU = Settings.ReadInt("VAT", "DomyslneGTU", 0L);

            if (domyslneGTU != 0)
            {
                base["OZNACZENIA_GTU"].Value = 1 << domyslneGTU;
            }
        }

        protected override void SaveData()
        {
            // Checkbox fields are folded into their stored columns first, so the base save
            // persists what the user ticked; the masks are rebuilt from scratch, so bits with no
            // checkbox are dropped.
            this.UstawRodzajOdwrotnegoObciazenia();
            base["OZNACZENIA_GTU"].Value = this.MaskaGTU();
            base["OZNACZENIA_PROCEDUR"].Value = this.MaskaProcedur();
            // The tax sum also reads the 22%, 7% and 3% columns, which have no field on the form,
            // alongside the three rates shown.
            base["PODATEK_NALEZNY"].Value = base["VAT23"].AsDecimal + base["VAT22"].AsDecimal + base["VAT8"].AsDecimal + base["VAT7"].AsDecimal + base["VAT5"].AsDecimal + base["VAT3"].AsDecimal;

            decimal sprzedazBrutto = SumaBrutto();

            // A zero sum leaves SPRZEDAZ_BRUTTO as typed: with every rate and zero-rated amount
            // empty, a manual gross of 100 is kept, while any nonzero rate amount overwrites it.
            if (sprzedazBrutto != 0)
            {
                base["SPRZEDAZ_BRUTTO"].Value = sprzedazBrutto;
            }

            // An empty due date, whether null or DBNull, falls back to the sale date.
            if (base["DATA_TERMIN"].Value == null || base["DATA_TERMIN"].Value == DBNull.Value)
            {
                base["DATA_TERMIN"].Value = base["DATA_SPRZEDAZY"].Value;
            }


            base.SaveData();
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, returning false with the reason
        /// in message: a closed VAT period for the booking date, an empty invoice number, then a
        /// possible duplicate.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            message = "";
            DateTime utworzono = base["DATA_UJECIA"].AsDateTime;

            if (VATRejestry.OkresVatZamkniety(utworzono))
            {
                message = VATRejestry.KomunikatZamknietegoOkresu(utworzono);
                return false;
            }

            if (string.IsNullOrWhiteSpace(base["NUMER"].AsString))
            {
                message = "Numer faktury jest wymagany.";
                return false;
            }
            

            // The duplicate search looks for other rows with the same number and the same sale
            // year; the own Id is excluded so re-saving an entry does not match itself. The NIP
            // condition is added only when NIP is filled, so without it any counterparty counts.
            string filter = DataFunctions.And("ID_VATSPRZEDAZ <> " + base.Id.ToString(), DataFunctions.WhereEquals("NUMER", base["NUMER"].AsString), string.Format("YEAR(DATA_SPRZEDAZY) = {0}", base["DATA_SPRZEDAZY"].AsDateTime.Year));

            if (!string.IsNullOrWhiteSpace(base["NIP"].AsString))
            {
                filter = DataFunctions.And(filter, DataFunctions.WhereEquals("NIP", base["NIP"].AsString));
            }

            // A duplicate blocks the save only when the user answers no; answering yes falls
            // through to return true.
            if (DataBase.TopSelect("*", "VATSPRZEDAZ", filter, "", "")!=null && !Controller.QuestionYesNo("Wpis o takim numerze faktury istnieje już w rejestrze VAT sprzedaży w tym roku. Czy mimo to zapisać dokument?"))
            {
                message = "Zapis anulowano.";
                return false;
            }

            return true;
        }

        private decimal Kwota(string pole) => base[pole].AsDecimal;

        /// <summary>
        /// Adds the gross of every rate, including 22%, 7% and 3%, to the zero-rated, exempt and
        /// reverse-charge amounts as entered.
        /// </summary>
        private decimal SumaBrutto()
        {
            return
                this.Kwota("BRUTTO23") +
                this.Kwota("BRUTTO22") +
                this.Kwota("BRUTTO8") +
                this.Kwota("BRUTTO7") +
                this.Kwota("BRUTTO5") +
                this.Kwota("BRUTTO3") +
                this.Kwota("KRAJOWA0") +
                this.Kwota("WDT") +
                this.Kwota("WSU") +
                this.Kwota("EKSPORT0") +
                this.Kwota("SPRZEDAZ_ZWOLNIONA") +
                this.Kwota("ODWROTNE_OBCIAZENIE");
        }

        /// <summary>
        /// Computes the same totals as SaveData, but runs live from ValueChanged after any amount
        /// field changes, so the summary fields follow the user's edits.
        /// </summary>
        private void ObliczPodsumowanie()
        {
            base["PODATEK_NALEZNY"].Value =
                this.Kwota("VAT23") +
                this.Kwota("VAT22") +
                this.Kwota("VAT8") +
                this.Kwota("VAT7") +
                this.Kwota("VAT5") +
                this.Kwota("VAT3");

            decimal suma = this.SumaBrutto();
            if (suma != 0)
            {
                base["SPRZEDAZ_BRUTTO"].Value = suma;
            }
        }

        private bool PoleLogiczne(string pole) =>
            base[pole].AsBoolean;

        /// <summary>
        /// Bit i is set for each ticked GTU_ii, and bit 0 stays clear; with GTU_01 and GTU_12
        /// ticked, the result is 2 + 4096 = 4098. Adding works as OR because each bit is added at
        /// most once.
        /// </summary>
        private long MaskaGTU()
        {
            long maska = 0;

            for (int i = 1; i <= 13; i++)
            {
                if (this.PoleLogiczne($"GTU_{i:00}"))
                {
                    maska += 1L << i;
                }
            }

            return maska;
        }

        private long MaskaProcedur()
        {
            long maska = 0;

            DodajBit(ref maska, "WSTO_EE", 14);
            DodajBit(ref maska, "IED", 15);
            DodajBit(ref maska, "TP", 3);
            DodajBit(ref maska, "TT_WNT", 4);
            DodajBit(ref maska, "TT_D", 5);
            DodajBit(ref maska, "MR_T", 6);
            DodajBit(ref maska, "MR_UZ", 7);
            DodajBit(ref maska, "I_42", 8);
            DodajBit(ref maska, "I_63", 9);
            DodajBit(ref maska, "B_SPV", 10);
            DodajBit(ref maska, "B_SPV_DOSTAWA", 11);
            DodajBit(ref maska, "B_MPV_PROWIZJA", 12);

            // Bit 13 is set when either MPP or the SPLIT_PAYMENT option is ticked, so the option
            // alone marks the procedure.
            if (this.PoleLogiczne("MPP") || this.PoleLogiczne("SPLIT_PAYMENT"))
            {
                maska += 1L << 13;
            }

            return maska;
        }

        /// <summary>
        /// Adds 1 &lt;&lt; bit when the named checkbox is true; each bit is passed once per mask,
        /// so the addition cannot carry into another bit.
        /// </summary>
        private void DodajBit(ref long maska, string pole, int bit)
        {
            if (this.PoleLogiczne(pole))
            {
                maska += 1L << bit;
            }
        }

        private void UstawOznaczeniaZMaski()
        {
            long gtu = base["OZNACZENIA_GTU"].AsLong;
            for (int i = 1; i <= 13; i++)
            {
                base[$"GTU_{i:00}"].Value = VATRejestry.CzyBit(gtu, i);
            }

            long procedury = base["OZNACZENIA_PROCEDUR"].AsLong;
            // WSTO_EE is also ticked for bits 1 and 2, so those values turn into bit 14 on the
            // next save: a stored mask of 2 reads as WSTO_EE and is written back as 16384.
            base["WSTO_EE"].Value = VATRejestry.CzyBit(procedury, 14) || VATRejestry.CzyBit(procedury, 1) || VATRejestry.CzyBit(procedury, 2);
            base["IED"].Value = VATRejestry.CzyBit(procedury, 15);
            base["TP"].Value = VATRejestry.CzyBit(procedury, 3);
            base["TT_WNT"].Value = VATRejestry.CzyBit(procedury, 4);
            base["TT_D"].Value = VATRejestry.CzyBit(procedury, 5);
            base["MR_T"].Value = VATRejestry.CzyBit(procedury, 6);
            base["MR_UZ"].Value = VATRejestry.CzyBit(procedury, 7);
            base["I_42"].Value = VATRejestry.CzyBit(procedury, 8);
            base["I_63"].Value = VATRejestry.CzyBit(procedury, 9);
            base["B_SPV"].Value = VATRejestry.CzyBit(procedury, 10);
            base["B_SPV_DOSTAWA"].Value = VATRejestry.CzyBit(procedury, 11);
            base["B_MPV_PROWIZJA"].Value = VATRejestry.CzyBit(procedury, 12);

            // MPP also shows as ticked when SPLIT_PAYMENT is set, mirroring MaskaProcedur.
            base["MPP"].Value = VATRejestry.CzyBit(procedury, 13) || base["SPLIT_PAYMENT"].AsBoolean;
        }

        /// <summary>
        /// 0 ticks Dostawa towarów, 1 ticks Świadczenie usług, and any other value, such as the -1
        /// default, leaves both clear.
        /// </summary>
        private void UstawRodzajOdwrotnegoObciazeniaZPola()
        {
            int rodzaj = base["RODZAJ_OO"].AsInt;
            base["Dostawa towarów"].Value = rodzaj == 0;
            base["Świadczenie usług"].Value = rodzaj == 1;
        }                                           

        private void UstawRodzajOdwrotnegoObciazenia()
        {
            // Dostawa towarów takes precedence if both are ticked; if neither is ticked, RODZAJ_OO
            // becomes -1.
            if (base["Dostawa towarów"].AsBoolean)
            {
                base["RODZAJ_OO"].Value = 0;
            }
            else if (base["Świadczenie usług"].AsBoolean)
            {
                base["RODZAJ_OO"].Value = 1;
            }
            else
            {
                base["RODZAJ_OO"].Value = -1;
            }
        }

        /// <summary>
        /// Lists the columns whose change should refresh PODATEK_NALEZNY and SPRZEDAZ_BRUTTO: every
        /// rate column by prefix, plus the named zero-rated, exempt and reverse-charge amounts.
        /// </summary>
        private bool PoleKwoty(string pole)
            => pole.StartsWith("NETTO") || pole.StartsWith("VAT") || pole.StartsWith("BRUTTO")
            || pole == "KRAJOWA0" || pole == "WDT" || pole == "WSU" || pole == "EKSPORT0"
            || pole == "SPRZEDAZ_ZWOLNIONA" || pole == "ODWROTNE_OBCIAZENIE";

        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);
            base.LockNotify();

            // The rate is the column name with its prefix removed, so NETTO8 gives 8 and its
            // sibling columns VAT8 and BRUTTO8 are recalculated; each rate needs all three of its
            // NETTO, VAT and BRUTTO columns named this way.
            if (editorField.ColumnName.StartsWith("NETTO"))
            {
                decimal stawka = Utils.ToDecimal(editorField.ColumnName.Replace("NETTO", ""));

                base[editorField.ColumnName.Replace("NETTO", "VAT")].Value =
                    this.kalkulatorCen.ObliczVATOdNetto(base[editorField.ColumnName].AsDecimal, stawka, 2);

                base[editorField.ColumnName.Replace("NETTO", "BRUTTO")].Value =
                    this.kalkulatorCen.ObliczBruttoOdNetto(base[editorField.ColumnName].AsDecimal, stawka, 2);
            }
            else if (editorField.ColumnName.StartsWith("VAT"))
            {
                // Same pattern from the VAT side: VAT23 yields rate 23 and recomputes NETTO23 and
                // BRUTTO23.
                decimal stawka = Utils.ToDecimal(editorField.ColumnName.Replace("VAT", ""));

                base[editorField.ColumnName.Replace("VAT", "NETTO")].Value =
                    this.kalkulatorCen.ObliczNettoOdVAT(base[editorField.ColumnName].AsDecimal, stawka, 2);

                base[editorField.ColumnName.Replace("VAT", "BRUTTO")].Value =
                    this.kalkulatorCen.ObliczBruttoOdVAT(base[editorField.ColumnName].AsDecimal, stawka, 2);
            }
            else if (editorField.ColumnName.StartsWith("BRUTTO"))
            {
                // From the gross side: BRUTTO5 yields rate 5 and recomputes VAT5 and NETTO5.
                decimal stawka = Utils.ToDecimal(editorField.ColumnName.Replace("BRUTTO", ""));

                base[editorField.ColumnName.Replace("BRUTTO", "VAT")].Value =
                    this.kalkulatorCen.ObliczVATOdBrutto(base[editorField.ColumnName].AsDecimal, stawka, 2);

                base[editorField.ColumnName.Replace("BRUTTO", "NETTO")].Value =
                    this.kalkulatorCen.ObliczNettoOdBrutto(base[editorField.ColumnName].AsDecimal, stawka, 2);
            }

            // Runs after the sibling columns are updated, so the totals include the recalculated
            // values.
            if (this.PoleKwoty(editorField.ColumnName))
            {
                this.ObliczPodsumowanie();
            }

            // The counterparty and option checks below form a chain separate from the amount
            // logic, and at most one of them runs per change.
            if (editorField.ColumnName == "NIP")
            {
                REST rest = new REST();
                Company firma = rest.Company(Utils.ToString(editorField.Value));

                // A null or ERROR result leaves the counterparty fields unchanged; on success, the
                // name and address come from the lookup, while ID_KONTRAHENT is looked up in the
                // local KONTRAHENT table by the same NIP.
                if (firma != null && firma.Status != CompanyStatus.ERROR)
                {
                    base["ID_KONTRAHENT"].Value = DataBase.SimpleSelect("ID_KONTRAHENT", "KONTRAHENT", DataFunctions.WhereEquals("NIP", base["NIP"].AsString), "", "");
                    base["FIRMA"].Value = firma.Nazwa;
                    base["ADRES"].Value = ZwrocAdres(firma.Adres, firma.KodPocztowy, firma.Miejscowosc);
                }
            }
            else if (editorField.ColumnName == "FIRMA")
            {
                // Matches the typed name exactly against KONTRAHENT and, when a row is returned,
                // overwrites the ID, name, NIP and address from it; with no match, the typed
                // values stay.
                DataRow kontrahent = DataBase.TopSelect("*", "KONTRAHENT", DataFunctions.WhereEquals("NAZWA", base["FIRMA"].AsString), "", "");
                if (kontrahent != null)
                {
                    base["ID_KONTRAHENT"].Value = kontrahent["ID_KONTRAHENT"];
                    base["FIRMA"].Value = kontrahent["NAZWA"];
                    base["NIP"].Value = kontrahent["NIP"];
                    base["ADRES"].Value = ZwrocAdres(kontrahent["ADRES"].ToString(), kontrahent["KOD"].ToString(), kontrahent["MIEJSCOWOSC"].ToString());
                }
            }
            else if (editorField.ColumnName == "SPLIT_PAYMENT" && base["SPLIT_PAYMENT"].AsBoolean)
            {
                // Ticking split payment also ticks MPP; unticking it leaves MPP as it is.
                base["MPP"].Value = true;
            }
            else if (editorField.ColumnName == "Dostawa towarów" && base["Dostawa towarów"].AsBoolean)
            {
                // Ticking Dostawa towarów clears Świadczenie usług, and the next branch does the
                // reverse; unticking either one leaves the other unchanged.
                base["Świadczenie usług"].Value = false;
            }
            else if (editorField.ColumnName == "Świadczenie usług" && base["Świadczenie usług"].AsBoolean)
            {
                base["Dostawa towarów"].Value = false;
            }


            base.UnlockNotify();
        }
    }
}
