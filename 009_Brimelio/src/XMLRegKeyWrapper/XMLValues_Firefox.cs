/*
 * Declares the settings for the "firefox" configuration as a category marker and eight
 * XMLValueAttribute fields: a home page, a connection name, five "bool" toggles and a password.
 */
using System;

namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("firefox", "Firefox")]
    public class XMLValues_Firefox
    {
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Application");
        /// <summary>
        /// HomePage uses the initializer form without parentheses, which calls the same
        /// parameterless constructor as the () form used by the other fields.
        /// </summary>
        public XMLValueAttribute HomePage = new XMLValueAttribute
        {
            Name = "home",
            Description=""
        };
        public XMLValueAttribute ConnName = new XMLValueAttribute()
        {
            Name = "connName",
            Description = ""
        };
        public XMLValueAttribute Clearcache = new XMLValueAttribute()
        {
            Name = "clearcache",
            Description = "",
            Type = "bool"
        };
        public XMLValueAttribute Kiosk = new XMLValueAttribute()
        {
            Name = "kiosk",
            Description = "",
            Type = "bool"
        };
        /// <summary>
        /// RequirePassword is the toggle and Passwd holds the value. Passwd is the only field in
        /// this class with an EncryptionType, and its key is "passwd", not "password" as in
        /// XMLValues_ClientVNC.
        /// </summary>
        public XMLValueAttribute RequirePassword = new XMLValueAttribute()
        {
            Name = "requirepassword",
            Description = "",
            Type = "bool"
        };
        public XMLValueAttribute Passwd = new XMLValueAttribute()
        {
            Name = "passwd",
            Description = "",
            EncryptionType = new XMLEncryptionType
            {
                IsEncoded = true
            }
        };
        public XMLValueAttribute PrivateBrowsing = new XMLValueAttribute()
        {
            Name = "privateBrowsing",
            Description = "",
            Type = "bool"
        };
        public XMLValueAttribute Autoreconnect = new XMLValueAttribute()
        {
            Name = "autoreconnect",
            Description = "",
            Type = "bool"
        };
    }
}
