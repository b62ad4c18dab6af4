namespace Torrino.Shared.Video
{
    /// <summary>
    /// None is value 0, the value of an unset MotionDirection.
    /// </summary>
    public enum MotionDirection
    {
        None
    }
}
