/*
 * Prints price labels for every stock item not marked as a service, three labels per table row, at
 * the price level chosen in a saved parameter.
 */
using System.Data;

namespace TalroVia.Faktura
{
	public class WydrukEtykietyTowarowe
		: Galnevex.Library.PrintModule
	{
		public WydrukEtykietyTowarowe(Galnevex.Library.PrintManager printManager, System.Collections.ObjectModel.Collection<DataRow> dataRows)
			: base(printManager, dataRows)
		{
		}

		protected override void CreateParameters()
		{
			// Keeps the chosen price level between runs; it defaults to 1.
			SaveParameters = true;
			AddParameter("Rodzaj ceny", "WydrukEtykietyTowarowe", "RodzajCen", new RodzajeCen(), 1, true);
		}

		public override void CreatePrint()
		{
			BeginDocument();

			DataTable dt = Galnevex.Library.DataBase.Select("*", "KARTOTEKA", "USLUGA = FALSE", "", "", 0, 0);
			Galnevex.Library.PrintTable t = PrintFunctions.Table();
			// i advances over every item but j only over printed labels. An item whose chosen
			// price is not above zero is therefore skipped without leaving an empty cell. A row
			// closes after three labels or at the end of the data.
			for (int i = 0; i < dt.Rows.Count; )
			{
				t.NewRow();
				for (int j = 0; j < 3 && i < dt.Rows.Count; i++)
				{
					DataRow drow = dt.Rows[i];
					// The parameter value becomes a column suffix: for example, 2 selects CENA2
					// here and CENA_BRUTTO2 for the printed price.
					if (Galnevex.Library.Utils.ToDecimal(drow["CENA" + Parameters["WydrukEtykietyTowarowe.RodzajCen"].AsInt.ToString()]) > 0)
					{
						Galnevex.Library.PrintTable t1 = PrintFunctions.Cross();
						t1.NewRow();
						t1.Add(PrintFunctions.Text(drow["NAZWA"].ToString(),
							33.3f, 1, System.Drawing.StringAlignment.Near, true,
							System.Drawing.FontStyle.Regular, 9));
						t1.NewRow();
						t1.Add(PrintFunctions.Text(
							Galnevex.Library.Utils.ToCurrencyString(drow["CENA_BRUTTO" + Parameters["WydrukEtykietyTowarowe.RodzajCen"].AsInt.ToString()], 2) + " " +
							Waluta.SymbolWaluty(Galnevex.Library.Settings.ReadInt("Ogolne", "Waluta", 0)),

							33.3f, 1, System.Drawing.StringAlignment.Far, false,
							System.Drawing.FontStyle.Bold, 30));

						// The barcode and code lines are added only when present, and the code's
						// caption comes from the Ogolne/Cecha setting.
						string opcje = "";
						if (drow["EAN"].ToString() != "")
							opcje += "\r\n" + "Kod kreskowy: " + drow["EAN"].ToString();
						if (drow["KOD"].ToString() != "")
							opcje += "\r\n" + Galnevex.Library.Settings.ReadString("Ogolne", "Cecha", "") + ": " + drow["KOD"].ToString();

						t1.NewRow();
						t1.Add(PrintFunctions.Text(opcje,
							33.3f, 1, System.Drawing.StringAlignment.Near, true,
							System.Drawing.FontStyle.Regular, 7));
						t1.Close();
						t.Add(t1);

						j++;
					}
				}
			}
			t.Close();

			Title = "Etykiety towarowe";
			PrintManager.Add(t);
			
			EndDocument();
		}
	}
}
