using Un4seen.Bass;

namespace Torrino.Shared.Video
{
    public class BassHelper
    {
        /// <summary>
        /// Maps a zone's BASS channel id to the speakers its stream is sent to: 1 the front left
        /// speaker, 2 the front right one; any other id plays in stereo on both.
        /// </summary>
        public BASSFlag GetBassFlagFromBalance(int bassChannelId)
        {
            switch (bassChannelId)
            {
                case 1:
                    return BASSFlag.BASS_SPEAKER_FRONTLEFT;
                case 2:
                    return BASSFlag.BASS_SPEAKER_FRONTRIGHT;
                default:
                    return BASSFlag.BASS_DEFAULT;
            }
        }
    }
}
