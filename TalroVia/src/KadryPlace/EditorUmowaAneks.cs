/*
 * Builds a contract record that amends the UMOWA row whose ID_UMOWA equals IdLink. CreateChoice
 * offers the possible new ID_ZATRUDNIENIE values based on the amended row's current value.
 * SetDefaultLink then fills the dates, the amendment markers and the sequence number, and it
 * resets settlement parameters when the contract category changes. The amended row is cached in
 * one field and loaded by whichever of these methods runs first.
 */
using Galnevex.Library;
using System;

namespace TalroVia.KadryPlace
{
    public class EditorUmowaAneks : EditorUmowa
    {
        /// <summary>
        /// Row of the contract being amended. It is filled lazily and then shared by CreateChoice,
        /// SetDefaultLink and DomyslnaDataZatrudnieniaAneksu.
        /// </summary>
        private System.Data.DataRow umowaAneksowana;

        public EditorUmowaAneks()
        {
            ImageFileName = "aneks.png";
            // Comma-separated table names handed to the base editor as a property value.
            InsertLinkExludedTables = "WYPLATA, OBECNOSC, OBECNOSC_DZIEN";
        }

        public override void CreateChoice()
        {
            base.CreateChoice();
            umowaAneksowana = DataBase.TopSelect("*", "UMOWA", $"ID_UMOWA = {IdLink}", "", "");
            long idZatrudnienia = Utils.ToLong(umowaAneksowana["ID_ZATRUDNIENIE"]);
            // Only values 1 and 2 produce a choice. From 1, all three kinds are offered; from 2,
            // the probation option is left out. Any other value sets no choice at all.
            if (idZatrudnienia == 1L)
            {
                SetChoice("Wybierz", "ID_ZATRUDNIENIE", "aneks.png", null, "");
                AddChoiceSection("Rodzaj nowej umowy");
                AddChoiceOption(1L, "Okres próbny");
                AddChoiceOption(2L, "Czas określony");
                AddChoiceOption(3L, "Czas nieokreślony");
            }
            else if (idZatrudnienia == 2L)
            {
                SetChoice("Wybierz", "ID_ZATRUDNIENIE", "aneks.png", null, "");
                AddChoiceSection("Rodzaj nowej umowy");
                AddChoiceOption(2L, "Czas określony");
                AddChoiceOption(3L, "Czas nieokreślony");
            }
        }

        protected override void SetDefaultLink()
        {
            // CreateChoice may not have run before this method, so the row is loaded here if it is
            // still missing.
            if (umowaAneksowana == null)
            {
                umowaAneksowana = DataBase.TopSelect("*", "UMOWA", $"ID_UMOWA = {IdLink}", "", "");
            }
            int poprzedniRodzaj = Utils.ToInt(umowaAneksowana["ID_ZATRUDNIENIE"]);
            // The new kind comes from the field that CreateChoice bound the choice to.
            int nowyRodzaj = this["ID_ZATRUDNIENIE"].AsInt;
            this["DATA_UMOWY"].Value = Now;
            this["DATA_ZATRUDNIENIA"].Value = DomyslnaDataZatrudnieniaAneksu();
            if (Umowa.OkresProbny(this["ID_ZATRUDNIENIE"].AsInt))
            {
                // Three months minus one day, so a start on the first of a month expires on the
                // last day of the third month.
                this["DATA_WYGASNIECIA"].Value = this["DATA_ZATRUDNIENIA"].AsDateTime.AddMonths(3).AddDays(-1);
            }
            else if (Umowa.CzasOkreslony(this["ID_ZATRUDNIENIE"].AsInt))
            {
                this["DATA_WYGASNIECIA"].Value = this["DATA_ZATRUDNIENIA"].AsDateTime.AddYears(1).AddDays(-1);
            }
            else
            {
                this["DATA_WYGASNIECIA"].Clear();
            }
            if (FieldExist("WIDOCZNA_DATA_WYGASNIECIA"))
            {
                // The visibility flag follows the fixed-term test and is written only when the
                // form has this field.
                this["WIDOCZNA_DATA_WYGASNIECIA"].Value = Umowa.CzasOkreslony(this["ID_ZATRUDNIENIE"].AsInt);
            }
            this["ANEKS"].Value = true;
            this["ID_UMOWA_ANEKSOWANA"].Value = IdLink;
            // Takes the highest amendment number among all amendment rows of the same
            // ID_PRACOWNIK, not just this contract's, and adds one.
            this["KOLEJNOSC_ANEKSU"].Value = Utils.ToInt(DataBase.SimpleSelect("MAX(KOLEJNOSC_ANEKSU)", "UMOWA", $"ANEKS = TRUE AND ID_PRACOWNIK = {this["ID_PRACOWNIK"].AsLong}", "", "")) + 1;
            this["SWIADECTWO_PRACY"].Clear();
            // Settlement defaults are reset only when the kind actually differs and at least one
            // category predicate also differs.
            if (poprzedniRodzaj != nowyRodzaj && ZmieniaSieKategoriaRozliczen(poprzedniRodzaj, nowyRodzaj))
            {
                UstawDomyslneParametryRozliczen();
            }
        }

