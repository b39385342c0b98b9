/*
 * Edits one VATZAKUPY purchase-register record. Create lays out fields where each taxed rate (23,
 * 8, 5) has entered NETTO, VAT and BRUTTO columns ending in _WPISANE, both plain and in a ZW
 * variant. ValueChanged derives the two sibling amounts from whichever one was typed, keeps
 * WARTOSC_BRUTTO equal to the entered sum and fills contractor data from NIP or name. On save,
 * SaveData turns the entered amounts into the stored NETTO, VAT and BRUTTO columns, scaled by the
 * ZAKUP50 flag and, for ZW, by a configured coefficient, then totals ODLICZENIE.
 * AbsoluteValidation blocks closed periods and blank numbers, and asks before saving a likely
 * duplicate.
 */
using System;
using System.Data;
using Galnevex.Library;
using TalroVia.Faktura;

namespace TalroVia.Ksiegowosc
{
    public class EditorVATZakupy : EdytorKsiegowy
    {
        /// <summary>
        /// Converts one entered amount into the other two at a given rate; only ValueChanged uses
        /// it, so one instance serves the editor's whole lifetime.
        /// </summary>
        KalkulatorCen kalkulatorCen;

        public EditorVATZakupy()
            : base()
        {
            TableName = "VATZAKUPY";
            ImageFileName = "rejestrvatzakupow.png";
            UstawDane("VATZAKUPY", "DATA_UJECIA", "ID_VATZAKUPY_RODZAJ, DATA_UJECIA, DATA_OTRZYMANIA, ID_VATZAKUPY", 1, true);
            kalkulatorCen = new KalkulatorCen();

        }

