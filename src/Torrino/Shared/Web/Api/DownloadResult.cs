namespace Torrino.Shared.Web.Api
{
    /// <summary>
    /// The outcome of one file download, with why it failed.
    /// </summary>
    public class DownloadResult
    {
        public bool Success { get; set; }

        public string Message { get; set; }
    }
}
