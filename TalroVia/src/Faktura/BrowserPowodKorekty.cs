/*
 * Lists correction reasons from POWOD_KOREKTY by their UWAGI text, editing them with
 * EditorPowodKorekty.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
	public class BrowserPowodKorekty : Browser
	{
        public BrowserPowodKorekty()
		{
			TableName = "POWOD_KOREKTY";
			Title = "Powody korekty";
			ImageFileName = "powodykorekty.png";
			Editor = typeof(EditorPowodKorekty);

			AddColumn("Treść", "UWAGI");
		}
	}
}
