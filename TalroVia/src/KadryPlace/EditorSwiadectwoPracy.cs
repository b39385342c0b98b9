/*
 * Edits the work certificate stored on a row of table UMOWA. The certificate's fields are not kept
 * in separate columns. Each one is a tag in a single XML string held in the SWIADECTWO_PRACY
 * column. Create lays out the form as sections of labelled string fields, and each field's column
 * name is also its XML tag name. Update loads the row and fills every field from its tag, using a
 * default from DaneSwiadectwaPracy.DlaUmowy when the tag is blank. SaveData does the reverse: it
 * packs all field values into one XML string before the base save runs.
 */
namespace TalroVia.KadryPlace
{
    using System;
    using System.Data;

    using Galnevex.Library;

    public class EditorSwiadectwoPracy : Editor
    {
        public EditorSwiadectwoPracy()
        {
            // The edited table is UMOWA, so the identity given to Update is a contract id, and
            // that id is passed on to DaneSwiadectwaPracy.DlaUmowy.
            TableName = "UMOWA";

            ImageFileName = "swiadectwopracy.png";
        }

        public override void Create()
        {
            // The employee's name goes in the title only when an existing row is edited, because
            // the lookup needs that row's ID_PRACOWNIK.
            if (EditorMode == EditorMode.Update) {
                DataRow dt = DataBase.TopSelect("*", "PRACOWNIK", $"ID_PRACOWNIK = {this["ID_PRACOWNIK"].AsLong}", "", "");
                // Trim runs before the closing quote is added. So when IMIE2 is empty, the
                // trailing space left after IMIE is removed rather than ending up inside the
                // quotes.
                this.Title = $"Edycja: \"{dt["NAZWISKO"]} {dt["IMIE"]} {dt["IMIE2"]}".Trim() + "\"";
            }

            SetDefaultSize(800, 600);

            AddSection("Świadectwo pracy");
            // Every field, including dates and periods, is a String, so values are stored in the
            // XML exactly as typed. No parsing happens in this class.
            AddDataField("Data wystawienia", "DATA", EditorFieldType.String);
            AddDataField("Miejsce wystawienia", "MIEJSCOWOSC", EditorFieldType.String);

            AddSeparator("1. Stwierdza się, że:");
            // Column names here act only as XML tag names. Renaming one makes certificates already
            // saved read that tag as blank, so Update falls back to the default.
            AddDataField("Nazwisko i imię pracownika", "NAZWISKO", EditorFieldType.String);
            AddDataField("Urodzony dnia", "DATA_URODZENIA", EditorFieldType.String);
            AddDataField("Był zatrudniony w", "FIRMA", EditorFieldType.String);
            AddDataField("W okresie od", "OKRES", EditorFieldType.String);
            AddDataField("W wymiarze", "ETAT", EditorFieldType.String);

            AddSeparator("2. W okresie zatrudnienia wykonywał pracę tymczasową na rzecz:");
            // Temporary work has exactly two user-employer slots, each a name with a from and a to
            // period under its own tags.
            AddDataField("Pracodawca użytkownik", "UZYTKOWNIK1", EditorFieldType.String);
            AddDataField("W okresie od", "UZYTKOWNIK1_OKRES_OD", EditorFieldType.String);
            AddDataField("W okresie do", "UZYTKOWNIK1_OKRES_DO", EditorFieldType.String);
            AddDataField("Pracodawca użytkownik", "UZYTKOWNIK2", EditorFieldType.String);
            AddDataField("W okresie od", "UZYTKOWNIK2_OKRES_OD", EditorFieldType.String);
            AddDataField("W okresie do", "UZYTKOWNIK2_OKRES_DO", EditorFieldType.String);

            AddSeparator("3. W okresie zatrudnienia wykonywał pracę:");
            AddDataField("Rodzaj wykonywanej pracy lub zajmowane stanowiska, lub pełnione funkcje", "RODZAJ", EditorFieldType.String);

            AddSeparator("4. Stosunek pracy ustał w wyniku:");
            AddDataField("Rozwiązania - tryb i podstawa prawna rozwiązania stosunku pracy", "ZWOLNIENIE_ROZWIAZANIE", EditorFieldType.String);
            AddDataField("Wygaśnięcia - podstawa prawna wygaśnięcia stosunku pracy", "ZWOLNIENIE_WYGASNIECIE", EditorFieldType.String);

            AddSeparator("5. Został zastosowany skrócony okres wypowiedzenia umowy o pracę na podstawie art. 36 (1) § 1 Kodeksu pracy:");
            AddDataField("Okres, o który został skrócony okres wypowiedzenia, uprawniający do odszkodowania", "SKROCONY_OKRES", EditorFieldType.String);

            AddSeparator("6. W okresie zatrudnienia pracownik:");
            // The embedded \r\n splits a long label into a main line and a parenthesised
            // explanation.
            AddDataField("1) Wykorzystał zwolnienie od pracy przewidziane w art. 148(1) § 1 Kodeksu pracy\r\n(liczba dni lub godzin zwolnienia wykorzystanego w roku kalendarzowym, w którym ustał stosunek pracy)", "ZWOLNIENIE148", EditorFieldType.String);
            AddDataField("2) Wykorzystał urlop wypoczynkowy w wymiarze\r\n(Urlop wypoczynkowy wykorzystany w roku kalendarzowym, w którym ustał stosunek pracy)", "URLOP_WYPOCZYNKOWY", EditorFieldType.String);
            AddDataField("   W tym (Urlop wypoczynkowy wykorzystany na podstawie art. 167(2) Kodeksu pracy w roku kalendarzowym, w którym ustał stosunek pracy)", "URLOP_WYPOCZYNKOWY_167", EditorFieldType.String);
            AddDataField("3) Wykorzystał urlop opiekuńczy w wymiarze (Liczba dni urlopu wykorzystanego w roku kalendarzowym, w którym ustał stosunek pracy)", "URLOP_OPIEKUNCZY", EditorFieldType.String);
            AddDataField("4) Korzystał z urlopu bezpłatnego\r\n(okres trwania urlopu bezpłatnego i podstawa prawna jego udzielenia)", "URLOP_BEZPLATNY", EditorFieldType.String);
            AddDataField("   W okresach", "URLOP_BEZPLATNY_LISTA", EditorFieldType.String);
            AddDataField("5) Wykorzystał urlop ojcowski (w wymiarze)", "URLOP_OJCOWSKI_WYMIAR", EditorFieldType.String);
            AddDataField("w częściach", "URLOP_OJCOWSKI_CZESCI", EditorFieldType.String);
            AddDataField("6) Wykorzystał urlop rodzicielski (w wymiarze)", "URLOP_RODZICIELSKI_WYMIAR", EditorFieldType.String);
            AddDataField("w częściach", "URLOP_RODZICIELSKI_CZESCI", EditorFieldType.String);
            AddDataField("7) Wykorzystał urlop wychowawczy udzielony na podstawie\r\n(podstawa prawna udzielenia urlopu)", "URLOP_WYCHOWAWCZY_PODSTAWA", EditorFieldType.String);
            AddDataField("W wymiarze", "URLOP_WYCHOWAWCZY_WYMIAR", EditorFieldType.String);
            AddDataField("W okresie (okresach)", "URLOP_WYCHOWAWCZY_OKRESY", EditorFieldType.String);
            AddDataField("W częściach", "URLOP_WYCHOWAWCZY_CZESCI", EditorFieldType.String);
            AddDataField("8) Korzystał z ochrony stosunku pracy, o której mowa w art. 186(8) § 1 pkt 2 Kodeksu pracy, w okresie (okresach)", "KORZYSTAL_Z_OCHRONY", EditorFieldType.String);
            AddDataField("9) Wykorzystał zwolnienie od pracy przewidziane w art. 188 Kodeksu Pracy\r\n(liczba dni lub godzin zwolnienia wykorzystanego w roku kalendarzowym, w którym ustał stosunek pracy)", "ZWOLNIENIE_188", EditorFieldType.String);
            AddDataField("10) Wykonywał pracę zdalną przewidzianą w art. 67(33) § 1 Kodeksu pracy\r\n(liczba dni wykonywania pracy zdalnej w roku kalendarzowym, w którym ustał stosunek pracy)", "PRACA_ZADALNA", EditorFieldType.String);
            AddDataField("11) Był niezdolny do pracy przez okres\r\n(liczba dni, za które pracownik otrzymał wynagrodzenie, zgodnie z art. 92 Kodeksu pracy, w roku kalendarzowym, w którym ustał stosunek pracy)", "CHOROBOWE", EditorFieldType.String);
            AddDataField("12) Dni, za które pracownik nie zachował prawa do wynagrodzenia, przypadające w okresie od dnia 1 stycznia 2003 r. do dnia 31 grudnia 2003r.,\r\nzgodnie z art. 92 § 1(1) Kodeksu Pracy obowiązujące w tym okresie", "BRAK_PRAWA_2003", EditorFieldType.String);
            AddDataField("13) Odbył służbę wojskową w okresie (Okres odbywania czynnej służby wojskowej lub jej form zastępcznych)", "SLUZBA_WOJSKOWA", EditorFieldType.String);
            AddDataField("14) Wykonywał pracę w szczególnych warunkach lub w szczególnym charakterze\r\n(Okresy wykonywania pracy oraz jej rodzaj i zajmowane stanowiska)", "SZCZEGOLNE_WARUNKI", EditorFieldType.String);
            AddDataField("15) Wykorzystał dodatkowy urlop albo inne uprawnienia lub świadczenia przewidziane przepisami prawa pracy", "DODATKOWY_URLOP", EditorFieldType.String);
            AddDataField("16) Okresy nieskładkowe, przypadające w okresie zatrudnienia wskazanym w ust. 1, uwzględniane przy ustalaniu prawa do emerytury lub renty", "OKRESY_NIESKLADKOWE", EditorFieldType.String);

            AddSeparator("7. Informacja o zajęciu wynagrodzenia:");
            AddDataField("Oznaczenie komornika i numer sprawy egzekucyjnej", "KOMORNIK_NUMER_SPRAWY", EditorFieldType.String);
            AddDataField("Wysokość potrąconych kwot", "KOMORNIK_KWOTY", EditorFieldType.String);

            AddSeparator("8. Informacje uzupełniające:");
            AddDataField("Treść", "INFORMACJE_UZUPELNIAJACE", EditorFieldType.String);

            AddSeparator("POUCZENIE:");
            AddDataField("Właściwy sąd pracy", "SAD_PRACY", EditorFieldType.String);
        }

