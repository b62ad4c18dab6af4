/*
 * Windows-side extension of the shared server that answers player events. It builds status
 * messages describing the platform and each channel's audio and video outputs, returns network
 * details, applies master volume changes, reloads and saves downloader settings, and launches an
 * external patch program before exiting. Start links these handlers to the static
 * PlayerEventHandler after the base server starts, and Stop unlinks them after the base server
 * stops. Each handler catches its own exceptions and logs them under SourceThread.Server,
 * returning a fallback value where the event expects one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Torrino.Shared.Configuration;
using Torrino.Shared.Device;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Server;
using Torrino.Shared.Web;


namespace DownloadPlayerWindows
{
    public class NativeServer : SharedServer

    {
        public NativeServer(GeneralConfiguration config) : base(config)
        {
        }

        /// <summary>
        /// Handlers are linked after the base server has started. Stop reverses this, stopping the
        /// base server before unlinking.
        /// </summary>
        public override void Start(WebApiClientConnectionSettings settings)
        {
            base.Start(settings);
            LinkEvents();
        }

        public override void Stop()
        {
            base.Stop();
            UnlinkEvents();
        }

        /// <summary>
        /// Base handlers are linked first, then the native ones. If one subscription throws, the
        /// subscriptions made before it stay attached and the failure is only logged. Because +=
        /// adds a delegate each time it runs, calling this twice without UnlinkEvents attaches each
        /// handler twice.
        /// </summary>
        public override void LinkEvents()
        {
            base.LinkEvents();
            try
            {
                PlayerEventHandler.ReloadSettingsEvent += PlayerEventHandler_ReloadSettingsEvent;
                PlayerEventHandler.CreateStatusMessageEvent += PlayerEventHandler_CreateStatusMessageEvent;
                PlayerEventHandler.RestartOperatingSystemEvent += PlayerEventHandler_RestartOperatingSystemEvent;
                PlayerEventHandler.MasterVolumeChangedEvent += PlayerEventHandler_MasterVolumeChanged;
                PlayerEventHandler.SubmitNetworkInformationEvent += PlayerEventHandler_SubmitNetworkInformation;
            }
            catch (Exception e)
            {
                LogWriter.WriteLine("LinkEvents " + e.Message, LogMode.Error, SourceThread.Server);
            }
        }

        /// <summary>
        /// Mirrors LinkEvents: the base handlers are removed first, then the five native handlers,
        /// in the same order they were added.
        /// </summary>
        public override void UnlinkEvents()
        {
            base.UnlinkEvents();
            try
            {
                PlayerEventHandler.ReloadSettingsEvent -= PlayerEventHandler_ReloadSettingsEvent;
                PlayerEventHandler.CreateStatusMessageEvent -= PlayerEventHandler_CreateStatusMessageEvent;
                PlayerEventHandler.RestartOperatingSystemEvent -= PlayerEventHandler_RestartOperatingSystemEvent;
                PlayerEventHandler.MasterVolumeChangedEvent -= PlayerEventHandler_MasterVolumeChanged;
                PlayerEventHandler.SubmitNetworkInformationEvent -= PlayerEventHandler_SubmitNetworkInformation;
            }
            catch (Exception e)
            {
                LogWriter.WriteLine("UnlinkEvents " + e.Message, LogMode.Error, SourceThread.Server);
            }
        }

        /// <summary>
        /// Channel 0 carries the platform entries: the OS version and a fixed power state of "1".
        /// Every channel from index 1 to Count-1 then gets one audio entry and one video entry, so
        /// with three channels, indices 1 and 2 are reported. Each entry has its own try, so a
        /// failing value adds an Error entry for that channel and the remaining entries are still
        /// built.
        /// </summary>
        private List<PlayerMessage> PlayerEventHandler_CreateStatusMessageEvent(object sender, EventArgs e)
        {
            var message = new MessageBuilder();
            var channelId = 0;
            try
            {
                LogWriter.WriteLine("CreateNativeStatusMessageEvent ", LogMode.Verbose, SourceThread.Server);
                try
                {
                    message.Add(channelId, PlayerMessages.PlatformVersion, Environment.OSVersion.Version.ToString());
                }
                catch (Exception exception)
                {
                    message.Add(channelId, PlayerMessages.Error, "Unable to get platform version. " + exception.Message);
                    LogWriter.WriteLine("CreateNativeStatusMessageEvent " + exception.Message, LogMode.Error, SourceThread.Server);
                }

                try
                {
                    message.Add(channelId, PlayerMessages.PowerState, "1");
                }
                catch (Exception exception)
                {
                    message.Add(channelId, PlayerMessages.PowerState, exception.Message);
                }

                // With no channel list, only the two platform entries are returned.
                if (DownloadPlayer.Channels == null) return message.Messages;
                for (channelId = 1; channelId < DownloadPlayer.Channels.Count; channelId++)
                {
                    try
                    {
                        // Ivideo output reports "renderer|balance|crossfade duration". Other modes
                        // report "renderer (bass device id)|bass channel id|crossfade duration".
                        if (DownloadPlayer.Channels[channelId].Settings.VideoOutputMode == Torrino.Shared.Video.PlayerOutputMode.Ivideo || DownloadPlayer.Channels[channelId].Settings.VideoOutputMode == Torrino.Shared.Video.PlayerOutputMode.Ivideo)
                            message.Add(channelId,
                                PlayerMessages.AudioConnection,
                                DownloadPlayer.Channels[channelId].Settings.AudioRenderer + "|" +
                                DownloadPlayer.Channels[channelId].Settings.Balance + "|" +
                                DownloadPlayer.Channels[channelId].Settings.CrossFade.Duration);

                        else
                            message.Add(channelId,
                                PlayerMessages.AudioConnection,
                                DownloadPlayer.Channels[channelId].Settings.AudioRenderer + " (" + DownloadPlayer.Channels[channelId].Settings.BassDeviceId + ")|" +
                                DownloadPlayer.Channels[channelId].Settings.BassChannelId + "|" +
                                DownloadPlayer.Channels[channelId].Settings.CrossFade.Duration);

                    }
                    catch (Exception exception)
                    {
                        message.Add(channelId, PlayerMessages.Error, "Unable to get audio connection. " + exception.Message);
                        LogWriter.WriteLine("CreateSharedStatusMessage " + exception.Message, LogMode.Error, SourceThread.Server);
                    }

                    try
                    {
                        // The format is "mode|screen|widthxheight|XxY|ForceResolution". For a
                        // channel that is not a NativePlayer, width and height are null and are
                        // formatted as empty strings, so that slot reads just "x".
                        message.Add(channelId,
                            PlayerMessages.VideoConnection,
                            string.Format("{0}|{1}|{2}x{3}|{4}x{5}|{6}",
                                DownloadPlayer.Channels[channelId].Settings.VideoOutputMode,
                                DownloadPlayer.Channels[channelId].Settings.ScreenIndex,
                                (DownloadPlayer.Channels[channelId]  as NativePlayer)?.PlayControl.VideoWindowSize.Width,
                                (DownloadPlayer.Channels[channelId] as NativePlayer)?.PlayControl.VideoWindowSize.Height,
                                DownloadPlayer.Channels[channelId].Settings.LocationX,
                                DownloadPlayer.Channels[channelId].Settings.LocationY,
                                DownloadPlayer.Channels[channelId].Settings.ForceResolution)

                            );
                    }
                    catch (Exception exception)
                    {
                        message.Add(channelId, PlayerMessages.Error, "Unable to get video connection. " + exception.Message);
                        LogWriter.WriteLine("CreateSharedStatusMessage " + exception.Message, LogMode.Error, SourceThread.Server);
                    }
                }
            }
            catch (Exception exception)
            {
                // Entries added before an unexpected failure are kept and returned below.
                LogWriter.WriteLine("ServerProcess Status " + exception.Message, LogMode.Error, SourceThread.Server);
            }
            return message.Messages;
        }

        /// <summary>
        /// Returns the wifi details, read only when /usr/bin/check_wifi exists, followed by a
        /// newline and the wifi MAC address message. Without that file, the result begins with the
        /// newline. Any failure returns an empty string.
        /// </summary>
        private string PlayerEventHandler_SubmitNetworkInformation(object sender, PlayerEventArgs e)
        {
            try
            {
                var wifiInfo = string.Empty;
                // Is a wifi module installed
                if (File.Exists("/usr/bin/check_wifi"))
                {
                    wifiInfo = NetworkDevice.GetWifiStats().Details;
                }

                return wifiInfo + "\n" + NetworkDevice.GetWifiNetworkMacAddressMessage();
            }
            catch (Exception exception) 
            {
                LogWriter.WriteLine("PlayerEventHandler_SubmitNetworkInformation " + exception.Message, LogMode.Error, SourceThread.Server);
                return string.Empty;
            }
        }

        /// <summary>
        /// Starts DownloadPatch.exe through the shell from the folder of the running assembly, then
        /// flags the app for shutdown and exits the message loop.
        /// </summary>
        private void PlayerEventHandler_RestartOperatingSystemEvent(object sender, RestartOsEventArgs e)
        {
            try
            {
                var folderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // GetDirectoryName returns null for a root path, and nothing is launched in that
                // case.
                if (folderPath == null) return;
                // If the patch program is missing, this is logged and the app keeps running.
                if (!File.Exists(Path.Combine(folderPath, "DownloadPatch.exe")))
                {
                    LogWriter.WriteLine("PlayerEventHandler_RestartOperatingSystemEvent DownloadPatch.exe not found.", LogMode.Error, SourceThread.Server);
                    return;
                }
                var processInfo = new ProcessStartInfo
                {
                    WorkingDirectory = folderPath,
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Normal,
                    FileName = "DownloadPatch.exe"
                };
                Process.Start(processInfo);
                DownloadPlayer.ModeShutdownApp = true;
          
                Application.Exit();
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("PlayerEventHandler_RestartOperatingSystemEvent " + exception.Message, LogMode.Error, SourceThread.Server);
            }
        }

        /// <summary>
        /// ExtraData is parsed as an integer, stored as the MasterVolume of the event's channel,
        /// saved, and returned. For example, "75" on channel 2 sets that channel to 75 and returns
        /// 75. If storing or saving fails, the parsed value is still returned.
        /// </summary>
        private int PlayerEventHandler_MasterVolumeChanged(object sender, PlayerEventArgs e)
        {
            try
            {
                DownloadPlayer.Channels[e.Channel].Settings.MasterVolume = Convert.ToInt32(e.ExtraData);
                DownloadPlayer.SaveSettings(e.Channel);

                return Convert.ToInt32(e.ExtraData);
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("ServerProcess PlayerEventHandler_SetMasterVolume " + exception.Message, LogMode.Error, SourceThread.Server);
                return Convert.ToInt32(e.ExtraData);
            }
        }

        /// <summary>
        /// Passes the result of DownloaderSettings.Clone() to ServerSettings.Download, then saves
        /// settings with index 0. If Download throws, the save is skipped and the error is logged.
        /// </summary>
        private void PlayerEventHandler_ReloadSettingsEvent(object sender, PlayerEventArgs e)
        {
            try
            {
                ServerSettings.Download(DownloadPlayer.DownloaderSettings.Clone());
                DownloadPlayer.SaveSettings(0);
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("ServerProcess PlayerEventHandler_ReloadSettingsEvent " + exception.Message, LogMode.Error, SourceThread.Server);
            }
        }
    }
}
