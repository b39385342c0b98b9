/*
 * Defines the editable grid of sales rows for the JPK_V7 form. Create binds it to the
 * SprzedazWiersz table, declares one column per field with a header made of the field code plus
 * its description, and adds a tax-due sum and an options menu. After any insert, update or delete,
 * the rows are re-sorted by issue date and renumbered from 1. The owning editor, which must be a
 * JPK_V7x_2, is then asked to resum the rows and recalculate the declaration. The two options
 * switch a stored setting between separate receipts and daily fiscal reports, then have the editor
 * reload documents, refresh visibility and recalculate.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia
{
    /// <summary>
    /// Every method that talks to the editor casts Edytor to JPK_V7x_2 with as, so this browser
    /// only works inside that editor. With any other editor the cast yields null and the following
    /// call throws NullReferenceException.
    /// </summary>
    public class BrowserJPKV7x2PodatekNalezny : ListaFormularza
    {
        /// <summary>
        /// Options menu built in Create. The click handlers index it as [0] for separate receipts
        /// and [1] for daily reports, matching the order of the Add calls, so Create must run
        /// before either handler can fire.
        /// </summary>
        private Options opcje;

        public BrowserJPKV7x2PodatekNalezny(EdytorFormularzy edytor) : base(edytor) { }

        protected override void Create()
        {
            // Rows come from the SprzedazWiersz table, and the grid starts sorted by the
            // row-number column, which Przenumeruj keeps in step with issue date.
            TableName = "SprzedazWiersz";
            SortColumn = "LpSprzedazy";


            // Each header is the field code, a colon and its description. The second argument
            // names the DataTable column the cell binds to, and the third picks the cell type used
            // to show and edit it.
            AddColumn("LpSprzedazy: Lp. wiersza ewidencji", "LpSprzedazy", GridColumnType.Integer);
            AddColumn("KodKrajuNadaniaTIN: Kod kraju nadania numeru, za pomocą którego nabywca, dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej", "KodKrajuNadaniaTIN", GridColumnType.Text);
            AddColumn("NrKontrahenta: Numer, za pomocą którego nabywca, dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej (wyłącznie kod cyfrowo - literowy)", "NrKontrahenta", GridColumnType.Text);
            AddColumn("NazwaKontrahenta: Imię i nazwisko lub nazwa nabywcy, dostawcy lub usługodawcy", "NazwaKontrahenta", GridColumnType.Text);
            AddColumn("DowodSprzedazy: Numer dowodu", "DowodSprzedazy", GridColumnType.Text);
            AddColumn("DataWystawienia: Data wystawienia dowodu", "DataWystawienia", GridColumnType.Date);
            AddColumn("DataSprzedazy: Data dokonania lub zakończenia dostawy towarów lub wykonania usługi lub data otrzymania zapłaty, o której mowa w art. 106b ust. 1 pkt 4 ustawy, o ile taka data jest określona i różni się od daty wystawienia dowodu.W przeciwnym przypadku - pole puste", "DataSprzedazy", GridColumnType.Date);
            // Unlike the other columns, this one takes a TypDokumentuSprzedazy instance instead of
            // a GridColumnType value as its cell type.
            AddColumn("TypDokumentu: Oznaczenie dowodu sprzedaży", "TypDokumentu", new TypDokumentuSprzedazy());
            // GTU_01 through GTU_13 and the marks below them, down to and including
            // KorektaPodstawyOpodt, all use the Template cell type.
            AddColumn("GTU_01: Dostawa napojów alkoholowych -alkoholu etylowego, piwa, wina, napojów fermentowanych i wyrobów pośrednich, w rozumieniu przepisów o podatku akcyzowym", "GTU_01", GridColumnType.Template);
            AddColumn("GTU_02: Dostawa towarów, o których mowa w art. 103 ust. 5aa ustawy", "GTU_02", GridColumnType.Template);
            AddColumn("GTU_03: Dostawa oleju opałowego w rozumieniu przepisów o podatku akcyzowym oraz olejów smarowych, pozostałych olejów o kodach CN od 2710 19 71 do 2710 19 99, z wyłączeniem wyrobów o kodzie CN 2710 19 85(oleje białe, parafina ciekła) oraz smarów plastycznych zaliczanych do kodu CN 2710 19 99, olejów smarowych o kodzie CN 2710 20 90, preparatów smarowych objętych pozycją CN 3403, z wyłączeniem smarów plastycznych objętych tą pozycją", "GTU_03", GridColumnType.Template);
            AddColumn("GTU_04: Dostawa wyrobów tytoniowych, suszu tytoniowego, płynu do papierosów elektronicznych i wyrobów nowatorskich, w rozumieniu przepisów o podatku akcyzowym", "GTU_04", GridColumnType.Template);
            AddColumn("GTU_05: Dostawa odpadów - wyłącznie określonych w poz. 79 - 91 załącznika nr 15 do ustawy", "GTU_05", GridColumnType.Template);
            AddColumn("GTU_06: Dostawa urządzeń elektronicznych oraz części i materiałów do nich, wyłącznie określonych w poz. 7 - 9, 59 - 63, 65, 66, 69 i 94 - 96 załącznika nr 15 do ustawy", "GTU_06", GridColumnType.Template);
            AddColumn("GTU_07: Dostawa pojazdów oraz części samochodowych o kodach wyłącznie CN 8701 - 8708 oraz CN 8708 10", "GTU_07", GridColumnType.Template);
            AddColumn("GTU_08: Dostawa metali szlachetnych oraz nieszlachetnych -wyłącznie określonych w poz. 1 - 3 załącznika nr 12 do ustawy oraz w poz. 12 - 25, 33 - 40, 45, 46, 56 i 78 załącznika nr 15 do ustawy", "GTU_08", GridColumnType.Template);
            AddColumn("GTU_09: Dostawa leków oraz wyrobów medycznych -produktów leczniczych, środków spożywczych specjalnego przeznaczenia żywieniowego oraz wyrobów medycznych, objętych obowiązkiem zgłoszenia, o którym mowa w art. 37av ust. 1 ustawy z dnia 6 września 2001 r. - Prawo farmaceutyczne(Dz.U.z 2019 r.poz. 499, z późn.zm.)", "GTU_09", GridColumnType.Template);
            AddColumn("GTU_10: Dostawa budynków, budowli i gruntów", "GTU_10", GridColumnType.Template);
            AddColumn("GTU_11: Świadczenie usług w zakresie przenoszenia uprawnień do emisji gazów cieplarnianych, o których mowa w ustawie z dnia 12 czerwca 2015 r.o systemie handlu uprawnieniami do emisji gazów cieplarnianych(Dz.U.z 2018 r.poz. 1201 i 2538 oraz z 2019 r.poz. 730, 1501 i 1532)", "GTU_11", GridColumnType.Template);
            AddColumn("GTU_12: Świadczenie usług o charakterze niematerialnym -wyłącznie: doradczych, księgowych, prawnych, zarządczych, szkoleniowych, marketingowych, firm centralnych(head offices), reklamowych, badania rynku i opinii publicznej, w zakresie badań naukowych i prac rozwojowych", "GTU_12", GridColumnType.Template);
            AddColumn("GTU_13: Świadczenie usług transportowych i gospodarki magazynowej - Sekcja H PKWiU 2015 symbol ex 49.4, ex 52.1", "GTU_13", GridColumnType.Template);
            AddColumn("WSTO_EE: Wewnątrzwspólnotowa sprzedaży na odległość towarów, które w momencie rozpoczęcia ich wysyłki lub transportu znajdują się na terytorium kraju, oraz świadczenie usług telekomunikacyjnych, nadawczych i elektronicznych, o których mowa w art. 28k ustawy, na rzecz podmiotów niebędących podatnikami, posiadających siedzibę, stałe miejsce zamieszkania lub miejsce pobytu na terytorium państwa członkowskiego innym niż terytorium kraju", "WSTO_EE", GridColumnType.Template);
            AddColumn("IED: Dostawa towarów, o której mowa w art. 7a ust. 1 i 2 ustawy, dokonana przez podatnika ułatwiającego tę dostawę, który nie korzysta z procedury szczególnej, o której mowa w dziale XII w rozdziale 6a lub 9 ustawy lub w odpowiadających im regulacjach, dla której miejscem dostawy jest terytorium kraju", "IED", GridColumnType.Template);
            AddColumn("TP: Istniejące powiązania między nabywcą a dokonującym dostawy towarów lub usługodawcą, o których mowa w art. 32 ust. 2 pkt 1 ustawy", "TP", GridColumnType.Template);
            AddColumn("TT_WNT: Wewnątrzwspólnotowe nabycie towarów dokonane przez drugiego w kolejności podatnika VAT w ramach transakcji trójstronnej w procedurze uproszczonej, o której mowa w dziale XII rozdziale 8 ustawy", "TT_WNT", GridColumnType.Template);
            AddColumn("TT_D: Dostawa towarów poza terytorium kraju dokonana przez drugiego w kolejności podatnika VAT w ramach transakcji trójstronnej w procedurze uproszczonej, o której mowa w dziale XII rozdziale 8 ustawy", "TT_D", GridColumnType.Template);
            AddColumn("MR_T: Świadczenie usług turystyki opodatkowane na zasadach marży zgodnie z art. 119 ustawy", "MR_T", GridColumnType.Template);
            AddColumn("MR_UZ: Dostawa towarów używanych, dzieł sztuki, przedmiotów kolekcjonerskich i antyków, opodatkowana na zasadach marży zgodnie z art. 120 ustawy", "MR_UZ", GridColumnType.Template);
            AddColumn("I_42: Wewnątrzwspólnotowa dostawa towarów następująca po imporcie tych towarów w ramach procedury celnej 42(import)", "I_42", GridColumnType.Template);
            AddColumn("I_63: Wewnątrzwspólnotowa dostawa towarów następująca po imporcie tych towarów w ramach procedury celnej 63(import)", "I_63", GridColumnType.Template);
            AddColumn("B_SPV: Transfer bonu jednego przeznaczenia dokonany przez podatnika działającego we własnym imieniu, opodatkowany zgodnie z art. 8a ust. 1 ustawy", "B_SPV", GridColumnType.Template);
            AddColumn("B_SPV_DOSTAWA: Dostawa towarów oraz świadczenie usług, których dotyczy bon jednego przeznaczenia na rzecz podatnika, który wyemitował bon zgodnie z art. 8a ust. 4 ustawy", "B_SPV_DOSTAWA", GridColumnType.Template);
            AddColumn("B_MPV_PROWIZJA: Świadczenie usług pośrednictwa oraz innych usług dotyczących transferu bonu różnego przeznaczenia, opodatkowane zgodnie z art. 8b ust. 2 ustawy", "B_MPV_PROWIZJA", GridColumnType.Template);
            AddColumn("KorektaPodstawyOpodt: Korekta podstawy opodatkowania oraz podatku należnego, o której mowa w art. 89a ust. 1 i 4 ustawy", "KorektaPodstawyOpodt", GridColumnType.Template);
            // Back to Date cells. The descriptions of these two columns refer to the same article
            // as the KorektaPodstawyOpodt column above.
            AddColumn("TerminPlatnosci: Data upływu terminu płatności w przypadku korekt dokonanych zgodnie z art. 89a ust. 1 ustawy", "TerminPlatnosci", GridColumnType.Date);
            AddColumn("DataZaplaty: Data uregulowania lub zbycia należności w przypadku korekty dokonanej zgodnie z art. 89a ust. 4 ustawy", "DataZaplaty", GridColumnType.Date);
            // From K_10 down to SprzedazVAT_Marza every column is a Money cell. Going by their
            // descriptions, K_15/K_16, K_17/K_18 and K_19/K_20 each pair a tax base with its tax
            // for one rate band.
            AddColumn("K_10: Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, zwolnionych od podatku", "K_10", GridColumnType.Money);
            AddColumn("K_11: Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług poza terytorium kraju", "K_11", GridColumnType.Money);
            AddColumn("K_12: Wysokość podstawy opodatkowania wynikająca ze świadczenia usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", "K_12", GridColumnType.Money);
            AddColumn("K_13: Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 0%", "K_13", GridColumnType.Money);
            AddColumn("K_14: Wysokość podstawy opodatkowania wynikająca z dostawy towarów, o której mowa w art. 129 ustawy", "K_14", GridColumnType.Money);
            AddColumn("K_15: Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_15", GridColumnType.Money);
            AddColumn("K_16: Wysokość podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_16", GridColumnType.Money);
            AddColumn("K_17: Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_17", GridColumnType.Money);
            AddColumn("K_18: Wysokość podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_18", GridColumnType.Money);
            AddColumn("K_19: Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_19", GridColumnType.Money);
            AddColumn("K_20: Wysokość podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "K_20", GridColumnType.Money);
            AddColumn("K_21: Wysokość podstawy opodatkowania wynikająca z wewnątrzwspólnotowej dostawy towarów, o której mowa w art. 13 ust. 1 i 3 ustawy", "K_21", GridColumnType.Money);
            AddColumn("K_22: Wysokość podstawy opodatkowania wynikająca z eksportu towarów", "K_22", GridColumnType.Money);
            AddColumn("K_23: Wysokość podstawy opodatkowania wynikająca z wewnątrzwspólnotowego nabycia towarów", "K_23", GridColumnType.Money);
            AddColumn("K_24: Wysokość podatku należnego wynikająca z wewnątrzwspólnotowego nabycia towarów", "K_24", GridColumnType.Money);
            AddColumn("K_25: Wysokość podstawy opodatkowania wynikająca z importu towarów rozliczanego zgodnie z art. 33a ustawy, potwierdzona zgłoszeniem celnym lub deklaracją importową, o której mowa w art. 33b ustawy", "K_25", GridColumnType.Money);
            AddColumn("K_26: Wysokość podatku należnego wynikająca z importu towarów rozliczanego zgodnie z art. 33a ustawy, potwierdzona zgłoszeniem celnym lub deklaracją importową, o której mowa w art. 33b ustawy", "K_26", GridColumnType.Money);
            AddColumn("K_27: Wysokość podstawy opodatkowania wynikająca z importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "K_27", GridColumnType.Money);
            AddColumn("K_28: Wysokość podatku należnego wynikająca z importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "K_28", GridColumnType.Money);
            AddColumn("K_29: Wysokość podstawy opodatkowania wynikająca z importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "K_29", GridColumnType.Money);
            AddColumn("K_30: Wysokość podatku należnego wynikająca z importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "K_30", GridColumnType.Money);
            AddColumn("K_31: Wysokość podstawy opodatkowania wynikająca z dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", "K_31", GridColumnType.Money);
            AddColumn("K_32: Wysokość podatku należnego wynikająca z dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", "K_32", GridColumnType.Money);
            AddColumn("K_33: Wysokość podatku należnego od towarów objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", "K_33", GridColumnType.Money);
            AddColumn("K_34: Wysokość zwrotu odliczonej lub zwróconej kwoty wydanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", "K_34", GridColumnType.Money);
            AddColumn("K_35: Wysokość podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazana w wysokości podatku należnego z tytułu wewnątrzwspólnotowego nabycia towarów, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", "K_35", GridColumnType.Money);
            AddColumn("K_36: Wysokość podatku należnego od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 5a i 5b ustawy", "K_36", GridColumnType.Money);
            AddColumn("SprzedazVAT_Marza: Wartość sprzedaży brutto dostawy towarów i świadczenia usług opodatkowanych na zasadach marży zgodnie z art. 119 i art. 120 ustawy", "SprzedazVAT_Marza", GridColumnType.Money);

            opcje = new Options();
            // Both entries are checked from the same stored ParagonyOsobno flag, the second one
            // negated, so exactly one starts ticked. For example, a stored true ticks Paragony
            // osobno and clears Dobowe raporty fiskalne.
            opcje.Add(new EventHandler(ParagonyOsobnoClick), "Paragony osobno", "", "", "", "").Check = Settings.ReadBool("JPK_V7", "ParagonyOsobno");
            opcje.Add(new EventHandler(ParagonyRazemClick), "Dobowe raporty fiskalne", "", "", "", "").Check = !Settings.ReadBool("JPK_V7", "ParagonyOsobno");
            // Adds the grid's sum, labelled Podatek należny, with the unit zł.
            AddSum("Podatek należny", "", "zł", "");

            // Columns, the option list and the sum are all declared before base.Create runs; the
            // options menu is attached only after it returns.
            base.Create();

            AddOption(opcje, "Opcje", "opcje.png");
        }

        /// <summary>
        /// An insert or edit can add a row or change an issue date, so the numbering is rebuilt
        /// from scratch rather than patched.
        /// </summary>
        public override void AfterInsertUpdate()
        {
            Przenumeruj();
        }

        /// <summary>
        /// A delete leaves a gap in the numbering. For example, removing Lp 2 from rows 1, 2 and 3
        /// renumbers the old row 3 to 2.
        /// </summary>
        public override void AfterDelete()
        {
            Przenumeruj();
        }

        /// <summary>
        /// Renumbers LpSprzedazy as 1..n in issue-date order, then has the editor resum rows first
        /// and recalculate the declaration second.
        /// </summary>
        private void Przenumeruj()
        {
            // Setting the view's sort alone leaves DataTable.Rows in their old order. ToTable
            // copies the rows in view order into a new table that replaces DataTable, so the loop
            // below walks them by date.
            DataTable.DefaultView.Sort = "DataWystawienia";
            DataTable = DataTable.DefaultView.ToTable();

            // Example: rows issued on the 5th, 1st and 3rd of the month get Lp 3, 1 and 2. An
            // empty table skips the loop, but the editor still resums and recalculates.
            int lp = 1;
            foreach (DataRow row in DataTable.Rows)
            {
                // BeginEdit and EndEdit wrap the assignment so the new number is committed as a
                // single row edit.
                row.BeginEdit();
                row["LpSprzedazy"] = lp++;
                row.EndEdit();
            }

            (Edytor as JPK_V7x_2).PodsumujWiersze();
            (Edytor as JPK_V7x_2).PrzeliczDeklaracje();
        }

        /// <summary>
        /// Chooses separate receipts. It stores ParagonyOsobno as true, ticks entry 0 and clears
        /// entry 1 so the pair stays mutually exclusive. It then asks the editor to reload
        /// documents with true, update visibility and recalculate the declaration, in that order.
        /// </summary>
        private void ParagonyOsobnoClick(object sender, EventArgs e)
        {
            // Written first, so the stored choice survives even if the reload below throws.
            Settings.WriteBool("JPK_V7", "ParagonyOsobno", true);
            opcje[0].Check = true;
            opcje[1].Check = false;

            (Edytor as JPK_V7x_2).PobierzDokumenty(true);
            (Edytor as JPK_V7x_2).UstawWidocznosc();
            (Edytor as JPK_V7x_2).PrzeliczDeklaracje();
        }

        /// <summary>
        /// Mirror of ParagonyOsobnoClick for daily fiscal reports. It stores false, ticks entry 1,
        /// clears entry 0 and runs the same reload, visibility and recalculation sequence.
        /// </summary>
        private void ParagonyRazemClick(object sender, EventArgs e)
        {
            Settings.WriteBool("JPK_V7", "ParagonyOsobno", false);
            opcje[0].Check = false;
            opcje[1].Check = true;

            (Edytor as JPK_V7x_2).PobierzDokumenty(true);
            (Edytor as JPK_V7x_2).UstawWidocznosc();
            (Edytor as JPK_V7x_2).PrzeliczDeklaracje();
        }
    }
}
