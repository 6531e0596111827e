/*
 * Data shapes for a staged file upload: begin with a target path, name and size, get back a
 * transfer id and path, then complete by that id.
 */
namespace Brimelio.SecureAgent.Entities
{
    // --- File upload staging ---
    public class FileUploadBeginRequest
    {
        public string TargetPath { get; set; }
        public string FileName { get; set; }
        public long TotalSize { get; set; }
    }

    public class FileUploadBeginResponse
    {
        public string TransferId { get; set; }
        public string FilePath { get; set; }
    }

    public class FileUploadCompleteRequest
    {
        public string TransferId { get; set; }
    }

}
