namespace Torrino.Shared.Video
{
    /// <summary>
    /// Centre is value 0, so an unset JustifyText reads as Centre.
    /// </summary>
    public enum JustifyText
    {
        Centre
    }
}
