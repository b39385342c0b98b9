/*
 * Prints an employment certificate for the contract identified by Id. CreateParameters and
 * CreatePrint each reload the certificate data through DaneSwiadectwaPracy.DlaUmowy and stop when
 * it is null or when UmowaTrwa is true. After those checks, CreatePrint builds four tables and
 * hands them to PrintManager between BeginDocument and EndDocument: a company header, the numbered
 * body, the closing notice and the signature block. Almost every printed value comes from
 * ZwrocElement, which reads a tag from dane.Xml and falls back to dane.WartoscDomyslna. Drukuj
 * lays out each label, value and caption group as a small nested table. PobierzDane separately
 * queries UMOWA rows for an employee into the umowa and pierwotna fields.
 */
using System;
using System.Data;
using System.Drawing;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
	public class WydrukSwiadectwoPracy : PrintModule
	{
		/// <summary>
		/// Last row visited by the loop in PobierzDane: either the first row whose
		/// ID_UMOWA_ANEKSOWANA reads as 0, or the final row when none does; PobierzDane does not
		/// reset it.
		/// </summary>
		private DataRow pierwotna = null;
		/// <summary>
		/// First row returned by the PobierzDane query, which is the one with the latest
		/// DATA_UMOWY; it stays null when the query returns no rows.
		/// </summary>
		private DataRow umowa;
		/// <summary>
		/// Certificate data shared by CreateParameters, CreatePrint and ZwrocElement; it is
		/// reloaded at the start of both entry points, and ZwrocElement loads it only if it is
		/// still null.
		/// </summary>
		private DaneSwiadectwaPracy dane = null;

		public WydrukSwiadectwoPracy(PrintManager printManager, System.Collections.ObjectModel.Collection<DataRow> dataRows) : base(printManager, dataRows)
		{
		}
				
		/// <summary>
		/// SaveParameters is set only when the data loads and the contract is not ongoing; each
		/// Abort is followed by return, so SaveParameters keeps its previous value in both failure
		/// cases.
		/// </summary>
		protected override void CreateParameters()
		{
			dane = DaneSwiadectwaPracy.DlaUmowy(Id);
			if (dane == null)
			{
				Abort("Nie można odczytać danych umowy do świadectwa pracy.");
				return;
			}
			if (dane.UmowaTrwa)
			{
				Abort("Nie można wydrukować świadectwa pracy dla trwającej umowy.");
				return;
			}
			SaveParameters = true;
		}
		
		/// <summary>
		/// The WHERE clause filters by employee, and ORDER BY U.DATA_UMOWY DESC with TOP 1 puts the
		/// newest contract first.
		/// </summary>
		private void PobierzDane(long idPracownik)
		{
			System.Text.StringBuilder sql = new System.Text.StringBuilder();
			// Reset so that an empty result leaves umowa null instead of keeping a row from an
			// earlier call.
			umowa = null;
			sql.Append("SELECT");																		//	USTAWIENIE DANYCH UMÓW
			sql.Append("\r\nTOP 1");
			sql.Append("\r\nU.*,");
			// The & operator joins the two columns as text, for example ETAT 1 and ETAT_PRZEZ 2
			// give "1 / 2"; the next line does the same for the full-time hours and minutes with
			// ":".
			sql.Append("\r\nU.ETAT & ' / ' & U.ETAT_PRZEZ AS ETATOZN,");
			sql.Append("\r\nU.PELEN_ETAT & ':' & U.PELEN_ETAT_MIN AS PELEN_ETATOZN,");
			sql.Append("\r\nD.NAZWA AS DZIAL,");
			sql.Append("\r\nS.NAZWA AS STANOWISKO,");
			sql.Append("\r\nZ.NAZWA AS ZWOLNIENIE,");
			sql.Append("\r\nT.NAZWA AS ZATRUDNIENIE,");
			// Adds an ANEKSOWANA column that is always an empty string, so every row carries that
			// column name.
			sql.Append("\r\n'' AS ANEKSOWANA");
			sql.Append("\r\nFROM");
			sql.Append("\r\n((((UMOWA U");
			sql.Append("\r\nLEFT OUTER JOIN DZIAL D ON D.ID_DZIAL = U.ID_DZIAL)");
			sql.Append("\r\nLEFT OUTER JOIN STANOWISKO S ON S.ID_STANOWISKO = U.ID_STANOWISKO)");
			sql.Append("\r\nLEFT OUTER JOIN ZWOLNIENIE Z ON Z.ID_ZWOLNIENIE = U.ID_ZWOLNIENIE)");
			sql.Append("\r\nLEFT OUTER JOIN ZATRUDNIENIE T ON T.ID_ZATRUDNIENIE = U.ID_ZATRUDNIENIE)");
			sql.Append("\r\nWHERE");
			// The id is a long, so its ToString is digits with at most a leading minus sign.
			sql.Append("\r\nID_PRACOWNIK = " + idPracownik.ToString());
			sql.Append("\r\nORDER BY");
			sql.Append("\r\nU.DATA_UMOWY DESC");

			DataTable d = DataBase.Select(sql.ToString());
			// umowa takes the first row and keeps it; pierwotna moves to each row in turn until
			// the break below.
			foreach (DataRow r in d.Rows)
			{
				if (umowa == null)
				{
					umowa = r;
				}
				pierwotna = r;
				// Utils.ToLong turns the column into a number, so a missing link reads as 0 and
				// ends the walk.
				if (Utils.ToLong(pierwotna["ID_UMOWA_ANEKSOWANA"]) == 0)
				{
					break;
				}
			}
		}
		/// <summary>
		/// Adds one nested two-row table to elementy. The first row holds the label, a 0.5 spacer
		/// and the bold value. The second row holds an empty cell, the same spacer and the caption
		/// in size 6 below the value. With margines 3, both rows start with a blank cell of width
		/// 3. With margines 0, that cell is left out of both rows, so the columns still line up.
		/// szeokoscWartosci 0 passes the default width through to PrintFunctions.Text.
		/// </summary>
		private void Drukuj(PrintTable elementy, string etykieta, string wartosc, string podpis = "", int margines = 0, int szeokoscWartosci = 0)
		{
			PrintTable t = PrintFunctions.Cross();
			t.NewRow();
			if (margines > 0)
			{
				t.Add(PrintFunctions.Text("", margines, 0, StringAlignment.Near, true));
			}
			t.Add(PrintFunctions.Text(etykieta, 0, 0, StringAlignment.Near, false));
			t.Add(PrintFunctions.Text("", 0.5f, 0, StringAlignment.Near, true));
			t.Add(PrintFunctions.Text(wartosc, szeokoscWartosci, 0, StringAlignment.Near, true, FontStyle.Bold));
			t.NewRow();
			if (margines > 0)
			{
				t.Add(PrintFunctions.Text("", margines, 0, StringAlignment.Near, true));
			}
			// Empty cell under the label, so the caption lands under the value column rather than
			// under the label.
			t.Add(PrintFunctions.Space());
			t.Add(PrintFunctions.Text("", 0.5f, 0, StringAlignment.Near, true));
			t.Add(PrintFunctions.Text(podpis, 0, 0, StringAlignment.Near, false, FontStyle.Regular, 6));
			t.Close();
			elementy.NewRow();
			elementy.Add(t);
		}
		/// <summary>
		/// Returns "" when the data cannot be loaded. A tag that is missing, empty or
		/// whitespace-only in dane.Xml is replaced by dane.WartoscDomyslna for the same field name.
		/// Each call reads the XML again, so a field asked for twice (SAD_PRACY,
		/// URLOP_BEZPLATNY_LISTA) is looked up twice.
		/// </summary>
		private string ZwrocElement(string pole)
		{
			if (dane == null)
			{
				dane = DaneSwiadectwaPracy.DlaUmowy(Id);
			}
			if (dane == null)
			{
				return "";
			}
			var wartosc = Utils.GetXMLTag(dane.Xml, pole, true);
			if (!string.IsNullOrWhiteSpace(wartosc))
			{
				return wartosc;
			}
			return dane.WartoscDomyslna(pole);
		}

		/// <summary>
		/// Runs the same checks as CreateParameters but reports them with Controller.Warning. Both
		/// returns come before BeginDocument, so nothing is started when the data is missing or the
		/// contract is ongoing.
		/// </summary>
		public override void CreatePrint()
		{
			dane = DaneSwiadectwaPracy.DlaUmowy(Id);
			if (dane == null)
			{
				Controller.Warning("Nie można odczytać danych umowy do świadectwa pracy.");
				return;
			}

			if (dane.UmowaTrwa)
			{
				Controller.Warning("Nie można wydrukować świadectwa pracy dla trwającej umowy.");
				return;
			}

			// In multi-database mode the title also carries the company name from settings;
			// otherwise it is only the prefix and the NAZWISKO field.
			if (License.IsMultiDataBase)
			{
				Title = "Świadectwo pracy - " + ZwrocElement("NAZWISKO") + " - " + Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
			}
			else
			{
				Title = "Świadectwo pracy - " + ZwrocElement("NAZWISKO");
			}
			// Must come before any PrintManager.Add; the matching EndDocument is the last call in
			// this method.
			base.BeginDocument();
			
			// Header of five rows in two 50-wide columns. The left column carries the company
			// name, address, postcode and town, NIP and REGON from the DaneFirmy settings. The
			// right column holds the place and date on the first row only and is empty below it.
			PrintTable cross = PrintFunctions.Cross();			//	CROSS TYPU DWIE KOLUMNY
			cross.NewRow();																												//	WIERSZ NAGŁÓWKA
			cross.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim(), 50, 0, StringAlignment.Near, true, FontStyle.Bold));
			cross.Add(PrintFunctions.Text(ZwrocElement("MIEJSCOWOSC") + " dnia " + ZwrocElement("DATA"), 50, 0, StringAlignment.Far, true));
			cross.NewRow();																												//	WIERSZ NAGŁÓWKA
			cross.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Adres", ""), 50, 0, StringAlignment.Near, true, FontStyle.Bold));
			cross.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Near, true));
			cross.NewRow();																												//	WIERSZ NAGŁÓWKA
			cross.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50, 0, StringAlignment.Near, true, FontStyle.Bold));
			cross.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Near, true));
			cross.NewRow();																												//	WIERSZ NAGŁÓWKA
			cross.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP", ""), 50, StringAlignment.Near, 8, false));
			cross.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Near, true));
			cross.NewRow();                                              //	WIERSZ NAGŁÓWKA
			cross.Add(PrintFunctions.DoubleText("REGON", Settings.ReadString("DaneFirmy", "REGON", ""), 50, StringAlignment.Near, 8, false));
			cross.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Near, true));
			cross.Close();
			
			// Body of the certificate. Each section begins with a Drukuj call whose label names
			// the section, and sections are separated by a Drukuj call whose label is "\r\n" with
			// empty value and caption, which prints as a blank gap.
			PrintTable cross1 = PrintFunctions.Cross();
			Drukuj(cross1, "1. Stwierdza się, że", ZwrocElement("NAZWISKO"), "nazwisko i imię pracownika");         //	1.(SEKCJA)  DANE PRACOWNIKA
			Drukuj(cross1, "Urodzony", ZwrocElement("DATA_URODZENIA"), "data urodzenia", 3);
			Drukuj(cross1, "był zatrudniony", ZwrocElement("FIRMA"), "pracodawca", 3);				//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "w okresie od", ZwrocElement("OKRES"), "", 3);
			// ETAT is comma-separated and is printed one entry per line, for example "1/1,1/2"
			// becomes "1/1\r\n1/2". TrimEnd drops the trailing line break, and an empty ETAT
			// yields an empty value.
			string etaty = "";
			foreach (string etat in ZwrocElement("ETAT").Split(','))
			{
				etaty += etat + "\r\n";
			}
			etaty = etaty.TrimEnd();
			Drukuj(cross1, "w wymiarze", etaty, "wymiar czasu pracy", 3);
			Drukuj(cross1, "\r\n", "", "");
			// A single space as the value gives the section heading a value cell, unlike heading
			// calls that pass an empty value.
			Drukuj(cross1, "2. W okresie zatrudnienia wykonywał pracę tymczasową na rzecz:", " ", "");
			Drukuj(cross1, "", ZwrocElement("UZYTKOWNIK1"), "pracodawca użytkownik", 3);                                       //	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "w okresie od ", ZwrocElement("UZYTKOWNIK1_OKRES_OD"), "", 3);                                       //	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "w okresie do ", ZwrocElement("UZYTKOWNIK1_OKRES_DO"), "", 3);                                       //	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "", ZwrocElement("UZYTKOWNIK2"), "pracodawca użytkownik", 3);                                        //	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "w okresie od ", ZwrocElement("UZYTKOWNIK2_OKRES_OD"), "", 3);									//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "w okresie do ", ZwrocElement("UZYTKOWNIK2_OKRES_DO"), "", 3);									//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "\r\n", "", "");
			Drukuj(cross1, "3. W okresie zatrudnienia wykonywał pracę", " ", "");					//	3. (SEKCJA) RODZAJE WYKONYWANYCH PRAC
			Drukuj(cross1, "", ZwrocElement("RODZAJ"), "rodzaj wykonywanej pracy lub zajmowane stanowiska, lub pełnione funkcje", 3);	//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "\r\n", "", "");
			// Called with two arguments, so the caption is empty and there is no margin.
			Drukuj(cross1, "4. Stosunek pracy ustał w wyniku", "");									//	4. (SEKCJA) PRZYCZYNY USTANIA STOSUNKU
			// The value cell is 75 wide here instead of the default; the later calls passing 80
			// widen it the same way.
			Drukuj(cross1, "a) rozwiązania", ZwrocElement("ZWOLNIENIE_ROZWIAZANIE"), "tryb i podstawa prawna rozwiązania stosunku pracy", 3, 75);	//	margines		SZEROKOŚĆ
			Drukuj(cross1, "b) wygaśnięcia", ZwrocElement("ZWOLNIENIE_WYGASNIECIE"), "podstawa prawna wygaśnięcia stosunku pracy", 3);	//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "\r\n", "", "");
			Drukuj(cross1, "5. Został zastosowany skrócony okres wypowiedzenia umowy o pracę na podstawie art. 36 (1) § 1 Kodeksu pracy", " ", "");
			Drukuj(cross1, " ", ZwrocElement("SKROCONY_OKRES"), "okres, o który został skrócony okres wypowiedzenia, uprawniający do odszkodowania", 3, 75);															//	margines		SZEROKOŚĆ
			Drukuj(cross1, "\r\n", "", "");
			Drukuj(cross1, "6. W okresie zatrudnienia pracownik:", " ", "");						//	6. (SEKCJA) INFORMACJE DODATKOWE
			Drukuj(cross1, "1) wykorzystał zwolnienie od pracy przewidziane w art. 148(1) § 1 Kodeksu pracy:", ZwrocElement("ZWOLNIENIE148"), "liczba dni lub godzin zwolnienia wykorzystanego w roku kalendarzowym,\r\nw którym ustał stosunek pracy", 3);	//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "2) wykorzystał urlop wypoczynkowy w wymiarze", ZwrocElement("URLOP_WYPOCZYNKOWY"), "urlop wypoczynkowy wykorzystany w roku kalendarzowym, w którym ustał stosunek pracy", 3);	//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "w tym", ZwrocElement("URLOP_WYPOCZYNKOWY_167"), "urlop wypoczynkowy wykorzystany na podstawie art. 167(2) Kodeksu pracy w roku kalendarzowym, w którym ustał stosunek pracy", 3);	//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "3) wykorzystał urlop opiekuńczy w wymiarze:", ZwrocElement("URLOP_OPIEKUNCZY"), "liczba dni urlopu wykorzystanego w roku kalendarzowym, w którym ustał stosunek pracy", 3);	//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "4) korzystał z urlopu bezpłatnego", ZwrocElement("URLOP_BEZPLATNY"), "okres trwania urlopu bezpłatnego i podstawa prawna jego udzielenia", 3);	//	margines		SZEROKOŚĆ DOMYŚLNA
			// The row for the unpaid-leave list is added only when that field is non-empty; all
			// other body rows print even when their value is empty.
			if (ZwrocElement("URLOP_BEZPLATNY_LISTA") != "")
			{
				Drukuj(cross1, "w okresach", ZwrocElement("URLOP_BEZPLATNY_LISTA"), "", 3);
			}
			// Heading rows with empty value and caption but with the 3 margin, so they stay
			// indented with the rows below them.
			Drukuj(cross1, "5) wykorzystał urlop ojcowski", "", "", 3);												//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "w wymiarze", ZwrocElement("URLOP_OJCOWSKI_WYMIAR"), "", 3);
			Drukuj(cross1, "w częściach", ZwrocElement("URLOP_OJCOWSKI_CZESCI"), "", 3);
			Drukuj(cross1, "6) wykorzystał urlop rodzicielski", "", "", 3);											//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "w wymiarze", ZwrocElement("URLOP_RODZICIELSKI_WYMIAR"), "", 3);
			Drukuj(cross1, "w częściach", ZwrocElement("URLOP_RODZICIELSKI_CZESCI"), "", 3);
			Drukuj(cross1, "7) wykorzystał urlop wychowawczy udzielony na podstawie", ZwrocElement("URLOP_WYCHOWAWCZY_PODSTAWA"), "podstawa prawna udzielenia urlopu", 3);	//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "w wymiarze", ZwrocElement("URLOP_WYCHOWAWCZY_WYMIAR"), "", 3);							//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "w okresie (okresach)", ZwrocElement("URLOP_WYCHOWAWCZY_OKRESY"), "", 3);	//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "w częściach", ZwrocElement("URLOP_WYCHOWAWCZY_CZESCI"), "", 3);							//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "8) korzystał z ochrony stosunku pracy, o której mowa w art. 186(8) § 1 pkt 2 Kodeksu pracy, w okresie (okresach)", ZwrocElement("KORZYSTAL_Z_OCHRONY"), "", 3);		//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "9) wykorzystał zwolnienie od pracy przewidziane w art. 188 Kodeksu Pracy", ZwrocElement("ZWOLNIENIE_188"), "liczba dni lub godzin zwolnienia wykorzystanego w roku kalendarzowym,\r\nw którym ustał stosunek pracy", 3);		//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "10) wykonywał pracę zdalną przewidzianą w art. 67(33) § 1 Kodeksu pracy:", ZwrocElement("PRACA_ZADALNA"), "liczba dni wykonywania pracy zdalnej w roku kalendarzowym,\r\nw którym ustał stosunek pracy", 3);		//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "11) był niezdolny do pracy przez okres", ZwrocElement("CHOROBOWE"), "liczba dni, za które pracownik otrzymał wynagrodzenie, zgodnie z art. 92 Kodeksu pracy,\r\nw roku kalendarzowym, w którym ustał stosunek pracy", 3);	//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "12) ", ZwrocElement("BRAK_PRAWA_2003"), "dni, za które pracownik nie zachował prawa do wynagrodzenia, przypadające w okresie od dnia 1 stycznia 2003 r. do dnia 31 grudnia 2003r.,\r\nzgodnie z art. 92 § 1(1) Kodeksu Pracy obowiązujące w tym okresie", 3);		//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "13) odbył służbę wojskową w okresie", ZwrocElement("SLUZBA_WOJSKOWA"), "okres odbywania czynnej służby wojskowej lub jej form zastępcznych", 3);				//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "14) wykonywał pracę w szczególnych warunkach lub w szczególnym charakterze", ZwrocElement("SZCZEGOLNE_WARUNKI"), "okresy wykonywania pracy oraz jej rodzaj i zajmowane stanowiska", 3);	//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "15) wykorzystał dodatkowy urlop albo inne uprawnienia lub świadczenia przewidziane przepisami prawa pracy", ZwrocElement("DODATKOWY_URLOP"), "", 3);					//	margines		SZEROKOŚĆ DOMYŚLNA
			Drukuj(cross1, "16) ", ZwrocElement("OKRESY_NIESKLADKOWE"), "okresy nieskładkowe, przypadające w okresie zatrudnienia wskazanym w ust. 1, uwzględniane przy ustalaniu prawa do emerytury lub renty", 3, 80);
			Drukuj(cross1, "\r\n", "", "");
			string r7P = "7. Informacja o zajęciu wynagrodzenia";
			Drukuj(cross1, r7P, "", "");
			Drukuj(cross1, " ", ZwrocElement("KOMORNIK_NUMER_SPRAWY"), "oznaczenie komornika i numer sprawy egzekucyjnej", 3, 80);																														//	margines		SZEROKOŚĆ
			Drukuj(cross1, " ", ZwrocElement("KOMORNIK_KWOTY"), "wysokość potrąconych kwot", 3, 80);																														//	margines		SZEROKOŚĆ
			Drukuj(cross1, "\r\n", "", "");
			// Section heading with no margin but a value width of 80, matching the width of the
			// value row that follows.
			Drukuj(cross1, "8. Informacje uzupełniające", "", "", 0, 80);																																		//	WIERSZ NAGŁÓWKA
			Drukuj(cross1, " ", ZwrocElement("INFORMACJE_UZUPELNIAJACE"), "", 3, 80);																														//	margines		SZEROKOŚĆ
			cross1.Close();
			// When SAD_PRACY is set, " w " plus its value is spliced into the notice before the
			// closing sentence; when it is empty, nothing is inserted.
			string sadPracy = "";
			PrintTable cross2 = PrintFunctions.Cross();
			cross2.NewRow();
			if (ZwrocElement("SAD_PRACY") != "")
			{
				sadPracy = " w " + ZwrocElement("SAD_PRACY");
			}
			// One 100-wide cell carrying the whole notice, with three line breaks before and after
			// it to separate it from the body and the signature block.
			cross2.Add(PrintFunctions.Text("\r\n\r\n\r\nPOUCZENIE: Pracownik może w ciągu 14 dni od otrzymania świadectwa pracy wystąpić z wnioskiem do pracodawcy o sprostowanie świadectwa pracy. W razie nieuwzględnienia wniosku pracownikowi przysługuje, w ciągu 14 dni od zawiadomienia o odmowie sprostowania świadectwa pracy, prawo wystąpienia z żądaniem jego sprostowania do sądu pracy. W przypadku niezawiadomienia przez pracodawcę o odmowie sprostowania świadectwa pracy, żądanie sprostowania świadectwa pracy wnosi się do sądu pracy " + sadPracy + ". (Podstawa prawna - art. 97 § 2 (1) Kodeksu Pracy)\r\n\r\n\r\n"
, 100, 0, StringAlignment.Near, true));
			cross2.Close();	
			// Signature block: an empty left cell pushes the dotted line and its size-6 caption
			// into the right 50-wide column.
			PrintTable cross3 = PrintFunctions.Cross();
			cross3.NewRow();																														//	WIERSZ PODPISÓW
			cross3.Add(PrintFunctions.Space());
			cross3.Add(PrintFunctions.Text("......................................................................................", 50, 0, StringAlignment.Center, false));
			cross3.NewRow();																														//	WIERSZ PODPISÓW
			cross3.Add(PrintFunctions.Space());																																	//	WSTAWIANIE PUSTEJ KOMÓRKI DO TABELI
			cross3.Add(PrintFunctions.Text("podpis pracodawcy lub osoby reprezentującej\r\npracodawcę albo osoby upoważnionej do\r\nskładania oświadczeń w imieniu pracodawcy", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 6));
			cross3.Close();
			// The order of these Add calls is the order on the page: header, two spaces, the
			// centred bold size-12 title, two spaces, body, notice, signatures. All four tables
			// are closed before they are added.
			PrintManager.Add(cross);
			PrintManager.Add(PrintFunctions.Space());
			PrintManager.Add(PrintFunctions.Space());
			PrintManager.Add(PrintFunctions.Text("ŚWIADECTWO PRACY", 100, 0, StringAlignment.Center, false, FontStyle.Bold, 12));			//	TEKST ŚRODKOWANY
			PrintManager.Add(PrintFunctions.Space());																						//	WSTAWIANIE PUSTEJ KOMÓRKI DO TABELI
			PrintManager.Add(PrintFunctions.Space());
			PrintManager.Add(cross1);																										//	DODANIE DO LISTY WYDRUKU
			PrintManager.Add(cross2);
			PrintManager.Add(cross3);
			base.EndDocument();
		}
	}
}
