/*
 * Enumerates certificate check levels with display labels and an attached type converter.
 */
using System;
using System.ComponentModel;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
    [Serializable]
    [TypeConverter(typeof(CertCheckModeConverter))]
    public enum CertCheckMode
    {
        [EnumDisplay("No Security")]
        NoSecurity,
        [EnumDisplay("Warn But Allow")]
        WarnButAllow,
        [EnumDisplay("Full Security")]
        FullSecurity
    }
}
