using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Galnevex.Library
{
    /// <summary>
    /// Klasa pomocnicza do budowania i odczytu danych JSON
    /// </summary>
    /// <remarks>
    /// A new instance is an open root object: Add writes into the innermost open object, Open and
    /// OpenTable start a nested object or array, Close and CloseTable end them, and ToString gives
    /// the whole document with every open element closed. The string and Stream constructors read
    /// a reply instead; the indexer then finds values as XMLParser finds tags.
    /// </remarks>
    public class JSON
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private JsonNode root;
        /// <summary>
        /// The open objects and arrays, the innermost on top; the root stays at the bottom.
        /// </summary>
        private Stack<JsonNode> open;

        public JSON()
        {
            root = new JsonObject();
            open = new Stack<JsonNode>();
            open.Push(root);
        }

        /// <summary>
        /// Reads JSON text. Null or blank text gives an empty reader; text that is not JSON throws
        /// a JsonException.
        /// </summary>
        public JSON(string content)
            : this()
        {
            if (!string.IsNullOrWhiteSpace(content))
            {
                root = JsonNode.Parse(content);
                open.Clear();
                open.Push(root);
            }
        }

        /// <summary>
        /// Reads the stream to its end and closes it. Internet returns null when a request fails,
        /// which gives an empty reader.
        /// </summary>
        public JSON(Stream stream)
            : this(ReadStream(stream))
        {
        }

        /// <summary>
        /// Opens a nested object: under name inside an object, as the next element inside an
        /// array.
        /// </summary>
        public void Open(string name)
        {
            JsonObject node = new JsonObject();
            Append(name, node);
            open.Push(node);
        }

        /// <summary>
        /// Opens an object as the next element of the open array.
        /// </summary>
        public void Open()
        {
            Open(null);
        }

        public void OpenTable(string name)
        {
            JsonArray node = new JsonArray();
            Append(name, node);
            open.Push(node);
        }

        /// <summary>
        /// Closing never removes the root, so extra calls are harmless.
        /// </summary>
        public void Close()
        {
            if (open.Count > 1)
                open.Pop();
        }

        public void CloseTable()
        {
            Close();
        }

        /// <summary>
        /// As in XMLBuilder, a null value is left out, and so is an empty string unless required.
        /// Strings are written quoted and escaped, bools as true or false, numbers as they are.
        /// </summary>
        public void Add(string name, object value, bool required = false)
        {
            if (value == null || value == DBNull.Value)
                return;
            if (!required && value is string && (string)value == "")
                return;
            Append(name, ToNode(value));
        }

        /// <summary>
        /// Adds a value to the open array.
        /// </summary>
        public void AddElement(object value)
        {
            Append(null, ToNode(value));
        }

        /// <summary>
        /// The text of the first property with this name, searched at any depth in document order
        /// as XMLParser searches tags. A missing property or a null gives "", a string its text,
        /// a number or bool its JSON text, an object or array its JSON.
        /// </summary>
        public string this[string key]
        {
            get
            {
                return GetValue(root, key);
            }
        }

        public override string ToString()
        {
            if (root == null)
                return "";
            return root.ToJsonString(options);
        }

        private void Append(string name, JsonNode node)
        {
            JsonNode current = open.Peek();
            if (current is JsonArray)
                ((JsonArray)current).Add(node);
            else
                ((JsonObject)current)[name] = node;
        }

        private static JsonNode ToNode(object value)
        {
            if (value == null || value == DBNull.Value)
                return null;
            if (value is bool)
                return JsonValue.Create((bool)value);
            if (value is decimal)
                return JsonValue.Create((decimal)value);
            if (value is double || value is float)
                return JsonValue.Create(Convert.ToDouble(value));
            if (value is int || value is long || value is short || value is byte || value is sbyte || value is ushort || value is uint)
                return JsonValue.Create(Convert.ToInt64(value));
            if (value is ulong)
                return JsonValue.Create((ulong)value);
            return JsonValue.Create(value.ToString());
        }

        internal static string ReadStream(Stream stream)
        {
            if (stream == null)
                return null;
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        internal static JsonNode Parse(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
                return null;
            return JsonNode.Parse(content);
        }

        internal static string GetValue(JsonNode root, string key)
        {
            JsonNode value;
            if (!Find(root, key, out value) || value == null)
                return "";
            if (value is JsonValue)
            {
                string text;
                if (((JsonValue)value).TryGetValue(out text))
                    return text;
            }
            return value.ToJsonString(options);
        }

        private static bool Find(JsonNode node, string key, out JsonNode value)
        {
            value = null;
            if (node is JsonObject)
            {
                foreach (KeyValuePair<string, JsonNode> property in (JsonObject)node)
                {
                    if (property.Key == key)
                    {
                        value = property.Value;
                        return true;
                    }
                    if (Find(property.Value, key, out value))
                        return true;
                }
            }
            else if (node is JsonArray)
            {
                foreach (JsonNode element in (JsonArray)node)
                {
                    if (Find(element, key, out value))
                        return true;
                }
            }
            return false;
        }
    }
}
