namespace Brimelio.Manager.Common
{
  using Brimelio.Manager.Toolkit;
  using System;
  using System.Diagnostics;
  using System.IO;

  /// <summary>
  /// A serializable file version information class.
  /// </summary>
  [Serializable]
  public sealed class SerializableFileVersionInfo
  {
    /// <summary>
    /// Comments for the file version
    /// </summary>
    public string Comments { get; set; }

    /// <summary>
    /// Company name for the file
    /// </summary>
    public string CompanyName { get; set; }

    /// <summary>
    /// Build part of the version number.
    /// </summary>
    public int FileBuildPart { get; set; }

    /// <summary>
    /// Short Description of the file.
    /// </summary>
    public string FileDescription { get; set; }

    /// <summary>
    /// Major part of the version number.
    /// </summary>
    public int FileMajorPart { get; set; }

    /// <summary>
    /// Minor part of the version number.
    /// </summary>
    public int FileMinorPart { get; set; }

    /// <summary>
    /// Full path of file.
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// String version of file version.
    /// </summary>
    public string FileVersionString { get; set; }

    /// <summary>
    /// File version of file associated with the version info.
    /// </summary>
    public Version FileVersion
    {
      get
      {
        // Empty text gives null instead of reaching the Version constructor.
        if (FileVersionString.IsEmpty())
        {
          return null;
        }
        return new Version(FileVersionString);
      }
    }

    /// <summary>
    /// Original name of the file.
    /// </summary>
    public string OriginalFilename { get; set; }

    /// <summary>
    /// Returns short/pretty name for file with extension.
    /// </summary>
    public string Name
    {
      get
      {
        // An empty path gives "" without calling Path.
        if (FileName.IsEmpty())
        {
          return "";
        }
        // "C:\Tools\agent.exe" gives "agent.exe".
        return Path.GetFileName(FileName);
      }
    }

    /// <summary>
    /// Returns short/pretty name for file without extension.
    /// </summary>     
    public string NameWithoutExtension
    {
      get
      {
        if (FileName.IsEmpty())
        {
          return "";
        }
        // "C:\Tools\agent.exe" gives "agent".
        return Path.GetFileNameWithoutExtension(FileName);
      }
    }

    /// <summary>
    /// Return serializable version information
    /// </summary>
    /// <param name="fileName">Path of the file to read version information from.</param>
    /// <returns>The serializable version information.</returns>
    public static SerializableFileVersionInfo GetVersionInfo(string fileName)
    {
      // FileVersionInfo.GetVersionInfo throws FileNotFoundException when the file does not exist.
      var fvi = FileVersionInfo.GetVersionInfo(fileName);

      // Values are copied into plain properties so the result can be serialized on its own. The
      // numeric parts are kept separately from FileVersionString and are not parsed from it.
      return new SerializableFileVersionInfo
      {
        Comments = fvi.Comments,
        CompanyName = fvi.CompanyName,
        FileBuildPart = fvi.FileBuildPart,
        FileDescription = fvi.FileDescription,
        FileMajorPart = fvi.FileMajorPart,
        FileMinorPart = fvi.FileMinorPart,
        FileVersionString = fvi.FileVersion,
        FileName = fvi.FileName,
        OriginalFilename = fvi.OriginalFilename
      };
    }

    /// <summary>
    /// Return serializable version information
    /// </summary>
    /// <param name="fileVersion">The file version information to copy.</param>
    /// <returns>The serializable version information, or <c>null</c> if none was given.</returns>
    public static SerializableFileVersionInfo GetVersionInfo(FileVersionInfo fileVersion)
    {
      // A null input yields null instead of throwing.
      if (fileVersion != null)
      {
        return new SerializableFileVersionInfo
        {
          Comments = fileVersion.Comments,
          CompanyName = fileVersion.CompanyName,
          FileBuildPart = fileVersion.FileBuildPart,
          FileDescription = fileVersion.FileDescription,
          FileMajorPart = fileVersion.FileMajorPart,
          FileMinorPart = fileVersion.FileMinorPart,
          FileVersionString = fileVersion.FileVersion,
          FileName = fileVersion.FileName,
          OriginalFilename = fileVersion.OriginalFilename
        };
      }
      return null;
    }

    /// <summary>
    /// Inherited to string.
    /// </summary>
    /// <returns>The file name and version.</returns>
    public override string ToString()
    {
      // A null FileVersion formats as empty, giving "agent.exe, ". A version string the Version
      // constructor rejects makes this throw.
      return string.Format("{0}, {1}", Name, FileVersion);
    }
  }
}
