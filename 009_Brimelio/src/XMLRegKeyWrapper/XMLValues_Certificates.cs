/*
 * Describes the certificates group: a category field, a data-attributes block that turns on
 * indexed, nested values under the "CERT_" base name, and two ValueName-based descriptors for each
 * entry's file name and data.
 */
using static XMLRegKeyWrapper.CustomAttribList;

namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("certificates", "Certificates")]
    public class XMLValues_Certificates
    {
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("System");
        /// <summary>
        /// Among these groups only this one sets HasIndexedName, RemoveAllExistingValues,
        /// CreateValuesIfDoesntExist and a SaveFileName.
        /// </summary>
        public XMLDataAttributes DataAttributes = new XMLDataAttributes 
        { 
            CreateValuesIfDoesntExist = true, 
            HasNestedValues = true, 
            IndexBaseName = "CERT_", 
            RemoveAllExistingValues = true, 
            SaveFileName = "config.xml",
            HasIndexedName = true         
        };
        public XMLValueTypeAttribute FileName = new XMLValueTypeAttribute { ValueName = "filename", Description = "Base64 file name of the certificate stored on the system" };
        public XMLValueTypeAttribute Data = new XMLValueTypeAttribute { ValueName = "data", Description = "Base64 file name of the certificate stored on the system" };
    }
}
