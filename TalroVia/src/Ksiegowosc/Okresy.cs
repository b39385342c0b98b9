/*
 * Tracks closed accounting periods in the OKRES table, one row per RODZAJ, ROK and MIESIAC with a
 * ZAMKNIETY flag, where RODZAJ is PodatekDochodowy (1) or PodatekVat (2). A missing row means the
 * period is open, so a row is written only once a period is first closed. The quarter methods use
 * the same columns and put the quarter number in MIESIAC.
 */
using System.Data;

namespace TalroVia.Ksiegowosc
{
  public class Okresy
  {
    public const int PodatekDochodowy = 1;
    public const int PodatekVat = 2;

    public bool MiesiacOtwarty(int rodzaj, int rok, int miesiac)
    {
      string where = "RODZAJ = " + rodzaj + " AND ROK = " + rok + " AND MIESIAC = " + miesiac;
      DataRow dataRow = Galnevex.Library.DataBase.TopSelect("*", "OKRES", where, "", "");
      // The period is open when no row matches or ZAMKNIETY converts to false; for example, rodzaj
      // 2, miesiac 3 with no row returns true.
      return (dataRow == null || Galnevex.Library.Utils.ToBool(dataRow["ZAMKNIETY"]) == false);
    }
    public bool KwartalOtwarty(int rodzaj, int rok, int kwartal)
    {
      string where = "RODZAJ = " + rodzaj + " AND ROK = " + rok + " AND MIESIAC = " + kwartal;
      DataRow dataRow = Galnevex.Library.DataBase.TopSelect("*", "OKRES", where, "", "");
      return (dataRow == null || Galnevex.Library.Utils.ToBool(dataRow["ZAMKNIETY"]) == false);
    }

    public bool MiesiacZamkniety(int rodzaj, int rok, int miesiac)
    {
      return MiesiacOtwarty(rodzaj, rok, miesiac) == false;
    }
    public bool KwartalZamkniety(int rodzaj, int rok, int kwartal)
    {
      return KwartalOtwarty(rodzaj, rok, kwartal) == false;
    }

    public void ZmienStanMiesiaca(int rodzaj, int rok, int miesiac, bool zamkniety)
    {
      string where = "RODZAJ = " + rodzaj + " AND ROK = " + rok + " AND MIESIAC = " + miesiac;
      DataRow dataRow = Galnevex.Library.DataBase.TopSelect("*", "OKRES", where, "", "");
      // Reopening a period that has no row needs no write, because a missing row already reads as
      // open.
      if (dataRow == null && zamkniety == false) return;
      if (dataRow == null)
      {
        // Closing a period without a row inserts one with its keys; an existing row is put into
        // edit mode instead, and either way Post saves the new flag.
        dataRow = Galnevex.Library.DataBase.Insert("OKRES");
        dataRow["RODZAJ"] = rodzaj;
        dataRow["ROK"] = rok;
        dataRow["MIESIAC"] = miesiac;
      }
      else
        dataRow.BeginEdit();
      dataRow["ZAMKNIETY"] = zamkniety;
      Galnevex.Library.DataBase.Post(dataRow);
    }
    public void ZmienStanKwartalu(int rodzaj, int rok, int kwartal, bool zamkniety)
    {
      string where = "RODZAJ = " + rodzaj + " AND ROK = " + rok + " AND MIESIAC = " + kwartal;
      DataRow dataRow = Galnevex.Library.DataBase.TopSelect("*", "OKRES", where, "", "");
      if (dataRow == null && zamkniety == false) return;
      if (dataRow == null)
      {
        dataRow = Galnevex.Library.DataBase.Insert("OKRES");
        dataRow["RODZAJ"] = rodzaj;
        dataRow["ROK"] = rok;
        dataRow["MIESIAC"] = kwartal;
      }
      else
        dataRow.BeginEdit();
      dataRow["ZAMKNIETY"] = zamkniety;
      Galnevex.Library.DataBase.Post(dataRow);
    }
  }
}
