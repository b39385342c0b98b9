/*
 * Reads connection settings from connection.xml in the working directory and copies the configured
 * remote MySQL or cloud database into a local file, shown through FormConverter. Start returns -1
 * when the settings cannot be read or parsed. It returns 0 otherwise, including when Method names
 * neither Remote nor Cloud, or when the copy itself fails, because the form shows that error.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace ConnectionConfig
{
    public class DumpToFile
    {
        private string fileName;

        public DumpToFile(string fileName)
        {
            this.fileName = fileName;
        }

        public int Start()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the document loads without fetching any external DTD or
                // entity.
                doc.XmlResolver = null;
                doc.Load("connection.xml");
                XmlElement root = doc["ConnectionConfig"];
                XmlElement eMethod = root["Method"];
                XmlElement eLocal = root["Local"];
                XmlElement eRemote = root["Remote"];
                XmlElement eCloud = root["Cloud"];
                if (eMethod.InnerText == "Remote")
                {
                    DataBase cnt = new DataBase();
                    // A missing element, or Port text that does not parse as a 16-bit integer,
                    // throws, and Start returns -1.
                    cnt.Connect(eRemote["Server"].InnerText, eRemote["Database"].InnerText, eRemote["Uid"].InnerText, eRemote["Pwd"].InnerText, Convert.ToInt16(eRemote["Port"].InnerText), DataBaseMode.OpenWrite);

                    DataBase dst = new DataBase();
                    // The engine follows the file's extension, .mdb or .db, and an existing file
                    // at that path is replaced.
                    dst.Connect(fileName, DataBaseMode.Create);

                    FormConverter statusForm = new FormConverter();
                    statusForm.SetSource(cnt);
                    statusForm.SetDest(dst);
                    statusForm.ShowDialog();
                }
                else if (eMethod.InnerText == "Cloud")
                {
                    DataBase cnt = new DataBase();
                    cnt.Connect(eCloud["Login"].InnerText, eCloud["Password"].InnerText, DataBaseMode.OpenWrite);
                    DataBase dst = new DataBase();
                    dst.Connect(fileName, DataBaseMode.Create);
                    FormConverter statusForm = new FormConverter();
                    statusForm.SetSource(cnt);
                    statusForm.SetDest(dst);
                    statusForm.ShowDialog();
                }
                return 0;
            }
            catch (Exception e)
            {
                return -1;
            }
        }
    }
}
