/*
 * Sets up a list over the SprzedazWiersz table for a JPK_V7x_3 editor. Create declares the table,
 * the sort column, the captioned and typed columns, a sum in zł and a two-entry option menu, with
 * base.Create() called between them. After every insert, update or delete, Przenumeruj re-sorts
 * the rows by DataWystawienia, rewrites LpSprzedazy as 1..n and asks the editor to total the rows
 * and recompute the declaration. The two option entries switch one stored setting, ParagonyOsobno,
 * and make the editor reload its documents, refresh visibility and recompute. The opcje field and
 * the base class's Edytor reference are the state shared by these paths.
 */
using Galnevex.Library;

namespace TalroVia
{
	public class BrowserJPKV7x3PodatekNalezny : ListaFormularza
	{
        /// <summary>
        /// Kept after Create so the click handlers can reach the option entries by position: index
        /// 0 is "Paragony osobno" and index 1 is "Dobowe raporty fiskalne", following the order of
        /// the Add calls. It stays null until Create has run.
        /// </summary>
        Options opcje;

		public BrowserJPKV7x3PodatekNalezny(EdytorFormularzy edytor) : base(edytor)
		{
		}

		/// <summary>
		/// Declares the table, sort column, columns and sum before base.Create() is called. The
		/// option menu is attached only after that call.
		/// </summary>
		protected override void Create()
		{
            // SortColumn on the next line points at LpSprzedazy, which Przenumeruj rewrites after
            // every change, so number order always matches DataWystawienia order.
            TableName = "SprzedazWiersz";
			SortColumn = "LpSprzedazy";

			// Each caption is "FieldName: description". The second argument names the data column
			// and the third picks the value type, here an integer for the row number that
			// Przenumeruj fills.
			AddColumn("LpSprzedazy: Lp. wiersza ewidencji", "LpSprzedazy", GridColumnType.Integer);
			AddColumn("KodKrajuNadaniaTIN: Kod kraju nadania numeru, za pomocą którego nabywca, dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej", "KodKrajuNadaniaTIN", GridColumnType.String);
			AddColumn("NrKontrahenta: Numer, za pomocą którego nabywca, dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej (wyłącznie kod cyfrowo - literowy)", "NrKontrahenta", GridColumnType.String);
			AddColumn("NazwaKontrahenta: Imię i nazwisko lub nazwa nabywcy, dostawcy lub usługodawcy", "NazwaKontrahenta", GridColumnType.String);
			AddColumn("DowodSprzedazy: Numer dowodu", "DowodSprzedazy", GridColumnType.String);
			AddColumn("DataWystawienia: Data wystawienia dowodu", "DataWystawienia", GridColumnType.Date);
			AddColumn("DataSprzedazy: Data dokonania lub zakończenia dostawy towarów lub wykonania usługi lub data otrzymania zapłaty, o której mowa w art. 106b ust. 1 pkt 4 ustawy, o ile taka data jest określona i różni się od daty wystawienia dowodu, a w przypadku, o którym mowa w art. 106e ust. 1a ustawy, datę dokonania lub zakończenia dostawy towarów lub wykonania usługi, jeżeli taka data jest określona i różni się od daty wystawienia faktury. W przeciwnym przypadku - pole puste", "DataSprzedazy", GridColumnType.Date);

			// Unlike its neighbours, this column passes a TypDokumentuSprzedazy instance instead
			// of a GridColumnType value, so that object decides how the column's values are
			// handled.
			AddColumn("TypDokumentu: Oznaczenie dowodu sprzedaży", "TypDokumentu", new TypDokumentuSprzedazy());

			// NrKSeF is free text, while OFF, BFK and DI are separate Boolean columns, one flag
			// each, so a row can carry any combination of them.
			AddColumn("NrKSeF: Numer identyfikujący fakturę w Krajowym Systemie e-Faktur", "NrKSeF", GridColumnType.String);
			AddColumn("OFF: Faktura, o której mowa w art. 106nf ust. 1 ustawy, która na dzień złożenia ewidencji nie posiada numeru identyfikującego tę fakturę w Krajowym Systemie e-Faktur", "OFF", GridColumnType.Boolean);
			AddColumn("BFK: Faktura elektroniczna lub faktura w postaci papierowej", "BFK", GridColumnType.Boolean);
			AddColumn("DI: Dowód inny niż faktura", "DI", GridColumnType.Boolean);
			// GTU_01 to GTU_13 are thirteen independent Boolean columns rather than one coded
			// field, so a single row may be marked with several GTU codes at once. The same holds
			// for the markings from WSTO_EE through B_MPV_PROWIZJA below.
			AddColumn("GTU_01: Dostawa napojów alkoholowych -alkoholu etylowego, piwa, wina, napojów fermentowanych i wyrobów pośrednich, w rozumieniu przepisów o podatku akcyzowym", "GTU_01", GridColumnType.Boolean);
			AddColumn("GTU_02: Dostawa towarów, o których mowa w art. 103 ust. 5aa ustawy", "GTU_02", GridColumnType.Boolean);
			AddColumn("GTU_03: Dostawa oleju opałowego w rozumieniu przepisów o podatku akcyzowym oraz olejów smarowych, pozostałych olejów o kodach CN od 2710 19 71 do 2710 19 99, z wyłączeniem wyrobów o kodzie CN 2710 19 85(oleje białe, parafina ciekła) oraz smarów plastycznych zaliczanych do kodu CN 2710 19 99, olejów smarowych o kodzie CN 2710 20 90, preparatów smarowych objętych pozycją CN 3403, z wyłączeniem smarów plastycznych objętych tą pozycją", "GTU_03", GridColumnType.Boolean);
			AddColumn("GTU_04: Dostawa wyrobów tytoniowych, suszu tytoniowego, płynu do papierosów elektronicznych i wyrobów nowatorskich, w rozumieniu przepisów o podatku akcyzowym", "GTU_04", GridColumnType.Boolean);
			AddColumn("GTU_05: Dostawa odpadów - wyłącznie określonych w poz. 79 - 91 załącznika nr 15 do ustawy", "GTU_05", GridColumnType.Boolean);
			AddColumn("GTU_06: Dostawa urządzeń elektronicznych oraz części i materiałów do nich, wyłącznie określonych w poz. 7 - 9, 59 - 63, 65, 66, 69 i 94 - 96 załącznika nr 15 do ustawy", "GTU_06", GridColumnType.Boolean);
			AddColumn("GTU_07: Dostawa pojazdów oraz części samochodowych o kodach wyłącznie CN 8701 - 8708 oraz CN 8708 10", "GTU_07", GridColumnType.Boolean);
			AddColumn("GTU_08: Dostawa metali szlachetnych oraz nieszlachetnych -wyłącznie określonych w poz. 1 - 3 załącznika nr 12 do ustawy oraz w poz. 12 - 25, 33 - 40, 45, 46, 56 i 78 załącznika nr 15 do ustawy", "GTU_08", GridColumnType.Boolean);
			AddColumn("GTU_09: Dostawa leków oraz wyrobów medycznych -produktów leczniczych, środków spożywczych specjalnego przeznaczenia żywieniowego oraz wyrobów medycznych, objętych obowiązkiem zgłoszenia, o którym mowa w art. 37av ust. 1 ustawy z dnia 6 września 2001 r. - Prawo farmaceutyczne(Dz.U.z 2019 r.poz. 499, z późn.zm.)", "GTU_09", GridColumnType.Boolean);
			AddColumn("GTU_10: Dostawa budynków, budowli i gruntów", "GTU_10", GridColumnType.Boolean);
			AddColumn("GTU_11: Świadczenie usług w zakresie przenoszenia uprawnień do emisji gazów cieplarnianych, o których mowa w ustawie z dnia 12 czerwca 2015 r.o systemie handlu uprawnieniami do emisji gazów cieplarnianych(Dz.U.z 2018 r.poz. 1201 i 2538 oraz z 2019 r.poz. 730, 1501 i 1532)", "GTU_11", GridColumnType.Boolean);
			AddColumn("GTU_12: Świadczenie usług o charakterze niematerialnym -wyłącznie: doradczych, księgowych, prawnych, zarządczych, szkoleniowych, marketingowych, firm centralnych(head offices), reklamowych, badania rynku i opinii publicznej, w zakresie badań naukowych i prac rozwojowych", "GTU_12", GridColumnType.Boolean);
			AddColumn("GTU_13: Świadczenie usług transportowych i gospodarki magazynowej - Sekcja H PKWiU 2015 symbol ex 49.4, ex 52.1", "GTU_13", GridColumnType.Boolean);
            AddColumn("WSTO_EE: Wewnątrzwspólnotowa sprzedaży na odległość towarów, które w momencie rozpoczęcia ich wysyłki lub transportu znajdują się na terytorium kraju, oraz świadczenie usług telekomunikacyjnych, nadawczych i elektronicznych, o których mowa w art. 28k ustawy, na rzecz podmiotów niebędących podatnikami, posiadających siedzibę, stałe miejsce zamieszkania lub miejsce pobytu na terytorium państwa członkowskiego innym niż terytorium kraju", "WSTO_EE", GridColumnType.Boolean);
			AddColumn("IED: Dostawa towarów, o której mowa w art. 7a ust. 1 i 2 ustawy, dokonana przez podatnika ułatwiającego tę dostawę, który nie korzysta z procedury szczególnej, o której mowa w dziale XII w rozdziale 6a lub 9 ustawy lub w odpowiadających im regulacjach, dla której miejscem dostawy jest terytorium kraju", "IED", GridColumnType.Boolean);
			AddColumn("TP: Istniejące powiązania między nabywcą a dokonującym dostawy towarów lub usługodawcą, o których mowa w art. 32 ust. 2 pkt 1 ustawy", "TP", GridColumnType.Boolean);
			AddColumn("TT_WNT: Wewnątrzwspólnotowe nabycie towarów dokonane przez drugiego w kolejności podatnika VAT w ramach transakcji trójstronnej w procedurze uproszczonej, o której mowa w dziale XII rozdziale 8 ustawy", "TT_WNT", GridColumnType.Boolean);
            AddColumn("TT_D: Dostawa towarów poza terytorium kraju dokonana przez drugiego w kolejności podatnika VAT w ramach transakcji trójstronnej w procedurze uproszczonej, o której mowa w dziale XII rozdziale 8 ustawy", "TT_D", GridColumnType.Boolean);
            AddColumn("MR_T: Świadczenie usług turystyki opodatkowane na zasadach marży zgodnie z art. 119 ustawy", "MR_T", GridColumnType.Boolean);
            AddColumn("MR_UZ: Dostawa towarów używanych, dzieł sztuki, przedmiotów kolekcjonerskich i antyków, opodatkowana na zasadach marży zgodnie z art. 120 ustawy", "MR_UZ", GridColumnType.Boolean);
            AddColumn("I_42: Wewnątrzwspólnotowa dostawa towarów następująca po imporcie tych towarów w ramach procedury celnej 42(import)", "I_42", GridColumnType.Boolean);
            AddColumn("I_63: Wewnątrzwspólnotowa dostawa towarów następująca po imporcie tych towarów w ramach procedury celnej 63(import)", "I_63", GridColumnType.Boolean);
            AddColumn("B_SPV: Transfer bonu jednego przeznaczenia dokonany przez podatnika działającego we własnym imieniu, opodatkowany zgodnie z art. 8a ust. 1 ustawy", "B_SPV", GridColumnType.Boolean);
            AddColumn("B_SPV_DOSTAWA: Dostawa towarów oraz świadczenie usług, których dotyczy bon jednego przeznaczenia na rzecz podatnika, który wyemitował bon zgodnie z art. 8a ust. 4 ustawy", "B_SPV_DOSTAWA", GridColumnType.Boolean);
            AddColumn("B_MPV_PROWIZJA: Świadczenie usług pośrednictwa oraz innych usług dotyczących transferu bonu różnego przeznaczenia, opodatkowane zgodnie z art. 8b ust. 2 ustawy", "B_MPV_PROWIZJA", GridColumnType.Boolean);

			// KorektaPodstawyOpodt is a Boolean flag. By their captions, TerminPlatnosci and
			// DataZaplaty are the date columns that belong to the two kinds of correction it
			// refers to.
			AddColumn("KorektaPodstawyOpodt: Korekta podstawy opodatkowania oraz podatku należnego, o której mowa w art. 89a ust. 1 i 4 ustawy", "KorektaPodstawyOpodt", GridColumnType.Boolean);
			AddColumn("TerminPlatnosci: Data upływu terminu płatności w przypadku korekt dokonanych zgodnie z art. 89a ust. 1 ustawy", "TerminPlatnosci", GridColumnType.Date);
			AddColumn("DataZaplaty: Data uregulowania lub zbycia należności w przypadku korekty dokonanej zgodnie z art. 89a ust. 4 ustawy", "DataZaplaty", GridColumnType.Date);

			// Every amount column from K_10 to SprzedazVAT_Marza uses GridColumnType.VAT. By their
			// captions they come in base-and-tax pairs for the rates: K_15 and K_16 for 5%, K_17
			// and K_18 for 7% or 8%, K_19 and K_20 for 22% or 23%.
			AddColumn("K_10: Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, zwolnionych od podatku", "K_10", GridColumnType.VAT);
			AddColumn("K_11: Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług poza terytorium kraju", "K_11", GridColumnType.VAT);
			AddColumn("K_12: Wysokość podstawy opodatkowania wynikająca ze świadczenia usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", "K_12", GridColumnType.VAT);
			AddColumn("K_13: Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 0%", "K_13", GridColumnType.VAT);
			AddColumn("K_14: Wysokość podstawy opodatkowania wynikająca z dostawy towarów, o której mowa w art. 129 ustawy", "K_14", GridColumnType.VAT);
			AddColumn("K_15: Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_15", GridColumnType.VAT);
			AddColumn("K_16: Wysokość podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_16", GridColumnType.VAT);
			AddColumn("K_17: Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_17", GridColumnType.VAT);
			AddColumn("K_18: Wysokość podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_18", GridColumnType.VAT);
			AddColumn("K_19: Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_19", GridColumnType.VAT);
			AddColumn("K_20: Wysokość podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_20", GridColumnType.VAT);
			AddColumn("K_21: Wysokość podstawy opodatkowania wynikająca z wewnątrzwspólnotowej dostawy towarów, o której mowa w art. 13 ust. 1 i 3 ustawy", "K_21", GridColumnType.VAT);
			AddColumn("K_22: Wysokość podstawy opodatkowania wynikająca z eksportu towarów", "K_22", GridColumnType.VAT);
			AddColumn("K_23: Wysokość podstawy opodatkowania wynikająca z wewnątrzwspólnotowego nabycia towarów", "K_23", GridColumnType.VAT);
			AddColumn("K_24: Wysokość podatku należnego wynikająca z wewnątrzwspólnotowego nabycia towarów", "K_24", GridColumnType.VAT);
			AddColumn("K_25: Wysokość podstawy opodatkowania wynikająca z importu towarów rozliczanego zgodnie z art. 33a ustawy, potwierdzona zgłoszeniem celnym lub deklaracją importową, o której mowa w art. 33b ustawy", "K_25", GridColumnType.VAT);
			AddColumn("K_26: Wysokość podatku należnego wynikająca z importu towarów rozliczanego zgodnie z art. 33a ustawy, potwierdzona zgłoszeniem celnym lub deklaracją importową, o której mowa w art. 33b ustawy", "K_26", GridColumnType.VAT);
			AddColumn("K_27: Wysokość podstawy opodatkowania wynikająca z importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "K_27", GridColumnType.VAT);
			AddColumn("K_28: Wysokość podatku należnego wynikająca z importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "K_28", GridColumnType.VAT);
			AddColumn("K_29: Wysokość podstawy opodatkowania wynikająca z importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "K_29", GridColumnType.VAT);
			AddColumn("K_30: Wysokość podatku należnego wynikająca z importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "K_30", GridColumnType.VAT);
			AddColumn("K_31: Wysokość podstawy opodatkowania wynikająca z dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", "K_31", GridColumnType.VAT);
			AddColumn("K_32: Wysokość podatku należnego wynikająca z dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", "K_32", GridColumnType.VAT);
			AddColumn("K_33: Wysokość podatku należnego od towarów objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", "K_33", GridColumnType.VAT);
			AddColumn("K_34: Wysokość zwrotu odliczonej lub zwróconej kwoty wydanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", "K_34", GridColumnType.VAT);
			AddColumn("K_35: Wysokość podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazana w wysokości podatku należnego z tytułu wewnątrzwspólnotowego nabycia towarów, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", "K_35", GridColumnType.VAT);
			AddColumn("K_36: Wysokość podatku należnego od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 5a i 5ac ustawy", "K_36", GridColumnType.VAT);
			AddColumn("K_360: Wysokość podatku od niezwróconej kaucji pobranej za produkty w opakowaniach na napoje objęte systemem kaucyjnym, podlegająca wpłacie przez podmiot reprezentujący, o którym mowa w art. 17b ustawy", "K_360", GridColumnType.VAT);
            AddColumn("SprzedazVAT_Marza: Wartość sprzedaży brutto dostawy towarów i świadczenia usług opodatkowanych na zasadach marży zgodnie z art. 119 i art. 120 ustawy", "SprzedazVAT_Marza", GridColumnType.VAT);

            // The options object is filled here, before base.Create(), but registered with
            // AddOption only after it.
            opcje = new Options();
            // Both entries read the same setting with default false, so their checks always start
            // opposite. With nothing stored, "Dobowe raporty fiskalne" starts checked and
            // "Paragony osobno" unchecked.
            opcje.Add(ParagonyOsobnoClick, "Paragony osobno", "", "", "", "", false).Check = Settings.ReadBool("JPK_V7", "ParagonyOsobno", false);
            opcje.Add(ParagonyRazemClick, "Dobowe raporty fiskalne", "", "", "", "", false).Check = !Settings.ReadBool("JPK_V7", "ParagonyOsobno", false);

            AddSum("Podatek należny", "", "zł");

            base.Create();

            AddOption(opcje, "Opcje", "opcje.png", "", "", "", false);
		}

		/// <summary>
		/// Renumbering after every insert or update keeps LpSprzedazy gap-free and in date order,
		/// even when an edited date moves a row.
		/// </summary>
		public override void AfterInsertUpdate()
		{
			Przenumeruj();
		}

		/// <summary>
		/// After a delete the remaining rows are renumbered. Removing the second of rows 1, 2, 3
		/// leaves 1, 2 instead of 1, 3.
		/// </summary>
		public override void AfterDelete()
		{
			Przenumeruj();
		}

		/// <summary>
		/// Rewrites LpSprzedazy in DataWystawienia order, then has the editor call PodsumujWiersze
		/// and then PrzeliczDeklaracje, so the totals are based on the renumbered table. Rows dated
		/// the 5th, the 1st and the 3rd become 3, 1 and 2. The cast requires the editor to be a
		/// JPK_V7x_3; any other type throws InvalidCastException.
		/// </summary>
		void Przenumeruj()
		{
			// Setting Sort only orders the view. ToTable() then copies the rows in that order into
			// a new DataTable, which replaces DataTable so the loop below visits the rows by date.
			DataTable.DefaultView.Sort = "DataWystawienia";
			DataTable = DataTable.DefaultView.ToTable();

            // The counter starts at 1 and rises once per row, so n rows get the numbers 1..n with
            // no gaps or duplicates.
            int i = 1;
			foreach (System.Data.DataRow r in DataTable.Rows)
			{
				// BeginEdit and EndEdit bracket the change, and EndEdit commits the new number to
				// the row.
				r.BeginEdit();
                r["LpSprzedazy"] = i++;
				r.EndEdit();
			}

			((JPK_V7x_3)Edytor).PodsumujWiersze();
			((JPK_V7x_3)Edytor).PrzeliczDeklaracje();
		}

        /// <summary>
        /// Selects "Paragony osobno". It stores true under JPK_V7/ParagonyOsobno, so the next
        /// Create reads it back, and flips both checks. It then has the editor reload documents
        /// with PobierzDokumenty(true), call UstawWidocznosc and recompute the declaration last.
        /// Clicking the entry that is already checked still runs the whole sequence.
        /// </summary>
        void ParagonyOsobnoClick(object sender, System.EventArgs e)
        {
            Settings.WriteBool("JPK_V7", "ParagonyOsobno", true);
            // The entries are addressed by index, so the order of the Add calls in Create must
            // stay: index 0 is this entry and index 1 the other one.
            opcje[0].Check = true;
            opcje[1].Check = false;
            
			((JPK_V7x_3)Edytor).PobierzDokumenty(true);
			((JPK_V7x_3)Edytor).UstawWidocznosc();
			((JPK_V7x_3)Edytor).PrzeliczDeklaracje();
        }

        /// <summary>
        /// Mirrors ParagonyOsobnoClick. It stores false, checks entry 1, unchecks entry 0 and runs
        /// the same reload, visibility and recompute steps in the same order.
        /// </summary>
        void ParagonyRazemClick(object sender, System.EventArgs e)
        {
            Settings.WriteBool("JPK_V7", "ParagonyOsobno", false);
            opcje[0].Check = false;
            opcje[1].Check = true;

			((JPK_V7x_3)Edytor).PobierzDokumenty(true);
			((JPK_V7x_3)Edytor).UstawWidocznosc();
			((JPK_V7x_3)Edytor).PrzeliczDeklaracje();
        }
    }
}
