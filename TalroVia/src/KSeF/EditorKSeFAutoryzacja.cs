/*
 * Base editor for the KSeF authorization dialog: saving exports the DANE_DO_PODPISU field to a
 * file, and loading imports DANE_PODPISANE from one.
 */
namespace TalroVia.KSeF
{
    public class EditorKSeFAutoryzacja : Galnevex.Library.Editor
    {
        /// <summary>
        /// Held in a plain field; a subclass passes it as the DANE_DO_PODPISU default, so set it
        /// before that field is added.
        /// </summary>
        private string daneDoPodpisu;

        public EditorKSeFAutoryzacja()
        {
            ImageFileName = "certyfikat.png";
            Title = "Autoryzacja";
        }

        public override void SaveToFile(string columnName, string fileName)
        {
            this["DANE_DO_PODPISU"].SaveToFile(fileName);
        }

        public override void LoadFromFile(string columnName, string fileName)
        {
            this["DANE_PODPISANE"].LoadFromFile(fileName);
        }

        public string DaneDoPodpisu { get => daneDoPodpisu; set => daneDoPodpisu = value; }
        public string DanePodpisane { get => this["DANE_PODPISANE"].AsString; }

    }
}
