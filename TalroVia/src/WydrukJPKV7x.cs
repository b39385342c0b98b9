/*
 * Turns data rows from an XML document into a printable VAT control-file declaration, followed by
 * its sales and purchase registers. The constructor hands the print manager and rows to the base
 * class and sets the print title from a form code. The only override, Wydruk, then makes one
 * ordered stream of base-class layout calls: sections are opened and closed, rows are begun and
 * ended, and cells are added with width values. The declaration part has a fixed shape. The two
 * registers repeat one section per element that Petla reports, and they add only the rows whose
 * source fields hold text. Changing the order of calls changes the order of the printout, and
 * every begin call needs its matching end call.
 */
using Galnevex.Library;
using System.Collections.ObjectModel;
using System.Data;

namespace TalroVia
{
	/// <summary>
	/// Declares no fields of its own, so any state, such as the open section, the open row or the
	/// current data element, sits in WydrukFormularza. This class reaches that state only through
	/// the base class's protected helpers.
	/// </summary>
	public class WydrukJPKV7x : WydrukFormularza
	{
		/// <summary>
		/// Both arguments go to the base constructor unchanged. kodFormularza is not stored; it is
		/// used once, to pick the title. The base constructor runs before this body, so the Title
		/// assignment here is the last one made during construction.
		/// </summary>
		public WydrukJPKV7x(PrintManager printManager, Collection<DataRow> dataRows, int kodFormularza) : base(printManager, dataRows)
		{
			printManager.Title = KodFormularza.NazwaFormularza(kodFormularza);
		}

