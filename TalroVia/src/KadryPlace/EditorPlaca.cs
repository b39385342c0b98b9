/*
 * Edits one WYPLATA payroll row. Create builds the form from the contract type and from the
 * absence days recorded for that month. It first refuses a closed month when komunikaty is set,
 * then reads the employee and the contract and turns the contract type into flags. Next it scans
 * the month's absence days to decide whether sick-pay, holiday-pay and virtual-diet fields are
 * needed, and adds sections to match. Every field change and every dialog result then recalculates
 * the whole row with Wynagrodzenia.Przelicz. After a dialog, the button handlers copy the result
 * into this row, recalculate, and call Refresh and Rebuild.
 */
using System;
using System.Data;

using Galnevex.Library;

namespace TalroVia.KadryPlace
{
  public class EditorPlaca : Editor
  {
    public EditorPlaca() : base()
    {
      TableName = "WYPLATA";
      ImageFileName = "wyplaty.png";
      Title = "Kalkulator płac";
      
      // Defaults to true, so an editor opened the usual way performs the closed-month check in
      // Create.
      komunikaty = true;
    }

    private bool komunikaty;

    /// <summary>
    /// The flag must be set before the base Update, because Create reads it. Passing false lets a
    /// caller work on a row whose month is closed.
    /// </summary>
    public void Update( long identity, bool komunikaty )
    {
      this.komunikaty = komunikaty;
      Update( identity );
    }

