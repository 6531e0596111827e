using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace Brimelio.Manager.Console.Web.Toolkit
{

    public class JsonIPAddressConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(IPAddress))
            {
                return true;
            }
            else return false;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            IPAddress ip = (IPAddress)value;
            writer.WriteValue(ip.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // IPAddress.Parse throws on text that is not an address.
            if (reader.TokenType == JsonToken.Null) return null;
            return IPAddress.Parse(JToken.Load(reader).Value<string>());
        }

    }

}
