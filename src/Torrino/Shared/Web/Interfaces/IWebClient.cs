/*
 * Declares a web client: file downloads into a folder, requests with an HTTP method, endpoint,
 * JSON body and millisecond timeout, plus settable tick and status-code properties.
 */
using System.Net;
using Torrino.Shared.Web.Api;

namespace Torrino.Shared.Web.Interfaces
{
    public interface IWebClient
    {
        DownloadResult DownloadFile(string sourceFileUrl, string destinationFolder, long destinationBytes);
        string Request(string httpMethod, string methodEndpoint, string jsonBody, int timeoutInMilliseconds);
        bool Initialized();
        long StartTicks { get; set; }
        long EndTicks { get; set; }
        HttpStatusCode StatusCode { get; set; }
    }
}