        protected override void ValueChanged(EditorField editorField)
        {
        }

        public override void Update(long identity)
        {
            // The base load must come first, because the loop below reads the stored XML from
            // this["SWIADECTWO_PRACY"], which holds the loaded row's value only after this call.
            base.Update(identity);

            // The result may be null. In that case blank tags stay blank instead of receiving
            // defaults.
            DaneSwiadectwaPracy dsp = DaneSwiadectwaPracy.DlaUmowy(identity);

            foreach (EditorField ef in Fields) {
                // The field's column name is used as the tag to look up in the stored XML string.
                string s = Utils.GetXMLTag(this["SWIADECTWO_PRACY"].AsString, ef.ColumnName);
                // A tag that is missing, empty or only whitespace takes the default for that
                // column. For example, a saved empty URLOP_OPIEKUNCZY is refilled with the
                // computed default on every load. As a result, a field with a default cannot stay
                // blank across a save and reload.
                this[ef.ColumnName].Value = string.IsNullOrWhiteSpace(s) && dsp != null ? dsp.WartoscDomyslna(ef.ColumnName) : s;
            }
        }

        protected override void SaveData()
        {
            // The XML is rebuilt from every field each time. Tags from an earlier save that no
            // field matches anymore are not carried over.
            XMLBuilder xmlBuilder = new XMLBuilder();
            foreach (EditorField ef in Fields) {
                xmlBuilder.Add(ef.ColumnName, ef.AsString);
                // Each field's value is read into the XML first and only then removed with Delete.
                // The order matters, because after removal the value is no longer in the editor to
                // read.
                this.Delete(ef.ColumnName);
            }
            // The whole certificate becomes this single column value, which is what the base save
            // receives.
            this["SWIADECTWO_PRACY"].Value = xmlBuilder.ToString();

            // The base save runs last, so it sees the XML already assigned and the per-field
            // entries already removed.
            base.SaveData();
        }
    }
}
