/*
 * Lists six client states: online or offline, each as owned, not owned or secure client. No values
 * are explicit, so WsClientOnline is 0 and is the default.
 */
using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[System.Serializable]
	public enum ThinClientStatus
	{
		[EnumDisplay("Online - Secure Client")]
		WsClientOnline,
		[EnumDisplay("Online")]
		OnlineOwned,
		[EnumDisplay("Online - Not Owned")]
		OnlineNotOwned,
		[EnumDisplay("Offline - Secure Client")]
		WsClientOffline,
		[EnumDisplay("Offline")]
		OfflineOwned,
		[EnumDisplay("Offline - Not Owned")]
		OfflineNotOwned 
	};
}
