/*
 * Holds shared string constants: one UI label and one genre marker value.
 */
namespace Torrino.Shared.Common
{
    public static class SharedUi
    {
        public const string UiCreatePlaylist = "Create Playlist";

        public const string ExceptionGenreSilence = "SILENCE";
    }
}