		/// <summary>
		/// Builds the whole form top to bottom in a single pass, with no going back. The
		/// conditional branches only choose between cells or rows inside a section that is already
		/// open, while the two loops add whole sections. Moving a block moves the same block in the
		/// printout.
		/// </summary>
		protected override void Wydruk()
		{
			// Untitled top block. Its three cells take widths 30, 50 and 20, which sum to 100 like
			// most full rows in this method. NIP goes through DodajTekst, while the two
			// "!"-prefixed keys go through DodajTylkoOdczyt and are used exactly as written.
			PoczatekSekcji("");
			PoczatekWiersza();
			DodajTekst("1. Identyfikator podatkowy NIP podatnika", "NIP", 30);
			DodajTylkoOdczyt("2. Nr dokumentu", "!REFERENCE_NUMBER", 50);
			DodajTylkoOdczyt("3. Status", "!STATUS", 20);
			KoniecWiersza();
			KoniecSekcji();
			Przestrzen();
			Przestrzen();
			// The first header argument is not a literal: it comes from the kodSystemowy attribute
			// of the KodFormularza element. The printed code therefore follows the input document,
			// unlike the fixed strings passed to the later Naglowek calls.
			Naglowek(AtrybutXML("KodFormularza", "kodSystemowy"), "JEDNOLITY PLIK KONTROLNY");
			Przestrzen();
			Przestrzen();
			PoczatekSekcji("");
			PoczatekWiersza();
			// Two-column row: a 50-wide description and a 50-wide value. In DodajTekst the same
			// key serves as both label and field name.
			DodajOpis("Data i czas sporządzenia JPK_VAT", 50f);
			DodajTekst("DataWytworzeniaJPK", "DataWytworzeniaJPK", 50);
			KoniecWiersza();
			PoczatekWiersza();
			DodajOpis("Nazwa systemu, z którego pochodzą dane", 50f);
			DodajTekst("NazwaSystemu", "NazwaSystemu", 50);
			KoniecWiersza();
			KoniecSekcji();
			// Section A. In every row the first cell is a 6-wide DodajWypelnienie indent, followed
			// by a 44-wide description and a 50-wide value (6 + 44 + 50 = 100).
			PoczatekSekcji("A. MIEJSCE I CEL SKŁADANIA");
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Kod i nazwa urzędu skarbowego, do którego adresowany jest dokument", 44);
			// The tax office cell is built in one of two ways. A non-empty code gives a looked-up
			// display text. An empty code falls back to a plain DodajTekst on the same key, so the
			// row still has its value cell.
			if (DaneXML("KodUrzedu") != "")
			{
				// SimpleSelect reads NAZWA from URZAD_SKARBOWY where KOD equals the code. The
				// result is joined with the code in parentheses: a name "N" with code "1234"
				// prints as "N (1234)". DodajStalyTekst prints this built text as given. The code
				// is read through DaneXML three times in this branch.
				DodajStalyTekst("KodUrzedu", DataBase.SimpleSelect("NAZWA", "URZAD_SKARBOWY", DataFunctions.WhereEquals("KOD", DaneXML("KodUrzedu"))) + " (" + DaneXML("KodUrzedu") + ")", 50);
			}
			else
			{
				DodajTekst("KodUrzedu", "KodUrzedu", 50);
			}
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Cel złożenia formularza", 44);
			// Every switch branch assigns this label, so it is definitely set before
			// DodajStalyTekst uses it.
			string txtCelZlozenia;
			// The purpose code is converted with Utils.ToLong before matching. How empty or
			// non-numeric text converts depends on that helper, and the result then picks a case.
			switch (Utils.ToLong(DaneXML("CelZlozenia")))
			{
				case 0:
					txtCelZlozenia = "Niezdefiniowano";
					break;
				case 1:
					txtCelZlozenia = "1. Złożenie";
					break;
				case 2:
					txtCelZlozenia = "2. Korekta";
					break;
				default:
					// Any value other than 0, 1 or 2 lands here. The raw text is printed, then
					// "Korekta" with the number minus one: "3" gives "3. Korekta (2)" and "5"
					// gives "5. Korekta (4)". Case 2 prints "2. Korekta" with no count in
					// parentheses.
					txtCelZlozenia = DaneXML("CelZlozenia") + ". Korekta (" + (Utils.ToLong(DaneXML("CelZlozenia")) - 1) + ")";
					break;
			}
			DodajStalyTekst("CelZlozenia", txtCelZlozenia, 50f);
			KoniecWiersza();
			KoniecSekcji();
			// Section B repeats the NIP field already shown in the top block, using the same
			// 6/44/50 layout.
			PoczatekSekcji("B. DANE PODATNIKA");
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Identyfikator podatkowy NIP", 44);
			DodajTekst("NIP", "NIP", 50);
			KoniecWiersza();
			// The choice depends only on whether PelnaNazwa is empty. Empty gives three rows:
			// surname, first name and birth date. Otherwise one full-name row is printed. The
			// person fields are not checked, so a document that has both shows only the full name.
			if (DaneXML("PelnaNazwa") == "")
			{
				PoczatekWiersza();
				DodajWypelnienie(6);
				DodajOpis("Nazwisko", 44);
				DodajTekst("Nazwisko", "Nazwisko", 50);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6);
				DodajOpis("Piersze imię", 44);
				DodajTekst("ImiePierwsze", "ImiePierwsze", 50);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6);
				DodajOpis("Data urodzenia", 44);
				DodajTekst("DataUrodzenia", "DataUrodzenia", 50);
				KoniecWiersza();
			}
			else
			{
				PoczatekWiersza();
				DodajWypelnienie(6);
				DodajOpis("Pełna nazwa", 44);
				DodajTekst("PelnaNazwa", "PelnaNazwa", 50);
				KoniecWiersza();
			}
			// The email and telephone rows follow either branch, so they always print.
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Adres poczty elektronicznej", 44);
			DodajTekst("Email", "Email", 50);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Numer telefonu kontaktowego", 44);
			DodajTekst("Telefon", "Telefon", 50);
			KoniecWiersza();
			KoniecSekcji();
			Przestrzen();
			// Second header. Its code text is a fixed literal, not read from the document.
			Naglowek("VAT-7 (22)", "DEKLARACJA DLA PODATKU OD TOWARÓW I USŁUG");
			Przestrzen();
			// This month/year row stands between the header and section C, outside any section.
			// Its widths 30, 20 and 20 add up to 70.
			PoczatekWiersza();
			DodajWypelnienie(30);
			DodajTekst("4. Miesiąc", "Miesiac", 20);
			DodajTekst("5. Rok", "Rok", 20);
			KoniecWiersza();
			Przestrzen();
			// Section C uses two row shapes of 6 + 50 + 22 + 22. Base-only rows have one amount
			// followed by an empty description cell. Base-plus-tax rows have two amounts.
			PoczatekSekcji("C. ROZLICZENIE PODATKU NALEŻNEGO");
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, zwolnionych od podatku", 50);
			DodajKwota("P_10", "P_10", 22);
			// The empty 22-wide cell fills the second amount column, so a base-only row keeps the
			// same four-cell layout as the rows that carry both base and tax.
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług poza terytorium kraju", 50);
			DodajKwota("P_11", "P_11", 22);
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu świadczenia usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", 50);
			DodajKwota("P_12", "P_12", 22);
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 0%", 50);
			DodajKwota("P_13", "P_13", 22);
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów, o której mowa w art. 129 ustawy", 50);
			DodajKwota("P_14", "P_14", 22);
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			// First paired row: P_15 fills the first amount column and P_16 the second, in the
			// same order as the base-then-tax wording of the description.
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
			DodajKwota("P_15", "P_15", 22);
			DodajKwota("P_16", "P_16", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
			DodajKwota("P_17", "P_17", 22);
			DodajKwota("P_18", "P_18", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
			DodajKwota("P_19", "P_19", 22);
			DodajKwota("P_20", "P_20", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu wewnątrzwspólnotowej dostawy towarów", 50);
			DodajKwota("P_21", "P_21", 22);
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu eksportu towarów", 50);
			DodajKwota("P_22", "P_22", 22);
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu wewnątrzwspólnotowego nabycia towarów", 50);
			DodajKwota("P_23", "P_23", 22);
			DodajKwota("P_24", "P_24", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu importu towarów rozliczanego zgodnie z art. 33a ustawy", 50);
			DodajKwota("P_25", "P_25", 22);
			DodajKwota("P_26", "P_26", 22);
			KoniecWiersza();
			KoniecSekcji();
			// Untitled section that carries on the section C rows with the same indent and column
			// widths.
			PoczatekSekcji("");
			PoczatekWiersza();
			DodajWypelnienie(6f);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
			DodajKwota("P_27", "P_27", 22);
			DodajKwota("P_28", "P_28", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6f);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
			DodajKwota("P_29", "P_29", 22);
			DodajKwota("P_30", "P_30", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6f);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", 50);
			DodajKwota("P_31", "P_31", 22);
			DodajKwota("P_32", "P_32", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6f);
			// From here on, single-amount rows widen the description to 72, so 6 + 72 + 22 reaches
			// 100 without a trailing blank cell.
			DodajOpis("Wysokość podatku należnego od towarów objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", 72);
			DodajKwota("P_33", "P_33", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6f);
			DodajOpis("Wysokość zwrotu odliczonej lub zwróconej kwoty wydanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", 72);
			DodajKwota("P_34", "P_34", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6f);
			DodajOpis("Wysokość podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazana w wysokości podatku należnego z tytułu określonego w P_24, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", 72);
			DodajKwota("P_35", "P_35", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6f);
			DodajOpis("Wysokość podatku od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminach, o których mowa w art. 103 ust. 5a i 5b ustawy", 72);
			DodajKwota("P_36", "P_36", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6f);
			// Row with an empty 50-wide description and two amounts, P_37 and P_38, so no label
			// text is printed beside them.
			DodajOpis("", 50);
			DodajKwota("P_37", "P_37", 22);
			DodajKwota("P_38", "P_38", 22);
			KoniecWiersza();
			KoniecSekcji();
			// Section D opens with its title and its first subtitle in one call. The later
			// subtitles come from UtworzPodsekcje and stay inside this same section until
			// KoniecSekcji.
			PoczatekSekcji("D. ROZLICZENIE PODATKU NALICZONEGO", "D.1. PRZENIESIENIA");
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym z poprzedniej deklaracji", 72);
			DodajKwota("P_39", "P_39", 22);
			KoniecWiersza();
			// Subsection D.2 switches back to the two-amount layout (6 + 50 + 22 + 22) for net
			// value and tax pairs.
			UtworzPodsekcje("D.2. NABYCIE TOWARÓW I USŁUG ORAZ PODATEK NALICZONY Z UWZGLĘDNIENIEM KOREKT");
			PoczatekWiersza();
			DodajWypelnienie(6f);
			DodajOpis("Wartość netto oraz wysokość podatku naliczonego z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 50);
			DodajKwota("P_40", "P_40", 22);
			DodajKwota("P_41", "P_41", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6f);
			DodajOpis("Wartość netto oraz wysokość podatku naliczonego z tytułu nabycia pozostałych towarów i usług", 50);
			DodajKwota("P_42", "P_42", 22);
			DodajKwota("P_43", "P_43", 22);
			KoniecWiersza();
			// Subsection D.3 returns to the single-amount layout, 72 for the description and 22
			// for the amount.
			UtworzPodsekcje("D.3. PODATEK NALICZONY - DO ODLICZENIA");
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego od nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72);
			DodajKwota("P_44", "P_44", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego od nabycia pozostałych towarów i usług", 72);
			DodajKwota("P_45", "P_45", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", 72);
			DodajKwota("P_46", "P_46", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", 72);
			DodajKwota("P_47", "P_47", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			// P_48 is printed with an empty 72-wide description.
			DodajOpis("", 72);
			DodajKwota("P_48", "P_48", 22);
			KoniecWiersza();
			KoniecSekcji();
			// Section E mostly uses single-amount rows. The refund-term rows below instead use
			// labelled text cells.
			PoczatekSekcji("E. OBLICZENIE WYSOKOŚCI ZOBOWIĄZANIA PODATKOWEGO LUB KWOTY ZWROTU");
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Kwota wydana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym pomniejszająca wysokość podatku należnego", 72);
			DodajKwota("P_49", "P_49", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku objęta zaniechaniem poboru", 72);
			DodajKwota("P_50", "P_50", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku podlegająca wpłacie do urzędu skarbowego", 72);
			DodajKwota("P_51", "P_51", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Kwota wydana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym przysługująca do zwrotu w danym okresie rozliczeniowym lub powiększająca wysokość podatku naliczonego do przeniesienia na następny okres rozliczeniowy", 72);
			DodajKwota("P_52", "P_52", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym", 72);
			DodajKwota("P_53", "P_53", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym do zwrotu na rachunek wskazany przez podatnika", 72);
			DodajKwota("P_54", "P_54", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			// Three refund-term flags share one row: 6 + 31 + 32 + 31 = 100. Each label starts
			// with its field key, which keeps the printed cell tied to its source field.
			DodajTekst("P_540: Zwrot na rachunek rozliczeniowy podatnika w terminie 15 dni", "P_540", 31);
			DodajTekst("P_55: Zwrot na rachunek VAT podatnika w terminie 25 dni", "P_55", 32);
			DodajTekst("P_56: Zwrot na rachunek rozliczeniowy podatnika w terminie 25 dni (art. 87 ust. 6 ustawy)", "P_56", 31);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6f);
			DodajTekst("P_560: Zwrot na rachunek rozliczeniowy podatnika w terminie 40 dni", "P_560", 31);
			DodajTekst("P_57: Zwrot na rachunek rozliczeniowy podatnika w terminie 60 dni", "P_57", 32);
			DodajTekst("P_58: Zwrot na rachunek rozliczeniowy podatnika w terminie 180 dni", "P_58", 31);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Zaliczenie zwrotu podatku na poczet przyszłych zobowiązań podatkowych", 72);
			// P_59 goes through DodajTekst, not DodajKwota, so its value takes the text path even
			// though it sits in the amount column.
			DodajTekst("P_59", "P_59", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość zwrotu do zaliczenia na poczet przyszłych zobowiązań podatkowych", 72);
			DodajKwota("P_60", "P_60", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Rodzaj przyszłego zobowiązania podatkowego", 72);
			DodajKwota("P_61", "P_61", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym do przeniesienia na następny okres rozliczeniowy", 72);
			DodajKwota("P_62", "P_62", 22);
			KoniecWiersza();
			KoniecSekcji();
			// Section F mixes a description with flag cells and then returns to amount rows.
			PoczatekSekcji("F. INFORMACJE DODATKOWE");
			PoczatekWiersza();
			DodajWypelnienie(6);
			// A 50-wide lead-in description is followed by two 22-wide flag cells; both flags fall
			// under the same description text.
			DodajOpis("Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w:", 50);
			DodajTekst("P_63: art. 119 ustawy", "P_63", 22);
			DodajTekst("P_64: art. 120 ust. 4 lub 5 ustawy", "P_64", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6f);
			// A row of four text cells with no description after the indent: 6 + 25 + 25 + 22 + 22
			// = 100.
			DodajTekst("P_65: art. 122 ustawy", "P_65", 25);
			DodajTekst("P_66: art. 136 ustawy", "P_66", 25);
			DodajTekst("P_660: Podatnik ułatwiał w okresie rozliczeniowym dokonanie czynności, o których mowa w art. 109b ust. 4 ustawy", "P_660", 22);
			DodajTekst("P_67: Podatnik korzysta z obniżenia zobowiązania podatkowego, o którym mowa w art. 108d ustawy", "P_67", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość korekty podstawy opodatkowania, o której mowa w art. 89a ust. 1 ustawy", 72);
			DodajKwota("P_68", "P_68", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość korekty podatku należnego, o której mowa w art. 89a ust. 1 ustawy", 72);
			DodajKwota("P_69", "P_69", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Podatnik korzysta z obniżenia zobowiązania podatkowego, o którym mowa w art. 108d ustawy", 31);
			// P_ORDZU takes a 63-wide cell after a 31-wide description (6 + 31 + 63 = 100).
			DodajTekst("P_ORDZU", "P_ORDZU", 63);
			KoniecWiersza();
			KoniecSekcji();

			// Sales register header. It is followed by the same month/year row as the declaration,
			// also outside any section, with widths 30, 20 and 20.
			Naglowek("JPK_V7M", "EWIDENJCA PODATKU NALEŻNEGO");
			PoczatekWiersza();
			DodajWypelnienie(30);
			DodajTekst("Miesiąc", "Miesiac", 20);
			DodajTekst("Rok", "Rok", 20);
			KoniecWiersza();
			// Runs once each time Petla("SprzedazWiersz") returns true. Nothing in the body moves
			// to another element, so both when the loop ends and which element DaneXML reads are
			// down to Petla. If it returns false at once, the register shows only its header and
			// month/year row.
			while (Petla("SprzedazWiersz"))
			{
				// Each entry gets its own section, titled with its ordinal: an LpSprzedazy of "7"
				// gives "Lp. wiersza ewidencji - 7". Empty text leaves the title ending in the
				// dash and space.
				PoczatekSekcji("Lp. wiersza ewidencji - " + DaneXML("LpSprzedazy"));
				PoczatekWiersza();
				DodajWypelnienie(6f);
				// Counterparty country code (50) and identifier (44) share one row after the
				// indent.
				DodajTekst("Kod kraju nadania numeru, za pomocą którego nabywca, dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej", "KodKrajuNadaniaTIN", 50f);
				DodajTekst("Numer, za pomocą którego nabywca, dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej(wyłącznie kod cyfrowo - literowy)", "NrKontrahenta", 44f);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6f);
				// The counterparty name takes the whole 94-wide remainder of the row.
				DodajTekst("Imię i nazwisko lub nazwa nabywcy, dostawcy lub usługodawcy", "NazwaKontrahenta", 94f);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6f);
				// Document number, issue date, sale date and document type sit in one row at
				// 25/25/22/22. The long sale-date label is printed as-is.
				DodajTekst("Numer dowodu", "DowodSprzedazy", 25f);
				DodajTekst("Data wystawienia dowodu", "DataWystawienia", 25f);
				DodajTekst("Data dokonania lub zakończenia dostawy towarów lub wykonania usługi lub data otrzymania zapłaty, o której mowa w art. 106b ust. 1 pkt 4 ustawy, o ile taka data jest określona i różni się od daty wystawienia dowodu.W przeciwnym przypadku - pole puste", "DataSprzedazy", 22f);
				DodajTekst("Oznaczenie dowodu sprzedaży", "TypDokumentu", 22f);
				KoniecWiersza();
				// The product-group flags are collected into one string. Each flag that
				// Utils.ToBool reads as true appends a space and its code, in the fixed order
				// GTU_01 to GTU_13.
				string GTU = "";
				if (Utils.ToBool(DaneXML("GTU_01"))) GTU += " " + "GTU_01";
				if (Utils.ToBool(DaneXML("GTU_02"))) GTU += " " + "GTU_02";
				if (Utils.ToBool(DaneXML("GTU_03"))) GTU += " " + "GTU_03";
				if (Utils.ToBool(DaneXML("GTU_04"))) GTU += " " + "GTU_04";
				if (Utils.ToBool(DaneXML("GTU_05"))) GTU += " " + "GTU_05";
				if (Utils.ToBool(DaneXML("GTU_06"))) GTU += " " + "GTU_06";
				if (Utils.ToBool(DaneXML("GTU_07"))) GTU += " " + "GTU_07";
				if (Utils.ToBool(DaneXML("GTU_08"))) GTU += " " + "GTU_08";
				if (Utils.ToBool(DaneXML("GTU_09"))) GTU += " " + "GTU_09";
				if (Utils.ToBool(DaneXML("GTU_10"))) GTU += " " + "GTU_10";
				if (Utils.ToBool(DaneXML("GTU_11"))) GTU += " " + "GTU_11";
				if (Utils.ToBool(DaneXML("GTU_12"))) GTU += " " + "GTU_12";
				if (Utils.ToBool(DaneXML("GTU_13"))) GTU += " " + "GTU_13";
				// The procedure flags use the same scheme, appended in the order of the checks
				// that follow.
				string Procedury = "";
				if (Utils.ToBool(DaneXML("WSTO_EE"))) Procedury += " " + "WSTO_EE";
				if (Utils.ToBool(DaneXML("IED"))) Procedury += " " + "IED";
				if (Utils.ToBool(DaneXML("TP"))) Procedury += " " + "TP";
				if (Utils.ToBool(DaneXML("TT_WNT"))) Procedury += " " + "TT_WNT";
				if (Utils.ToBool(DaneXML("TT_D"))) Procedury += " " + "TT_D";
				if (Utils.ToBool(DaneXML("MR_T"))) Procedury += " " + "MR_T";
				if (Utils.ToBool(DaneXML("MR_UZ"))) Procedury += " " + "MR_UZ";
				if (Utils.ToBool(DaneXML("I_42"))) Procedury += " " + "I_42";
				if (Utils.ToBool(DaneXML("I_63"))) Procedury += " " + "I_63";
				if (Utils.ToBool(DaneXML("B_SPV"))) Procedury += " " + "B_SPV";
				if (Utils.ToBool(DaneXML("B_SPV_DOSTAWA"))) Procedury += " " + "B_SPV_DOSTAWA";
				if (Utils.ToBool(DaneXML("B_MPV_PROWIZJA"))) Procedury += " " + "B_MPV_PROWIZJA";
				PoczatekWiersza();
				DodajWypelnienie(6f);
				// Trim drops the leading space and Replace turns each inner space into ", ". With
				// GTU_01 and GTU_06 set, " GTU_01 GTU_06" becomes "GTU_01, GTU_06". With no flags
				// set, both cells still print, with empty text. This works because none of the
				// codes contains a space.
				DodajStalyTekst("Oznaczenie dotyczące dostawy i świadczenia usług", GTU.Trim().Replace(" ", ", "), 50f);
				DodajStalyTekst("Oznaczenie dotyczące procedur", Procedury.Trim().Replace(" ", ", "), 44f);
				KoniecWiersza();
				// The correction row appears only when the flag reads true, and it prints a fixed
				// "X" rather than the field's own value.
				if (Utils.ToBool(DaneXML("KorektaPodstawyOpodt")))
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Korekta podstawy opodatkowania oraz podatku należnego, o której mowa w art. 89a ust. 1 i 4 ustawy", 72f);
					DodajStalyTekst("KorektaPodstawyOpodt", "X", 22f);
					KoniecWiersza();
				}
				// The payment-due row is added only when TerminPlatnosci holds text.
				if (DaneXML("TerminPlatnosci") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Data upływu terminu płatności w przypadku korekt dokonanych zgodnie z art. 89a ust. 1 ustawy", 72f);
					DodajTekst("TerminPlatnosci", "TerminPlatnosci", 22f);
					KoniecWiersza();
				}
				// The settlement-date row is likewise added only when DataZaplaty holds text.
				if (DaneXML("DataZaplaty") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Data uregulowania lub zbycia należności w przypadku korekty dokonanej zgodnie z art. 89a ust. 4 ustawy", 72f);
					DodajTekst("DataZaplaty", "DataZaplaty", 22f);
					KoniecWiersza();
				}
				// Each amount row from here appears only when its field's raw text is non-empty.
				// The test is on the string, not the number, so a field holding "0" still prints
				// its row.
				if (DaneXML("K_10") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, zwolnionych od podatku", 50f);
					DodajKwota("K_10", "K_10", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_11") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług poza terytorium kraju", 50f);
					DodajKwota("K_11", "K_11", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_12") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca ze świadczenia usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", 50f);
					DodajKwota("K_12", "K_12", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_13") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 0%", 50f);
					DodajKwota("K_13", "K_13", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_14") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów, o której mowa w art. 129 ustawy", 50f);
					DodajKwota("K_14", "K_14", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				// Paired rows print when either field holds text. The other amount cell is still
				// added, with whatever value its own field gives.
				if (DaneXML("K_15") != "" || DaneXML("K_16") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50f);
					DodajKwota("K_15", "K_15", 22f);
					DodajKwota("K_16", "K_16", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_17") != "" || DaneXML("K_18") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50f);
					DodajKwota("K_17", "K_17", 22f);
					DodajKwota("K_18", "K_18", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_19") != "" || DaneXML("K_20") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50f);
					DodajKwota("K_19", "K_19", 22f);
					DodajKwota("K_20", "K_20", 22f);
					KoniecWiersza();
				}
				// Single-field rows keep the declaration's base-only layout: one amount, then an
				// empty 22-wide cell.
				if (DaneXML("K_21") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z wewnątrzwspólnotowej dostawy towarów, o której mowa w art. 13 ust. 1 i 3 ustawy", 50f);
					DodajKwota("K_21", "K_21", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_22") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z eksportu towarów", 50f);
					DodajKwota("K_22", "K_22", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_23") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z wewnątrzwspólnotowego nabycia towarów", 50f);
					DodajKwota("K_23", "K_23", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				// Unlike the paired rate rows, K_23 and K_24 get separate rows, each with its own
				// non-empty test.
				if (DaneXML("K_24") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku należnego wynikająca z wewnątrzwspólnotowego nabycia towarów", 50f);
					DodajKwota("K_24", "K_24", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_25") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z importu towarów rozliczanego zgodnie z art. 33a ustawy, potwierdzona zgłoszeniem celnym lub deklaracją importową, o której mowa w art. 33b ustawy", 50f);
					DodajKwota("K_25", "K_25", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_26") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku należnego wynikająca z importu towarów rozliczanego zgodnie z art. 33a ustawy, potwierdzona zgłoszeniem celnym lub deklaracją importową, o której mowa w art. 33b ustawy", 50f);
					DodajKwota("K_26", "K_26", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_27") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50f);
					DodajKwota("K_27", "K_27", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_28") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku należnego wynikająca z importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50f);
					DodajKwota("K_28", "K_28", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_29") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50f);
					DodajKwota("K_29", "K_29", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_30") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku należnego wynikająca z importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50f);
					DodajKwota("K_30", "K_30", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_31") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", 50f);
					DodajKwota("K_31", "K_31", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_32") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku należnego wynikająca z dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", 50f);
					DodajKwota("K_32", "K_32", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_33") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku należnego od towarów objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", 50f);
					DodajKwota("K_33", "K_33", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_34") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość zwrotu odliczonej lub zwróconej kwoty wydanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", 50f);
					DodajKwota("K_34", "K_34", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_35") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazana w wysokości podatku należnego z tytułu wewnątrzwspólnotowego nabycia towarów, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", 50f);
					DodajKwota("K_35", "K_35", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_36") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku należnego od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 5a i 5b ustawy", 50f);
					DodajKwota("K_36", "K_36", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				// The margin-sale amount follows the same non-empty rule and the same layout as
				// the K_ rows above.
				if (DaneXML("SprzedazVAT_Marza") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wartość sprzedaży brutto dostawy towarów i świadczenia usług opodatkowanych na zasadach marży zgodnie z art. 119 i art. 120 ustawy", 50f);
					DodajKwota("SprzedazVAT_Marza", "SprzedazVAT_Marza", 22f);
					DodajOpis("", 22f);
					KoniecWiersza();
				}
				// Closes the section opened at the top of this iteration, so each register entry
				// opens and closes its own section.
				KoniecSekcji();
			}

			// Purchase register header. It repeats the month/year row from the sales register,
			// again outside any section.
			Naglowek("JPK_V7M", "EWIDENJCA PODATKU NALICZONEGO");
			PoczatekWiersza();
			DodajWypelnienie(30);
			DodajTekst("Miesiąc", "Miesiac", 20);
			DodajTekst("Rok", "Rok", 20);
			KoniecWiersza();
			// Same loop pattern as the sales register, driven by ZakupWiersz elements. Termination
			// and the current element again depend on Petla alone.
			while (Petla("ZakupWiersz"))
			{
				// Section title built from LpZakupu, in the same "Lp. wiersza ewidencji - n" form
				// as the sales entries.
				PoczatekSekcji("Lp. wiersza ewidencji - " + DaneXML("LpZakupu"));
				PoczatekWiersza();
				DodajWypelnienie(6f);
				// Supplier country code and identifier split the row evenly: 6 + 47 + 47 = 100.
				DodajTekst("Kod kraju nadania numeru, za pomocą którego dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej", "KodKrajuNadaniaTIN", 47f);
				DodajTekst("Numer, za pomocą którego dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej (wyłącznie kod cyfrowo-literowy)", "NrDostawcy", 47f);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6f);
				DodajTekst("Imię i nazwisko lub nazwa dostawcy lub usługodawcy", "NazwaDostawcy", 94f);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6f);
				// Purchase document number, issue date, receipt date and type: 6 + 34 + 20 + 20 +
				// 20 = 100.
				DodajTekst("Numer dowodu zakupu", "DowodZakupu", 34f);
				DodajTekst("Data wystawienia dowodu zakupu", "DataZakupu", 20f);
				DodajTekst("Data wpływu dowodu zakupu", "DataWplywu", 20f);
				DodajTekst("Oznaczenie dowodu zakupu", "", 20f);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6f);
				DodajTekst("Transakcja objęta obowiązkiem stosowania mechanizmu podzielonej płatności", "X tak", 47f);
				DodajTekst("Oznaczenie dotyczące podatku naliczonego z tytułu importu towarów, w tym importu towarów rozliczanego zgodnie z art. 33a ustawy", "X tak", 47f);
				KoniecWiersza();
				// Purchase amounts use only the single-amount layout (72/22), with no paired
				// base-and-tax rows. Each row appears only when its field holds text.
				if (DaneXML("K_40") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wartość netto wynikająca z nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72f);
					DodajKwota("K_40", "K_40", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_41") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku naliczonego przysługująca do odliczenia z podstaw określonych w art. 86 ust. 2 ustawy, na warunkach określonych w ustawie wynikająca z nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72f);
					DodajKwota("K_41", "K_41", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_42") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wartość netto wynikająca z nabycia pozostałych towarów i usług", 72f);
					DodajKwota("K_42", "K_42", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_43") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku naliczonego przysługująca do odliczenia z podstaw określonych w art. 86 ust. 2 ustawy, na warunkach określonych w ustawie wynikająca z nabycia pozostałych towarów i usług", 72f);
					DodajKwota("K_43", "K_43", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_44") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku naliczonego wynikająca z korekt podatku naliczonego, o których mowa w art. 90a-90c oraz art. 91 ustawy, z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72f);
					DodajKwota("K_44", "K_44", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_45") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku naliczonego wynikająca z korekt podatku naliczonego, o których mowa w art. 90a-90c oraz art. 91 ustawy, z tytułu nabycia pozostałych towarów i usług", 72f);
					DodajKwota("K_45", "K_45", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_46") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku naliczonego wynikająca z korekty podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", 72f);
					DodajKwota("K_46", "K_46", 22f);
					KoniecWiersza();
				}
				if (DaneXML("K_47") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Wysokość podatku naliczonego wynikająca z korekty podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", 72f);
					DodajKwota("K_47", "K_47", 22f);
					KoniecWiersza();
				}
				// The margin-purchase amount follows the same non-empty test and single-amount
				// layout.
				if (DaneXML("ZakupVAT_Marza") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6f);
					DodajOpis("Kwota nabycia towarów i usług nabytych od innych podatników dla bezpośredniej korzyści turysty, a także nabycia towarów używanych, dzieł sztuki, przedmiotów kolekcjonerskich i antyków związanych ze sprzedażą opodatkowaną na zasadzie marży zgodnie z art. 120 ustawy", 72f);
					DodajKwota("ZakupVAT_Marza", "ZakupVAT_Marza", 22f);
					KoniecWiersza();
				}
				// Closes this entry's section, pairing with the PoczatekSekcji at the start of the
				// loop body.
				KoniecSekcji();
			}

			// The instructions block is added after both registers, so it follows the last
			// register entry. Its title is set before the footnote text.
			AddFootnotesTitle("Pouczenia");
			// A single footnote holds two paragraphs. The \r\n pairs with a space-only line
			// between them separate the paragraphs inside the one string.
			AddFootnote("W przypadku niewpłacenia w obowiązującym terminie podatku podlegającego wpłacie do urzędu skarbowego lub wpłacenia go w niepełnej wysokości niniejsza deklaracja stanowi podstawę do wystawienia tytułu wykonawczego zgodnie z przepisami o postępowaniu egzekucyjnym w administracji.\r\n \r\n Za podanie nieprawdy lub zatajenie prawdy i przez to narażenie podatku na uszczuplenie grozi odpowiedzialność przewidziana w przepisach Kodeksu karnego skarbowego.");
		}
	}
}
