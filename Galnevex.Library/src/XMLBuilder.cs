/*
 * Builds XML text in a StringBuilder, with a tab of indent per open element and line breaks while
 * IsWhiteSpace is on. ToString prepends a UTF-8 declaration while IsHeader is on. Open writes a
 * start tag and deepens the indent; Close undoes the indent and either writes the end tag or, when
 * nothing was written since the matching Open, deletes the start tag so the empty element
 * disappears. Add and Add2 write leaf elements and skip empty values unless they are required.
 * Open and Close must be called in nesting order, because the indent is one shared string trimmed
 * by one tab per close.
 */
using System;
using System.Net;
using System.Text;
using System.IO;

namespace Galnevex.Library
{
    /// <summary>
    /// Klasa pomocnicza do budowania plików XML
    /// </summary>
    public class XMLBuilder
    {
        private StringBuilder xml;
        private bool isHeader;
        private bool isWhiteSpace;
        /// <summary>
        /// Current indent, one tab for each element opened while whitespace was on.
        /// </summary>
        private string space;

        public XMLBuilder()
        {
            xml = new StringBuilder();
            isHeader = true;
            isWhiteSpace = true;
            space = "";
        }

        /// <summary>
        /// Each pair whose name is non-empty becomes a leading space plus name="value", so
        /// Params("id", "5", "", "", "type", "A") gives  id="5" type="A". Values are inserted as
        /// given, without encoding.
        /// </summary>
        public String Params(string param1 = "", string value1 = "", string param2 = "", string value2 = "", string param3 = "", string value3 = "", string param4 = "", string value4 = "")
        {
            string result = "";

            if (param1 != "")
                result += " " + param1 + "=\"" + value1 + "\"";

            if (param2 != "")
                result += " " + param2 + "=\"" + value2 + "\"";

            if (param3 != "")
                result += " " + param3 + "=\"" + value3 + "\"";

            if (param4 != "")
                result += " " + param4 + "=\"" + value4 + "\"";

            return result;
        }

        public void Open(string name, string param1 = "", string value1 = "", string param2 = "", string value2 = "", string param3 = "", string value3 = "", string param4 = "", string value4 = "")
        {
            xml.Append(space + "<" + name + Params(param1, value1, param2, value2, param3, value3, param4, value4) + ">");
            // The indent grows only while whitespace is on, and Close shrinks it under the same
            // condition, which keeps the two balanced.
            if (isWhiteSpace)
            {
                xml.AppendLine();
                space += "\t";
            }
        }

        public void Close(string name)
        {
            string content = xml.ToString();
            // Finds the last attribute-less start tag with this name, which the empty-element test
            // below relies on.
            int pos = content.LastIndexOf("<" + name + ">");
            // Shrinking the indent first makes space equal to the indent that was written before
            // the matching start tag.
            if (isWhiteSpace && space.Length>0)
                space = space.Substring(0, space.Length - 1);
            
            // The + 2 counts "<" and ">", then the line end written by Open, so this only matches
            // when whitespace is on and the tag has no attributes.
            if (pos >= 0 && content.Length == pos + name.Length + 2 + Environment.NewLine.Length)
            {
                // With indent \t, Open("B") wrote \t<B> plus a newline; after shrinking, space is
                // \t again, so cutting at pos - 1 removes the indent, the tag and the newline, and
                // the element leaves no trace.
                xml = new StringBuilder(content.Substring(0, pos - space.Length));
                return;
            }
            xml.Append(space + "</" + name + ">");
            if (isWhiteSpace)
                xml.AppendLine();
        }
               
        // Służy do zamykania taga z wyjątkowymi indetami w zespolonych XML-ach
        public void Close2(string name)
        {
            // Unlike Close, this never removes an empty element and always writes the end tag at
            // the reduced indent.
            if (isWhiteSpace)
                space = space.Substring(0, space.Length - 1);

            xml.Append(space + "</" + name + ">");
            if (isWhiteSpace)
                xml.AppendLine();
        }

        /// <summary>
        /// Forwards to the object-typed Add rather than the string Add2, with required false, so
        /// the value is formatted by its runtime type.
        /// </summary>
        public void Add2(string name, string value, string param1, string value1, string param2 = "", string value2 = "", string param3 = "", string value3 = "", string param4 = "", string value4 = "")
        {
            Add(name, value, false, param1, value1, param2, value2, param3, value3, param4, value4);
        }

        public void AddDecimal(string name, decimal value, bool required = false, string param1 = "", string value1 = "", string param2 = "", string value2 = "", string param3 = "", string value3 = "", string param4 = "", string value4 = "")
        {
            Add2(name, Utils.ToDoubleStringDot(value, 2), false, param1, value1, param2, value2, param3, value3, param4, value4);
        }

