namespace Torrino.Shared.Video
{
    /// <summary>
    /// None is value 0, the value of an unset VisualObjectType.
    /// </summary>
    public enum VisualObjectType
    {
        None
    }
}
