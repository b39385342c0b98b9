/*
 * Sets up an application module built around employees, contracts, attendance and payroll. The
 * constructor fixes its display strings and trial length. The Create, AddRelations and
 * SetDefaultSettings overrides register its windows, its table pairs and the defaults of its
 * settings on the Main base class. Two private routines work on the database directly through
 * DataBase.Command. One rebuilds PRACOWNIK rows from the names and PESEL values stored on UMOWA
 * rows and relinks contracts, attendance and payroll rows to them. The other deletes attendance
 * and payroll data lying outside each contract's dates and adjusts expiry dates.
 */
using System;
using System.Data;
using System.Linq;
using TalroVia.Rachunek;
using Galnevex.Library;
using Microsoft.Win32;

namespace TalroVia.KadryPlace
{
    public partial class KadryPlace : Main
    {
        /// <summary>
        /// Only sets inherited properties: the two display strings and a 30-day trial length on
        /// License; nothing here reads settings or the database.
        /// </summary>
        public KadryPlace()
        {
            Title = "Pakiet Przedsiębiorcy";
            Subtitle = "Kadry i płace";
            License.TrialDays = 30;
        }

        /// <summary>
        /// Builds the main window at 1000 by 666, then registers its entries in call order: nine
        /// typed top-level windows, a caption-only group followed by seven AddSubWindow calls, and
        /// finally the configuration window.
        /// </summary>
        protected override void Create()
        {         
            SetDefualtSize(1000, 666);

            // Configuration is assigned only when the stored DaneFirmy/NazwaFirmy value equals the
            // empty string, which is also the third argument given to ReadString; any other
            // company name leaves Configuration as it was.
            if (Settings.ReadString("DaneFirmy", "NazwaFirmy", "") == "")
                Configuration = typeof(EditorDaneFirmy);
            Ksiegowanie.Detekcja();

            // Only this first window passes true in place of an OptionActions value; the others
            // pass Edit, except the calculator, which passes View.
            AddWindow(typeof(BrowserPracownicy), "Pracownicy", "pracownicy.png", true);
            AddWindow(typeof(BrowserUmowy), "Umowy", "umowy.png", OptionActions.Edit);
            AddWindow(typeof(BrowserListyObecnosci), "Obecności", "obecnosci.png", OptionActions.Edit);
            AddWindow(typeof(BrowserPlace), "Listy płac", "wyplaty.png", OptionActions.Edit);
            AddWindow(typeof(BrowserEdeklaracje), "E-deklaracje", "edeklaracje.png", OptionActions.Edit);
            AddWindow(typeof(BrowserDeklaracjeZUS), "Deklaracje ZUS", "zus.png", OptionActions.Edit);
            AddWindow(typeof(BrowserWzorceUmow), "Wzorce umów", "wzorceumow.png", OptionActions.Edit);
            AddWindow(typeof(ReportsKadryPlace), "Zestawienia", "zestawienia.png", OptionActions.Edit);
            AddWindow(typeof(EditorKalkulatorPlac), "Kalkulator płac", "calculator.png", OptionActions.View);

            // Unlike the entries above, this one gets no window type, only a caption and an icon;
            // each typed AddSubWindow call below uses AddDelete.
            AddWindow("Słowniki", "slowniki.png");
            AddSubWindow(typeof(BrowserDzialy), "Działy lub jednostki organizacyjne...", "dzialy.png", OptionActions.AddDelete);
            AddSubWindow(typeof(BrowserStanowiska), "Stanowiska służbowe...", "stanowiska.png", OptionActions.AddDelete);
            // The only AddSubWindow call without arguments, placed between the BrowserStanowiska
            // and BrowserKraje entries.
            AddSubWindow();
            AddSubWindow(typeof(BrowserKraje), "Kraje...", "kraje.png", OptionActions.AddDelete);
            AddSubWindow(typeof(BrowserUrzedySkarbowe), "Urzędy skarbowe...", "urzedy.png", OptionActions.AddDelete);
            AddSubWindow(typeof(TreeKodyZawodow), "Kody zawodów...", "kodyzawodow.png", OptionActions.AddDelete);
            AddSubWindow(typeof(BrowserTytulyUbezpieczen), "Kody tytułów ubezpieczeń...", "kodyubezpieczenia.png", OptionActions.AddDelete);

            // Registered after the dictionary entries, so it is the last entry Create adds.
            AddWindow(typeof(ConfigurationKadryPlace), "Konfiguracja", "configure.png", OptionActions.Edit);
        }

