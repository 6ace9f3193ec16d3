// Stand-in for MiniJSON: Json.Deserialize gives Dictionary<string, object>, List<object>, string,
// long, double, bool or null, as MiniJSON does, handing the parsing on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        // Null when the text is not JSON.
        public static object Deserialize(string a_json)
        {
            try
            {
                // A null string makes JsonDocument.Parse throw ArgumentNullException, which is not
                // caught here, unlike MiniJSON, which returns null for null input.
                using (JsonDocument document = JsonDocument.Parse(a_json))
                {
                    return ToObject(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToObject(JsonElement a_element)
        {
            switch (a_element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in a_element.EnumerateObject())
                    {
                        dict[property.Name] = ToObject(property.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in a_element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return a_element.GetString();
                case JsonValueKind.Number:
                    long number;
                    return a_element.TryGetInt64(out number) ? number : (object)a_element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
