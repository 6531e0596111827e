namespace Brimelio.Manager.Client
{
    /// <summary>
    /// AsyncState of an upload started by RemotingClient.Share_AsyncUploadFile: the caller's
    /// stateData, and the result once done (true, or the Exception that stopped the upload).
    /// </summary>
    public class FileUploadState
    {
        public object stateData;
        public object result;
    }
}
