/*
 * Enumerates color depths, each value equal to its bit count, with display labels and an attached
 * type converter.
 */
using System;
using System.ComponentModel;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
    [Serializable]
    [TypeConverter(typeof(ColorDepthConverter))]
    public enum ColorDepth
    {
        /// <summary>
        /// Casting gives the bit count directly, e.g. (int)ColorDepth.SixteenBit is 16; no member
        /// is 0, so default(ColorDepth) matches none.
        /// </summary>
        [EnumDisplay("8 bit")]
        EightBit = 8,
        [EnumDisplay("15 bit")]
        FifteenBit = 15,
        [EnumDisplay("16 bit")]
        SixteenBit = 16,
        [EnumDisplay("24 bit")]
        TwentyFourBit = 24,
        [EnumDisplay("32 bit")]
        ThirtyTwoBit = 32,
    }
}
