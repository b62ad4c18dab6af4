using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Torrino.Shared.EventArg;
using Torrino.Shared.Player.App;
using Torrino.Shared.Web;

namespace Torrino.Shared.Server
{
    /// <summary>
    /// The player-wide events the server raises for the commands it gets at check-in, and the
    /// change marks the zones set for the local web page.
    /// </summary>
    public static class PlayerEventHandler
    {
        private static readonly ConcurrentDictionary<int, long> ZoneChanges = new ConcurrentDictionary<int, long>();

        public static event EventHandler<PlayerEventArgs> ReloadSettingsEvent;

        public static event CreateStatusMessage CreateStatusMessageEvent;

        public static event EventHandler<RestartOsEventArgs> RestartOperatingSystemEvent;

        public static event MasterVolumeChanged MasterVolumeChangedEvent;

        public static event SubmitNetworkInformation SubmitNetworkInformationEvent;

        /// <summary>
        /// The zone's status (what plays, its state) has changed.
        /// </summary>
        public static void OnPlayerStatus(int channelIndex)
        {
            MarkChanged(channelIndex);
        }

        /// <summary>
        /// What the web page shows of the zone has changed.
        /// </summary>
        public static void OnRemoteRefresh(int channelIndex)
        {
            MarkChanged(channelIndex);
        }

        /// <summary>
        /// The zone has a new message; the web page shows the zone's last message.
        /// </summary>
        public static void OnRemoteNotification(object sender, NotificationEventArgs e)
        {
            if (sender is SharedPlayerChannel channel && channel.Settings != null)
            {
                MarkChanged(channel.Settings.Index);
            }
        }

        /// <summary>
        /// Counts the changes of a zone, so the web page knows when to fetch its status again.
        /// </summary>
        internal static long Changes(int channelIndex)
        {
            return ZoneChanges.TryGetValue(channelIndex, out var count) ? count : 0;
        }

        internal static void RaiseReloadSettings(PlayerEventArgs e)
        {
            ReloadSettingsEvent?.Invoke(null, e);
        }

        internal static void RaiseRestartOperatingSystem(RestartOsEventArgs e)
        {
            RestartOperatingSystemEvent?.Invoke(null, e);
        }

        /// <summary>
        /// Returns the volume the handler gives, or null with no handler.
        /// </summary>
        internal static int? RaiseMasterVolumeChanged(PlayerEventArgs e)
        {
            return MasterVolumeChangedEvent?.Invoke(null, e);
        }

        internal static string RaiseSubmitNetworkInformation(PlayerEventArgs e)
        {
            return SubmitNetworkInformationEvent?.Invoke(null, e);
        }

        /// <summary>
        /// Joins the entries of every handler.
        /// </summary>
        internal static List<PlayerMessage> RaiseCreateStatusMessage()
        {
            var messages = new List<PlayerMessage>();
            var handlers = CreateStatusMessageEvent;
            if (handlers == null) return messages;
            foreach (CreateStatusMessage handler in handlers.GetInvocationList())
            {
                var result = handler(null, EventArgs.Empty);
                if (result != null) messages.AddRange(result);
            }
            return messages;
        }

        private static void MarkChanged(int channelIndex)
        {
            ZoneChanges.AddOrUpdate(channelIndex, 1, (key, count) => count + 1);
        }
    }
}
