/*
 * Reads a list of templates from the software.config_info.templates array of a JSON document.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Brimelio.Manager.Common
{
    public static class TemplateInfoJsonParser
    {
        /// <summary>
        /// The extended list is not used; this returns a new list, or null for empty text or when
        /// that array is absent.
        /// </summary>
        public static List<TemplateInfo> ParseFromJsonText(this List<TemplateInfo> templates, string jText)
        {
            if (!string.IsNullOrEmpty(jText) && JObject.Parse(jText)["software"]?["config_info"]?["templates"] is JArray J)
                return J?.Cast<JObject>()?.Select(o => new TemplateInfo(o))?.ToList();
            return null;
        }
    }
}
