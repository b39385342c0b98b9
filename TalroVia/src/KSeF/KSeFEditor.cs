/*
 * Two editors for the KSeF invoice table. One edits only the notes. The other edits the settlement
 * flag and date, keeping the date field enabled only while PAID is set.
 */
using Galnevex.Library;
using TalroVia.Faktura;
using TalroVia.Rachunek;

namespace TalroVia.KSeF
{
	public class EditorDokumentKSeFInformacje : Editor
	{
		public EditorDokumentKSeFInformacje()
		{
			base.TableName = "_KSEF_DOCUMENT";
			base.DescriptionColumnName = "KSEF_NUMBER";
			base.ImageFileName = "koryguj.png";
			AddSection("Notatki");
			AddDataField("Notatki", "ATTENTION", EditorFieldType.Text, required: false, 0, "", null);
		}
	}

	public class EditorRozliczDokumentKSeF : Editor
	{
		public EditorRozliczDokumentKSeF()
		{
			base.TableName = "_KSEF_DOCUMENT";
			base.DescriptionColumnName = "KSEF_NUMBER";
			base.ImageFileName = "rozliczenia.png";
			AddSection("Dane podstawowe");
			AddDataField("Rozliczony", "PAID", EditorFieldType.DropDownList);
			AddDataField("Data rozliczenia", "DATE_PAID", EditorFieldType.Date);
		}

		public override void Update(long identity)
		{
			base.Update(identity);
			// An unpaid entry gets a disabled date preset to Now, so ticking PAID offers today's
			// date.
			if (!this["PAID"].AsBoolean)
			{
				this["DATE_PAID"].Enabled = false;
				this["DATE_PAID"].Value = base.Now;
			}
		}

		protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);
			if (editorField.ColumnName == "PAID")
			{
				this["DATE_PAID"].Enabled = this["PAID"].AsBoolean;
			}
		}

		protected override void SaveData()
		{
			// Runs before base.SaveData, so the preset date is not stored for an entry left
			// unpaid.
			if (!this["PAID"].AsBoolean)
			{
				this["DATE_PAID"].Clear();
			}
			base.SaveData();
		}
	}
}
