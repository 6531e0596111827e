/*
 * Converts IP addresses between IPAddress objects and JSON strings for Json.NET. Writing turns a
 * single address, an AddressFamily value or any sequence of addresses into a string or string
 * array via ToString. Reading parses a string with IPAddress.Parse, or each element of a JSON
 * array into an IPAddress[] or List<IPAddress>. CanConvert admits only those three target types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// This class is needed to help serialize IP addresses.
	/// </summary>
	public class IpAddressJsonConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			Type objType = value.GetType();

			// The type test is an exact match, so a subclass of IPAddress goes on to the sequence
			// check and then to the exception.
			if (objType == typeof(IPAddress) || objType == typeof(System.Net.Sockets.AddressFamily))
			{
				JToken token = JToken.FromObject(value.ToString());
				token.WriteTo(writer);
			}
            else if (value is IEnumerable<IPAddress>)
            {
                JToken token = JToken.FromObject(((IEnumerable<IPAddress>)value).Select((a) => a.ToString()).ToList());
                token.WriteTo(writer);
            }
			else
			{
				throw new NotImplementedException();
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (objectType == typeof(IPAddress))
			{
				JToken token = JToken.Load(reader);
				// A JSON null becomes a null address instead of reaching IPAddress.Parse.
				if (token.Type == JTokenType.Null)
					return null;
				return IPAddress.Parse(token.ToString());
			}

            if (objectType == typeof(IPAddress[]))
            {
                // Each element is cast to string and parsed, so one malformed element makes
                // IPAddress.Parse throw for the whole array.
                return JToken.Load(reader).Select((a) => IPAddress.Parse((string)a)).ToArray();
            }

            if (objectType == typeof(List<IPAddress>))
            {
                return JToken.Load(reader).Select((a) => IPAddress.Parse((string)a)).ToList();
            }

            throw new NotImplementedException();
		}

		public override bool CanConvert(Type objectType)
		{
            if (objectType == typeof(IPAddress))
                return true;

            if (objectType == typeof(IPAddress[]))
                return true;

            if (objectType == typeof(List<IPAddress>))
                return true;

            return false; 
		}
	}
}
