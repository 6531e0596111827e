using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.ComponentModel;

using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Wraps the 7-Zip command-line program. Static methods take the archive path on each call.
	/// Instance methods use File and the option properties, and record their exit code in
	/// LastError.
	/// </summary>
	public class SevenZip
	{
		/// <summary>
		/// Exit code returned by 7z.exe processes.
		/// </summary>
		/// <remarks>
		/// Normal: 0
		/// Warning: 1
		/// Fatal error: 2
		/// Command line error: 7
		/// Not enough memory for operation: 8
		/// User stopped the process: 255
		/// </remarks>
		public enum ExitCode : int
		{
			[Description("No error.")]
			NoError				= 0,

			[Description("Warning.")]
			NonFatalError		= 1,

			[Description("Fatal error.")]
			FatalError			= 2,

			[Description("Command line error.")]
			CommandLineError	= 7,

			[Description("Not enough memory for operation.")]
			OutOfMemoryError	= 8,

			[Description("User stopped the process.")]
			CanceledByUser		= 255,
		}

		/// <summary>
		/// Apart from Unspecified, the Description texts are 7-Zip format names of the kind its -t
		/// switch accepts.
		/// </summary>
		public enum ArchiveType : int
		{
			[Description("Unspecified")]
			Unspecified = 0,

			[Description("7z")]
			Default = 1,

			[Description("xz")]
			XZ = 2,

			[Description("zip")]
			ZIP = 3,

			[Description("gzip")]
			GZIP = 4,

			[Description("bzip2")]
			BZIP2 = 5,

			[Description("tar")]
			TAR = 6,

			[Description("wim")]
			WIM = 7,
		}

		#region Constants

		public const string SEVENZ_EXE = "7z.exe";
		public const string SEVENZA_EXE = "7za.exe";

		#endregion

		/// <summary>
		/// Looks for 7z.exe and then 7za.exe in the folder of the executing assembly, so 7z.exe
		/// wins when both are there. Any exception while probing is swallowed. If neither file
		/// exists, the bare name is returned and process start has to find it on its own.
		/// </summary>
		public static string Current7zipPath
		{
			get
			{
				try
				{
					string thisAssemblyLocation = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
					string sevenZPath = Path.Combine(thisAssemblyLocation, SEVENZ_EXE);
					if (System.IO.File.Exists(sevenZPath))
					{
						return (sevenZPath);
					}
					string sevenZaPath = Path.Combine(thisAssemblyLocation, SEVENZA_EXE);
					if (System.IO.File.Exists(sevenZaPath))
					{
						return sevenZaPath;
					}
				}
				catch
				{

				}

				return SEVENZ_EXE; // otherwise, just use our OS path
			}
		}

		#region 7-Zip Instance Members
		/// <summary>
		/// The working directory.
		/// </summary>
		protected string workingDir = string.Empty;
		/// <summary>
		/// Indicates whether to preserve full paths of files.
		/// </summary>
		protected bool			withFullPaths		= true;
		/// <summary>
		/// Indicates whether to recurse subdirectories during extracting files from the archive.
		/// </summary>
		protected bool			recurseSubDirs		= true;
		/// <summary>
		/// Indicates whether to respond 'Yes' to all queries.
		/// </summary>
		protected bool			yesOnAllQueries		= true;
		/// <summary>
		/// Indicates whether to overwrite existing files during extraction.
		/// </summary>
		protected bool			alwaysOverwrite		= true;
		/// <summary>
		/// Exit code of last 7-Zip execution.
		/// </summary>
		protected ExitCode		exitCode;
		#endregion


		/// <summary>
		/// Default constructor.
		/// </summary>
		public SevenZip()
		{

		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="archivePath">Archive path.</param>
		public SevenZip(string archivePath)
		{
			// The archive does not need to exist yet; add commands create it.
			File				= new FileInfo(archivePath);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="archiveFileInfo">FileInfo for archive.</param>
		public SevenZip(FileInfo archiveFileInfo)
		{
			File				= archiveFileInfo;
		}

		public static SevenZip Instance
		{
			get
			{
				// Every access returns a new object with no archive set, so nothing is shared
				// between callers.
				return new SevenZip();
			}
		}
		
		public static SevenZip GetInstance(FileInfo archive)
		{
			return new SevenZip(archive);
		}

		#region Static 7-Zip Methods

		#region Static 7-Zip Processes

		/// <summary>
		/// Only standard error is redirected, so the string handed back holds 7-Zip's error stream,
		/// not its listing.
		/// </summary>
		public static ExitCode Run7Zip(string args, out string stdErr, string workingDir = null )
		{
			var process = new Process();

			process.StartInfo.FileName					= Current7zipPath;
			process.StartInfo.Arguments					= args;
			process.StartInfo.RedirectStandardError		= true;
			process.StartInfo.UseShellExecute			= false;
			process.StartInfo.CreateNoWindow			= true;
			process.StartInfo.WindowStyle				= ProcessWindowStyle.Hidden;

			// Trailing slashes, spaces and tabs are removed and one directory separator is added.
			// For example, "C:\work\ " and "C:\work" both become "C:\work\" on Windows.
			if( StringExtensions.IsEmpty( workingDir ) == false )
			{
				process.StartInfo.WorkingDirectory = workingDir.TrimEnd( new char[] { '/', '\\', ' ', '\t' } ) + Path.DirectorySeparatorChar;
			}

			process.Start();

			// The stream is read to its end before waiting. A child writing more than the pipe
			// buffer holds would otherwise block before it could exit.
			stdErr			= process.StandardError.ReadToEnd().Trim();

			process.WaitForExit();

			return (ExitCode) process.ExitCode;
		}

		/// <summary>
		/// Redirects both output streams and returns each one trimmed.
		/// </summary>
		public static ExitCode Run7Zip(string args, out string stdOut, out string stdErr, string workingDir = null )
		{
			var process = Process.Start(

				new ProcessStartInfo( Current7zipPath, args )
				{
					RedirectStandardOutput	= true,
					RedirectStandardError	= true,
					UseShellExecute			= false,
					CreateNoWindow			= true,
					WindowStyle				= ProcessWindowStyle.Hidden,
				} );

			var errTask	= process.StandardError.ReadToEndAsync();
			stdOut		= process.StandardOutput.ReadToEnd().Trim();
			stdErr		= errTask.Result.Trim();

			process.WaitForExit();

			return (ExitCode) process.ExitCode;
		}
		#endregion


		#region Static Methods

		#region Static Parsers

		protected static System.Text.RegularExpressions.Regex rxPathEntry = new System.Text.RegularExpressions.Regex(@"^Path\s+=\s+(?'path'\S.+$)", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Compiled);
		/// <summary>
		/// Matches one row of the table printed by the "l" command. The date and time columns may
		/// be blank (10 and 8 spaces). They are followed by a five-character attribute field, the
		/// size, the packed size and the name up to the end of the line. For a row ending in ".....
		/// 1024  512  dir\a.txt", the path group is "dir\a.txt". A row must end with a line break
		/// to match.
		/// </summary>
		protected static System.Text.RegularExpressions.Regex rxFileEntry = new System.Text.RegularExpressions.Regex(@"^(\d{4}-\d{2}-\d{2}|\s{10})\s(\d{2}:\d{2}:\d{2}|\s{8})\s\S{5}\s+\d+\s+\d+\s+(?'path'[^\r\n]+)(\r\n|\n)", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Compiled);

		/// <summary>
		/// Returns the names in the order 7-Zip listed them. Null or empty text gives an empty
		/// list.
		/// </summary>
		protected static List<string> ParseFileListing( string text )
		{
			List<string> list = new List<string>();

			if (StringExtensions.IsEmpty(text) == false)
			{
				for (var m = rxFileEntry.Match(text); m != null && m.Success; m = m.NextMatch())
				{
					list.Add	(m.Groups["path"].Value);
				}
			}

			return (list);
		}

		#endregion

		#region Existence

		/// <summary>
		/// True only when 7-Zip exits with NoError and some listed entry ends with the bare file
		/// name, ignoring case. The first such entry is written to path, and path is null when none
		/// matched. Exceptions are logged and give false, as does any other exit code.
		/// </summary>
		public static bool FileExists(string archive, string filename, out string path)
		{
			path = string.Empty;
			if (StringExtensions.IsEmpty(archive) == true)
			{
				throw new ArgumentException("Invalid archive file name or path.", "archive");
			}
			if (StringExtensions.IsEmpty(filename) == true)
			{
				throw new ArgumentException("No file name specified to check for existence.", "filename");
			}
			// -r makes 7-Zip match the name in every folder of the archive, not only at its root.
			string args		= string.Format( "l -r \"{0}\" \"{1}\"", archive, filename);
			string fnameOnly = Path.GetFileName(filename);
			try
			{
				string text = System.String.Empty, stdErr = System.String.Empty;
				if (Run7Zip(args, out text, out stdErr) == ExitCode.NoError)
				{
					path		= ParseFileListing(text).Find(
						x => x.EndsWith(fnameOnly, StringComparison.OrdinalIgnoreCase));

					return	(StringExtensions.IsEmpty(path) == false);
				}
			}
			catch (Exception Ex)
			{
				Log.LogException( Ex, true );
			}
			return (false);
		}
		public static bool FileExists(string archive, string filename)
		{
			string		path;
			return FileExists(archive, filename, out path);
		}

		#endregion

		#region Archive Listing

		/// <summary>
		/// Null or no names lists the whole archive. An element equal to "\"\"" is rejected because
		/// trimming would leave it empty.
		/// </summary>
		public static List<string> ListContents(string archivePath, params string[] filesOrDirsToList)
		{
			if (StringExtensions.IsEmpty(archivePath) == true)
			{
				throw new ArgumentException("Invalid archive file name or path specified.", "archivePath");
			}
			if (filesOrDirsToList != null)
			{
				if (filesOrDirsToList.Any(p => StringExtensions.IsEmpty(p) || p.Equals("\"\"")))
				{
					throw new ArgumentException(string.Format("Invalid filename(s) or path(s) specified to list from archive '{0}'.", archivePath), "filesOrDirsToList");
				}
			}

			StringBuilder args = new StringBuilder("l -r");

			args.AppendFormat(" \"{0}\"", archivePath);

			if (filesOrDirsToList != null)
			{
				foreach (var p in filesOrDirsToList)
				{
					// Quotes, spaces and tabs at either end are removed before the name is quoted
					// again, so input that is already quoted is not double-quoted.
					args.AppendFormat(" \"{0}\"", p.Trim(new char[] { ' ', '\t', '"' }));
				}
			}

			string		text=String.Empty, stdErr=String.Empty;

			var			exitCode = Run7Zip(args.ToString(), out text, out stdErr);

			if (exitCode != ExitCode.NoError)
			{
				// On a warning, the exception is only logged and the method returns an empty list,
				// not the partial listing. Source carries the full command line.
				if (exitCode == ExitCode.NonFatalError)
				{
					Exception		Ex;
					Ex		= new ApplicationException(string.Format( "7-zip non-fatal error occurred while listing item(s) in archive '{0}'.\r\n" + "({1})", archivePath, stdErr));
					Ex.Source = string.Format("'{0} {1}'", Current7zipPath, args);
					Log.LogException( Level.Warning, Ex, true );
				}
				else
				{
					throw (new ApplicationException(string.Format("7-zip failed to list item(s) in archive '{0}'.\r\n"	+ "({1})", archivePath, stdErr))
						{ Source = string.Format("'{0} {1}'", Current7zipPath, args) });
				}
			}
			else
			{
				return ParseFileListing(text);
			}
			// Reached only after a logged warning.
			return new List<string>();
		}

		#endregion

		/// <summary>
		/// Extracts the whole archive when no names are given. Only fatal exit codes throw; after a
		/// warning it still returns true. Unlike Extract, -r and -y are always passed.
		/// </summary>
		public static bool ExtractArchiveTo(string archivePath, string destPath, bool alwaysOverwrite = true, bool withPaths = true, params string[] filesOrDirsToExtract)
		{
			if (StringExtensions.IsEmpty(archivePath))
			{
				throw new ArgumentException("Invalid archive file name or path specified.", "archivePath");
			}
			if (StringExtensions.IsEmpty(destPath))
			{
				throw new ArgumentException("Invalid destination path specified.", "destPath");
			}
			if (filesOrDirsToExtract != null)
			{
				if (filesOrDirsToExtract.Any(p => StringExtensions.IsEmpty(p) || p.Equals("\"\"")))
				{
					throw new ArgumentException(string.Format("Invalid filename(s) or path(s) specified to extract from archive '{0}'.", archivePath), "filesOrDirsToExtract");
				}
			}

			StringBuilder args = new StringBuilder();

			// "x" keeps the folder structure stored in the archive; "e" puts every file straight
			// into the target folder.
			args.Append(withPaths ? "x" : "e");

			if (alwaysOverwrite)
			{
				// -aoa overwrites existing files without asking.
				args.Append(" -aoa");
			}

			args.Append(" -r -y");

			if (StringExtensions.IsEmpty(destPath) == false)
			{
				// 7-Zip requires the output folder attached to -o with no space between them.
				args.AppendFormat(" -o\"{0}\"", destPath.Trim(new char[] { ' ', '\t', '"' }));
			}

			args.AppendFormat(" \"{0}\"", archivePath);

			if (filesOrDirsToExtract != null)
			{
				foreach (var p in filesOrDirsToExtract)
				{
					args.AppendFormat(" \"{0}\"", p.Trim(new char[] { ' ', '\t', '"' }));
				}
			}

			string		text;

			var			exitCode = Run7Zip(args.ToString(), out text);

			if (exitCode != ExitCode.NoError)
			{
				if (exitCode == ExitCode.NonFatalError)
				{
					Exception		Ex;
					Ex		= new ApplicationException(string.Format("7-zip non-fatal error occurred while extracting item(s) from archive '{0}'.\r\n" +					 "({1})", archivePath, text));
					Ex.Source = string.Format("'{0} {1}'", Current7zipPath, args);
					Log.LogException( Level.Warning, Ex, true );
				}
				else
				{
					throw (new ApplicationException(string.Format("7-zip failed to extract item(s) from archive '{0}'.\r\n" +	 "({1})", archivePath, text))
						{ Source = string.Format("'{0} {1}'", Current7zipPath, args) });
				}
			}

			return (true);
		}

		#region AddOrUpdate
		/// <summary>
		/// The archive is created if it does not exist.
		/// </summary>
		public static bool AddToOrUpdateArchive(

			string				archivePath,
			ArchiveType			type			= ArchiveType.Unspecified,
			params string[]		filesOrDirsToUpdate )
		{
			if (StringExtensions.IsEmpty(archivePath))
			{
				throw new ArgumentException("Invalid archive file name or path specified.", "archivePath");
			}
			if (filesOrDirsToUpdate == null || filesOrDirsToUpdate.Length < 1)
			{
				throw new ArgumentException(string.Format("No filename(s) or path(s) specified to update to archive '{0}'.", archivePath), "filesOrDirsToUpdate");
			}
			if (filesOrDirsToUpdate != null)
			{
				if (filesOrDirsToUpdate.Any(p => StringExtensions.IsEmpty(p) || p.Equals("\"\"")))
				{
					throw new ArgumentException(string.Format("Invalid filename(s) or path(s) specified to update to archive '{0}'.", archivePath), "filesOrDirsToUpdate");
				}
			}
			StringBuilder args = new StringBuilder("a -r");

			if (type != ArchiveType.Unspecified)
			{
				args.Append(" -t" + type.GetDescription());
			}

			args.AppendFormat(" \"{0}\"", archivePath);

			foreach (var p in filesOrDirsToUpdate)
			{
				args.AppendFormat(" \"{0}\"", p.Trim(new char[] { ' ', '\t', '"' }));
			}

			string text=String.Empty;

			var exitCode = Run7Zip(args.ToString(), out text);

			if (exitCode != ExitCode.NoError)
			{
				if (exitCode == ExitCode.NonFatalError)
				{
					Exception Ex;
					Ex = new ApplicationException(string.Format("7-zip non-fatal error occurred while adding or updating item(s) to archive '{0}'.\r\n" +"({1})", archivePath, text));
					Ex.Source = string.Format("'{0} {1}'", Current7zipPath, args);
					Log.LogException( Level.Warning, Ex, true );
				}
				else
				{
					throw (new ApplicationException(string.Format("7-zip failed to add or update item(s) to archive '{0}'.\r\n"+"({1})", archivePath, text))
						{ Source = string.Format("'{0} {1}'", Current7zipPath, args) });
				}
			}

			return (true);
		}

		public static bool AddToOrUpdateTar(

			string				archivePath,
			params string[]		filesOrDirsToUpdate)
		{
			if (StringExtensions.IsEmpty(archivePath))
			{
				throw new ArgumentException("Invalid archive file name or path specified.", "archivePath");
			}
			if (filesOrDirsToUpdate == null || filesOrDirsToUpdate.Length < 1)
			{
				throw new ArgumentException(string.Format("No filename(s) or path(s) specified to update to archive '{0}'.", archivePath), "filesOrDirsToUpdate");
			}
			if (filesOrDirsToUpdate != null)
			{
				if (filesOrDirsToUpdate.Any(p => StringExtensions.IsEmpty(p) || p.Equals("\"\"")))
				{
					throw new ArgumentException(string.Format("Invalid filename(s) or path(s) specified to update to archive '{0}'.", archivePath), "filesOrDirsToUpdate");
				}
			}
			// -ttar forces the tar format whatever extension the archive path has.
			StringBuilder args = new StringBuilder("a -r -ttar");

			args.AppendFormat(" \"{0}\"", archivePath);

			foreach (var p in filesOrDirsToUpdate)
			{
				args.AppendFormat(" \"{0}\"", p.Trim(new char[] { ' ', '\t', '"' }));
			}

			string text = String.Empty;

			var exitCode = Run7Zip(args.ToString(), out text);

			if (exitCode != ExitCode.NoError)
			{
				if (exitCode == ExitCode.NonFatalError)
				{
					Exception Ex;
					Ex = new ApplicationException(string.Format("7-zip non-fatal error occurred while adding or updating item(s) to archive '{0}'.\r\n" + "({1})", archivePath, text));
					Ex.Source = string.Format("'{0} {1}'", Current7zipPath, args);
					Log.LogException(Level.Warning, Ex, true);
				}
				else
				{
					throw (new ApplicationException(string.Format("7-zip failed to add or update item(s) to archive '{0}'.\r\n" + "({1})", archivePath, text))
						{ Source = string.Format("'{0} {1}'", Current7zipPath, args) });
				}
			}

			return (true);
		}

		/// <summary>
		/// Takes a single file because a gzip stream holds only one.
		/// </summary>
		public static bool AddToOrUpdateGz(

			string				archivePath,
			string				fileToAdd)
		{
			if (StringExtensions.IsEmpty(archivePath))
			{
				throw new ArgumentException("Invalid archive file name or path specified.", "archivePath");
			}
			if (StringExtensions.IsEmpty(fileToAdd) || fileToAdd.Equals("\"\""))
			{
				throw new ArgumentException(string.Format("Invalid filename or path specified to update to archive '{0}'.", archivePath), "fileToAdd");
			}

			StringBuilder args = new StringBuilder("a -r -tgzip");

			args.AppendFormat(" \"{0}\"", archivePath);

			args.AppendFormat(" \"{0}\"", fileToAdd.Trim(new char[] { ' ', '\t', '"' }));

			string text = String.Empty;

			var exitCode = Run7Zip(args.ToString(), out text);

			if (exitCode != ExitCode.NoError)
			{
				if (exitCode == ExitCode.NonFatalError)
				{
					Exception Ex;
					Ex = new ApplicationException(string.Format("7-zip non-fatal error occurred while adding or updating item to archive '{0}'.\r\n" + "({1})", archivePath, text));
					Ex.Source = string.Format("'{0} {1}'", Current7zipPath, args);
					Log.LogException(Level.Warning, Ex, true);
				}
				else
				{
					throw (new ApplicationException(string.Format("7-zip failed to add or update item to archive '{0}'.\r\n" + "({1})", archivePath, text))
						{ Source = string.Format("'{0} {1}'", Current7zipPath, args) });
				}
			}

			return (true);
		}

		#region DeleteFromArchive
		/// <summary>
		/// Throws on a null or empty list; the instance Delete returns false instead.
		/// </summary>
		public static bool DeleteFromArchive(string archivePath, params string[] filesOrDirsToDelete)
		{
			if (StringExtensions.IsEmpty(archivePath))
			{
				throw new ArgumentException("Invalid archive file name or path specified.", "archivePath");
			}
			if (filesOrDirsToDelete == null || filesOrDirsToDelete.Length < 1)
			{
				throw new ArgumentException(string.Format("No filename(s) or path(s) specified to delete from archive '{0}'.", archivePath), "filesOrDirsToUpdate");
			}
			if (filesOrDirsToDelete != null)
			{
				if (filesOrDirsToDelete.Any(p => StringExtensions.IsEmpty(p) || p.Equals("\"\"")))
				{
					throw new ArgumentException(string.Format("Invalid filename(s) or path(s) specified to delete from archive '{0}'.", archivePath), "filesOrDirsToUpdate");
				}
			}

			StringBuilder args = new StringBuilder("d -r");

			args.AppendFormat(" \"{0}\"", archivePath);

			foreach (var p in filesOrDirsToDelete)
			{
				args.AppendFormat(" \"{0}\"", p.Trim(new char[] { ' ', '\t', '"' }));
			}

			string text = string.Empty;

			var exitCode = Run7Zip(args.ToString(), out text);

			if (exitCode != ExitCode.NoError)
			{
				if (exitCode == ExitCode.NonFatalError)
				{
					Exception Ex;
					Ex = new ApplicationException(string.Format("7-zip non-fatal error occurred while deleting item(s) from archive '{0}'.\r\n" + "({1})", archivePath, text));
					Ex.Source = string.Format("'{0} {1}'", Current7zipPath, args);
					Log.LogException(Level.Warning, Ex, true);
				}
				else
				{
					throw (new ApplicationException(string.Format("7-zip failed to delete item(s) from archive '{0}'.\r\n" + "({1})", archivePath, text))
						{ Source = string.Format("'{0} {1}'", Current7zipPath, args) });
				}
			}

			return (true);
		}
		#endregion

		#endregion
		#endregion
		#endregion

		#region File-Specific Member Actions

		/// <summary>
		/// The last error that occurred.
		/// </summary>
		public ExitCode LastError
		{
			// Still NoError until an instance method has run a command. The static methods never
			// change it.
			get { return (exitCode); }
		}

		#region FileInfo properties
		/// <summary>
		/// FileInfo for this archive.
		/// </summary>
		public FileInfo				File			{ get; protected set; }
		#endregion

		/// <summary>
		/// Gets or sets the working directory within the archive for performing certain actions, such as List and Extract.
		/// </summary>
		public string WorkingDirectory
		{
			get
			{
				// When no directory has been set, it falls back to the archive's own folder.
				// Without a File, it returns the field as it is, which may be empty.
				if (StringExtensions.IsEmpty(workingDir) == false || File == null)
				{
					return (workingDir);
				}
				return (File.DirectoryName);
			}
			set
			{
				workingDir = value;
			}
		}
		/// <summary>
		/// Gets or sets a boolean value indicating whether paths in the archive should be extracted with full path names, or only the filenames.
		/// </summary>
		public bool WithFullPaths
		{
			get
			{
				return withFullPaths;
			}
			set
			{
				withFullPaths = value;
			}
		}
		/// <summary>
		/// Gets or sets a boolean value indicating whether to recurse directories when extracting.
		/// </summary>
		public bool RecurseSubDirectories
		{
			get
			{
				return recurseSubDirs;
			}
			set
			{
				recurseSubDirs = value;
			}
		}
		/// <summary>
		/// Gets or sets a boolean value indicating whether to respond 'Yes' to all queries for extracting.
		/// </summary>
		public bool YesOnAllQueries
		{
			get
			{
				return yesOnAllQueries;
			}
			set
			{
				yesOnAllQueries = value;
			}
		}
		/// <summary>
		/// Gets or sets a boolean value indicating whether to overwrite existing files during extraction.
		/// </summary>
		public bool AlwaysOverwrite
		{
			get
			{
				return (alwaysOverwrite);
			}
			set
			{
				alwaysOverwrite = value;
			}
		}

		#region Archive Listing

		/// <summary>
		/// File must be set; the parameterless constructor leaves it null. This overload does not
		/// pass WorkingDirectory to 7-Zip.
		/// </summary>
		public List<string> List(params string[] filesOrDirsToList)
		{
			if (filesOrDirsToList != null)
			{
				if (filesOrDirsToList.Any(p => StringExtensions.IsEmpty(p) || p.Equals("\"\"")))
				{
					throw new ArgumentException(string.Format("Invalid filename(s) or path(s) specified to list from archive '{0}'.", File.FullName), "filesOrDirsToList");
				}
			}

			StringBuilder args = new StringBuilder("l -r");

			args.AppendFormat(" \"{0}\"", File.FullName);

			if (filesOrDirsToList != null)
			{
				foreach (var p in filesOrDirsToList)
				{
					args.AppendFormat(" \"{0}\"", p.Trim(new char[] { ' ', '\t', '"' }));
				}
			}

			string text=String.Empty, stdErr=String.Empty;

			exitCode = Run7Zip(args.ToString(), out text, out stdErr);

			if (exitCode != ExitCode.NoError)
			{
				if (exitCode == ExitCode.NonFatalError)
				{
					Exception		Ex;
					Ex		= new ApplicationException(string.Format( "7-zip non-fatal error occurred while listing item(s) in archive '{0}'.\r\n" +	 "({1})", File.FullName, stdErr));
					Ex.Source = string.Format("'{0} {1}'", Current7zipPath, args);
					Log.LogException( Level.Warning, Ex, true );
				}
				else
				{
					throw (new ApplicationException(string.Format("7-zip failed to list item(s) in archive '{0}'.\r\n" +	 "({1})", File.FullName, stdErr))
						{ Source = string.Format("'{0} {1}'", Current7zipPath, args) });
				}
			}
			else
			{
				return ParseFileListing(text);
			}
			return new List<string>();
		}

		#endregion

		#region Extracting
		/// <summary>
		/// Extracts specified files, or all files if no names are given, from the archive.
		/// </summary>
		/// <param name="destPath">Path into which to extract files.</param>
		/// <param name="filesOrDirsToExtract">Files to extract from the archive, if applicable.</param>
		/// <returns>True on success.</returns>
		public bool Extract(string destPath = null, params string[] filesOrDirsToExtract)
		{
			if (filesOrDirsToExtract != null)
			{
				if (filesOrDirsToExtract.Any(p => StringExtensions.IsEmpty(p) || p.Equals("\"\"")))
				{
					throw new ArgumentException(string.Format("Invalid filename(s) or path(s) specified to extract from archive '{0}'.", File.FullName), "filesOrDirsToExtract");
				}
			}

			StringBuilder args = new StringBuilder();

			// Each switch comes from an instance option, so turning off RecurseSubDirectories or
			// YesOnAllQueries drops -r or -y.
			args.Append(withFullPaths ? "x" : "e");

			if (alwaysOverwrite)
			{
				args.Append(" -aoa");
			}

			if (recurseSubDirs)
			{
				args.Append(" -r");
			}

			if (yesOnAllQueries)
			{
				args.Append(" -y");
			}

			// With no destination, 7-Zip extracts into its current directory, which is
			// WorkingDirectory.
			if (StringExtensions.IsEmpty(destPath) == false)
			{
				args.AppendFormat(" -o\"{0}\"", destPath.Trim(new char[] { ' ', '\t', '"' }));
			}

			args.AppendFormat(" \"{0}\"", File.FullName);

			if (filesOrDirsToExtract != null)
			{
				foreach (var p in filesOrDirsToExtract)
				{
					args.AppendFormat(" \"{0}\"", p.Trim(new char[] { ' ', '\t', '"' }));
				}
			}

			string text;

			// The process starts in WorkingDirectory, so relative names and a relative destination
			// resolve against it, not against this process's directory.
			exitCode = Run7Zip(args.ToString(), out text, WorkingDirectory);

			if (exitCode != ExitCode.NoError)
			{
				if (exitCode == ExitCode.NonFatalError)
				{
					Exception		Ex;
					Ex = new ApplicationException(string.Format("7-zip non-fatal error occurred while extracting item(s) from archive '{0}'.\r\n" + "({1})", File.FullName, text));
					Ex.Source = string.Format("'{0} {1}'", Current7zipPath, args);
					Log.LogException( Level.Warning, Ex, true );
				}
				else
				{
					throw (new ApplicationException(string.Format("7-zip failed to extract item(s) from archive '{0}'.\r\n" + "({1})", File.FullName, text))
						{ Source = string.Format("'{0} {1}'", Current7zipPath, args) });
				}
			}

			return true;
		}
		#endregion

		#region AddOrUpdate
		/// <summary>
		/// Helper method for all add/update commands.
		/// </summary>
		/// <param name="args">Arguments for the 7-zip process.</param>
		/// <returns>True on success.</returns>
		private bool DoAddOrUpdate(string args)
		{
			string		text=string.Empty;

			// Runs in WorkingDirectory, so relative source paths are taken from there. All add
			// overloads share the same warning and failure handling.
			exitCode = Run7Zip(args, out text, WorkingDirectory);

			if (exitCode != ExitCode.NoError)
			{
				if (exitCode == ExitCode.NonFatalError)
				{
					Exception		Ex;
					Ex = new ApplicationException(string.Format("7-zip non-fatal error occurred while adding or updating item(s) to archive '{0}'.\r\n" + "({1})", File.FullName, text));
					Ex.Source = string.Format("'{0} {1}'", Current7zipPath, args);
					Log.LogException( Level.Warning, Ex, true );
				}
				else
				{
					throw (new ApplicationException(string.Format("7-zip failed to add or update item(s) to archive '{0}'.\r\n"	+ "({1})", File.FullName, text))
						{ Source = string.Format("'{0} {1}'", Current7zipPath, args) });
				}
			}
			return true;
		}

		/// <summary>
		/// Add or update files and directories to an archive.  If the archive does not already exist, it will be created; defaults to .7z unless the file name specifies a different format.
		/// </summary>
		/// <param name="filesOrDirsToUpdate">List of filenames or paths to be included in the archive or updated.  Paths to directories will be recursed if <see cref="P:RecurseSubDirectories"/> is true.</param>
		/// <returns>True on success.</returns>
		public bool AddOrUpdate(params string[] filesOrDirsToUpdate)
		{
			if (filesOrDirsToUpdate == null || filesOrDirsToUpdate.Length < 1)
			{
				throw new ArgumentException(string.Format("No filename(s) or path(s) specified to update to archive '{0}'.", File.FullName), "filesOrDirsToUpdate");
			}

			// Unlike the static methods, blank entries are dropped instead of rejected. Line
			// breaks are trimmed as well as quotes and spaces. Entries left blank after trimming
			// are dropped too, so ["  ", "\"a b\"\r\n"] gives the single argument "a b".
			var list		= filesOrDirsToUpdate
				.Where		( p									=> (string.IsNullOrWhiteSpace( p ) == false) )
				.Select		( p									=> p.Trim( new char[] { ' ', '\t', '\r', '\n', '\"' } ) )
				.Where		( p									=> (string.IsNullOrWhiteSpace( p ) == false) )
				.Select		( p									=> ("\"" + p + "\"") );

			// With no -t switch, 7-Zip picks the format from the archive's extension when it
			// creates the archive.
			string args = "a" + ((recurseSubDirs) ? " -r" : "") + " \"" + File.FullName + "\" " + string.Join(" ", list);

			return DoAddOrUpdate(args);
		}

		/// <summary>
		/// Add or update files and directories to an archive.  If the archive does not already exist, it will be created; defaults to .7z unless the file name specifies a different format.
		/// </summary>
		/// <param name="filesOrDirsToUpdate">List of filenames or paths to be included in the archive or updated.  Paths to directories will be recursed if <see cref="P:RecurseSubDirectories"/> is true.</param>
		/// <returns>True on success.</returns>
		public bool AddOrUpdate(ArchiveType type, params string[] filesOrDirsToUpdate)
		{
			if (filesOrDirsToUpdate == null || filesOrDirsToUpdate.Length < 1)
			{
				throw new ArgumentException(string.Format("No filename(s) or path(s) specified to update to archive '{0}'.", File.FullName), "filesOrDirsToUpdate");
			}

			var		list		= filesOrDirsToUpdate
				.Where		( p									=> ( string.IsNullOrWhiteSpace( p ) == false ) )
				.Select		( p									=> p.Trim( new char[] { ' ', '\t', '\r', '\n', '\"' } ) )
				.Where		( p									=> ( string.IsNullOrWhiteSpace( p ) == false ) )
				.Select		( p									=> ( "\"" + p + "\"" ) );

			// The -t text is whatever type.GetDescription() returns.
			string args		= "a"
				+ ( ( recurseSubDirs ) ? " -r" : "" )
				+ " -t" + type.GetDescription() + " \"" + File.FullName + "\" " + string.Join(" ", list);

			return DoAddOrUpdate(args);
		}

		/// <summary>
		/// Add or update files and directories to an archive while deleting the original files and empty directories after adding or updating has completed.  If the archive does not already exist, it will be created; defaults to .7z unless the file name specifies a different format.
		/// </summary>
		/// <param name="filesOrDirsToUpdate">List of filenames or paths to be included in the archive or updated.  Paths to directories will be recursed if <see cref="P:RecurseSubDirectories"/> is true.</param>
		/// <returns>True on success.</returns>
		public bool AddOrUpdateDeleteFilesAfter(params string[] filesOrDirsToUpdate)
		{
			if (filesOrDirsToUpdate == null || filesOrDirsToUpdate.Length < 1)
			{
				throw new ArgumentException(string.Format("No filename(s) or path(s) specified to update to archive '{0}'.", File.FullName), "filesOrDirsToUpdate");
			}

			var list = filesOrDirsToUpdate
				.Where(p => (string.IsNullOrWhiteSpace(p) == false))
				.Select(p => p.Trim(new char[] { ' ', '\t', '\r', '\n', '\"' }))
				.Where(p => (string.IsNullOrWhiteSpace(p) == false))
				.Select(p => ("\"" + p + "\""));

			// -sdel makes 7-Zip delete the source files once they have been added to the archive.
			string args = "a" + ((recurseSubDirs) ? " -r" : "") + " -sdel \"" + File.FullName + "\" " + string.Join(" ", list);

			return DoAddOrUpdate(args);
		}

		/// <summary>
		/// Add or update files and directories to an archive while deleting the original files and empty directories after adding or updating has completed.  If the archive does not already exist, it will be created; defaults to .7z unless the file name specifies a different format.
		/// </summary>
		/// <param name="filesOrDirsToUpdate">List of filenames or paths to be included in the archive or updated.  Paths to directories will be recursed if <see cref="P:RecurseSubDirectories"/> is true.</param>
		/// <returns>True on success.</returns>
		public bool AddOrUpdateDeleteFilesAfter(ArchiveType type, params string[] filesOrDirsToUpdate)
		{
			if (filesOrDirsToUpdate == null || filesOrDirsToUpdate.Length < 1)
			{
				throw new ArgumentException(string.Format("No filename(s) or path(s) specified to update to archive '{0}'.", File.FullName), "filesOrDirsToUpdate");
			}

			var list = filesOrDirsToUpdate
				.Where(p => (string.IsNullOrWhiteSpace(p) == false))
				.Select(p => p.Trim(new char[] { ' ', '\t', '\r', '\n', '\"' }))
				.Where(p => (string.IsNullOrWhiteSpace(p) == false))
				.Select(p => ("\"" + p + "\""));

			string args	= "a" + ((recurseSubDirs) ? " -r" : "")
				+ " -sdel -t" + type.GetDescription() + " \"" + File.FullName + "\" " + string.Join(" ", list);

			return DoAddOrUpdate(args);
		}
		#endregion

		#region Move/Delete
		/// <summary>
		/// Deletes the specified files or directories from the archive.
		/// </summary>
		/// <param name="filesOrDirsToDelete">List of filenames or paths within the archive to be deleted.  Paths to directories will be recursed.</param>
		/// <returns>True on success; otherwise false.</returns>
		public bool Delete(params string[] filesOrDirsToDelete)
		{
			// A null or empty list is not an error here; it returns false and runs nothing.
			if (filesOrDirsToDelete == null || filesOrDirsToDelete.Length < 1)
			{
				return (false);
			}
			if (filesOrDirsToDelete != null)
			{
				if (filesOrDirsToDelete.Any(p => StringExtensions.IsEmpty(p) || p.Equals("\"\"")))
				{
					throw new ArgumentException(string.Format("Invalid filename(s) or path(s) specified to delete from archive '{0}'.", File.FullName), "filesOrDirsToUpdate");
				}
			}
			StringBuilder args = new StringBuilder("d");

			// Recursion follows RecurseSubDirectories, whereas the static DeleteFromArchive always
			// passes -r.
			if (recurseSubDirs)
			{
				args.Append(" -r");
			}

			args.AppendFormat(" \"{0}\"", File.FullName);

			foreach (var p in filesOrDirsToDelete)
			{
				args.AppendFormat(" \"{0}\"", p.Trim(new char[] { ' ', '\t', '"' }));
			}

			string text;

			exitCode = Run7Zip(args.ToString(), out text, WorkingDirectory);

			if (exitCode != ExitCode.NoError)
			{
				if (exitCode == ExitCode.NonFatalError)
				{
					Exception		Ex;
					Ex = new ApplicationException(string.Format("7-zip non-fatal error occurred while deleting item(s) from archive '{0}'.\r\n" + "({1})", File.FullName, text));
					Ex.Source = string.Format("'{0} {1}'", Current7zipPath, args);
					Log.LogException( Level.Warning, Ex, true );
				}
				else
				{
					throw (new ApplicationException(string.Format("7-zip failed to delete item(s) from archive '{0}'.\r\n" + "({1})", File.FullName, text))
						{ Source = string.Format("'{0} {1}'", Current7zipPath, args) });
				}
			}

			return true;
		}
		#endregion
		#endregion
	}
}
