/*
 * Defines three RDP experience levels, each carrying a readable label through its EnumDisplay
 * attribute.
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.ObderenRdpPlugin
{
   /// <summary>
   /// RDP Experience mode
   /// </summary>
   public enum RdpExperience
   {
      [EnumDisplay("Modem (56 Kbps)")]
      Modem,

      [EnumDisplay("Broadband")]
      Broadband,

      [EnumDisplay("LAN (10 Mbps or higher)")]
      LAN
   }
}
