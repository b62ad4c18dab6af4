namespace Torrino.Shared.Database
{
    public class QueryRecord
    {
        public bool Selected { get; set; }
    }
}
