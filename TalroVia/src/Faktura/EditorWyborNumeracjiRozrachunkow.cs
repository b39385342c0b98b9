/*
 * Edits cash-receipt or cash-payment numbering stored in the Rozrachunki settings section, with
 * the choice depending on whether the settlement kind is a receipt. Any change except to the
 * number itself rebuilds the suggested number from the scheme and prefix. Create does this once,
 * so the number field starts filled.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class EditorWyborNumeracjiRozrachunkow : Configuration
	{
		/// <summary>
		/// Settlement kind that decides which prefix key, PrzedrostekKP or PrzedrostekKW, is shown
		/// and used.
		/// </summary>
		private long idRozrachunkiRodzaj;

		public EditorWyborNumeracjiRozrachunkow(long idRozrachunkiRodzaj)
		{
			ImageFileName = "rozliczenia.png";

			this.idRozrachunkiRodzaj = idRozrachunkiRodzaj;
		}

		public override void Create()
		{
			AddSection("Ustawienia");

			if (RodzajeRozrachunkow.Wplata(idRozrachunkiRodzaj))
			{
				AddDataField("Rodzaj numeracji wpłat gotówkowych", "Rozrachunki", "Numeracja", new RodzajNumeracji(false), true);
				AddDataField("Oznaczenie wpłat gotówkowych", "Rozrachunki", "PrzedrostekKP", EditorFieldType.String, true);
			}
			else
			{
				AddDataField("Rodzaj numeracji wypłat gotówkowych", "Rozrachunki", "Numeracja", new RodzajNumeracji(false), true);
				AddDataField("Oznaczenie wypłat gotówkowych", "Rozrachunki", "PrzedrostekKW", EditorFieldType.String, true);
			}

			AddDataField("Numer kolejnego dokumentu", "Rozrachunki", "Numer", EditorFieldType.String, true);

			ValueChanged(this["Rozrachunki.Numeracja"]);
		}

		protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);

			// Edits to the number return early, so a number the user typed is not overwritten.
			if (editorField.ColumnName == "Rozrachunki.Numer")
			{
				return;
			}

			string przedrostek;

			if (RodzajeRozrachunkow.Wplata(idRozrachunkiRodzaj))
			{
				przedrostek = this["Rozrachunki.PrzedrostekKP"].AsString;
			}
			else
			{
				przedrostek = this["Rozrachunki.PrzedrostekKW"].AsString;
			}

			// A non-empty prefix gets a separating space: "KP" with scheme 3 gives "KP 1 / "
			// followed by the year, while an empty prefix adds nothing.
			if (przedrostek.Length > 0)
			{
				przedrostek += " ";
			}

			switch (this["Rozrachunki.Numeracja"].AsInt)
			{
			case 1:
				this["Rozrachunki.Numer"].Value     = "";
				break;

			case 3:
				this["Rozrachunki.Numer"].Value     = przedrostek + "1 / " + DateTime.Now.Year;
				break;

			case 2:
				this["Rozrachunki.Numer"].Value     = przedrostek + "1 / " + DateTime.Now.Month + " / " + DateTime.Now.Year;
				break;
			}
		}
	}
}
