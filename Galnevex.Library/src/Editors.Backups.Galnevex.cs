/*
 * Two editors used when picking or creating a company database. EditorChoiceDataBase shows the
 * known databases, preselects the last one used, and returns the file chosen through its DataBase
 * property. Its add button opens EditorAddDataBase to get a new identifier, copies the template
 * database file to a new file, and refreshes the list so the new file can be selected.
 */
using System;

namespace Galnevex.Library
{
	public class EditorAddDataBase:Editor
	{
		public EditorAddDataBase()
		{
			Title = "Dodaj";
			ImageFileName = "database.png";
			ButtonText = "&Zapisz";

			AddSection("Nowa firma");
			AddDataField("Identyfikator", "DATABASE", EditorFieldType.Text, true);
		}

		public override bool AbsoluteValidation(out string message)
		{
            message = "";

			// Refuses an identifier that DataBaseManager already knows, so the file copy in
			// AddClick is not attempted for a name in use.
			if (DataBaseManager.DataBaseExists(this["DATABASE"].AsString))
			{
				message = "Firma o podanym identyfikatorze już istnieje.";

				return false;
			}

			return true;
		}
	}

	public class EditorChoiceDataBase:Editor
	{
		public EditorChoiceDataBase()
		{
			Title = Main.Subtitle;
			ImageFileName = "database.png";
			ButtonText = "&Wybierz";

			AddSection("Spis firm");
			// The list is filled from DataBaseManager, and the last used database is preselected.
			AddDataField("Identyfikator", "DATABASE", DataBaseManager.DataBaseListItems, true, DataBaseManager.LastUsedDataBase.FileName);
			AddButton("Dodaj nową firmę", "insert.png", AddClick);
		}

		public override void Open()
		{
			base.Open();
		}

	    private void AddClick(object sender, EventArgs e)
		{
			var EditorAddDataBase = new EditorAddDataBase();

			if (Controller.Open(EditorAddDataBase))
			{
				// The new database is placed in the current path and named from the identifier
				// plus the manager's extension. For example, "acme" becomes "acme." followed by
				// that extension.
				string FileName = Utils.CurrentPath + "/" + EditorAddDataBase["DATABASE"].AsString + "." + DataBaseManager.Extension;

				System.IO.File.Copy(DataBaseManager.TemplateFileName, FileName);

				// The list is rebuilt from disk before the field's items are replaced, so that the
				// new file is among them when it is selected.
				DataBaseManager.CreateDataBasesList();

				this["DATABASE"].DataFieldListItems = DataBaseManager.DataBaseListItems;
				this["DATABASE"].Value = FileName;
				ForceChange(this["DATABASE"]);

				Refresh();
			}
		}

	    protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);

			// Picking a database is not treated as an edit, so the editor never counts as
			// modified.
			Modified = false;
		}

		public override bool AbsoluteValidation(out string message)
		{
			return base.AbsoluteValidation(out message);
		}

		public string DataBase
		{
			get
			{
				return this["DATABASE"].AsString;
			}
		}
	}
}
