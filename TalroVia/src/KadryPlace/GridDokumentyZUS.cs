/*
 * Lists each document found in the owning editor's XML as one grid row, and edits or deletes the
 * matching XML fragment. Open scans the XML once per document kind, numbering rows across all
 * kinds and giving each row a synthetic ID that packs a kind digit, the document's id_dokumentu
 * and, for block-based kinds, the id_bloku. The Zmień and Usuń handlers decode that ID to find the
 * fragment again in a freshly parsed copy, write the changed XML back into the editor and reopen
 * the grid. The static RCA/RZA classification is shared with the editor's SaveData, so the row
 * labels and the saved document list follow the same rule.
 */
using System;

using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class GridDokumentyZUS : Grid
    {
        #region Pola prywatne

        /// <summary>
        /// Its "XML" field is both the source of every row and the target of every edit.
        /// </summary>
        private EditorDeklaracjaZUS deklaracjaZUS;

        #endregion

        #region Konstruktory

        public GridDokumentyZUS(EditorDeklaracjaZUS deklaracjaZUS)
        {
            TableName = "DOKUMENT_ZUS";
            Title = "Dokumenty ZUS";
            ImageFileName = "zus.png";
            SortLocked = true;

            AddColumn("Lp", "LP");
            AddColumn("Id", "ID_DOKUMENT_ZUS", GridColumnType.Key);
            AddColumn("Dokument", "DOKUMENT");
            AddColumn("Dotyczy", "DOTYCZY", GridColumnType.Left);
            AddColumn("Identyfikator", "IDENTYFIKATOR");

            // The built-in insert, delete and update are switched off, so these two options are
            // the only ways to change rows.
            AddOption(ZmienClick, "Zmień", "update.png", "", "F2");
            AddOption(UsunClick, "Usuń", "delete.png", "", "Delete");

            IsInsert = false;
            IsDelete = false;
            IsUpdate = false;
            IsPaste = false;
            IsPrint = true;

            IsViewSummary = false;

            this.deklaracjaZUS = deklaracjaZUS;
        }

        #endregion

        #region Metody prywatne

        /// <summary>
        /// Reads the text of one child tag and converts it with Utils.ToDecimal.
        /// </summary>
        private static decimal XMLDecimal(string content, string tag)
        {
            return Utils.ToDecimal(Utils.GetXMLTag(content, tag));
        }

        /// <summary>
        /// A III block counts as RZA when section C has a nonzero amount in p1..p5 and section B
        /// has zero in all of p4..p29. Absolute values keep positive and negative amounts from
        /// cancelling out. For example, C p1 = 100 with every B value zero gives true, and an
        /// all-zero or missing C gives false whatever B holds.
        /// </summary>
        public static bool CzyBlokRZA(string content)
        {
            string blokC = Utils.GetXMLTag(content, "C");
            if (string.IsNullOrEmpty(blokC))
            {
                return false;
            }
            else
            {
                decimal p1_5 = 0;
                for (int i = 1; i <= 5; i++)
                {
                    p1_5 += Math.Abs(XMLDecimal(blokC, $"p{i}"));
                }

                if (p1_5 == 0)
                {
                    return false;
                }
                else
                {
                    string blokB = Utils.GetXMLTag(content, "B");
                    decimal p4_29 = 0;
                    for (int i = 4; i <= 29; i++)
                    {
                        p4_29 += Math.Abs(XMLDecimal(blokB, $"p{i}"));
                    }

                    return p4_29 == 0;
                }
            }
        }

        /// <summary>
        /// maRZA starts from the presence of a standalone ZUSRZA tag, and each ZUSRCA then sets one
        /// flag per III block. A ZUSRCA with no III block still counts as RCA. For example, one
        /// ZUSRCA with a single III block classified as RZA gives maRCA false and maRZA true.
        /// </summary>
        public static void SprawdzRaportyRCA(string content, out bool maRCA, out bool maRZA)
        {
            maRCA = false;
            maRZA = content.IndexOf("<ZUSRZA") > 0;

            XMLParser xmlParser1 = new XMLParser(content);
            while (xmlParser1.GetNextPart("ZUSRCA"))
            {
                bool maBlokIII = false;

                XMLParser xmlParser2 = new XMLParser(xmlParser1.Part);
                while (xmlParser2.GetNextPart("III"))
                {
                    maBlokIII = true;

                    if (CzyBlokRZA(xmlParser2.Part))
                    {
                        maRZA = true;
                    }
                    else
                    {
                        maRCA = true;
                    }
                }
                if (!maBlokIII)
                {
                    maRCA = true;
                }
            }
        }

        #endregion

        #region Metody publiczne

        /// <summary>
        /// Row IDs are kind digit × 10000000 + id_dokumentu × 10000 + id_bloku. For example, a DRA
        /// with id_dokumentu 3 gives 10030000, and an RCA block with id_dokumentu 2 and id_bloku 5
        /// classified as RZA gives 70020005. LP runs on across all kinds in the order they are
        /// scanned.
        /// </summary>
        public override void Open()
        {
            XMLParser xmlParser = new XMLParser(deklaracjaZUS["XML"].AsString);
            XMLBuilder xmlBuilder = new XMLBuilder();

            int lp = 1;

            xmlBuilder.Open("DOKUMENTY_ZUS");

            // DRA
            while (xmlParser.GetNextPart("ZUSDRA"))
            {
                // DRA rows carry no block part and read only the first II section. LP advances
                // even when no II section is found.
                int id = 10000000 + Utils.ToInt(xmlParser.GetAttr("id_dokumentu")) * 10000;

                XMLParser xmlParser2 = new XMLParser(xmlParser.Part);
                if (xmlParser2.GetNextPart("II"))
                {
                    xmlBuilder.Open("DOKUMENT_ZUS");
                    xmlBuilder.Add("ID_DOKUMENT_ZUS", id);
                    xmlBuilder.Add("LP", lp);
                    xmlBuilder.Add("DOKUMENT", "DRA");
                    xmlBuilder.Add("DOTYCZY", xmlParser2["p7"] + " " + xmlParser2["p8"]);
                    xmlBuilder.Add("IDENTYFIKATOR", xmlParser2["p3"]);
                    xmlBuilder.Close2("DOKUMENT_ZUS");
                }

                lp++;
            }

            // RCA
            xmlParser.Reset();
            // The parser is reset before each kind, so every pass scans the whole XML from the
            // start.
            while (xmlParser.GetNextPart("ZUSRCA"))
            {
                XMLParser xmlParser2 = new XMLParser(xmlParser.Part);

                while (xmlParser2.GetNextPart("III"))
                {
                    bool czyRZA = CzyBlokRZA(xmlParser2.Part);
                    // The person's data comes from section A: p1 and p2 for DOTYCZY, p4 for
                    // IDENTYFIKATOR.
                    string xmlIII = xmlParser2["A"];
                    xmlBuilder.Open("DOKUMENT_ZUS");
                    // RZA-classified blocks take digit 7, the same as standalone ZUSRZA, so a
                    // row's ID alone cannot tell which tag holds the block; GetCurrentNode handles
                    // this by searching both.
                    xmlBuilder.Add("ID_DOKUMENT_ZUS", (czyRZA ? 7 : 2) * 10000000 + Utils.ToInt(xmlParser.GetAttr("id_dokumentu")) * 10000 + Utils.ToInt(xmlParser2.GetAttr("id_bloku")));
                    xmlBuilder.Add("LP", lp);
                    xmlBuilder.Add("DOKUMENT", czyRZA ? "RZA" : "RCA");
                    xmlBuilder.Add("DOTYCZY", Utils.GetXMLTag(xmlIII, "p1") + " " + Utils.GetXMLTag(xmlIII, "p2"));
                    xmlBuilder.Add("IDENTYFIKATOR", Utils.GetXMLTag(xmlIII, "p4"));
                    xmlBuilder.Close2("DOKUMENT_ZUS");

                    lp++;
                }
            }

            // RZA
            xmlParser.Reset();
            while (xmlParser.GetNextPart("ZUSRZA"))
            {
                // Standalone ZUSRZA rows share digit 7 with the RZA-classified blocks inside
                // ZUSRCA.
                int id = 70000000 + Utils.ToInt(xmlParser.GetAttr("id_dokumentu")) * 10000;

                XMLParser xmlParser2 = new XMLParser(xmlParser.Part);
                while (xmlParser2.GetNextPart("III"))
                {
                    string xmlIII = xmlParser2["A"];
                    xmlBuilder.Open("DOKUMENT_ZUS");
                    xmlBuilder.Add("ID_DOKUMENT_ZUS", id + Utils.ToInt(xmlParser2.GetAttr("id_bloku")));
                    xmlBuilder.Add("LP", lp);
                    xmlBuilder.Add("DOKUMENT", "RZA");
                    xmlBuilder.Add("DOTYCZY", Utils.GetXMLTag(xmlIII, "p1") + " " + Utils.GetXMLTag(xmlIII, "p2"));
                    xmlBuilder.Add("IDENTYFIKATOR", Utils.GetXMLTag(xmlIII, "p4"));
                    xmlBuilder.Close2("DOKUMENT_ZUS");

                    lp++;
                }
            }

            // RSA
            xmlParser.Reset();
            while (xmlParser.GetNextPart("ZUSRSA"))
            {
                int id = 30000000 + Utils.ToInt(xmlParser.GetAttr("id_dokumentu")) * 10000;

                XMLParser xmlParser2 = new XMLParser(xmlParser.Part);
                while (xmlParser2.GetNextPart("III"))
                {
                    string xmlIII = xmlParser2["A"];
                    xmlBuilder.Open("DOKUMENT_ZUS");
                    xmlBuilder.Add("ID_DOKUMENT_ZUS", id + Utils.ToInt(xmlParser2.GetAttr("id_bloku")));
                    xmlBuilder.Add("LP", lp);
                    xmlBuilder.Add("DOKUMENT", "RSA");
                    xmlBuilder.Add("DOTYCZY", Utils.GetXMLTag(xmlIII, "p1") + " " + Utils.GetXMLTag(xmlIII, "p2"));
                    xmlBuilder.Add("IDENTYFIKATOR", Utils.GetXMLTag(xmlIII, "p4"));
                    xmlBuilder.Close2("DOKUMENT_ZUS");

                    lp++;
                }
            }

            // ZUA
            xmlParser.Reset();
            // The first search only checks that the kind exists; the reset afterwards lets the
            // loop start from the first document.
            if (xmlParser.GetNextPart("ZUSZUA"))
            {
                xmlParser.Reset();
                while (xmlParser.GetNextPart("ZUSZUA"))
                {
                    // Whole-document kinds read section III: p5 and p6 for DOTYCZY, p1 for
                    // IDENTYFIKATOR, with no block part in the ID.
                    string xmlIII = xmlParser["III"].ToString();
                    int id = 40000000 + Utils.ToInt(xmlParser.GetAttr("id_dokumentu")) * 10000;
                    xmlBuilder.Open("DOKUMENT_ZUS");
                    xmlBuilder.Add("ID_DOKUMENT_ZUS", id);
                    xmlBuilder.Add("LP", lp);
                    xmlBuilder.Add("DOKUMENT", "ZUA");
                    xmlBuilder.Add("DOTYCZY", Utils.GetXMLTag(xmlIII, "p5") + " " + Utils.GetXMLTag(xmlIII, "p6"));
                    xmlBuilder.Add("IDENTYFIKATOR", Utils.GetXMLTag(xmlIII, "p1"));
                    xmlBuilder.Close2("DOKUMENT_ZUS");
                    lp++;
                }
            }

            // ZZA
            xmlParser.Reset();
            if (xmlParser.GetNextPart("ZUSZZA"))
            {
                xmlParser.Reset();
                while (xmlParser.GetNextPart("ZUSZZA"))
                {
                    string xmlIII = xmlParser["III"].ToString();
                    int id = 50000000 + Utils.ToInt(xmlParser.GetAttr("id_dokumentu")) * 10000;
                    xmlBuilder.Open("DOKUMENT_ZUS");
                    xmlBuilder.Add("ID_DOKUMENT_ZUS", id);
                    xmlBuilder.Add("LP", lp);
                    xmlBuilder.Add("DOKUMENT", "ZZA");
                    xmlBuilder.Add("DOTYCZY", Utils.GetXMLTag(xmlIII, "p5") + " " + Utils.GetXMLTag(xmlIII, "p6"));
                    xmlBuilder.Add("IDENTYFIKATOR", Utils.GetXMLTag(xmlIII, "p1"));
                    xmlBuilder.Close2("DOKUMENT_ZUS");

                    lp++;
                }
            }

            // ZWUA
            xmlParser.Reset();
            if (xmlParser.GetNextPart("ZUSZWUA"))
            {
                xmlParser.Reset();
                while (xmlParser.GetNextPart("ZUSZWUA"))
                {
                    string xmlIII = xmlParser["III"].ToString();
                    int id = 60000000 + Utils.ToInt(xmlParser.GetAttr("id_dokumentu")) * 10000;
                    xmlBuilder.Open("DOKUMENT_ZUS");
                    xmlBuilder.Add("ID_DOKUMENT_ZUS", id);
                    xmlBuilder.Add("LP", lp);
                    xmlBuilder.Add("DOKUMENT", "ZWUA");
                    xmlBuilder.Add("DOTYCZY", Utils.GetXMLTag(xmlIII, "p5") + " " + Utils.GetXMLTag(xmlIII, "p6"));
                    xmlBuilder.Add("IDENTYFIKATOR", Utils.GetXMLTag(xmlIII, "p1"));
                    xmlBuilder.Close2("DOKUMENT_ZUS");

                    lp++;
                }
            }

            xmlBuilder.Close2("DOKUMENTY_ZUS");

            // The built rows reach the grid through Stream when base.Open runs.
            Stream = xmlBuilder.ToStream();

            base.Open();
        }

        #endregion

        #region Metody prywatne - Zdarzenia

        // Pobiera aktualny wpis w strukturze XML
        private XMLParser GetCurrentNode()
        {
            // Reverses the ID packing from Open. For example, 70020005 gives digit 7, document
            // (70020005 − 70000000) / 10000 = 2 and block 70020005 % 10000 = 5. The packing only
            // round-trips while id_bloku stays below 10000 and id_dokumentu below 1000.
            long cyfraNaglowka = Utils.ToLong(Row["ID_DOKUMENT_ZUS"]) / 10000000;
            long id_dokumentu = (Utils.ToLong(Row["ID_DOKUMENT_ZUS"]) - cyfraNaglowka * 10000000) / 10000;
            long id_bloku = Utils.ToLong(Row["ID_DOKUMENT_ZUS"]) % 10000;
            string dokument = "";
            switch (cyfraNaglowka)
            {
                case 1:
                    dokument = "ZUSDRA";
                    break;
                case 2:
                    dokument = "ZUSRCA";
                    break;
                // Digit 7 is tried as ZUSRCA first, because RZA rows can come from RCA blocks.
                case 7:
                    dokument = "ZUSRCA";
                    break;
                case 3:
                    dokument = "ZUSRSA";
                    break;
                case 4:
                    dokument = "ZUSZUA";
                    break;
                case 5:
                    dokument = "ZUSZZA";
                    break;
                case 6:
                    dokument = "ZUSZWUA";
                    break;
                default:
                    break;
            }

            XMLParser xmlParserDokument = GetCurrentNode(dokument, id_dokumentu, id_bloku);
            // When no matching block exists under ZUSRCA, the standalone ZUSRZA documents are
            // searched with the same ids.
            if (xmlParserDokument == null && cyfraNaglowka == 7)
            {
                xmlParserDokument = GetCurrentNode("ZUSRZA", id_dokumentu, id_bloku);
            }
            return xmlParserDokument;
        }

        // Pobiera wpis w strukturze XML z okreslonego dokumentu, numeru dokumentu i bloku
        private XMLParser GetCurrentNode(string dokument, long idDokumentu, long idBloku)
        {
            // Each lookup parses the current "XML" value, so it sees the edits made by earlier
            // clicks.
            XMLParser xmlParser = new XMLParser(deklaracjaZUS["XML"].AsString);
            if (xmlParser.GetNextPart(dokument, "id_dokumentu", idDokumentu.ToString()))
            {
                xmlParser.Back();
                // For these kinds a row is one III block, found by id_bloku; for the other kinds
                // the whole document is the target.
                if (dokument == "ZUSRCA" || dokument == "ZUSRSA" || dokument == "ZUSRZA")
                {
                    if (xmlParser.GetNextPart("III", "id_bloku", idBloku.ToString()))
                    {
                        return xmlParser;
                    }
                }
                else
                {
                    return xmlParser;
                }
            }
            return null;
        }

        /// <summary>
        /// After the fragment is removed, the new content replaces the editor's XML and Open
        /// rebuilds every row, renumbering LP.
        /// </summary>
        private void UsunClick(object sender, EventArgs e)
        {
            if (Controller.QuestionYesNo("Czy na pewno usunąć zaznaczony wpis?"))
            {
                XMLParser xmlParser = GetCurrentNode();
                if (xmlParser != null)
                {
                    xmlParser.DeletePart();
                    deklaracjaZUS["XML"].Value = xmlParser.Content;
                    Open();
                }
            }
        }

        /// <summary>
        /// EditorZUSDRA is used for every kind and receives the kind digit decoded from the row ID.
        /// The fragment is replaced and the grid rebuilt only when Controller.Open returns true.
        /// </summary>
        private void ZmienClick(object sender, EventArgs e)
        {
            XMLParser xmlParser = GetCurrentNode();

            if (xmlParser != null)
            {
                EditorZUSDRA editor = new EditorZUSDRA(xmlParser.Part, Utils.ToLong(Row["ID_DOKUMENT_ZUS"]) / 10000000);
                if (Controller.Open(editor))
                {
                    xmlParser.ReplacePart(editor.XML);
                    deklaracjaZUS["XML"].Value = xmlParser.Content;
                    Open();
                }
            }
        }

        #endregion
    }
}
