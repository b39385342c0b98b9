/*
 * Handles three editor events for a document header: picking a linked document, scanning a
 * barcode, and recalculating. When a source document is picked, its header fields are copied into
 * this editor and its items are brought over as correction or fulfilment items. A barcode scan
 * finds the stock card by EAN, then adds or increments an item line and adds lines for any of that
 * card's components. PrzeliczDokument recalculates stored item values with the current header
 * settings. KontrahentDoZapisu and ZapiszKontrahenta together decide whether to create a
 * contractor record from the payer data, then create it and link it.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Edytor dokumentów
    /// </summary>
    public partial class EditorDokument : Editor
    {
        /// <summary>
        /// Przepisanie danych z dokumentu powiązanego
        /// </summary>
        public override void DictionaryChoice(EditorField editorField, View view)
        {
            // Only a pick made for the NUMER_KOREKTY field is handled here; a pick for any other
            // field does nothing.
            if (editorField.ColumnName == "NUMER_KOREKTY")
            {
                // The filter covers every selected row, but TopSelect returns a single row, so
                // when several documents are selected all header data comes from that one row.
                DataRow powiazany = DataBase.TopSelect("*", "NAGLOWEK", DataFunctions.In("ID_NAGLOWEK", view.SelectedRowsIds), "", "");

                // For a correction, a source whose ZwrocKorekte result is zero is rejected. For
                // any other document type, a DokumentyDoRealizacji result of "0" is rejected. Both
                // checks return before anything is written, so the editor keeps its earlier
                // values.
                if (Dokument.Korekta(base["ID_DOKUMENT"].AsLong) && Dokument.ZwrocKorekte(powiazany["ID_DOKUMENT"]) == 0L)
                {
                    Controller.Warning("Tego dokumentu nie można korygować.");
                    return;
                }
                if (!Dokument.Korekta(base["ID_DOKUMENT"].AsLong) && Dokument.DokumentyDoRealizacji(powiazany["ID_DOKUMENT"]) == "0")
                {
                    Controller.Warning("Tego dokumentu nie można realizować.");
                    return;
                }

                //Przepisujemy dane z dokumentu powiązanego
                base["ID_NAGLOWEK_POWIAZANY"].Value = powiazany["ID_NAGLOWEK"];                    //Dokument powiązany
                // The source's header and document type IDs are stored so the new document keeps a
                // link back to what it corrects or fulfils.
                base["ID_DOKUMENT_POWIAZANY"].Value = powiazany["ID_DOKUMENT"];
                base["ID_PLATNIK"].Value = powiazany["ID_PLATNIK"];                                //Kontrahent
                base["ID_KONTRAHENT"].Value = powiazany["ID_KONTRAHENT"];
                base["MIEJSCE_WYSTAWIENIA"].Value = powiazany["MIEJSCE_WYSTAWIENIA"];
                base["OSOBA_WYSTAWIAJACA"].Value = powiazany["OSOBA_WYSTAWIAJACA"];                //Osoba wystawiająca
                base["OSOBA_ODBIERAJACA"].Value = powiazany["OSOBA_ODBIERAJACA"];                  //Osoba odbierająca
                // The source's issue and sale dates go into the correction date fields; this
                // document's own DATA_WYSTAWIENIA and DATA_SPRZEDAZY are left as they were.
                base["DATA_KOREKTY"].Value = powiazany["DATA_WYSTAWIENIA"];                        //Data wystawienia
                base["DATA_SPRZEDAZY_KOREKTY"].Value = powiazany["DATA_SPRZEDAZY"];                //Data sprzedaży
                base["NUMER_KOREKTY"].Value = powiazany["NUMER"];                                  //Numer
                base["KSEF_KORYGOWANA"].Value = powiazany["KSEF_REFERENCE_NUMBER"];                //KSEF dokumentu który koryguje
                base["NUMER_DODATKOWY"].Value = powiazany["NUMER_DODATKOWY"];                      //Oryginalny numer dodatkowy
                base["PLATNIK_NAZWA"].Value = powiazany["PLATNIK_NAZWA"];                          //Nabywca
                base["PLATNIK_NIP"].Value = powiazany["PLATNIK_NIP"];                              //NIP
                base["PLATNIK_ADRES"].Value = powiazany["PLATNIK_ADRES"];                          //Adres
                base["PLATNIK_KOD"].Value = powiazany["PLATNIK_KOD"];                              //Kod
                base["PLATNIK_MIEJSCOWOSC"].Value = powiazany["PLATNIK_MIEJSCOWOSC"];              //Poczta
                base["PLATNIK_GLN"].Value = powiazany["PLATNIK_GLN"];                              //GLN
                base["PLATNIK_KRAJ"].Value = powiazany["PLATNIK_KRAJ"];                            //Kraj
                base["ADRESAT_NAZWA"].Value = powiazany["ADRESAT_NAZWA"];                          //Odbiorca
                base["ADRESAT_ADRES"].Value = powiazany["ADRESAT_ADRES"];                          //Adres
                base["ADRESAT_KOD"].Value = powiazany["ADRESAT_KOD"];                              //Kod
                base["ADRESAT_MIEJSCOWOSC"].Value = powiazany["ADRESAT_MIEJSCOWOSC"];              //Poczta
                base["ADRESAT_GLN"].Value = powiazany["ADRESAT_GLN"];                              //GLN
                base["ADRESAT_KRAJ"].Value = powiazany["ADRESAT_KRAJ"];                            //Kraj
                base["ADRESAT_EMAIL"].Value = powiazany["ADRESAT_EMAIL"];                          //E-mail
                base["PODMIOT3_NIP"].Value = powiazany["PODMIOT3_NIP"];                            //Dodatkowy podmiot
                base["PODMIOT3_NAZWA"].Value = powiazany["PODMIOT3_NAZWA"];
                base["PODMIOT3_ADRES"].Value = powiazany["PODMIOT3_ADRES"];
                base["PODMIOT3_KOD"].Value = powiazany["PODMIOT3_KOD"];
                base["PODMIOT3_MIEJSCOWOSC"].Value = powiazany["PODMIOT3_MIEJSCOWOSC"];
                base["PODMIOT3_GLN"].Value = powiazany["PODMIOT3_GLN"];
                base["PODMIOT3_KRAJ"].Value = powiazany["PODMIOT3_KRAJ"];
                base["PLATNOSC_IDENTYFIKATOR"].Value = powiazany["PLATNOSC_IDENTYFIKATOR"];        //Płatność
                base["ZAPLACONO"].Value = powiazany["ZAPLACONO"];                                  //Zapłacono
                base["DNI_TERMIN"].Value = powiazany["DNI_TERMIN"];                                //Dni na zapłatę
                // The due date is counted from this editor's own date, not copied from the source.
                // Example: issued on the 10th with DNI_TERMIN 14 gives the 24th.
                if (!Dokument.FakturaRR(base["ID_DOKUMENT"].AsLong))
                {
                    // Documents that are not RR invoices count from the issue date and also take
                    // the bank account, SWIFT and bank name from the source.
                    base["DATA_TERMIN"].Value = base["DATA_WYSTAWIENIA"].AsDateTime.AddDays(base["DNI_TERMIN"].AsInt);
                    base["KONTO"].Value = powiazany["KONTO"];															//Konto
                    base["SWIFT"].Value = powiazany["SWIFT"];															//SWIFT
                    base["BANK"].Value = powiazany["BANK"];
                }
                else
                {
                    // RR invoices count the payment term from the sale date instead, and they do
                    // not copy any bank fields.
                    base["DATA_TERMIN"].Value = base["DATA_SPRZEDAZY"].AsDateTime.AddDays(base["DNI_TERMIN"].AsInt);
                }
                base["UWAGI"].Value = powiazany["UWAGI"];                                          //Uwagi
                base["UWAGI_UKRYTE"].Value = powiazany["UWAGI_UKRYTE"];                            //Uwagi ukryte
                base["WALUTA_IDENTYFIKATOR"].Value = powiazany["WALUTA_IDENTYFIKATOR"];            //Waluta
                base["WALUTA_SYMBOL"].Value = powiazany["WALUTA_SYMBOL"];
                base["WALUTA_KURS"].Value = powiazany["WALUTA_KURS"];
                base["WALUTA_PRZELICZNIK"].Value = powiazany["WALUTA_PRZELICZNIK"];
                base["WALUTA_DATA"].Value = powiazany["WALUTA_DATA"];
                base["WALUTA_TABELA"].Value = powiazany["WALUTA_TABELA"];
                // The correction exchange-rate fields start with the same rate, converter, date
                // and table as the source, so a correction begins with both rates equal.
                base["WALUTA_KURS_KOREKTA"].Value = powiazany["WALUTA_KURS"];
                base["WALUTA_PRZELICZNIK_KOREKTA"].Value = powiazany["WALUTA_PRZELICZNIK"];
                base["WALUTA_DATA_KOREKTA"].Value = powiazany["WALUTA_DATA"];
                base["WALUTA_TABELA_KOREKTA"].Value = powiazany["WALUTA_TABELA"];
                base["WYLICZANIE"].Value = powiazany["WYLICZANIE"];
                base["ZALICZKA"].Value = powiazany["ZALICZKA"];
                base["ZALICZKA_PLN"].Value = powiazany["ZALICZKA_PLN"];
                base["ZALICZKA"].Value = powiazany["ZALICZKA"];
                base["ZALICZKA_PLN"].Value = powiazany["ZALICZKA_PLN"];
                // The advance to return is set to the source's full advance amount, both in the
                // document currency and in PLN.
                base["ZALICZKA_ZWROT"].Value = powiazany["ZALICZKA"];
                base["ZALICZKA_ZWROT_PLN"].Value = powiazany["ZALICZKA_PLN"];
                base["ROLNIK_DOWOD_NUMER"].Value = powiazany["ROLNIK_DOWOD_NUMER"];
                base["ROLNIK_DOWOD_ORGAN"].Value = powiazany["ROLNIK_DOWOD_ORGAN"];
                base["ROLNIK_DOWOD_DATA"].Value = powiazany["ROLNIK_DOWOD_DATA"];
                base["RABAT_OD_WARTOSCI"].Value = powiazany["RABAT_OD_WARTOSCI"];
                // Split payment is set only when this document type allows it. In that case it is
                // on if the source had it or if the DomyslneSplitPayment setting is true;
                // otherwise it is false.
                base["SPLIT_PAYMENT"].Value = Dokument.JestSplitPayment(base["ID_DOKUMENT"].AsLong) && (Utils.ToBool(powiazany["SPLIT_PAYMENT"]) || Settings.ReadBool("Dokumenty", "DomyslneSplitPayment", false));
                base["KSEF_KORYGOWANA"].Value = powiazany["KSEF_REFERENCE_NUMBER"];                //KSEF dokumentu który koryguje
                base["JST"].Value = powiazany["JST"];										 	   //Jednostka sektora (nabywca jest JST)    
                base["GRUPA_VAT"].Value = powiazany["GRUPA_VAT"];								   //Nabywca jest grupą VAT       
                base["PODMIOT_POWIAZANY"].Value = powiazany["PODMIOT_POWIAZANY"];                  //Nabywca jest powiązany

                //Pozycje
                DotyczyDokumentow(view.SelectedRows);
                // A correction copies items from the first selected row only. A fulfilment passes
                // all selected rows.
                if (Dokument.Korekta(base["ID_DOKUMENT"].AsLong))
                {
                    PrzepiszPozycjeKorekty(Utils.ToLong(view.SelectedRows[0]["ID_NAGLOWEK"]), true);    //Tylko jeżeli jedna faktura
                }
                else
                {
                    // The last argument is true only when the source and this document use the
                    // same currency identifier, compared as strings.
                    PrzepiszPozycjeRealizowanego(view.SelectedRows, view.SelectedRowsIds, true, powiazany["WALUTA_IDENTYFIKATOR"].ToString() == base["WALUTA_IDENTYFIKATOR"].AsString);
                }
                // The VAT summary is rebuilt after the items change. The items grid is reopened
                // only if it exists, so the editor also works without it.
                ObliczZestawienieVAT(true);
                if (browserPozycje != null)
                {
                    browserPozycje.Open();
                }
            }
        }

        /// <summary>
        /// Odczyt kodu z bazy danych
        /// </summary>
        /// <param name="code">Odczytany kod kreskowy</param>
        public override bool BarcodeRead(string code)
        {
            // The stock card is found by exact EAN match. The joins add the unit identifier and
            // the VAT rate and identifier, and left outer joins keep cards that have no unit or
            // VAT record.
            DataRow kartoteka = DataBase.TopSelect("K.*, J.IDENTYFIKATOR AS JM, V.STAWKA AS VAT_STAWKA, V.IDENTYFIKATOR AS VAT_IDENTYFIKATOR",
                "(KARTOTEKA K LEFT OUTER JOIN JM J ON J.ID_JM = K.ID_JM) LEFT OUTER JOIN VAT V ON V.ID_VAT = K.ID_VAT",
                DataFunctions.WhereEquals("K.EAN", code),
                "", "");
            // When no card matches, the user is warned and false is returned, with nothing
            // inserted.
            if (kartoteka != null)
            {
                // The item lookup key is this header plus the stock card, so scanning the same
                // code again updates the existing line instead of adding a second one.
                DataRow nowaPozycja = DataFunctions.InsertUpdateIfExists("POZYCJA",
                    string.Format("ID_NAGLOWEK = {0} AND ID_KARTOTEKA = {1}", Id, kartoteka["ID_KARTOTEKA"]),
                    delegate (DataRow pozycja)
                    {
                        pozycja["ID_NAGLOWEK"] = Id;
                        pozycja["ID_KARTOTEKA"] = kartoteka["ID_KARTOTEKA"];
                        // Only a row not yet in a table gets a line number: the highest LP on this
                        // header plus one. For example, if the max is 4 the new line gets 5. An
                        // updated line keeps its number.
                        if (pozycja.RowState == DataRowState.Detached)
                        {
                            pozycja["LP"] = Utils.ToInt(DataFunctions.Max("LP", "POZYCJA", "ID_NAGLOWEK = " + Id)) + 1;
                        }
                        pozycja["NAZWA"] = kartoteka["NAZWA"];
                        pozycja["PKWIU"] = kartoteka["PKWIU"];
                        pozycja["PKOB"] = kartoteka["PKOB"];
                        pozycja["KOD"] = kartoteka["KOD"];
                        pozycja["EAN"] = kartoteka["EAN"];
                        pozycja["JM_IDENTYFIKATOR"] = kartoteka["JM"];
                        // Each scan adds one to the line's quantity. Three scans of the same code
                        // give a quantity that is three higher than before the first scan.
                        pozycja["ILOSC"] = Utils.ToDecimal(pozycja["ILOSC"]) + 1;
                        pozycja["MNOZNIK"] = dokument["MNOZNIK"];
                        pozycja["CENA"] = Utils.ToDecimal(kartoteka["CENA1"]);                                 //Uwaga! Te przypisania musza być w takiej kolejności, 
                        pozycja["CENA_BRUTTO"] = Utils.ToDecimal(kartoteka["CENA_BRUTTO1"]);                   //ponieważ wyliczana cena brutto musi być przypisana po cenie netto
                        pozycja["VAT_STAWKA"] = kartoteka["VAT_STAWKA"];
                        pozycja["VAT_IDENTYFIKATOR"] = kartoteka["VAT_IDENTYFIKATOR"];
                        // The payer's discount is written only when it is above zero; otherwise
                        // the line keeps whatever RABAT it already had.
                        if (base["PLATNIK_RABAT"].AsDecimal > 0)
                        {
                            pozycja["RABAT"] = base["PLATNIK_RABAT"].AsDecimal;
                        }
                        // Discounted prices and net, VAT and gross values are computed from the
                        // values just set. The document is converted to PLN with the header's
                        // WALUTA_KURS, and its margin and correction flags are passed in.
                        kalkulatorCen.ObliczWartosci(base["WYLICZANIE"].AsInt, base["RABAT_OD_WARTOSCI"].AsBoolean,
                            Utils.ToDecimal(pozycja["CENA_ZAKUPU"]), Utils.ToDecimal(pozycja["CENA"]), Utils.ToDecimal(pozycja["CENA_BRUTTO"]), Utils.ToDecimal(pozycja["RABAT"]),
                            Utils.ToDecimal(pozycja["ILOSC"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]),
                            out decimal nettoRabat, out decimal bruttoRabat, out decimal wartoscNetto, out decimal wartoscVat, out decimal wartoscBrutto,
                            out decimal wartoscNettoPLN, out decimal wartoscVatPLN, out decimal wartoscBruttoPLN,
                            base["WALUTA_KURS"].AsDecimal, Dokument.Marza(base["ID_DOKUMENT"].AsLong), Dokument.Korekta(base["ID_DOKUMENT"].AsLong));
                        pozycja["CENA_NETTO_RABAT"] = nettoRabat;
                        pozycja["CENA_BRUTTO_RABAT"] = bruttoRabat;
                        pozycja["WARTOSC_NETTO"] = wartoscNetto;
                        pozycja["WARTOSC_VAT"] = wartoscVat;
                        pozycja["WARTOSC_BRUTTO"] = wartoscBrutto;
                        pozycja["WARTOSC_NETTO_PLN"] = wartoscNettoPLN;
                        pozycja["WARTOSC_VAT_PLN"] = wartoscVatPLN;
                        pozycja["WARTOSC_BRUTTO_PLN"] = wartoscBruttoPLN;
                        pozycja["RYCZALT_KOLUMNA"] = kartoteka["RYCZALT_KOLUMNA"];
                        pozycja["RYCZALT_UWAGI"] = kartoteka["RYCZALT_UWAGI"];
                        pozycja["KSIEGA_KOLUMNA_PRZYCHOD"] = kartoteka["KSIEGA_KOLUMNA_PRZYCHOD"];
                        pozycja["KSIEGA_OPIS_PRZYCHOD"] = kartoteka["KSIEGA_OPIS_PRZYCHOD"];
                        pozycja["KSIEGA_UWAGI_PRZYCHOD"] = kartoteka["KSIEGA_UWAGI_PRZYCHOD"];
                        pozycja["KSIEGA_KOLUMNA_ROZCHOD"] = kartoteka["KSIEGA_KOLUMNA_ROZCHOD"];
                        pozycja["KSIEGA_OPIS_ROZCHOD"] = kartoteka["KSIEGA_OPIS_ROZCHOD"];
                        pozycja["KSIEGA_UWAGI_ROZCHOD"] = kartoteka["KSIEGA_UWAGI_ROZCHOD"];
                        pozycja["KSIEGA_BADANIA_OPIS"] = kartoteka["KSIEGA_BADANIA_OPIS"];
                    });
                // The main line must be posted before the loop below, because the components read
                // its ID_POZYCJA and ILOSC.
                DataBase.Post(nowaPozycja);
                // Each component of the scanned card becomes a separate line, added through
                // EditorPozycja rather than written directly.
                foreach (DataRow kartotekaSkladnik in DataBase.Select("*", "KARTOTEKA_SKLADNIK", string.Format("ID_KARTOTEKA = {0}", nowaPozycja["ID_KARTOTEKA"]), "", "", 0, 0).Rows)
                {
                    EditorPozycja skladnik = new EditorPozycja();														//Wstawiamy pustą pozycję
                    skladnik.Naglowek = this;
                    skladnik["ID_NAGLOWEK"].Value = Id;
                    skladnik.Insert();
                    skladnik["ID_KARTOTEKA"].Value = kartotekaSkladnik["ID_SKLADNIK"];									//Setujemy ID_KARTOTEKA w samym edytorze, bo wymaga ono przeliczenia ceny
                    // Component quantity is the per-unit amount times the parent line's total
                    // quantity. For example, 2 per set and a parent quantity of 3 give 6.
                    skladnik["ILOSC"].Value = Utils.ToFloat(kartotekaSkladnik["ILOSC"]) * Utils.ToFloat(nowaPozycja["ILOSC"]);
                    skladnik["SKLADNIK"].Value = true;																	//Flaga rozróżnia składniki od normalnych pozycji
                    skladnik["ID_POZYCJA_DOTYCZY"].Value = nowaPozycja["ID_POZYCJA"];									//Wskazujemy z jakiej pozycji składnik pochodzi
                    // A component whose price stays empty after its card is set gets a price of
                    // zero before Commit.
                    if (skladnik["CENA"].IsNull)
                    {
                        skladnik["CENA"].Value = 0;
                    }
                    skladnik.Commit();
                }
                // Stock levels for the scanned card are recalculated as of now, but only when the
                // JestSprzedazMagazyn flag is set.
                if (Faktura.JestSprzedazMagazyn)
                {
                    Magazyn.PrzeliczStanyMagazynowe(kartoteka["ID_KARTOTEKA"].ToString(), false, 0, DateTime.Now);
                }
                // The VAT summary is rebuilt and the grid reopened so the new or changed line
                // shows with updated totals.
                ObliczZestawienieVAT(true);
                browserPozycje.Open();																					//Odświeżamy pozycje
                browserPozycje.Id = Utils.ToLong(nowaPozycja["ID_POZYCJA"]);											//Wskazujemy kursorem wstawioną pozycję
                return true;
            }
            else
            {
                Controller.Warning("W bazie danych nie znaleziono towaru o podanym kodzie kreskowym.");
                return false;
            }
        }

        /// <summary>
        /// Ponowne przeliczenie wartości nagłówka w oparciu o zmieniony sposób zaokrąglenia
        /// </summary>
        public void PrzeliczDokument(bool odswiez)
        {
            // Only rows with DOTYCZY_DOKUMENTU false are recalculated. Rows flagged true keep
            // their stored values.
            foreach (DataRow pozycja in DataBase.Select("*", "POZYCJA", "DOTYCZY_DOKUMENTU = FALSE AND ID_NAGLOWEK = " + Id, "", "", 0, 0).Rows)
            {
                decimal nettoRabat, bruttoRabat, wartoscNetto, wartoscVat, wartoscBrutto, wartoscNettoPLN, wartoscVatPLN, wartoscBruttoPLN;
                decimal kursPrzeliczenia;
                // For a correction, lines that are not differential use the correction exchange
                // rate. Differential lines, and every line of other document types, use the main
                // WALUTA_KURS.
                if (Dokument.Korekta(base["ID_DOKUMENT"].AsLong) && !Utils.ToBool(pozycja["ROZNICOWA"]))												//Dokumenty korygujące
                {
                    kursPrzeliczenia = base["WALUTA_KURS_KOREKTA"].AsDecimal;
                }
                else                                                                                    //Pozostałe dokumenty
                {
                    kursPrzeliczenia = base["WALUTA_KURS"].AsDecimal;
                }
                // Quantity, prices, discount and VAT rate are read unchanged from the stored row;
                // only the derived prices and values below are replaced.
                kalkulatorCen.ObliczWartosci(base["WYLICZANIE"].AsInt, base["RABAT_OD_WARTOSCI"].AsBoolean,
                    Utils.ToDecimal(pozycja["CENA_ZAKUPU"]), Utils.ToDecimal(pozycja["CENA"]), Utils.ToDecimal(pozycja["CENA_BRUTTO"]), Utils.ToDecimal(pozycja["RABAT"]),
                    Utils.ToDecimal(pozycja["ILOSC"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]),
                    out nettoRabat, out bruttoRabat, out wartoscNetto, out wartoscVat, out wartoscBrutto,
                    out wartoscNettoPLN, out wartoscVatPLN, out wartoscBruttoPLN, kursPrzeliczenia,
                    Dokument.Marza(base["ID_DOKUMENT"].AsLong), Dokument.Korekta(base["ID_DOKUMENT"].AsLong));
                // BeginEdit is called before the assignments, and each line is posted on its own,
                // so every row is saved as soon as it is recalculated.
                pozycja.BeginEdit();
                pozycja["CENA_NETTO_RABAT"] = nettoRabat;
                pozycja["CENA_BRUTTO_RABAT"] = bruttoRabat;
                pozycja["WARTOSC_NETTO"] = wartoscNetto;
                pozycja["WARTOSC_VAT"] = wartoscVat;
                pozycja["WARTOSC_BRUTTO"] = wartoscBrutto;
                pozycja["WARTOSC_NETTO_PLN"] = wartoscNettoPLN;
                pozycja["WARTOSC_VAT_PLN"] = wartoscVatPLN;
                pozycja["WARTOSC_BRUTTO_PLN"] = wartoscBruttoPLN;
                DataBase.Post(pozycja);
            }
            // The odswiez flag is passed to the VAT summary; the items grid is reopened only when
            // it exists.
            ObliczZestawienieVAT(odswiez);
            if (browserPozycje != null)
            {
                browserPozycje.Open();
            }
        }

        /// <summary>
        /// Funkcja decyduje czy w danym momencie należy zapisać kontrahenta
        /// </summary>
        public bool KontrahentDoZapisu()
        {
            // All four conditions must hold: the ZapisKontrah setting is on, the header has no
            // contractor ID, the payer name is not blank after trimming, and the document is not
            // internal. A name of only spaces trims to length 0 and gives false.
            return Settings.ReadBool("Dokumenty", "ZapisKontrah", false) && base["ID_KONTRAHENT"].IsNull && base["PLATNIK_NAZWA"].AsString.Trim().Length > 0 && !Dokument.Wewnetrzny(base["ID_DOKUMENT"].AsLong);
        }

        /// <summary>
        /// Zapisanie kontrahenta z dotychczasowymi danymi
        /// </summary>
        public void ZapiszKontrahenta()
        {
            // The new contractor takes the payer's identity and address, the recipient block, the
            // e-mail address and the VAT-status flags shown on the document.
            DataRow nowyKontrahent = DataBase.Insert("KONTRAHENT",
                delegate (DataRow kontrahent)
                {
                    kontrahent["ID_KONTRAHENT_KATEGORIA"] = 1000; //Rozliczenia
                    kontrahent["PESEL"] = base["PLATNIK_PESEL"].Value;
                    kontrahent["NIP"] = base["PLATNIK_NIP"].Value;
                    kontrahent["NAZWA"] = base["PLATNIK_NAZWA"].Value;
                    kontrahent["ADRES"] = base["PLATNIK_ADRES"].Value;
                    kontrahent["KOD"] = base["PLATNIK_KOD"].Value;
                    kontrahent["MIEJSCOWOSC"] = base["PLATNIK_MIEJSCOWOSC"].Value;
                    kontrahent["GLN"] = base["PLATNIK_GLN"].Value;
                    // Country IDs are found by matching the country name text in KRAJ; the name is
                    // not converted to any other key first.
                    kontrahent["ID_KRAJ"] = Utils.ToDBValue(DataBase.SimpleSelect("ID_KRAJ", "KRAJ", DataFunctions.WhereEquals("NAZWA", base["PLATNIK_KRAJ"].AsString), "", ""));
                    kontrahent["ADRESAT_NAZWA"] = base["ADRESAT_NAZWA"].Value;
                    kontrahent["ADRESAT_ADRES"] = base["ADRESAT_ADRES"].Value;
                    kontrahent["ADRESAT_KOD"] = base["ADRESAT_KOD"].Value;
                    kontrahent["ADRESAT_MIEJSCOWOSC"] = base["ADRESAT_MIEJSCOWOSC"].Value;
                    kontrahent["ADRESAT_GLN"] = base["ADRESAT_GLN"].Value;
                    kontrahent["ID_ADRESAT_KRAJ"] = Utils.ToDBValue(DataBase.SimpleSelect("ID_KRAJ", "KRAJ", DataFunctions.WhereEquals("NAZWA", base["ADRESAT_KRAJ"].AsString), "", ""));
                    kontrahent["EMAIL"] = base["ADRESAT_EMAIL"].Value;
                    // The supplier and recipient flags follow the document's direction, so an
                    // income document marks the contractor as a supplier and an outgoing one as a
                    // recipient.
                    kontrahent["RODZAJ_DOSTAWCA"] = Dokument.Przychod(base["ID_DOKUMENT"].AsLong);
                    kontrahent["RODZAJ_ODBIORCA"] = Dokument.Rozchod(base["ID_DOKUMENT"].AsLong);
                    kontrahent["JST"] = base["JST"].AsBoolean;
                    kontrahent["GRUPA_VAT"] = base["GRUPA_VAT"].AsBoolean;
                    kontrahent["SPLIT_PAYMENT"] = base["SPLIT_PAYMENT"].AsBoolean;
                    kontrahent["PODMIOT_POWIAZANY"] = base["PODMIOT_POWIAZANY"].AsBoolean;
                    kontrahent["CENA"] = 1;
                });
            // The contractor is posted before its ID_KONTRAHENT is copied into the header row.
            DataBase.Post(nowyKontrahent);
            base.DataRow.BeginEdit();
            // The header row is edited and posted directly, so the link is saved at once and does
            // not wait for the editor's own save.
            base.DataRow["ID_KONTRAHENT"] = nowyKontrahent["ID_KONTRAHENT"];
            DataBase.Post(base.DataRow);
        }
    }
}
