/*
 * Represents one TFTP read or write request: the sender, the opcode, the transfer mode, the local
 * file it maps to, the negotiated options, and the open file stream with its current block number.
 * Parse turns a received RRQ or WRQ packet into a request, resolving the file name under the TFTP
 * server root and refusing names that escape it. OpenReadFile and OpenWriteFile open the mapped
 * file and reset the block counter, CurrentBlock tracks the block number, and CloseFile releases
 * the stream. The option properties read and write through the TftpOptions instance held in
 * Options.
 */
namespace Brimelio.Manager.Server.BootServer
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;
    using Brimelio.Manager.Logging;
    using Brimelio.Manager.Toolkit;

    [Serializable]
    public class TftpRequest : ICloneable, IEquatable<TftpRequest>
    {
        private IPEndPoint _remoteEP;
        private TFTP.OpCode _opCode;
        private string _remoteFileName = "";
        private FileInfo _localFileInfo;
        private FileStream _fStream;
        private TFTP.TransferMode _mode;
        private int _block;
        private TftpOptions _options = new TftpOptions();

        public TftpRequest()
        {
        }

        /// <summary>
        /// fileName goes through LocalFileName, so a relative name resolves against the process's
        /// current directory, not the TFTP root that Parse uses.
        /// </summary>
        public TftpRequest(IPEndPoint remoteEP, TFTP.OpCode opCode, string fileName, TFTP.TransferMode mode) : this()
        {
            this.RemoteEndPoint = remoteEP;
            this.Type = opCode;
            this.LocalFileName = fileName;
            this.Mode = mode;
        }

        /// <summary>
        /// Returns null for any opcode other than ReadRequest or WriteRequest. It also returns
        /// null, after logging, for a parse failure such as an unknown mode or an option value that
        /// int.Parse rejects. A name that leaves the TFTP root is not absorbed here; its
        /// UnauthorizedAccessException is rethrown to the caller.
        /// </summary>
        public static TftpRequest Parse(byte[] packet, IPEndPoint remoteEP)
        {
            TftpRequest request1 = null;
            TFTP.OpCode opCode = TFTP.ReadOpCode(packet);
            ByteBuffer buffer = new ByteBuffer(packet);
            int pos = 0;
            string file = "";
            string mode = "";
            string[] optionStrings = null;
            try
            {
                if ((opCode == TFTP.OpCode.ReadRequest) || (opCode == TFTP.OpCode.WriteRequest))
                {
                    request1 = new TftpRequest();
                    request1.RemoteEndPoint = remoteEP;
                    request1.Type = opCode;
                    // Drops the two opcode bytes so the file name starts at index 0 and IndexOf
                    // finds its NUL terminator.
                    buffer.RemoveRange(0, 2);
                    pos = buffer.IndexOf(0);
                    // Leading slashes and backslashes are trimmed so the name resolves relative to
                    // the TFTP root, not the drive root.
                    file = Encoding.ASCII.GetString(buffer.ToArray(0, pos, false)).TrimStart(new char[] { '/', '\\' });
                    if (file.IsEmpty())
                    {
                        request1.LocalFileName = "";
                    }
                    else
                    {
                        // The name is resolved under the TFTP root, so the root check compares
                        // full paths after "..", not the raw text.
                        request1.LocalFileInfo = new FileInfo(Path.Combine(TftpServer.Instance.RootPath, file));
                        if (!IsWithinRoot(request1.LocalFileInfo.DirectoryName, TftpServer.Instance.RootPath))
                        {
                            throw new UnauthorizedAccessException("TFTP Server Traversal not permitted. (" + file + ")");
                        }
                    }
                    // Removing pos + 1 bytes discards the name and its NUL, leaving the mode text
                    // at the front; the same step after the mode leaves only the option pairs.
                    buffer.RemoveRange(0, pos + 1);
                    pos = buffer.IndexOf(0);
                    mode = Encoding.ASCII.GetString(buffer.ToArray(0, pos, false));
                    // Matches the enum names ignoring case, so "octet", "netascii" and "mail" all
                    // parse; any other text throws, and Parse returns null.
                    request1.Mode = (TFTP.TransferMode) Enum.Parse(typeof(TFTP.TransferMode), mode, true);
                    buffer.RemoveRange(0, pos + 1);
                    optionStrings = Encoding.ASCII.GetString(buffer.ToArray(false)).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; (optionStrings != null) && (i < optionStrings.Length); i++)
                    {
                        if (optionStrings[i].Equals("blksize", StringComparison.OrdinalIgnoreCase))
                        {
                            request1.UseOptionBlockSize = true;
                            // Unlike TftpOptions.Parse, a bad or missing value throws here, so the
                            // whole request is rejected rather than the option skipped.
                            request1.BlockSize = int.Parse(optionStrings[++i]);
                        }
                        else if (optionStrings[i].Equals("timeout", StringComparison.OrdinalIgnoreCase))
                        {
                            request1.UseOptionTimeout = true;
                            request1.Timeout = int.Parse(optionStrings[++i]);
                        }
                        else if (optionStrings[i].Equals("tsize", StringComparison.OrdinalIgnoreCase))
                        {
                            request1.UseOptionTSize = true;
                            request1.TSize = int.Parse(optionStrings[++i]);
                        }
                        else if (!string.IsNullOrWhiteSpace(optionStrings[i]))
                        {
                            string format = "Unknown option: {0}{1}";
                            object[] args = new object[2];
                            args[0] = optionStrings[i];
                            args[1] = (optionStrings.Length > (i + 1)) ? $", value: {optionStrings[++i]}" : "";
                            BootServerLog.LogError(format, args);
                        }
                    }
                }
                return request1;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (Exception exception)
            {
                BootServerLog.LogException(exception, true);
            }
            return null;
        }

        /// <summary>
        /// Compares full paths with trailing separators trimmed and letter case ignored, so a root
        /// given as "tftp\" matches "tftp". Requiring the root plus a separator as the prefix stops
        /// a sibling such as "tftp2" from passing as inside "tftp". An empty root means the current
        /// directory, and an empty directory name is rejected.
        /// </summary>
        private static bool IsWithinRoot(string directoryName, string rootPath)
        {
            if (string.IsNullOrEmpty(directoryName))
            {
                return false;
            }
            char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string root = string.IsNullOrEmpty(rootPath) ? Directory.GetCurrentDirectory() : Path.GetFullPath(rootPath);
            root = root.TrimEnd(separators);
            string dir = Path.GetFullPath(directoryName).TrimEnd(separators);
            return dir.Equals(root, StringComparison.OrdinalIgnoreCase) ||
                dir.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        public string ID
        {
            // Joins the opcode, the bare file name and the remote endpoint with colons, e.g.
            // "ReadRequest:boot.img:" followed by the endpoint text.
            get { return $"{this.Type}:{this.LocalFileName}:{this.RemoteEndPoint}"; }
        }

        public IPEndPoint RemoteEndPoint
        {
            get { return this._remoteEP; }
            set { _remoteEP = value; }
        }

        public TFTP.OpCode Type
        {
            get { return this._opCode; }
            set { this._opCode = value; }
        }

        public TFTP.TransferMode Mode
        {
            get { return this._mode; }
            set { this._mode = value; }
        }

        public FileInfo LocalFileInfo
        {
            get { return this._localFileInfo; }
            set { this._localFileInfo = value; }
        }

        /// <summary>
        /// The getter returns only the file's name, not its path, so setting a path and reading it
        /// back loses the directories; an empty value clears the FileInfo.
        /// </summary>
        public string LocalFileName
        {
            get
            {
                if (this._localFileInfo != null)
                {
                    return this._localFileInfo.Name;
                }
                return "";
            }
            set
            {
                if (value.IsEmpty())
                {
                    this._localFileInfo = null;
                }
                else
                {
                    this._localFileInfo = new FileInfo(value);
                }
            }
        }

        public string LocalFileFullName
        {
            get
            {
                if (this._localFileInfo != null)
                {
                    return this._localFileInfo.FullName;
                }
                return "";
            }
        }

        /// <summary>
        /// FileInfo caches file state on first use, so Exists and LocalFileLength may not reflect
        /// changes made to the file after that.
        /// </summary>
        public bool LocalFileExists
        {
            get { return this._localFileInfo != null && this._localFileInfo.Exists; }
        }

        public long LocalFileLength
        {
            get
            {
                // For a FileInfo whose file is missing, FileInfo.Length throws, so 0 is returned
                // only when no file is set.
                if (this._localFileInfo != null)
                {
                    return this._localFileInfo.Length;
                }
                return 0;
            }
        }

        public int CurrentBlock
        {
            get { return this._block; }
            set { this._block = value; }
        }

        public string RemoteFileName
        {
            get { return this._remoteFileName; }
            set { this._remoteFileName = value; }
        }

        /// <summary>
        /// The option properties below write through to this object, so assigning Options replaces
        /// all of their values at once.
        /// </summary>
        public TftpOptions Options
        {
            get { return this._options; }
            set { this._options = value; }
        }

        public bool UseOptionBlockSize
        {
            get { return this._options.UseBlockSize; }
            set { this._options.UseBlockSize = value; }
        }

        public int BlockSize
        {
            get { return this._options.BlockSize; }
            set { this._options.BlockSize = value; }
        }

        public bool UseOptionTimeout
        {
            get { return this._options.UseTimeout; }
            set { this._options.UseTimeout = value; }
        }

        public int Timeout
        {
            get { return this._options.Timeout; }
            set { this._options.Timeout = value; }
        }

        public bool UseOptionTSize
        {
            get { return this._options.UseTSize; }
            set { this._options.UseTSize = value; }
        }

        public long TSize
        {
            get
            {
                // A client asking for tsize sends 0. The first read then fills in the local file's
                // length and stores it, so for a 2048-byte file later reads also return 2048. A
                // nonzero tsize is returned as it was set.
                if (this._options.UseTSize && (this._options.TSize == 0L) &&
                    (this._localFileInfo != null) && this._localFileInfo.Exists)
                {
                    return (this._options.TSize = this._localFileInfo.Length);
                }
                return this._options.TSize;
            }
            set { this._options.TSize = value; }
        }

        public Stream FileStream
        {
            get { return this._fStream; }
        }

        /// <summary>
        /// Closes any earlier stream first, opens the file for reading while letting others read
        /// it, and restarts the block counter at 0. It returns true whenever it returns. An
        /// IOException, including a missing file, is logged and rethrown; other exceptions pass up
        /// unlogged.
        /// </summary>
        public bool OpenReadFile()
        {
            if (this._fStream != null)
            {
                this._fStream.Close();
            }
            try
            {
                this._fStream = new FileStream(this.LocalFileFullName, FileMode.Open, FileAccess.Read, FileShare.Read);
                this._block = 0;
                return true;
            }
            catch (IOException exception)
            {
                BootServerLog.LogException(exception, false);
                throw exception;
            }
        }

        public bool OpenWriteFile()
        {
            if (this._fStream != null)
            {
                this._fStream.Close();
            }
            try
            {
                // FileMode.Create makes a new file or truncates an existing one, so an upload
                // replaces the old contents from its first block.
                this._fStream = new FileStream(this.LocalFileFullName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                this._block = 0;
                return true;
            }
            catch (IOException exception)
            {
                BootServerLog.LogException(exception, false);
                throw exception;
            }
        }

        /// <summary>
        /// Clears the field after closing, so calling it twice, or before any file is opened, does
        /// nothing.
        /// </summary>
        public void CloseFile()
        {
            if (this._fStream != null)
            {
                this._fStream.Close();
                this._fStream = null;
            }
        }

        public object Clone()
        {
            // A shallow copy: the clone shares the TftpOptions, FileInfo and FileStream objects,
            // so changing options through either request changes both.
            return base.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            return ((obj is TftpRequest) && this.Equals(obj as TftpRequest));
        }

        /// <summary>
        /// Compares the remote address but not the port, the full local path with case-sensitive
        /// string equality, the type, the mode, and the options by value. Both requests must have
        /// RemoteEndPoint set, as its Address is read directly.
        /// </summary>
        public bool Equals(TftpRequest other)
        {
            return ((other != null) &&
                (
                    this.RemoteEndPoint.Address.Equals(other.RemoteEndPoint.Address) &&
                    (this.LocalFileFullName == other.LocalFileFullName) &&
                    (this.Type == other.Type) &&
                    (this.Mode == other.Mode) &&
                    (this.Options == other.Options)));
        }

        public static bool operator ==(TftpRequest a, TftpRequest b)
        {
            // Two nulls or the same instance compare equal; exactly one null gives false.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            return (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.Equals(b));
        }

        public static bool operator !=(TftpRequest a, TftpRequest b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
