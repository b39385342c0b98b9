/*
 * Extension helpers that find XElement children by local name alone, so namespaces are ignored: E
 * returns the first match, Es returns every match, and V builds on E to return the trimmed text. A
 * null element gives null, an empty sequence or an empty string, so lookups can be chained down
 * missing paths without throwing.
 */
using System.Linq;
using System.Xml.Linq;

namespace TalroVia.KSeF
{
    internal static class KsefXmlExtensions
    {
        public static XElement E(this XElement element, string localName)
        {
            if (element == null) return null;
            return element.Elements()
                .FirstOrDefault(x => x.Name.LocalName == localName);
        }

        public static System.Collections.Generic.IEnumerable<XElement> Es(this XElement element, string localName)
        {
            if (element == null) return System.Linq.Enumerable.Empty<XElement>();
            return element.Elements()
                .Where(x => x.Name.LocalName == localName);
        }

        public static string V(this XElement element, string localName)
        {
            XElement child = element.E(localName);
            return child != null ? (child.Value ?? string.Empty).Trim() : string.Empty;
        }
    }
}
