/*
 * Edits a component row of KARTOTEKA_SKLADNIK in which only the quantity can be changed; a new row
 * starts at quantity 1 and takes its component from a goods browser.
 */
using Galnevex.Library;
using System;


namespace TalroVia.Faktura
{
    public class EditorSkladnik : Editor
	{
        public EditorSkladnik()
		{
			TableName = "KARTOTEKA_SKLADNIK";
			ImageFileName = "skladniki.png";
		}

		public override void Create()
		{
			AddSection("Dane składnika");
			AddDataField("Ilość", "ILOSC", EditorFieldType.Decimal, true);
		}


		protected override void SetDefault()
		{
			this["ILOSC"].Value = 1;

			// Once BrowserOpen returns true, the row selected in this browser supplies
			// ID_SKLADNIK.
			BrowserKartoteki browser = new BrowserKartoteki();

			if (!Controller.BrowserOpen(browser, true))
			{
				this["ID_SKLADNIK"].Value = DataBase.SimpleSelect("ID_KARTOTEKA", "KARTOTEKA", "", "", "");
				Abort("");
			}
			else
				this["ID_SKLADNIK"].Value = browser.Row["ID_KARTOTEKA"];
		}
	}
}
