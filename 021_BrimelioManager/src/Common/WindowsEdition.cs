/*
 * Maps Windows EditionID strings to readable edition names through one case-insensitive
 * dictionary. The lookup is offered both as a static call and as a string extension method, and
 * both return an empty string for null, blank or unknown IDs.
 */
using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Common
{
    public static class WindowsEdition
    {
        /// <summary>
        /// Keys match ignoring case, so "professional" and "Professional" both give "Pro".
        /// </summary>
        public static readonly Dictionary<string, string> WindowsEditionID = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"Core", "Home"},
            {"CoreSingleLanguage", "Home Single Language"},
            {"CoreN", "Home N"},
            {"Professional", "Pro"},
            {"ProfessionalN", "Pro N"},
            {"ProfessionalWorkstation", "Pro for Workstations"},
            {"ProfessionalWorkstationN", "Pro for Workstations N"},
            {"Enterprise", "Enterprise"},
            {"EnterpriseN", "Enterprise N"},
            {"Education", "Education"},
            {"EducationN", "Education N"},
            {"ProfessionalEducation", "Pro Education"},
            {"ProfessionalEducationN", "Pro Education N"},
            {"IoTEnterprise", "IoT Enterprise"},
            {"IoTEnterpriseS", "IoT Enterprise LTSC (Long-Term Servicing Channel)"},
            {"EnterpriseS", "Enterprise LTSC (Long-Term Servicing Channel)"},
            {"EnterpriseSN", "Enterprise LTSC N"},
            {"Team", "Team"},
            {"Mobile", "Mobile"},
            {"MobileEnterprise", "Mobile Enterprise"},
            {"Cloud", "S Mode(applies to editions running in S Mode)"},
        };

        public static string GetWindowsEdition(string editionId)
        {
            // Blank input skips the lookup; Dictionary.TryGetValue would throw on a null key.
            if (!string.IsNullOrWhiteSpace(editionId))
            {
                if (WindowsEditionID.TryGetValue(editionId, out var edition))
                {
                    return edition;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same lookup as GetWindowsEdition in extension form. For example,
        /// "EnterpriseS".EditionName() gives the LTSC name and "Unknown".EditionName() gives "".
        /// </summary>
        public static string EditionName(this string editionId)
        {
            if (!string.IsNullOrWhiteSpace(editionId))
            {
                if (WindowsEditionID.TryGetValue(editionId, out var edition))
                {
                    return edition;
                }
            }
            return string.Empty;
        }
    }
}
