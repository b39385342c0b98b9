/*
 * Lays out a print view of a JPK VAT declaration and its sales and purchase registers, reading
 * each value through helpers inherited from WydrukFormularza. The constructor hands the data rows
 * to the base class and sets the print title from the form code. Wydruk then emits everything in
 * one linear pass, so the order of calls is the order on the page. It prints the registration data
 * and parts A to F with fixed rows, choosing between variants only for the taxpayer name and the
 * tax office. It then walks the sales and purchase rows with Petla, adding amount rows only where
 * the fields hold data, and ends with notices as footnotes.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library;

namespace TalroVia
{
	/// <summary>
	/// Overrides only Wydruk, so the page content is fixed by the order of the layout calls made
	/// there. The field values come through DaneXML, AtrybutXML and the Dodaj helpers from the base
	/// class.
	/// </summary>
	public class WydrukJPKV7x2 : WydrukFormularza
	{
		/// <summary>
		/// The data rows go straight to the base constructor, which C# runs before this body.
		/// kodFormularza is used for nothing but choosing the title, so a different code changes
		/// the printed title and not which fields are read.
		/// </summary>
		public WydrukJPKV7x2(PrintManager printManager, Collection<DataRow> dataRows, int kodFormularza) : base(printManager, dataRows)
		{
			// The title text comes from KodFormularza.NazwaFormularza for the given code. It is
			// set after the base constructor has already received printManager.
			printManager.Title = KodFormularza.NazwaFormularza(kodFormularza);
		}
		/// <summary>
		/// Builds the whole printout top to bottom: registration data, form header, parts A to F of
		/// the declaration, the sales register loop, the purchase register loop and the footnotes.
		/// Each PoczatekWiersza is matched by a KoniecWiersza and each PoczatekSekcji by a
		/// KoniecSekcji, including inside every if block and every loop pass. Moving a call across
		/// a branch or loop boundary would leave a row or section open.
		/// </summary>
		protected override void Wydruk()
		{
			// ************************************
			// Parametry rejestracji deklaracji *
			// ************************************
			PoczatekSekcji("", "", "");
			// The widths in this row are 30, 50 and 20, adding to 100. That is the same total the
			// explicit widths reach in the indented rows further down, for example 6 + 44 + 50.
			PoczatekWiersza();
			DodajTekst("1. Identyfikator podatkowy NIP podatnika", "NIP", 30);
			// Reference number and status use DodajTylkoOdczyt and field names starting with "!",
			// unlike the other fields here, which are read through DodajTekst with plain names.
			DodajTylkoOdczyt("2. Nr dokumentu", "!REFERENCE_NUMBER", 50);
			DodajTylkoOdczyt("3. Status", "!STATUS", 20);
			KoniecWiersza();
			KoniecSekcji();
			Przestrzen();
			Przestrzen();
			// Unlike the later Naglowek calls, the first argument is not a fixed string. It is
			// read with AtrybutXML from the kodSystemowy attribute of KodFormularza, so the
			// printed form code follows the loaded data.
			Naglowek(AtrybutXML("KodFormularza", "kodSystemowy"), "JEDNOLITY PLIK KONTROLNY");
			Przestrzen();
			Przestrzen();
			// ************************
			// Nagłówek deklaracji *
			// ************************
			PoczatekSekcji("", "", "");
			// This section and the registration block above are opened with three empty strings.
			// Parts A to F instead pass their heading text.
			PoczatekWiersza();
			// DodajOpis takes only text and a width, while DodajTekst also takes a field name.
			// Giving each a width of 50 splits the row evenly between the caption and the value.
			DodajOpis("Data i czas sporządzenia JPK_VAT", 50);
			DodajTekst("DataWytworzeniaJPK", "DataWytworzeniaJPK", 50);
			KoniecWiersza();
			PoczatekWiersza();
			DodajOpis("Nazwa systemu, z którego pochodzą dane", 50);
			DodajTekst("NazwaSystemu", "NazwaSystemu", 50);
			KoniecWiersza();
			KoniecSekcji();
			// ******************
			// Wstępne dane *
			// ******************
			PoczatekSekcji("A. MIEJSCE I CEL SKŁADANIA");
			// Every row in part A, and in the parts and register sections after it, starts with
			// DodajWypelnienie(6). Because of that, the description and value columns begin at the
			// same offset throughout.
			PoczatekWiersza();
			// With this 6 filler, the 44-wide description and the 50-wide value again add up to
			// 100.
			DodajWypelnienie(6);
			DodajOpis("Kod i nazwa urzędu skarbowego, do którego adresowany jest dokument", 44);
			// When an office code is present, the row shows the NAZWA looked up in URZAD_SKARBOWY
			// by KOD, followed by the code in brackets; code 1234 with a found name N gives "N
			// (1234)". If the lookup returns null, ?. yields null, which C# concatenation treats
			// as empty, giving " (1234)". When the code is empty, no query runs and the plain
			// field is printed instead.
			if (DaneXML("KodUrzedu") != "")
				DodajStalyTekst("KodUrzedu", DataBase.SimpleSelect("NAZWA", "URZAD_SKARBOWY", DataFunctions.WhereEquals("KOD", DaneXML("KodUrzedu")))?.ToString() + " (" + DaneXML("KodUrzedu") + ")", 50);
			else
				DodajTekst("KodUrzedu", "KodUrzedu", 50);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Cel złożenia formularza", 44);
			String CelZlozenia;
			// Utils.ToLong turns the field into a number for the switch: 0 gives
			// "Niezdefiniowano", 1 a filing and 2 a correction. Any other value takes the default
			// branch. It prints the raw field text, then the number minus one in brackets, so 3
			// becomes "3. Korekta (2)" and 4 becomes "4. Korekta (3)".
			switch (Utils.ToLong(DaneXML("CelZlozenia")))
			{
				case 0: CelZlozenia = "Niezdefiniowano"; break;
				case 1: CelZlozenia = "1. Złożenie"; break;
				case 2: CelZlozenia = "2. Korekta"; break;
				default: CelZlozenia = DaneXML("CelZlozenia") + ". Korekta (" + (Utils.ToLong(DaneXML("CelZlozenia")) - 1).ToString() + ")"; break;
			}
			// DodajStalyTekst takes the computed string instead of a field name, which is why the
			// mapped text, not the raw number, appears on the page.
			DodajStalyTekst("CelZlozenia", CelZlozenia, 50);
			KoniecWiersza();
			KoniecSekcji();
			// ***************************
			// Informacje o podatniku *
			// ***************************
			PoczatekSekcji("B. DANE PODATNIKA", "", "");
			// The NIP field shown in the top registration row is printed again here under part B.
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Identyfikator podatkowy NIP", 44);
			DodajTekst("NIP", "NIP", 50);
			KoniecWiersza();
			// Exactly one branch runs. With no full name, three rows are printed for surname,
			// first name and birth date. With a full name, only the single full-name row appears,
			// so the two sets never show together.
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
			// Email and phone rows come after the if/else, so they print whichever name branch was
			// taken.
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
			// *****************************
			// Deklaracja VAT-7 (22) *
			// *****************************
			Przestrzen();
			// This header and the month and year row below it sit outside any section, between the
			// close of part B and the opening of part C.
			Naglowek("VAT-7 (22)", "DEKLARACJA DLA PODATKU OD TOWARÓW I USŁUG");
			Przestrzen();
			PoczatekWiersza();
			// A 30 filler in place of the usual 6 shifts the two 20-wide fields to the right. The
			// same row shape is repeated before each register.
			DodajWypelnienie(30);
			// Month and year are numbered 4 and 5, continuing the numbering of fields 1 to 3 in
			// the registration row.
			DodajTekst("4. Miesiąc", "Miesiac", 20);
			DodajTekst("5. Rok", "Rok", 20);
			KoniecWiersza();
			Przestrzen();
			// **************************
			// Rozliczenie podatku *
			// **************************
			PoczatekSekcji("C. ROZLICZENIE PODATKU NALEŻNEGO");
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, zwolnionych od podatku", 50);
			DodajKwota("P_10", "P_10");
			// The empty 22-wide description keeps this single-amount row aligned with the
			// two-amount rows, such as P_15/P_16.
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług poza terytorium kraju", 50);
			DodajKwota("P_11", "P_11");
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu świadczenia usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", 50);
			DodajKwota("P_12", "P_12");
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 0%", 50);
			DodajKwota("P_13", "P_13");
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów, o której mowa w art. 129 ustawy", 50);
			DodajKwota("P_14", "P_14");
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
			// P_15 and P_16 share one row as base and tax for the same rate, in that order. The
			// same pairing holds for P_17/P_18, P_19/P_20, P_23/P_24, P_25/P_26 and the three
			// pairs after the section break.
			DodajKwota("P_15", "P_15");
			DodajKwota("P_16", "P_16");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
			DodajKwota("P_17", "P_17");
			DodajKwota("P_18", "P_18");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
			DodajKwota("P_19", "P_19");
			DodajKwota("P_20", "P_20");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu wewnątrzwspólnotowej dostawy towarów", 50);
			DodajKwota("P_21", "P_21");
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania z tytułu eksportu towarów", 50);
			DodajKwota("P_22", "P_22");
			DodajOpis("", 22);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu wewnątrzwspólnotowego nabycia towarów", 50);
			DodajKwota("P_23", "P_23");
			DodajKwota("P_24", "P_24");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu importu towarów rozliczanego zgodnie z art. 33a ustawy", 50);
			DodajKwota("P_25", "P_25");
			DodajKwota("P_26", "P_26");
			KoniecWiersza();
			// Part C is split here. The first section closes and an argument-less PoczatekSekcji
			// opens a second one, so P_27 to P_38 follow without a new heading.
			KoniecSekcji();
			// No heading text is passed, unlike every other PoczatekSekcji in this method.
			PoczatekSekcji();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
			DodajKwota("P_27", "P_27");
			DodajKwota("P_28", "P_28");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
			DodajKwota("P_29", "P_29");
			DodajKwota("P_30", "P_30");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", 50);
			DodajKwota("P_31", "P_31");
			DodajKwota("P_32", "P_32");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			// From P_33 on, single-amount rows use a 72-wide description and no trailing filler.
			// This fills the row with 6 + 72 plus one amount, instead of 6 + 50 plus an amount and
			// an empty 22.
			DodajOpis("Wysokość podatku należnego od towarów objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", 72);
			DodajKwota("P_33", "P_33");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość zwrotu odliczonej lub zwróconej kwoty wydanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", 72);
			DodajKwota("P_34", "P_34");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazana w wysokości podatku należnego z tytułu określonego w P_24, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", 72);
			DodajKwota("P_35", "P_35");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminach, o których mowa w art. 103 ust. 5a i 5b ustawy", 72);
			DodajKwota("P_36", "P_36");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			// P_37 and P_38 are printed with an empty 50-wide description, so only the two amounts
			// show on this row.
			DodajOpis("", 50);
			DodajKwota("P_37", "P_37");
			DodajKwota("P_38", "P_38");
			KoniecWiersza();
			KoniecSekcji();
			// *************************
			// Rozliczenie podatku *
			// *************************
			PoczatekSekcji("D. ROZLICZENIE PODATKU NALICZONEGO", "D.1. PRZENIESIENIA");
			// Part D passes its first subheading, D.1, as the second argument of PoczatekSekcji.
			// D.2 and D.3 are added with UtworzPodsekcje inside the same section instead of
			// opening new ones, so a single KoniecSekcji closes all three.
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym z poprzedniej deklaracji", 72);
			DodajKwota("P_39", "P_39");
			KoniecWiersza();
			// P_40/P_41 and P_42/P_43 use the two-amount shape, net value then tax, with a 50-wide
			// description.
			UtworzPodsekcje("D.2. NABYCIE TOWARÓW I USŁUG ORAZ PODATEK NALICZONY Z UWZGLĘDNIENIEM KOREKT");
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wartość netto oraz wysokość podatku naliczonego z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 50);
			DodajKwota("P_40", "P_40");
			DodajKwota("P_41", "P_41");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wartość netto oraz wysokość podatku naliczonego z tytułu nabycia pozostałych towarów i usług", 50);
			DodajKwota("P_42", "P_42");
			DodajKwota("P_43", "P_43");
			KoniecWiersza();
			UtworzPodsekcje("D.3. PODATEK NALICZONY - DO ODLICZENIA");
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego od nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72);
			DodajKwota("P_44", "P_44");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego od nabycia pozostałych towarów i usług", 72);
			DodajKwota("P_45", "P_45");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", 72);
			DodajKwota("P_46", "P_46");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", 72);
			DodajKwota("P_47", "P_47");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			// Like P_37/P_38, the P_48 total row has an empty description, here 72 wide to match
			// the single-amount shape.
			DodajOpis("", 72);
			DodajKwota("P_48", "P_48");
			KoniecWiersza();
			KoniecSekcji();
			// *****************************
			// Wyliczenie podatku VAT *
			// *****************************
			PoczatekSekcji("E. OBLICZENIE WYSOKOŚCI ZOBOWIĄZANIA PODATKOWEGO LUB KWOTY ZWROTU");
			// Part E mixes amount rows with option fields. P_540 to P_58 are printed with
			// DodajTekst rather than DodajKwota, in two rows of three.
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Kwota wydana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym pomniejszająca wysokość podatku należnego", 72);
			DodajKwota("P_49", "P_49");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku objęta zaniechaniem poboru", 72);
			DodajKwota("P_50", "P_50");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość podatku podlegająca wpłacie do urzędu skarbowego", 72);
			DodajKwota("P_51", "P_51");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Kwota wydana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym przysługująca do zwrotu w danym okresie rozliczeniowym lub powiększająca wysokość podatku naliczonego do przeniesienia na następny okres rozliczeniowy", 72);
			DodajKwota("P_52", "P_52");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym", 72);
			DodajKwota("P_53", "P_53");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym do zwrotu na rachunek wskazany przez podatnika", 72);
			DodajKwota("P_54", "P_54");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			// After the 6 filler, the widths 31, 32 and 31 add to 100, and the next row repeats
			// the same split.
			DodajTekst("P_540: Zwrot na rachunek rozliczeniowy podatnika w terminie 15 dni", "P_540", 31);
			DodajTekst("P_55: Zwrot na rachunek VAT podatnika w terminie 25 dni", "P_55", 32);
			DodajTekst("P_56: Zwrot na rachunek rozliczeniowy podatnika w terminie 25 dni (art. 87 ust. 6 ustawy)", "P_56", 31);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajTekst("P_560: Zwrot na rachunek rozliczeniowy podatnika w terminie 40 dni", "P_560", 31);
			DodajTekst("P_57: Zwrot na rachunek rozliczeniowy podatnika w terminie 60 dni", "P_57", 32);
			DodajTekst("P_58: Zwrot na rachunek rozliczeniowy podatnika w terminie 180 dni", "P_58", 31);
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Zaliczenie zwrotu podatku na poczet przyszłych zobowiązań podatkowych", 72);
			// The second argument here is the field name, so this line prints the option as set
			// in the data.
			DodajTekst("P_59", "P_59");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość zwrotu do zaliczenia na poczet przyszłych zobowiązań podatkowych", 72);
			DodajKwota("P_60", "P_60");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Rodzaj przyszłego zobowiązania podatkowego", 72);
			DodajKwota("P_61", "P_61");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym do przeniesienia na następny okres rozliczeniowy", 72);
			DodajKwota("P_62", "P_62");
			KoniecWiersza();
			KoniecSekcji();
			// ******************************
			// Informacje dodatkowe *
			// ******************************
			PoczatekSekcji("F. INFORMACJE DODATKOWE");
			// Part F closes the declaration itself, before the registers start.
			PoczatekWiersza();
			DodajWypelnienie(6);
			// A 50-wide description is followed by two DodajTekst calls without a width argument,
			// so their width is left to that overload.
			DodajOpis("Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w:", 50);
			DodajTekst("P_63: art. 119 ustawy", "P_63");
			DodajTekst("P_64: art. 120 ust. 4 lub 5 ustawy", "P_64");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			// Four flags share this row. The first two are 25 wide and the last two are given no
			// width.
			DodajTekst("P_65: art. 122 ustawy", "P_65", 25);
			DodajTekst("P_66: art. 136 ustawy", "P_66", 25);
			DodajTekst("P_660: Podatnik ułatwiał w okresie rozliczeniowym dokonanie czynności, o których mowa w art. 109b ust. 4 ustawy", "P_660");
			DodajTekst("P_67: Podatnik korzysta z obniżenia zobowiązania podatkowego, o którym mowa w art. 108d ustawy", "P_67");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość korekty podstawy opodatkowania, o której mowa w art. 89a ust. 1 ustawy", 72);
			DodajKwota("P_68", "P_68");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			DodajOpis("Wysokość korekty podatku należnego, o której mowa w art. 89a ust. 1 ustawy", 72);
			DodajKwota("P_69", "P_69");
			KoniecWiersza();
			PoczatekWiersza();
			DodajWypelnienie(6);
			// The 31-wide description and the 63-wide P_ORDZU field add up to 100 after the 6
			// filler.
			DodajOpis("Podatnik korzysta z obniżenia zobowiązania podatkowego, o którym mowa w art. 108d ustawy", 31);
			DodajTekst("P_ORDZU", "P_ORDZU", 63);
			KoniecWiersza();
			KoniecSekcji();
			// ******************************
			// Ewidencja podatku należnego
			// ******************************
			Naglowek("JPK_V7M", "EWIDENJCA PODATKU NALEŻNEGO");
			// ***********
			// Nagłówek
			// ***********
			PoczatekWiersza();
			// The sales register header repeats the month and year fields from the declaration
			// header, without the field numbers 4 and 5.
			DodajWypelnienie(30);
			DodajTekst("Miesiąc", "Miesiac", 20);
			DodajTekst("Rok", "Rok", 20);
			KoniecWiersza();
			// ***********************
			// Wiersze w ewidencji
			// ***********************
			while (Petla("SprzedazWiersz"))
			{
				// The loop body runs for as long as Petla("SprzedazWiersz") returns true. Each
				// DaneXML read inside it is made between two Petla calls, so it sees the row Petla
				// currently points at. Each pass opens its own section titled with the row's
				// sequence number; LpSprzedazy 7 gives "Lp. wiersza ewidencji - 7".
				PoczatekSekcji("Lp. wiersza ewidencji - " + DaneXML("LpSprzedazy"));
				PoczatekWiersza();
				DodajWypelnienie(6);
				DodajTekst("Kod kraju nadania numeru, za pomocą którego nabywca, dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej", "KodKrajuNadaniaTIN", 50);
				DodajTekst("Numer, za pomocą którego nabywca, dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej(wyłącznie kod cyfrowo - literowy)", "NrKontrahenta", 44);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6);
				DodajTekst("Imię i nazwisko lub nazwa nabywcy, dostawcy lub usługodawcy", "NazwaKontrahenta", 94);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6);
				DodajTekst("Numer dowodu", "DowodSprzedazy", 25);
				DodajTekst("Data wystawienia dowodu", "DataWystawienia", 25);
				DodajTekst("Data dokonania lub zakończenia dostawy towarów lub wykonania usługi lub data otrzymania zapłaty, o której mowa w art. 106b ust. 1 pkt 4 ustawy, o ile taka data jest określona i różni się od daty wystawienia dowodu.W przeciwnym przypadku - pole puste", "DataSprzedazy", 22);
				DodajTekst("Oznaczenie dowodu sprzedaży", "TypDokumentu", 22);
				KoniecWiersza();
				// GTU collects the set flags from GTU_01 to GTU_13, each added with a leading
				// space. Trim drops the first space and Replace turns the remaining separators
				// into commas. With GTU_01 and GTU_06 set, " GTU_01 GTU_06" becomes "GTU_01,
				// GTU_06"; with none set, the result is empty. The codes contain underscores, not
				// spaces, so Replace only touches separators.
				String GTU = "";
				if (Utils.ToBool(DaneXML("GTU_01"))) GTU += " GTU_01";
				if (Utils.ToBool(DaneXML("GTU_02"))) GTU += " GTU_02";
				if (Utils.ToBool(DaneXML("GTU_03"))) GTU += " GTU_03";
				if (Utils.ToBool(DaneXML("GTU_04"))) GTU += " GTU_04";
				if (Utils.ToBool(DaneXML("GTU_05"))) GTU += " GTU_05";
				if (Utils.ToBool(DaneXML("GTU_06"))) GTU += " GTU_06";
				if (Utils.ToBool(DaneXML("GTU_07"))) GTU += " GTU_07";
				if (Utils.ToBool(DaneXML("GTU_08"))) GTU += " GTU_08";
				if (Utils.ToBool(DaneXML("GTU_09"))) GTU += " GTU_09";
				if (Utils.ToBool(DaneXML("GTU_10"))) GTU += " GTU_10";
				if (Utils.ToBool(DaneXML("GTU_11"))) GTU += " GTU_11";
				if (Utils.ToBool(DaneXML("GTU_12"))) GTU += " GTU_12";
				if (Utils.ToBool(DaneXML("GTU_13"))) GTU += " GTU_13";
				// Procedury is built the same way from the procedure flags. Its printed order
				// follows these lines, not the data, so TP and IED both set gives "IED, TP".
				String Procedury = "";
				if (Utils.ToBool(DaneXML("WSTO_EE"))) Procedury += " WSTO_EE";
				if (Utils.ToBool(DaneXML("IED"))) Procedury += " IED";
				if (Utils.ToBool(DaneXML("TP"))) Procedury += " TP";
				if (Utils.ToBool(DaneXML("TT_WNT"))) Procedury += " TT_WNT";
				if (Utils.ToBool(DaneXML("TT_D"))) Procedury += " TT_D";
				if (Utils.ToBool(DaneXML("MR_T"))) Procedury += " MR_T";
				if (Utils.ToBool(DaneXML("MR_UZ"))) Procedury += " MR_UZ";
				if (Utils.ToBool(DaneXML("I_42"))) Procedury += " I_42";
				if (Utils.ToBool(DaneXML("I_63"))) Procedury += " I_63";
				if (Utils.ToBool(DaneXML("B_SPV"))) Procedury += " B_SPV";
				if (Utils.ToBool(DaneXML("B_SPV_DOSTAWA"))) Procedury += " B_SPV_DOSTAWA";
				if (Utils.ToBool(DaneXML("B_MPV_PROWIZJA"))) Procedury += " B_MPV_PROWIZJA";
				PoczatekWiersza();
				DodajWypelnienie(6);
				// Both cells are computed strings, hence DodajStalyTekst. Their widths of 50 and
				// 44 make 100 after the filler.
				DodajStalyTekst("Oznaczenie dotyczące dostawy i świadczenia usług", GTU.Trim().Replace(" ", ", "), 50);
				DodajStalyTekst("Oznaczenie dotyczące procedur", Procedury.Trim().Replace(" ", ", "), 44);
				KoniecWiersza();
				// The correction row appears only when the flag converts to true. It then prints a
				// fixed "X" instead of the field's value.
				if (Utils.ToBool(DaneXML("KorektaPodstawyOpodt")))
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Korekta podstawy opodatkowania oraz podatku należnego, o której mowa w art. 89a ust. 1 i 4 ustawy", 72);
					DodajStalyTekst("KorektaPodstawyOpodt", "X", 22);
					KoniecWiersza();
				}
				// The two dates and every amount row below are printed only when their field is
				// non-empty, so each register row shows just the entries that carry data. A field
				// holding "0" is not empty and still gets its row.
				if (DaneXML("TerminPlatnosci") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Data upływu terminu płatności w przypadku korekt dokonanych zgodnie z art. 89a ust. 1 ustawy", 72);
					DodajTekst("TerminPlatnosci", "TerminPlatnosci", 22);
					KoniecWiersza();
				}
				if (DaneXML("DataZaplaty") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Data uregulowania lub zbycia należności w przypadku korekty dokonanej zgodnie z art. 89a ust. 4 ustawy", 72);
					DodajTekst("DataZaplaty", "DataZaplaty", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_10") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, zwolnionych od podatku", 50);
					DodajKwota("K_10", "K_10");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_11") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług poza terytorium kraju", 50);
					DodajKwota("K_11", "K_11");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_12") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca ze świadczenia usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", 50);
					DodajKwota("K_12", "K_12");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_13") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 0%", 50);
					DodajKwota("K_13", "K_13");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_14") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów, o której mowa w art. 129 ustawy", 50);
					DodajKwota("K_14", "K_14");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				// Base and tax at 5% share one line, so the row prints when either K_15 or K_16 is
				// non-empty. Both DodajKwota calls are then made, even if one field is empty.
				if (DaneXML("K_15") != "" || DaneXML("K_16") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
					DodajKwota("K_15", "K_15");
					DodajKwota("K_16", "K_16");
					KoniecWiersza();
				}
				// This row follows the same either-field rule as K_15/K_16, for the 7% or 8% pair,
				// and K_19/K_20 below does the same for 22% or 23%.
				if (DaneXML("K_17") != "" || DaneXML("K_18") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
					DodajKwota("K_17", "K_17");
					DodajKwota("K_18", "K_18");
					KoniecWiersza();
				}
				if (DaneXML("K_19") != "" || DaneXML("K_20") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
					DodajKwota("K_19", "K_19");
					DodajKwota("K_20", "K_20");
					KoniecWiersza();
				}
				if (DaneXML("K_21") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z wewnątrzwspólnotowej dostawy towarów, o której mowa w art. 13 ust. 1 i 3 ustawy", 50);
					DodajKwota("K_21", "K_21");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_22") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z eksportu towarów", 50);
					DodajKwota("K_22", "K_22");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				// Unlike part C, where P_23/P_24 share a row, K_23 and K_24 each get their own
				// conditional row. The same holds for K_25 to K_32.
				if (DaneXML("K_23") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z wewnątrzwspólnotowego nabycia towarów", 50);
					DodajKwota("K_23", "K_23");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_24") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku należnego wynikająca z wewnątrzwspólnotowego nabycia towarów", 50);
					DodajKwota("K_24", "K_24");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_25") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z importu towarów rozliczanego zgodnie z art. 33a ustawy, potwierdzona zgłoszeniem celnym lub deklaracją importową, o której mowa w art. 33b ustawy", 50);
					DodajKwota("K_25", "K_25");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_26") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku należnego wynikająca z importu towarów rozliczanego zgodnie z art. 33a ustawy, potwierdzona zgłoszeniem celnym lub deklaracją importową, o której mowa w art. 33b ustawy", 50);
					DodajKwota("K_26", "K_26");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_27") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
					DodajKwota("K_27", "K_27");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_28") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku należnego wynikająca z importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
					DodajKwota("K_28", "K_28");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_29") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
					DodajKwota("K_29", "K_29");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_30") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku należnego wynikająca z importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
					DodajKwota("K_30", "K_30");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_31") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", 50);
					DodajKwota("K_31", "K_31");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_32") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku należnego wynikająca z dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", 50);
					DodajKwota("K_32", "K_32");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_33") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku należnego od towarów objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", 50);
					DodajKwota("K_33", "K_33");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_34") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość zwrotu odliczonej lub zwróconej kwoty wydanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", 50);
					DodajKwota("K_34", "K_34");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_35") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazana w wysokości podatku należnego z tytułu wewnątrzwspólnotowego nabycia towarów, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", 50);
					DodajKwota("K_35", "K_35");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				if (DaneXML("K_36") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku należnego od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 5a i 5b ustawy", 50);
					DodajKwota("K_36", "K_36");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				// The margin sales value follows the same non-empty rule and is the last possible
				// row in the section.
				if (DaneXML("SprzedazVAT_Marza") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wartość sprzedaży brutto dostawy towarów i świadczenia usług opodatkowanych na zasadach marży zgodnie z art. 119 i art. 120 ustawy", 50);
					DodajKwota("SprzedazVAT_Marza", "SprzedazVAT_Marza");
					DodajOpis("", 22);
					KoniecWiersza();
				}
				// Closing the section inside the loop gives exactly one section per register row.
				// The next Petla call decides whether another section follows.
				KoniecSekcji();
			}
			// ******************************
			// Ewidencja podatku naliczonego
			// ******************************
			Naglowek("JPK_V7M", "EWIDENJCA PODATKU NALICZONEGO");
			// ***********
			// Nagłówek
			// ***********
			PoczatekWiersza();
			// The purchase register repeats the same month and year row before walking ZakupWiersz
			// with the same Petla pattern as the sales loop.
			DodajWypelnienie(30);
			DodajTekst("Miesiąc", "Miesiac", 20);
			DodajTekst("Rok", "Rok", 20);
			KoniecWiersza();
			// ***********************
			// Wiersze w ewidencji
			// ***********************
			while (Petla("ZakupWiersz"))
			{
				// Purchase sections are titled from LpZakupu, the counterpart of LpSprzedazy in
				// the sales loop.
				PoczatekSekcji("Lp. wiersza ewidencji - " + DaneXML("LpZakupu"));
				PoczatekWiersza();
				DodajWypelnienie(6);
				// Both identifier fields are 47 wide here, compared with 50 and 44 in the sales
				// register, and they still add up to 100 after the filler.
				DodajTekst("Kod kraju nadania numeru, za pomocą którego dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej", "KodKrajuNadaniaTIN", 47);
				DodajTekst("Numer, za pomocą którego dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej (wyłącznie kod cyfrowo-literowy)", "NrDostawcy", 47);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6);
				DodajTekst("Imię i nazwisko lub nazwa dostawcy lub usługodawcy", "NazwaDostawcy", 94);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6);
				// After the 6 filler, the widths 34, 20, 20 and 20 add to 100.
				DodajTekst("Numer dowodu zakupu", "DowodZakupu", 34);
				DodajTekst("Data wystawienia dowodu zakupu", "DataZakupu", 20);
				DodajTekst("Data wpływu dowodu zakupu", "DataWplywu", 20);
				DodajTekst("Oznaczenie dowodu zakupu", "", 20);
				KoniecWiersza();
				PoczatekWiersza();
				DodajWypelnienie(6);
				DodajTekst("Transakcja objęta obowiązkiem stosowania mechanizmu podzielonej płatności", "X tak", 47);
				DodajTekst("Oznaczenie dotyczące podatku naliczonego z tytułu importu towarów, w tym importu towarów rozliczanego zgodnie z art. 33a ustawy", "X tak", 47);
				KoniecWiersza();
				// Each purchase amount, K_40 to K_47, gets its own row with a 72-wide description
				// and no trailing filler, and is printed only when non-empty. None of them are
				// paired the way the sales amounts are.
				if (DaneXML("K_40") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wartość netto wynikająca z nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72);
					DodajKwota("K_40", "K_40");
					KoniecWiersza();
				}
				if (DaneXML("K_41") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku naliczonego przysługująca do odliczenia z podstaw określonych w art. 86 ust. 2 ustawy, na warunkach określonych w ustawie wynikająca z nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72);
					DodajKwota("K_41", "K_41");
					KoniecWiersza();
				}
				if (DaneXML("K_42") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wartość netto wynikająca z nabycia pozostałych towarów i usług", 72);
					DodajKwota("K_42", "K_42");
					KoniecWiersza();
				}
				if (DaneXML("K_43") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku naliczonego przysługująca do odliczenia z podstaw określonych w art. 86 ust. 2 ustawy, na warunkach określonych w ustawie wynikająca z nabycia pozostałych towarów i usług", 72);
					DodajKwota("K_43", "K_43");
					KoniecWiersza();
				}
				if (DaneXML("K_44") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku naliczonego wynikająca z korekt podatku naliczonego, o których mowa w art. 90a-90c oraz art. 91 ustawy, z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72);
					DodajKwota("K_44", "K_44");
					KoniecWiersza();
				}
				if (DaneXML("K_45") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku naliczonego wynikająca z korekt podatku naliczonego, o których mowa w art. 90a-90c oraz art. 91 ustawy, z tytułu nabycia pozostałych towarów i usług", 72);
					DodajKwota("K_45", "K_45");
					KoniecWiersza();
				}
				if (DaneXML("K_46") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku naliczonego wynikająca z korekty podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", 72);
					DodajKwota("K_46", "K_46");
					KoniecWiersza();
				}
				if (DaneXML("K_47") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Wysokość podatku naliczonego wynikająca z korekty podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", 72);
					DodajKwota("K_47", "K_47");
					KoniecWiersza();
				}
				// The margin purchase amount follows the same non-empty rule and ends the purchase
				// row.
				if (DaneXML("ZakupVAT_Marza") != "")
				{
					PoczatekWiersza();
					DodajWypelnienie(6);
					DodajOpis("Kwota nabycia towarów i usług nabytych od innych podatników dla bezpośredniej korzyści turysty, a także nabycia towarów używanych, dzieł sztuki, przedmiotów kolekcjonerskich i antyków związanych ze sprzedażą opodatkowaną na zasadzie marży zgodnie z art. 120 ustawy", 72);
					DodajKwota("ZakupVAT_Marza", "ZakupVAT_Marza");
					KoniecWiersza();
				}
				// As in the sales loop, each pass closes its own section before Petla is asked for
				// the next row.
				KoniecSekcji();
			}
			// ****************
			// Pouczenia *
			// ****************
			AddFootnotesTitle("Pouczenia");
			// The two notices are joined by NewLine, a single space and another NewLine, so a line
			// holding only a space separates them; the second notice also begins with a space.
			// AddFootnotesTitle is called once, just before this single AddFootnote.
			AddFootnote("W przypadku niewpłacenia w obowiązującym terminie podatku podlegającego wpłacie do urzędu skarbowego lub wpłacenia go w niepełnej wysokości niniejsza deklaracja stanowi podstawę do wystawienia tytułu wykonawczego zgodnie z przepisami o postępowaniu egzekucyjnym w administracji." + Environment.NewLine + " " + Environment.NewLine + " Za podanie nieprawdy lub zatajenie prawdy i przez to narażenie podatku na uszczuplenie grozi odpowiedzialność przewidziana w przepisach Kodeksu karnego skarbowego.");
		}
	}
}