    public override void Create()
    {
      if( komunikaty )
      {
        // Reads ZAMKNIETY from MIESIAC for this row's month and year. A true value aborts editing
        // before any field is built.
        if( DataBase.SimpleSelect( "ZAMKNIETY", "MIESIAC", string.Format( "MIESIAC = {0} AND ROK = {1}", this[ "MIESIAC" ].AsInt, this[ "ROK" ].AsInt ), "", "" ).ToBool() )
        {
          Abort( "Nie można zmienić płacy ponieważ miesiąc został zamknięty. Jeśli chcesz dokonać zmian otwórz najpierw miesiąc." );
          return;
        }
      }
      
      DataRow pracownicyRows = DataBase.TopSelect( "*", "PRACOWNIK", string.Format( "ID_PRACOWNIK = {0}", this[ "ID_PRACOWNIK" ].AsLong ), "", "" );
      // The title is trimmed before the closing quote is added, so an empty IMIE2 leaves no
      // trailing space inside the quotes.
      this.Title = string.Format( "Edycja: \"{0} {1} {2}", pracownicyRows["NAZWISKO"], pracownicyRows["IMIE"], pracownicyRows["IMIE2"] ).Trim() + "\"";

      DataRow umowaRow = DataBase.TopSelect( "*", "UMOWA", string.Format( "ID_UMOWA = {0}", this["ID_UMOWA"].AsLong ), "", "" );

      // Every later flag depends on the contract's ID_ZATRUDNIENIE, so the editor cannot go on
      // without the contract row.
      if( umowaRow == null )
      {
        Abort( "Nie można odnaleźć umowy dla wybranej wypłaty." );
        return;
      }

      int idUmowaTypZatrudnienia = umowaRow["ID_ZATRUDNIENIE"].ToInt();

      bool umowaOPrace = Umowa.Praca( idUmowaTypZatrudnienia );
      // A work contract that is not of the OsobaWspolpracujaca kind. Most of the employee-only
      // fields below are gated on this flag.
      bool umowaOPraceBezZleceniaWspolpracy = umowaOPrace && !Umowa.OsobaWspolpracujaca( idUmowaTypZatrudnienia );

      bool umowaZlecenie = Umowa.Zlecenia( idUmowaTypZatrudnienia );
      bool umowaDzielo = Umowa.Dzielo( idUmowaTypZatrudnienia );
      bool umowaZB = Umowa.OsobaWspolpracujaca( idUmowaTypZatrudnienia );

      // True for every contract type that is not Dzielo, not only Zlecenia contracts. That is why
      // work contracts also get the social-insurance and sick-pay fields gated on it.
      bool umowaNaZlecenie = !umowaDzielo;
      bool umowaNieZB = !umowaZB;

      // Gates the two PPK fields, one for the employee and one for the employer.
      bool umowaPraceZlecenia = umowaOPraceBezZleceniaWspolpracy || umowaZlecenie;

      // The time-register button is shown for work contracts and for contract type id 7.
      bool rowanieZalogowane = umowaOPrace || idUmowaTypZatrudnienia == 7;

      AddSection( "Wynagrodzenie" );
      AddDataField( "Płaca podstawowa [zł]", "PLACA_PODSTAWOWA", EditorFieldType.Double, false );

      if( rowanieZalogowane )
      {
        AddButton( "Ewidencja czasu pracy", "obecnosci.png", new EventHandler( EwidencjaCzasuPracyClick ) );
      }

      if( umowaOPrace )
      {
        // The three allowance labels come from user preferences, with " [zł]" appended. An unset
        // preference leaves only the unit as the label.
        AddDataField( Settings.ReadString( "Preferencje", "Dodatek1", "" ) + " [zł]", "DODATEK1", EditorFieldType.Double, false );
        AddDataField( Settings.ReadString( "Preferencje", "Dodatek2", "" ) + " [zł]", "DODATEK2", EditorFieldType.Double, false );
        AddDataField( Settings.ReadString( "Preferencje", "Dodatek3", "" ) + " [zł]", "DODATEK3", EditorFieldType.Double, false );
      }

      bool wymagaSredniejChorobowej = false;
      bool wymagaSredniejChorobowejPracodawcy = false;
      bool wymagaSredniejChorobowejZUS = false;

      bool wymagaDniowkiUrlopowej = false;

      bool wirtualnaDieta = false;

      // Loads every day row of the attendance record for this contract, year and month. The WHERE
      // clause filters on OBECNOSC columns, so only days with a matching record are returned.
      DataRow[] nieobecnosci = DataBase.Select( @"OD.*", "OBECNOSC_DZIEN OD LEFT OUTER JOIN OBECNOSC O ON O.ID_OBECNOSC = OD.ID_OBECNOSC", string.Format( "O.ID_UMOWA = {0} AND O.ROK = {1} AND O.MIESIAC = {2}", this["ID_UMOWA"].AsLong, this["ROK"].AsInt, this["MIESIAC"].AsInt ), "", "" ).Select();
      foreach( DataRow dzien in nieobecnosci )
      {
        // Days flagged NIEDOTYCZY are ignored in all three checks below.
        if( !( dzien["NIEDOTYCZY"].ToBool() ) )
        {
          // Sick-type days count only on non-Dzielo contracts. They set the employer-paid flag or
          // the ZUS flag depending on RodzajNieobecnosci.ChorobowePlatnePracodawca, so a month
          // with both kinds sets both.
          if( umowaNaZlecenie && WymagaSredniejChorobowej( dzien[ "ID_NIEOBECNOSC" ] ) )
          {
            wymagaSredniejChorobowej = true;

            if( RodzajNieobecnosci.ChorobowePlatnePracodawca( dzien[ "ID_NIEOBECNOSC" ] ) )
            {
              wymagaSredniejChorobowejPracodawcy = true;
            }
            else
            {
              wymagaSredniejChorobowejZUS = true;
            }
          }

          if( WymagaDniowkiUrlopowej( dzien[ "ID_NIEOBECNOSC" ] ) )
          {
            wymagaDniowkiUrlopowej = true;
          }

          int idNieobecnosc = dzien[ "ID_NIEOBECNOSC" ].ToInt();

          // Absence codes 13 and 35 switch on the virtual-diet fields further down.
          if( idNieobecnosc == 13 || idNieobecnosc == 35 )
          {
            wirtualnaDieta = true;
          }
        }
      }

      if( umowaOPraceBezZleceniaWspolpracy )
      {
        AddDataField( "Wynagrodzenie za nadgodziny [zł]", "NADGODZINY", EditorFieldType.Double, false );
        AddDataField( "Dodatek za nocki [zł]", "NOCKI", EditorFieldType.Double, false );
        AddDataField( "Wynagrodzenie za urlop [zł]", "URLOP", EditorFieldType.Double, false );

        if( wymagaDniowkiUrlopowej )
        {
          AddButton( "Dniówka urlopowa", "urlop.png", new EventHandler( DniowkaUrlopowaClick ) );
        }
      }

      // The field for the worked part of the month is added whenever any counted day needed the
      // sick average, whichever payer applies.
      if( wymagaSredniejChorobowej )
      {
        if( wymagaSredniejChorobowejPracodawcy )
        {
          AddDataField( "Wynagrodzenie za okres niezdolności do pracy [zł]", "WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI", EditorFieldType.Double, false );
          AddButton( "Średnia dla L4", "wyplaty.png", new EventHandler( SredniaL4Click ) );
        }
        if( wymagaSredniejChorobowejZUS )
        {
          AddDataField( "Zasiłek [zł]", "ZASILEK", EditorFieldType.Double, false );
          AddButton( "Średnia dla L4", "wyplaty.png", new EventHandler( SredniaL4Click ) );
        }
        
        AddDataField( "Wynagrodzenie za przepracowaną część miesiąca [zł]", "WYNAGRODZENIE_ZA_PRZEPRACOWANY_OKRES", EditorFieldType.Double, false );
      }

      // The label comes from preferences. This field appears for every contract type except
      // Dzielo.
      if( umowaNaZlecenie )
      {
        AddDataField( Settings.ReadString( "Preferencje", "SwiadczeniaPodlegajaceZUS", "" ) + " [zl]", "SWIADCZENIE_PODLEGAJACE_ZUS", EditorFieldType.Double, false );
      }

      if( umowaNieZB )
      {
        AddDataField( Settings.ReadString( "Preferencje", "SwiadczeniaPodlegajacePDOF", "" ) + " [zł]", "SWIADCZENIE_PODLEGAJACE_PDOF", EditorFieldType.Double, false );
      }

      // The holiday-equivalent field and its button appear only in the last month of employment
      // under a plain work contract.
      if( umowaOPraceBezZleceniaWspolpracy && OstatniMiesiacPracy( umowaRow ) )
      {
        AddDataField( "Ekwiwalent urlopowy [zł]", "EKWIWALENT_URLOPOWY", EditorFieldType.Double, false );
        AddButton( "Oblicz ekwiwalent urlopowy", "urlop.png", new EventHandler( ObliczEkwiwalentClick ) );
      }

      AddSeparator( "Inne niepodlegające obciążeniom składkowo-podatkowym" );
      AddDataField( "Dodatki [zł]", "DODATEK", EditorFieldType.Double, false );
      AddDataField( "Inne świadczenia [zł]", "INNE_SWIADCZENIA", EditorFieldType.Double, false );

      if( wirtualnaDieta )
      {
        AddDataField( "Zwrot kosztów delegacji [zł]", "ZWROT_DELEGACJI", EditorFieldType.Double, false );
      }
      
      AddSeparator( "Inne potrącenia" );
      AddDataField( "Składka grupowego ubezpieczenia na życie [zł]", "UBEZPIECZENIE", EditorFieldType.Double, false );
      AddDataField( "Zajęcie komornicze [zł]", "ZAJECIE_KOMORNICZE", EditorFieldType.Double, false );
      AddDataField( "Inne potrącenia [zł]", "INNE", EditorFieldType.Double, false );
      
      AddSeparator( "Wypłata" );
      AddDataField( "Zapłacono", "ZAPLACONO", EditorFieldType.Boolean, false );
      AddDataField( "Data wypłaty", "DATA", EditorFieldType.Date, false );

      AddSeparator( "Podsumowanie" );

      AddDataField( "Całkowity koszt pracodawcy [zł]", "CALKOWITY_KOSZT", EditorFieldType.Double, false );
      AddDataField( "Wynagrodzenie brutto [zł]", "BRUTTO", EditorFieldType.Double, false );
      AddDataField( "Kwota wypłaty [zł]", "WYPLATA", EditorFieldType.Double, false );

      // The section is omitted only when all three flags are false, which requires a Dzielo
      // contract that is also OsobaWspolpracujaca.
      if( umowaNaZlecenie || umowaNieZB || umowaPraceZlecenia )
      {
        AddSection( "Odliczenia" );

        if( umowaNaZlecenie )
        {
          AddDataField( "Podstawa naliczania ubezpieczeń społecznych [zł]", "PODSTAWA_NALICZANIA_SPOLECZNEGO", EditorFieldType.Double, false );

          AddDataField( "Składka ubezpieczenia emerytalnego [zł]", "SKLADKA_UBEZPIECZENIA_EMERYTALNEGO", EditorFieldType.Double, false );
          AddDataField( "Składka ubezpieczenia rentowego [zł]", "SKLADKA_UBEZPIECZENIA_RENTOWEGO", EditorFieldType.Double, false );
          AddDataField( "Składka ubezpieczenia chorobowego [zł]", "SKLADKA_UBEZPIECZENIA_CHOROBOWEGO", EditorFieldType.Double, false );
          AddDataField( "Suma składek na ubezpieczenia społeczne [zł]", "SUMA_UBEZPIECZEN_SPOLECZNYCH", EditorFieldType.Double, false );

          AddDataField( "Podstawa naliczania ubezpieczenia zdrowotnego [zł]", "PODSTAWA_NALICZANIA_ZDROWOTNEGO", EditorFieldType.Double, false );
          AddDataField( "Składka ubezpieczenia zdrowotnego [zł]", "SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO", EditorFieldType.Double, false );
          AddDataField( "Składka zdrowotna do odliczenia od podatku [zł]", "ODLICZENIE_SKLADKI_ZDROWOTNEJ", EditorFieldType.Double, false );
        }

        if( umowaPraceZlecenia )
        {
          AddDataField( "Pracownicze plany kapitałowe [zł]", "PPK_PRACOWNIK", EditorFieldType.Double, false );
        }

        if( umowaNieZB )
        {
          AddDataField( "Koszt uzyskania przychodu [zł]", "KOSZT_UZYSKANIA", EditorFieldType.Double, false );
          AddDataField( "Podstawa opodatkowania [zł]", "PODSTAWA_OPODATKOWANIA", EditorFieldType.Double, false );
          AddDataField( "Zaliczna na podatek dochodowy [zł]", "ZALICZKA_PODATEK", EditorFieldType.Double, false );
          AddDataField( "Pobrana zaliczka na podatek dochodowy [zł]", "POBRANA_ZALICZKA", EditorFieldType.Double, false );
        }
      }

      if( umowaNaZlecenie || umowaPraceZlecenia )
      {
        AddSection( "Składki pracodawcy" );

        if( umowaNaZlecenie )
        {
          AddDataField( "Składka ubezpieczenia emerytalnego pracodawcy [zł]", "PRACODAWCA_SKLADKA_EMERYTALNA", EditorFieldType.Double, false );
          AddDataField( "Składka ubezpieczenia rentowego pracodawcy [zł]", "PRACODAWCA_SKLADKA_RENTOWA", EditorFieldType.Double, false );

          // The employer sickness contribution is shown only for OsobaWspolpracujaca contracts,
          // while the two fund contributions below are shown only for other contracts.
          if( umowaZB )
          {
            AddDataField( "Składka ubezpieczenia chorobowego pracodawcy [zł]", "PRACODAWCA_SKLADKA_CHOROBOWA", EditorFieldType.Double, false );
          }

          AddDataField( "Składka ubezpieczenia wypadkowego pracodawcy [zł]", "PRACODAWCA_SKLADKA_WYPADKOWA", EditorFieldType.Double, false );
          
          if( !umowaZB )
          {
            AddDataField( "Składka na fundusz pracy [zł]", "PRACODAWCA_FP", EditorFieldType.Double, false );
            AddDataField( "Składka na fundusz gwarantowanych świadczeń pracowniczych [zł]", "PRACODAWCA_FGSP", EditorFieldType.Double, false );
          }

          if( umowaOPraceBezZleceniaWspolpracy )
          {
            AddDataField( "Składka na fundusz emerytur pomostowych [zł]", "PRACODAWCA_FEP", EditorFieldType.Double, false );
          }

          AddDataField( "Suma składek pracodawcy [zł]", "SUMA_SKLADEK_PRACODAWCY", EditorFieldType.Double, false );
        }

        if( umowaPraceZlecenia )
        {
          AddDataField( "Pracownicze plany kapitałowe [zł]", "PPK_PRACODAWCA", EditorFieldType.Double, false );
        }
      }

      if( umowaNieZB || wirtualnaDieta )
      {
        AddSection( "Ustawienia" );

        if( umowaNieZB )
        {
          AddDataField( "Koszty uzyskania przychodu", "ID_KOSZT_UZYSKANIA", new KosztUzyskania(), false, null, false );
          AddDataField( "Procent wynagrodzenia podlegającego 50% kosztom", "PROCENT_TWORCA", EditorFieldType.Double, false );
          if( umowaOPraceBezZleceniaWspolpracy )
          {
            AddDataField( "Podział kwoty zmniejszającej podatek", "KWOTA_ZMNIEJSZAJACA_PODATEK", new KwotaZmniejszajacaPodatek(), false, null, false );
            AddDataField( "Ulga dla klasy średniej [zł]", "ULGA_DLA_SREDNIEJ", EditorFieldType.Double, false );
          }
        }

        if( wirtualnaDieta )
        {
          AddDataField( "Wirtualna dieta [zł]", "WIRTUALNA_DIETA", EditorFieldType.Double, false );
          AddButton( "Kalkulator wirtualnej diety", "czas.png", new EventHandler( KalkulatorDietyWirtualnejClick ) );
        }

        if( umowaNieZB )
        {
          // This runs after the PROCENT_TWORCA field has been added, so the presence check finds
          // it. The field is enabled only when the current cost type is Tworca.
          WlaczJesliNaFormularzu( "PROCENT_TWORCA", KosztUzyskania.Tworca( this[ "ID_KOSZT_UZYSKANIA" ].AsInt ) );
        }
      }
    }

