/*
 * Declares the VNC settings group, whose XMLConfigAttr name "vncsettings" differs from the class
 * name. Its fields are bool switches except AutoAcceptTime, typed "int", and LogonPassword, a
 * string with IsEncoded set.
 */
namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("vncsettings", "VNC")]
    public class XMLValues_VNC
    {

        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("System");

        /// <summary>
        /// StartOnBoot, StartOnDemand and Disable are three separate bools whose descriptions each
        /// name one start option; nothing in this class stops more than one of them from being
        /// true.
        /// </summary>
        public XMLValueAttribute StartOnBoot = new XMLValueAttribute
        {
            Name = "onboot",
            Description = "Start option: on boot",
            Type = "bool"
        };

        public XMLValueAttribute StartOnDemand = new XMLValueAttribute
        {
            Name = "ondemand",
            Description = "Start option: on demand",
            Type = "bool"
        };

        public XMLValueAttribute Disable = new XMLValueAttribute
        {
            Name = "disable",
            Description = "Start option: disabled",
            Type = "bool"
        };

        public XMLValueAttribute NotifyShadowing = new XMLValueAttribute
        {
            Name = "notifyshadowing",
            Description = "Notify user when shadowing starts/stops",
            Type = "bool"
        };

        /// <summary>
        /// Its description ties it to the auto accept timeout checkbox, which EnableAutoAccept and
        /// AutoAcceptTime below configure.
        /// </summary>
        public XMLValueAttribute ShowAutoAcceptDialog = new XMLValueAttribute
        {
            Name = "showdialog",
            Description = "Auto Accept Timeout checkbox",
            Type = "bool"
        };

        public XMLValueAttribute EnableAutoAccept = new XMLValueAttribute
        {
            Name = "autoaccept",
            Description = "Enable auto accepting of the timeout dialog",
            Type = "bool"
        };

        /// <summary>
        /// Type "int" is the only type here other than bool and string; the description gives the
        /// unit as seconds, so 30 means thirty seconds.
        /// </summary>
        public XMLValueAttribute AutoAcceptTime = new XMLValueAttribute
        {
            Name = "autotimeout",
            Description = "Auto accept time in seconds",
            Type = "int"
        };

        public XMLValueAttribute EnableProtectedLogon = new XMLValueAttribute
        {
            Name = "protectedlogon",
            Description = "Enable password protected VNC login",
            Type = "bool"
        };

        /// <summary>
        /// Paired with EnableProtectedLogon, it keeps Type "string" and sets IsEncoded, the same
        /// flag the network share credentials use, not the IsBlured used by the security passwords.
        /// </summary>
        public XMLValueAttribute LogonPassword = new XMLValueAttribute
        {
            Name = "logonpassword",
            Description = "Protected logon password",

            EncryptionType = new XMLEncryptionType
            {
                IsEncoded = true
            }
        };
    }
}
