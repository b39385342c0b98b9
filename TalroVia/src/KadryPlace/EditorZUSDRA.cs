/*
 * Edits one ZUS document as a form whose data fields carry a '#'-prefixed, '|'-separated column
 * name that doubles as an element path into the stored XML. The constructor only keeps the content
 * and a numeric type code. Create then lays out the fields for that code through one of the
 * CreateXxx builders and, only afterwards, binds values into them by path, trying structured
 * parsing first and a tag-scanning helper second. Reading the XML property goes the other way: the
 * current field values are folded into a tree of XMLNode objects keyed by the same paths and
 * written out as a fragment without a header, skipping blank values and empty branches. Reading
 * and writing split paths the same way, so a value lands back in the element it was read from.
 * Section names and separators take part in neither direction.
 */
using System;

using System.Collections.Generic;
using System.Linq;

using Galnevex.Library;
using System.Xml.Linq;

namespace TalroVia.KadryPlace
{
	/// <summary>
	/// This is the editor for a single ZUS document. Its fields are chosen by document type, filled
	/// from the stored XML, and written back as nested XML through the XML property.
	/// </summary>
	public class EditorZUSDRA : Editor
	{
		/// <summary>
		/// Raw document content kept from the constructor and read only by Create, which passes it
		/// to BindingXML. Edits made in the form never flow back into this string, and the XML
		/// property builds its output from the fields rather than from here.
		/// </summary>
		private string xml;
		/// <summary>
		/// Numeric type code that picks the layout in Create and also gates the XML property: 0
		/// yields an empty fragment there, while any other value builds from the fields. A code
		/// that Create does not recognise, such as 8, still counts as nonzero and so goes through
		/// BuildXMLFromFields.
		/// </summary>
		private long rodzajDokumentuZUS;

		/// <summary>
		/// The xml argument is the stored document content to bind from, and rodzajDokumentuZUS
		/// selects the form layout in Create. Neither takes effect until Create runs.
		/// </summary>
		public EditorZUSDRA(string xml, long rodzajDokumentuZUS)
		{
			// The default size is set before any section or field is added, and it is the same for
			// every document type.
			SetDefaultSize(640, 480, true);

			// Caption, image and title are fixed per instance and do not depend on the document
			// type code.
			ButtonText = "&Zapisz";
			ImageFileName = "zus.png";
			Title = "Dokument ZUS";

			// Nothing is parsed or laid out here. The content and code are only stored, so the
			// form has no values until Create runs and the fields exist to receive them.
			this.xml = xml;
			this.rodzajDokumentuZUS = rodzajDokumentuZUS;
		}