        private bool ZmieniaSieKategoriaRozliczen(int poprzedniRodzaj, int nowyRodzaj)
        {
            return Umowa.Praca(poprzedniRodzaj) != Umowa.Praca(nowyRodzaj)
                || Umowa.Zlecenia(poprzedniRodzaj) != Umowa.Zlecenia(nowyRodzaj)
                || Umowa.Dzielo(poprzedniRodzaj) != Umowa.Dzielo(nowyRodzaj)
                || (Umowa.OsobaWspolpracujaca(poprzedniRodzaj) != Umowa.OsobaWspolpracujaca(nowyRodzaj));
        }

        private DateTime DomyslnaDataZatrudnieniaAneksu()
        {
            if (umowaAneksowana == null)
            {
                umowaAneksowana = DataBase.TopSelect("*", "UMOWA", $"ID_UMOWA = {IdLink}", "", "");
            }
            // datę zatrudnienia takiego aneksu ustawiamy na dzień po dacie zakończenia
            // aktualnej umowy, gdy taka umowa jest umową na czas określony
            if (umowaAneksowana != null && Umowa.CzasOkreslony(umowaAneksowana["ID_ZATRUDNIENIE"]) && umowaAneksowana["DATA_WYGASNIECIA"] != System.DBNull.Value)
            {
                // A fixed-term contract that has an expiry date is continued from the following
                // day.
                return Utils.ToDate(umowaAneksowana["DATA_WYGASNIECIA"]).Date.AddDays(1);
            }
            else
            {
                // w przeciwnym przypadku ustalamy ostatnią wypłatę do tej
                // umowy i ustawiamy datę zatrudnienia na pierwszy dzień miesiąca następującego po niej
                System.Data.DataRow ostatniDodatek = DataBase.TopSelect("ROK, MIESIAC", "WYPLATA", $"ID_UMOWA = {IdLink}", "ROK DESC, MIESIAC DESC", "");
                if (ostatniDodatek != null)
                {
                    // Uses the latest WYPLATA by ROK then MIESIAC. AddMonths carries December into
                    // January of the next year.
                    return new DateTime(Utils.ToInt(ostatniDodatek["ROK"]), Utils.ToInt(ostatniDodatek["MIESIAC"]), 1).AddMonths(1);
                }
                else
                {
                    // With no payments, the date is the first day of next month based on the
                    // system clock, not the Now value used for DATA_UMOWY.
                    var dzis = System.DateTime.Now;
                    var nastepnyMiesiac = dzis.AddMonths(1);
                    return new System.DateTime(nastepnyMiesiac.Year, nastepnyMiesiac.Month, 1);
                }
            }
        }
    }
}