    private void EwidencjaCzasuPracyClick( object sender, EventArgs e )
    {
      // Finds the attendance record by contract and ID_MIESIAC. Only when the user saves it is pay
      // recalculated and the form refreshed and rebuilt, so the fields follow the edited days.
      long idObecnosc = DataBase.SimpleSelect( "ID_OBECNOSC", "OBECNOSC", string.Format( "ID_UMOWA = {0} AND ID_MIESIAC = {1}", this[ "ID_UMOWA" ].AsLong, this[ "ID_MIESIAC" ].AsLong ), "", "" ).ToLong();

      if( Controller.Update( new EditorObecnosci(), idObecnosc ) )
      {
        Wynagrodzenia.Przelicz( this, false );

        Refresh();
        Rebuild();
      }
    }

    private void SredniaL4Click( object sender, EventArgs e )
    {
      // Proposes the manually entered SREDNIA when one exists, otherwise the computed
      // SREDNIA_WYLICZONA. Once confirmed, the value is stored in SREDNIA and is proposed again
      // the next time.
      decimal sredniaProponowana = ( this[ "SREDNIA" ].IsNull ? this[ "SREDNIA_WYLICZONA" ].AsDecimal : this[ "SREDNIA" ].AsDecimal );

      EditorWartoscWyplaty editor = new EditorWartoscWyplaty( "Średnia dla L4", "Średnie wynagrodzenie z ostatnich 12 miesięcy [zł]", "SREDNIA", sredniaProponowana );
      if( Controller.Open( editor ) )
      {
        this[ "SREDNIA" ].Value = editor[ "SREDNIA" ].AsDecimal;

        Wynagrodzenia.Przelicz( this, false );

        Refresh();
        Rebuild();
      }
    }