		private void CreateDRA()
		{
			// The section name is not part of any field path, so it never appears as an element in
			// the XML the XML property builds. The top-level elements come only from path prefixes
			// such as I, II and IV.
			AddSection("DRA");

			AddSeparator("I. DANE ORGANIZACYJNE");
			AddDataField("1. Termin przysyłania deklaracji i raportów", "#I|p1", EditorFieldType.VarChar, false, 0, "");
			// This field and the next share the parent p2, so on save they are grouped as one I/p2
			// element holding p1 and p2 children, even though both are labelled '2.'.
			AddDataField("2. Kod", "#I|p2|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("2. Identyfikator deklaracji (numer / mm / rrrr)", "#I|p2|p2", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("II. DANE IDENTYFIKACYJNE PŁATNIKA SKŁADEK");
			// The payer block II uses the same p1 to p9 paths here as in the ZUA, ZZA and ZWUA
			// layouts, so payer data sits at the same element path in all four document types.
			AddDataField("1. Numer NIP", "#II|p1", EditorFieldType.Tax, false, 0, "");
			AddDataField("2. Numer REGON", "#II|p2", EditorFieldType.Regon, false, 0, "");
			AddDataField("3. Numer PESEL", "#II|p3", EditorFieldType.Pesel, false, 0, "");
			AddDataField("4. Rodzaj dokumentu (1 – dowód osobisty, 2 – paszport)", "#II|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("5. Seria i numer dokumentu", "#II|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("6. Nazwa skrócona", "#II|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("7. Nazwisko", "#II|p7", EditorFieldType.VarChar, false, 0, "");
			AddDataField("8. Imię pierwsze", "#II|p8", EditorFieldType.VarChar, false, 0, "");
			// A Date field is bound with the element text as a string, without any date parsing in
			// this class, so the stored text reaches the field exactly as the XML held it apart
			// from trimming.
			AddDataField("9. Data urodzenia (dd / mm / rrrr)", "#II|p9", EditorFieldType.Date, false, 0, "");

			AddSeparator("III. INNE INFORMACJE");
			AddDataField("1. Liczba ubezpieczonych", "#III|p1", EditorFieldType.Int, false, 0, "");
			AddDataField("2. Wniosek pracodawcy o dofinansowanie składek za osoby niepełnosprawne", "#III|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("3. Stopa procentowa składek na ubezpieczenie wypadkowe", "#III|p3", EditorFieldType.Decimal, false, 0, "");

			// The sums in this section, such as p3 (1 + 2) or p37, are only named in the labels.
			// Nothing in this class adds them up, so each is read and written as its own stored
			// value: with p1 = 100 and p2 = 50, p3 keeps whatever the XML or the user gave it, not
			// 150.
			AddSeparator("IV. ZESTAWIENIE NALEŻNYCH SKŁADEK NA UBEZPIECZENIA SPOŁECZNE ORAZ ŹRÓDEŁ FINANSOWANIA");
			AddDataField("1. Kwota składek na ubezpieczenie emerytalne", "#IV|p1", EditorFieldType.Money, false, 0, "");
			AddDataField("2. Kwota składek na ubezpieczenia rentowe", "#IV|p2", EditorFieldType.Money, false, 0, "");
			AddDataField("3. Suma składek na ubezpieczenia emerytalne i rentowe (1 + 2)", "#IV|p3", EditorFieldType.Money, false, 0, "");
			AddDataField("4. Składki finansowane przez ubezpieczonych – emerytalne", "#IV|p4", EditorFieldType.Money, false, 0, "");
			AddDataField("5. Składki finansowane przez ubezpieczonych – rentowe", "#IV|p5", EditorFieldType.Money, false, 0, "");
			AddDataField("6. Suma (4 + 5)", "#IV|p6", EditorFieldType.Money, false, 0, "");
			AddDataField("7. Składki finansowane przez płatnika – emerytalne", "#IV|p7", EditorFieldType.Money, false, 0, "");
			AddDataField("8. Składki finansowane przez płatnika – rentowe", "#IV|p8", EditorFieldType.Money, false, 0, "");
			AddDataField("9. Suma (7 + 8)", "#IV|p9", EditorFieldType.Money, false, 0, "");
			AddDataField("10. Składki finansowane przez budżet państwa – emerytalne", "#IV|p10", EditorFieldType.Money, false, 0, "");
			AddDataField("11. Składki finansowane przez budżet państwa – rentowe", "#IV|p11", EditorFieldType.Money, false, 0, "");
			AddDataField("12. Suma (10 + 11)", "#IV|p12", EditorFieldType.Money, false, 0, "");
			AddDataField("13. Składki finansowane przez PFRON – emerytalne", "#IV|p13", EditorFieldType.Money, false, 0, "");
			AddDataField("14. Składki finansowane przez PFRON – rentowe", "#IV|p14", EditorFieldType.Money, false, 0, "");
			AddDataField("15. Suma (13 + 14)", "#IV|p15", EditorFieldType.Money, false, 0, "");
			AddDataField("16. Składki finansowane przez Fundusz Kościelny – emerytalne", "#IV|p16", EditorFieldType.Money, false, 0, "");
			AddDataField("17. Składki finansowane przez Fundusz Kościelny – rentowe", "#IV|p17", EditorFieldType.Money, false, 0, "");
			AddDataField("18. Suma (16 + 17)", "#IV|p18", EditorFieldType.Money, false, 0, "");
			AddDataField("19. Składki na ubezpieczenie chorobowe", "#IV|p19", EditorFieldType.Money, false, 0, "");
			AddDataField("20. Składki na ubezpieczenie wypadkowe", "#IV|p20", EditorFieldType.Money, false, 0, "");
			AddDataField("21. Suma (19 + 20)", "#IV|p21", EditorFieldType.Money, false, 0, "");
			AddDataField("22. Składki finansowane przez ubezpieczonych – chorobowe", "#IV|p22", EditorFieldType.Money, false, 0, "");
			AddDataField("23. Składki finansowane przez ubezpieczonych – wypadkowe", "#IV|p23", EditorFieldType.Money, false, 0, "");
			AddDataField("24. Suma (22 + 23)", "#IV|p24", EditorFieldType.Money, false, 0, "");
			AddDataField("25. Składki finansowane przez płatnika – chorobowe", "#IV|p25", EditorFieldType.Money, false, 0, "");
			AddDataField("26. Składki finansowane przez płatnika – wypadkowe", "#IV|p26", EditorFieldType.Money, false, 0, "");
			AddDataField("27. Suma (25 + 26)", "#IV|p27", EditorFieldType.Money, false, 0, "");
			AddDataField("28. Składki finansowane przez budżet państwa – chorobowe", "#IV|p28", EditorFieldType.Money, false, 0, "");
			AddDataField("29. Składki finansowane przez budżet państwa – wypadkowe", "#IV|p29", EditorFieldType.Money, false, 0, "");
			AddDataField("30. Suma (28 + 29)", "#IV|p30", EditorFieldType.Money, false, 0, "");
			AddDataField("31. Składki finansowane przez PFRON – chorobowe", "#IV|p31", EditorFieldType.Money, false, 0, "");
			AddDataField("32. Składki finansowane przez PFRON – wypadkowe", "#IV|p32", EditorFieldType.Money, false, 0, "");
			AddDataField("33. Suma (31 + 32)", "#IV|p33", EditorFieldType.Money, false, 0, "");
			AddDataField("34. Składki finansowane przez Fundusz Kościelny – chorobowe", "#IV|p34", EditorFieldType.Money, false, 0, "");
			AddDataField("35. Składki finansowane przez Fundusz Kościelny – wypadkowe", "#IV|p35", EditorFieldType.Money, false, 0, "");
			AddDataField("36. Suma (34 + 35)", "#IV|p36", EditorFieldType.Money, false, 0, "");
			// IV/p37 is the last child added under IV, so in the built XML it follows p36.
			// Children keep the order in which the fields are added.
			AddDataField("37. Łączna kwota składek na ubezpieczenia społeczne do przekazania przez płatnika (6 + 9 + 24 + 27)", "#IV|p37", EditorFieldType.Money, false, 0, "");

			// Section V starts a new top-level element. If all of its fields are blank,
			// WriteXMLNode drops the whole V element instead of writing it empty.
			AddSeparator("V. ZESTAWIENIE WYPŁACONYCH ŚWIADCZEŃ PODLEGAJĄCYCH ROZLICZENIU W CIĘŻAR SKŁADEK NA UBEZPIECZENIA SPOŁECZNE");
			AddDataField("1. Kwota wypłaconych świadczeń z ubezpieczenia chorobowego", "#V|p1", EditorFieldType.Money, false, 0, "");
			AddDataField("2. Wynagrodzenie należne płatnikowi z tego tytułu", "#V|p2", EditorFieldType.Money, false, 0, "");
			AddDataField("3. Kwota wypłaconych świadczeń z ubezpieczenia wypadkowego", "#V|p3", EditorFieldType.Money, false, 0, "");
			AddDataField("4. Kwota świadczeń finansowanych z FUS", "#V|p4", EditorFieldType.Money, false, 0, "");
			AddDataField("5. Łączna kwota do potrącenia (1 + 2 + 3 + 4)", "#V|p5", EditorFieldType.Money, false, 0, "");

			AddSeparator("VI. ZESTAWIENIE NALEŻNYCH SKŁADEK NA UBEZPIECZENIE ZDROWOTNE");
			AddDataField("1. Składka finansowana przez płatnika", "#VI|p1", EditorFieldType.Money, false, 0, "");
			AddDataField("2. Składka finansowana przez ubezpieczonych", "#VI|p2", EditorFieldType.Money, false, 0, "");
			AddDataField("3. Składka finansowana przez Fundusz Kościelny", "#VI|p3", EditorFieldType.Money, false, 0, "");
			AddDataField("4. Składka finansowana z budżetu państwa bezpośrednio do ZUS", "#VI|p4", EditorFieldType.Money, false, 0, "");
			AddDataField("5. Suma do przekazania przez płatnika (1 + 2)", "#VI|p5", EditorFieldType.Money, false, 0, "");
			AddDataField("6. Należne wynagrodzenie dla płatnika", "#VI|p6", EditorFieldType.Money, false, 0, "");
			AddDataField("7. Kwota do zapłaty (5 – 6)", "#VI|p7", EditorFieldType.Money, false, 0, "");

			AddSeparator("VII. ZESTAWIENIE NALEŻNYCH SKŁADEK NA FP, FS ORAZ FGŚP");
			AddDataField("1. Składka na Fundusz Pracy i Fundusz Solidarnościowy", "#VII|p1", EditorFieldType.Money, false, 0, "");
			AddDataField("2. Składka na Fundusz Gwarantowanych Świadczeń Pracowniczych", "#VII|p2", EditorFieldType.Money, false, 0, "");
			AddDataField("3. Suma (1 + 2)", "#VII|p3", EditorFieldType.Money, false, 0, "");

			AddSeparator("VIII. ZESTAWIENIE NALEŻNYCH SKŁADEK NA FUNDUSZ EMERYTUR POMOSTOWYCH");
			AddDataField("1. Liczba pracowników objętych składką", "#VIII|p1", EditorFieldType.Money, false, 0, "");
			AddDataField("2. Liczba stanowisk w warunkach szczególnych", "#VIII|p2", EditorFieldType.Money, false, 0, "");
			AddDataField("3. Suma składek", "#VIII|p3", EditorFieldType.Money, false, 0, "");

			AddSeparator("IX. ZESTAWIENIE NALEŻNYCH SKŁADEK DO ZWROTU / ZAPŁATY");
			AddDataField("1. Kwota do zwrotu przez ZUS", "#IX|p1", EditorFieldType.Money, false, 0, "");
			AddDataField("2. Kwota do zapłaty", "#IX|p2", EditorFieldType.Money, false, 0, "");

			AddSeparator("X. DEKLARACJA DOCHODU");
			AddDataField("1. Kod tytułu ubezpieczenia", "#X|p1", EditorFieldType.Money, false, 0, "");
			AddDataField("2. Podstawa składek emerytalnych i rentowych", "#X|p2", EditorFieldType.Money, false, 0, "");
			AddDataField("3. Podstawa składek chorobowych", "#X|p3", EditorFieldType.Money, false, 0, "");
			AddDataField("4. Podstawa składek wypadkowych", "#X|p4", EditorFieldType.Money, false, 0, "");
			AddDataField("5. Podstawa składek zdrowotnych", "#X|p5", EditorFieldType.Money, false, 0, "");
			AddDataField("6. Informacja o przekroczeniu rocznej podstawy", "#X|p6", EditorFieldType.Money, false, 0, "");

			AddSeparator("XI. FORMA OPODATKOWANIA I DOCHÓD DO WYLICZENIA SKŁADKI ZDROWOTNEJ");
			AddDataField("1. Zasady ogólne – skala podatkowa", "#XI|p1", EditorFieldType.Money, false, 0, "");
			AddDataField("2. Dochód z poprzedniego miesiąca", "#XI|p2", EditorFieldType.Money, false, 0, "");
			AddDataField("3. Podstawa składki zdrowotnej", "#XI|p3", EditorFieldType.Money, false, 0, "");
			AddDataField("4. Kwota składki", "#XI|p4", EditorFieldType.Money, false, 0, "");
			AddDataField("5. Zasady ogólne – podatek liniowy", "#XI|p5", EditorFieldType.Money, false, 0, "");
			AddDataField("6. Dochód z poprzedniego miesiąca", "#XI|p6", EditorFieldType.Money, false, 0, "");
			AddDataField("7. Podstawa składki zdrowotnej", "#XI|p7", EditorFieldType.Money, false, 0, "");
			AddDataField("8. Kwota składki", "#XI|p8", EditorFieldType.Money, false, 0, "");
			AddDataField("9. Karta podatkowa", "#XI|p9", EditorFieldType.Money, false, 0, "");
			AddDataField("10. Podstawa składki zdrowotnej", "#XI|p10", EditorFieldType.Money, false, 0, "");
			AddDataField("11. Kwota składki", "#XI|p11", EditorFieldType.Money, false, 0, "");
			AddDataField("12. Ryczałt", "#XI|p12", EditorFieldType.Money, false, 0, "");
			AddDataField("13. Przychody w bieżącym roku", "#XI|p13", EditorFieldType.Money, false, 0, "");
			AddDataField("14. Deklaracja przychodu z poprzedniego roku", "#XI|p14", EditorFieldType.Money, false, 0, "");
			AddDataField("15. Przychody z ubiegłego roku", "#XI|p15", EditorFieldType.Money, false, 0, "");
			AddDataField("16. Podstawa składki zdrowotnej", "#XI|p16", EditorFieldType.Money, false, 0, "");
			AddDataField("17. Kwota składki", "#XI|p17", EditorFieldType.Money, false, 0, "");
			AddDataField("18. Bez formy opodatkowania", "#XI|p18", EditorFieldType.Money, false, 0, "");
			AddDataField("19. Podstawa składki zdrowotnej", "#XI|p19", EditorFieldType.Money, false, 0, "");
			AddDataField("20. Kwota składki", "#XI|p20", EditorFieldType.Money, false, 0, "");

			AddSeparator("XII. ROCZNE ROZLICZENIE SKŁADKI NA UBEZPIECZENIE ZDROWOTNE");
			// Year is a separate editor type, but binding still hands it the raw element text like
			// every other field.
			AddDataField("1. Rok rozliczenia", "#XII|p1", EditorFieldType.Year, false, 0, "");
			AddDataField("2. Zmiana formy opodatkowania od stycznia", "#XII|p2", EditorFieldType.Money, false, 0, "");
			AddDataField("3. Zmiana formy opodatkowania od lipca", "#XII|p3", EditorFieldType.Money, false, 0, "");
			// Text entries sit between Money entries in the same flat XII/pN numbering, so on save
			// p4 is written between p3 and p5, as listed here.
			AddDataField("4. Forma opodatkowania: zasady ogólne - według skali", "#XII|p4", EditorFieldType.Text, false, 0, "");
			AddDataField("5. Dochód", "#XII|p5", EditorFieldType.Money, false, 0, "");
			AddDataField("6. Podatek", "#XII|p6", EditorFieldType.Money, false, 0, "");
			AddDataField("7. Podstawa", "#XII|p7", EditorFieldType.Money, false, 0, "");
			AddDataField("8. Składka", "#XII|p8", EditorFieldType.Money, false, 0, "");
			AddDataField("9. Suma składek miesięcznych", "#XII|p9", EditorFieldType.Money, false, 0, "");
			AddDataField("10. Dopłata", "#XII|p10", EditorFieldType.Money, false, 0, "");
			AddDataField("11. Zwrot", "#XII|p11", EditorFieldType.Money, false, 0, "");
			AddDataField("12. Forma opodatkowania: podatek liniowy", "#XII|p12", EditorFieldType.Text, false, 0, "");
			AddDataField("13. Dochód", "#XII|p13", EditorFieldType.Money, false, 0, "");
			AddDataField("14. Podstawa", "#XII|p14", EditorFieldType.Money, false, 0, "");
			AddDataField("15. Składka", "#XII|p15", EditorFieldType.Money, false, 0, "");
			AddDataField("16. Suma składek miesięcznych", "#XII|p16", EditorFieldType.Money, false, 0, "");
			AddDataField("17. Dopłata", "#XII|p17", EditorFieldType.Money, false, 0, "");
			AddDataField("18. Zwrot", "#XII|p18", EditorFieldType.Money, false, 0, "");
			AddDataField("19. Forma opodatkowania: podatek liniowy", "#XII|p19", EditorFieldType.Text, false, 0, "");
			AddDataField("20. Dochód", "#XII|p20", EditorFieldType.Money, false, 0, "");
			AddDataField("21. Podstawa", "#XII|p21", EditorFieldType.Money, false, 0, "");
			AddDataField("22. Składka", "#XII|p22", EditorFieldType.Money, false, 0, "");
			AddDataField("23. Suma składek miesięcznych", "#XII|p23", EditorFieldType.Money, false, 0, "");
			AddDataField("24. Dopłata", "#XII|p24", EditorFieldType.Money, false, 0, "");
			AddDataField("25. Zwrot", "#XII|p25", EditorFieldType.Money, false, 0, "");
			AddDataField("26. Łączna kwota do dopłaty", "#XII|p26", EditorFieldType.Money, false, 0, "");
			AddDataField("27. Łączna kwota do zwrotu", "#XII|p27", EditorFieldType.Money, false, 0, "");

			AddSeparator("XIII. OŚWIADCZENIE PŁATNIKA SKŁADEK");
			// This fill date is the only bound field in XIII, so an XIII element appears in the
			// output only when this date has a value.
			AddDataField("1. Data wypełnienia", "#XIII|p1", EditorFieldType.Date, false, 0, "");

			// No field uses an XIV prefix, so no XIV element is ever read from or written to the
			// XML.
			AddSeparator("XIV. ADNOTACJE ZUS");
		}
		/// <summary>
		/// RCA and RZA share this layout and differ only in the section name. Its field paths start
		/// at section letters A through F, without a form-level prefix.
		/// </summary>
		private void CreateRCA(string sectionName = "RCA")
		{
			// Create passes "RZA" for code 7. The section name is absent from every path, so both
			// codes read and write the same A to F elements.
			AddSection(sectionName);

			// The insured person's identity is flat under A, p1 to p4, with no split fields.
			AddSeparator("III. A. DANE IDENTYFIKACYJNE OSOBY UBEZPIECZONEJ");
			AddDataField("01. Nazwisko", "#A|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Imię pierwsze", "#A|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Typ identyfikatora", "#A|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Identyfikator (Seria i numer dokumentu lub PESEL)", "#A|p4", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("III. B. ZESTAWIENIE NALEŻNYCH SKŁADEK NA UBEZPIECZENIA SPOŁECZNE");
			// The three parts of the insurance title code share the parent element p1 and are
			// written as sibling children under B/p1.
			AddDataField("01. Kod tytułu ubezpieczenia - kod", "#B|p1|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("01. Kod tytułu ubezpieczenia - prawo do emerytury/renty", "#B|p1|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("01. Kod tytułu ubezpieczenia - stopień niepełnosprawności", "#B|p1|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Informacja o przekroczeniu rocznej podstawy wymiaru składek", "#B|p2", EditorFieldType.VarChar, false, 0, "");
			// The working-time numerator and denominator are two children of B/p3, so the fraction
			// is kept as two separate text values rather than one string.
			AddDataField("03. Wymiar czasu pracy - licznik", "#B|p3|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Wymiar czasu pracy - mianownik", "#B|p3|p2", EditorFieldType.VarChar, false, 0, "");
			// Sub-headings like this one only group the form. The fields that follow keep the flat
			// B/pN path, so B/p4 is written directly beside B/p3 in the XML.
			AddSeparator("Podstawa wymiaru składek");
			AddDataField("04. Emerytalne/Rentowe", "#B|p4", EditorFieldType.Money, false, 0, "");
			AddDataField("05. Chorobowe", "#B|p5", EditorFieldType.Money, false, 0, "");
			AddDataField("06. Wypadkowe", "#B|p6", EditorFieldType.Money, false, 0, "");
			AddSeparator("Składka finansowana przez ubezpieczonego");            
			AddDataField("07. Emerytalne", "#B|p7", EditorFieldType.Money, false, 0, "");
			AddDataField("08. Rentowe", "#B|p8", EditorFieldType.Money, false, 0, "");
			AddDataField("09. Chorobowe", "#B|p9", EditorFieldType.Money, false, 0, "");
			AddDataField("10. Wypadkowe", "#B|p10", EditorFieldType.Money, false, 0, "");
			// Path numbers keep rising even where a label repeats, such as this second
			// 'Emerytalne', so B/p7 and B/p11 are distinct elements and neither overwrites the
			// other.
			AddDataField("11. Emerytalne", "#B|p11", EditorFieldType.Money, false, 0, "");
			AddSeparator("Składka finansowana przez płatnika składek");
			AddDataField("12. Emerytalne", "#B|p12", EditorFieldType.Money, false, 0, "");
			AddDataField("13. Rentowe", "#B|p13", EditorFieldType.Money, false, 0, "");
			AddDataField("14. Wypadkowe", "#B|p14", EditorFieldType.Money, false, 0, "");
			AddDataField("15. F.G.Ś.P.", "#B|p15", EditorFieldType.Money, false, 0, "");
			AddSeparator("Składka finansowana przez budżet państwa");
			AddDataField("16. Emerytalne", "#B|p16", EditorFieldType.Money, false, 0, "");
			AddDataField("17. Rentowe", "#B|p17", EditorFieldType.Money, false, 0, "");
			AddDataField("18. Chorobowe", "#B|p18", EditorFieldType.Money, false, 0, "");
			AddDataField("19. F.G.Ś.P.", "#B|p19", EditorFieldType.Money, false, 0, "");
			AddDataField("20. F.P./F.G.", "#B|p20", EditorFieldType.Money, false, 0, "");
			AddSeparator("Składka finansowana przez PFRON");
			AddDataField("21. F.R.", "#B|p21", EditorFieldType.Money, false, 0, "");
			AddDataField("22. F.P.", "#B|p22", EditorFieldType.Money, false, 0, "");
			AddSeparator("Składka finansowana przez fundusz kościelny");
			AddDataField("23. Emerytalne", "#B|p23", EditorFieldType.Money, false, 0, "");
			AddDataField("24. Rentowe", "#B|p24", EditorFieldType.Money, false, 0, "");
			AddDataField("25. Chorobowe", "#B|p25", EditorFieldType.Money, false, 0, "");
			AddDataField("26. Wypadkowe", "#B|p26", EditorFieldType.Money, false, 0, "");
			AddSeparator("Inne");
			AddDataField("27. Kwota obniżenia podstawy wymiaru składek na ub. społ. z tyt. PPE", "#B|p27", EditorFieldType.Money, false, 0, "");
			AddDataField("28. Kwota wpłaty w ramach PPK finansowana przez płatnika składek", "#B|p28", EditorFieldType.Money, false, 0, "");
			// The total over p07 to p26 is not computed here. B/p29 holds only what was bound or
			// typed.
			AddDataField("29. Łączna kwota składek (suma od p. 07 do p. 26)", "#B|p29", EditorFieldType.Money, false, 0, "");

			AddSeparator("III. C. ZESTAWIENIE NALEŻNYCH SKŁADEK NA UBEZPIECZENIE ZDROWOTNE");
			AddDataField("01. Podstawa wymiaru składki", "#C|p1", EditorFieldType.Money, false, 0, "");
			AddDataField("02. Kwota należnej składki finansowana przez płatnika składek", "#C|p2", EditorFieldType.Money, false, 0, "");
			AddDataField("03. Kwota należnej składki finansowana z budżetu państwa", "#C|p3", EditorFieldType.Money, false, 0, "");
			AddDataField("04. Kwota należnej składki finansowana przez ubezpieczonego", "#C|p4", EditorFieldType.Money, false, 0, "");
			AddDataField("05. Kwota należnej składki finansowana przez Fundusz Kościelny", "#C|p5", EditorFieldType.Money, false, 0, "");

			AddSeparator("III. D. ZESTAWIENIE WYPŁACONYCH ŚWIADCZEŃ FINANSOWANYCH Z BUDŻETU PAŃSTWA");
			// The allowance amounts and their labelled total D/p4 are independent values. Setting
			// p1 to p3 leaves p4 unchanged.
			AddDataField("01. Kwota wypłaconego zasiłku rodzinnego", "#D|p1", EditorFieldType.Money, false, 0, "");
			AddDataField("02. Kwota wypłaconego zasiłku wychowawczego", "#D|p2", EditorFieldType.Money, false, 0, "");
			AddDataField("03. Kwota wypłaconego zasiłku pielęgnacyjnego", "#D|p3", EditorFieldType.Money, false, 0, "");
			AddDataField("04. Łączna kwota wypłaconych zasiłków (p. 01 + p. 02 + p. 03)", "#D|p4", EditorFieldType.Money, false, 0, "");

			// Section E lists several tax forms one after another under a single E element. Their
			// numbers continue one sequence, so the mapping from form row to path is fixed by
			// position; for example, the flat-tax income is E/p6.
			AddSeparator("III. E. FORMA OPODATKOWANIA OBOWIĄZUJĄCA W DANYM MIESIĄCU");
			AddDataField("01. Forma opodatkowania: zasady ogólne - podatek wg skali", "#E|p1", EditorFieldType.Text, false, 0, "");
			AddDataField("02. Kwota dochodu uzyskanego w miesiącu poprzedzającym", "#E|p2", EditorFieldType.Money, false, 0, "");
			AddDataField("03. Podstawa wymiaru składki na ubezpieczenie zdrowotne", "#E|p3", EditorFieldType.Money, false, 0, "");
			AddDataField("04. Kwota należnej składki", "#E|p4", EditorFieldType.Money, false, 0, "");

			AddDataField("05. Forma opodatkowania: zasady ogólne - podatek liniowy", "#E|p5", EditorFieldType.Text, false, 0, "");
			AddDataField("06. Kwota dochodu uzyskanego w miesiącu poprzedzającym", "#E|p6", EditorFieldType.Money, false, 0, "");
			AddDataField("07. Podstawa wymiaru składki na ubezpieczenie zdrowotne", "#E|p7", EditorFieldType.Money, false, 0, "");
			AddDataField("08. Kwota należnej składki", "#E|p8", EditorFieldType.Money, false, 0, "");

			AddDataField("09. Forma opodatkowania: karta podatkowa", "#E|p9", EditorFieldType.Text, false, 0, "");
			AddDataField("10. Podstawa wymiaru składki na ubezpieczenie zdrowotne", "#E|p10", EditorFieldType.Money, false, 0, "");
			AddDataField("11. Kwota należnej składki", "#E|p11", EditorFieldType.Money, false, 0, "");

			AddDataField("12. Forma opodatkowania: ryczałt od przychodów ewidencjonowanych", "#E|p12", EditorFieldType.Text, false, 0, "");
			AddDataField("13. Suma przychodów w bieżącym roku kalendarzowym", "#E|p13", EditorFieldType.Money, false, 0, "");
			AddDataField("14. Deklaracja opłacania składek na podst. przychodów z poprz. roku", "#E|p14", EditorFieldType.Text, false, 0, "");
			AddDataField("15. Kwota przychodów z działalności gosp. uzyskanych w ub. roku", "#E|p15", EditorFieldType.Money, false, 0, "");
			AddDataField("16. Podstawa wymiaru składki na ubezpieczenie zdrowotne", "#E|p16", EditorFieldType.Money, false, 0, "");
			AddDataField("17. Kwota należnej składki", "#E|p17", EditorFieldType.Money, false, 0, "");

			AddDataField("18. Bez formy opodatkowania", "#E|p18", EditorFieldType.Text, false, 0, "");
			AddDataField("19. Podstawa wymiaru składki na ubezpieczenie zdrowotne", "#E|p19", EditorFieldType.Money, false, 0, "");
			AddDataField("20. Kwota należnej składki", "#E|p20", EditorFieldType.Money, false, 0, "");

			// Paths here run F/p1 to F/p27. The surcharge and refund pairs, such as p10 (p. 08 -
			// p. 09) and p11, are labels only, and neither value is derived from the others.
			AddSeparator("III. F. ROCZNE ROZLICZENIE SKŁADKI NA UBEZPIECZENIE ZDROWOTNE");
			AddDataField("01. Rozliczenie składki zdrowotnej za rok", "#F|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Zmiana formy opodatkowania od stycznia 2022 roku", "#F|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Zmiana formy opodatkowania od lipca 2022 roku", "#F|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Forma opodatkowania: zasady ogólne - podatek wg skali", "#F|p4", EditorFieldType.Text, false, 0, "");
			AddDataField("05. Kwota dochodu osiągniętego w roku rocznego rozliczenia", "#F|p5", EditorFieldType.Money, false, 0, "");
			AddDataField("06. Kwota należnego podatku za rok rocznego rozliczenia", "#F|p6", EditorFieldType.Money, false, 0, "");
			AddDataField("07. Roczna podstawa wymiaru składki", "#F|p7", EditorFieldType.Money, false, 0, "");
			AddDataField("08. Roczna składka", "#F|p8", EditorFieldType.Money, false, 0, "");
			AddDataField("09. Suma miesięcznych należnych składek", "#F|p9", EditorFieldType.Money, false, 0, "");
			AddDataField("10. Kwota do dopłaty (p. 08 - p. 09)", "#F|p10", EditorFieldType.Money, false, 0, "");
			AddDataField("11. Kwota do zwrotu (p. 09 - p. 08)", "#F|p11", EditorFieldType.Money, false, 0, "");
			AddDataField("12. Forma opodatkowania: zasady ogólne - podatek liniowy", "#F|p12", EditorFieldType.Text, false, 0, "");
			AddDataField("13. Kwota dochodu osiągniętego w roku rocznego rozliczenia", "#F|p13", EditorFieldType.Money, false, 0, "");
			AddDataField("14. Roczna podstawa wymiaru składki", "#F|p14", EditorFieldType.Money, false, 0, "");
			AddDataField("15. Roczna składka", "#F|p15", EditorFieldType.Money, false, 0, "");
			AddDataField("16. Suma miesięcznych należnych składek", "#F|p16", EditorFieldType.Money, false, 0, "");
			AddDataField("17. Kwota do dopłaty (p. 15 - p. 16)", "#F|p17", EditorFieldType.Money, false, 0, "");
			AddDataField("18. Kwota do zwrotu (p. 16 - p. 15)", "#F|p18", EditorFieldType.Money, false, 0, "");
			AddDataField("19. Forma opodatkowania: ryczałt od przychodów ewidencjonowanych", "#F|p19", EditorFieldType.Text, false, 0, "");
			AddDataField("20. Kwota przychodów osiągniętych w roku rocznego rozliczenia", "#F|p20", EditorFieldType.Money, false, 0, "");
			AddDataField("21. Roczna podstawa wymiaru składki", "#F|p21", EditorFieldType.Money, false, 0, "");
			AddDataField("22. Roczna składka", "#F|p22", EditorFieldType.Money, false, 0, "");
			AddDataField("23. Suma miesięcznych należnych składek", "#F|p23", EditorFieldType.Money, false, 0, "");
			AddDataField("24. Kwota do dopłaty (p. 22 - p. 23)", "#F|p24", EditorFieldType.Money, false, 0, "");
			AddDataField("25. Kwota do zwrotu (p. 23 - p. 22)", "#F|p25", EditorFieldType.Money, false, 0, "");
			AddDataField("26. Łączna kwota do dopłaty z rozliczenia rocznego", "#F|p26", EditorFieldType.Money, false, 0, "");
			AddDataField("27. Łączna kwota do zwrotu z rozliczenia rocznego", "#F|p27", EditorFieldType.Money, false, 0, "");
		}
		/// <summary>
		/// Builds the RSA layout: identity under A and one set of break or benefit data under B. If
		/// the stored XML repeats B, only the first B is bound, because the structured lookup
		/// follows the first match, and saving writes a single B.
		/// </summary>
		private void CreateRSA()
		{
			AddSection("RSA");

			AddSeparator("A. DANE IDENTYFIKACYJNE OSOBY UBEZPIECZONEJ");
			AddDataField("01. Nazwisko", "#A|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Imię pierwsze", "#A|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Typ identyfikatora", "#A|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Identyfikator (Seria i numer dokumentu lub PESEL)", "#A|p4", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("B. RODZAJE I OKRESY PRZERW W OPŁACANIU SKŁADEK I ZESTAWIENIE ŚWIADCZEŃ");
			AddDataField("01. Kod tytułu ubezpieczenia - kod", "#B|p1|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("01. Kod tytułu ubezpieczenia - prawo do emerytury/renty", "#B|p1|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("01. Kod tytułu ubezpieczenia - stopień niepełnosprawności", "#B|p1|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Kod świadczenia / przerwy", "#B|p2", EditorFieldType.VarChar, false, 0, "");
			// The period bounds are two sibling Date fields, B/p3 and B/p4, each bound from its
			// own element text.
			AddDataField("03. Okres: Od (dd/mm/rrrr)", "#B|p3", EditorFieldType.Date, false, 0, "");
			AddDataField("04. Okres: Do (dd/mm/rrrr)", "#B|p4", EditorFieldType.Date, false, 0, "");
			AddDataField("05. Liczba dni zasiłkowych / liczba wypłat", "#B|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Kwota", "#B|p6", EditorFieldType.Money, false, 0, "");
		}
		private void CreateZUA()
		{
			AddSection("ZUA");

			AddSeparator("I. DANE ORGANIZACYJNE");
			// An 'X' in a Text entry is stored as that text. A box left empty is skipped on save,
			// so no I/p1 element is written when it is unmarked.
			AddDataField("01. Zgłoszenie do ubezpieczeń (wpisać X)", "#I|p1", EditorFieldType.Text, false, 0, "");
			AddDataField("02. Zgłoszenie zmiany (wpisać '1')/korekty (wpisać '2') danych osoby ubezpieczonej", "#I|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Data nadania (dd/mm/rrrr)", "#I|p3", EditorFieldType.Date, false, 0, "");

			// Payer paths II/p1 to II/p9 match the DRA layout one for one, from NIP at p1 to birth
			// date at p9.
			AddSeparator("II. DANE IDENTYFIKACYJNE PŁATNIKA SKŁADEK");
			AddDataField("01. Numer NIP (wpisać bez kresek)", "#II|p1", EditorFieldType.Tax, false, 0, "");
			AddDataField("02. Numer REGON", "#II|p2", EditorFieldType.Regon, false, 0, "");
			AddDataField("03. Numer PESEL", "#II|p3", EditorFieldType.Pesel, false, 0, "");
			AddDataField("04. Rodzaj dokumentu (1 – dowód osobisty, 2 – paszport)", "#II|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Seria i numer dokumentu", "#II|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Nazwa skrócona", "#II|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Nazwisko", "#II|p7", EditorFieldType.VarChar, false, 0, "");
			AddDataField("08. Imię pierwsze", "#II|p8", EditorFieldType.VarChar, false, 0, "");
			AddDataField("09. Data urodzenia (dd/mm/rrrr)", "#II|p9", EditorFieldType.Date, false, 0, "");

			AddSeparator("III. DANE IDENTYFIKACYJNE OSOBY ZGŁASZANEJ DO UBEZPIECZEŃ");
			AddDataField("01. Numer PESEL", "#III|p1", EditorFieldType.Pesel, false, 0, "");
			// No "02" field is defined in this section, so no element III/p2 is read or written.
			AddDataField("03. Rodzaj dokumentu (wypełnić jak pole II.04)", "#III|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Seria i numer dokumentu", "#III|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Nazwisko", "#III|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Imię pierwsze", "#III|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Data urodzenia (dd/mm/rrrr)", "#III|p7", EditorFieldType.Date, false, 0, "");
			AddDataField("08. Płeć (K – Kobieta, M – Mężczyzna)", "#III|p8", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("IV. DANE EWIDENCYJNE OSOBY ZGŁASZANEJ DO UBEZPIECZEŃ");
			AddDataField("01. Imię drugie", "#IV|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Nazwisko rodowe", "#IV|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Obywatelstwo", "#IV|p3", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("V. TYTUŁ UBEZPIECZENIA");
			// Splitting the insurance title code into three children under V/p1 gives a single
			// V/p1 element with p1, p2 and p3 inside it when saved.
			AddDataField("01. Kod tytułu ubezpieczenia - kod", "#V|p1|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("01. Kod tytułu ubezpieczenia - prawo do emerytury/renty", "#V|p1|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("01. Kod tytułu ubezpieczenia - stopień niepełnosprawności", "#V|p1|p3", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("VI. DANE O OBOWIĄZKOWYCH UBEZPIECZENIACH SPOŁECZNYCH");
			// Each mark in VI is its own element next to the date in VI/p1, so only the marked
			// ones are written back.
			AddDataField("01. Data powstania obowiązku ubezpieczeń (dd/mm/rrrr)", "#VI|p1", EditorFieldType.Date, false, 0, "");
			AddDataField("02. Emerytalne (wpisać X)", "#VI|p2", EditorFieldType.Text, false, 0, "");
			AddDataField("03. Rentowe (wpisać X)", "#VI|p3", EditorFieldType.Text, false, 0, "");
			AddDataField("04. Chorobowe (wpisać X)", "#VI|p4", EditorFieldType.Text, false, 0, "");
			AddDataField("05. Wypadkowe (wpisać X)", "#VI|p5", EditorFieldType.Text, false, 0, "");

			AddSeparator("VII. DANE O OBOWIĄZKOWYM UBEZPIECZENIU ZDROWOTNYM");
			AddDataField("01. Data powstania obowiązku ubezpieczenia (dd/mm/rrrr)", "#VII|p1", EditorFieldType.Date, false, 0, "");
			AddDataField("02. Kod oddziału NFZ", "#VII|p2", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("VIII. DANE O DOBROWOLNYCH UBEZPIECZENIACH SPOŁECZNYCH (Wnoszę o objęcie ubezpieczeniami)");
			// Each voluntary mark is paired with its start date in consecutive paths: p1 with p2,
			// p3 with p4, p5 with p6.
			AddDataField("01. Emerytalnym (wpisać X)", "#VIII|p1", EditorFieldType.Text, false, 0, "");
			AddDataField("02. Od dnia (dd/mm/rrrr) - Emerytalne", "#VIII|p2", EditorFieldType.Date, false, 0, "");
			AddDataField("03. Rentowymi (wpisać X)", "#VIII|p3", EditorFieldType.Text, false, 0, "");
			AddDataField("04. Od dnia (dd/mm/rrrr) - Rentowe", "#VIII|p4", EditorFieldType.Date, false, 0, "");
			AddDataField("05. Chorobowym (wpisać X)", "#VIII|p5", EditorFieldType.Text, false, 0, "");
			AddDataField("06. Od dnia (dd/mm/rrrr) - Chorobowe", "#VIII|p6", EditorFieldType.Date, false, 0, "");

			AddSeparator("IX. DANE O DOBROWOLNYM UBEZPIECZENIU ZDROWOTNYM");
			AddDataField("01. Data rozpoczęcia ubezpieczenia (dd/mm/rrrr)", "#IX|p1", EditorFieldType.Date, false, 0, "");
			AddDataField("02. Kod oddziału NFZ", "#IX|p2", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("X. INNE DANE O OSOBIE ZGŁASZANEJ DO UBEZPIECZEŃ");
			AddDataField("01. Kod wykonywanego zawodu", "#X|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Kod pracy w szczególnych warunkach/w szczególnym charakterze", "#X|p2", EditorFieldType.VarChar, false, 0, "");
			// The work period is one VarChar, not a pair of dates, so both ends are stored
			// together in the single text of X/p3.
			AddDataField("03. Okres pracy w szczególnych warunkach/w szczególnym charakterze (od dd/mm/rrrr do dd/mm/rrrr)", "#X|p3", EditorFieldType.VarChar, false, 0, "");

			// The address blocks XI, XII and XIII reuse the same labels. Only the top-level prefix
			// keeps their values apart in the XML.
			AddSeparator("XI. ADRES ZAMELDOWANIA NA STAŁE MIEJSCE POBYTU");
			AddDataField("01. Kod pocztowy", "#XI|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Miejscowość", "#XI|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Gmina/Dzielnica", "#XI|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Ulica", "#XI|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Numer domu", "#XI|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Numer lokalu", "#XI|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Numer telefonu", "#XI|p7", EditorFieldType.VarChar, false, 0, "");
			AddDataField("08. Symbol państwa - zagraniczny kod pocztowy", "#XI|p8", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("XII. ADRES ZAMIESZKANIA (wpisać, jeśli inny niż zameldowania)");
			AddDataField("01. Kod pocztowy", "#XII|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Miejscowość", "#XII|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Gmina/Dzielnica", "#XII|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Ulica", "#XII|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Numer domu", "#XII|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Numer lokalu", "#XII|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Numer telefonu", "#XII|p7", EditorFieldType.VarChar, false, 0, "");
			AddDataField("08. Symbol państwa - zagraniczny kod pocztowy", "#XII|p8", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("XIII. ADRES DO KORESPONDENCJI (wpisać, jeśli inny niż zameldowania lub zamieszkania)");
			AddDataField("01. Kod pocztowy", "#XIII|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Miejscowość", "#XIII|p2", EditorFieldType.VarChar, false, 0, "");
			// The correspondence block has no district field, so its p3 is the street, while in XI
			// and XII p3 is the district and the street is p4.
			AddDataField("03. Ulica", "#XIII|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Numer domu", "#XIII|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Numer lokalu", "#XIII|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Skrytka pocztowa", "#XIII|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Numer telefonu", "#XIII|p7", EditorFieldType.VarChar, false, 0, "");
			AddDataField("08. Symbol państwa - zagraniczny kod pocztowy", "#XIII|p8", EditorFieldType.VarChar, false, 0, "");
			// Email exists only in the correspondence block, as its ninth entry. The other address
			// blocks stop at p8.
			AddDataField("09. Adres poczty elektronicznej", "#XIII|p9", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("XIV. OŚWIADCZENIE PŁATNIKA SKŁADEK");
			AddDataField("01. Data wypełnienia (dd/mm/rrrr)", "#XIV|p1", EditorFieldType.Date, false, 0, "");

			AddSeparator("XV. OŚWIADCZENIE OSOBY ZGŁASZANEJ/ZGŁOSZONEJ DO UBEZPIECZENIA");

			AddSeparator("XVI. ADNOTACJE ZUS");
		}
		/// <summary>
		/// Builds the ZZA layout under the section name "ZUSZZA". Its sections are numbered
		/// differently from ZUA, with the addresses under VIII to X instead of XI to XIII, so the
		/// same label maps to different paths in the two layouts.
		/// </summary>
		private void CreateZZA()
		{
			AddSection("ZUSZZA");

			AddSeparator("I. DANE ORGANIZACYJNE");
			AddDataField("01. Zgłoszenie do ubezpieczenia zdrowotnego (wpisać X)", "#I|p1", EditorFieldType.Text, false, 0, "");
			AddDataField("02. Zgłoszenie zmiany (wpisać '1') / korekty (wpisać '2') danych", "#I|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Data nadania (dd/mm/rrrr)", "#I|p3", EditorFieldType.Date, false, 0, "");

			AddSeparator("II. DANE IDENTYFIKACYJNE PŁATNIKA SKŁADEK");
			AddDataField("01. Numer NIP (wpisać bez kresek)", "#II|p1", EditorFieldType.Tax, false, 0, "");
			AddDataField("02. Numer REGON", "#II|p2", EditorFieldType.Regon, false, 0, "");
			AddDataField("03. Numer PESEL", "#II|p3", EditorFieldType.Pesel, false, 0, "");
			AddDataField("04. Rodzaj dokumentu (1 – dowód osobisty, 2 – paszport)", "#II|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Seria i numer dokumentu", "#II|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Nazwa skrócona", "#II|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Nazwisko", "#II|p7", EditorFieldType.VarChar, false, 0, "");
			AddDataField("08. Imię pierwsze", "#II|p8", EditorFieldType.VarChar, false, 0, "");
			AddDataField("09. Data urodzenia (dd/mm/rrrr)", "#II|p9", EditorFieldType.Date, false, 0, "");

			AddSeparator("III. DANE IDENTYFIKACYJNE OSOBY ZGŁASZANEJ DO UBEZPIECZENIA");
			AddDataField("01. Numer PESEL", "#III|p1", EditorFieldType.Pesel, false, 0, "");
			// As in ZUA, section III jumps from p1 to p3, so for this type no III/p2 element is
			// bound or written.
			AddDataField("03. Rodzaj dokumentu (wypełnić jak pole II.04)", "#III|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Seria i numer dokumentu", "#III|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Nazwisko", "#III|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Imię pierwsze", "#III|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Data urodzenia (dd/mm/rrrr)", "#III|p7", EditorFieldType.Date, false, 0, "");
			AddDataField("08. Płeć (K – Kobieta, M – Mężczyzna)", "#III|p8", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("IV. DANE EWIDENCYJNE OSOBY ZGŁASZANEJ DO UBEZPIECZENIA");
			AddDataField("01. Imię drugie", "#IV|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Nazwisko rodowe", "#IV|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Obywatelstwo", "#IV|p3", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("V. KOD TYTUŁU UBEZPIECZENIA I KOD WYKONYWANEGO ZAWODU");
			AddDataField("01. Kod tytułu ubezpieczenia - kod", "#V|p1|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("01. Kod tytułu ubezpieczenia - prawo do emerytury/renty", "#V|p1|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("01. Kod tytułu ubezpieczenia - stopień niepełnosprawności", "#V|p1|p3", EditorFieldType.VarChar, false, 0, "");
			// The occupation code here lives at V/p2, next to the split V/p1 code, while the ZUA
			// layout keeps it at X/p1.
			AddDataField("02. Kod wykonywanego zawodu", "#V|p2", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("VI. DANE O OBOWIĄZKOWYM UBEZPIECZENIU ZDROWOTNYM");
			AddDataField("01. Data powstania obowiązku ubezpieczenia (dd/mm/rrrr)", "#VI|p1", EditorFieldType.Date, false, 0, "");
			AddDataField("02. Kod oddziału NFZ", "#VI|p2", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("VII. DANE O DOBROWOLNYM UBEZPIECZENIU ZDROWOTNYM");
			AddDataField("01. Data rozpoczęcia ubezpieczenia (dd/mm/rrrr)", "#VII|p1", EditorFieldType.Date, false, 0, "");
			AddDataField("02. Kod oddziału NFZ", "#VII|p2", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("VIII. ADRES ZAMELDOWANIA NA STAŁE MIEJSCE POBYTU");
			AddDataField("01. Kod pocztowy", "#VIII|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Miejscowość", "#VIII|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Gmina/Dzielnica", "#VIII|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Ulica", "#VIII|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Numer domu", "#VIII|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Numer lokalu", "#VIII|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Numer telefonu", "#VIII|p7", EditorFieldType.VarChar, false, 0, "");
			AddDataField("08. Symbol państwa - zagraniczny kod pocztowy", "#VIII|p8", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("IX. ADRES ZAMIESZKANIA (wpisać, jeśli inny niż zameldowania)");
			AddDataField("01. Kod pocztowy", "#IX|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Miejscowość", "#IX|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Gmina/Dzielnica", "#IX|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Ulica", "#IX|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Numer domu", "#IX|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Numer lokalu", "#IX|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Numer telefonu", "#IX|p7", EditorFieldType.VarChar, false, 0, "");
			AddDataField("08. Symbol państwa - zagraniczny kod pocztowy", "#IX|p8", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("X. ADRES DO KORESPONDENCJI (wpisać, jeśli inny niż zameldowania lub zamieszkania)");
			AddDataField("01. Kod pocztowy", "#X|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Miejscowość", "#X|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Ulica", "#X|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Numer domu", "#X|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Numer lokalu", "#X|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Skrytka pocztowa", "#X|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Numer telefonu", "#X|p7", EditorFieldType.VarChar, false, 0, "");
			AddDataField("08. Symbol państwa - zagraniczny kod pocztowy", "#X|p8", EditorFieldType.VarChar, false, 0, "");
			AddDataField("09. Adres poczty elektronicznej", "#X|p9", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("XI. OŚWIADCZENIE PŁATNIKA SKŁADEK");
			// The payer's fill date is the only bound field in XI. XII and XIII below are headings
			// with no fields.
			AddDataField("01. Data wypełnienia (dd/mm/rrrr)", "#XI|p1", EditorFieldType.Date, false, 0, "");

			AddSeparator("XII. OŚWIADCZENIE OSOBY ZGŁASZANEJ/ZGŁOSZONEJ DO UBEZPIECZENIA");

			AddSeparator("XIII. ADNOTACJE ZUS");
		}
		/// <summary>
		/// Builds the ZWUA layout under "ZUSZWUA". Unlike ZUA and ZZA, section III here defines p2
		/// as a Tax-typed NIP field, so III/p1 through III/p7 are all bound.
		/// </summary>
		private void CreateZWUA()
		{
			AddSection("ZUSZWUA");

			AddSeparator("I. DANE ORGANIZACYJNE");
			AddDataField("01. Wyrejestrowanie z ubezpieczeń (wpisać X)", "#I|p1", EditorFieldType.Text, false, 0, "");
			AddDataField("02. Zgłoszenie korekty danych o wyrejestrowaniu z ubezpieczeń (wpisać X)", "#I|p2", EditorFieldType.Text, false, 0, "");
			AddDataField("03. Data nadania (dd/mm/rrrr)", "#I|p3", EditorFieldType.Date, false, 0, "");

			AddSeparator("II. DANE IDENTYFIKACYJNE PŁATNIKA SKŁADEK");
			AddDataField("01. Numer NIP (wpisać bez kresek)", "#II|p1", EditorFieldType.Tax, false, 0, "");
			AddDataField("02. Numer REGON", "#II|p2", EditorFieldType.Regon, false, 0, "");
			AddDataField("03. Numer PESEL", "#II|p3", EditorFieldType.Pesel, false, 0, "");
			AddDataField("04. Rodzaj dokumentu (1 – dowód osobisty, 2 – paszport)", "#II|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Seria i numer dokumentu", "#II|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Nazwa skrócona", "#II|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Nazwisko", "#II|p7", EditorFieldType.VarChar, false, 0, "");
			AddDataField("08. Imię pierwsze", "#II|p8", EditorFieldType.VarChar, false, 0, "");
			AddDataField("09. Data urodzenia (dd/mm/rrrr)", "#II|p9", EditorFieldType.Date, false, 0, "");

			AddSeparator("III. DANE IDENTYFIKACYJNE OSOBY WYREJESTROWYWANEJ Z UBEZPIECZEŃ");
			AddDataField("01. Numer PESEL", "#III|p1", EditorFieldType.Pesel, false, 0, "");
			AddDataField("02. Numer NIP (wpisać bez kresek)", "#III|p2", EditorFieldType.Tax, false, 0, "");
			AddDataField("03. Rodzaj dokumentu (wypełnić jak pole II.04)", "#III|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("04. Seria i numer dokumentu", "#III|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Nazwisko", "#III|p5", EditorFieldType.VarChar, false, 0, "");
			AddDataField("06. Imię pierwsze", "#III|p6", EditorFieldType.VarChar, false, 0, "");
			AddDataField("07. Data urodzenia (dd/mm/rrrr)", "#III|p7", EditorFieldType.Date, false, 0, "");

			AddSeparator("IV. WYREJESTROWANIE Z UBEZPIECZEŃ");
			// The insurance title code is split into three children under IV/p1, the same shape as
			// V/p1 in ZUA and ZZA, only under a different parent.
			AddDataField("01. Kod tytułu ubezpieczenia - kod", "#IV|p1|p1", EditorFieldType.VarChar, false, 0, "");
			AddDataField("01. Kod tytułu ubezpieczenia - prawo do emerytury/renty", "#IV|p1|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("01. Kod tytułu ubezpieczenia - stopień niepełnosprawności", "#IV|p1|p3", EditorFieldType.VarChar, false, 0, "");
			AddDataField("02. Wyrejestrowanie z ubezpieczeń od dnia (dd/mm/rrrr)", "#IV|p2", EditorFieldType.Date, false, 0, "");
			AddDataField("03. Kod przyczyny wyrejestrowania", "#IV|p3", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("V. ROZWIĄZANIE/WYGAŚNIĘCIE STOSUNKU PRACY/STOSUNKU SŁUŻBOWEGO");
			AddDataField("01. Data (dd/mm/rrrr)", "#V|p1", EditorFieldType.Date, false, 0, "");
			AddDataField("02. Kod wygaśnięcia/kod trybu rozwiązania stosunku pracy/stosunku służbowego", "#V|p2", EditorFieldType.VarChar, false, 0, "");
			AddDataField("03. Kod podstawy prawnej rozwiązania/wygaśnięcia stosunku pracy/stosunku służbowego", "#V|p3", EditorFieldType.VarChar, false, 0, "");
			// The free-text legal basis at V/p4 is a separate field. Nothing in this class links
			// it to the code held in V/p3.
			AddDataField("04. Podstawa prawna rozwiązania/wygaśnięcia stosunku pracy/stosunku służbowego (jeśli w polu 03 podano kod 550)", "#V|p4", EditorFieldType.VarChar, false, 0, "");
			AddDataField("05. Strona z inicjatywy, której nastąpiło rozwiązanie stosunku pracy (1 – Pracownik, 2 – Pracodawca)", "#V|p5", EditorFieldType.VarChar, false, 0, "");

			AddSeparator("VI. OŚWIADCZENIE PŁATNIKA SKŁADEK");
			AddDataField("01. Data wypełnienia (dd/mm/rrrr)", "#VI|p1", EditorFieldType.Date, false, 0, "");

			AddSeparator("VII. OŚWIADCZENIE OSOBY WYREJESTROWYWANEJ Z UBEZPIECZEŃ");

			AddSeparator("VIII. ADNOTACJE ZUS");
		}
		public override void Create()
		{
			// The codes map to layouts as follows: 1 DRA, 2 RCA, 7 RCA laid out under the section
			// name "RZA", 3 RSA, 4 ZUA, 5 ZZA, 6 ZWUA. Any other code adds no fields, and the
			// binding that follows then has nothing to fill.
			switch (rodzajDokumentuZUS)
			{
				// Each case only adds fields. None of them reads the content, which is left to the
				// single BindingXML call after the switch.
				case 1:
					CreateDRA();
					break;
				case 2:
					CreateRCA();
					break;
				// Code 7 reuses the RCA builder with only the section name changed, so its XML
				// elements are identical to those for code 2.
				case 7:
					CreateRCA("RZA");
					break;
				case 3:
					CreateRSA();
					break;
				case 4:
					CreateZUA();
					break;
				case 5:
					CreateZZA();
					break;
				case 6:
					CreateZWUA();
					break;
			}

			// Binding has to run after the fields are created, because it only iterates over the
			// Fields that already exist.
			BindingXML(xml);
		}

		/// <summary>
		/// This sets field values from the content. Only fields whose column name starts with '#'
		/// are bound, and a blank in the XML keeps the field's current value.
		/// </summary>
		public override void BindingXML(string content)
		{
			// Fields is walked in the order the Create builders added them. Entries without a '#'
			// column name are passed over and keep their values.
			foreach (EditorField F in Fields)
			{
				// The IsNullOrEmpty test runs first, so ColumnName[0] is never read on an empty
				// name.
				if (!string.IsNullOrEmpty(F.ColumnName) && F.ColumnName[0] == '#')
				{
					// The leading '#' is dropped and the rest is split on '|', so "#B|p1|p2"
					// becomes the path ["B", "p1", "p2"]. The field holds the text of element p2
					// under p1 under B.
					var value = XMLValue(content, F.ColumnName.Substring(1).Split('|'));
					// An empty or missing value leaves the field's default in place instead of
					// overwriting it with an empty string. A blank element in the XML therefore
					// never clears a field.
					if (!string.IsNullOrEmpty(value))
					{
						// The field receives the element text as a string, whatever its editor
						// type. For example, "<B><p4> 4500.00 </p4></B>" gives the field bound to
						// B/p4 the text "4500.00", trimmed by the structured lookup.
						F.Value = value;
					}
				}
			}
		}

		/// <summary>
		/// Returns the text at the path, or an empty string. The caller cannot tell a missing
		/// element from an empty one.
		/// </summary>
		private string XMLValue(string content, string[] path)
		{
			// Structured parsing is tried first. The tag-scanning fallback below runs only when
			// that yields nothing, whether because the element is absent, empty, or the content is
			// not well-formed.
			var documentValue = XMLValueByDocument(content, path);
			// In well-formed content an empty element also falls past this check into the tag
			// scan, which gets a second try at the same path.
			if (!string.IsNullOrEmpty(documentValue))
			{
				return documentValue;
			}

			// The fallback narrows the string one tag at a time, passing each level's result to
			// the next lookup. Any empty step ends the search with "", so a missing ancestor and
			// an empty leaf look the same to the caller.
			string parseXML = content;
			for (int nInd = 0; nInd < path.Length; nInd++)
			{
				parseXML = Galnevex.Library.Utils.GetXMLTag(parseXML, path[nInd], true);
				if (string.IsNullOrEmpty(parseXML))
				{
					return "";
				}
			}
			// The fallback result is returned as the helper produced it, without the Trim that
			// XMLValueByDocument applies, so surrounding whitespace can survive on this route.
			return parseXML;
		}

		/// <summary>
		/// Parses the content as XML and follows the path one element level at a time, starting
		/// from the top-level elements.
		/// </summary>
		private string XMLValueByDocument(string content, string[] path)
		{
			// Empty content or an empty path returns "" before any parsing is attempted.
			if (string.IsNullOrEmpty(content) || path == null || path.Length == 0)
			{
				return "";
			}

			try
			{
				// The fragment is wrapped in a synthetic ROOT element so that content with several
				// top-level elements, or none, still parses as one document. A fragment that is
				// not well-formed throws, and the catch below turns that into an empty result.
				var current = XElement.Parse("<ROOT>" + content + "</ROOT>", LoadOptions.PreserveWhitespace);
				// The first name is matched against the top-level elements of the content, which
				// are ROOT's children. For ["II", "p3"] the walk goes ROOT, then II, then p3
				// inside that II.
				foreach (var name in path)
				{
					// Matching is on the local name only, so a namespace prefix on an element does
					// not stop the lookup. Only the first sibling with that name is followed, and
					// later duplicates are ignored.
					current = current.Elements().FirstOrDefault(element => element.Name.LocalName == name);
					if (current == null)
					{
						// A missing element at any depth ends the walk, so p3 is never looked for
						// under a later II when the first II lacks it.
						return "";
					}
				}

				// Value concatenates all descendant text. When a path stops at an element that has
				// children, the text of the whole subtree comes back rather than a single leaf.
				return current.Value.Trim();
			}
			catch
			{
				// Any exception, parse errors included, becomes an empty result, which sends
				// XMLValue on to its tag-scanning fallback.
				return "";
			}
		}

		/// <summary>
		/// Zero still counts as a value: a decimal 0 gives "0" from ToString, so a zero amount is
		/// written to the XML rather than dropped.
		/// </summary>
		private bool HasXMLValue(object value)
		{
			// A value counts as present only when it is non-null, not DBNull, and its ToString is
			// non-empty. Fields left blank in the editor are therefore never written out.
			return value != null && value != DBNull.Value && !string.IsNullOrEmpty(value.ToString());
		}

		/// <summary>
		/// This is a mutable tree used to rebuild nested XML from the flat '|' paths. Children keep
		/// their insertion order, so the output follows the order in which the fields were added.
		/// </summary>
		private class XMLNode
		{
			/// <summary>
			/// Element name for this node. Only the unnamed root built in BuildXMLFromFields leaves
			/// it null, and that root is never written.
			/// </summary>
			public string Name { get; set; }
			/// <summary>
			/// A leaf's value as taken from the field. It is kept as an object and handed to the
			/// builder without conversion here.
			/// </summary>
			public object Value { get; set; }
			public List<XMLNode> Children { get; } = new List<XMLNode>();

			/// <summary>
			/// This returns the existing child with the given name or appends a new one. Fields
			/// that share a prefix, such as "#B|p1|p1" and "#B|p1|p2", end up under a single B/p1
			/// node instead of repeated elements.
			/// </summary>
			public XMLNode Child(string name)
			{
				// A linear scan with the ordinal, case-sensitive comparison of string ==, so "p1"
				// and "P1" would become separate children.
				foreach (var child in Children)
				{
					if (child.Name == name)
					{
						return child;
					}
				}

				// A new child goes to the end of the list, so the first field that uses a prefix
				// fixes that element's position in the output.
				var result = new XMLNode { Name = name };
				Children.Add(result);
				return result;
			}
		}

		/// <summary>
		/// A node has content if it holds a value itself or any descendant does. This check is what
		/// keeps empty section elements out of the output.
		/// </summary>
		private bool HasXMLContent(XMLNode node)
		{
			// Returns as soon as one value is found, searching depth-first. WriteXMLNode calls
			// this at every level, so a subtree is scanned again for each ancestor on the way
			// down.
			if (HasXMLValue(node.Value))
			{
				return true;
			}

			foreach (var child in node.Children)
			{
				if (HasXMLContent(child))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Places one field's value in the tree at the position named by its column path, creating
		/// the nodes on the way.
		/// </summary>
		private void AddXMLField(XMLNode root, string columnName, object value)
		{
			// Empty values are skipped before any node is created. This way a blank field does not
			// leave an empty branch in the tree.
			if (!HasXMLValue(value))
			{
				return;
			}

			var current = root;
			// The path is split the same way as in BindingXML, so values are written back at the
			// location they were read from. A column name that does not start with '#' would lose
			// its first character here, so callers filter on '#' first.
			foreach (var leaf in columnName.Substring(1).Split('|'))
			{
				// For "#IV|p1|p2" the walk goes root, IV, p1, p2, creating any node not yet
				// present, and the value then lands on p2.
				current = current.Child(leaf);
			}

			// If two fields map to the same path, the later one overwrites the earlier. A node
			// that gets both a value and children is written as an element containing its
			// children, and its own value is not written.
			current.Value = value;
		}

		private void WriteXMLNode(XMLBuilder xml, XMLNode node)
		{
			// Subtrees with nothing to write are dropped entirely, so the output contains no empty
			// section or group elements.
			if (!HasXMLContent(node))
			{
				return;
			}

			// Leaves are written as value elements, and inner nodes are written as
			// open/children/close. A node with children never emits its own Value.
			if (node.Children.Count == 0)
			{
				// A leaf is handed to the builder with its object value. The trailing arguments
				// are passed empty, as in the Open call below.
				xml.Add(node.Name, node.Value, false, "", "", "", "", "", "", "", "");
				return;
			}
			// Open and the matching Close use the same node name and bracket the recursive calls,
			// so each inner node's children are nested inside it.
			xml.Open(node.Name, "", "", "", "", "", "", "", "");
			foreach (var child in node.Children)
			{
				WriteXMLNode(xml, child);
			}
			xml.Close(node.Name);
		}

		private string BuildXMLFromFields()
		{
			// The root node is unnamed and is never written. Only its children, the top-level
			// sections, are emitted, so the result is a fragment without a single enclosing
			// element.
			var root = new XMLNode();
			// Fields are taken in their Create order, so sections and their children come out in
			// that order, not in the order of the original XML.
			foreach (EditorField F in Fields)
			{
				// Only '#'-prefixed fields are XML-bound. Other fields are left out of the
				// generated XML.
				if (!string.IsNullOrEmpty(F.ColumnName) && F.ColumnName[0] == '#')
				{
					// F.Value is passed as is. AddXMLField decides whether it is blank.
					AddXMLField(root, F.ColumnName, F.Value);
				}
			}

			var rootBuilder = new XMLBuilder();
			// The header is switched off so the output stays a bare fragment, matching what
			// XMLValueByDocument expects when it wraps the content in a ROOT element on reload.
			rootBuilder.IsHeader = false;
			// Writing starts at the top-level sections, so the unnamed root itself is never opened
			// or closed.
			foreach (var child in root.Children)
			{
				WriteXMLNode(rootBuilder, child);
			}

			// The builder's text is the whole result. Nothing from the stored xml field is merged
			// into it.
			return rootBuilder.ToString();
		}

		/// <summary>
		/// This rebuilds the document from the current field values, not from the original XML.
		/// Elements that no field maps to are not carried over.
		/// </summary>
		public string XML
		{
			// The fragment is rebuilt from the fields on every read, with no caching, so each
			// access reflects the values at that moment.
			get
			{
				// A document type of 0 matches none of the sections in Create and has no bound
				// fields. It returns the output of an empty builder with no header.
				if (rodzajDokumentuZUS != 0L)
				{
					return BuildXMLFromFields();
				}

				// This local variable hides the xml field, so the stored content is not what gets
				// returned here.
				var xml = new XMLBuilder();
				xml.IsHeader = false;
				return xml.ToString();
			}
		}
	}
}
