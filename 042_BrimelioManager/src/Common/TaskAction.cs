using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Brimelio.Manager.Remoting.AccessControl;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum TaskAction : int
    {
        /// <summary>
        /// EnumTag lists the platforms a task applies to as a comma-separated string; None applies
        /// to all and needs only GeneralAuthorization.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumTag("Unknown, Linux, WinCE, Windows")]
        [Privilege(Privilege.GeneralAuthorization)]
        None = 0,

        [Brimelio.Manager.Toolkit.EnumTag("Unknown, Linux, WinCE, Windows"),
         Brimelio.Manager.Toolkit.EnumDisplay("Power-on client", Description = "Power on client using Wake-On-LAN.")]
        [Privilege(Privilege.PowerOnClient)]
        Wake = 1,

        /// <summary>
        /// Start a new Windows session for the current user, and close the session of the user logoff.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumTag("Windows "),
         Brimelio.Manager.Toolkit.EnumDisplay("Logoff active user", Description = "Logoff the currently logged-on user from a Windows client.")]
        [Privilege(Privilege.LogOffUser)]
        Logoff = 2,

        /// <summary>
        /// Reboot and Shutdown require the same ShutdownClient privilege.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumTag("Linux, WinCE, Windows"),
         Brimelio.Manager.Toolkit.EnumDisplay("Reboot client", Description = " ")]
        [Privilege(Privilege.ShutdownClient)]
        Reboot = 3,

        [Brimelio.Manager.Toolkit.EnumTag("Linux, WinCE, Windows"),
         Brimelio.Manager.Toolkit.EnumDisplay("Shutdown client", Description = " ")]
        [Privilege(Privilege.ShutdownClient)]
        Shutdown = 4,

        [Brimelio.Manager.Toolkit.EnumTag("Windows"),
         Brimelio.Manager.Toolkit.EnumDisplay("Update XTC Agent on client", Description = "Update XTC Agent to latest version on Windows client.")]
        [Privilege(Privilege.UpdateAgentSoftware)]
        UpdateXtcAgent = 5,

        [Brimelio.Manager.Toolkit.EnumTag("Linux, WinCE"),
         Brimelio.Manager.Toolkit.EnumDisplay("Update device firmware", Description = "Update firmware on Linux or Windows CE device.")]
        [Privilege(Privilege.UpdateClientFirmware)]
        UpdateFirmware = 6,

        [Brimelio.Manager.Toolkit.EnumTag("Windows"),
         Brimelio.Manager.Toolkit.EnumDisplay("Deploy system image", Description = "Deploy system image using PXE recovery.")]
        [Privilege(Privilege.DeploySystemImage)]
        DeployImage = 7,

        /// <summary>
        /// Windows client task:  EXCECUTE. Execute an installer (e.g. MSI, EXE, bat) program, after 
        /// copying it to the client.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumTag("Windows"),
         Brimelio.Manager.Toolkit.EnumDisplay("Execute update", Description = "Execute system or application update on Windows client.")]
        [Privilege(Privilege.ExecuteUpdatePackage)]
        ExecuteUpdate = 8,

        /// <summary>
        /// Widely applicable Client Task (for Linux & Windows CE Thin Clients): Apply TemplateConfig (formerly IniConfig). Apply the linked template 
        /// or selected template configuration.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumTag("Linux, WinCE"),
         Brimelio.Manager.Toolkit.EnumDisplay("Apply template configuration", Description = "Apply a template configuration to Linux or Windows CE device.")]
        [Privilege(Privilege.ExecuteUpdatePackage)]
        ApplyTemplateConfig = 9,

        /// <summary>
        /// Widely applicable Client Task (Windows CE, WinXP, Linux):
        /// Reset this thin client to the factory provided shipping configuration.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumTag("Linux, WinCE"),
         Brimelio.Manager.Toolkit.EnumDisplay("Reset to factory default", Description = "Reset Linux or Windows CE device to factory default.")]
        [Privilege(Privilege.ResetToFactory)]
        FactoryDefault = 10,

        /// <summary>
        /// Displays a message on the remote client's Primary Client display screen. Available only on Linux.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumTag("Linux"),
         Brimelio.Manager.Toolkit.EnumDisplay("Display a message on client", Description = "Display a message on Linux thin client.")]
        [Privilege(Privilege.SendClientConfiguration)]
        DisplayRemoteMessage = 11,

        /// <summary>
        /// Flashes the client's BIOS to a specific version.
        /// </summary>
        [Brimelio.Manager.Toolkit.EnumTag("Linux"),
         Brimelio.Manager.Toolkit.EnumDisplay("Flash client BIOS", Description = "Excecute BIOS flash on remote Linux client(s).")]
        [Privilege(Privilege.FlashClientBios)]
        FlashClientBios = 12
    }
}
