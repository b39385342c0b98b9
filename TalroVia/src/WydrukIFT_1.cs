/*
 * Overrides Wydruk to lay out the IFT-1/IFT-1R form printout: a row of identifiers, the title,
 * section A and the payee's data, each section and row built between paired opening and closing
 * calls.
 */
using Galnevex.Library;
using System.Collections.ObjectModel;
using System.Data;

namespace TalroVia
{
    public class WydrukIFT_1 : WydrukFormularza
    {
        /// <summary>
        /// Keeps no state of its own; both arguments go straight to the base class.
        /// </summary>
        public WydrukIFT_1(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        protected override void Wydruk()
        {
            PoczatekSekcji("", "", "");
            
            PoczatekWiersza();
            // The widths in this row, 50, 40 and 10, add up to 100, as do those in every other row
            // here.
            DodajTekst("1. Identyfikator podatkowy NIP składającego", "NIP", 50f);
            DodajTylkoOdczyt("2. Nr dokumentu", "!REFERENCE_NUMBER", 40f);
            DodajTylkoOdczyt("3. Status", "!STATUS", 10f);
            KoniecWiersza();
            
            KoniecSekcji(true);

            Przestrzen();
            Naglowek("IFT-1/IFT-1R", "INFORMACJA O WYSOKOŚCI PRZYCHODU (DOCHODU) UZYSKANEGO PRZEZ OSOBY FIZYCZNE NIEMAJĄCE W POLSCE MIEJSCA ZAMIESZKANIA");
            Przestrzen();


            PoczatekSekcji("A. MIEJSCE I CEL SKŁADANIA INFORMACJI", "", "");

            PoczatekWiersza();
            DodajStalyTekst("Urząd skarbowy", DaneXML("KodUrzedu"), 50f);
            DodajStalyTekst("Cel złożenia", DaneXML("CelZlozenia"), 50f);
            KoniecWiersza();

            KoniecSekcji(true);
            Przestrzen();

            PoczatekSekcji("DANE ODBIORCY NALEŻNOŚCI", "", "");
            // The payee's part is Podmiot2's: a natural-person payer's names come first in Podmiot1.
            Wezel("Podmiot2");

            PoczatekWiersza();
            DodajStalyTekst("Imię", DaneXML("ImiePierwsze"), 30f);
            DodajStalyTekst("Nazwisko", DaneXML("Nazwisko"), 40f);
            DodajStalyTekst("Nr identyfikacyjny", DaneXML("NrId"), 30f);
            KoniecWiersza();
            // The empty name pairs with the Podmiot2 call above, so that node choice ends before
            // the section closes.
            Wezel("");
            KoniecSekcji(true);
        }
    }
}
