using System;
using System.Reflection;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Settings
{
    /// <summary>
    /// Contract resolver for the JSON settings files: string members marked [JsonEncrypt] are
    /// written as Base64 of their text encrypted with <see cref="Crypto"/> under CryptoSeed, and
    /// decrypted when read. Empty values stay empty; a stored value that does not decrypt (typed
    /// in by hand) is taken as it is.
    /// </summary>
    public class SettingsFileContractResolver : DefaultContractResolver
    {
        public long CryptoSeed { get; set; }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (property.PropertyType == typeof(string) && member.IsDefined(typeof(JsonEncryptAttribute), true))
            {
                property.ValueProvider = CreateEncryptValueProvider(property.ValueProvider);
            }
            return property;
        }

        protected virtual IValueProvider CreateEncryptValueProvider(IValueProvider valueProvider)
        {
            return new EncryptValueProvider(valueProvider, new Crypto(CryptoSeed));
        }

        private class EncryptValueProvider : IValueProvider
        {
            private readonly IValueProvider inner;
            private readonly Crypto crypto;

            public EncryptValueProvider(IValueProvider inner, Crypto crypto)
            {
                this.inner = inner;
                this.crypto = crypto;
            }

            public object GetValue(object target)
            {
                string plain = inner.GetValue(target) as string;
                return string.IsNullOrEmpty(plain) ? plain : Convert.ToBase64String(crypto.EncryptString(plain));
            }

            public void SetValue(object target, object value)
            {
                string stored = value as string;
                string plain = stored;
                if (!string.IsNullOrEmpty(stored))
                {
                    try
                    {
                        plain = crypto.DecryptString(Convert.FromBase64String(stored));
                    }
                    catch (FormatException) { }
                    catch (CryptographicException) { }
                    catch (ArgumentException) { } // Mono: length not a whole number of blocks
                }
                inner.SetValue(target, plain);
            }
        }
    }

    /// <summary>
    /// Contract resolver for the settings exported to other applications: members without a
    /// setter are left out, and [JsonEncrypt] members are masked, never written in any readable
    /// or decryptable form.
    /// </summary>
    public class WebApiContractResolver : SettingsFileContractResolver
    {
        public const string MASK = "********";

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (!property.Writable)
            {
                property.Ignored = true;
            }
            return property;
        }

        protected override IValueProvider CreateEncryptValueProvider(IValueProvider valueProvider)
        {
            return new MaskValueProvider(valueProvider);
        }

        private class MaskValueProvider : IValueProvider
        {
            private readonly IValueProvider inner;

            public MaskValueProvider(IValueProvider inner)
            {
                this.inner = inner;
            }

            public object GetValue(object target)
            {
                return string.IsNullOrEmpty(inner.GetValue(target) as string) ? string.Empty : MASK;
            }

            /// <summary>
            /// A mask read back never replaces the real value.
            /// </summary>
            public void SetValue(object target, object value)
            {
            }
        }
    }
}