    private void DniowkaUrlopowaClick( object sender, EventArgs e )
    {
      // Same pattern as the sick average: KWOTA_URLOP is used when set, otherwise
      // KWOTA_URLOP_WYLICZONA, and a confirmed value is stored in KWOTA_URLOP.
      decimal dniowkaProponowana = ( this[ "KWOTA_URLOP" ].IsNull ? this[ "KWOTA_URLOP_WYLICZONA" ].AsDecimal : this[ "KWOTA_URLOP" ].AsDecimal );

      EditorWartoscWyplaty editor = new EditorWartoscWyplaty( "Dniówka urlopowa", "Kwota za każdy dzień urlopu [zł]", "KWOTA_URLOP", dniowkaProponowana );
      if( Controller.Open( editor ) )
      {
        this[ "KWOTA_URLOP" ].Value = editor[ "KWOTA_URLOP" ].AsDecimal;

        Wynagrodzenia.Przelicz( this, false );

        Refresh();
        Rebuild();
      }
    }

    private void ObliczEkwiwalentClick( object sender, EventArgs e )
    {
      // The dialog receives this editor. Its days and base are copied back, and ObliczEkwiwalent
      // runs before Przelicz, so the full recalculation uses the new equivalent.
      EditorEkwiwalent editor = new EditorEkwiwalent( this );
      if( Controller.Open( editor ) )
      {
        this[ "EKWIWALENT_DNI" ].Value = editor[ "EKWIWALENT_DNI" ].AsDecimal;
        this[ "PODSTAWA_CALOSCI_EKWIWALENTU" ].Value = editor[ "PODSTAWA_CALOSCI_EKWIWALENTU" ].AsDecimal;

        Wynagrodzenia.ObliczEkwiwalent( this );

        Wynagrodzenia.Przelicz( this, false );

        Refresh();
        Rebuild();
      }
    }

