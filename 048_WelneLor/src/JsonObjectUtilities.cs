using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelneLor
{
    public static class JsonObjectUtilities
    {
        // Performs a deep copy of a (serializable) object using it's JSON representation
        public static T DeepCopy<T>(this T self)
        {
            // A null input serializes to "null" and comes back as default(T).
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(self));
        }

        // Checks deep equality of an (serializable) object using it's JSON representation
        public static bool DeepEquals<T>(this T self, T other)
        {
            // Two nulls count as equal; one null never equals a non-null.
            if (self == null)
                return other == null;
            if (other == null)
                return false;
            // Only serialized members take part, so ignored or non-public fields never affect the
            // result.
            var token1 = JToken.Parse(JsonConvert.SerializeObject(self));
            var token2 = JToken.Parse(JsonConvert.SerializeObject(other));
            return JToken.DeepEquals(token1, token2);
        }
    }
}
