/*
 * Declares the settings for the "clientvnc" configuration: a category marker plus six
 * XMLValueAttribute fields for the connection name, server address, display, password,
 * shared-connection flag and fullscreen flag. Only Password carries an EncryptionType with
 * IsEncoded set; the two flags are "bool" and the rest keep the default Type.
 */
using System;

namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("clientvnc", "VNC Viewer")]
    public class XMLValues_ClientVNC
    {

        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Application");
        public XMLValueAttribute ConnectionName = new XMLValueAttribute()
        {
            Name = "connName",
            Description = ""
        };
        /// <summary>
        /// The key "serverAddress" is camel-case, while XMLValues_Citrix uses "server" for its
        /// server address, so the two classes do not share this key.
        /// </summary>
        public XMLValueAttribute ServerAddress = new XMLValueAttribute()
        {
            Name = "serverAddress",
            Description = "Server address for the VNC server"
        };
        public XMLValueAttribute Display = new XMLValueAttribute()
        {
            Name = "display",
            Description = "Display"
        };
        public XMLValueAttribute Password = new XMLValueAttribute()
        {
            Name = "password",
            Description = "Password for the VNC server",
            EncryptionType = new XMLEncryptionType
            {
                IsEncoded = true
            }
        };
        public XMLValueAttribute SharedConnection = new XMLValueAttribute()
        {
            Name = "sharedConn",
            Description = "Enable shared connection for viewing only",
            Type = "bool"
        };
        public XMLValueAttribute Fullscreen = new XMLValueAttribute()
        {
            Name = "fullScreen",
            Description = "Enable fullscreen view",
            Type = "bool"
        };
    }
}
