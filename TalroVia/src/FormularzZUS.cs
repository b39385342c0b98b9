/*
 * Fills a two-part social-insurance form editor and writes a separate tax XML document. The
 * constructor creates one summary grid. Create defines the declaration's keyed fields and attaches
 * that grid as a second section. SetDefault reads the previous month's payroll rows and the
 * owner's contribution settings, sums them, and writes the totals into those keys. It also
 * rebuilds the grid's DataTable with one row per grouped employee contract. The WakacjeSkladkowe
 * setting is read separately in sections IV, VII and IX, and it decides which financing columns
 * and totals the owner's amounts land in. BuildXML writes its own document from #P_n-style fields,
 * and ValueChanged does nothing.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia
{
    /// <summary>
    /// Form editor that fills the social-insurance declaration (section ZUS_DRA) and the
    /// per-employee summary (section ZUS_RCA) and writes a PIT-4R XML document.
    /// </summary>
    public class FormularzZUS : EdytorFormularzy
    {
        #region Private Members

        /// <summary>
        /// Holds the ZUS_RCA summary grid. SetDefault replaces its table and Create attaches it as
        /// the second section.
        /// </summary>
        private BrowserZUSRCA browserZUSRCA;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Creates the grid before Create or SetDefault can use it.
        /// </summary>
        public FormularzZUS(Editor editor) : base(editor)
        {
            // Sizes the hosting editor to 800 by 600 as soon as the form is constructed. It uses
            // the same editor instance that was handed to the base constructor, so the size
            // request is made before any section or field exists.
            editor.SetDefaultSize(800, 600, true);

            // This is the only assignment of the grid in this class. Create and SetDefault
            // therefore work on one shared grid object, whichever order they run in. Create
            // attaches it as a section, and SetDefault swaps its DataTable.
            browserZUSRCA = new BrowserZUSRCA();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Fills all declaration fields and the summary table from payroll records and settings for
        /// the previous month. Fields in sections X–XII are not assigned here.
        /// </summary>
        public override void SetDefault()
        {
            // Plays two roles below. It is the fixed rate when the standard-rate preference is on,
            // and the fallback passed to ReadDecimal when that preference is off and no Wypadkowe
            // rate is stored. Changing this one value affects both paths at once.
            decimal _procentWypadkowe = 0.0167m;

            // Standard owner amounts in currency units, used only as ReadDecimal fallbacks further
            // down; a stored Wlasciciel setting replaces each one. Each constant pairs with
            // exactly one setting. For example, _skladkaZdrowotneStd pairs with Zdrowotne, while
            // ZdrowotnePodstawa has its own zero default. Editing a constant here changes only
            // declarations produced without a stored value.
            decimal _skladkaPodstawaStd = 4694.40m;
            decimal _skladkaEmerytalneStd = 916.35m;
            decimal _skladkaRentoweStd = 375.55m;
            decimal _skladkaChoroboweStd = 115.01m;
            decimal _skladkaZdrowotneStd = 524.33m;
            decimal _skladkaWypadkoweStd = 78.40m;
            decimal _skladkaFunduszPracyStd = 115.01m;

            // The period is the month before today, as the other declarations default to. Every
            // query and the April check below depend on these two values.
            int _rok = DateTime.Now.AddMonths(-1).Year;
            // Both values are taken from the date one month back, so the year rolls over
            // correctly. When the current month is January, AddMonths(-1) lands in December of the
            // prior year. _rok is then one less than the current year and _miesiac is 12. Every
            // payroll query below filters on this pair.
            int _miesiac = DateTime.Now.AddMonths(-1).Month;

            // Only the period's first day is used. The value feeds nothing but the declaration
            // identifier in I>p2, so its day part stays fixed at 1 and never reaches a query.
            DateTime _obliczenieDate = new DateTime(_rok, _miesiac, 1);
            // Uses the same year, month and contract filter as the contribution sums below, so the
            // insured-person count and the amounts describe the same payroll rows. Contracts with
            // ID_ZATRUDNIENIE equal to 6 are left out in every query in this method.
            int _liczbaUbezpieczonych = DataBase.Select("W.ID_PRACOWNIK",
                "WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA",
                "W.ROK = " + _rok + " AND W.MIESIAC = " + _miesiac + " AND U.ID_ZATRUDNIENIE <> 6",
                string.Empty, "W.ID_PRACOWNIK").Rows.Count;

            // Stored as the text "3" to match the String type Create gives I>p1. It does not
            // depend on the period or on any setting, so every call writes the same value.
            this["#I>p1"].Value = "3";
            // Builds the "dd/mm/yyyy" declaration identifier by slicing the date text. It assumes
            // Utils.ToDateString puts the four-digit year first and the two-digit month at offsets
            // 5–6. For 1 September 2025 that gives "01/09/2025". If that date format changes,
            // these offsets pick the wrong characters.
            this["#I>p2>p2"].Value = "01/" + Utils.ToDateString(_obliczenieDate).Substring(5, 2) + "/" + Utils.ToDateString(_obliczenieDate).Substring(0, 4);
            // The three payer identifiers default to empty text when DaneFirmy has no entry. The
            // form still fills, and these fields simply stay blank.
            this["#II>p1"].Value = Settings.ReadString("DaneFirmy", "NIP", "");
            this["#II>p2"].Value = Settings.ReadString("DaneFirmy", "REGON", "");
            this["#II>p6"].Value = Settings.ReadString("DaneFirmy", "NazwaSkrocona", "");

            // The count query groups by W.ID_PRACOWNIK, its only selected column, so an employee
            // with several payout rows in the month is counted once. For example, three rows for
            // one person and one row for another give 2. A month with no matching rows gives 0.
            this["#III>p1"].Value = _liczbaUbezpieczonych;

            // A true preference ignores any stored Wypadkowe rate and uses the fixed fraction. A
            // false or missing preference uses the stored rate, which itself falls back to
            // _procentWypadkowe. Either way the value is multiplied by 100 before it is written.
            if (Settings.ReadBool("Preferencje", "StandardowyProcentUbWypadkowe", false))
            {
                // The rate is kept as a fraction and shown as a percent. For example, 0.0167 × 100
                // = 1.67.
                this["#III>p3"].Value = _procentWypadkowe * 100m;
            }
            else
            {
                // Falls back to the standard fraction when the Wypadkowe preference is absent. The
                // stored value is therefore also expected as a fraction, not a percent.
                this["#III>p3"].Value = Settings.ReadDecimal("Preferencje", "Wypadkowe", _procentWypadkowe) * 100m;
            }

            // Each owner amount defaults to the standard value above when the setting is missing.
            // ZdrowotnePodstawa defaults to zero instead.
            decimal _skladkiWlascicielPodstawa = Settings.ReadDecimal("Wlasciciel", "Podstawa", _skladkaPodstawaStd);
            decimal _skladkiWlascicielEmerytalne = Settings.ReadDecimal("Wlasciciel", "Emerytalne", _skladkaEmerytalneStd);
            decimal _skladkiWlascicielRentowe = Settings.ReadDecimal("Wlasciciel", "Rentowe", _skladkaRentoweStd);
            decimal _skladkiWlascicielChorobowe = Settings.ReadDecimal("Wlasciciel", "Chorobowe", _skladkaChoroboweStd);
            decimal _skladkiWlascicielWypadkowe = Settings.ReadDecimal("Wlasciciel", "Wypadkowe", _skladkaWypadkoweStd);
            decimal _skladkiWlascicielFunduszPracy = Settings.ReadDecimal("Wlasciciel", "FunduszPracy", _skladkaFunduszPracyStd);
            decimal _skladkiWlascicielZdrowotnePodstawa = Settings.ReadDecimal("Wlasciciel", "ZdrowotnePodstawa", 0m);
            decimal _skladkiWlascicielZdrowotne = Settings.ReadDecimal("Wlasciciel", "Zdrowotne", _skladkaZdrowotneStd);

            bool _skladkiWlascicielZeszlyRok = Settings.ReadBool("Wlasciciel", "ZeszlyRok", false);

            // Declared without a value. Both branches of the April check assign it, as the
            // compiler's definite-assignment rule requires before it can be added into either
            // IX>p2 formula below.
            decimal _skladkaZdrowotnaDoplata;

            // The annual health-contribution settlement applies only when the period month is 4.
            // Only the ZdrowotneRoczneDoplata setting reaches the form, through the IX>p2 total.
            // The other values read in this block are not written to any field.
            if (_miesiac == 4)
            {
                decimal _skladkiWlascicielZdrowotneRoczneDochod = Settings.ReadDecimal("Wlasciciel", "ZdrowotneRoczneDochod", 0m);
                decimal _skladkiWlascicielZdrowotneRocznePodstawa = Settings.ReadDecimal("Wlasciciel", "ZdrowotneRocznePodstawa", 0m);
                decimal _skladkiWlascicielZdrowotneRoczneSkladka = Settings.ReadDecimal("Wlasciciel", "ZdrowotneRoczneSkladka", 0m);

                decimal _skladkiWlascicielZdrowotneRoczneZaplacone = Settings.ReadDecimal("Wlasciciel", "ZdrowotneRoczneZaplacone", 0m);
                // This is the one value from the block that leaves it. A stored top-up of 150.00
                // in April raises IX>p2 by 150.00, while the same stored setting in any other
                // month adds nothing, because the else branch sets zero.
                _skladkaZdrowotnaDoplata = Settings.ReadDecimal("Wlasciciel", "ZdrowotneRoczneDoplata", 0m);
                decimal _skladkiWlascicielZdrowotneRoczneZwrot = Settings.ReadDecimal("Wlasciciel", "ZdrowotneRoczneZwrot", 0m);
            }
            else
            {
                // Outside April the top-up is zero, so adding it to IX>p2 leaves the total
                // unchanged.
                _skladkaZdrowotnaDoplata = 0m;
            }
            // Wyliczenia
            DataRow _sumySkladkowDt = DataBase.TopSelect(
                        "SUM(SKLADKA_UBEZPIECZENIA_EMERYTALNEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO,"
                        + "SUM(SKLADKA_UBEZPIECZENIA_RENTOWEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO,"
                        + "SUM(SKLADKA_UBEZPIECZENIA_CHOROBOWEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO,"
                        + "SUM(SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO,"
                        + "SUM(PRACODAWCA_SKLADKA_EMERYTALNA) AS SUMA_PRACODAWCA_SKLADKA_EMERYTALNA,"
                        + "SUM(PRACODAWCA_SKLADKA_RENTOWA) AS SUMA_PRACODAWCA_SKLADKA_RENTOWA,"
                        + "SUM(PRACODAWCA_SKLADKA_CHOROBOWA) AS SUMA_PRACODAWCA_SKLADKA_CHOROBOWA,"
                        + "SUM(PRACODAWCA_SKLADKA_WYPADKOWA) AS SUMA_PRACODAWCA_SKLADKA_WYPADKOWA,"
                        + "SUM(PRACODAWCA_FP) AS SUMA_PRACODAWCA_FP,"
                        + "SUM(PRACODAWCA_FGSP) AS SUMA_PRACODAWCA_FGSP, "
                        + "SUM(PRACODAWCA_FEP) AS SUMA_PRACODAWCA_FEP",
                "WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA",
                "W.ROK = " + _rok + " AND W.MIESIAC = " + _miesiac + " AND U.ID_ZATRUDNIENIE <> 6",
                string.Empty, string.Empty
            );

            // With WakacjeSkladkowe on, the owner's pension and disability amounts go into the
            // state-budget columns (IV>p10–p12). The owner's sickness and accident amounts go into
            // IV>p28–p30, and the insured-financed columns hold only employee amounts. With it
            // off, the owner's amounts are counted as insured-financed instead (IV>p4–p6,
            // p22–p23). Both branches write every IV field, so no field keeps a value from an
            // earlier call.
            if (Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
            {
                // Every payroll value in section IV comes from the single aggregate row returned
                // by TopSelect, under the same period and contract filter as the insured-person
                // count. IV>p1 carries the full pension total in both branches. Here p1 = p4 + p7
                // + p10: with employee 500.00, employer 600.00 and owner 916.35, p1 is 2016.35, p4
                // is 500.00, p7 is 600.00 and p10 is 916.35.
                this["#IV>p1"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])
                    + _skladkiWlascicielEmerytalne;

                this["#IV>p2"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"])
                    + _skladkiWlascicielRentowe;

                // Recomputed from the same terms rather than read back from p1 and p2. p3
                // therefore stays equal to p1 + p2 only while all three formulas are edited
                // together.
                this["#IV>p3"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"])
                    + _skladkiWlascicielEmerytalne
                    + _skladkiWlascicielRentowe;

                // Employee rows only. In this branch the owner's pension and disability amounts
                // stay out of the insured-financed columns p4 to p6.
                this["#IV>p4"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]);
                this["#IV>p5"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]);
                this["#IV>p6"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]);
                this["#IV>p7"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]);

                // The payer-financed pension and disability columns take employer amounts from
                // payroll rows only. They are identical in both branches, because the setting
                // moves only owner amounts.
                this["#IV>p8"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]);
                this["#IV>p9"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]);

                this["#IV>p10"].Value = _skladkiWlascicielEmerytalne;

                this["#IV>p11"].Value = _skladkiWlascicielRentowe;
                this["#IV>p12"].Value = _skladkiWlascicielEmerytalne + _skladkiWlascicielRentowe;
                // The PFRON and church-fund columns receive the double literal 0d, while computed
                // columns receive decimal sums. The values assigned to fields in this section
                // therefore differ in numeric type.
                this["#IV>p13"].Value = 0d;
                this["#IV>p14"].Value = 0d; ;
                this["#IV>p15"].Value = 0d;
                this["#IV>p16"].Value = 0d;
                this["#IV>p17"].Value = 0d;
                this["#IV>p18"].Value = 0d;
                // The sickness total includes employee, employer and owner amounts. This formula
                // is the same in both branches; only the financing columns below differ.
                this["#IV>p19"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"])
                    + _skladkiWlascicielChorobowe;
                // No employee accident amount is queried. The accident total is therefore the
                // employer accident sum plus the owner's accident amount.
                this["#IV>p20"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"])
                    + _skladkiWlascicielWypadkowe;
                // Sums the same five terms as p19 + p20, in a different order, so p21 always
                // equals those two fields' values.
                this["#IV>p21"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])
                    + _skladkiWlascicielChorobowe
                    + _skladkiWlascicielWypadkowe;
                // p22 and p24 are both the employee sickness sum and p23 is zero, so p24 = p22 +
                // p23 holds in this branch.
                this["#IV>p22"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]);
                this["#IV>p23"].Value = 0d;
                this["#IV>p24"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]);
                this["#IV>p25"].Value = 0d;
                // Employer accident goes to the payer-financed accident column. p27 repeats it
                // because payer-financed sickness, p25, is zero here.
                this["#IV>p26"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]);
                this["#IV>p27"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]);
                // Employer sickness from payroll rows joins the owner's sickness amount in this
                // column. With employer 40.00 and owner 115.01, p28 is 155.01.
                this["#IV>p28"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"])
                    + _skladkiWlascicielChorobowe;
                this["#IV>p29"].Value = _skladkiWlascicielWypadkowe;
                // Equals p28 + p29 term for term. With the figures above and an owner accident
                // amount of 78.40, p30 is 155.01 + 78.40 = 233.41.
                this["#IV>p30"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"])
                    + _skladkiWlascicielChorobowe
                    + _skladkiWlascicielWypadkowe;
                // Columns 31 to 36 stay zero here and in the other branch.
                this["#IV>p31"].Value = 0d;
                this["#IV>p32"].Value = 0d;
                this["#IV>p33"].Value = 0d;
                this["#IV>p34"].Value = 0d;
                this["#IV>p35"].Value = 0d;
                this["#IV>p36"].Value = 0d;

                // In this branch the total payable by the payer leaves out all owner amounts,
                // because those are carried by the budget columns above.
                this["#IV>p37"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]);
            }
            else
            {
                // p1 to p3 use the same formulas as in the WakacjeSkladkowe branch. The totals do
                // not depend on the setting; only the split into financing columns does.
                this["#IV>p1"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])
                    + _skladkiWlascicielEmerytalne;
                this["#IV>p2"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"])
                    + _skladkiWlascicielRentowe;
                this["#IV>p3"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"])
                    + _skladkiWlascicielEmerytalne
                    + _skladkiWlascicielRentowe;
                // The owner's pension amount moves into the insured-financed column. With employee
                // 500.00 and owner 916.35, p4 is 1416.35. p6 then repeats p4 + p5 from the same
                // terms.
                this["#IV>p4"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])
                    + _skladkiWlascicielEmerytalne;
                this["#IV>p5"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"])
                    + _skladkiWlascicielRentowe;
                this["#IV>p6"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"])
                    + _skladkiWlascicielEmerytalne
                    + _skladkiWlascicielRentowe; ;
                // Identical to the other branch. The payer-financed columns never include owner
                // amounts.
                this["#IV>p7"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]);
                this["#IV>p8"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]);
                this["#IV>p9"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]);
                // No state-budget financing is reported without WakacjeSkladkowe, so p10 to p18
                // are all zero.
                this["#IV>p10"].Value = 0d;
                this["#IV>p11"].Value = 0d;
                this["#IV>p12"].Value = 0d;
                this["#IV>p13"].Value = 0d;
                this["#IV>p14"].Value = 0d;
                this["#IV>p15"].Value = 0d;
                this["#IV>p16"].Value = 0d;
                this["#IV>p17"].Value = 0d;
                this["#IV>p18"].Value = 0d;
                // p19 to p21 match the other branch term for term.
                this["#IV>p19"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"])
                    + _skladkiWlascicielChorobowe;
                this["#IV>p20"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"])
                    + _skladkiWlascicielWypadkowe;
                this["#IV>p21"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"])
                    + _skladkiWlascicielChorobowe
                    + _skladkiWlascicielWypadkowe;
                // Adds the owner's sickness amount here, where the other branch places it in the
                // budget column p28 instead.
                this["#IV>p22"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])
                    + _skladkiWlascicielChorobowe;
                // The owner's accident amount sits in the insured-financed accident column.
                // Employee accident contributions are reported only as payer-financed (IV>p26).
                this["#IV>p23"].Value = _skladkiWlascicielWypadkowe;
                this["#IV>p24"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"])
                    + _skladkiWlascicielChorobowe
                    + _skladkiWlascicielWypadkowe;
                this["#IV>p25"].Value = 0d;
                // p26 and p27 carry only the employer accident sum, the same as in the other
                // branch.
                this["#IV>p26"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]);
                this["#IV>p27"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]);
                // With the owner counted as insured-financed, the budget sickness and accident
                // columns p28 to p30 are zero.
                this["#IV>p28"].Value = 0d;
                this["#IV>p29"].Value = 0d;
                this["#IV>p30"].Value = 0d;
                this["#IV>p31"].Value = 0d;
                this["#IV>p32"].Value = 0d;
                this["#IV>p33"].Value = 0d;
                this["#IV>p34"].Value = 0d;
                this["#IV>p35"].Value = 0d;
                this["#IV>p36"].Value = 0d;
                // Without WakacjeSkladkowe the payer total also includes the owner's pension,
                // disability, sickness and accident amounts.
                this["#IV>p37"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])
                    + _skladkiWlascicielEmerytalne
                    + _skladkiWlascicielRentowe
                    + _skladkiWlascicielChorobowe
                    + _skladkiWlascicielWypadkowe;
            }
            // Razem 0
            this["#V>p1"].Value = 0d;
            // Section V never receives payroll data. All its values are set to zero on each call,
            // whatever the period.
            this["#V>p2"].Value = 0d;
            this["#V>p3"].Value = 0d;
            this["#V>p4"].Value = 0d;
            this["#V>p5"].Value = 0d;
            this["#VI>p1"].Value = 0d;
            // Health contributions are reported only as insured-financed. The owner's health
            // amount is added here and repeated unchanged in the sum (p5) and the amount due (p7).
            this["#VI>p2"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"])
                    + _skladkiWlascicielZdrowotne;
            // With p1, p3 and p4 all zero, p5 equals p2, and because p6 is zero, p7 equals p5.
            // Employees' 900.00 plus the owner's 524.33 give 1424.33 in p2, p5 and p7.
            this["#VI>p3"].Value = 0d;
            this["#VI>p4"].Value = 0d;
            this["#VI>p5"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"])
                + _skladkiWlascicielZdrowotne;
            this["#VI>p6"].Value = 0d;
            this["#VI>p7"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"])
                    + _skladkiWlascicielZdrowotne;
            // The owner's Fundusz Pracy amount is added only when WakacjeSkladkowe is off.
            // Otherwise VII holds employee-row amounts only.
            if (Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
            {
                // FGSP comes from payroll rows alone in both branches; only the FP column depends
                // on the setting.
                this["#VII>p1"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FP"]);
                this["#VII>p2"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FGSP"]);
                this["#VII>p3"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FP"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FGSP"]);
            }
            else
            {
                // Example: employee-row FP of 200.00 plus the owner's 115.01 gives p1 = 315.01.
                // With FGSP of 8.00, p3 = 323.01.
                this["#VII>p1"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FP"])
                    + _skladkiWlascicielFunduszPracy;
                this["#VII>p2"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FGSP"]);
                this["#VII>p3"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FP"])
                    + _skladkiWlascicielFunduszPracy
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FGSP"]);
            }

            // Section VIII is filled only when some payroll row carries an FEP amount. Otherwise
            // its fields are not assigned here.
            if (Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FEP"]) > 0m)
            {
                // Counts only rows with a positive FEP amount, under the same period and contract
                // filter as the sums.
                long _licznikPracownikow = DataFunctions.Count("WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA",
                    $"W.ROK = {_rok} AND W.MIESIAC = {_miesiac} AND U.ID_ZATRUDNIENIE <> 6 AND W.PRACODAWCA_FEP > 0");

                // The count comes from a separate query and can differ from III>p1, which counts
                // every employee in the period regardless of FEP. VIII>p2 is not assigned by this
                // method.
                this["#VIII>p1"].Value = _licznikPracownikow;
                // The same sum that opened this branch, so p3 is positive whenever it is written.
                this["#VIII>p3"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FEP"]);
            }

            // The two totals differ in what they add. With WakacjeSkladkowe: employee
            // contributions, employer pension, disability and accident, FP, FGSP, the owner's
            // health amount and the April top-up. Without it: employer sickness and all the owner's
            // social and Fundusz Pracy amounts are also added.
            if (Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
            {
                // FEP from section VIII is not part of either IX>p2 total. In this branch the
                // owner terms are only health and the top-up. For example, health of 524.33 plus
                // an April top-up of 150.00 add 674.33 to the payroll sums.
                this["#IX>p2"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FP"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FGSP"])
                    + _skladkiWlascicielZdrowotne
                    + _skladkaZdrowotnaDoplata;
            }
            else
            {
                // In this branch the result equals IV>p37 + VI>p7 + VII>p3 + the April top-up,
                // term for term. A change to any of those formulas needs the same change here to
                // keep the totals in step.
                this["#IX>p2"].Value = Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_RENTOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FP"])
                    + Utils.ToDecimal(_sumySkladkowDt["SUMA_PRACODAWCA_FGSP"])
                    + _skladkiWlascicielEmerytalne
                    + _skladkiWlascicielRentowe
                    + _skladkiWlascicielChorobowe
                    + _skladkiWlascicielWypadkowe
                    + _skladkiWlascicielZdrowotne
                    + _skladkiWlascicielFunduszPracy
                    + _skladkaZdrowotnaDoplata;
            }

            // Stamped with the current clock time at each call, not with the period date.
            this["#XIII>p1"].Value = DateTime.Now;

            // ZESTAWIENIE

            DataTable _zestawienieAllDt = DataBase.Select(
                        "P.PESEL, P.NAZWISKO, P.IMIE, P.RODZAJ_DOKUMENTU, P.NUMER_DOKUMENTU, "
                        + "U.KOD_UBEZPIECZENIA, U.ETAT, U.ETAT_PRZEZ, "
                        + "SUM(W.PODSTAWA_NALICZANIA_SPOLECZNEGO) AS SUMA_PODSTAWA_NALICZANIA_SPOLECZNEGO, "
                        + "SUM(W.SKLADKA_UBEZPIECZENIA_CHOROBOWEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO, "
                        + "SUM(W.SKLADKA_UBEZPIECZENIA_EMERYTALNEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO, "
                        + "SUM(W.SKLADKA_UBEZPIECZENIA_RENTOWEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO, "
                        + "SUM(W.SUMA_UBEZPIECZEN_SPOLECZNYCH) AS SUMA_SUMA_UBEZPIECZEN_SPOLECZNYCH, "
                        + "SUM(W.PRACODAWCA_SKLADKA_EMERYTALNA) AS SUMA_PRACODAWCA_SKLADKA_EMERYTALNA, "
                        + "SUM(W.PRACODAWCA_SKLADKA_RENTOWA) AS SUMA_PRACODAWCA_SKLADKA_RENTOWA, "
                        + "SUM(W.PRACODAWCA_SKLADKA_CHOROBOWA) AS SUMA_PRACODAWCA_SKLADKA_CHOROBOWA, "
                        + "SUM(W.PRACODAWCA_SKLADKA_WYPADKOWA) AS SUMA_PRACODAWCA_SKLADKA_WYPADKOWA, "
                        + "SUM(W.PRACODAWCA_FEP) AS SUMA_PRACODAWCA_FEP, "
                        + "SUM(W.PPK_PRACODAWCA) AS SUMA_PPK_PRACODAWCA, "
                        + "SUM(W.PODSTAWA_NALICZANIA_ZDROWOTNEGO) AS SUMA_PODSTAWA_NALICZANIA_ZDROWOTNEGO, "
                        + "SUM(W.SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO",
                $"(WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = W.ID_PRACOWNIK",
                $"W.ROK = {_rok} AND W.MIESIAC = {_miesiac} AND U.ID_ZATRUDNIENIE <> 6 AND " +
                $"(W.UWZGLEDNIJ_ZDROWOTNE = TRUE OR TRIM(U.KOD_UBEZPIECZENIA) = '012000' OR TRIM(U.KOD_UBEZPIECZENIA) = '012001')",
                string.Empty,
                "P.PESEL, P.NAZWISKO, P.IMIE, P.RODZAJ_DOKUMENTU, P.NUMER_DOKUMENTU, U.KOD_UBEZPIECZENIA, U.ETAT, U.ETAT_PRZEZ"
            );

            // The summary table is rebuilt on every call, so rows from an earlier run are
            // discarded. Its columns are ID_ZUS_RCA plus one column per grid alias. The A_, B_ and
            // C_ names used below must exist as aliases, or the DataRow indexer throws.
            browserZUSRCA.DataTable = new DataTable("ZUS_RCA");
            // A DataColumn created with only a name has the string data type, so every value
            // assigned below, numbers included, is stored as text. The loop never sets ID_ZUS_RCA,
            // so each row keeps that column's default of DBNull.
            browserZUSRCA.DataTable.Columns.Add(new DataColumn("ID_ZUS_RCA"));
            // Column order follows GridColumns. Reordering the grid's columns changes the table
            // layout, but not the alias names the loop below writes to.
            foreach (GridColumn gridColumn in browserZUSRCA.GridColumns)
            {
                browserZUSRCA.DataTable.Columns.Add(new DataColumn(gridColumn.AliasName));
            }

            // Produces one row per distinct combination of the grouped fields. An employee with
            // two contracts that differ in insurance code or work fraction gets two summary rows.
            // An empty result leaves a table with columns and no rows.
            foreach (DataRow dataRow in _zestawienieAllDt.Rows)
            {
                // NewRow only creates a detached row with the table's columns. It joins the table
                // at Rows.Add at the end of this loop body.
                DataRow _zestawienieRow = browserZUSRCA.DataTable.NewRow();
                // Person fields come through a LEFT OUTER JOIN to PRACOWNIK, so a payout with no
                // matching employee yields DBNull here and in A_p2.
                _zestawienieRow["A_p1"] = dataRow["NAZWISKO"];
                _zestawienieRow["A_p2"] = dataRow["IMIE"];
                // A document type of 2 reports the document number with type "2". Any other value,
                // including an empty one, reports the PESEL with type "P".
                if (Utils.ToInt(dataRow["RODZAJ_DOKUMENTU"]) == 2)
                {
                    _zestawienieRow["A_p3"] = "2";
                    _zestawienieRow["A_p4"] = dataRow["NUMER_DOKUMENTU"];
                }
                else
                {
                    _zestawienieRow["A_p3"] = "P";
                    _zestawienieRow["A_p4"] = dataRow["PESEL"];
                }
                // Splits the insurance code into a four-character part and two single characters
                // at offsets 4 and 5. For example, "012000" gives "0120", "0" and "0".
                _zestawienieRow["B_p1_p1"] = Utils.Substring(dataRow["KOD_UBEZPIECZENIA"], 0, 4);
                // Offsets 4 and 5 are fixed, so the split expects the six-character layout the
                // query filter compares against. For example, 012001 gives 0120, 0 and 1.
                _zestawienieRow["B_p1_p2"] = Utils.Substring(dataRow["KOD_UBEZPIECZENIA"], 4, 1);
                _zestawienieRow["B_p1_p3"] = Utils.Substring(dataRow["KOD_UBEZPIECZENIA"], 5, 1);
                // Prefixes the stored employment-fraction parts with "00" as text. No padding or
                // length check is done.
                _zestawienieRow["B_p3_p1"] = "00" + dataRow["ETAT"];
                // For ETAT 1 and ETAT_PRZEZ 2 the cells hold "001" and "002".
                _zestawienieRow["B_p3_p2"] = "00" + dataRow["ETAT_PRZEZ"];
                // The social base is reported only if at least one pension, disability or sickness
                // contribution is positive. Otherwise it is zero. B_p6 uses the same rule.
                if (Utils.ToDecimal(dataRow["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) > 0m
                    || Utils.ToDecimal(dataRow["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) > 0m
                    || Utils.ToDecimal(dataRow["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) > 0m)
                {
                    // Example: a base of 6000.00 with a pension contribution of 585.60 reports
                    // 6000.00. A row whose three social contributions are all zero reports 0, even
                    // if a base was summed.
                    _zestawienieRow["B_p4"] = dataRow["SUMA_PODSTAWA_NALICZANIA_SPOLECZNEGO"];
                }
                else
                {
                    _zestawienieRow["B_p4"] = 0d;
                }
                // The sickness base depends on a positive sickness contribution alone.
                if (Utils.ToDecimal(dataRow["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) > 0m)
                {
                    // A row with a pension contribution but no sickness contribution therefore
                    // gets the base in B_p4 and B_p6, but 0 in B_p5.
                    _zestawienieRow["B_p5"] = dataRow["SUMA_PODSTAWA_NALICZANIA_SPOLECZNEGO"]; ;
                }
                else
                {
                    _zestawienieRow["B_p5"] = 0d;
                }
                if (Utils.ToDecimal(dataRow["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) > 0m
                    || Utils.ToDecimal(dataRow["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) > 0m
                    || Utils.ToDecimal(dataRow["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) > 0m)
                {
                    _zestawienieRow["B_p6"] = dataRow["SUMA_PODSTAWA_NALICZANIA_SPOLECZNEGO"];
                }
                else
                {
                    _zestawienieRow["B_p6"] = 0d;
                }
                // Insured contribution amounts are copied as summed, with no positivity check.
                _zestawienieRow["B_p7"] = dataRow["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"];
                _zestawienieRow["B_p8"] = dataRow["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"];
                _zestawienieRow["B_p9"] = dataRow["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"];
                // B_p10, B_p13 and B_p15 to B_p27 are zero on every row; none of them is read from
                // payroll.
                _zestawienieRow["B_p10"] = 0d;
                _zestawienieRow["B_p11"] = dataRow["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"];
                _zestawienieRow["B_p12"] = dataRow["SUMA_PRACODAWCA_SKLADKA_RENTOWA"];
                _zestawienieRow["B_p13"] = 0d;
                _zestawienieRow["B_p14"] = dataRow["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"];
                _zestawienieRow["B_p15"] = 0d;
                _zestawienieRow["B_p16"] = 0d;
                _zestawienieRow["B_p17"] = 0d;
                _zestawienieRow["B_p18"] = 0d;
                _zestawienieRow["B_p19"] = 0d;
                _zestawienieRow["B_p20"] = 0d;
                _zestawienieRow["B_p21"] = 0d;
                _zestawienieRow["B_p22"] = 0d;
                _zestawienieRow["B_p23"] = 0d;
                _zestawienieRow["B_p24"] = 0d;
                _zestawienieRow["B_p25"] = 0d;
                _zestawienieRow["B_p26"] = 0d;
                _zestawienieRow["B_p27"] = 0d;
                _zestawienieRow["B_p28"] = dataRow["SUMA_PPK_PRACODAWCA"];
                // Adds the insured social total to the employer's pension, disability and accident
                // amounts. Employer sickness is not part of this sum.
                _zestawienieRow["B_p29"] = Utils.ToDecimal(dataRow["SUMA_SUMA_UBEZPIECZEN_SPOLECZNYCH"])
                    + Utils.ToDecimal(dataRow["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])
                    + Utils.ToDecimal(dataRow["SUMA_PRACODAWCA_SKLADKA_RENTOWA"])
                    + Utils.ToDecimal(dataRow["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]);
                // The query keeps only rows flagged for health inclusion or with insurance code
                // 012000 or 012001, so employees outside these conditions get no summary row.
                _zestawienieRow["C_p1"] = dataRow["SUMA_PODSTAWA_NALICZANIA_ZDROWOTNEGO"];
                // Only the health base and the health contribution come from payroll. C_p2, C_p3
                // and C_p5 are zero.
                _zestawienieRow["C_p2"] = 0d;
                _zestawienieRow["C_p3"] = 0d;
                _zestawienieRow["C_p4"] = dataRow["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"];
                _zestawienieRow["C_p5"] = 0d;

                // A row is added only after every cell is set. If an alias such as B_p29 is absent
                // from the grid, the indexer throws before this call, the loop stops, and earlier
                // rows stay in the table.
                browserZUSRCA.DataTable.Rows.Add(_zestawienieRow);
            }
        }

        #endregion

        #region Overrided Methods
        /// <summary>
        /// Defines the sections and fields in display order. The column names given here are the
        /// keys SetDefault writes to. Several fields share the key "#p", so they are not filled by
        /// SetDefault.
        /// </summary>
        public override void Create()
        {
            // Add new section ZUS_DRA with name "Deklaracja dla podlegających ubezpieczeniom emerytalnemu i rentowemu"
            AddSection("ZUS_DRA");

            //
            // Metryka
            //
            AddSeparator("I. DANE ORGANIZACYJNE");

            // The second argument is the key that SetDefault passes to this[...]. SetDefault
            // writes #I>p1 and #I>p2>p2 using exactly these strings, so renaming a key here needs
            // the same rename there.
            AddDataField("1. Termin przysyłania deklaracji i raportów", "#I>p1", EditorFieldType.String, false, 0, string.Empty, null);
            AddDataField("2. Identyfikator deklaracji (numer / mm / rrrr)", "#I>p2>p2", EditorFieldType.String, false, 0, string.Empty, null);

            //
            // Dane placownika skladek
            //
            AddSeparator("II. DANE IDENTYFIKACYJNE PŁATNIKA SKŁADEK");

            // SetDefault does not assign II>p3, so the PESEL field starts empty.
            AddDataField("1. Numer NIP", "#II>p1", EditorFieldType.NIP, false, 0, string.Empty, null);
            AddDataField("2. Numer REGON", "#II>p2", EditorFieldType.REGON, false, 0, string.Empty, null);
            AddDataField("3. Numer PESEL", "#II>p3", EditorFieldType.PESEL, false, 0, string.Empty, null);
            AddDataField("4. Rodzaj dokumentu (1 – dowód osobisty, 2 – paszport)", "#p", EditorFieldType.String, false, 0, string.Empty, null);
            AddDataField("5. Seria i numer dokumentu", "#p", EditorFieldType.String, false, 0, string.Empty, null);
            AddDataField("6. Nazwa skrócona", "#p", EditorFieldType.String, false, 0, string.Empty, null);
            AddDataField("7. Nazwisko", "#p", EditorFieldType.String, false, 0, string.Empty, null);
            AddDataField("8. Imię pierwsze", "#p", EditorFieldType.String, false, 0, string.Empty, null);
            AddDataField("9. Data urodzenia (dd / mm / rrrr)", "#p", EditorFieldType.Date, false, 0, string.Empty, null);

            // Inne informacje
            AddSeparator("III. INNE INFORMACJE");

            // Receives the int row count from the grouped employee query in SetDefault.
            AddDataField("1. Liczba ubezpieczonych", "#III>p1", EditorFieldType.Integer, false, 0, string.Empty, null);
            AddDataField("2. Wniosek pracodawcy o dofinansowanie składek za osoby niepełnosprawne", "#p", EditorFieldType.String, false, 0, string.Empty, null);
            AddDataField("3. Stopa procentowa składek na ubezpieczenie wypadkowe", "#III>p3", EditorFieldType.Percent, false, 0, string.Empty, null);

            //
            // ZESTAWIENIE NALEZNYCH SKLADEK NA UBEZPIECZENIA SPOLECZNE ORAZ ZRODEL FINANSOWANIA
            //
            AddSeparator("IV. ZESTAWIENIE NALEŻNYCH SKŁADEK NA UBEZPIECZENIA SPOŁECZNE ORAZ ŹRÓDEŁ FINANSOWANIA");

            // Ubezpieczenie emerytalne i rentowe
            AddDataField("1. Kwota składek na ubezpieczenie emerytalne", "#IV>p1", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("2. Kwota składek na ubezpieczenia rentowe", "#IV>p2", EditorFieldType.Money, false, 0, string.Empty, null);
            // The labels name their sums, such as 1 + 2. SetDefault computes each sum from the
            // payroll totals directly rather than from the neighbouring fields, and ValueChanged
            // does nothing, so editing p1 by hand leaves p3 as it was.
            AddDataField("3. Suma składek na ubezpieczenia emerytalne i rentowe (1 + 2)", "#IV>p3", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("4. Składki finansowane przez ubezpieczonych – emerytalne", "#IV>p4", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("5. Składki finansowane przez ubezpieczonych – rentowe", "#IV>p5", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("6. Suma (4 + 5)", "#IV>p6", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("7. Składki finansowane przez płatnika – emerytalne", "#IV>p7", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("8. Składki finansowane przez płatnika – rentowe", "#IV>p8", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("9. Suma (7 + 8)", "#IV>p9", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("10. Składki finansowane przez budżet państwa – emerytalne", "#IV>p10", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("11. Składki finansowane przez budżet państwa – rentowe", "#IV>p11", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("12. Suma (10 + 11)", "#IV>p12", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("13. Składki finansowane przez PFRON – emerytalne", "#IV>p13", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("14. Składki finansowane przez PFRON – rentowe", "#IV>p14", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("15. Suma (13 + 14)", "#IV>p15", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("16. Składki finansowane przez Fundusz Kościelny – emerytalne", "#IV>p16", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("17. Składki finansowane przez Fundusz Kościelny – rentowe", "#IV>p17", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("18. Suma (16 + 17)", "#IV>p18", EditorFieldType.Money, false, 0, string.Empty, null);

            // Ubezpieczenie chorobowe i wypadkowe
            AddDataField("19. Składki na ubezpieczenie chorobowe", "#IV>p19", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("20. Składki na ubezpieczenie wypadkowe", "#IV>p20", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("21. Suma (19 + 20)", "#IV>p21", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("22. Składki finansowane przez ubezpieczonych – chorobowe", "#IV>p22", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("23. Składki finansowane przez ubezpieczonych – wypadkowe", "#IV>p23", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("24. Suma (22 + 23)", "#IV>p24", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("25. Składki finansowane przez płatnika – chorobowe", "#IV>p25", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("26. Składki finansowane przez płatnika – wypadkowe", "#IV>p26", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("27. Suma (25 + 26)", "#IV>p27", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("28. Składki finansowane przez budżet państwa – chorobowe", "#IV>p28", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("29. Składki finansowane przez budżet państwa – wypadkowe", "#IV>p29", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("30. Suma (28 + 29)", "#IV>p30", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("31. Składki finansowane przez PFRON – chorobowe", "#IV>p31", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("32. Składki finansowane przez PFRON – wypadkowe", "#IV>p32", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("33. Suma (31 + 32)", "#IV>p33", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("34. Składki finansowane przez Fundusz Kościelny – chorobowe", "#IV>p34", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("35. Składki finansowane przez Fundusz Kościelny – wypadkowe", "#IV>p35", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("36. Suma (34 + 35)", "#IV>p36", EditorFieldType.Money, false, 0, string.Empty, null);

            // Podsumowanie ubezpieczenia społeczne
            AddDataField("37. Łączna kwota składek na ubezpieczenia społeczne do przekazania przez płatnika (6 + 9 + 24 + 27)", "#IV>p37", EditorFieldType.Money, false, 0, string.Empty, null);

            // SetDefault sets V>p1 to V>p4 of this section to zero.
            AddSeparator("V. ZESTAWIENIE WYPŁACONYCH ŚWIADCZEŃ PODLEGAJĄCYCH ROZLICZENIU W CIĘŻAR SKŁADEK NA UBEZPIECZENIA SPOŁECZNE");

            AddDataField("1. Kwota wypłaconych świadczeń z ubezpieczenia chorobowego", "#V>p1", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("2. Wynagrodzenie należne płatnikowi z tego tytułu", "#V>p2", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("3. Kwota wypłaconych świadczeń z ubezpieczenia wypadkowego", "#V>p3", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("4. Kwota świadczeń finansowanych z FUS", "#V>p4", EditorFieldType.Money, false, 0, string.Empty, null);
            // The key differs from the "#V>p5" written in SetDefault, so this field does not
            // receive that value.
            AddDataField("5. Łączna kwota do potrącenia (1 + 2 + 3 + 4)", "#pV>5", EditorFieldType.Money, false, 0, string.Empty, null);

            //
            // ZESTAWIENIE NALEZNYCH SKLADEK NA UBEZPIECZENIE ZDROWOTNE
            //
            AddSeparator("VI. ZESTAWIENIE NALEŻNYCH SKŁADEK NA UBEZPIECZENIE ZDROWOTNE");

            // SetDefault sets VI>p1, p3, p4 and p6 to zero; p2, p5 and p7 carry the health totals.
            AddDataField("1. Składka finansowana przez płatnika", "#VI>p1", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("2. Składka finansowana przez ubezpieczonych", "#VI>p2", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("3. Składka finansowana przez Fundusz Kościelny", "#VI>p3", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("4. Składka finansowana z budżetu państwa bezpośrednio do ZUS", "#VI>p4", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("5. Suma do przekazania przez płatnika (1 + 2)", "#VI>p5", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("6. Należne wynagrodzenie dla płatnika", "#VI>p6", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("7. Kwota do zapłaty (5 – 6)", "#VI>p7", EditorFieldType.Money, false, 0, string.Empty, null);

            //
            // ZESTAWIENIE NALEZNYCH SKLADEK NA FP, FS ORAZ FGSP
            //
            AddSeparator("VII. ZESTAWIENIE NALEŻNYCH SKŁADEK NA FP, FS ORAZ FGŚP");

            AddDataField("1. Składka na Fundusz Pracy i Fundusz Solidarnościowy", "#VII>p1", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("2. Składka na Fundusz Gwarantowanych Świadczeń Pracowniczych", "#VII>p2", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("3. Suma (1 + 2)", "#VII>p3", EditorFieldType.Money, false, 0, string.Empty, null);

            //
            // ZESTAWIENIE NALEZNYCH SKLADEK NA FUNDUSZ EMERYTUR POMOSTOWYCH
            //
            AddSeparator("VIII. ZESTAWIENIE NALEŻNYCH SKŁADEK NA FUNDUSZ EMERYTUR POMOSTOWYCH");

            // SetDefault writes only p1 and p3 of this section, and only when a positive FEP sum
            // exists.
            AddDataField("1. Liczba pracowników objętych składką", "#VIII>p1", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("2. Liczba stanowisk w warunkach szczególnych", "#VIII>p2", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("3. Suma składek", "#VIII>p3", EditorFieldType.Money, false, 0, string.Empty, null);

            //
            // ZESTAWIENIE NALEZNYCH SKLADEK DO ZWROTU / ZAPLATY
            //
            AddSeparator("IX. ZESTAWIENIE NALEŻNYCH SKŁADEK DO ZWROTU / ZAPŁATY");

            // IX>p1 is not assigned by SetDefault.
            AddDataField("1. Kwota do zwrotu przez ZUS", "#IX>p1", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("2. Kwota do zapłaty", "#IX>p2", EditorFieldType.Money, false, 0, string.Empty, null);

            //
            // DEKLARACJA DOCHODU
            //
            AddSeparator("X. DEKLARACJA DOCHODU");

            AddDataField("1. Kod tytułu ubezpieczenia", "#X>p1", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("2. Podstawa składek emerytalnych i rentowych", "#X>p2", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("3. Podstawa składek chorobowych", "#X>p3", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("4. Podstawa składek wypadkowych", "#X>p4", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("5. Podstawa składek zdrowotnych", "#X>p5", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("6. Informacja o przekroczeniu rocznej podstawy", "#X>p6", EditorFieldType.Money, false, 0, string.Empty, null);

            //
            // FORMA OPODATKOWANIA
            //
            AddSeparator("XI. FORMA OPODATKOWANIA I DOCHÓD DO WYLICZENIA SKŁADKI ZDROWOTNEJ");

            AddDataField("1. Zasady ogólne – skala podatkowa", "#XI>p1", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("2. Dochód z poprzedniego miesiąca", "#XI>p2", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("3. Podstawa składki zdrowotnej", "#XI>p3", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("4. Kwota składki", "#XI>p4", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("5. Zasady ogólne – podatek liniowy", "#XI>p5", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("6. Dochód z poprzedniego miesiąca", "#XI>p6", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("7. Podstawa składki zdrowotnej", "#XI>p7", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("8. Kwota składki", "#XI>p8", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("9. Karta podatkowa", "#XI>p9", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("10. Podstawa składki zdrowotnej", "#XI>p10", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("11. Kwota składki", "#XI>p11", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("12. Ryczałt", "#XI>p12", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("13. Przychody w bieżącym roku", "#XI>p13", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("14. Deklaracja przychodu z poprzedniego roku", "#XI>p14", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("15. Przychody z ubiegłego roku", "#XI>p15", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("16. Podstawa składki zdrowotnej", "#XI>p16", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("17. Kwota składki", "#XI>p17", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("18. Bez formy opodatkowania", "#XI>p18", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("19. Podstawa składki zdrowotnej", "#XI>p19", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("20. Kwota składki", "#XI>p20", EditorFieldType.Money, false, 0, string.Empty, null);

            //
            // ROCZNE ROZLICZENIE SKLADKI NA UBEZPIECZENIE ZDROWOTNE
            //
            AddSeparator("XII. ROCZNE ROZLICZENIE SKŁADKI NA UBEZPIECZENIE ZDROWOTNE");

            AddDataField("1. Rok rozliczenia", "#XII>p1", EditorFieldType.Select, false, 0, string.Empty, null);
            AddDataField("2. Zmiana formy opodatkowania od stycznia", "#XII>p2", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("3. Zmiana formy opodatkowania od lipca", "#XII>p3", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("4. Forma opodatkowania: zasady ogólne - według skali", "#XII>p4", EditorFieldType.Text, false, 0, string.Empty, null);
            AddDataField("5. Dochód", "#XII>p5", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("6. Podatek", "#XII>p6", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("7. Podstawa", "#XII>p7", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("8. Składka", "#XII>p8", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("9. Suma składek miesięcznych", "#XII>p9", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("10. Dopłata", "#XII>p10", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("11. Zwrot", "#XII>p11", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("12. Forma opodatkowania: podatek liniowy", "#XII>p12", EditorFieldType.Text, false, 0, string.Empty, null);
            AddDataField("13. Dochód", "#XII>p13", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("14. Podstawa", "#XII>p14", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("15. Składka", "#XII>p15", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("16. Suma składek miesięcznych", "#XII>p16", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("17. Dopłata", "#XII>p17", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("18. Zwrot", "#XII>p18", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("19. Forma opodatkowania: podatek liniowy", "#XII>p19", EditorFieldType.Text, false, 0, string.Empty, null);
            AddDataField("20. Dochód", "#XII>p20", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("21. Podstawa", "#XII>p21", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("22. Składka", "#XII>p22", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("23. Suma składek miesięcznych", "#XII>p23", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("24. Dopłata", "#XII>p24", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("25. Zwrot", "#XII>p25", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("26. Łączna kwota do dopłaty", "#XII>p26", EditorFieldType.Money, false, 0, string.Empty, null);
            AddDataField("27. Łączna kwota do zwrotu", "#XII>p27", EditorFieldType.Money, false, 0, string.Empty, null);

            //
            // OSWIADCZENIE PLATNIKA SKLADEK
            //
            AddSeparator("XIII. OŚWIADCZENIE PŁATNIKA SKŁADEK");

            AddDataField("1. Data wypełnienia", "#XIII>p1", EditorFieldType.Date, false, 0, string.Empty, null);

            //
            // ADNOTACJE ZUS
            //
            AddSeparator("XIV. ADNOTACJE ZUS");

            // Add new section ZUS_RCA with name "Zestawienie zbiorcze dla ubezpieczonych"
            AddSection("ZUS_RCA", browserZUSRCA, false);
        }

        /// <summary>
        /// Both cases currently do nothing, so editing a field triggers no recalculation.
        /// </summary>
        public override void ValueChanged(EditorField editorField)
        {
            switch (editorField.ColumnName)
            {
                // #Rok is not among the keys defined in Create; BuildXML reads a field of the same
                // name.
                case "#Rok":
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes a PIT-4R declaration from fields named #P_n, #Rok and similar. These names are
        /// separate from the keys defined in Create.
        /// </summary>
        public override void BuildXML(XMLBuilder xml)
        {
            // Open takes an element name followed by attribute name and value pairs. The etd
            // prefix used for natural persons below is declared on this root element. Every Open
            // in this method has a matching Close, nested in reverse order.
            xml.Open("Deklaracja", "xmlns", "http://crd.gov.pl/wzor/2023/11/07/12978/", "xmlns:etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/");

            xml.Open("Naglowek");
            // Add takes the element text after the name, then further attribute pairs.
            // KodFormularza gets the text PIT-4R and four attributes.
            xml.Add("KodFormularza", "PIT-4R", "kodSystemowy", "PIT-4R (13)", "kodPodatku", "PIT", "rodzajZobowiazania", "P", "wersjaSchemy", "1-0E");
            xml.Add("WariantFormularza", "13");
            // CelZlozenia, Rok and KodUrzedu come from fields read as int, int and string. Their
            // keys do not appear in Create.
            xml.Add("CelZlozenia", this["#CelZlozenia"].AsInt, "poz", "P_6");
            xml.Add("Rok", this["#Rok"].AsInt);
            xml.Add("KodUrzedu", this["#KodUrzedu"].AsString);
            xml.Close("Naglowek");

            // Exactly one of the two person variants is written inside the payer block. The
            // OsobowoscPrawna setting chooses it, and it defaults to false, which gives the
            // natural-person form.
            xml.Open("Podmiot1", "rola", "Płatnik");

            // Legal entities are written with full name and NIP in the default namespace. Natural
            // persons use etd-prefixed elements, including date of birth.
            if (Settings.ReadBool("DaneFirmy", "OsobowoscPrawna", false))
            {
                xml.Open("OsobaNiefizyczna");
                xml.Add("NIP", this["#NIP"].AsString);
                xml.Add("PelnaNazwa", this["#PelnaNazwa"].AsString);
                xml.Close("OsobaNiefizyczna");
            }
            else
            {
                xml.Open("OsobaFizyczna");
                // The etd-prefixed elements resolve through the xmlns:etd declaration on
                // Deklaracja. Removing that attribute would leave the prefix undeclared.
                xml.Add("etd:NIP", this["#NIP"].AsString);
                xml.Add("etd:ImiePierwsze", this["#ImiePierwsze"].AsString);
                xml.Add("etd:Nazwisko", this["#Nazwisko"].AsString);
                // Written through AsDateTime, so its text form is whatever XMLBuilder produces for
                // a DateTime value.
                xml.Add("etd:DataUrodzenia", this["#DataUrodzenia"].AsDateTime);
                xml.Close("OsobaFizyczna");
            }

            xml.Close("Podmiot1");

            // Detail positions appear in ascending order from P_7 to P_195. P_8 and P_9 are not
            // written by this method.
            xml.Open("PozycjeSzczegolowe");

            // Always written, even when the field is empty.
            xml.Add("P_7", this["#P_7"].AsBoolean);

            // Positions 10 to 157 are written as integers, and only when the field holds a value,
            // so empty positions are omitted from the XML.
            for (int pozycja = 10; pozycja <= 157; pozycja++)
            {
                // The range 10 to 157 inclusive checks 148 fields, each looked up with the same
                // $"#P_{pozycja}" key pattern.
                if (!this[$"#P_{pozycja}"].IsNull)
                {
                    // AsInt is read only after IsNull returns false, so a null field never reaches
                    // the integer conversion.
                    xml.Add($"P_{pozycja}", this[$"#P_{pozycja}"].AsInt);
                }
            }

            // Always written, even when the field is empty.
            xml.Add("P_158", this["#P_158"].AsBoolean);

            // Positions 159–182 follow the same rule: integer, written only when present.
            if (!this["#P_159"].IsNull)
            {
                // Each block from here to P_182 repeats the loop's test for a single position, so
                // the elements keep ascending order in the XML.
                xml.Add("P_159", this["#P_159"].AsInt);
            }

            if (!this["#P_160"].IsNull)
            {
                xml.Add("P_160", this["#P_160"].AsInt);
            }

            if (!this["#P_161"].IsNull)
            {
                xml.Add("P_161", this["#P_161"].AsInt);
            }

            if (!this["#P_162"].IsNull)
            {
                xml.Add("P_162", this["#P_162"].AsInt);
            }

            if (!this["#P_163"].IsNull)
            {
                xml.Add("P_163", this["#P_163"].AsInt);
            }

            if (!this["#P_164"].IsNull)
            {
                xml.Add("P_164", this["#P_164"].AsInt);
            }

            if (!this["#P_165"].IsNull)
            {
                xml.Add("P_165", this["#P_165"].AsInt);
            }

            if (!this["#P_166"].IsNull)
            {
                xml.Add("P_166", this["#P_166"].AsInt);
            }

            if (!this["#P_167"].IsNull)
            {
                xml.Add("P_167", this["#P_167"].AsInt);
            }

            if (!this["#P_168"].IsNull)
            {
                xml.Add("P_168", this["#P_168"].AsInt);
            }

            if (!this["#P_169"].IsNull)
            {
                xml.Add("P_169", this["#P_169"].AsInt);
            }

            if (!this["#P_170"].IsNull)
            {
                xml.Add("P_170", this["#P_170"].AsInt);
            }

            if (!this["#P_171"].IsNull)
            {
                xml.Add("P_171", this["#P_171"].AsInt);
            }

            if (!this["#P_172"].IsNull)
            {
                xml.Add("P_172", this["#P_172"].AsInt);
            }

            if (!this["#P_173"].IsNull)
            {
                xml.Add("P_173", this["#P_173"].AsInt);
            }

            if (!this["#P_174"].IsNull)
            {
                xml.Add("P_174", this["#P_174"].AsInt);
            }

            if (!this["#P_175"].IsNull)
            {
                xml.Add("P_175", this["#P_175"].AsInt);
            }

            if (!this["#P_176"].IsNull)
            {
                xml.Add("P_176", this["#P_176"].AsInt);
            }

            if (!this["#P_177"].IsNull)
            {
                xml.Add("P_177", this["#P_177"].AsInt);
            }

            if (!this["#P_178"].IsNull)
            {
                xml.Add("P_178", this["#P_178"].AsInt);
            }

            if (!this["#P_179"].IsNull)
            {
                xml.Add("P_179", this["#P_179"].AsInt);
            }

            if (!this["#P_180"].IsNull)
            {
                xml.Add("P_180", this["#P_180"].AsInt);
            }

            if (!this["#P_181"].IsNull)
            {
                xml.Add("P_181", this["#P_181"].AsInt);
            }

            if (!this["#P_182"].IsNull)
            {
                // The last of the integer positions; P_183 follows as text.
                xml.Add("P_182", this["#P_182"].AsInt);
            }

            // Always written as text, with no null check.
            xml.Add("P_183", this["#P_183"].AsString);

            // Positions 184–195 are written as booleans, and only when present.
            if (!this["#P_184"].IsNull)
            {
                xml.Add("P_184", this["#P_184"].AsBoolean);
            }

            if (!this["#P_185"].IsNull)
            {
                xml.Add("P_185", this["#P_185"].AsBoolean);
            }

            if (!this["#P_186"].IsNull)
            {
                xml.Add("P_186", this["#P_186"].AsBoolean);
            }

            if (!this["#P_187"].IsNull)
            {
                xml.Add("P_187", this["#P_187"].AsBoolean);
            }

            if (!this["#P_188"].IsNull)
            {
                xml.Add("P_188", this["#P_188"].AsBoolean);
            }

            if (!this["#P_189"].IsNull)
            {
                xml.Add("P_189", this["#P_189"].AsBoolean);
            }

            if (!this["#P_190"].IsNull)
            {
                xml.Add("P_190", this["#P_190"].AsBoolean);
            }

            if (!this["#P_191"].IsNull)
            {
                xml.Add("P_191", this["#P_191"].AsBoolean);
            }

            if (!this["#P_192"].IsNull)
            {
                xml.Add("P_192", this["#P_192"].AsBoolean);
            }

            if (!this["#P_193"].IsNull)
            {
                xml.Add("P_193", this["#P_193"].AsBoolean);
            }

            if (!this["#P_194"].IsNull)
            {
                xml.Add("P_194", this["#P_194"].AsBoolean);
            }

            if (!this["#P_195"].IsNull)
            {
                // The last optional boolean. PozycjeSzczegolowe closes right after it.
                xml.Add("P_195", this["#P_195"].AsBoolean);
            }

            xml.Close("PozycjeSzczegolowe");

            // Added after the detail positions and before the document is closed.
            xml.Add("Pouczenia", "1");

            // Closes the root, so Pouczenia ends up as the last child of Deklaracja, after
            // PozycjeSzczegolowe.
            xml.Close("Deklaracja");
        }
        #endregion
    }
}
