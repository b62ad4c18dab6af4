using System;

namespace Torrino.Shared.EventArg
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(int channelIndex, int type, string title, string message)
        {
            ChannelIndex = channelIndex;
            Type = type;
            Title = title;
            Message = message;
        }

        public int ChannelIndex { get; }

        public int Type { get; }

        public string Title { get; }

        public string Message { get; }
    }
}
