// Stand-in for LightJson (JSON reader), on System.Text.Json: JsonValue.Parse, AsJsonObject,
// [key] and AsString.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace LightJson
{
    public struct JsonValue
    {
        readonly JsonElement element;

        internal JsonValue(JsonElement element)
        {
            this.element = element;
        }

        public static JsonValue Parse(string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                return new JsonValue(document.RootElement.Clone());
            }
        }

        /// <summary>The member's value; a null value when this is no object or has no such key.</summary>
        public JsonValue this[string key]
        {
            get
            {
                JsonElement value;
                // Here, asking a value that is not an object for a key gives a null value, where
                // LightJson throws InvalidOperationException. A missing key on an object gives a
                // null value in both.
                if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out value))
                {
                    return new JsonValue(value);
                }
                return new JsonValue();
            }
        }

        public string AsString
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String:
                        return element.GetString();
                    case JsonValueKind.Undefined:
                    case JsonValueKind.Null:
                        return null;
                    default:
                        return element.GetRawText();
                }
            }
        }

        public JsonObject AsJsonObject
        {
            get { return element.ValueKind == JsonValueKind.Object ? new JsonObject(element) : null; }
        }
    }

    public class JsonObject : IEnumerable<KeyValuePair<string, JsonValue>>
    {
        readonly JsonElement element;

        internal JsonObject(JsonElement element)
        {
            this.element = element;
        }

        public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator()
        {
            foreach (JsonProperty property in element.EnumerateObject())
            {
                yield return new KeyValuePair<string, JsonValue>(property.Name, new JsonValue(property.Value));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
