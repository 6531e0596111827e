/*
 * Parses an INI-style update script into sections of typed key/value entries.
 * UpdateIniReader.ReadData reads line by line. A bracketed header line closes the current section
 * and opens a new UpdateIniSection. Each following line of the form name=<type>value becomes an
 * UpdateIniValue in that section, and every other line is skipped. Each value maps its name to an
 * IniValueType and, for Command entries, its number to an IniCommandType. Sections named CMD_n
 * expose n as CommandIndex, which the reader's integer indexer uses for lookup.
 */
namespace Brimelio.Manager.Server.TC
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using Brimelio.Manager.Toolkit;

    public class UpdateIniValue : UpdateIniEntry
    {
        /// <summary>
        /// Backs both Value and IntValue; starting empty means IntValue reads 0 until a value is
        /// parsed.
        /// </summary>
        private string strValue = string.Empty;
        /// <summary>
        /// A Command entry's integer is cast straight to this enum, so a number with no listed
        /// member, such as 5, still yields an IniCommandType value.
        /// </summary>
        public enum IniCommandType : int
        {
            None = 0,
            RetrieveFile = 1,

            SendFile = 10,
            SendFirmware = 11,
            Reboot = 12
        }

        /// <summary>
        /// Matched against the text inside the angle brackets; only INT gives an int DataType,
        /// while STRING and STRARRAY both give string.
        /// </summary>
        private enum IniDataType : int
        {
            INT = 0,
            STRING = 1,
            STRARRAY = 2
        }

        /// <summary>
        /// The constructor parses each entry's key name into this enum; names that fail to parse
        /// become Unknown.
        /// </summary>
        public enum IniValueType : int
        {
            [EnumDisplay("Unknown", Description = "")]
            Unknown = 0,

            [EnumDisplay("Command", Description = "Command")]
            Command,

            [EnumDisplay("Filename", Description = "Param")]
            Param,

            [EnumDisplay("Directory", Description = "Param1")]
            Param1,

            [EnumDisplay("Message", Description = "Message")]
            Message,

            [EnumDisplay("VersionCheck", Description = "TerminalVersionCheck")]
            VersionCheck,

            [EnumDisplay("Version", Description = "TerminalVersion")]
            Version,

            [EnumDisplay("Sleep After", Description = "SleepAfterSec")]
            SleepAfter,
        }

        private IniValueType type;
        public IniValueType ValueType
        {
            get { return type; }
            set { type = value; }
        }

        private Type dataType;
        public Type DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        private IniCommandType commandType;
        public IniCommandType CommandType
        {
            get { return commandType; }
            set { commandType = value; }
        }

        public string Value
        {
            get { return strValue; }
            set { strValue = value; }
        }

        /// <summary>
        /// Any unparsable text reads as 0. For example, "abc" and "0" both return 0.
        /// </summary>
        public int IntValue
        {
            get
            {
                int value = 0;
                if (int.TryParse(strValue, out value))
                {
                    return value;
                }

                return 0;
            }
            set
            {
                strValue = (value != 0 ? value.ToString() : "0");
            }
        }

        /// <summary>
        /// For example, "Command=&lt;INT&gt;10" yields name Command, dataType INT and value 10.
        /// There can be no spaces around '=', and the value needs at least one character, so
        /// "Param=&lt;STRING&gt;" does not match.
        /// </summary>
        private static readonly Regex rxValue =
            new Regex(@"^(?'name'\w+)\=\<(?'dataType'\w+)\>(?'value'.+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public UpdateIniValue(string text)
            : base()
        {
            // Any exception is swallowed, leaving the entry with whatever fields were set before
            // it.
            try
            {
                if (!text.IsEmpty())
                {
                    Match match = rxValue.Match(text);
                    if (match.Success)
                    {
                        name = match.Groups["name"].Value;
                        if (!EnumHelper.TryParse<IniValueType>(name, out type, false))
                        {
                            type = IniValueType.Unknown;
                        }

                        // If the tag does not parse, dataType stays null rather than defaulting to
                        // string.
                        IniDataType dt = IniDataType.STRING;
                        if (EnumHelper.TryParse<IniDataType>(match.Groups["dataType"].Value, out dt, false))
                        {
                            if (dt == IniDataType.INT)
                            {
                                dataType = typeof(int);
                            }
                            else
                            {
                                dataType = typeof(string);
                            }
                        }

                        strValue = match.Groups["value"].Value;
                        if (type == IniValueType.Command)
                        {
                            // Example: "Command=<INT>11" gives IntValue 11, which casts to
                            // SendFirmware.
                            commandType = (IniCommandType)IntValue;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The reader calls this before constructing, so lines that fail here never reach the
        /// constructor.
        /// </summary>
        public static bool IsMatch(string input)
        {
            return rxValue.IsMatch(input);
        }
    }

    public class UpdateIniSection : UpdateIniEntry
    {
        /// <summary>
        /// Case-insensitive, so both "CMD_3" and "cmd_3" count as command sections.
        /// </summary>
        public bool IsCommand
        {
            get { return rxCmd.IsMatch(text); }
        }

        /// <summary>
        /// "CMD_3" gives 3. Non-command sections, and digit runs too large for int, give 0, so a
        /// lookup of index 0 can return a non-command section.
        /// </summary>
        public int CommandIndex
        {
            get
            {
                Match match = rxCmd.Match(text);
                if (match.Success)
                {
                    int value = 0;
                    if (int.TryParse(match.Groups["index"].Value, out value))
                    {
                        return value;
                    }
                }

                return 0;
            }
        }

        private static readonly Regex rxHeader =
            new Regex(@"^\[(?'name'\w+)\]$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly Regex rxCmd =
            new Regex(@"^(?'cmd'CMD)_(?'index'\d+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private string text = string.Empty;
        private List<UpdateIniValue> values = new List<UpdateIniValue>();
        public List<UpdateIniValue> Values
        {
            get { return values; }
            set { values = value; }
        }

        /// <summary>
        /// These three return the first entry of the given type, or null when there is none.
        /// </summary>
        public UpdateIniValue Command
        {
            get { return values.Find(x => x.ValueType == UpdateIniValue.IniValueType.Command); }
        }

        public UpdateIniValue Param
        {
            get { return values.Find(x => x.ValueType == UpdateIniValue.IniValueType.Param); }
        }

        public UpdateIniValue Param1
        {
            get { return values.Find(x => x.ValueType == UpdateIniValue.IniValueType.Param1); }
        }

        /// <summary>
        /// The setter only replaces an existing entry with a matching name; an unknown key is
        /// ignored, never appended.
        /// </summary>
        public UpdateIniValue this[string key]
        {
            get { return values.Find(x => x.Name.EqualsIgnoreCase(key)); }
            set
            {
                int index = values.FindIndex(x => x.Name.EqualsIgnoreCase(key));
                if (index >= 0)
                {
                    values[index] = value;
                }
            }
        }

        /// <summary>
        /// For "[CMD_1]" both text and name become "CMD_1"; a non-header input stays in text as
        /// given and leaves name unset here.
        /// </summary>
        public UpdateIniSection(string text) : base()
        {
            this.text = text;
            Match match = rxHeader.Match(text ?? string.Empty);
            if (match.Success)
            {
                this.text = name = match.Groups["name"].Value;
            }
        }

        public static bool IsMatch(string input)
        {
            return rxHeader.IsMatch(input);
        }
    }

    public class UpdateIniReader
    {
        private List<UpdateIniSection> sections = new List<UpdateIniSection>();
        public List<UpdateIniSection> Sections
        {
            get { return sections; }
            set { sections = value; }
        }

        /// <summary>
        /// Returns the first section whose CommandIndex equals index, or null.
        /// </summary>
        public UpdateIniSection this[int index]
        {
            get { return sections.Find(x => x.CommandIndex == index); }
        }

        public UpdateIniSection this[string name]
        {
            get { return sections.Find(x => x.Name.EqualsIgnoreCase(name)); }
        }

        public UpdateIniReader()
        {
        }

        /// <summary>
        /// Lines before the first header are dropped, because no section exists yet to receive
        /// them.
        /// </summary>
        private static UpdateIniReader ReadData(TextReader textReader)
        {
            UpdateIniReader ini = new UpdateIniReader();
            UpdateIniSection currentSection = null;
            string line = null;
            // A null reader skips the loop and gives an empty result.
            while (textReader != null)
            {
                line = textReader.ReadLine();
                // End of input must flush the pending section; without this the last section would
                // be lost.
                if (line == null)
                {
                    if (currentSection != null)
                    {
                        ini.Sections.Add(currentSection);
                    }

                    break;
                }

                if (UpdateIniSection.IsMatch(line))
                {
                    if (currentSection != null)
                    {
                        ini.Sections.Add(currentSection);
                    }

                    currentSection = new UpdateIniSection(line);
                }
                else if (currentSection != null && UpdateIniValue.IsMatch(line))
                {
                    // Value lines that do not match the pattern are skipped silently.
                    currentSection.Values.Add(new UpdateIniValue(line));
                }
            }

            return ini;
        }

        /// <summary>
        /// Errors from opening the file propagate to the caller; the reader and stream are disposed
        /// after parsing.
        /// </summary>
        public static UpdateIniReader ReadFile(string filepath)
        {
            using (FileStream stream = File.OpenRead(filepath))
            {
                using (TextReader textReader = new StreamReader(stream))
                {
                    return ReadData(textReader);
                }
            }
        }

        /// <summary>
        /// A null text throws from the StringReader constructor before any parsing.
        /// </summary>
        public static UpdateIniReader ReadText(string text)
        {
            using (TextReader textReader = new StringReader(text))
            {
                return ReadData(textReader);
            }
        }
    }
}
