/*
 * Turns semicolon-separated platform tokens into lists of XmlConfigPlatform values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console.Web.XML
{

    public static class PlatformSupport
    {

        /// <summary>
        /// Returns every XmlConfigPlatform value in the order Enum.GetValues yields them.
        /// </summary>
        public static List<XmlConfigPlatform> GetAllPlatforms()
        {
            List<XmlConfigPlatform> targets = new List<XmlConfigPlatform>();
            targets = Enum.GetValues(typeof(XmlConfigPlatform)).Cast<XmlConfigPlatform>().ToList();
            return targets;
        }

        /// <summary>
        /// Lowercases the input and reads tokens in order without trimming, so " pkos" matches
        /// nothing; unknown tokens are skipped. "none" stops parsing, and "all" appends every
        /// platform and stops, keeping the tokens already read: "pkos;none;rpos" gives [PKOS], and
        /// "pkos;all" lists PKOS twice. Null input throws NullReferenceException.
        /// </summary>
        public static List<XmlConfigPlatform> ParseSupportedPlatforms(string platforms)
        {
            var targets = new List<XmlConfigPlatform>();
            string[] targetOps = platforms.ToLower().Split(';');
            if (targetOps.Length > 0)
            {
                foreach (string t in targetOps)
                {
                    if (t == "none")
                    {
                        break;
                    }
                    else if (t == "all")
                    {
                        targets.AddRange(GetAllPlatforms());
                        break;
                    }
                    else if (t == "nos_v")
                    {
                        targets.Add(XmlConfigPlatform.NOS_V);
                    }
                    else if (t == "nos_c")
                    {
                        targets.Add(XmlConfigPlatform.NOS_C);
                    }
                    else if (t == "nos_m")
                    {
                        targets.Add(XmlConfigPlatform.NOS_M);
                    }
                    else if (t == "rpos")
                    {
                        targets.Add(XmlConfigPlatform.RPOS);
                    }
                    else if (t == "pkos")
                    {
                        targets.Add(XmlConfigPlatform.PKOS);
                    }
                }//for each
            }//if targets.length
            return targets;
        }

    }

}
