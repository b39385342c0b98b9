/*
 * Recomputes an employee's summary columns DATA_OD, DATA_DO and ZATRUDNIONY in PRACOWNIK from all
 * of that employee's UMOWA rows, then posts the row. One pass over the contracts collects the
 * earliest start date, the latest end date chosen by DataKonca, and whether any contract covers
 * today. If any contract has no end date, DATA_DO is left empty.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
  public static class PracownikZatrudnienie
  {
    public static void Uaktualnij( long idPracownik )
    {
      // An id of 0 is a no-op, as is a missing row or a table without all three target columns.
      if( idPracownik == 0 )
      {
        return;
      }

      var dr = DataBase.TopSelect( "*", "PRACOWNIK", string.Format( "ID_PRACOWNIK = {0}", idPracownik ), "", "" );
      if( dr == null || !dr.Table.Columns.Contains( "DATA_OD" ) || !dr.Table.Columns.Contains( "DATA_DO" ) || !dr.Table.Columns.Contains( "ZATRUDNIONY" ) )
      {
        return;
      }

      DataTable dane = DataBase.Select( "ID_ZATRUDNIENIE, DATA_ZATRUDNIENIA, DATA_WYGASNIECIA, ZWOLNIONY, DATA_ZWOLNIENIA",
        "UMOWA", string.Format( "ID_PRACOWNIK = {0}", idPracownik ), "DATA_ZATRUDNIENIA", "" );

      DateTime? dataOd = null;
      DateTime? dataDo = null;
      bool zatrudnionyWDniu = false;
      bool bezKonca = false;
      DateTime dzisiaj = DateTime.Today;

      foreach( DataRow umowa in dane.Rows )
      {
        // A contract without a usable start date is skipped entirely and counts toward neither the
        // end date nor today's status.
        if( !MaDate( umowa, "DATA_ZATRUDNIENIA" ) )
        {
          continue;
        }

        DateTime dataZatrudnienia = Utils.ToDate( umowa[ "DATA_ZATRUDNIENIA" ] ).Date;
        if( dataOd == null || dataZatrudnienia < dataOd.Value )
        {
          dataOd = dataZatrudnienia;
        }

        DateTime? koniec = DataKonca( umowa );
        if( koniec != null )
        {
          if( dataDo == null || koniec.Value > dataDo.Value )
          {
            dataDo = koniec.Value;
          }
        }
        else
        {
          bezKonca = true;
        }

        // Both ends are inclusive, so a contract ending today still marks the employee as
        // employed.
        if( dataZatrudnienia <= dzisiaj && ( koniec == null || koniec.Value >= dzisiaj ) )
        {
          zatrudnionyWDniu = true;
        }
      }

      dr.BeginEdit();
      dr[ "DATA_OD" ] = dataOd != null ? dataOd.Value : (object)DBNull.Value;
      // An open-ended contract wins over any dated end. With no dated contracts at all, the column
      // is also DBNull.
      dr[ "DATA_DO" ] = bezKonca ? (object)DBNull.Value : dataDo != null ? dataDo.Value : (object)DBNull.Value;
      dr[ "ZATRUDNIONY" ] = zatrudnionyWDniu;
      DataBase.Post( dr );
    }

    /// <summary>
    /// When ZWOLNIONY is set and a dismissal date exists, that date is used. Otherwise a fixed-term
    /// contract uses its expiry date, and anything else returns null, meaning open-ended. ZWOLNIONY
    /// without a date falls through to the expiry check.
    /// </summary>
    private static DateTime? DataKonca( DataRow umowa )
    {
      if( Utils.ToBool( umowa[ "ZWOLNIONY" ] ) && MaDate( umowa, "DATA_ZWOLNIENIA" ) )
      {
        return Utils.ToDate( umowa[ "DATA_ZWOLNIENIA" ] ).Date;
      }

      if( Umowa.CzasOkreslony( umowa[ "ID_ZATRUDNIENIE" ] ) && MaDate( umowa, "DATA_WYGASNIECIA" ) )
      {
        return Utils.ToDate( umowa[ "DATA_WYGASNIECIA" ] ).Date;
      }

      return null;
    }

    /// <summary>
    /// A missing column, DBNull, or a value that converts to DateTime.MinValue or earlier all count
    /// as no date.
    /// </summary>
    private static bool MaDate( DataRow dataRow, string kolumna )
    {
      return dataRow.Table.Columns.Contains( kolumna ) &&
        dataRow[ kolumna ] != DBNull.Value &&
        Utils.ToDate( dataRow[ kolumna ] ) > DateTime.MinValue;
    }
  }
}
