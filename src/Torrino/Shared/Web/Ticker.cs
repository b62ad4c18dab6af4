namespace Torrino.Shared.Web
{
    /// <summary>
    /// A live ticker line for a zone's screen.
    /// </summary>
    public class Ticker
    {
        public string Message { get; set; }
    }
}
