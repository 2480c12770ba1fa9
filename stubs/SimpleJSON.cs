// Stand-in for SimpleJSON: a JSON tree over System.Text.Json.Nodes, with SimpleJSON's lazy children.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return new JSONNode { node = JsonNode.Parse(json) };
        }
    }

    /// <summary>
    /// A node, or a missing child (node null) that is created in its parent when a value is set
    /// on it.
    /// </summary>
    public class JSONNode
    {
        internal JsonNode node;
        JSONNode parent;
        object key;

        public JSONNode this[string k]
        {
            get { return new JSONNode { node = (node as JsonObject)?[k], parent = this, key = k }; }
            set { this[k].Set(value?.node); }
        }

        public JSONNode this[int i]
        {
            get
            {
                JsonArray a = node as JsonArray;
                return new JSONNode { node = a != null && i < a.Count ? a[i] : null, parent = this, key = i };
            }
            set { this[i].Set(value?.node); }
        }

        public int AsInt
        {
            // Only whole-number text parses, so a value of 3.7 reads as 0 here, where SimpleJSON's
            // AsInt truncates the double value to 3.
            get { return int.TryParse(node?.ToString(), out int v) ? v : 0; }
            set { Set(JsonValue.Create(value)); }
        }

        public JSONArray AsArray
        {
            get { return new JSONArray { node = node, parent = parent, key = key }; }
        }

        public int Count
        {
            get { return node is JsonArray a ? a.Count : (node as JsonObject)?.Count ?? 0; }
        }

        void Set(JsonNode value)
        {
            if (key is string k)
            {
                ((JsonObject)parent.Make(false))[k] = value;
            }
            else if (key is int i)
            {
                JsonArray a = (JsonArray)parent.Make(true);
                if (i < a.Count) a[i] = value; else a.Add(value);
            }
            node = value;
        }

        JsonNode Make(bool array)
        {
            if (array ? !(node is JsonArray) : !(node is JsonObject))
                Set(array ? new JsonArray() : new JsonObject());
            return node;
        }

        public static implicit operator string(JSONNode n)
        {
            return n?.node?.ToString();
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONNode { node = JsonValue.Create(s) };
        }

        /// <summary>A missing child equals null, as in SimpleJSON.</summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null) return a?.node == null;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return node?.ToJsonString() ?? "";
        }
    }

    public class JSONArray : JSONNode
    {
    }
}
