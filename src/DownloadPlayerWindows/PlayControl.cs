// Stand-in for the zone's renderer: a renderer is not rebuilt, so what the zone shows is logged.
using System.Drawing;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;

namespace DownloadPlayerWindows
{
    public class PlayControl
    {
        private readonly int _channelIndex;

        public PlayControl(int channelIndex)
        {
            _channelIndex = channelIndex;
        }

        /// <summary>
        /// No window is opened, so the size stays empty.
        /// </summary>
        public Size VideoWindowSize { get; }

        public void Show(PlayItem item, string layer)
        {
            string text;
            switch (item.MediaType)
            {
                case PlayItemType.Rss:
                    text = "Ticker " + item.ExtraData;
                    break;
                case PlayItemType.Osd:
                case PlayItemType.TrackInfo:
                    text = item.MediaType + (item.IsVisible ? " " + item.Artist + " - " + item.Title : " hidden");
                    break;
                default:
                    text = item.MediaType + " " + item.FileName + " " + item.ExtraData;
                    break;
            }

            LogWriter.WriteLine(_channelIndex, "Display " + layer + " " + text.TrimEnd(), LogMode.Information, SourceThread.Video);
        }

        public void ToggleVideoWindow()
        {
            LogWriter.WriteLine(_channelIndex, "Display video window toggled", LogMode.Information, SourceThread.Video);
        }
    }
}
