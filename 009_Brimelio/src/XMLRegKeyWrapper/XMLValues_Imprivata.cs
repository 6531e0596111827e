/*
 * Declares the settings for the "imprivata" configuration: a category marker and sixteen
 * XMLValueAttribute fields whose keys all contain "imprivata". Every key here except
 * "imprivata_server" also appears among the Imprivata_ fields of XMLValues_Citrix, sometimes with
 * a different Description. Toggles are "bool"; the text prompts, the two reader counts,
 * "imprivata_server" and "imprivata_redirpcsc" set no Type. No field sets an EncryptionType or
 * ValuePassedAsBase64.
 */
using System;
using System.Threading;

namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("imprivata", "Imprivata")]
    public class XMLValues_Imprivata
    {
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Application");
        /// <summary>
        /// The field name differs from its key "use_imprivata"; the key matches
        /// XMLValues_Citrix.Imprivata_Use, not the field name.
        /// </summary>
        public XMLValueAttribute EnableImprivata = new XMLValueAttribute()
        {
            Name = "use_imprivata",
            Description = "",
            Type = "bool"
        };
        /// <summary>
        /// imprivata_server is the one key in this class with no counterpart in XMLValues_Citrix.
        /// </summary>
        public XMLValueAttribute imprivata_server = new XMLValueAttribute()
        {
            Name = "imprivata_server",
            Description = "Server Address"
        };
        public XMLValueAttribute reject_imprivata = new XMLValueAttribute()
        {
            Name = "reject_imprivata",
            Description = "Reject unverified certificate",
            Type = "bool"
        };
        public XMLValueAttribute imprivata_passwordtext = new XMLValueAttribute()
        {
            Name = "imprivata_passwordtext",
            Description = "Credentials Text"
        };
        public XMLValueAttribute imprivata_proxcardtext = new XMLValueAttribute()
        {
            Name = "imprivata_proxcardtext",
            Description = "Proximity Card Text"
        };
        public XMLValueAttribute imprivata_lockedtext = new XMLValueAttribute()
        {
            Name = "imprivata_lockedtext",
            Description = "Unlock Text"
        };
        public XMLValueAttribute imprivata_unlocktext = new XMLValueAttribute()
        {
            Name = "imprivata_unlocktext",
            Description = "Session Locked Text"
        };
        public XMLValueAttribute imprivata_passwordhelp = new XMLValueAttribute()
        {
            Name = "imprivata_passwordhelp",
            Description = "Password Help"
        };
        public XMLValueAttribute debug_imprivata = new XMLValueAttribute()
        {
            Name = "debug_imprivata",
            Description = "Generate debug logs",
            Type = "bool"
        };
        public XMLValueAttribute imprivata_scaspx = new XMLValueAttribute()
        {
            Name = "imprivata_scaspx",
            Description = "Use Smart Card as Proximity Card",
            Type = "bool"
        };
        public XMLValueAttribute imprivata_dol = new XMLValueAttribute()
        {
            Name = "imprivata_dol",
            Description = "Disconnect on lock",
            Type = "bool"
        };
        public XMLValueAttribute imprivata_lor = new XMLValueAttribute()
        {
            Name = "imprivata_lor",
            Description = "Lock on card remove",
            Type = "bool"
        };
        public XMLValueAttribute imprivata_vc = new XMLValueAttribute()
        {
            Name = "imprivata_vc",
            Description = "Virtual Channel",
            Type = "bool"
        };
        /// <summary>
        /// imprivata_tpbcount and imprivata_lpbcount keep the default Type rather than "int", as
        /// their XMLValues_Citrix counterparts do.
        /// </summary>
        public XMLValueAttribute imprivata_tpbcount = new XMLValueAttribute()
        {
            Name = "imprivata_tpbcount",
            Description = "RFIDeas Reader TPBC"
        };
        public XMLValueAttribute imprivata_lpbcount = new XMLValueAttribute()
        {
            Name = "imprivata_lpbcount",
            Description = "RFIDeas Reader LPBC"
        };
        public XMLValueAttribute imprivata_redirpcsc = new XMLValueAttribute()
        {
            Name = "imprivata_redirpcsc",
            Description = "Imprivata MFR75"
        };
    }
}
