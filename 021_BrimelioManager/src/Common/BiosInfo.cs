/*
 * BiosModel keeps a fixed table of known device models, and TryParse returns the first table entry
 * whose Matches accepts a model string. Matches accepts a string when it equals the entry's name,
 * ignoring case, or when the entry's regex matches it. BiosInfo describes one BIOS file.
 * ReadBiosInfo hashes the file, skips leading non-printable characters, and takes the version and
 * model from the first line that rxBiosInfo matches. IsCompatibleWith resolves the file's own
 * ModelString to a table entry and then tests the requested model against that entry.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public class BiosModel
    {
        public string Name { get; set; } = string.Empty;
        public string MatchExpression { get; set; } = string.Empty;

        protected Regex Expression { get; set; }

        public BiosModel(string name, string matchExpression)
        {
            Name = name;
            MatchExpression = matchExpression;
            // With a null or blank expression, Expression stays null, so the model can match only
            // by exact name; MODEL_6000Q is built this way and matches only "6000q".
            if (!string.IsNullOrWhiteSpace(MatchExpression))
            {
                Expression = new Regex(MatchExpression);
            }
        }

        public bool Matches(string modelString)
        {
            if (!string.IsNullOrWhiteSpace(modelString))
            {
                if (!string.IsNullOrWhiteSpace(Name)
                    && Name.Equals(modelString, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                // The regex is not anchored, so a match anywhere is enough: "AB4512" matches
                // MODEL_4500 through "4512".
                if (Expression != null
                    && Expression.Match(modelString).Success)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool TryParse(string modelString, out BiosModel model)
        {
            if (string.IsNullOrWhiteSpace(modelString))
            {
                model = null;
                return false;
            }

            // Entries are tried in the dictionary's enumeration order, and the first match wins.
            foreach (BiosModel m in Models.Values)
            {
                if (m.Matches(modelString))
                {
                    model = m;
                    return true;
                }
            }

            model = null;
            return false;
        }

        // An ordered list of all known supported models.
        // Order is important; the matching is greedy, and the first match will be returned.
        public static readonly BiosModel MODEL_4500 = new BiosModel("4500", "45[0-9]{2}[0-9a-zA-Z-]*");                // 4500 series
        public static readonly BiosModel MODEL_4600Q = new BiosModel("4600q", "46[0-9]{2}[0-9a-zA-Z-]*");                 // 4600Q series
        public static readonly BiosModel MODEL_5900Q = new BiosModel("5900q", "59[0-9]{2}[0-9a-zA-Z-]*");               // 5900Q series
        public static readonly BiosModel MODEL_6000Q = new BiosModel("6000q", null);
        public static readonly BiosModel MODEL_6000Q_1 = new BiosModel("6000q-1", "60[0-9]{2}[0-9a-zA-Z-]*");    // 6000Q series
        public static readonly BiosModel MODEL_6100 = new BiosModel("6100", "61[0-9]{2}[0-9a-zA-Z-]*");                 // 6100 series
        public static readonly BiosModel MODEL_7700Q = new BiosModel("7700q", "77[0-9]{2}[0-9a-zA-Z-]*");               // 7700Q series
        /// <summary>
        /// Static fields initialize in textual order, so the MODEL_ fields must stay above this
        /// dictionary or it would hold nulls. Add throws on a duplicate Name, which would fail type
        /// initialization.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<string, BiosModel> Models = new System.Collections.Generic.Dictionary<string, BiosModel>()
        {
            { MODEL_4500.Name, MODEL_4500 },
            { MODEL_4600Q.Name, MODEL_4600Q },
            { MODEL_5900Q.Name, MODEL_5900Q },
            { MODEL_6000Q.Name, MODEL_6000Q },
            { MODEL_6000Q_1.Name, MODEL_6000Q_1 },
            { MODEL_6100.Name, MODEL_6100 },
            { MODEL_7700Q.Name, MODEL_7700Q },
        };
    }


    [Serializable]
    public class BiosInfo
    {
        public string Name { get; set; } = string.Empty;
        public string FilePath { get; set; } = string.Empty;
        public string Md5Checksum { get; set; } = string.Empty;
        public string VersionString { get; set; } = string.Empty;
        public string ModelString { get; set; } = string.Empty;

        public BiosInfo()
        {
        }

        /// <summary>
        /// Only the name and full path are set; the checksum, version and model stay empty.
        /// </summary>
        public BiosInfo(FileInfo biosFileInfo)
        {
            if (biosFileInfo == null)
                throw new ArgumentNullException();

            Name = biosFileInfo.Name;
            FilePath = biosFileInfo.FullName;
        }

        public BiosInfo(string name, string deviceModel, string versionString, string md5Checksum)
        {
            Name = name;
            ModelString = deviceModel;
            VersionString = versionString;
            Md5Checksum = md5Checksum;
        }

        public bool IsCompatibleWith(string model)
        {
            // For example, a ModelString of "4512" resolves to MODEL_4500, so "4500" matches by
            // name and "4599X" by regex. The result is false when ModelString resolves to nothing
            // or the model is blank.
            return (BiosModel.TryParse(ModelString, out var m) ? m?.Matches(model) : false) ?? false;
        }

        static readonly Regex rxBiosInfo = new Regex(@".*[ \$](?<version>V:[0-9a-zA-Z]+[\.-][0-9a-zA-Z]+[\.-][0-9a-zA-Z]+[\.-][0-9a-zA-Z]+)\$(?<model>[0-9a-zA-Z-]+)\$.*", RegexOptions.Compiled);

        public static BiosInfo ReadBiosInfo(string filePath)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(filePath)
                    && File.Exists(filePath))
                {
                    BiosInfo info = new BiosInfo();
                    info.FilePath = filePath;
                    info.Name = Path.GetFileName(filePath);
                    info.Md5Checksum = MD5Helper.CalcMD5Checksum(filePath);
                    // The last argument lets a byte-order mark override UTF-8.
                    using (StreamReader reader = new StreamReader(filePath, System.Text.Encoding.UTF8, true))
                    {
                        // Find the first "printable" character which should not be more than a character or two away.
                        // The first few characters are null when viewed with BE codec, so might as well skip them
                        // and avoid incorrectly reporting the file as empty.
                        SkipNonPrintable(reader);
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Removes every character outside space through tilde, such as nulls
                            // between bytes, before matching.
                            line = Regex.Replace(line, @"[^ -~]", string.Empty);
                            Match lineMatchInfo = rxBiosInfo.Match(line);
                            if (lineMatchInfo.Success)
                            {
                                info.VersionString = lineMatchInfo.Groups["version"].Value;
                                info.ModelString = lineMatchInfo.Groups["model"].Value;
                                // Only the first matching line counts. If no line matches, null is
                                // returned even for an existing file.
                                return info;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // IO or checksum failures are logged and also yield null, so a caller cannot tell
                // a failure from a file with no match.
                Log.LogException(e, true);
            }

            return null;
        }

        private static void SkipNonPrintable(StreamReader reader)
        {
            int peek = -1;
            do
            {
                // Peek leaves a printable character unread for ReadLine. A non-printable one is
                // consumed by Read, and the loop ends at -1 when the stream runs out.
                peek = reader.Peek();
                // 0x20-0x7E is the printable range
                // Anything outside that range is NOT printable
                if (peek >= 32 && peek <= 126)
                {
                    // Found a printable character, stop advancing!
                    break;
                }

                // Read past nonprintable and check for EOF
                peek = reader.Read();
            } while (peek != -1);
        }

        public override string ToString()
        {
            // Null fields become empty, so the result always has four semicolon-separated parts.
            return (Name ?? string.Empty) + ";"
                + (ModelString ?? string.Empty) + ";"
                + (VersionString ?? string.Empty) + ";"
                + (Md5Checksum ?? string.Empty);
        }
    }
}
