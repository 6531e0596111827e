namespace Brimelio.Manager.Models
{
    /// <summary>
    /// What a backup is asked for: the command-line switches, edited on the backup form.
    /// </summary>
    public class BackupOptions
    {
        public string OutputPath { get; set; } = "";
        public bool Compress { get; set; }
        public bool AppendDate { get; set; }
        public bool AppendTime { get; set; }
        public bool Overwrite { get; set; }
    }
}
