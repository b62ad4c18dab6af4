namespace Torrino.Shared.Database
{
    public class QueryRecord
    {
        /// <summary>The value offered as a filter: a genre, an era or a BPM.</summary>
        public string Name { get; set; }

        public bool Selected { get; set; }
    }
}