        public void Add2(string name, string value, bool required = false, string param1 = "", string value1 = "", string param2 = "", string value2 = "", string param3 = "", string value3 = "", string param4 = "", string value4 = "")
        {
            // A null or empty value is dropped even when required; only a value that trims to
            // empty can produce a self-closing element.
            if (value == null || value == "")
            {
                return;
            }
            // The value is trimmed and then HTML-encoded, so &, < and > in the text become entity
            // references.
            value = WebUtility.HtmlEncode(value.Trim());
            if (!required && value=="")
            {
                return;
            }

            // Add2("Note", "   ", true) writes <Note />, while the same call with required false
            // writes nothing.
            if (value=="" && required)
            {
                xml.Append(space + "<" + name + Params(param1, value1, param2, value2, param3, value3, param4, value4) + " />");
                if (isWhiteSpace)
                    xml.AppendLine();
            }
            else
            {
                xml.Append(space + "<" + name + Params(param1, value1, param2, value2, param3, value3, param4, value4) + ">" + value + "</" + name + ">");
                if (isWhiteSpace)
                    xml.AppendLine();
            }
        }

        public void Add(string name, object value, string param1, string value1, string param2 = "", string value2 = "", string param3 = "", string value3 = "", string param4 = "", string value4 = "")
        {
            Add(name, value, false, param1, value1, param2, value2, param3, value3, param4, value4);
        }

        public void Add(string name, object value, bool required = false, string param1 = "", string value1 = "", string param2 = "", string value2 = "", string param3 = "", string value3 = "", string param4 = "", string value4 = "")
        {
            // Null and DBNull values are never written, even when required.
            if (value == null || value == DBNull.Value)
            {
                return;
            }

            string content = "";
            // bool is tested before the numeric checks: true writes 1, and false writes 0 only
            // when required, otherwise nothing.
            if (value is bool)
            {
                if ((bool)value)
                {
                    content = "1";
                }
                else if (required && (bool)value==false)
                    content = "0";
                
            }
            else if (Utils.IsLong(value))
                content = value.ToString();
            else if (Utils.IsDouble(value))
                content = Utils.ToDoubleStringDot(value, 2);
            else if (value is DateTime)
                content = Utils.ToDateString(value);
            else
            {
                if (value != null)
                    content = value.ToString().Trim();
                else
                    content = "";
                // Only this free-text branch is HTML-encoded; numbers, dates and booleans are
                // written exactly as formatted.
                content = WebUtility.HtmlEncode(content);
            }

            // An empty formatted value is skipped when optional and written as a self-closing
            // element when required.
            if (!required && content == "")
            {
                return;
            }
            else
            {
                if (content=="")
                {
                    xml.Append(space + "<" + name + Params(param1, value1, param2, value2, param3, value3, param4, value4) + " />");
                    if (isWhiteSpace)
                        xml.AppendLine();
                }
                else
                {
                    xml.Append(space + "<" + name + Params(param1, value1, param2, value2, param3, value3, param4, value4) + ">" + content.ToString() + "</" + name + ">");
                    if (isWhiteSpace)
                        xml.AppendLine();
                }
            }
	    }

        public void Add(XMLBuilder xmlBuilder)
        {
            // The other builder's declaration is stripped only in the exact form its ToString
            // emits; the rest of its text is appended without re-indenting to this builder's
            // level.
            xml.Append(xmlBuilder.ToString().Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n", ""));
            if (isWhiteSpace)
                xml.AppendLine();
        }

        /// <summary>
        /// Zapisanie do pliku - zastępuje stary plik
        /// </summary>
        public void Save(string fileName)
        {
            // Deleting first means the file is always written from scratch with the whole text.
            if (File.Exists(fileName))
                File.Delete(fileName);
            File.WriteAllText(fileName, ToString());
        }

        public Stream ToStream()
        {
            return Utils.ToStream(ToString());
        }       
            
        public override String ToString()
        {
            // The declaration is added at output time, so IsHeader can be changed at any point
            // before ToString, ToStream or Save.
            if (isHeader)
                return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" + xml;
            else
                return xml.ToString();
        }

        public bool InsertBefore(string tag, string value)
        {
            // Looks for the first attribute-less start tag, and pos + tag.Length + 2 steps over
            // its angle brackets, so value lands just inside the element as its first content: tag
            // A in <A>x</A> gives <A>, then value, then x</A>.
            int pos = xml.ToString().IndexOf("<" + tag + ">");

            if (pos>=0)
            {
                xml.Insert(pos+ tag.Length+2, value);
                return true;
            }

            return false;
        }

        public bool InsertAfter(string tag, string value)
        {
            // Inserts just before the first closing tag, making value the element's last content;
            // returns false when no such tag exists.
            int pos = xml.ToString().IndexOf("</" + tag + ">");

            if (pos >= 0)
            {
                xml.Insert(pos, value);
                return true;
            }

            return false;
        }

        public bool IsWhiteSpace
        {
            get
            {
                return isWhiteSpace;
            }

            set
            {
                isWhiteSpace = value;
            }
        }

        public bool IsHeader
        {
            get
            {
                return isHeader;
            }

            set
            {
                isHeader = value;
            }
        }
    }
}
