/*
 * Extension helpers that compare XmlConfigPlatform values by their underlying integers: Min
 * returns the smaller one as the enum, MinInt returns it as an int, and AsInt exposes the raw
 * value.
 */
namespace Brimelio.Manager.Common
{
    using System;

    public static class XmlConfigPlatformExtensions
    {
        public static XmlConfigPlatform Min(this XmlConfigPlatform platform, XmlConfigPlatform compareValue)
        {
            return (XmlConfigPlatform)(Math.Min((int)platform, (int)compareValue));
        }

        public static int MinInt(this XmlConfigPlatform platform, XmlConfigPlatform compareValue)
        {
            return Math.Min((int)platform, (int)compareValue);
        }

        /// <summary>
        /// The cast back to the enum does not check that the smaller integer is a defined member.
        /// </summary>
        public static XmlConfigPlatform Min(this XmlConfigPlatform platform, int compareValue)
        {
            return (XmlConfigPlatform)(Math.Min((int)platform, compareValue));
        }

        public static int MinInt(this XmlConfigPlatform platform, int compareValue)
        {
            return Math.Min((int)platform, compareValue);
        }

        public static int AsInt(this XmlConfigPlatform platform)
        {
            return (int)platform;
        }
    }
}