        public override void Create()
        {
            base.Create();
            AddSection("Dane podstawowe");
            AddDataField("Rodzaj rejestru", "ID_VATZAKUPY_RODZAJ", "ID_VATZAKUPY_RODZAJ", "IDENTYFIKATOR", "VATZAKUPY_RODZAJ", "", "IDENTYFIKATOR", false, typeof(BrowserVATZakupyRodzaje), "ID_VATZAKUPY_RODZAJ", false);
            AddDataField("Numer faktury", "NUMER", EditorFieldType.String, true, 0, "", null);
            AddDataField("Numer KSeF", "KSEF", EditorFieldType.String, false, 0, "", null);
            AddDataField("Data ujęcia", "DATA_UJECIA", EditorFieldType.Date, true, 0, "", null);
            AddDataField("Data otrzymania", "DATA_OTRZYMANIA", EditorFieldType.Date, true, 0, "", null);
            AddDataField("Data wystawienia", "DATA_WYSTAWIENIA", EditorFieldType.Date, true, 0, "", null);
            AddSeparator("Kontrahent");
            AddDataField("Numer identyfikacyjny", "NIP", EditorFieldType.NIP, false, 0, "", null);
            AddDataField("Nazwa (imię i nazwisko)", "FIRMA", typeof(BrowserKontrahenci), "NAZWA", EditorFieldType.String, true);
            AddDataField("Adres (siedziba)", "ADRES", EditorFieldType.String, true, 0, "", null);
            AddSeparator("Kwoty");
            AddDataField("Wartość zakupu brutto [zł]", "WARTOSC_BRUTTO", EditorFieldType.Currency, false, 0, "", null);
            AddSection("Kwoty");
            // Column names here follow the pattern prefix + rate + _WPISANE, for example
            // NETTO23_WPISANE or VATZW8_WPISANE. ValueChanged parses the rate out of that name,
            // and SaveData builds each stored column by dropping _WPISANE. A renamed column or a
            // new rate must keep this shape, and it needs matching calls in SaveData.
            AddSeparator("Zakupy według stawki 23%");
            AddDataField("Wartość brutto 23% [zł]", "BRUTTO23_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość netto 23% [zł]", "NETTO23_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość VAT 23% [zł]", "VAT23_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddSeparator("Zakupy według stawki 8%");
            AddDataField("Wartość brutto 8% [zł]", "BRUTTO8_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość netto 8% [zł]", "NETTO8_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość VAT 8% [zł]", "VAT8_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddSeparator("Zakupy według stawki 5%");
            AddDataField("Wartość brutto 5% [zł]", "BRUTTO5_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość netto 5% [zł]", "NETTO5_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość VAT 5% [zł]", "VAT5_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddSeparator("Zakupy według stawki 0%, zw., np.");
            // ZAKUPY0 has no VAT or BRUTTO siblings, so ValueChanged derives nothing from it; it
            // only enters the gross sum.
            AddDataField("Wartość netto 0%, zw., np. [zł]", "ZAKUPY0", EditorFieldType.Currency, false, 0, "", null);
            AddSection("Zakupy służące sprzedaży opodatkowanej i zwolnionej");
            AddDataField("Wartość brutto 23% [zł]", "BRUTTOZW23_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość netto 23% [zł]", "NETTOZW23_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość VAT 23% [zł]", "VATZW23_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość brutto 8% [zł]", "BRUTTOZW8_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość netto 8% [zł]", "NETTOZW8_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość VAT 8% [zł]", "VATZW8_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość brutto 5% [zł]", "BRUTTOZW5_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość netto 5% [zł]", "NETTOZW5_WPISANE", EditorFieldType.Currency, false, 0, "", null);
            AddDataField("Wartość VAT 5% [zł]", "VATZW5_WPISANE", EditorFieldType.Currency, false, 0, "", null);

            AddSection("Płatność");
            AddDataField("Zapłacono", "ZAPLACONO", EditorFieldType.Boolean, false, 0, "", null);
            AddDataField("Termin płatności", "DATA_TERMIN", EditorFieldType.Date, false, 0, "", null);

            AddSection("Opcje");
            AddDataField("Oznaczenie dowodu nabycia", "OZNACZENIE_ZAKUPU", new TypDokumentuZakupu(), false, null, false);
            AddDataField("Import towarów z UE(WNT)", "JEST_WNT", EditorFieldType.Boolean, false, 0, "", null);
            AddDataField("Import usług spoza UE", "JEST_IMPORT_USLUG_SPOZA_UE", EditorFieldType.Boolean, false, 0, "", null);
            AddDataField("Środek trwały", "SRODEK_TRWALY", EditorFieldType.Boolean, false, 0, "", null);
            AddDataField("Import towarów spoza UE", "JEST_IMPORT_TOWAROW", EditorFieldType.Boolean, false, 0, "", null);
            AddDataField("Transakcja trójstronna", "TRANSAKCJA_TROJSTRONNA", EditorFieldType.Boolean, false, 0, "", null);
            AddDataField("Korekta środka trwałego", "SRODEK_TRWALY_KOREKTA", EditorFieldType.Boolean, false, 0, "", null);
            AddDataField("Odwrotne obciążenie", "ODWROTNE_OBCIAZENIE", EditorFieldType.Boolean, false, 0, "", null);
            AddDataField("Import usług", "JEST_IMPORT_USLUG", EditorFieldType.Boolean, false, 0, "", null);
            AddDataField("Odliczenie 50% VAT", "ZAKUP50", EditorFieldType.Boolean, false, 0, "", null);
            AddDataField("Mechanizm podzielonej płatności", "SPLIT_PAYMENT", EditorFieldType.Boolean, false, 0, "", null);
            AddDataField("Środek transportu", "JEST_SRODEK_TRANSPORTU", EditorFieldType.Boolean, false, 0, "", null);
        }

        protected override void SetDefault()
        {
            base.SetDefault();

            // Order matters: JEST_WNT below reads this kind, and DATA_OTRZYMANIA, DATA_UJECIA and
            // later DATA_TERMIN copy DATA_WYSTAWIENIA. These assignments must therefore stay ahead
            // of the lines that read them.
            this["ID_VATZAKUPY_RODZAJ"].Value = 10;
            this["SPLIT_PAYMENT"].Value = false;
            this["DATA_WYSTAWIENIA"].Value = ZwrocDate;
            this["DATA_OTRZYMANIA"].Value = this["DATA_WYSTAWIENIA"].Value;
            this["DATA_UJECIA"].Value = this["DATA_WYSTAWIENIA"].Value;
            this["ODWROTNE_OBCIAZENIE"].Value = false;
            this["TRANSAKCJA_TROJSTRONNA"].Value = false;
            this["JEST_IMPORT_USLUG"].Value = false;
            this["JEST_IMPORT_TOWAROW"].Value = false;
            // Same rule as the ID_VATZAKUPY_RODZAJ branch of ValueChanged; with the kind just set
            // to 10, it yields false here.
            this["JEST_WNT"].Value = (this["ID_VATZAKUPY_RODZAJ"].AsInt == 82);
            this["ZAKUP50"].Value = false;
            this["JEST_SRODEK_TRANSPORTU"].Value = false;
            this["JEST_IMPORT_USLUG_SPOZA_UE"].Value = false;

            this["SRODEK_TRWALY"].Value = false;
            this["SRODEK_TRWALY_KOREKTA"].Value = false;
            this["WYKSIEGOWANY"].Value = false;
            this["ZAKSIEGOWANY_PONOWNIE"].Value = false;
            this["ZAPLACONO"].Value = false;
            this["DATA_TERMIN"].Value = this["DATA_OTRZYMANIA"].Value;
        }

        /// <summary>
        /// The per-rate conversions must run before the ODLICZENIE sum, because that sum reads the
        /// stored VAT columns these calls write. On every save they overwrite those columns from
        /// the _WPISANE entries.
        /// </summary>
        protected override void SaveData()
        {
            UstawKwotyOpodatkowane("23");
            UstawKwotyOpodatkowane("8");
            UstawKwotyOpodatkowane("5");
            UstawKwotyMieszane("23");
            UstawKwotyMieszane("8");
            UstawKwotyMieszane("5");
            // Suma wpisanych brutto
            decimal sumaBruttoWpisana = SumaBruttoWpisana();
            // The total comes from the unscaled entered values, so ZAKUP50 and the coefficient
            // never shrink it. When every entry is zero, the WARTOSC_BRUTTO already in the record
            // is kept.
            if (sumaBruttoWpisana != 0)
                this["WARTOSC_BRUTTO"].Value = sumaBruttoWpisana;
            // This editor does not recompute VAT22, VAT7 or VAT3, so whatever is stored in those
            // columns enters the deduction as it is.
            base["ODLICZENIE"].Value = (
                base["VAT23"].AsDecimal + base["VAT22"].AsDecimal + base["VAT8"].AsDecimal + base["VAT7"].AsDecimal +
                base["VAT5"].AsDecimal + base["VAT3"].AsDecimal + base["VATZW23"].AsDecimal + base["VATZW8"].AsDecimal +
                base["VATZW5"].AsDecimal);
            // A missing due date falls back to the receipt date, so DATA_TERMIN is not left empty
            // whenever DATA_OTRZYMANIA has a value.
            if (this["DATA_TERMIN"].Value == null || this["DATA_TERMIN"].Value == DBNull.Value)
            {
                this["DATA_TERMIN"].Value = this["DATA_OTRZYMANIA"].Value;
            }
            base.SaveData();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, setting message: a closed VAT period
        /// for DATA_UJECIA, then a blank NUMER, then a possible duplicate. The duplicate check is
        /// the only one the user can override, by answering Yes.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            message = "";
            if (VATRejestry.OkresVatZamkniety(base["DATA_UJECIA"].AsDateTime))
            {
                message = VATRejestry.KomunikatZamknietegoOkresu(base["DATA_UJECIA"].AsDateTime);
                return false;
            }
            if (String.IsNullOrWhiteSpace(base["NUMER"].AsString))
            {
                message = "Numer faktury jest wymagany.";
                return false;
            }
            // A duplicate is another row (a different ID_VATZAKUPY) with the same NUMER whose
            // DATA_WYSTAWIENIA falls in the same calendar year. The same number issued in two
            // different years does not match.
            string filter = DataFunctions.And("ID_VATZAKUPY <> " + base.Id.ToString(),
                                              DataFunctions.WhereEquals("NUMER", base["NUMER"].AsString),
                                              String.Format("YEAR(DATA_WYSTAWIENIA) = {0}", base["DATA_WYSTAWIENIA"].AsDateTime.Year));
            // The NIP condition is added only when NIP is filled, so invoices without NIP match on
            // number and year alone, across all contractors.
            if (!String.IsNullOrWhiteSpace(base["NIP"].AsString))
                filter = DataFunctions.And(filter, DataFunctions.WhereEquals("NIP", base["NIP"].AsString));
            // Only whether a row exists matters; its contents are not read.
            DataRow dataRow = DataBase.TopSelect("*", "VATZAKUPY", filter, "", "");
            if (dataRow != null)
            {
                if (!Controller.QuestionYesNo("Wpis o takim numerze faktury istnieje już w rejestrze VAT zakupów w tym roku. Czy mimo to zapisać dokument?"))
                {
                    message = "Zapis anulowano.";
                    return false;
                }
            }
            return true;
        }

        private decimal Kwota(string pole)
        {
            return base[pole].AsDecimal;
        }

        /// <summary>
        /// Reads the setting as a percentage and returns a fraction: the default "100" gives 1, and
        /// a stored 75 gives 0.75.
        /// </summary>
        private decimal WspolczynnikSprzedazyMieszanej()
        {
            decimal result = Utils.ToDecimal(Settings.ReadString("VAT", "WspolczynnikSprzedazMieszana", "100")) / 100;
            if (result == 0) result = decimal.One;  // chyba ze 0
            return result;
        }

        private decimal Zaokraglij(decimal kwota)
        {
            return Utils.Round2(kwota);
        }
		
		/// <summary>
		/// Writes NETTO, VAT and BRUTTO for the rate from their _WPISANE entries, rounded. With
		/// ZAKUP50 set, VAT is always halved, while net and gross are halved only when the
		/// PokazujNetto50 setting (default true) is also on. Example: entered 100 net, 23 VAT and
		/// 123 gross, with ZAKUP50 on and PokazujNetto50 off, give 100, 11.50 and 123.
		/// </summary>
		private void UstawKwotyOpodatkowane(string stawka)
		{
			bool Pole50 = base["ZAKUP50"].AsBoolean;
			bool PokazujNetto50 = Settings.ReadBool("VAT", "PokazujNetto50", true);
			decimal MNOZNIK_50 = Pole50 & PokazujNetto50 ? new decimal(.5) : 1;
			base["NETTO" + stawka].Value = Zaokraglij(Kwota("NETTO" + stawka + "_WPISANE") * MNOZNIK_50);
            base["VAT" + stawka].Value = Zaokraglij(Kwota("VAT" + stawka + "_WPISANE") * (Pole50 ? new decimal(.5) : 1));
            base["BRUTTO" + stawka].Value = Zaokraglij(Kwota("BRUTTO" + stawka + "_WPISANE") * MNOZNIK_50);
        }

        /// <summary>
        /// Works like UstawKwotyOpodatkowane for the ZW columns, but the configured coefficient
        /// also enters the multipliers. VAT always uses the coefficient, halved under ZAKUP50; net
        /// and gross use it only when PokazujNetto50 is on, and otherwise use 1. Example: setting
        /// 80 with ZAKUP50 and PokazujNetto50 both on gives a factor of 0.4 for all three, so an
        /// entered VAT of 200 becomes 80.00. With PokazujNetto50 off, net and gross stay as entered
        /// and the VAT is still 80.00.
        /// </summary>
        private void UstawKwotyMieszane(string stawka)
        {
            bool Pole50 = base["ZAKUP50"].AsBoolean;
            bool PokazujNetto50 = Settings.ReadBool("VAT", "PokazujNetto50", true);
            decimal Mnoznik = WspolczynnikSprzedazyMieszanej();
            decimal MNOZNIK_50i=PokazujNetto50 ? Mnoznik : 1;
            decimal mnoznikMieszane = Mnoznik;
            if (Pole50)
            {
                mnoznikMieszane/=2;
                if(PokazujNetto50){
                MNOZNIK_50i/=2;}
            }
            
            base["NETTOZW" + stawka].Value = Zaokraglij(Kwota("NETTOZW" + stawka + "_WPISANE") * MNOZNIK_50i);
            base["VATZW" + stawka].Value = Zaokraglij(Kwota("VATZW" + stawka + "_WPISANE") * mnoznikMieszane);
            base["BRUTTOZW" + stawka].Value = Zaokraglij(Kwota("BRUTTOZW" + stawka + "_WPISANE") * MNOZNIK_50i);
        }

        private decimal SumaBruttoWpisana()
        {
            return Kwota("BRUTTO23_WPISANE") + Kwota("BRUTTO8_WPISANE") + Kwota("BRUTTO5_WPISANE") + Kwota("BRUTTOZW23_WPISANE")
                + Kwota("BRUTTOZW8_WPISANE") + Kwota("BRUTTOZW5_WPISANE") + Kwota("ZAKUPY0");
        }

        /// <summary>
        /// Unlike the save path, this writes the sum even when it is zero, so clearing every amount
        /// also clears WARTOSC_BRUTTO.
        /// </summary>
        private void ObliczPodsumowanie()
        {
            // Wartosc brutto = suma wszystkich wpisanych brutto
            base["WARTOSC_BRUTTO"].Value = SumaBruttoWpisana();
        }

        /// <summary>
        /// A prefix test, so it is true for entered and stored columns, ZW or not, such as
        /// NETTOZW5_WPISANE, and also for ZAKUPY0.
        /// </summary>
        private bool PoleKwoty(string pole)
        {
            return (pole.IndexOf("NETTO") == 0) | (pole.IndexOf("VAT") == 0) | (pole.IndexOf("BRUTTO") == 0) | (pole == "ZAKUPY0");
        }

        /// <summary>
        /// Reacts to one edited field: an amount field fills its two siblings at the same rate and
        /// refreshes the gross total. NIP or FIRMA fill contractor data, and the register kind
        /// resets JEST_WNT.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);

            // All writes below sit between LockNotify and UnlockNotify; any early return added
            // inside must still reach UnlockNotify.
            LockNotify();
            if (editorField.ColumnName.IndexOf("NETTO") == 0)
            {
                // The rate comes from the column name: NETTOZW8_WPISANE loses NETTOZW and then
                // _WPISANE, leaving 8. NETTOZW must be removed before NETTO, or ZW8 would be left
                // instead of 8.
                decimal stawka = Utils.ToDecimal(editorField.ColumnName.Replace("NETTOZW", "").Replace("NETTO", "").Replace("_WPISANE", ""));
                // Replacing only the prefix keeps the ZW marker and the _WPISANE suffix, so
                // NETTOZW8_WPISANE maps to VATZW8_WPISANE and BRUTTOZW8_WPISANE; the VAT and
                // BRUTTO branches below map their names the same way.
                base[editorField.ColumnName.Replace("NETTO", "VAT")].Value = kalkulatorCen.ObliczVATOdNetto(base[editorField.ColumnName].AsDecimal, stawka, 2);
                base[editorField.ColumnName.Replace("NETTO", "BRUTTO")].Value = kalkulatorCen.ObliczBruttoOdNetto(base[editorField.ColumnName].AsDecimal, stawka, 2);
            }
            else if (editorField.ColumnName.IndexOf("VAT") == 0)
            {
                decimal stawka = Utils.ToDecimal(editorField.ColumnName.Replace("VATZW", "").Replace("VAT", "").Replace("_WPISANE", ""));
                base[editorField.ColumnName.Replace("VAT", "NETTO")].Value = kalkulatorCen.ObliczNettoOdVAT(base[editorField.ColumnName].AsDecimal, stawka, 2);
                base[editorField.ColumnName.Replace("VAT", "BRUTTO")].Value = kalkulatorCen.ObliczBruttoOdVAT(base[editorField.ColumnName].AsDecimal, stawka, 2);
            }
            else if (editorField.ColumnName.IndexOf("BRUTTO") == 0)
            {
                decimal stawka = Utils.ToDecimal(editorField.ColumnName.Replace("BRUTTOZW", "").Replace("BRUTTO", "").Replace("_WPISANE", ""));
                base[editorField.ColumnName.Replace("BRUTTO", "VAT")].Value = kalkulatorCen.ObliczVATOdBrutto(base[editorField.ColumnName].AsDecimal, stawka, 2);
                base[editorField.ColumnName.Replace("BRUTTO", "NETTO")].Value = kalkulatorCen.ObliczNettoOdBrutto(base[editorField.ColumnName].AsDecimal, stawka, 2);
            }

            // Runs after the sibling fill, so the total already includes the amounts just derived.
            if (PoleKwoty(editorField.ColumnName))
            {
                ObliczPodsumowanie();
            }

            // wyszukiwanie po nip i wypelnienie odpowiednimi danymi firmowymi
            if (editorField.ColumnName == "NIP")
            {
                // The NIP is looked up through the REST Company call. A null result or a Status of
                // -1 leaves the record unchanged.
                Company _company = new REST().Company(Utils.ToString(editorField.Value));
                if (_company != null)
                {
                    if (_company.Status != -1)
                    {
                        // ID_KONTRAHENT comes from the local KONTRAHENT table by the same NIP,
                        // while the name and address come from the lookup result.
                        base["ID_KONTRAHENT"].Value = DataBase.SimpleSelect("ID_KONTRAHENT", "KONTRAHENT", DataFunctions.WhereEquals("NIP", base["NIP"].AsString), "", "");
                        base["FIRMA"].Value = _company.Nazwa;
                        base["ADRES"].Value = ZwrocAdres(_company.Adres, _company.KodPocztowy, _company.Miejscowosc);
                    }
                }
            }
            else if (editorField.ColumnName == "FIRMA")
            {
                // Exact name match in KONTRAHENT; when no row matches, the typed name is kept and
                // no other field changes.
                DataRow dataRow = DataBase.TopSelect("*", "KONTRAHENT", DataFunctions.WhereEquals("NAZWA", base["FIRMA"].AsString), "", "");
                if (dataRow != null)
                {
                    base["ID_KONTRAHENT"].Value = dataRow["ID_KONTRAHENT"];
                    base["FIRMA"].Value = dataRow["NAZWA"];
                    base["NIP"].Value = dataRow["NIP"];
                    base["ADRES"].Value = ZwrocAdres(dataRow["ADRES"].ToString(), dataRow["KOD"].ToString(), dataRow["MIEJSCOWOSC"].ToString());
                }
            }
            else if (editorField.ColumnName == "ID_VATZAKUPY_RODZAJ")
            {
                // Keeps JEST_WNT tied to the kind, as in SetDefault, so choosing another kind also
                // replaces a value the user set by hand.
                base["JEST_WNT"].Value = (base["ID_VATZAKUPY_RODZAJ"].AsInt == 82);
            }
            UnlockNotify();
        }
    }
}
