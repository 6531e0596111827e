/*
 * Enumerates the thin-client operations, each carrying a readable label through EnumDisplay. Only
 * NONE has an explicit value, and the rest count up in declaration order. For example,
 * TAKE_OWNERSHIP is 1, APPLY_CFG_TEMPLATE is 23 and FLASH_CLIENT_BIOS is 41.
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	/// <summary>
	/// The type is serializable and its values are implicit, so the stored number is what
	/// identifies a member. Inserting or reordering entries shifts every later value and changes
	/// the meaning of numbers that were already saved. Appending at the end keeps existing numbers
	/// valid.
	/// </summary>
	[System.Serializable]
	public enum ThinClientOperationType
	{
		[EnumDisplay("None")]
		NONE = 0,
		[EnumDisplay("Take ownership")]
		TAKE_OWNERSHIP,
		[EnumDisplay("Prepare for recovery")]
		SET_FOR_RECOVERY,
		[EnumDisplay("Reseal Windows system")]
		RESEAL,
		[EnumDisplay("Reset to factory defaults")]
		FACTORY,
		[EnumDisplay("Log off current user")]
		LOGOFF_ACTIVE_USER,
		[EnumDisplay("Shut down")]
		SYSTEM_SHUTDOWN,
		[EnumDisplay("Cancel shutdown")]
		CANCEL_SHUTDOWN,
		[EnumDisplay("Retrieve client configuration")]
		PULL_CFG,
		[EnumDisplay("Send client configuration")]
		PUSH_CFG,
		[EnumDisplay("Set write filter state")]
		SET_EWF_STATE,
		[EnumDisplay("EWF commit changes")]
		COMMIT_EWF,
		[EnumDisplay("Start shadowing services")]
		START_SHADOWING,
		[EnumDisplay("Stop shadowing services")]
		STOP_SHADOWING,
		[EnumDisplay("Update firmware")]
		FW_UPGRADE,
		[EnumDisplay("Prepare firmware")]
		FW_INSTALL,
		[EnumDisplay("Install XTC Agent")]
		INSTALL_XTA,
		[EnumDisplay("Install latest XTC Agent")]
		INSTALL_LATEST_XTA,
		[EnumDisplay("Set local administrator password")]
		SET_ADMIN_PASSWORD,
		[EnumDisplay("Rename")]
		SET_COMPUTER_NAME,
		[EnumDisplay("Set AutoLogon options")]
		SET_AUTO_LOGON_INFO,
		[EnumDisplay("Set PXE relay state")]
		ENABLE_PXE_RELAY,
		[EnumDisplay("Generate configuration template")]
		GENERATE_CFG_TEMPLATE,
		[EnumDisplay("Apply configuration template")]
		APPLY_CFG_TEMPLATE,

		[EnumDisplay("Clone client configuration")]
		CLONE_CLIENT_CFG,
		[EnumDisplay("Sysprep Windows client")]
		SYSPREP,
		[EnumDisplay("Join client to domain")]
		JOIN_DOMAIN,
		[EnumDisplay("Rename client and join domain")]
		RENAME_AND_JOIN_DOMAIN,
		[EnumDisplay("Join client to workgroup")]
		JOIN_WORKGROUP,
		[EnumDisplay("Rename client in domain")]
		RENAME_IN_DOMAIN,
		[EnumDisplay("Unjoin client from domain")]
		UNJOIN_DOMAIN_OR_WORKGROUP,
		[EnumDisplay("Execute Windows client update")]
		EXECUTE_WIN_UPDATE,
		[EnumDisplay("Power On (WOL)")]
		WAKE_ON_LAN,
		[EnumDisplay("Set VNC prompting state")]
		ENABLE_VNC_PROMPT,
		/// <summary>
		/// QUEUED_APPLY_CFG_TEMPLATE (34) has the same EnumDisplay string as APPLY_CFG_TEMPLATE
		/// (23) and QUEUED_APPLY_CFG_TEMPLATE_DEFERRABLE (38), so that label alone does not tell
		/// the three apart.
		/// </summary>
		[EnumDisplay("Apply configuration template")]
		QUEUED_APPLY_CFG_TEMPLATE,
		[EnumDisplay("Apply group auto-config template")]
		APPLY_GROUP_AUTO_CFG_TEMPLATE,

		[EnumDisplay("Update firmware using peer (DFV)")]
		FW_UPGRADE_USE_PEER,

		[EnumDisplay("Deferrable firmware update")]
		FW_UPGRADE_DEFERRABLE,

		[EnumDisplay("Apply configuration template")]
		QUEUED_APPLY_CFG_TEMPLATE_DEFERRABLE,

		[EnumDisplay("Download log package")]
		DOWNLOAD_LOGS,

		[EnumDisplay("Display remote message")]
		DISPLAY_REMOTE_MESSAGE,

		[EnumDisplay("Flash client BIOS")]
		FLASH_CLIENT_BIOS
	};
}
