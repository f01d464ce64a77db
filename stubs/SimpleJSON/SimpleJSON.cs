// Stand-in for the SimpleJSON script: JSON.Parse and JSONNode (indexers, Count, text), handing on to Newtonsoft.Json.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return new JSONNode(JToken.Parse(json));
        }
    }

    public class JSONNode
    {
        private readonly JToken token;

        public JSONNode(JToken token)
        {
            this.token = token;
        }

        public JSONNode this[string key]
        {
            get { return new JSONNode(token is JObject obj ? obj[key] : null); }
        }

        public JSONNode this[int index]
        {
            get { return new JSONNode(token is JArray arr && index >= 0 && index < arr.Count ? arr[index] : null); }
        }

        public int Count
        {
            get { return token is JContainer container ? container.Count : 0; }
        }

        // A missing key or a JSON null reads as empty text; a number or bool as its text.
        public string Value
        {
            get
            {
                if (token == null || token.Type == JTokenType.Null) return "";
                if (token is JValue value) return System.Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                return token.ToString(Newtonsoft.Json.Formatting.None);
            }
        }

        public override string ToString()
        {
            return Value;
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }
    }
}
