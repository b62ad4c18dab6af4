namespace Torrino.Shared.Database
{
    /// <summary>A filter value (a genre, an era or a BPM) of the library.</summary>
    public class QueryRecord
    {
        public bool Selected { get; set; }
    }
}
