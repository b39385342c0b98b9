/*
 * Configures document numbering: the chosen scheme fills in a suggested next number, and on save
 * only its leading number goes to settings under Dokument/Numer. The price calculation field is
 * added only for documents not limited to gross prices.
 */
using Galnevex.Library;
using System;
using System.IO;

namespace TalroVia.Faktura
{
	public class EditorWyborNumeracji : Editor
	{
		public EditorWyborNumeracji()
		{
			TableName = "DOKUMENT";
			ImageFileName = "dokumenty.png";

			Title = "Konfiguracja";
		}

		public override void Create()
		{
			base.Create();

			AddSection("Ustawienia");

			AddDataField("Rodzaj numeracji", "NUMERACJA", new RodzajNumeracji(false), true, null, false);
			AddDataField("Numer kolejnego dokumentu", "NUMER", EditorFieldType.String, true);

			if (!Dokument.TylkoCenyBrutto(this["ID_DOKUMENT"].AsLong))
			{
				AddDataField("Sposób wyliczania cen", "WYLICZANIE", new WyliczanieCen(), true, null, false);
			}

			this["NUMERACJA"].Value = 3;

			if (!Dokument.JestZestawienieVAT(this["ID_DOKUMENT"].AsLong))
			{
				this["WYLICZANIE"].Value = 2;
			}
			else
			{
				this["WYLICZANIE"].Value = 1;
			}
		}

		public override void Update(long identity)
		{
			base.Update(identity);

			// Regenerates NUMER from the scheme that was just loaded.
			ValueChanged(this["NUMERACJA"]);
		}

		protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);

			if (editorField.ColumnName == "NUMERACJA")
			{
				// Scheme 1 clears the number, 3 suggests "1 / year" and 2 suggests "1 / month /
				// year"; other values leave NUMER unchanged.
				switch (editorField.AsInt)
				{
				case 1:
					this["NUMER"].Value     = "";
					break;

				case 3:
					this["NUMER"].Value     = "1 / " + DateTime.Now.Year;
					break;

				case 2:
					this["NUMER"].Value     = "1 / " + DateTime.Now.Month + " / " + DateTime.Now.Year;
					break;
				}
			}
		}

		protected override void SaveData()
		{
			string liczba1    = "1";
			string[] czesci   = this["NUMER"].AsString.Split('/');

			// Parts are counted from the end, so a prefix without a slash stays in the number
			// part: "FV 7 / Y" splits into "FV 7 " and " Y", and Length-2 picks "FV 7 ". Any other
			// scheme, or too few parts, saves "1".
			if (this["NUMERACJA"].AsInt == 3 && czesci.Length > 1)
			{
				liczba1       = Utils.OnlyNumbers(czesci[czesci.Length - 2]);
			}
			else if (this["NUMERACJA"].AsInt == 2 && czesci.Length > 2)
			{
				liczba1       = Utils.OnlyNumbers(czesci[czesci.Length - 3]);
			}

			Settings.WriteString("Dokument", "Numer", liczba1);

			// Only the leading number is persisted, to settings; NUMER is dropped before the base
			// save runs.
			Delete("NUMER");
			base.SaveData();
		}
	}
}
