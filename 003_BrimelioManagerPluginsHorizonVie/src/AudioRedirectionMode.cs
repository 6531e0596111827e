/*
 * Enumerates audio handling choices with display labels and an attached type converter.
 */
using System;
using System.ComponentModel;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
    [Serializable]
    [TypeConverter(typeof(AudioRedirectionModeConverter))]
    public enum AudioRedirectionMode
    {
        /// <summary>
        /// Implicit value 0, so default(AudioRedirectionMode) or an unset field means redirect to
        /// client.
        /// </summary>
        [EnumDisplay("Redirect to client")]
        RedirectToClient,
        [EnumDisplay("Play in VM (needed for VoIP USB Support)")]
        PlayInVm,
        [EnumDisplay("Disable audio")]
        DisableAudio
    }
}
