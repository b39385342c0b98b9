using System;
using System.IO;
using System.Text.Json.Nodes;

namespace Galnevex.Library
{
    /// <summary>
    /// Klasa pomocnicza do parsowania odpowiedzi JSON
    /// </summary>
    public class JSONParser
    {
        private JsonNode content;

        /// <summary>
        /// Null or blank text gives a parser whose every value is ""; text that is not JSON throws
        /// a JsonException.
        /// </summary>
        public JSONParser(string content)
        {
            this.content = JSON.Parse(content);
        }

        /// <summary>
        /// Reads the stream to its end and closes it; a null stream (a failed request) reads as
        /// empty.
        /// </summary>
        public JSONParser(Stream stream)
            : this(JSON.ReadStream(stream))
        {
        }

        /// <summary>
        /// The text of the first property with this name at any depth, as in JSON; "" when it is
        /// missing or null.
        /// </summary>
        public string this[string key]
        {
            get
            {
                return JSON.GetValue(content, key);
            }
        }
    }
}
