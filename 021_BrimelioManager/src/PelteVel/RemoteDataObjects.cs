/*
 * Defines lightweight, in-memory records for remote registry keys, registry values, user accounts
 * and groups, all built on a base that carries a name and clears itself on Dispose. Keys link to a
 * parent key and build their full path by walking that chain, and values take their key path from
 * the parent key in the same way. Values keep their payload as raw bytes plus a RegistryValueKind,
 * and the typed properties encode and decode those bytes with the Unicode and BitConverter
 * helpers. A key that holds an agent asks it to close the remote handle when the key is cleared or
 * disposed.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Win32; // For RegistryValueKind

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.PelteVel
{
    /// <summary>
    /// Dispose only calls the virtual Clear, so each subclass decides what tearing down means, and
    /// a using block on a key releases its remote handle.
    /// </summary>
    public abstract class BaseRemoteDataObject : IDisposable
    {
        #region Variables

        // For the most basic case, all remote data objects will have a name.
        public String Name = "";

        #endregion Variables

        #region Constructor, Destructor

        public BaseRemoteDataObject() { }

        public BaseRemoteDataObject(String name) { Name = name; }

        #endregion Constructor, Destructor

        #region Class Methods

        public virtual void Clear() { Name = ""; }

        public void Dispose() { Clear(); }

        public override String ToString() { return String.Format("\"{0}\"", Name); }

        #endregion Class Methods
    }

    /// <summary>
    /// A node in a remote registry tree, holding the query-info counters, an optional remote handle
    /// and the agent that owns that handle.
    /// </summary>
    public class RemoteRegistryKey : BaseRemoteDataObject
    {
        #region Variables

        public RemoteRegistryKey Parent = null;

        // The number of subkeys currently under this key.
        public Int32 SubKeyCount = 0;

        // The number of values currently under this key.
        public Int32 ValueCount = 0;

        // The maximum number of characters for the name of a subkey.
        public Int32 MaxSubKeyNameLen = 0;

        // The maximum number of characters for the name of a value.
        public Int32 MaxValueNameLen = 0;

        // The maximum length of any value associated with this key.
        public Int32 MaxValueSize = 0;

        // The size of the security descriptor retrieved via RegKeyQueryInfo()
        public Int32 SecDescrLen = 0;

        // The date and time this key was last written to (or, modified).
        public Int64 FtLastWrite = 0;

        public XtcRemoting Agent { get; set; }
        public bool Wow64_64Key { get; set; }

        public IntPtr ContextHandle = IntPtr.Zero;

        /// <summary>
        /// A key counts as opened only while it holds a nonzero handle, and Clear resets the handle
        /// to zero.
        /// </summary>
        public bool Opened { get { return ContextHandle != IntPtr.Zero; } }

        public DateTime LastWriteTime
        {
            // FtLastWrite is a Windows FILETIME count of 100-nanosecond intervals, which
            // FromFileTime converts to local time and ToFileTime converts back.
            get { return DateTime.FromFileTime(FtLastWrite); }
            set { FtLastWrite = value.ToFileTime(); }
        }

        public String Path
        {
            get
            {
                // The path is rebuilt on every read by recursing up the parent chain. For example,
                // a parent with path HKLM\Software and a key named Foo gives HKLM\Software\Foo,
                // joined with the platform's directory separator.
                if ((Parent != null) && !Parent.Path.IsEmpty())
                {
                    return System.IO.Path.Combine(Parent.Path, Name);
                }

                // We're presumably already at the top of our path.
                // So we just return our text data.
                // Also, in the case that we have no parent, but also no text data...
                // well then this function will just return an empty string anyway.
                return Name;
            }
        }

        #endregion Variables


        #region Constructor, Destructor

        public RemoteRegistryKey() { }

        public RemoteRegistryKey(RemoteRegistryKey parent, String name, IntPtr hKeyContext, XtcRemoting agent, bool x64Key = false)
            : base(name)
        {
            Parent = parent;
            ContextHandle = hKeyContext;
            Agent = agent;
            Wow64_64Key = x64Key;
        }

        /// <summary>
        /// Builds a detached key with no handle and no agent, so clearing it never contacts a
        /// remote side.
        /// </summary>
        public RemoteRegistryKey(RemoteRegistryKey parent, String name, bool x64Key = false)
			: this(parent, name, IntPtr.Zero, null, x64Key) { }

        public RemoteRegistryKey(String keyPath, IntPtr hKeyContext, XtcRemoting agent, bool x64Key = false)
            : this(null, keyPath, hKeyContext, agent, x64Key) { }

        public RemoteRegistryKey(String keyPath, bool x64Key = false)
            : this(null, keyPath, IntPtr.Zero, null, x64Key) { }

        #endregion Constructor, Destructor


        #region Methods

        public override void Clear()
        {
            // The agent is asked to close the key before any field is reset, so the call still
            // sees this key's handle, name and parent.
            if (Agent != null) Agent.CloseRegKey(this);

            base.Clear();
            Parent = null;
            ContextHandle = IntPtr.Zero;
            SubKeyCount = 0;
            ValueCount = 0;
            FtLastWrite = 0;
        }

        public override String ToString()
        {
            // The handle is printed as hexadecimal padded to at least eight digits, next to the
            // full path.
            return String.Format("[{0}], 0x{1}", Path, ContextHandle.ToString("x8"));
        }
        
        #endregion Methods
    }

    /// <summary>
    /// A named registry value whose typed properties all read and write the same Data buffer, with
    /// Kind choosing how ToString shows it.
    /// </summary>
    public class RemoteRegistryValue : BaseRemoteDataObject
    {
        #region Properties

        public String StringValue
        {
            // The bytes are decoded as UTF-16 and trailing NUL characters are trimmed, so the
            // terminator added by the setter does not appear. Null or empty data decodes to an
            // empty string.
            get { return Data.ToUniString().TrimEnd('\0'); }
            set { Data = value.GetUniBytes(); }
        }

        public List<String> MultiStringValue
        {
            get
            {
                // For a list such as a and b, the setter stores a\0b\0\0 and this getter splits on
                // NUL and drops empty entries, giving back a and b. Data of any other kind yields
                // an empty list.
                if (Kind == RegistryValueKind.MultiString)
                {
                    return Data.ToUniStringArray().ToList();
                }

                return new List<String>();
            }

            set
            {
                Data = value.GetUniBytes();
                Kind = RegistryValueKind.MultiString;
            }
        }

        public UInt32 DWordValue
        {
            get
            {
                if (Data != null && Data.Length > 0)
                {
                    // Reads the first four bytes in the platform's byte order. Missing or empty
                    // data reads as zero.
                    return BitConverter.ToUInt32(Data, 0);
                }

                return 0;
            }

            set
            {
                // Each numeric setter replaces the whole buffer and also sets Kind, so ToString
                // and the other getters treat the value as that type.
                Data = BitConverter.GetBytes(value);
                Kind = RegistryValueKind.DWord;
            }
        }

        public Int64 QWordValue
        {
            get
            {
                if (Data != null && Data.Length > 0)
                {
                    return BitConverter.ToInt64(Data, 0);
                }

                return 0;
            }

            set
            {
                Data = BitConverter.GetBytes(value);
                Kind = RegistryValueKind.QWord;
            }
        }

        public Int32 Size
        {
            get
            {
                // Data may be null after Clear or after the name-only constructor, and that case
                // reports zero.
                if (Data == null) return 0;

                return Data.Length;
            }
        }

        #endregion Properties


        #region Variables

        public RegistryValueKind Kind = RegistryValueKind.Unknown;

        public Byte[] Data = { };

        public RemoteRegistryKey Parent = null;

        public String KeyPath
        {
            get
            {
                // A value without a parent key reports an empty key path, so ToString still
                // produces output.
                if (Parent == null) return "";

                return Parent.Path;
            }
        }

        #endregion Variables


        #region Constructor, Destructor

        public RemoteRegistryValue() { }

        public RemoteRegistryValue(RemoteRegistryKey parent, String name, RegistryValueKind kind, Byte[] data)
            : base(name)
        {
            Parent = parent;
            Kind = kind;
            Data = data;
        }

        /// <summary>
        /// Leaves Data null and Kind Unknown until a typed property or a caller fills them.
        /// </summary>
        public RemoteRegistryValue(RemoteRegistryKey parent, String name) : this(parent, name, RegistryValueKind.Unknown, null)
        {
            Parent = parent;
        }

        #endregion Constructor, Destructor


        #region Methods

        public override void Clear()
        {
            base.Clear();
            Parent = null;
            Kind = RegistryValueKind.Unknown;
            Data = null;
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("[{0}] \"{1}\" = ({2}) ", KeyPath, Name, Kind);

            // Binary data prints as comma-separated hex bytes, multi-strings print as a quoted
            // list, and numbers print as decimals. Every other kind, Unknown included, is decoded
            // as UTF-16 text.
            switch (Kind)
            {
                case RegistryValueKind.Binary:
                    sb.Append(Data.GetCsvString());
                    break;

                case RegistryValueKind.MultiString:
                    sb.Append(MultiStringValue.GetCsvString());
                    break;

                case RegistryValueKind.DWord:
                    sb.Append(DWordValue);
                    break;

                case RegistryValueKind.QWord:
                    sb.Append(QWordValue);
                    break;

                default:
                    sb.AppendFormat("\"{0}\"", StringValue);
                    break;
            }

            return sb.ToString();
        }

        #endregion Methods
    }

    public class RemoteUserInfo : BaseRemoteDataObject
    {
        #region Properties

        public String SID
        {
            get { return sid_; }
            set { sid_ = !value.IsEmpty() ? value : ""; }
        }

        #endregion Properties


        #region Types

        /// <summary>
        /// Guest is zero, so it is the default after construction and after Clear, and the
        /// constructor casts an integer straight into this flags type.
        /// </summary>
        [Flags]
        public enum UserPriv
        {
            Guest = 0,
            User = 1,
            Admin = 2
        }

        #endregion Types

    
        #region Variables

        private String sid_ = "";

        public UserPriv Priv;

        #endregion Variables


        #region Constructor, Destructor

        public RemoteUserInfo() { }

        public RemoteUserInfo(String name, Int32 userPriv, String sid) : base(name)
        {
            Priv = (UserPriv)userPriv;
            SID = sid;
        }

        #endregion Constructor, Destructor


        #region Methods

        public override void Clear()
        {
            base.Clear();
            Priv = UserPriv.Guest;
            sid_ = "";
        }

        public override String ToString()
        {
            return String.Format("\"{0}\", \"{1}\"", Name, SID);
        }

        #endregion Methods
    }

    /// <summary>
    /// A named local group with a free-text comment.
    /// </summary>
    public class RemoteGroupInfo : BaseRemoteDataObject
    {
        #region Properties

        public String Comment
        {
            get { return comment_; }
            set { comment_ = !value.IsEmpty() ? value : ""; }
        }

        #endregion Properties


        #region Variables

        protected String comment_ = "";

        #endregion Variables
        
        #region Constructor, Destructor

        public RemoteGroupInfo() { }

        public RemoteGroupInfo(String name, String comment)
            : base(name)
        {
            // Assigns the field directly, so the replacement the Comment setter performs does not
            // apply to a comment given here.
            comment_ = comment;
        }

        #endregion Constructor, Destructor

        
        #region Methods

        public override void Clear()
        {
            base.Clear();
            comment_ = "";
        }

        public override String ToString()
        {
            return String.Format("\"{0}\", \"{1}\"", Name, Comment);
        }

        #endregion Methods
    }
}
