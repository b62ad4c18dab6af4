using System;
using System.Collections.Generic;
using Torrino.Shared.EventArg;
using Torrino.Shared.Web;

namespace Torrino.Shared.Server
{
    /// <summary>
    /// The player-wide events the server raises for the commands it gets at check-in, and the
    /// zones' notices for remote clients.
    /// </summary>
    public static class PlayerEventHandler
    {
        public static event EventHandler<PlayerEventArgs> ReloadSettingsEvent;

        public static event CreateStatusMessage CreateStatusMessageEvent;

        public static event EventHandler<RestartOsEventArgs> RestartOperatingSystemEvent;

        public static event MasterVolumeChanged MasterVolumeChangedEvent;

        public static event SubmitNetworkInformation SubmitNetworkInformationEvent;

        /// <summary>
        /// The zone's status has changed. Remote clients poll the web endpoint, so nothing is pushed.
        /// </summary>
        public static void OnPlayerStatus(int channelIndex)
        {
        }

        /// <summary>
        /// What remote clients show of the zone has changed; they poll, so nothing is pushed.
        /// </summary>
        public static void OnRemoteRefresh(int channelIndex)
        {
        }

        /// <summary>
        /// The zone has a new message; the web endpoint lists each zone's last message.
        /// </summary>
        public static void OnRemoteNotification(object sender, NotificationEventArgs e)
        {
        }

        internal static void RaiseReloadSettings(PlayerEventArgs e)
        {
            ReloadSettingsEvent?.Invoke(null, e);
        }

        internal static void RaiseRestartOperatingSystem(RestartOsEventArgs e)
        {
            RestartOperatingSystemEvent?.Invoke(null, e);
        }

        internal static void RaiseMasterVolumeChanged(PlayerEventArgs e)
        {
            MasterVolumeChangedEvent?.Invoke(null, e);
        }

        internal static string RaiseSubmitNetworkInformation(PlayerEventArgs e)
        {
            return SubmitNetworkInformationEvent?.Invoke(null, e);
        }

        /// <summary>
        /// The entries the (NativeServer's) handler gives, or none without a handler.
        /// </summary>
        internal static List<PlayerMessage> RaiseCreateStatusMessage()
        {
            return CreateStatusMessageEvent?.Invoke(null, EventArgs.Empty) ?? new List<PlayerMessage>();
        }
    }
}
