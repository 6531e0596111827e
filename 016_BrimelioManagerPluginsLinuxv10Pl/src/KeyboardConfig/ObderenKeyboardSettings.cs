/*
 * Reads the keyboard model, layout and variant names from an embedded text resource once, when the
 * settings type is first used, and keeps them in two static dictionaries. It then maps the names
 * stored in a configuration's keyboard key to and from those entries. The model and layout classes
 * compare by value, case-insensitively. The settings class loads, saves, deletes and copies the
 * key through RemotingClient handles, falling back to the defaults "pc105" and "us" for missing or
 * unknown names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.KeyboardConfig
{
    /// <summary>
    /// One keyboard model entry: Name is the lookup and storage key, and DisplayName is what the
    /// form shows.
    /// </summary>
    public class ObderenKeyboardModel : ICloneable, IEquatable<ObderenKeyboardModel>
    {
        /// <summary>
        /// Name is the first run of word characters and the display name is the rest, starting at a
        /// word character; for example "  abc1  Some Board" gives Name "abc1" and DisplayName "Some
        /// Board".
        /// </summary>
        private static Regex rxModelEntry = new Regex(@"^\s*(?<name>\w+)\s*(?<display_name>\w+.*)$", RegexOptions.Compiled);

        private string _name = "";
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        private string _displayName = "";
        public string DisplayName
        {
            get
            {
                return _displayName;
            }

            set
            {
                _displayName = value;
            }
        }
        public ObderenKeyboardModel()
        {
        }

        public ObderenKeyboardModel(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        /// <summary>
        /// Returns null for lines that do not match, such as blank lines, so the parser can skip
        /// them; a null text throws at Trim.
        /// </summary>
        public static ObderenKeyboardModel Parse(string text)
        {
            Match match = rxModelEntry.Match(text.Trim());
            if (match.Success)
            {
                return new ObderenKeyboardModel(match.Groups["name"].Value, match.Groups["display_name"].Value);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// MemberwiseClone is shallow, but both fields are strings, so the copy is independent for
        /// any later property assignment.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }

            ObderenKeyboardModel other = obj as ObderenKeyboardModel;
            if ((Object)other == null)
            {
                return false;
            }

            return Equals(other);
        }

        /// <summary>
        /// Both Name and DisplayName must match under EqualsIgnoreCase; a null argument yields
        /// false.
        /// </summary>
        public bool Equals(ObderenKeyboardModel other)
        {
            if (other == null)
            {
                return false;
            }

            return (this.Name.EqualsIgnoreCase(other.Name)
                && this.DisplayName.EqualsIgnoreCase(other.DisplayName));
        }

        /// <summary>
        /// The casts to Object compare references, so the null checks do not call this operator
        /// again and recurse; two nulls are equal, one null is not.
        /// </summary>
        public static bool operator == (ObderenKeyboardModel a, ObderenKeyboardModel b)
        {
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (((Object)a == null) || ((Object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator != (ObderenKeyboardModel a, ObderenKeyboardModel b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The returned Name is the text Save writes to the registry.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A top-level layout or, when ParentName is set, a variant stored in its parent's Variants
    /// dictionary; the form's tree shows both.
    /// </summary>
    public class ObderenKeyboardLayout : ICloneable, IEquatable<ObderenKeyboardLayout>
    {
        /// <summary>
        /// Layout names may contain any non-space characters; a variant line needs a word-only
        /// parent name followed by a colon, so "  alt  xx: Xx alt" gives name "alt", parent "xx"
        /// and display "Xx alt".
        /// </summary>
        private static Regex rxLayoutEntry = new Regex(@"^\s*(?<name>[^\s]+)\s*(?<display_name>\w+.*)$", RegexOptions.Compiled);
        private static Regex rxVariantEntry = new Regex(@"^\s*(?<name>[^\s]+)\s*(?<parent_name>\w+):\s*(?<display_name>\w+.*)$", RegexOptions.Compiled);

        private string _parent = "";
        public string ParentName
        {
            get
            {
                return _parent;
            }

            set
            {
                _parent = value;
            }
        }

        private string _name = "";
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        private string _displayName = "";
        public string DisplayName
        {
            get
            {
                return _displayName;
            }

            set
            {
                _displayName = value;
            }
        }

        /// <summary>
        /// Keyed by each variant's full "parent:variant" name, which is the same key
        /// GetKeyboardLayout uses.
        /// </summary>
        private Dictionary<string, ObderenKeyboardLayout> _variants = new Dictionary<string, ObderenKeyboardLayout>();
        public Dictionary<string, ObderenKeyboardLayout> Variants
        {
            get
            {
                return _variants;
            }

            set
            {
                _variants = value;
            }
        }

        public ObderenKeyboardLayout()
        {
        }

        public ObderenKeyboardLayout(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public ObderenKeyboardLayout(string parentName, string name, string displayName)
            : this(name, displayName)
        {
            ParentName = parentName;
        }

        /// <summary>
        /// For a variant, Name is built as "parent:name", so the example "  alt  xx: Xx alt"
        /// becomes a layout with ParentName "xx" and Name "xx:alt". A line that does not match its
        /// expected pattern returns null.
        /// </summary>
        public static ObderenKeyboardLayout Parse(string text, bool bVariant)
        {
            Match match = null;
            if (false == bVariant)
            {
                    if ((match = rxLayoutEntry.Match(text.Trim())).Success)
                    {
                        return new ObderenKeyboardLayout(match.Groups["name"].Value,
                                                     match.Groups["display_name"].Value);
                    }
            }
            else
            {
                if ((match = rxVariantEntry.Match(text.Trim())).Success)
                {
                    return new ObderenKeyboardLayout(match.Groups["parent_name"].Value,
                                                 String.Format("{0}:{1}", 
                                                 match.Groups["parent_name"].Value,
                                                 match.Groups["name"].Value),
                                                 match.Groups["display_name"].Value);
                }
            }

            return null;
        }

        /// <summary>
        /// The shallow copy shares the same Variants dictionary object with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }

            ObderenKeyboardLayout other = obj as ObderenKeyboardLayout;
            if ((Object)other == null)
            {
                return false;
            }

            return Equals(other);
        }

        /// <summary>
        /// ParentName also takes part, so a variant never equals a top-level layout that has the
        /// same name and display text.
        /// </summary>
        public bool Equals(ObderenKeyboardLayout other)
        {
            if (other == null)
            {
                return false;
            }

            return (this.Name.EqualsIgnoreCase(other.Name)
                && this.DisplayName.EqualsIgnoreCase(other.DisplayName)
                && this.ParentName.EqualsIgnoreCase(other.ParentName));
        }

        public static bool operator == (ObderenKeyboardLayout a, ObderenKeyboardLayout b)
        {
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (((Object)a == null) || ((Object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator != (ObderenKeyboardLayout a, ObderenKeyboardLayout b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Name is the dictionary key in ParseLayoutFile and the value Save writes, so a variant is
        /// stored as "parent:variant".
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    public class ObderenKeyboardSettings : ICloneable, IEquatable<ObderenKeyboardSettings>
    {
        /// <summary>
        /// Opened under each configuration's root by OpenRegKey.
        /// </summary>
        public const string REG_KEY = @"registry.ini\hardware\input\keyboard.cfg";

        /// <summary>
        /// These value names also serve as the section names the resource parser looks for.
        /// </summary>
        public const string MODEL_VALUE_NAME = "model";
        public const string LAYOUT_VALUE_NAME = "layout";

        public const string VARIANT_SECTION = "variant";
        public const string OPTION_SECTION = "option";

        public const string DEFAULT_MODEL = "pc105";
        public const string DEFAULT_LAYOUT = "us";

        /// <summary>
        /// A section header is "!" followed by a single word, for example "! model", and it must
        /// reach the end of the line.
        /// </summary>
        private static Regex rxSectionStart = new Regex(@"^!\s*(?<name>\w+)$", RegexOptions.Compiled);

        /// <summary>
        /// Both lists are filled once by the static constructor, and the form, the lookup methods
        /// and the field initializers all read them.
        /// </summary>
        public static Dictionary<string, ObderenKeyboardModel> ModelList = null;
        public static Dictionary<string, ObderenKeyboardLayout> LayoutList = null;

        /// <summary>
        /// These field initializers index the static lists, so the static constructor must have
        /// parsed "pc105" and "us" into them. If either is missing, creating any
        /// ObderenKeyboardSettings throws KeyNotFoundException.
        /// </summary>
        private ObderenKeyboardModel _model = ObderenKeyboardSettings.ModelList[DEFAULT_MODEL];
        public ObderenKeyboardModel Model
        {
            get
            {
                return _model;
            }

            set
            {
                _model = value;
            }
        }

        private ObderenKeyboardLayout _layout = ObderenKeyboardSettings.LayoutList[DEFAULT_LAYOUT];
        public ObderenKeyboardLayout Layout
        {
            get
            {
                return _layout;
            }

            set
            {
                _layout = value;
            }
        }
        #region Constructors
        public ObderenKeyboardSettings()
        {

        }

        /// <summary>
        /// This runs before the first instance is created or a static member is used, so the lists
        /// exist, and hold whatever was parsed, before the field initializers index them.
        /// </summary>
        static ObderenKeyboardSettings()
        {
            ModelList = new Dictionary<string, ObderenKeyboardModel>();
            LayoutList = new Dictionary<string, ObderenKeyboardLayout>();

            ParseLayoutFile();
        }
        #endregion

        /// <summary>
        /// Sections are processed in file order, so variant entries are kept only if their parent
        /// layout was read earlier. Any exception is logged and leaves the lists with whatever had
        /// been added up to that point.
        /// </summary>
        private static void ParseLayoutFile()
        {
            StringReader stringReader = new StringReader(Properties.Resources.keyboard);
            
            Match match = null;
            string strLine = "";
            string strCurrentSection = "";

            ObderenKeyboardModel model = null;
            ObderenKeyboardLayout layout = null;

            try
            {
                while (null != (strLine = stringReader.ReadLine()))
                {
                    // Every line is tested as a header first; a matching line only switches the
                    // section and is never parsed as an entry.
                    match = rxSectionStart.Match(strLine);
                    if (match.Success)
                    {
                        strCurrentSection = match.Groups["name"].Value;
                        // Reading stops at the first "option" section, so anything after it is
                        // ignored.
                        if (strCurrentSection.Equals(OPTION_SECTION))
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Lines before the first header leave strCurrentSection empty, which
                        // matches none of these branches, so they are skipped.
                        if (strCurrentSection.Equals(MODEL_VALUE_NAME))
                        {
                            if (null != (model = ObderenKeyboardModel.Parse(strLine)))
                            {
                                // A later entry with the same name replaces the earlier one.
                                ModelList[model.Name] = model;
                            }
                        }
                        else if (strCurrentSection.Equals(LAYOUT_VALUE_NAME))
                        {
                            if (null != (layout = ObderenKeyboardLayout.Parse(strLine, false)))
                            {
                                LayoutList[layout.ToString()] = layout;
                            }
                        }
                        else if (strCurrentSection.Equals(VARIANT_SECTION))
                        {
                            // A variant whose parent layout is not in LayoutList is dropped.
                            if (null != (layout = ObderenKeyboardLayout.Parse(strLine, true))
                                && LayoutList.ContainsKey(layout.ParentName))
                            {
                                LayoutList[layout.ParentName].Variants[layout.ToString()] = layout;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Returns the key handle, or -1 when the root cannot be opened. The create flag is passed
        /// to both calls, and callers treat only a positive handle as success.
        /// </summary>
        public static int OpenRegKey(int uid, bool create = false)
        {
            int hRoot = -1;
            RemotingClient client = RemotingClient.Instance;
            if ((hRoot = client.Reg_OpenRoot(uid, create)) > 0)
            {
                return client.Reg_OpenKey(hRoot, REG_KEY, create);
            }

            return -1;
        }

        /// <summary>
        /// The lookup is an exact match on the default string comparer, so a name whose case
        /// differs from the list falls back to "pc105", as does a null or blank name.
        /// </summary>
        public static ObderenKeyboardModel GetKeyboardModel(string modelName)
        {
            if (!String.IsNullOrWhiteSpace(modelName) && ModelList.ContainsKey(modelName))
            {
                return ModelList[modelName];
            }

            return ModelList[DEFAULT_MODEL];
        }

        /// <summary>
        /// For "xx:alt" the split gives ["xx","alt"], so the variant is looked up in
        /// LayoutList["xx"].Variants under the full "xx:alt". A plain "xx" is found directly in
        /// LayoutList. For "xx:" RemoveEmptyEntries leaves one word, so only LayoutList["xx:"] is
        /// tried, and a miss returns "us".
        /// </summary>
        public static ObderenKeyboardLayout GetKeyboardLayout(string layoutName)
        {
            if (!String.IsNullOrWhiteSpace(layoutName))
            {
                string[] words = layoutName.Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries);

                if ((words != null) &&
                (words.Length > 1) &&
                (LayoutList.ContainsKey(words[0])) &&
                LayoutList[words[0]].Variants.ContainsKey(layoutName))
                {
                    return LayoutList[words[0]].Variants[layoutName];
                }
                else if (LayoutList.ContainsKey(layoutName))
                {
                    return LayoutList[layoutName];
                }
            }

            return LayoutList[DEFAULT_LAYOUT];
        }

        /// <summary>
        /// Starts from the defaults and returns them unchanged when the key cannot be opened. The
        /// key is not created. An exception is logged and returns whatever was read before it.
        /// </summary>
        public static ObderenKeyboardSettings Load(int uid)
        {
            int hKey = -1;
            RemotingClient client = RemotingClient.Instance;
            ObderenKeyboardSettings settings = new ObderenKeyboardSettings();
            try
            {
                if ((hKey = OpenRegKey(uid)) > 0)
                {
                    // Names that are stored but unknown fall back to the defaults in the lookup
                    // methods instead of failing.
                    settings.Model = GetKeyboardModel(client.Reg_GetValue(hKey, MODEL_VALUE_NAME).String);
                    settings.Layout = GetKeyboardLayout(client.Reg_GetValue(hKey, LAYOUT_VALUE_NAME).String);
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }

            return settings;
        }

        /// <summary>
        /// Model and Layout must be non-null, because their ToString output is what gets written.
        /// If the key cannot be opened or created, nothing is written and no error is reported.
        /// </summary>
        public void Save(int uid)
        {
            int hKey = -1;
            RemotingClient client = RemotingClient.Instance;
            if ((hKey = OpenRegKey(uid, true)) > 0)
            {
                client.Reg_SetValue(hKey, RegistryValueKind.String,
                    MODEL_VALUE_NAME, Model.ToString());
                client.Reg_SetValue(hKey, RegistryValueKind.String,
                    LAYOUT_VALUE_NAME, Layout.ToString());
            }
        }

        /// <summary>
        /// Nothing happens when the key does not exist.
        /// </summary>
        public static void Delete(int uid)
        {
            int hKey = -1;
            if ((hKey = OpenRegKey(uid)) > 0)
            {
                RemotingClient.Instance.Reg_DeleteKey(hKey);
            }
        }

        /// <summary>
        /// Nothing is changed unless the source key exists.
        /// </summary>
        public static void Copy(int srcid, int dstid)
        {
            int hSrcKey = -1;
            int hDstKey = -1;
            if ((hSrcKey = OpenRegKey(srcid)) > 0)
            {
                // Deleting the destination first means it ends up holding only what is duplicated
                // from the source.
                Delete(dstid);
                if ((hDstKey = OpenRegKey(dstid, true)) > 0)
                {
                    RemotingClient.Instance.Reg_DuplicateSubKeys(hSrcKey, hDstKey, true);
                }
            }
        }

        /// <summary>
        /// The clone shares the same Model and Layout objects; the form replaces them through the
        /// setters rather than changing them, so the original stays intact.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }

            ObderenKeyboardSettings other = obj as ObderenKeyboardSettings;
            if ((Object)other == null)
            {
                return false;
            }

            return Equals(other);
        }

        /// <summary>
        /// This instance's Model and Layout must be non-null. A null on the other side just
        /// compares unequal.
        /// </summary>
        public bool Equals(ObderenKeyboardSettings other)
        {
            if (other == null)
            {
                return false;
            }

            return (this.Model.Equals(other.Model)
                && this.Layout.Equals(other.Layout));
        }

        /// <summary>
        /// As in the model and layout classes, the Object casts compare references and avoid
        /// calling this operator recursively.
        /// </summary>
        public static bool operator == (ObderenKeyboardSettings a, ObderenKeyboardSettings b)
        {
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (((Object)a == null) || ((Object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator != (ObderenKeyboardSettings a, ObderenKeyboardSettings b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
