using System.Net;

namespace Torrino.Shared.Web.Api
{
    /// <summary>
    /// The outcome of one file download: where the file landed and how many bytes it has.
    /// </summary>
    public class DownloadResult
    {
        public bool Success { get; set; }

        public string FileName { get; set; }

        public long Bytes { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public string Message { get; set; }
    }
}