    private void KalkulatorDietyWirtualnejClick( object sender, EventArgs e )
    {
      // The calculator starts from the current WIRTUALNA_DIETA, and its KOSZT result replaces that
      // value.
      EditorKalkulatorDietaWirtualna editor = new EditorKalkulatorDietaWirtualna( this[ "WIRTUALNA_DIETA" ].AsDecimal );
      if( Controller.Open( editor ) )
      {
        this[ "WIRTUALNA_DIETA" ].Value = editor[ "KOSZT" ].AsDecimal;

        Wynagrodzenia.Przelicz( this, false );

        Refresh();
        Rebuild();
      }
    }

    /// <summary>
    /// Searches every section and returns true at the first section that has the column. Which
    /// fields exist depends on the contract flags used in Create.
    /// </summary>
    private bool PoleNaFormularzu( string columnName )
    {
      foreach( EditorSection section in Sections )
      {
        EditorField field = section[ columnName ];
        if( field != null )
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// The presence check keeps this from touching a field that Create left off the form for this
    /// contract type.
    /// </summary>
    private void WlaczJesliNaFormularzu( string columnName, bool enabled )
    {
      if( PoleNaFormularzu( columnName ) )
      {
        this[ columnName ].Enabled = enabled;
      }
    }

    /// <summary>
    /// Any field change triggers a full recalculation. A change of cost type first enables or
    /// disables PROCENT_TWORCA to match.
    /// </summary>
    protected override void ValueChanged( Galnevex.Library.EditorField editorField )
    {
      if( editorField.ColumnName == "ID_KOSZT_UZYSKANIA" )
      {
        WlaczJesliNaFormularzu( "PROCENT_TWORCA", KosztUzyskania.Tworca( editorField.AsInt ) );
      }

      // przeliczanie płacy
      LockNotify();

      // Przelicz runs between LockNotify and UnlockNotify, so the fields it writes are set while
      // notification is locked.
      Wynagrodzenia.Przelicz( this, false );

      UnlockNotify();
    }

    /// <summary>
    /// For a dismissed contract the check uses only DATA_ZWOLNIENIA and never falls back to the
    /// expiry date. Otherwise only fixed-term contracts are checked, against DATA_WYGASNIECIA, and
    /// any other case returns false.
    /// </summary>
    private bool OstatniMiesiacPracy( DataRow umowa )
    {
      // Zatrudnionemu na umowie cywilnoprawnej nie należy się ekwiwalent za niewykorzystany urlop.
      if( Umowa.CywilnoPrawna( umowa[ "ID_ZATRUDNIENIE" ] ) )
      {
        return false;
      }

      if( umowa[ "ZWOLNIONY" ].ToBool() == true )
      {
        return TenSamMiesiac( umowa[ "DATA_ZWOLNIENIA" ] );
      }
      else
      {
        if( Umowa.CzasOkreslony( umowa[ "ID_ZATRUDNIENIE" ] ) )
        {
          return TenSamMiesiac( umowa[ "DATA_WYGASNIECIA" ] );
        }
      }

      return false;
    }

    private bool TenSamMiesiac( Object data )
    {
      // A null, DBNull or blank date means no end month, so the result is false.
      if( data == null || data == DBNull.Value || String.IsNullOrWhiteSpace( data.ToString() ) )
      {
        return false;
      }

      DateTime dt = Utils.ToDate( data );
      // True only when both the year and the month of the date equal this row's ROK and MIESIAC.
      return ( this[ "ROK" ].AsInt == dt.Year && this[ "MIESIAC" ].AsInt == dt.Month );
    }

    /// <summary>
    /// Returns true only for the eighteen absence codes listed. Any other code, including one that
    /// converts to 0, returns false.
    /// </summary>
    private static bool WymagaSredniejChorobowej( object idNieobecnosc )
    {
      int kod = Utils.ToInt( idNieobecnosc );
      return ( kod == 24 || kod == 9 || kod == 15 || kod == 25 || kod == 16 || kod == 17 || kod == 4 || kod == 27 || kod == 37 ||
        kod == 21 || kod == 38 || kod == 41 || kod == 23 || kod == 10 || kod == 26 || kod == 28 || kod == 30 || kod == 34 );
    }

    /// <summary>
    /// Returns true only for absence codes 3, 29, 18 and 7.
    /// </summary>
    private static bool WymagaDniowkiUrlopowej( object idNieobecnosc )
    {
      int kod = Utils.ToInt( idNieobecnosc );
      return ( kod == 3 || kod == 29 || kod == 18 || kod == 7 );
    }
  }
}
