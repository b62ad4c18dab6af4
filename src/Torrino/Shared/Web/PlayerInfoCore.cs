namespace Torrino.Shared.Web
{
    /// <summary>
    /// The player an install code stands for.
    /// </summary>
    public class PlayerInfoCore
    {
        public string LicenceKey { get; set; }

        public string Name { get; set; }
    }
}
