/*
 * Notification event arguments, built from channel index, type, title and message.
 */
using System;

namespace Torrino.Shared.EventArg
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(int channelIndex, int type, string title, string message)
        {
        }
    }
}
