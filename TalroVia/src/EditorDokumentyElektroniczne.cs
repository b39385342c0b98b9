/*
 * Edits one row of the _JPK_REGISTER table through a form object chosen by FORM_CODE, and checks
 * the XML that form produces against its XSD schema. SetDefault, SetDefaultLink or Create build
 * the form through UtworzObiektFormularza. Insert, InsertLink and Update then fill it from
 * settings or from the stored XML, while its IsCreated flag holds back ValueChanged.
 * AbsoluteValidation builds the XML, stores it in the XML column and validates it, turning a
 * schema error into a Polish message through Translate and XMLField. Commit derives PERIOD from
 * that XML, and SaveData keeps the taxpayer fields in settings for the next new document.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using Galnevex.Library;
using System.IO;

namespace TalroVia
{
    public class EditorDokumentyElektroniczne : Editor
    {
        /// <summary>
        /// The form object for the current FORM_CODE; it is null until one is created and stays
        /// null for a code with no case below.
        /// </summary>
        private EdytorFormularzy formularz;
        string parametry;

        public EditorDokumentyElektroniczne()
        {
            TableName = "_JPK_REGISTER";
        }

        /// <summary>
        /// Maps a form code to its form class, passing this editor to the constructor. Several
        /// codes share a class: 1001-1004, 2001-2003, 3000/4000/3001/4001 and 5001/6001. An
        /// unlisted code leaves formularz unchanged, so Create aborts if nothing was built before.
        /// </summary>
        private void UtworzObiektFormularza(int kodFormularza)
        {
            switch (kodFormularza)
            {
                case 1001:
                    formularz = new JPK_FA_4(this);
                    break;
                case 1002:
                    formularz = new JPK_FA_4(this);
                    break;
                case 1003:
                    formularz = new JPK_FA_4(this);
                    break;
                case 1004:
                    formularz = new JPK_FA_4(this);
                    break;
                case 1005:
                    formularz = new JPK_FA_RR_1(this);
                    break;
                case 1006:
                    formularz = new JPK_MAG_1(this);
                    break;
                case 2001:
                    formularz = new JPK_VAT_3(this);
                    break;
                case 2002:
                    formularz = new JPK_VAT_3(this);
                    break;
                case 2003:
                    formularz = new JPK_VAT_3(this);
                    break;
                case 3000:
                    formularz = new JPK_V7x_2(this);
                    break;
                case 4000:
                    formularz = new JPK_V7x_2(this);
                    break;
                case 3001:
                    formularz = new JPK_V7x_2(this);
                    break;
                case 4001:
                    formularz = new JPK_V7x_2(this);
                    break;
                case 5001:
                    formularz = new JPK_V7x_3(this);
                    break;
                case 6001:
                    formularz = new JPK_V7x_3(this);
                    break;
                case 11123:
                    formularz = new FormularzPIT_11_23(this);
                    break;
                case 11124:
                    formularz = new FormularzPIT_11_24(this);
                    break;
                case 11125:
                    formularz = new FormularzPIT_11_25(this);
                    break;
                case 11126:
                    formularz = new FormularzPIT_11_26(this);
                    break;
                case 11127:
                    formularz = new FormularzPIT_11_27(this);
                    break;
                case 11128:
                    formularz = new FormularzPIT_11_28(this);
                    break;
                case 11129:
                    formularz = new FormularzPIT_11_29(this);
                    break;
                case 10406:
                    formularz = new FormularzPIT_4R_6(this);
                    break;
                case 10408:
                    formularz = new FormularzPIT_4R_8(this);
                    break;
                case 10409:
                    formularz = new FormularzPIT_4R_9(this);
                    break;
                case 10410:
                    formularz = new FormularzPIT_4R_10(this);
                    break;
                case 10411:
                    formularz = new FormularzPIT_4R_11(this);
                    break;
                case 10412:
                    formularz = new FormularzPIT_4R_12(this);
                    break;
                case 10413:
                    formularz = new FormularzPIT_4R_13(this);
                    break;
                case 12115:
                    formularz = new FormularzIFT_1_15(this);
                    break;
                case 12116:
                    formularz = new FormularzIFT_1_16(this);
                    break;
                case 12117:
                    formularz = new FormularzIFT_1_17(this);
                    break;
                case 12118:
                    formularz = new FormularzIFT_1_18(this);
                    break;
            }
        }

        /// <summary>
        /// IsCreated makes the editor's ValueChanged ignore the assignments below. Modified is
        /// cleared so that an untouched new document is not flagged as changed. formularz must
        /// exist here; in Insert mode SetDefault builds it, because Create skips that step.
        /// </summary>
        public override void Insert()
        {
            base.Insert();
            formularz.IsCreated = true;
            formularz["DATE_CREATE"].Value = DateTime.Now;
            formularz["#CelZlozenia"].Value = 1;
            // NIP comes from the company data with its digits only. The other four values are
            // those SaveData wrote last time, or empty on first use.
            formularz["#NIP"].Value = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
            formularz["#KodUrzedu"].Value = Settings.ReadString("JPK", "KodUrzedu", "");
            formularz["#ImiePierwsze"].Value = Settings.ReadString("JPK", "ImiePierwsze", "");
            formularz["#Nazwisko"].Value = Settings.ReadString("JPK", "Nazwisko", "");
            formularz["#DataUrodzenia"].Value = Settings.ReadString("JPK", "DataUrodzenia", "");
            formularz.SetDefault();
            formularz.IsCreated = false;
            Modified = false;
        }

        /// <summary>
        /// FORM_CODE is set to 1004 before base.InsertLink, and SetDefaultLink sets it again, so a
        /// linked document is built as form 1004.
        /// </summary>
        public override void InsertLink(long identityLink)
        {
            this["FORM_CODE"].Value = 1004;
            base.InsertLink(identityLink);
            formularz.IsCreated = true;
            formularz["DATE_CREATE"].Value = DateTime.Now;
            formularz["#CelZlozenia"].Value = 1;
            formularz["#NIP"].Value = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
            formularz["#KodUrzedu"].Value = Settings.ReadString("JPK", "KodUrzedu", "");
            formularz["#ImiePierwsze"].Value = Settings.ReadString("JPK", "ImiePierwsze", "");
            formularz["#Nazwisko"].Value = Settings.ReadString("JPK", "Nazwisko", "");
            formularz["#DataUrodzenia"].Value = Settings.ReadString("JPK", "DataUrodzenia", "");
            formularz.SetDefaultLink();
            formularz.IsCreated = false;
            Modified = false;
        }

        /// <summary>
        /// Binds the stored XML into the form, then calls formularz.ValueChanged once with an
        /// empty-named field. IsCreated keeps the editor's own ValueChanged quiet during this, and
        /// Modified is cleared afterwards.
        /// </summary>
        public override void Update(long identity)
        {
            base.Update(identity);
            formularz.IsCreated = true;
            formularz.BindingXML(this["XML"].AsString);
            formularz.ValueChanged(new EditorField(""));
            formularz.IsCreated = false;
            Modified = false;
        }

        protected override void SetDefault()
        {
            base.SetDefault();
            // The form is built here from FORM_CODE, since Create skips this in Insert mode;
            // DOCUMENT_TYPE comes from the same code.
            UtworzObiektFormularza(this["FORM_CODE"].AsInt);
            this["DOCUMENT_TYPE"].Value = KodFormularza.TypDokumentu(this["FORM_CODE"].AsInt);
        }

        protected override void SetDefaultLink()
        {
            base.SetDefaultLink();
            this["FORM_CODE"].Value = 1004;
            UtworzObiektFormularza(this["FORM_CODE"].AsInt);
            this["DOCUMENT_TYPE"].Value = KodFormularza.TypDokumentu(this["FORM_CODE"].AsInt);
        }

        public override void Create()
        {
            base.Create();
            // Outside Insert mode the form is built from the loaded FORM_CODE; with no matching
            // form the editor aborts before formularz.Create.
            if (EditorMode != EditorMode.Insert)
                UtworzObiektFormularza(this["FORM_CODE"].AsInt);

            if (formularz == null)
            {
                Abort("Formularz niedostępny.");
                return;
            }

            formularz.Create();
        }

        protected override void ValueChanged(EditorField editorField)
        {
            // Changes are ignored while there is no form, or while Insert, InsertLink or Update
            // are filling it.
            if (formularz == null || formularz.IsCreated)
                return;
            base.ValueChanged(editorField);
            formularz.ValueChanged(editorField);
        }

        /// <summary>
        /// Returns true when the XML passes the schema or can't be checked, and false with a
        /// message when validation fails. The form's XML replaces the XML column first, whatever
        /// the result.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            XMLBuilder xb = new XMLBuilder();
            formularz.BuildXML(xb);
            try
            {
                // The relative name puts plik.xml in the process's current directory.
                xb.Save("plik.xml");
            }
            catch (Exception)
            {
                // The copy on disk is optional; validation uses the XML column.
            }
            this["XML"].Value = xb.ToString();
            message = "";
            int fileOffset = -1;
            // The namespace value starts after the first of these prefixes that is found, tried in
            // this order. For xmlns="abc/", fileOffset points at the 'a'.
            foreach (string s in new[] { "xmlns:tns=\"", "xmlns=\"", "xmlns:ns=\"" })
            {
                fileOffset = this["XML"].AsString.IndexOf(s);
                if (fileOffset >= 0)
                {
                    fileOffset += s.Length;
                    break;
                }
            }

            // With none of the prefixes, or with an empty namespace, no validation runs and the
            // method returns true.
            if (fileOffset >= 0)
            {
                int offset = this["XML"].AsString.IndexOf("\"", fileOffset);
                string fileName = this["XML"].AsString.Substring(fileOffset, offset - fileOffset);
                if (fileName.Length > 0)
                {
                    // By default the schema address is the namespace followed by schemat.xsd, as
                    // in 'abc/schemat.xsd'. Codes 1004, 1005 and 1006 use fixed addresses instead.
                    // The namespace is passed to Schemas.Add as the target namespace.
                    string uri = fileName + "schemat.xsd";
                    if (this["FORM_CODE"].AsInt == 1004)
                        uri = "https://www.schemas.example/webservices/xsd/jpk_fa4.xsd";
                    else if (this["FORM_CODE"].AsInt == 1005)
                        uri = "https://www.schemas.example/webservices/xsd/jpk_fa_rr1.xsd";
                    else if (this["FORM_CODE"].AsInt == 1006)
                        uri = "https://www.schemas.example/webservices/xsd/jpk_mag1.xsd";
                    try
                    {
                        XmlReaderSettings r = new XmlReaderSettings();
                        r.Schemas.Add(fileName, Internet.Address(uri));
                        r.ValidationType = ValidationType.Schema;
                        // With ValidationType.Schema and no ValidationEventHandler, loading throws
                        // at the first schema error.
                        XmlReader reader = XmlReader.Create(this["XML"].AsStream, r);
                        XmlDocument xml = new XmlDocument();

                        try
                        {
                            xml.Load(reader);
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                // Only the first schema in the set is written out as text, which
                                // Translate searches for field documentation.
                                foreach (XmlSchema schemat in r.Schemas.Schemas())
                                {
                                    MemoryStream ms = new MemoryStream();
                                    schemat.Write(ms);
                                    ms.Position = 0;
                                    message = Translate(ex.Message, Utils.StreamToString(ms), true);
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                // If the schema text can't be read, the method warns and accepts
                                // the document.
                                Controller.Warning(
                                    "Dokument został utworzony, ale nie udało się sprawdzić zgodności pliku ze schematem.");
                                return true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // The same happens when the schema can't be loaded or the reader can't be
                        // set up.
                        Controller.Warning(
                            "Dokument został utworzony, ale nie udało się sprawdzić zgodności pliku ze schematem.");
                        return true;
                    }
                }
            }

            return message.Length == 0;
        }

        /// <summary>
        /// Linear search by exact name; Translate uses it to keep each field name only once.
        /// </summary>
        private XMLField GetField(IList<XMLField> fields, string name)
        {
            foreach (XMLField field in fields)
                if (field.Name == name)
                    return field;

            return null;
        }

        /// <summary>
        /// Turns a validator message into a Polish message that names the fields involved. Each
        /// quoted part is split at commas, and each piece becomes an XMLField named by its last
        /// path segment, skipping repeats. For example "... 'a/P_10' ... 'x, y'" gives the fields
        /// P_10, x and y, in that order.
        /// </summary>
        private string Translate(string input, string schema, bool jpk)
        {
            int offset = input.IndexOf("\r\n");
            // Only the first line is kept; with offset > 0, a message that starts with a line
            // break stays whole.
            if (offset > 0)
                input = input.Substring(0, offset);
            IList<XMLField> list = new List<XMLField>();
            offset = 0;
            while (true)
            {
                int start = input.IndexOf("'", offset);
                if (start < 0)
                    break;
                int end = input.IndexOf("'", start + 1);
                if (end < 0)
                    break;
                foreach (string s in input.Substring(start + 1, end - start - 1).Split(','))
                    if (GetField(list, s) == null)
                        list.Add(new XMLField(s, jpk));

                offset = end + 1;
            }

            // A field's Title becomes the xsd:documentation text found for it in the schema, when
            // there is one.
            foreach (XMLField field in list)
            {
                int offset1 = schema.IndexOf("name=\"" + field.Name + "\"");
                if (offset1 > 0)
                {
                    int offsetXsdClose = schema.IndexOf("</xsd:element>", offset1);
                    int offsetXSDOpen = schema.IndexOf("<xsd:element", offset1);
                    // Documentation is read from inside the element only when its closing tag
                    // comes before the next <xsd:element and the documentation starts before both.
                    if (offsetXsdClose > 0 && offsetXSDOpen > 0 && offsetXsdClose < offsetXSDOpen)
                    {
                        int offsetStart = schema.IndexOf("<xsd:documentation>", offset1);
                        if (offsetStart > 0 && offsetStart < offsetXsdClose && offsetStart < offsetXSDOpen)
                        {
                            int offsetEnd = schema.IndexOf("</xsd:documentation>", offsetStart);
                            // 19 is the length of "<xsd:documentation>", so the substring is the
                            // text between the tags.
                            string tooltip = schema.Substring(offsetStart + 19, offsetEnd - offsetStart - 19);
                            field.Title = tooltip;
                        }
                    }
                    else
                    {
                        // Otherwise the element's type value is read, and the documentation of the
                        // declaration with that name is used.
                        offset1 = schema.IndexOf("name=\"" + field.Name + "\" type=\"");
                        if (offset1 > 0)
                        {
                            // 14 is the 6 characters of name=" plus the 8 characters of " type=",
                            // so this offset lands on the first character of the type name.
                            offsetXsdClose = offset1 + field.Name.Length + 14;
                            offsetXSDOpen = schema.IndexOf("\"", offsetXsdClose);
                            string attribute = schema.Substring(offsetXsdClose, offsetXSDOpen - offsetXsdClose);
                            attribute = Path.GetFileName(attribute);
                            int offsetAttribute = schema.IndexOf("name=\"" + attribute + "\"");
                            if (offsetAttribute > 0)
                            {
                                int offsetStart = schema.IndexOf("<xsd:documentation>", offsetAttribute);
                                if (offsetStart > 0)
                                {
                                    int offsetEnd = schema.IndexOf("</xsd:documentation>", offsetStart);
                                    string tooltip = schema.Substring(offsetStart + 19, offsetEnd - offsetStart - 19);
                                    field.Title = tooltip;
                                }
                            }
                        }
                    }
                }
            }

            string s1 = input;
            string s2 = s1;
            // Keywords are tested in this order, and the first match picks the message. The field
            // is chosen by its position in the list: the first for facet and type errors, the
            // third for incomplete content and the fifth for an invalid child element.
            if (s1.IndexOf("Pattern") >= 0)
                s2 = "Nieprawidłowy format danych w polu \"" + list[0].Designation + "\".";
            else if (s1.IndexOf("Enumeration") >= 0)
                s2 = "Niepoprawny element w polu \"" + list[0].Designation + "\".";
            else if (s1.IndexOf("TotalDigits") >= 0)
                s2 = "Za dużo cyfr w polu \"" + list[0].Designation + "\".";
            else if (s1.IndexOf("MaxLength") >= 0)
                s2 = "Za długi ciąg znaków w polu \"" + list[0].Designation + "\".";
            else if (s1.IndexOf("MinLength") >= 0)
                s2 = "Za krótki ciąg znaków w polu \"" + list[0].Designation + "\".";
            else if (s1.IndexOf("MaxInclusive") >= 0)
                s2 = "Za duża wartość w polu \"" + list[0].Designation + "\".";
            else if (s1.IndexOf("MinInclusive") >= 0)
                s2 = "Za mała wartość w polu \"" + list[0].Designation + "\".";
            else if (s1.IndexOf("SByte") >= 0)
                s2 = "Nieprawidłowe wskazanie w polu \"" + list[0].Designation + "\".";
            else if (s1.IndexOf("Integer") >= 0)
                s2 = "Nieprawidłowy format liczby całkowitej w polu \"" + list[0].Designation + "\".";
            else if (s1.IndexOf("Decimal") >= 0)
                s2 = "Nieprawidłowy format kwoty w polu \"" + list[0].Designation + "\".";
            else if (s1.IndexOf("niekompletną zawartość") >= 0)
                s2 = "Wymagane wypełnienie pola \"" + list[2].Designation + "\".";
            else if (s1.IndexOf("nieprawidłowy element podrzędny") >= 0)
            {
                // Exactly six names point to one missing field. With more than six, the fifth
                // through the second-to-last are listed as alternatives; with eight names, these
                // are positions 5, 6 and 7.
                if (list.Count == 6)
                    s2 = "Wymagane wypełnienie pola \"" + list[4].Designation + "\".";
                else if (list.Count > 6)
                {
                    int offset1 = schema.IndexOf("\"" + list[4].Name + "\"");
                    int offset2 = schema.LastIndexOf("<xsd:sequence", offset1);
                    int offset3 = schema.IndexOf("</xsd:sequence>", offset1);
                    int offset4 = schema.LastIndexOf(">", offset2);
                    int offset5 = schema.LastIndexOf(">", offset3);
                    string oType = "";
                    // The section title is used only when list[4]'s name lies between the
                    // enclosing sequence tags and the gaps from each tag back to the preceding '>'
                    // are equal. Otherwise a generic text is used.
                    if (offset1 > offset2 && offset1 < offset3 && offset4 - offset2 == offset5 - offset3)
                    {
                        int offsetStart = schema.IndexOf("<xsd:documentation>", offset2);
                        int offsetEnd = schema.IndexOf("</xsd:documentation>", offset2);
                        oType = schema.Substring(offsetStart + 19, offsetEnd - offsetStart - 19);
                    }

                    if (oType.Length > 0)
                        s2 = "Wymagane wypełnienie jednego z pól w sekcji \"" + oType + "\":\r\n\r\n";
                    else
                        s2 = "Wymagane wypełnienie jednego z pól:\r\n\r\n";

                    for (int i = 4; i < list.Count - 1; i++)
                    {
                        if (i > 4)
                            s2 += ",\r\n";
                        s2 += "\"" + list[i].Designation + "\"";
                    }

                    s2 += ".";
                }
            } else
                s2 = s1;

            // A message with no known keyword comes back unchanged, apart from the cut to its
            // first line.
            return s2;
        }


        /// <summary>
        /// In insert and update mode, the office code and the three personal fields are written to
        /// the JPK settings; Insert and InsertLink read them back for the next document.
        /// </summary>
        protected override void SaveData()
        {
            if (this.EditorMode == EditorMode.Insert || this.EditorMode == EditorMode.Update)
            {
                Settings.WriteString("JPK", "KodUrzedu", this["#KodUrzedu"].AsString);
                Settings.WriteString("JPK", "ImiePierwsze", this["#ImiePierwsze"].AsString);
                Settings.WriteString("JPK", "Nazwisko", this["#Nazwisko"].AsString);
                Settings.WriteString("JPK", "DataUrodzenia", this["#DataUrodzenia"].AsString);
            }
            base.SaveData();
        }

        /// <summary>
        /// PERIOD is rebuilt from the XML column: the year, then the month padded to two digits, or
        /// else the quarter text (Rok X with Miesiac 7 gives 'X / 07'). PURPOSE_SUBMITTING copies
        /// #CelZlozenia.
        /// </summary>
        public override void Commit()
        {
            string xml = this["XML"].AsString;
            string rok = Utils.GetXMLTag(xml, "Rok", true);
            string miesiac = Utils.GetXMLTag(xml, "Miesiac", true);
            string kwartal = Utils.GetXMLTag(xml, "Kwartal", true);
            string okres = rok;
            if (miesiac != "")
            {
                if (miesiac.Length == 1)
                    miesiac = "0" + miesiac;
                okres += " / " + miesiac;
            }
            else if (kwartal != "")
                okres += " / " + Utils.ToQuarterString(Utils.ToInt(kwartal));

            this["PERIOD"].Value = okres;
            this["PURPOSE_SUBMITTING"].Value = this["#CelZlozenia"].AsInt;

            base.Commit();
        }

        public EdytorFormularzy Formularz
        {
            get { return formularz; }
        }

        public string Parametry
        {
            get { return parametry; }
            set { parametry = value; }
        }
    }

    /// <summary>
    /// A field name taken from a validator message, labelled with the schema's documentation text.
    /// </summary>
    internal class XMLField
    {
        private string name;
        private string title;
        /// <summary>
        /// When true, the whole name is kept as the designation instead of a number.
        /// </summary>
        private readonly bool jpk;

        /// <summary>
        /// Name is the last path segment of the given text, trimmed; Title equals the name until
        /// Translate finds documentation.
        /// </summary>
        public XMLField(string path, bool jpk)
        {
            name = Path.GetFileName(path).Trim();
            title = name;
            this.jpk = jpk;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// With jpk set, the name itself is the designation. Otherwise K_ and P_ are removed, and a
        /// result that Utils.ToInt reads as 0 is dropped. A non-JPK P_12 titled 'Kwota' gives '12.
        /// Kwota', a non-numeric name shows only its title, and a JPK P_12 gives 'P_12. Kwota'.
        /// </summary>
        public string Designation
        {
            get
            {
                string designation = name;
                designation = designation.Replace("K_", "");
                designation = designation.Replace("P_", "");
                if (Utils.ToInt(designation) == 0 && !jpk)
                    designation = "";
                else if (jpk)
                    designation = name;
                if (designation != "")
                    if (title != "")
                        return designation + ". " + title;
                    else
                        return designation;
                else if (title != "")
                    return title;
                return name;
            }
        }
    }
}
