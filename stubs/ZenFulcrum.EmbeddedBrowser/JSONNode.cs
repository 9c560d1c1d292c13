// Embedded browser stand-in: JSONNode, a JSON value (null, string, double, bool, List<JSONNode> or Dictionary<string, JSONNode>).
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class JSONNode
    {
        readonly object m_Value;

        public JSONNode(object value)
        {
            m_Value = value;
        }

        public object Value
        {
            get { return m_Value; }
        }

        public int Count
        {
            get
            {
                if (m_Value is List<JSONNode> list)
                    return list.Count;
                if (m_Value is Dictionary<string, JSONNode> dict)
                    return dict.Count;
                return 0;
            }
        }

        // Like the page's undefined, an index past the end gives a node holding null.
        public JSONNode this[int index]
        {
            get
            {
                if (m_Value is List<JSONNode> list && index >= 0 && index < list.Count)
                    return list[index] ?? new JSONNode(null);
                return new JSONNode(null);
            }
        }

        public static implicit operator JSONNode(string v)
        {
            return new JSONNode(v);
        }

        public static implicit operator JSONNode(int v)
        {
            return new JSONNode((double)v);
        }

        public static implicit operator string(JSONNode n)
        {
            if (n == null || n.m_Value == null)
                return null;
            return n.m_Value as string ?? n.AsJSON;
        }

        public static JSONNode Parse(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return From(doc.RootElement);
            }
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String:
                    return new JSONNode(e.GetString());
                case JsonValueKind.Number:
                    return new JSONNode(e.GetDouble());
                case JsonValueKind.True:
                    return new JSONNode(true);
                case JsonValueKind.False:
                    return new JSONNode(false);
                case JsonValueKind.Array:
                    var list = new List<JSONNode>();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(From(item));
                    return new JSONNode(list);
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, JSONNode>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        dict[p.Name] = From(p.Value);
                    return new JSONNode(dict);
                default:
                    return new JSONNode(null);
            }
        }

        public string AsJSON
        {
            get
            {
                using (var stream = new MemoryStream())
                {
                    using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                        Write(writer, this);
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
        }

        static void Write(Utf8JsonWriter w, JSONNode n)
        {
            object v = n == null ? null : n.m_Value;
            if (v is string s)
                w.WriteStringValue(s);
            else if (v is double d)
                w.WriteNumberValue(d);
            else if (v is bool b)
                w.WriteBooleanValue(b);
            else if (v is List<JSONNode> list)
            {
                w.WriteStartArray();
                foreach (JSONNode item in list)
                    Write(w, item);
                w.WriteEndArray();
            }
            else if (v is Dictionary<string, JSONNode> dict)
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, JSONNode> p in dict)
                {
                    w.WritePropertyName(p.Key);
                    Write(w, p.Value);
                }
                w.WriteEndObject();
            }
            else
                w.WriteNullValue();
        }

        public override string ToString()
        {
            return AsJSON;
        }
    }
}
