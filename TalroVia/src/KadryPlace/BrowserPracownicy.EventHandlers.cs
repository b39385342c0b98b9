/*
 * Sets up the employee grid over the PRACOWNIK table: its columns, default visible columns, two
 * preview grids, a filter menu with two employment-status toggles, and a reports action. The
 * toggle states are read from settings under "Pracownicy" when the grid is created, and written
 * back on each click before the view is reopened. OpenGrid rebuilds the WHERE condition from both
 * toggles before the base class loads data, so the rows follow the current check states. When
 * neither toggle is checked, employees of every status are shown, and the same happens when both
 * are checked.
 */
using System;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
  public class BrowserPracownicy : Browser
  {
    /// <summary>
    /// Toggle for the employed filter. It and the next field are assigned in Create, and
    /// UstawWarunki reads both, so Create must run before OpenGrid.
    /// </summary>
    private Option pokazujZatrudnionych;
    private Option pokazujNiezatrudnionych;

    protected override void Create()
    {
      TableName = "PRACOWNIK";
      Title = "Pracownicy";
      ImageFileName = "pracownicy.png";

      SortColumn = "NAZWISKO";

      Editor = typeof( EditorPracownik );

      AddColumn( "PESEL", "PESEL", GridColumnType.Text );
      AddColumn( "NIP", "NIP", GridColumnType.Text );
      AddColumn( "Nazwisko", "NAZWISKO", GridColumnType.Text );
      AddColumn( "Imię", "IMIE", GridColumnType.Text );
      AddColumn( "Drugie imię", "IMIE2", GridColumnType.Text );
      AddColumn( "Kod pocztowy", "KOD_POCZTOWY", GridColumnType.Text );
      AddColumn( "Miejscowość", "MIEJSCOWOSC", GridColumnType.Text );
      AddColumn( "Ulica, nr budynku, nr lokalu", "ADRES", GridColumnType.Memo );
      AddColumn( "Imię ojca", "IMIE_OJCA", GridColumnType.Text );
      AddColumn( "Imię matki", "IMIE_MATKI", GridColumnType.Text );
      AddColumn( "Data urodzenia", "DATA_URODZENIA", GridColumnType.Date );
      AddColumn( "Zatrudniony od", "DATA_OD", GridColumnType.Date );
      AddColumn( "Zatrudniony do", "DATA_DO", GridColumnType.Date );
      AddColumn( "Zatrudniony", "ZATRUDNIONY", GridColumnType.Check );
      AddColumn( "Rodzaj dokumentu tożsamości", "RODZAJ_DOKUMENTU", new DokumentTozsamosci() );
      AddColumn( "Numer dokumentu", "NUMER_DOKUMENTU", GridColumnType.Text );
      AddColumn( "Numer rachunku bankowego", "KONTO", GridColumnType.Text );
      AddColumn( "Termin kolejnego badania okresowego", "DATA_BADANIA", GridColumnType.Date );
      AddColumn( "Termin kolejnego szkolenia BHP", "DATA_BHP", GridColumnType.Date );
      AddColumn( "Urząd skarbowy", "NAZWA", "URZAD_SKARBOWY", GridColumnType.Text );
      AddColumn( "Obywatelstwo", "NAZWA", "KRAJ", GridColumnType.Text );
      AddColumn( "ID_URZAD_SKARBOWY" );

      AddGridPreview( new BrowserUmowy( false ) );
      AddGridPreview( new BrowserEdeklaracje() );

      // Only these columns are visible by default; the other columns added above can still be
      // shown.
      SetDefaultVisible( "PESEL, NAZWISKO, IMIE, MIEJSCOWOSC, DATA_URODZENIA, DATA_OD, DATA_DO, ZATRUDNIONY" );

      Options options = new Options();

      pokazujZatrudnionych = options.Add( ZatrudnieniClick, "Pokaż zatrudnionych" );
      // A missing setting reads as false, and with both toggles false the filter shows every
      // employee.
      pokazujZatrudnionych.Check = Settings.ReadBool( "Pracownicy", "Zatrudnieni", false );

      pokazujNiezatrudnionych = options.Add( NiezatrudnieniClick, "Pokaż niezatrudnionych" );
      pokazujNiezatrudnionych.Check = Settings.ReadBool( "Pracownicy", "Niezatrudnieni", false );

      this.AddOption( options, "Filtry", "filter.png", "Wybierz status wyświetlanych pracowników" );

      this.AddOptionSeparator();

      this.AddOption( ZestawieniaClick, "Zestawienia", "zestawienia.png", "Zestawienia dla pracownika...", "", "Kliknij, aby otworzyć zestawienia danych dla pracownika...", true );
    }

    /// <summary>
    /// Builds the filter text one clause per line. With only the employed toggle checked the text
    /// is the single clause "alias.ZATRUDNIONY = TRUE". With neither checked, both flags become
    /// true, so the text is that clause, then OR, then the not-employed clause, which matches every
    /// row.
    /// </summary>
    private void UstawWarunki()
    {
      string warunek = string.Empty;

      bool pokazWszystkich = !pokazujZatrudnionych.Check && !pokazujNiezatrudnionych.Check;
      bool pokazZatrudnionych = pokazujZatrudnionych.Check || pokazWszystkich;
      bool pokazNiezatrudnionych = pokazujNiezatrudnionych.Check || pokazWszystkich;

      if( pokazZatrudnionych )
      {
        warunek += string.Format( "{0}.ZATRUDNIONY = TRUE", DataFunctions.Alias( "PRACOWNIK" ) ) + Environment.NewLine;
      }

      if( pokazNiezatrudnionych )
      {
        // OR is added only when the employed clause is already there, so a lone not-employed
        // clause has no leading operator.
        if( !string.IsNullOrWhiteSpace( warunek ) )
        {
          warunek += "OR" + Environment.NewLine;
        }
        // A NULL in ZATRUDNIONY is treated as not employed, so rows whose status was never
        // computed still appear under this filter.
        warunek += string.Format( "({0}.ZATRUDNIONY = FALSE OR {0}.ZATRUDNIONY IS NULL)", DataFunctions.Alias( "PRACOWNIK" ) ) + Environment.NewLine;
      }

      this.SetWhere( 10, warunek );
    }

    public override void OpenGrid()
    {
      // The condition must be set before base.OpenGrid so the query uses the current toggle
      // states.
      UstawWarunki();
      base.OpenGrid();
    }

    private void ZatrudnieniClick( object sender, EventArgs e )
    {
      // The state is flipped and stored before the view is reopened, so the new filter applies now
      // and in later sessions.
      pokazujZatrudnionych.Check = !pokazujZatrudnionych.Check;
      Settings.WriteBool( "Pracownicy", "Zatrudnieni", pokazujZatrudnionych.Check );
      ( (View)this ).Open();
    }

    private void NiezatrudnieniClick( object sender, EventArgs e )
    {
      pokazujNiezatrudnionych.Check = !pokazujNiezatrudnionych.Check;
      Settings.WriteBool( "Pracownicy", "Niezatrudnieni", pokazujNiezatrudnionych.Check );
      ( (View)this ).Open();
    }

    private void ZestawieniaClick( object sender, EventArgs e )
    {
      // Reports are opened for the row that is currently selected, identified by this.Id.
      Controller.Reports( new ReportsKadryPlacePracownik( this.Id ) );
    }

    /// <summary>
    /// Opens a mailto link for the row's EMAIL only when Utils.IsEmails accepts it. For any other
    /// value nothing happens.
    /// </summary>
    private void EmailClick( object sender, EventArgs e )
    {
      string email = this.Row[ "EMAIL" ].ToString();
      if( Utils.IsEmails( email ) )
      {
        System.Diagnostics.Process.Start( "mailto:" + email );
      }
    }
  }
}
