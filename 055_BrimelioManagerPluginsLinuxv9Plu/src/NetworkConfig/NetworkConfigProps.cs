/*
 * Declares three Serializable enums of network options (link speed and duplex, wired security and
 * wireless security), with each member carrying an EnumDisplay label for display.
 */
using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig
{
	[Serializable]
	public enum SpeedAndDuplex
	{
		/// <summary>
		/// Auto has an empty Description, while each other speed member's Description repeats its
		/// label.
		/// </summary>
		[EnumDisplay("Auto", Description="")] Auto, 
		[EnumDisplay("10 Mb Half", Description = "10 Mb Half")] Half_10, 
		[EnumDisplay("10 Mb Full", Description = "10 Mb Full")] Full_10, 
		[EnumDisplay("100 Mb Half", Description = "100 Mb Half")] Half_100, 
		[EnumDisplay("100 Mb Full", Description = "100 Mb Full")] Full_100, 
	}

    [Serializable]
    public enum WiredSecurity
    {
        [EnumDisplay("Open")] unsecured,
        [EnumDisplay("802.1x (TLS)")] wired_tls,
        [EnumDisplay("802.1x (PEAP/MSCHAPv2)")] wired_peap,
    }

	[Serializable]
	public enum WirelessSecurity
	{
		[EnumDisplay("Open")] unsecured,
		[EnumDisplay("WEP")] wep, 
		[EnumDisplay("WEP (Shared)")] wep_shared,   
		/// <summary>
		/// The Passphrase and Preshared Key forms of WPA and WPA2 are separate members, so each
		/// pair gives two distinct values.
		/// </summary>
		[EnumDisplay("WPA-PSK (Passphrase)")] wpa,
		[EnumDisplay("WPA-PSK (Preshared Key)")] wpa_key,
        [EnumDisplay("WPA2 Personal (Passphrase)")] wpa2,
        [EnumDisplay("WPA2 Personal (Preshared Key)")] wpa2_key,
		[EnumDisplay("WPA Enterprise 1/2 (TLS)")] eap_tls,
		[EnumDisplay("WPA Enterprise 1/2 (LEAP)")] eap_leap,
		[EnumDisplay("WPA Enterprise 1/2 (EAP-FAST)")] eap_fast, 
		[EnumDisplay("WPA Enterprise 1/2 (PEAP-GTC)")] peap_gtc,  
        [EnumDisplay("WPA Enterprise 1/2 (PEAP/MSCHAPv2)")] peap_mschapv2,    
	}
    
}
