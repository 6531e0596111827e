namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Pairs a source path with its relative location inside the archive; both are stored exactly
    /// as given.
    /// </summary>
    public class TarGzAddItemInfo
    {
        /// <summary>
        /// The relative path in the target Tar GZ
        /// </summary>
        public string RelativePath { get; set; }

        /// <summary>
        /// The source file or directory path
        /// </summary>
        public string SourcePath { get; set; }

        public TarGzAddItemInfo(string relativePath,string sourcePath)
        {
            RelativePath = relativePath;
            SourcePath = sourcePath;
        }
    }
}
