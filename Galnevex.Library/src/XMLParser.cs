/*
 * Walks XML text with a forward cursor, pulling out one element at a time by tag name without
 * building a document tree. GetNextPart searches from contentPos, records the element's start,
 * attribute text and inner text, then moves contentPos past the end tag. The indexers and GetAttr
 * read from those recorded values, and DeletePart and ReplacePart edit content at the recorded
 * positions. Back moves the cursor to the start of the last part so nested elements can be
 * searched. Load replaces only content, while Reset puts the cursor and part back to the whole
 * text.
 */
using System;
using System.IO;

namespace Galnevex.Library
{
    /// <summary>
    /// Klasa pomocnicza do parsowania plików XML
    /// </summary>
    public class XMLParser
    {
        private string content;
        private string attr;

        /// <summary>
        /// Where the next search starts: just past the last matched end tag.
        /// </summary>
        private int contentPos;
        /// <summary>
        /// Index in content of the first character of part's inner text.
        /// </summary>
        private int partPos;
        /// <summary>
        /// Index of the &lt; that opens the last matched element.
        /// </summary>
        private int startPos;
        private string part;

        public XMLParser()
        {
            content = "";
            part = "";
        }

        public XMLParser(String content)
        {
            this.content = content;
            part = content;
        }

        public void Load(String fileName)
        {            
            content = File.ReadAllText(fileName);           
        }

        public void Reset()
        {
            contentPos = 0;
            part = content;
        }

        public void Back()
        {
            contentPos = partPos;
        }

        /// <summary>
        /// For tag A in &lt;A&gt;x&lt;/A&gt;, this gives startPos 0, an empty attr, part x, partPos
        /// 3, and contentPos 8, the end of the text.
        /// </summary>
        public bool GetNextPart(String tag)
        {
            // Szukamy taga
            int pos = content.IndexOf(tag, contentPos);

            // Musi mieć za sobą znak > lub spację - znaczy to, że jest to pełny tag
            while (pos>=0 && content[pos+tag.Length]!='>' && content[pos + tag.Length]!=' ')
                pos = content.IndexOf(tag, pos+1);

            if (pos >= 0)
            {
                if (content[pos + tag.Length] == '>' || content[pos + tag.Length] == ' ')
                {
                    // Sprawdzamy czy nie ma litery przed tagiem (Np. </xxx)
                    string t = "";
                    // Characters between < and the match are kept as a prefix, so Item also finds
                    // <ns:Item>, and the end tag is then searched as </ns:Item>.
                    while (pos>=0 && content[--pos] != '<')
                    {
                        t = content[pos] + t;
                    }
                    if (t.Length > 0)
                        tag = t + tag;

                    startPos = pos;

                    // Pobieramy attr
                    pos += tag.Length + 1;
                    attr = "";
                    // Everything between the name and > is kept raw as attr, including its leading
                    // space.
                    while (content[pos] != '>')
                    {
                        attr += content[pos];
                        pos++;
                    }
                    if (content[pos]=='>')
                        pos++;

                    // Szukamy końca taga
                    int pos2 = content.IndexOf("</"+tag+">", pos);
                    // Without a matching end tag the result is false and contentPos stays
                    // unchanged.
                    if (pos2 > 0)
                    {
                        part = content.Substring(pos, pos2 - pos);
                        partPos = pos;
                        // The 3 counts the </ and > around the tag name.
                        contentPos = pos2+tag.Length+3;
                        return true;
                    }
                }
            }

            return false;
        }

        public bool GetNextPart(String tag, String attr, string value)
        {
            // Non-matching elements are passed over, so after a false result the cursor has moved
            // past all of them.
            while (GetNextPart(tag))
                if (GetAttr(attr) == value)
                    return true;

            return false;
        }

        /// <summary>
        /// Removes the whole last element, tags included; contentPos moves back to where it stood,
        /// so the next search starts at the element that followed it.
        /// </summary>
        public void DeletePart()
        {
            content = content.Substring(0, startPos) + content.Substring(contentPos);
            contentPos = startPos;
        }

        public void ReplacePart(string xml)
        {
            if (xml == null)
                xml = "";
            int pos = partPos+part.Length;
            // delta is the end-tag length between part's end and contentPos, so part x at 3 with
            // contentPos 8 replaced by yz leaves contentPos at 9, again just after the end tag.
            int delta = contentPos - pos;
            content = content.Substring(0, partPos) + xml + content.Substring(pos);
            part = xml;
            contentPos = partPos + xml.Length + delta;
        }

        public string GetAttr(string attr)
        {
            // Wraps the stored attribute text in a throwaway ATTR element so that
            // Utils.GetXMLAttribute can read one attribute by name.
            return Utils.GetXMLAttribute("<ATTR " + this.attr + "></ATTR>", "ATTR", attr);
        }

        public String this[string tag]
        {
            get
            {
                // Searches only within the last matched part, not the whole content.
                return Utils.GetXMLTag(part, tag, true);
            }
        }

        public String this[string tag, string attr]
        {
            get
            {
                return Utils.GetXMLAttribute(part, tag, attr);
            }
        }        

        public string Content
        {
            get
            {
                return content;
            }            
        }

        public string Part
        {
            get
            {
                return part;
            }
        }
    }
}
