using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torrino.Shared.Configuration;
using Torrino.Shared.Device;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Torrino.Shared.Web;
using Torrino.Shared.Web.Interfaces;

namespace Torrino.Shared.Server
{
    /// <summary>
    /// Checks in with the central service on its own thread and carries out the commands the
    /// service returns; also runs the local web endpoint on HttpIp:HttpPort.
    /// </summary>
    public class SharedServer
    {
        /// <summary>
        /// Seconds between two regular check-ins.
        /// </summary>
        private const int CheckInSeconds = 60;

        /// <summary>
        /// Seconds from Start to the first check-in, so that a subclass links its handlers after
        /// base.Start before any command comes back.
        /// </summary>
        private const int FirstCheckInSeconds = 2;

        private readonly GeneralConfiguration _config;
        private readonly AutoResetEvent _checkInRequest = new AutoResetEvent(false);
        private readonly List<PlayerMessage> _pendingMessages = new List<PlayerMessage>();
        private IPlayerApi _playerApi;
        private WebEndpoint _webEndpoint;
        private Thread _serverThread;
        private volatile bool _running;

        public SharedServer(GeneralConfiguration config)
        {
            _config = config;
        }

        /// <summary>
        /// True when the last check-in reached the service.
        /// </summary>
        public bool Online { get; private set; }

        public virtual void Start(WebApiClientConnectionSettings settings)
        {
            try
            {
                _playerApi = new PlayerApi(settings);
                _webEndpoint = new WebEndpoint(_config.HttpIp, _config.HttpPort);
                _webEndpoint.Start();

                _running = true;
                _serverThread = new Thread(ServerProcess) { IsBackground = true, Name = "Server" };
                _serverThread.Start();
                LogWriter.WriteLine("Server started, check-in with " + settings.BaseUrl, LogMode.Information, SourceThread.Server);
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("Server Start " + exception.Message, LogMode.Error, SourceThread.Server);
            }
        }

        public virtual void Stop()
        {
            try
            {
                _running = false;
                _checkInRequest.Set();
                _serverThread?.Join(TimeSpan.FromSeconds(30));
                _webEndpoint?.Stop();
                LogWriter.WriteLine("Server stopped", LogMode.Information, SourceThread.Server);
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("Server Stop " + exception.Message, LogMode.Error, SourceThread.Server);
            }
        }

        /// <summary>
        /// The shared server has no handlers of its own; subclasses add theirs to PlayerEventHandler.
        /// </summary>
        public virtual void LinkEvents()
        {
        }

        public virtual void UnlinkEvents()
        {
        }

        /// <summary>
        /// Checks in at once, without waiting for the cycle.
        /// </summary>
        public void RequestCheckIn()
        {
            _checkInRequest.Set();
        }

        /// <summary>
        /// Brings the regular check-in forward to now.
        /// </summary>
        public void RequestNormalCheckIn()
        {
            _checkInRequest.Set();
        }

        private void ServerProcess()
        {
            _checkInRequest.WaitOne(TimeSpan.FromSeconds(FirstCheckInSeconds));
            while (_running)
            {
                CheckIn();
                _checkInRequest.WaitOne(TimeSpan.FromSeconds(CheckInSeconds));
            }
        }

        /// <summary>
        /// Sends the status messages (and any answer waiting to go) and carries out the commands
        /// that come back.
        /// </summary>
        private void CheckIn()
        {
            try
            {
                var messages = PlayerEventHandler.RaiseCreateStatusMessage();
                messages.AddRange(_pendingMessages);
                _pendingMessages.Clear();

                LogWriter.WriteLine("CheckIn " + messages.Count + " messages", LogMode.Verbose, SourceThread.Server);
                var commands = _playerApi.SubmitPlayerStatus(_config.LicenceKey, MacAddress(_config), messages);
                Online = commands != null;
                if (commands == null)
                {
                    LogWriter.WriteLine("CheckIn the service was not reached", LogMode.Warning, SourceThread.Server);
                    return;
                }

                foreach (var command in commands)
                {
                    RunCommand(command);
                }
            }
            catch (Exception exception)
            {
                Online = false;
                LogWriter.WriteLine("CheckIn " + exception.Message, LogMode.Error, SourceThread.Server);
            }
        }

        private void RunCommand(PlayerCommand command)
        {
            try
            {
                var values = command.Values ?? new List<string>();
                LogWriter.WriteLine(command.ZoneIndex, "CheckIn command " + command.Command + " " + string.Join(",", values), LogMode.Information, SourceThread.Server);
                switch (command.Command)
                {
                    case "ReloadSettings":
                        PlayerEventHandler.RaiseReloadSettings(new PlayerEventArgs { Channel = command.ZoneIndex });
                        break;
                    case "Restart":
                        PlayerEventHandler.RaiseRestartOperatingSystem(new RestartOsEventArgs());
                        break;
                    case "MasterVolume":
                        PlayerEventHandler.RaiseMasterVolumeChanged(new PlayerEventArgs { Channel = command.ZoneIndex, ExtraData = values.FirstOrDefault() });
                        break;
                    case "NetworkInformation":
                        var information = PlayerEventHandler.RaiseSubmitNetworkInformation(new PlayerEventArgs { Channel = command.ZoneIndex });
                        _pendingMessages.Add(new PlayerMessage { ChannelIndex = command.ZoneIndex, MessageType = "NetworkInformation", Value = information });
                        // The answer goes with the next check-in, which is brought forward.
                        _checkInRequest.Set();
                        break;
                    default:
                        RunZoneCommand(command.ZoneIndex, command.Command, values);
                        break;
                }
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine(command.ZoneIndex, "CheckIn command " + command.Command + " " + exception.Message, LogMode.Error, SourceThread.Server);
            }
        }

        /// <summary>
        /// Hands a PlayerCommands name with its values to zone zoneIndex; refuses an unknown
        /// command or a zone that does not exist. Used by the check-in and the web endpoint.
        /// </summary>
        internal static bool RunZoneCommand(int zoneIndex, string commandName, IEnumerable<object> values)
        {
            if (!Enum.TryParse(commandName, out PlayerCommands playerCommand))
            {
                LogWriter.WriteLine(zoneIndex, "Command refused, unknown command " + commandName, LogMode.Error, SourceThread.Server);
                return false;
            }

            var zone = Zone(zoneIndex);
            if (zone == null)
            {
                LogWriter.WriteLine(zoneIndex, "Command " + commandName + " refused, no zone with index " + zoneIndex, LogMode.Error, SourceThread.Server);
                return false;
            }

            zone.RequestCommand(playerCommand, (values ?? new object[0]).ToArray());
            return true;
        }

        /// <summary>
        /// Zone zoneIndex (1 and up), or null when there is none.
        /// </summary>
        internal static SharedPlayerChannel Zone(int zoneIndex)
        {
            var channels = DownloadPlayer.Channels;
            return zoneIndex < 1 || zoneIndex >= channels.Count ? null : channels[zoneIndex];
        }

        /// <summary>
        /// The MAC address sent to the central service: the setting (key Macaddress, MachineKey) when given,
        /// else that of the machine's first interface that is up.
        /// </summary>
        internal static string MacAddress(GeneralConfiguration config)
        {
            return string.IsNullOrEmpty(config.MachineKey) ? NetworkDevice.GetMacAddress() : config.MachineKey;
        }
    }
}
