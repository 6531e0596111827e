/*
 * Defines the option sets for connection settings as Serializable enums, with most members tagged
 * by an EnumDisplay label text.
 */
using System;
using System.Windows.Forms;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.ObderenQuestPlugin
{
    /// <summary>
    /// The values 80 and 443 match the well-known default ports for HTTP and HTTPS, so casting a
    /// member to int yields its port.
    /// </summary>
    [Serializable]
    public enum Protocol
    {
        [EnumDisplay("HTTP")]
        http = 80,
        [EnumDisplay("HTTPS")]
        https = 443
    };

    /// <summary>
    /// No explicit values are given, so modem is 0, broadband 1 and lan 2.
    /// </summary>
    [Serializable]
    public enum Experience
    {
        [EnumDisplay("Modem (56 Kbps)")]
        modem,
        [EnumDisplay("Broadband (128 Kbps - 1.5 Mbps)")]
        broadband,
        [EnumDisplay("LAN (10 Mbps or higher)")]
        lan,
    }

    /// <summary>
    /// Each member's value equals its bits per pixel, e.g. (int)ColorDepth.SixteenBit is 16.
    /// </summary>
    [Serializable]
    public enum ColorDepth
    {
        [EnumDisplay("256 Colors (8 bit)")]
        EightBit = 8,
        [EnumDisplay("High Color (15 bit)")]
        FifteenBit = 15,
        [EnumDisplay("High Color (16 bit)")]
        SixteenBit = 16,
        [EnumDisplay("True Color (24 bit)")]
        TwentyFourBit = 24,
        [EnumDisplay("True Color (32 bit)")]
        ThirtyTwoBit = 32
    }

    [Serializable]
    public enum AudioRedirection
    {
        [EnumDisplay("Bring to local computer")]
        local,
        [EnumDisplay("Do not play")]
        off,
        [EnumDisplay("Leave at remote computer")]
        remote
    };

    /// <summary>
    /// Unlike the other enums here, these members carry no EnumDisplay label.
    /// </summary>
    [Serializable]
    public enum UpAudioMode
    {
        wave,
        speex
    }

    [Serializable]
    public enum DownAudioMode
    {
        [EnumDisplay("Don't Play")]
        donotplay,
        [EnumDisplay("Local")]
        local,
        [EnumDisplay("Remote")]
        remote
    }

    /// <summary>
    /// Implicit values run from radio at 0 to custom at 4.
    /// </summary>
    [Serializable]
    public enum DownAudioQuality
    {
        [EnumDisplay("Radio")]
        radio,
        [EnumDisplay("Telephony")]
        telephony,
        [EnumDisplay("TP")]
        tp,
        [EnumDisplay("CD")]
        cd,
        [EnumDisplay("Custom")]
        custom
    };
}
