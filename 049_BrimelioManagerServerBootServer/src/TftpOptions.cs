/*
 * Holds the three negotiable TFTP options (block size, timeout and transfer size), each with a
 * flag saying whether it is in use, and can read them from a NUL-separated option list. Instances
 * are compared by value and copied with Clone. TftpRequest keeps one, and the TFTP build methods
 * that take a TftpOptions write its flagged values.
 */
namespace Brimelio.Manager.Server.BootServer
{
    using System;
    using System.Text;
    using Brimelio.Manager.Logging;

    [Serializable]
    public class TftpOptions : ICloneable, IEquatable<TftpOptions>
    {
        private bool _useBlockSize;
        /// <summary>
        /// Starts at 512, so BlockSize reads 512 even while UseBlockSize is false; timeout and
        /// tsize start at 0.
        /// </summary>
        private int _blockSize = TFTP.DEFAULT_BLOCK_SIZE;
        private bool _useTimeout;
        private int _timeout;
        private bool _useTSize;
        private long _tsize;

        public TftpOptions()
        {
        }

        /// <summary>
        /// Decodes buffer as ASCII, splits it on NUL dropping empty strings, and reads name/value
        /// pairs, comparing names ignoring case. Every string counts as part of the option list, so
        /// buffer should hold only the option region, not the opcode, file name and mode. A value
        /// that fails int.TryParse leaves its option unset but is still consumed. A name at the end
        /// with no value is ignored.
        /// </summary>
        public static TftpOptions Parse(byte[] buffer)
        {
            TftpOptions options = new TftpOptions();
            int value = 0;
            string[] optionStrings = Encoding.ASCII.GetString(buffer).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; (optionStrings != null) && (i < optionStrings.Length); i++)
            {
                if (optionStrings[i].Equals("blksize", StringComparison.OrdinalIgnoreCase))
                {
                    // The length check comes first, so ++i runs only when a value string exists.
                    if ((i + 1 < optionStrings.Length) && int.TryParse(optionStrings[++i], out value))
                    {
                        options.UseBlockSize = true;
                        options.BlockSize = value;
                    }
                }
                else if (optionStrings[i].Equals("timeout", StringComparison.OrdinalIgnoreCase))
                {
                    if ((i + 1 < optionStrings.Length) && int.TryParse(optionStrings[++i], out value))
                    {
                        options.UseTimeout = true;
                        options.Timeout = value;
                    }
                }
                else if (optionStrings[i].Equals("tsize", StringComparison.OrdinalIgnoreCase))
                {
                    if ((i + 1 < optionStrings.Length) && int.TryParse(optionStrings[++i], out value))
                    {
                        options.UseTSize = true;
                        options.TSize = value;
                    }
                }
                else if (!string.IsNullOrWhiteSpace(optionStrings[i]))
                {
                    // An unknown name is logged with the string after it, which is skipped as its
                    // value: "windowsize","8" logs "Unknown option: windowsize, value: 8".
                    string format = "Unknown option: {0}{1}";
                    object[] args = new object[2];
                    args[0] = optionStrings[i];
                    args[1] = (optionStrings.Length > (i + 1)) ? $", value: {optionStrings[++i]}" : "";
                    BootServerLog.LogError(format, args);
                }
            }
            return options;
        }

        public bool UseBlockSize
        {
            get { return this._useBlockSize; }
            set { this._useBlockSize = value; }
        }

        public int BlockSize
        {
            get { return this._blockSize; }
            set { this._blockSize = value; }
        }

        public bool UseTimeout
        {
            get { return this._useTimeout; }
            set { this._useTimeout = value; }
        }

        public int Timeout
        {
            get { return this._timeout; }
            set { this._timeout = value; }
        }

        public bool UseTSize
        {
            get { return this._useTSize; }
            set { this._useTSize = value; }
        }

        public long TSize
        {
            get { return this._tsize; }
            set { this._tsize = value; }
        }

        public object Clone()
        {
            // All fields are value types, so the clone is fully independent of the original.
            return base.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            return ((obj is TftpOptions) && this.Equals(obj as TftpOptions));
        }

        /// <summary>
        /// Compares all six fields, including values whose Use flag is false, so two option sets
        /// that differ only in an unused block size are unequal.
        /// </summary>
        public bool Equals(TftpOptions other)
        {
            return ((other != null) &&
                ((this.UseBlockSize == other.UseBlockSize) &&
                 (this.BlockSize == other.BlockSize) &&
                 (this.UseTimeout == other.UseTimeout) &&
                 (this.Timeout == other.Timeout) &&
                 (this.UseTSize == other.UseTSize) &&
                 (this.TSize == other.TSize)));
        }

        public static bool operator ==(TftpOptions a, TftpOptions b)
        {
            // Two nulls or the same instance compare equal; a single null side gives false.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            return (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.Equals(b));
        }

        public static bool operator !=(TftpOptions a, TftpOptions b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