        /// <summary>
        /// Declares three table pairs. UMOWA is paired with both WYPLATA and OBECNOSC, and OBECNOSC
        /// with OBECNOSC_DZIEN. UsunNadmiaroweDane follows the same links in its SQL: it reaches
        /// OBECNOSC and WYPLATA through ID_UMOWA and OBECNOSC_DZIEN through ID_OBECNOSC.
        /// </summary>
        protected override void AddRelations()
        {
            AddRelation("UMOWA", "WYPLATA");
            AddRelation("UMOWA", "OBECNOSC");
            AddRelation("OBECNOSC", "OBECNOSC_DZIEN");
        }

        /// <summary>
        /// Calls the base defaults first. It then gives module defaults through SetDefault for the
        /// sections Preferencje, Wlasciciel, Ksiegowanie, Umowy and Pracownicy, and per-user grid
        /// layouts and browser panel flags through SetUserDefault.
        /// </summary>
        protected override void SetDefaultSettings()
        {
            base.SetDefaultSettings();

            Settings.SetDefault("Preferencje", "Dodatek1", "Dodatek funkcyjny");
            Settings.SetDefault("Preferencje", "Dodatek2", "Dodatek stażowy");
            Settings.SetDefault("Preferencje", "Dodatek3", "Premia uznaniowa");
            // The L4 and Nadgodzinach flags of each of the three additions take their default from
            // the shared keys UwzglednijDodatkiPrzyChorobowym and
            // UwzglednijDodatkiPrzyNadgodzinach, read with true as the fallback argument. The
            // Urlopach flags are plain true. UwzglednijDodatkiPrzyChorobowym gets its own default
            // only further down, so these reads come before it and rely on that true argument.
            Settings.SetDefault("Preferencje", "Dodatek1UwzgledniajPrzyL4", Settings.ReadBool("Preferencje", "UwzglednijDodatkiPrzyChorobowym", true));
            Settings.SetDefault("Preferencje", "Dodatek1UwzgledniajPrzyUrlopach", true);
            Settings.SetDefault("Preferencje", "Dodatek1UwzgledniajPrzyNadgodzinach", Settings.ReadBool("Preferencje", "UwzglednijDodatkiPrzyNadgodzinach", true));
            Settings.SetDefault("Preferencje", "Dodatek2UwzgledniajPrzyL4", Settings.ReadBool("Preferencje", "UwzglednijDodatkiPrzyChorobowym", true));
            Settings.SetDefault("Preferencje", "Dodatek2UwzgledniajPrzyUrlopach", true);
            Settings.SetDefault("Preferencje", "Dodatek2UwzgledniajPrzyNadgodzinach", Settings.ReadBool("Preferencje", "UwzglednijDodatkiPrzyNadgodzinach", true));
            Settings.SetDefault("Preferencje", "Dodatek3UwzgledniajPrzyL4", Settings.ReadBool("Preferencje", "UwzglednijDodatkiPrzyChorobowym", true));
            Settings.SetDefault("Preferencje", "Dodatek3UwzgledniajPrzyUrlopach", true);
            Settings.SetDefault("Preferencje", "Dodatek3UwzgledniajPrzyNadgodzinach", Settings.ReadBool("Preferencje", "UwzglednijDodatkiPrzyNadgodzinach", true));

            Settings.SetDefault("Preferencje", "StosujStanowiskaSluzbowe", false);
            Settings.SetDefault("Preferencje", "StosujDzialy", false);
            Settings.SetDefault("Preferencje", "SwiadczeniaPodlegajaceZUS", "Inne świadczenia podlegające ZUS, ale niepodl. PDOF");
            Settings.SetDefault("Preferencje", "SwiadczeniaPodlegajacePDOF", "Inne świadczenia podlegające PDOF, niepodl. ZUS");
            Settings.SetDefault("Preferencje", "Inne1", "Składka grupowego ubezpieczenia na życie");
            Settings.SetDefault("Preferencje", "Inne2", "Inne");
            // DzienWyplaty and the other bare numbers in this section are stored as int values.
            Settings.SetDefault("Preferencje", "DzienWyplaty", 10);
            Settings.SetDefault("Preferencje", "WyplataMiesiacPracy", false);            
            Settings.SetDefault("Preferencje", "UmowaZlecenieZUS", true);
            Settings.SetDefault("Preferencje", "LiczenieWypowiedzeniaUmZlec", 1);
            Settings.SetDefault("Preferencje", "ChorobowePracodawca", false);
            Settings.SetDefault("Preferencje", "UmowyZlecenieEwidencja", true);
            Settings.SetDefault("Preferencje", "DrukujGodzinyPracy", true);
            Settings.SetDefault("Preferencje", "PominZerowych", false);
            Settings.SetDefault("Preferencje", "StandardowyProcentUbWypadkowe", true);
            Settings.SetDefault("Preferencje", "UwzglednijDodatkiPrzyChorobowym", true);
            Settings.SetDefault("Preferencje", "EwidencjaGodzinowa", true);
            // The m-suffixed values here (PracodawcaPPK, ProcentPrzestoju, Wypadkowe) are decimal
            // literals, so code reading these keys must expect decimal rather than int.
            Settings.SetDefault("Preferencje", "PracodawcaPPK", 1.5m);
            Settings.SetDefault("Preferencje", "InneObciazenia1", "Dodatki");
            Settings.SetDefault("Preferencje", "InneObciazenia2", "Inne świadczenia");
            Settings.SetDefault("Preferencje", "OdliczajPPK", false);
            Settings.SetDefault("Preferencje", "ProcentPrzestoju", 50m);
            Settings.SetDefault("Preferencje", "ObnizajZaliczke", false);
            Settings.SetDefault("Preferencje", "UwzgledniajWolne50", false);
            Settings.SetDefault("Preferencje", "TerminPlatnosci", 0);
            Settings.SetDefault("Preferencje", "Wypadkowe", 1.6700m);

            // In this section the amounts from Podstawa to Zdrowotne are decimal literals and
            // Podatek is the int 0. ZdrowotnePodstawa and every ZdrowotneRoczne key default to the
            // string "0" rather than a number.
            Settings.SetDefault("Wlasciciel", "KodUbezpieczenia", "051000");
            Settings.SetDefault("Wlasciciel", "Podatek", 0);
            Settings.SetDefault("Wlasciciel", "WakacjeSkladkowe", false);
            Settings.SetDefault("Wlasciciel", "Podstawa", 4694.40m);
            Settings.SetDefault("Wlasciciel", "Emerytalne", 916.35m);
            Settings.SetDefault("Wlasciciel", "Rentowe", 375.55m);
            Settings.SetDefault("Wlasciciel", "Chorobowe", 115.01m);
            Settings.SetDefault("Wlasciciel", "Wypadkowe", 78.40m);
            Settings.SetDefault("Wlasciciel", "FunduszPracy", 115.01m);
            Settings.SetDefault("Wlasciciel", "ZdrowotnePodstawa", "0");
            Settings.SetDefault("Wlasciciel", "Zdrowotne", 524.33m);
            Settings.SetDefault("Wlasciciel", "ZeszlyRok", false);
            Settings.SetDefault("Wlasciciel", "ZdrowotneRoczneDochod", "0");
            Settings.SetDefault("Wlasciciel", "ZdrowotneRocznePodstawa", "0");
            Settings.SetDefault("Wlasciciel", "ZdrowotneRoczneSkladka", "0");
            Settings.SetDefault("Wlasciciel", "ZdrowotneRoczneZaplacone", "0");
            Settings.SetDefault("Wlasciciel", "ZdrowotneRoczneDoplata", "0");
            Settings.SetDefault("Wlasciciel", "ZdrowotneRoczneZwrot", "0");

            // Both AutomatycznaKsiegowanie and AutomatyczneKsiegowanie are defaulted to true, so
            // code reading either spelling of the key finds a value.
            Settings.SetDefault("Ksiegowanie", "AutomatycznaKsiegowanie", true);
            Settings.SetDefault("Ksiegowanie", "AutomatyczneKsiegowanie", true);

            // These keys are guarded by Settings.Exists, so the NIEOBECNOSC query runs only while
            // the name key is absent. The name and the short symbol are both taken from one
            // record, the NAZWA and SYMBOL of the row with ID_NIEOBECNOSC 31.
            if (!Settings.Exists("Preferencje", "ObecnoscInneNazwa1"))
            {
                DataRow row = DataBase.TopSelect("*", "NIEOBECNOSC", String.Format("ID_NIEOBECNOSC = {0}", 31), "", "");
                Settings.SetDefault("Preferencje", "ObecnoscInneNazwa1", row["NAZWA"].ToString());
                Settings.SetDefault("Preferencje", "ObecnoscInneSkrot1", row["SYMBOL"].ToString());
            }

            // Same as above for the second slot, reading the row with ID_NIEOBECNOSC 32. Only the
            // name key is tested, so an existing ObecnoscInneNazwa2 also skips the
            // ObecnoscInneSkrot2 default.
            if (!Settings.Exists("Preferencje", "ObecnoscInneNazwa2"))
            {
                DataRow row = DataBase.TopSelect("*", "NIEOBECNOSC", String.Format("ID_NIEOBECNOSC = {0}", 32), "", "");
                Settings.SetDefault("Preferencje", "ObecnoscInneNazwa2", row["NAZWA"].ToString());
                Settings.SetDefault("Preferencje", "ObecnoscInneSkrot2", row["SYMBOL"].ToString());
            }
            
            // Both flags in each of these two pairs default to true.
            Settings.SetDefault("Umowy", "Aktywne", true);                            
            Settings.SetDefault("Umowy", "Zakonczone", true);

            Settings.SetDefault("Pracownicy", "Zatrudnieni", true);                            
            Settings.SetDefault("Pracownicy", "Niezatrudnieni", true);

            // Per-user default column layout for BrowserEwidencjaCzasuPracy, stored as an XML
            // string. It sorts on DATA, is proportional, and has sixteen columns from DZIEN to
            // KOMENTARZ, each with display index, pixel width, proportion and visibility. Each
            // Proportion is its Width over one common divisor: 40 gives 0.0331 and 90 gives
            // 0.0744, both width/1209.
            Settings.SetUserDefault("GridColumns", "BrowserEwidencjaCzasuPracy", @"<?xml version=""1.0"" encoding=""utf-8""?>
<Name>BrowserEwidencjaCzasuPracy</Name><SortColumn>DATA</SortColumn><HeaderHeight>0</HeaderHeight><IsProportional>1</IsProportional><GridColumns><GridColumn><ColumnName>DZIEN</ColumnName><DisplayIndex>0</DisplayIndex><Width>40</Width><Proportion>0.03308519</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>DATA</ColumnName><DisplayIndex>1</DisplayIndex><Width>90</Width><Proportion>0.07444169</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>SYMBOL</ColumnName><DisplayIndex>2</DisplayIndex><Width>55</Width><Proportion>0.04549214</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>GODZINY_START</ColumnName><DisplayIndex>3</DisplayIndex><Width>117</Width><Proportion>0.09677419</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>GODZINY_KONIEC</ColumnName><DisplayIndex>4</DisplayIndex><Width>118</Width><Proportion>0.09760132</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>ILOSC_FAKTYCZNA</ColumnName><DisplayIndex>5</DisplayIndex><Width>94</Width><Proportion>0.07775021</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>NADGODZINY50</ColumnName><DisplayIndex>6</DisplayIndex><Width>101</Width><Proportion>0.08354012</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>NADGODZINY100</ColumnName><DisplayIndex>7</DisplayIndex><Width>101</Width><Proportion>0.08354012</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>SWIETA</ColumnName><DisplayIndex>8</DisplayIndex><Width>48</Width><Proportion>0.03970223</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>DNI_WOLNE</ColumnName><DisplayIndex>9</DisplayIndex><Width>59</Width><Proportion>0.04880066</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>NOCKI</ColumnName><DisplayIndex>10</DisplayIndex><Width>41</Width><Proportion>0.03391232</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>DYZUR</ColumnName><DisplayIndex>11</DisplayIndex><Width>36</Width><Proportion>0.02977667</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>MLODOCIANY</ColumnName><DisplayIndex>12</DisplayIndex><Width>57</Width><Proportion>0.04714640</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>INNE</ColumnName><DisplayIndex>13</DisplayIndex><Width>30</Width><Proportion>0.02481390</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>PRZERWA</ColumnName><DisplayIndex>14</DisplayIndex><Width>84</Width><Proportion>0.06947891</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>KOMENTARZ</ColumnName><DisplayIndex>15</DisplayIndex><Width>99</Width><Proportion>0.08188586</Proportion><Visible>1</Visible></GridColumn></GridColumns>");
            // The same sixteen columns in the same order for the preview grid inside
            // BrowserListyObecnosci, under a dotted key. Widths differ, and KOMENTARZ is widened
            // to 300, which gives a proportion of 0.2035 against a divisor of about 1474.
            Settings.SetUserDefault("GridColumns", "BrowserListyObecnosci.BrowserEwidencjaCzasuPracy.Preview", @"<?xml version=""1.0"" encoding=""utf-8""?>
<Name>BrowserListyObecnosci.BrowserEwidencjaCzasuPracy.Preview</Name><SortColumn>DATA</SortColumn><HeaderHeight>0</HeaderHeight><IsProportional>1</IsProportional><GridColumns><GridColumn><ColumnName>DZIEN</ColumnName><DisplayIndex>0</DisplayIndex><Width>57</Width><Proportion>0.03867028</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>DATA</ColumnName><DisplayIndex>1</DisplayIndex><Width>89</Width><Proportion>0.06037992</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>SYMBOL</ColumnName><DisplayIndex>2</DisplayIndex><Width>62</Width><Proportion>0.04206242</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>GODZINY_START</ColumnName><DisplayIndex>3</DisplayIndex><Width>98</Width><Proportion>0.06648575</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>GODZINY_KONIEC</ColumnName><DisplayIndex>4</DisplayIndex><Width>101</Width><Proportion>0.06852103</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>ILOSC_FAKTYCZNA</ColumnName><DisplayIndex>5</DisplayIndex><Width>78</Width><Proportion>0.05291723</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>NADGODZINY50</ColumnName><DisplayIndex>6</DisplayIndex><Width>110</Width><Proportion>0.07462687</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>NADGODZINY100</ColumnName><DisplayIndex>7</DisplayIndex><Width>105</Width><Proportion>0.07123474</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>SWIETA</ColumnName><DisplayIndex>8</DisplayIndex><Width>62</Width><Proportion>0.04206242</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>DNI_WOLNE</ColumnName><DisplayIndex>9</DisplayIndex><Width>63</Width><Proportion>0.04274084</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>NOCKI</ColumnName><DisplayIndex>10</DisplayIndex><Width>47</Width><Proportion>0.03188602</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>DYZUR</ColumnName><DisplayIndex>11</DisplayIndex><Width>57</Width><Proportion>0.03867028</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>MLODOCIANY</ColumnName><DisplayIndex>12</DisplayIndex><Width>84</Width><Proportion>0.05698779</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>INNE</ColumnName><DisplayIndex>13</DisplayIndex><Width>39</Width><Proportion>0.02645862</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>PRZERWA</ColumnName><DisplayIndex>14</DisplayIndex><Width>81</Width><Proportion>0.05495251</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>KOMENTARZ</ColumnName><DisplayIndex>15</DisplayIndex><Width>300</Width><Proportion>0.20352782</Proportion><Visible>1</Visible></GridColumn></GridColumns>");
            // All panel flags default to false. BrowserUmowy and BrowserPlace get ShowDetails plus
            // the four corner flags, BrowserListyObecnosci gets only the corner flags, and
            // BrowserWzorceUmow and BrowserEdeklaracje get only ShowDetails.
            Settings.SetUserDefault("BrowserUmowy", "ShowDetails", false);
            Settings.SetUserDefault("BrowserUmowy", "IsTreeViewLeftTop", false);
            Settings.SetUserDefault("BrowserUmowy", "IsTreeViewLeftBottom", false);
            Settings.SetUserDefault("BrowserUmowy", "IsTreeViewRightTop", false);
            Settings.SetUserDefault("BrowserUmowy", "IsTreeViewRightBottom", false);
            Settings.SetUserDefault("BrowserListyObecnosci", "IsTreeViewLeftTop", false);
            Settings.SetUserDefault("BrowserListyObecnosci", "IsTreeViewLeftBottom", false);
            Settings.SetUserDefault("BrowserListyObecnosci", "IsTreeViewRightTop", false);
            Settings.SetUserDefault("BrowserListyObecnosci", "IsTreeViewRightBottom", false);
            Settings.SetUserDefault("BrowserPlace", "ShowDetails", false);
            Settings.SetUserDefault("BrowserPlace", "IsTreeViewLeftTop", false);
            Settings.SetUserDefault("BrowserPlace", "IsTreeViewLeftBottom", false);
            Settings.SetUserDefault("BrowserPlace", "IsTreeViewRightTop", false);
            Settings.SetUserDefault("BrowserPlace", "IsTreeViewRightBottom", false);
            Settings.SetUserDefault("BrowserWzorceUmow", "ShowDetails", false);
            Settings.SetUserDefault("BrowserEdeklaracje", "ShowDetails", false);
            // Four-column default layout for BrowserTytulyUbezpieczen over k2, k3, k4 and k8,
            // sorted on k4, with k3 taking about two thirds of the width.
            Settings.SetUserDefault("GridColumns", "BrowserTytulyUbezpieczen", @"<?xml version=""1.0"" encoding=""utf-8""?>
<Name>BrowserTytulyUbezpieczen</Name><SortColumn>k4</SortColumn><HeaderHeight>0</HeaderHeight><IsProportional>1</IsProportional><GridColumns><GridColumn><ColumnName>k2</ColumnName><DisplayIndex>0</DisplayIndex><Width>55</Width><Proportion>0.05600815</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>k3</ColumnName><DisplayIndex>1</DisplayIndex><Width>659</Width><Proportion>0.67107943</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>k4</ColumnName><DisplayIndex>2</DisplayIndex><Width>125</Width><Proportion>0.12729124</Proportion><Visible>1</Visible></GridColumn><GridColumn><ColumnName>k8</ColumnName><DisplayIndex>3</DisplayIndex><Width>111</Width><Proportion>0.11303462</Proportion><Visible>1</Visible></GridColumn></GridColumns>");
            // An int default, unlike the XML and bool user defaults above it.
            Settings.SetUserDefault("BrowserListyObecnosci", "SplitterBottom", 250);
        }

        /// <summary>
        /// Rebuilds PRACOWNIK from scratch. Every link to an employee is cleared, all employee rows
        /// are deleted, and then one employee is inserted for each distinct combination of IMIE,
        /// NAZWISKO and PESEL found on contracts. Any ID_PRACOWNIK values set before the call are
        /// replaced.
        /// </summary>
        private void UtworzUmowyBezPowtorzen()
        {
            // The links are nulled first, so afterwards every UMOWA, OBECNOSC and WYPLATA row has
            // ID_PRACOWNIK NULL and none still refers to a deleted PRACOWNIK row.
            DataBase.Command("UPDATE UMOWA SET ID_PRACOWNIK = NULL");
            DataBase.Command("UPDATE OBECNOSC SET ID_PRACOWNIK = NULL");
            DataBase.Command("UPDATE WYPLATA SET ID_PRACOWNIK = NULL");
            DataBase.Command("DELETE FROM PRACOWNIK");

            // Because all links were just cleared, the ID_PRACOWNIK IS NULL filter covers every
            // contract. DISTINCT gives one row per combination: two contracts that differ only in
            // PESEL, or where one has a PESEL and the other NULL, yield separate employees.
            DataTable umowy2 = DataBase.Select("DISTINCT IMIE, NAZWISKO, PESEL", "UMOWA", "ID_PRACOWNIK IS NULL", "", "", 0, 0);
            foreach (DataRow row in umowy2.Rows)
            {
                // Single quotes are doubled so that a name containing an apostrophe stays inside
                // the SQL string literals built below.
                string imie = row["IMIE"].ToString().Replace("'", "''");
                string nazwisko = row["NAZWISKO"].ToString().Replace("'", "''");
                // A NULL PESEL has to be matched with IS NULL, because PESEL = NULL never matches
                // in SQL. Any other value is quoted and escaped like the names.
                string pesel = row["PESEL"] == DBNull.Value ? "PESEL IS NULL" : String.Format("PESEL = '{0}'", row["PESEL"].ToString().Replace("'", "''"));
                // Personal data for the new employee is copied from the first contract found with
                // the same first name, surname and PESEL.
                DataRow row2 = DataBase.TopSelect("*", "UMOWA", String.Format("IMIE = '{0}' AND NAZWISKO = '{1}' AND {2}", imie, nazwisko, pesel), "", "");
                // row2 is null when the filter finds nothing, for example when IMIE or NAZWISKO is
                // NULL: DBNull.ToString gives an empty string, and = '' does not match NULL. Such
                // contracts keep ID_PRACOWNIK NULL.
                if (row2 != null)
                {
                    // The delegate fills the new row's columns before DataBase.Insert stores it.
                    // The row it returns supplies ID_PRACOWNIK, which the delegate never sets, for
                    // the updates below.
                    DataRow pracownik = DataBase.Insert("PRACOWNIK",
                        delegate(DataRow pracownik2)
                        {                            
                            pracownik2["NAZWISKO"] = row2["NAZWISKO"];
                            pracownik2["IMIE"] = row2["IMIE"];
                            pracownik2["IMIE2"] = row2["IMIE2"];
                            pracownik2["ADRES"] = row2["ADRES"];
                            pracownik2["KOD_POCZTOWY"] = row2["KOD_POCZTOWY"];
                            pracownik2["MIEJSCOWOSC"] = row2["MIEJSCOWOSC"];
                            pracownik2["IMIE_OJCA"] = row2["IMIE_OJCA"];
                            pracownik2["IMIE_MATKI"] = row2["IMIE_MATKI"];
                            pracownik2["PESEL"] = row2["PESEL"];
                            pracownik2["NIP"] = row2["NIP"];
                            pracownik2["KONTO"] = row2["KONTO"];
                        });
                    
                    // Every contract with that first name, surname and PESEL is linked to the new
                    // employee, together with its attendance lists and payrolls, which are matched
                    // through ID_UMOWA.
                    DataTable umowy = DataBase.Select("*", "UMOWA", String.Format("IMIE = '{0}' AND NAZWISKO = '{1}' AND {2}", imie, nazwisko, pesel), "", "", 0, 0);
                    // Each contract matches exactly one DISTINCT combination, so the outer loop
                    // links it at most once, and its OBECNOSC and WYPLATA rows follow it through
                    // ID_UMOWA.
                    foreach (DataRow umowa in umowy.Rows)
                    {
                        DataBase.Command(String.Format("UPDATE UMOWA SET ID_PRACOWNIK = {0} WHERE ID_UMOWA = {1}", pracownik["ID_PRACOWNIK"], umowa["ID_UMOWA"]));
                        DataBase.Command(String.Format("UPDATE OBECNOSC SET ID_PRACOWNIK = {0} WHERE ID_UMOWA = {1}", pracownik["ID_PRACOWNIK"], umowa["ID_UMOWA"]));
                        DataBase.Command(String.Format("UPDATE WYPLATA SET ID_PRACOWNIK = {0} WHERE ID_UMOWA = {1}", pracownik["ID_PRACOWNIK"], umowa["ID_UMOWA"]));
                    }
                }
            }
        }

        /// <summary>
        /// Works through every contract. It deletes OBECNOSC_DZIEN, OBECNOSC and WYPLATA data dated
        /// before DATA_ZATRUDNIENIA. It also deletes data after DATA_WYGASNIECIA when
        /// Umowa.CzasOkreslony is true, and after DATA_ZWOLNIENIA when ZWOLNIONY is set and that
        /// date is present. It also clears year-2060 expiries and closes the contract an ANEKS row
        /// refers to.
        /// </summary>
        private void UsunNadmiaroweDane()
        {
            // All contracts are read into memory once, and the loop walks this snapshot while the
            // commands change the underlying tables.
            DataTable umowy = DataBase.Select("*", "UMOWA", "", "", "", 0, 0);
            for (int i = 0; i < umowy.Rows.Count; i++)
            {
                DataRow umowa = umowy.Rows[i];
                // Each contract gets its own try block, so a failure stops the work on that
                // contract only and the loop continues with the next one.
                try
                {
                    // Day rows are deleted first: the subquery finds them through their OBECNOSC
                    // parents, and after those parents are deleted the day rows could no longer be
                    // reached this way. Day rows are compared by DATA, lists and payrolls by ROK
                    // and MIESIAC.
                    DataBase.Command(String.Format("DELETE FROM OBECNOSC_DZIEN WHERE ID_OBECNOSC IN (SELECT ID_OBECNOSC FROM OBECNOSC WHERE ID_UMOWA = {0}) AND DATA < {1}", umowa["ID_UMOWA"], Utils.ToOADateString(Utils.ToDate(umowa["DATA_ZATRUDNIENIA"]).Date)));
                    // AND binds tighter than OR, so the test reads ROK < y OR (ROK = y AND MIESIAC
                    // < m). For a hire on day 15 of month 3, earlier months go, but the month-3
                    // list stays while its day rows for days 1 to 14 were deleted above.
                    DataBase.Command(String.Format("DELETE FROM OBECNOSC WHERE ID_UMOWA = {0} AND (ROK < {1} OR ROK = {2} AND MIESIAC < {3})", umowa["ID_UMOWA"], Utils.ToDate(umowa["DATA_ZATRUDNIENIA"]).Year, Utils.ToDate(umowa["DATA_ZATRUDNIENIA"]).Year, Utils.ToDate(umowa["DATA_ZATRUDNIENIA"]).Month));
                    DataBase.Command(String.Format("DELETE FROM WYPLATA WHERE ID_UMOWA = {0} AND (ROK < {1} OR ROK = {2} AND MIESIAC < {3})", umowa["ID_UMOWA"], Utils.ToDate(umowa["DATA_ZATRUDNIENIA"]).Year, Utils.ToDate(umowa["DATA_ZATRUDNIENIA"]).Year, Utils.ToDate(umowa["DATA_ZATRUDNIENIA"]).Month));

                    // Umowa.CzasOkreslony decides from ID_ZATRUDNIENIE whether DATA_WYGASNIECIA
                    // bounds the data. The test here uses >, so the expiry month itself is kept
                    // and only its day rows after the date are removed.
                    if (Umowa.CzasOkreslony(umowa["ID_ZATRUDNIENIE"]))
                    {
                        DataBase.Command(String.Format("DELETE FROM OBECNOSC_DZIEN WHERE ID_OBECNOSC IN (SELECT ID_OBECNOSC FROM OBECNOSC WHERE ID_UMOWA = {0}) AND DATA > {1}", umowa["ID_UMOWA"], Utils.ToOADateString(Utils.ToDate(umowa["DATA_WYGASNIECIA"]).Date)));
                        DataBase.Command(String.Format("DELETE FROM OBECNOSC WHERE ID_UMOWA = {0} AND (ROK > {1} OR ROK = {2} AND MIESIAC > {3})", umowa["ID_UMOWA"], Utils.ToDate(umowa["DATA_WYGASNIECIA"]).Year, Utils.ToDate(umowa["DATA_WYGASNIECIA"]).Year, Utils.ToDate(umowa["DATA_WYGASNIECIA"]).Month));
                        DataBase.Command(String.Format("DELETE FROM WYPLATA WHERE ID_UMOWA = {0} AND (ROK > {1} OR ROK = {2} AND MIESIAC > {3})", umowa["ID_UMOWA"], Utils.ToDate(umowa["DATA_WYGASNIECIA"]).Year, Utils.ToDate(umowa["DATA_WYGASNIECIA"]).Year, Utils.ToDate(umowa["DATA_WYGASNIECIA"]).Month));
                    }
                    else if (Utils.ToDate(umowa["DATA_WYGASNIECIA"]).Year == 2060)
                    {
                        // Reached only when CzasOkreslony is false and the expiry year is 2060.
                        // The value is set to DBNull between BeginEdit and DataBase.Post, which
                        // writes the row back; other expiry values are left unchanged.
                        umowa.BeginEdit();
                        umowa["DATA_WYGASNIECIA"] = DBNull.Value;
                        DataBase.Post(umowa);
                    }

                    // Both conditions are required, because ZWOLNIONY without a DATA_ZWOLNIENIA
                    // gives no date to cut at. Both cuts can run for the same contract, and the
                    // earlier of the expiry and release dates then decides what remains.
                    if (Utils.ToBool(umowa["ZWOLNIONY"]) && umowa["DATA_ZWOLNIENIA"] != DBNull.Value)
                    {
                        DataBase.Command(String.Format("DELETE FROM OBECNOSC_DZIEN WHERE ID_OBECNOSC IN (SELECT ID_OBECNOSC FROM OBECNOSC WHERE ID_UMOWA = {0}) AND DATA > {1}", umowa["ID_UMOWA"], Utils.ToOADateString(Utils.ToDate(umowa["DATA_ZWOLNIENIA"]).Date)));
                        DataBase.Command(String.Format("DELETE FROM OBECNOSC WHERE ID_UMOWA = {0} AND (ROK > {1} OR ROK = {2} AND MIESIAC > {3})", umowa["ID_UMOWA"], Utils.ToDate(umowa["DATA_ZWOLNIENIA"]).Year, Utils.ToDate(umowa["DATA_ZWOLNIENIA"]).Year, Utils.ToDate(umowa["DATA_ZWOLNIENIA"]).Month));
                        DataBase.Command(String.Format("DELETE FROM WYPLATA WHERE ID_UMOWA = {0} AND (ROK > {1} OR ROK = {2} AND MIESIAC > {3})", umowa["ID_UMOWA"], Utils.ToDate(umowa["DATA_ZWOLNIENIA"]).Year, Utils.ToDate(umowa["DATA_ZWOLNIENIA"]).Year, Utils.ToDate(umowa["DATA_ZWOLNIENIA"]).Month));
                    }

                    // For an ANEKS contract, the contract named by ID_UMOWA_ANEKSOWANA is closed.
                    // The filter treats an expiry in year 2060 the same as NULL, matching the
                    // branch above, so a referenced contract that already has another expiry date
                    // is not touched.
                    if (Utils.ToBool(umowa["ANEKS"]))
                    {
                        DataRow row = DataBase.TopSelect("*", "UMOWA", String.Format("ID_UMOWA = {0} AND (DATA_WYGASNIECIA IS NULL OR YEAR(DATA_WYGASNIECIA) = 2060)", umowa["ID_UMOWA_ANEKSOWANA"]), "", "");
                        if (row != null)
                        {
                            row.BeginEdit();
                            // The expiry becomes the day before this contract's hire date; for
                            // example, a hire on day 1 of month 7 sets the referenced contract's
                            // expiry to the last day of month 6.
                            row["DATA_WYGASNIECIA"] = Utils.ToDate(umowa["DATA_ZATRUDNIENIA"]).AddDays(-1);
                            DataBase.Post(row);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception for this contract, from a conversion, a query or a command,
                    // ends up here. Commands already run for it are not undone here, and the loop
                    // goes on with the next contract.
                    Controller.Error("Błąd czyszczenia nadmiarowych danych.");
                }
            }
        }
    }
}
