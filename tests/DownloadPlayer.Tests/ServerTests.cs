/*
 * Checks the player's check-in with an in-process PlayerService.Service on a free loopback port,
 * and the local HTTP endpoint the server opens on GeneralSettings.HttpPort. A test writes
 * commands.json into the service folder, then starts the server, and the first check-in fetches
 * those commands; the service writes what it received to checkin.log, which the assertions read.
 * Whether a zone got a command is read from the private _channelCommand field of the single zone
 * at list index 1, and refusals from messages caught through LogWriter's static event. The static
 * DownloadPlayer settings, channels and server are set for each test and reset in Dispose, and the
 * "Player" collection keeps these tests from running in parallel with the other classes that share
 * those statics.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using DownloadPlayerWindows;
using Torrino.Shared.Configuration;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Torrino.Shared.Player.Command;
using Torrino.Shared.Server;
using Torrino.Shared.Web;
using Xunit;

using static DownloadPlayerTests.TestSupport;

namespace DownloadPlayerTests
{
    /// <summary>
    /// The check-in with the central service (its stand-in, run in-process) and the local web endpoint.
    /// </summary>
    [Collection("Player")]
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// Per-test temporary folder. It holds the log file and the service folder, and as
        /// ApplicationPath it is also where the zone's zone1.cfg is written.
        /// </summary>
        private readonly string _folder;
        private readonly PlayerService.Service _service;
        /// <summary>
        /// FreePort briefly binds port 0 on loopback and releases it, so the port is free when
        /// chosen and the service binds it in the constructor.
        /// </summary>
        private readonly int _servicePort = FreePort();
        /// <summary>
        /// Concurrent queue because log messages can be raised on the server's threads while the
        /// test thread polls the queue in WaitFor.
        /// </summary>
        private readonly ConcurrentQueue<string> _log = new ConcurrentQueue<string>();
        private readonly SharedPlayerChannel _zone;
        /// <summary>
        /// Set only by StartServer, so it stays null in a test that never starts a server; Dispose
        /// allows for that.
        /// </summary>
        private SharedServer _server;

        public ServerTests()
        {
            _folder = Path.Combine(Path.GetTempPath(), "ServerTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            // LogWriter is static, so the log file is pointed at this test's folder before
            // anything logs.
            LogWriter.LogFile = Path.Combine(_folder, "DownloadPlayer.log");
            // The handler must be removed in Dispose, or a finished test instance would keep
            // collecting lines from later tests.
            LogWriter.LogChangedEvent += LogWriter_LogChangedEvent;

            _service = new PlayerService.Service(Path.Combine(_folder, "service"), _servicePort);
            // The service folder must exist before Queue writes commands.json into it.
            Directory.CreateDirectory(_service.Folder);
            _service.Start();

            // A second free port for the player's own web endpoint. ApplicationPath is the folder
            // where SaveChannelSettings later writes zone1.cfg.
            DownloadPlayer.GeneralSettings = new GeneralSettings
            {
                HttpIp = "127.0.0.1",
                HttpPort = FreePort(),
                LicenceKey = "TESTKEY",
                ApplicationPath = _folder
            };
            _zone = new SharedPlayerChannel(new PlayerSettings
            {
                Index = 1, ZoneName = "Shop floor", MasterVolume = 80,
                AudioRenderer = "Bass", BassDeviceId = 2, BassChannelId = 1, CrossFade = new CrossFade { Duration = 3 }
            });
            // Slot 0 is null so that the list index equals the zone's Index of 1; commands for
            // zone 0 or 7 find no zone and are refused.
            DownloadPlayer.Channels = new List<SharedPlayerChannel> { null, _zone };
        }

        public void Dispose()
        {
            // The player's server is stopped before the service it checks in with.
            _server?.Stop();
            _service.Stop();
            LogWriter.LogChangedEvent -= LogWriter_LogChangedEvent;
            DownloadPlayer.Channels = null;
        }

        [Fact]
        public void CheckIn_SendsStatusAndCarriesOutQueuedMasterVolume()
        {
            // Queued before the server starts, so the very first check-in fetches it.
            Queue("[{\"ZoneIndex\":1,\"Command\":\"MasterVolume\",\"Values\":[\"40\"]}]");

            StartServer(new NativeServer(DownloadPlayer.GeneralSettings), ServiceUrl());

            // The check-in happens off the test thread, so the test polls for up to 15 seconds for
            // the volume to change from 80 to 40.
            Assert.True(WaitFor(() => _zone.Settings.MasterVolume == 40), "the queued master volume was not set");
            Assert.True(_server.Online);
            var checkIn = File.ReadAllText(Path.Combine(_service.Folder, "checkin.log"));
            Assert.Contains("TESTKEY", checkIn);
            Assert.Contains("\"MessageType\":\"PlatformVersion\"", checkIn);
            // The format NativeServer's comment gives: renderer "Bass", device 2, channel 1 and crossfade 3.
            Assert.Contains("\"ChannelIndex\":1,\"MessageType\":\"AudioConnection\",\"Value\":\"Bass (2)|1|3\"", checkIn);
        }

        [Fact]
        public void CheckIn_HandsZoneCommandToZoneAndRefusesBadZoneIndex()
        {
            // The entry for the unknown zone 7 comes first, so this also shows that one refused
            // entry does not stop the entries after it.
            Queue("[{\"ZoneIndex\":7,\"Command\":\"Next\",\"Values\":[]},{\"ZoneIndex\":1,\"Command\":\"Next\",\"Values\":[]}]");

            StartServer(new SharedServer(DownloadPlayer.GeneralSettings), ServiceUrl());

            Assert.True(WaitFor(() => Pending(_zone).Command == PlayerCommands.Next), "zone 1 did not get Next");
            Assert.Contains(_log, line => line.Contains("Next refused, no zone with index 7"));
        }

        [Fact]
        public void CheckIn_SendsNetworkInformationAnswerBack()
        {
            // ZoneIndex 0 is not a zone. The answer travels back to the service, so the test waits
            // until checkin.log exists and contains the message.
            Queue("[{\"ZoneIndex\":0,\"Command\":\"NetworkInformation\",\"Values\":[]}]");

            StartServer(new NativeServer(DownloadPlayer.GeneralSettings), ServiceUrl());

            var checkInLog = Path.Combine(_service.Folder, "checkin.log");
            Assert.True(WaitFor(() => File.Exists(checkInLog) && File.ReadAllText(checkInLog).Contains("\"MessageType\":\"NetworkInformation\"")),
                "the network information answer was not sent");
        }

        [Fact]
        public void Online_FalseWhenTheServiceIsNotReached()
        {
            // A fresh free port that nothing listens on, so the check-in cannot connect.
            StartServer(new SharedServer(DownloadPlayer.GeneralSettings), "http://127.0.0.1:" + FreePort() + "/");

            Assert.True(WaitFor(() => _log.Any(line => line.Contains("the service was not reached"))));
            Assert.False(_server.Online);
        }

        [Fact]
        public void WebEndpoint_PostedZoneCommandReachesTheZone()
        {
            StartServer(new SharedServer(DownloadPlayer.GeneralSettings), ServiceUrl());

            // The root page must link to the zones API.
            var page = Request("GET", "/", null, out var pageStatus);
            var answer = Request("POST", "/api/zones/1/command", "{\"Command\":\"Next\",\"Values\":[]}", out var status);

            Assert.Equal(HttpStatusCode.OK, pageStatus);
            Assert.Contains("/api/zones", page);
            // Only the non-null channel is listed, hence Single.
            var zones = Newtonsoft.Json.Linq.JArray.Parse(Request("GET", "/api/zones", null, out _));
            Assert.Equal("Shop floor", (string)zones.Single()["Name"]);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Contains("\"Accepted\":true", answer);
            Assert.Equal(PlayerCommands.Next, Pending(_zone).Command);

            // A list of values, such as a user playlist's tracks, reaches the zone as a string[].
            Request("POST", "/api/zones/1/command", "{\"Command\":\"SaveAppendPlaylist\",\"Values\":[\"Mine\",[\"a.wav\",\"b.wav\"]]}", out status);
            Assert.Equal(HttpStatusCode.OK, status);
            // The inner JSON array in Values becomes a string[] at Params[1], behind the playlist
            // name at Params[0].
            Assert.Equal(new[] { "a.wav", "b.wav" }, (string[])Pending(_zone).Params[1]);

            // An object reaches the zone as the type its command reads: here settings that land in the zone's file.
            Request("POST", "/api/zones/1/command", "{\"Command\":\"SaveChannelSettings\",\"Values\":[{\"Mastervolume\":\"55\"}]}", out status);
            Assert.Equal(HttpStatusCode.OK, status);
            // RunCommand carries out the pending command on the test thread, so the settings file
            // is written before the next assertion reads it.
            SharedPlayerChannel.RunCommand(_zone, Pending(_zone));
            Assert.Contains("Mastervolume=55", File.ReadAllText(Path.Combine(_folder, "zone1.cfg")));
        }

        [Theory]
        [InlineData(0, "Next", "refused, no zone with index 0")]
        [InlineData(1, "Dance", "refused, unknown command Dance")]
        public void WebEndpoint_RefusesBadZoneOrCommand(int zoneIndex, string command, string logged)
        {
            StartServer(new SharedServer(DownloadPlayer.GeneralSettings), ServiceUrl());

            var answer = Request("POST", "/api/zones/" + zoneIndex + "/command", "{\"Command\":\"" + command + "\"}", out var status);

            // A refused command gives 400 with Accepted false, writes the log line, and leaves the
            // zone's pending command at None.
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Contains("\"Accepted\":false", answer);
            Assert.Contains(_log, line => line.Contains(logged));
            Assert.Equal(PlayerCommands.None, Pending(_zone).Command);
        }

        private void StartServer(SharedServer server, string serviceUrl)
        {
            // Assigned to the static DownloadPlayer.Server before Start, so code that reaches the
            // server through DownloadPlayer sees this instance from the first check-in.
            _server = server;
            DownloadPlayer.Server = server;
            server.Start(new WebApiClientConnectionSettings { BaseUrl = serviceUrl, TimeoutInMilliseconds = 5000 });
        }

        private void Queue(string commandsJson)
        {
            // Must run before StartServer for the first check-in to see the commands.
            File.WriteAllText(Path.Combine(_service.Folder, "commands.json"), commandsJson);
        }

        private string ServiceUrl()
        {
            return "http://127.0.0.1:" + _servicePort + "/";
        }

        /// <summary>
        /// Returns the response body and gives its status through the out parameter. Status codes
        /// that raise a WebException carrying a response, such as the 400 refusals, are read rather
        /// than thrown; a failure with no response still throws.
        /// </summary>
        private static string Request(string method, string path, string body, out HttpStatusCode status)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + DownloadPlayer.GeneralSettings.HttpPort + path);
            request.Method = method;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = "application/json";
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException exception) when (exception.Response != null)
            {
                response = (HttpWebResponse)exception.Response;
            }

            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                status = response.StatusCode;
                return reader.ReadToEnd();
            }
        }

        private static ChannelCommand Pending(SharedPlayerChannel zone)
        {
            // Reads the private pending-command field by reflection. It holds PlayerCommands.None
            // until a command is handed to the zone.
            return (ChannelCommand)typeof(SharedPlayerChannel).GetField("_channelCommand", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(zone);
        }

        private void LogWriter_LogChangedEvent(object sender, LogEventArgs e)
        {
            _log.Enqueue(e.Message);
        }

        /// <summary>
        /// Every wait in this class allows 15 seconds.
        /// </summary>
        private static bool WaitFor(Func<bool> condition) => WaitUntil(condition, 15);
    }
}
