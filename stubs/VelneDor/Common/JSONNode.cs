// Stand-in for SimpleJSON's JSONNode and JSONObject as the VelneDor SDK carries them:
// LineItemClient parses a line item's server extras with them. The parsing is handed on to
// System.Text.Json; only what LineItemClient uses is here.
using System.Collections.Generic;
using System.Text.Json;

namespace VelneDor.Common
{
    public class JSONNode
    {
        protected readonly JsonElement mElement;

        protected JSONNode(JsonElement element)
        {
            mElement = element;
        }

        /// <summary>
        /// An object gives a JSONObject; any other value a plain JSONNode.
        /// </summary>
        public static JSONNode Parse(string json)
        {
            using (var document = JsonDocument.Parse(json))
            {
                return FromElement(document.RootElement.Clone());
            }
        }

        protected static JSONNode FromElement(JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.Object)
            {
                return new JSONObject(element);
            }

            return new JSONNode(element);
        }

        /// <summary>
        /// A string gives its text, null gives null, anything else its JSON text.
        /// </summary>
        public static implicit operator string(JSONNode node)
        {
            if (node == null)
            {
                return null;
            }

            switch (node.mElement.ValueKind)
            {
                case JsonValueKind.String:
                    return node.mElement.GetString();
                case JsonValueKind.Null:
                    return null;
                default:
                    return node.mElement.GetRawText();
            }
        }
    }

    public class JSONObject : JSONNode
    {
        internal JSONObject(JsonElement element) : base(element)
        {
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (var property in mElement.EnumerateObject())
            {
                yield return new KeyValuePair<string, JSONNode>(property.Name, FromElement(property.Value));
            }
        }
    }
}
