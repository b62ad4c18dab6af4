namespace Torrino.Shared.Video
{
    /// <summary>
    /// Which speakers of the sound card a zone plays on (an audio card's Channel, by name).
    /// </summary>
    public enum StereoChannel
    {
        Stereo,
        Left,
        Right
    }
}
