/*
 * Declares the network share settings group as public fields: a "System" category, data-handling
 * flags and one XMLValueAttribute per setting. Fields given no Type keep the default "string", and
 * only the two credentials set an encoding flag.
 */
namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("networkshare", "Network Share")]
    public class XMLValues_NetworkShare
    {

        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("System");

        /// <summary>
        /// The object initializer runs after the XMLDataAttributes constructor, so only these six
        /// flags change from their defaults and SaveFileName stays "config.xml".
        /// </summary>
        public XMLDataAttributes DataAttributes = new XMLDataAttributes
        {
            CreateValuesIfDoesntExist = true,
            GetValuesAsObjectArray = true,
            HasNestedValues = true,
            HasIndexedName = true, 
            IndexBaseName = "sharedfolder",
            RemoveAllExistingValues = true
        };

        public XMLValueAttribute network_file_sys_type = new XMLValueAttribute
        {
            Name = "network_file_sys_type"
        };

        /// <summary>
        /// Type "bool" overrides the constructor's "string"; show_on_desktop below does the same.
        /// </summary>
        public XMLValueAttribute enable = new XMLValueAttribute
        {
            Name = "enable",
            Type = "bool"
        };

        public XMLValueAttribute show_on_desktop = new XMLValueAttribute
        {
            Name = "show_on_desktop",
            Type = "bool"
        };

        public XMLValueAttribute description = new XMLValueAttribute
        {
            Name = "description"
        };

        public XMLValueAttribute hostname_ip = new XMLValueAttribute
        {
            Name = "hostname_ip"
        };

        public XMLValueAttribute share_name = new XMLValueAttribute
        {
            Name = "share_name"
        };

        public XMLValueAttribute domain_name = new XMLValueAttribute
        {
            Name = "domain_name"
        };

        /// <summary>
        /// The nested initializer replaces the default EncryptionType with a fresh one whose
        /// constructor clears every flag, then sets only IsEncoded; password below does the same.
        /// </summary>
        public XMLValueAttribute username = new XMLValueAttribute
        {
            Name = "username",

            EncryptionType = new XMLEncryptionType
            {
                IsEncoded = true
            }
        };

        public XMLValueAttribute password = new XMLValueAttribute
        {
            Name = "password",

            EncryptionType = new XMLEncryptionType
            {
                IsEncoded = true
            }
        };
    }
}
