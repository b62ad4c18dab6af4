namespace Torrino.Shared.Web
{
    /// <summary>
    /// Where the central player service is and how long a call to it may take.
    /// </summary>
    public class WebApiClientConnectionSettings
    {
        public string BaseUrl { get; set; }

        public int TimeoutInMilliseconds { get; set; } = 30000;
    }
}
