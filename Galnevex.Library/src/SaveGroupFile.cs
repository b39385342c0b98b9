/*
 * Form asking for a target folder and a file-name pattern; validation always passes and SaveData
 * is empty, so the form itself writes nothing.
 */
namespace Galnevex.Library
{
	public class SaveGroupFile : Editor
	{
		public SaveGroupFile() 
		{
            Title = "Zapisz grupę plików";
            ImageFileName = "save.png";
            ButtonText = "&Zapisz";
        }

        public override void Create()
		{
            // The base Create runs first, and then this form's section and its two required fields
            // are added.
            base.Create();

            AddSection("Parametry zapisu");
			AddDataField("Folder", "DIRECTORY", EditorFieldType.Directory, true);
            AddDataField("Wzorzec nazwy plików", "PATTERN", EditorFieldType.Text, true);
        }

        public override bool AbsoluteValidation(out string message)
		{
            message = "";

            return true;
        }

        public override void OpenFile(string columnName)
        {
            this["ATTACHMENT"].SaveToFile(this["FILENAME"].AsString);
            System.Diagnostics.Process.Start(this["FILENAME"].AsString);
        }

        /// <summary>
        /// This empty override means submitting stores nothing in the database or in the settings.
        /// </summary>
        protected override void SaveData()
        {
            
        }
	}
}
