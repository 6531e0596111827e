/*
 * Converts PhysicalAddress values to and from JSON strings for Json.NET: writing emits the
 * address's ToString text, and reading parses the token text with PhysicalAddress.Parse.
 */
using System;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// This class is needed to help serialize MAC addresses.
	/// </summary>
	public class MacAddressJsonConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			Type objType = value.GetType();

			if (objType == typeof(PhysicalAddress))
			{
				JToken token = JToken.FromObject(value.ToString());
				token.WriteTo(writer);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (objectType == typeof(PhysicalAddress))
			{
                // Any failure while loading or parsing the token is swallowed, so a malformed
                // value deserializes as null instead of throwing.
                try
                {
                    JToken token = JToken.Load(reader);
                    return PhysicalAddress.Parse(token.ToString());
                }
                catch{ }

                return null;
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		public override bool CanConvert(Type objectType)
		{
            return (objectType == typeof(PhysicalAddress));
		}
	}
}
