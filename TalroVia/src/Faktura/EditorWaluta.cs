/*
 * Edits one currency row's name, identifier and symbol; when an identifier is entered while the
 * symbol is still empty, the identifier is copied into the symbol.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
	public class EditorWaluta : Editor
	{
		public EditorWaluta()
		{
			TableName = "WALUTA";
			DescriptionColumnName = "NAZWA";
			ImageFileName = "waluty.png";
		}

		public override void Create()
		{
			AddSection("Dane waluty");

			AddDataField("Nazwa", "NAZWA", EditorFieldType.String, true);
			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
			AddDataField("Symbol", "SYMBOL", EditorFieldType.String, true);
		}

		protected override void SetDefault()
		{
			this["PRZELICZNIK"].Value = 1;
		}

		protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);

			// Jak wprowadzamy identyfikator to uzupełnimy symbol
			if (editorField.ColumnName == "IDENTYFIKATOR" && this["SYMBOL"].AsString.Length == 0)
			{
				this["SYMBOL"].Value   = editorField.AsString;
			}
		}
	}
}
