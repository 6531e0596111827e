/*
 * Declares the "openoffice" configuration with a category marker and two XMLValueAttribute fields,
 * keyed "connName" and "type", neither with a Type nor an EncryptionType.
 */
using System;

namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("openoffice", "OpenOffice")]
    public class XMLValues_OpenOffice
    {
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Application");
        public XMLValueAttribute ConnName = new XMLValueAttribute()
        {
            Name = "connName",
            Description = "Connection Name"
        };
        public XMLValueAttribute ConnType = new XMLValueAttribute()
        {
            Name = "type",
            Description = "Type of OpenOffice connection"
        };
    }
}
