using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Torrino.Shared.Common;
using Torrino.Shared.Configuration;
using Torrino.Shared.Device;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;

namespace Torrino.Shared.Server
{
    /// <summary>
    /// The local web endpoint on HttpIp:HttpPort: the page at / and the JSON calls IRemoteApi names.
    /// Zones are addressed by index (1 and up).
    /// </summary>
    public class WebEndpoint
    {
        /// <summary>
        /// Ignoring reference loops means an object that points back to itself is written once
        /// instead of failing serialization. Enums are written as their names, not as numbers.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new StringEnumConverter() }
        };

        /// <summary>
        /// The type a command reads from a JSON object (or list of objects) it is given.
        /// </summary>
        private static readonly Dictionary<string, Type> ObjectValues = new Dictionary<string, Type>
        {
            { nameof(PlayerCommands.SetAudioCard), typeof(AudioCard) },
            { nameof(PlayerCommands.SaveChannelSettings), typeof(ChannelSettings) },
            { nameof(PlayerCommands.ResyncUserPlaylists), typeof(List<ZonePlaylist>) }
        };

        private readonly HttpListener _listener = new HttpListener();
        private Thread _listenerThread;

        public WebEndpoint(string httpIp, int httpPort)
        {
            _listener.Prefixes.Add("http://" + httpIp + ":" + httpPort + "/");
        }

        public void Start()
        {
            try
            {
                // The listener must start before the thread does, because Listen ends as soon as
                // IsListening is false.
                _listener.Start();
                // A background thread does not keep the process alive once the rest of it has
                // ended.
                _listenerThread = new Thread(Listen) { IsBackground = true, Name = "WebEndpoint" };
                _listenerThread.Start();
                LogWriter.WriteLine("Web endpoint on " + _listener.Prefixes.First(), LogMode.Information, SourceThread.RemoteServer);
            }
            catch (Exception exception)
            {
                // A failed start is only logged, and the endpoint stays down.
                LogWriter.WriteLine("Web endpoint Start " + exception.Message, LogMode.Error, SourceThread.RemoteServer);
            }
        }

        public void Stop()
        {
            try
            {
                // Stopping makes the pending GetContext throw, which ends Listen.
                if (_listener.IsListening) _listener.Stop();
                _listener.Close();
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("Web endpoint Stop " + exception.Message, LogMode.Error, SourceThread.RemoteServer);
            }
        }

        private void Listen()
        {
            // Requests are answered one at a time on this single thread, so a slow answer holds up
            // the next request.
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch
                {
                    // Stop ends GetContext.
                    return;
                }

                try
                {
                    Answer(context);
                }
                catch (Exception exception)
                {
                    LogWriter.WriteLine("Web endpoint " + context.Request.Url.AbsolutePath + " " + exception.Message, LogMode.Error, SourceThread.RemoteServer);
                    try
                    {
                        // If part of the body was already written, this second write can throw
                        // too, which is why it has its own catch.
                        Write(context.Response, 500, "application/json", Json(new { Error = exception.Message }));
                    }
                    catch
                    {
                        // The client has gone.
                    }
                }
            }
        }

        /// <summary>
        /// Routes: GET /, GET /api/zones, GET /api/zones/{i}/{status|nowplaying|playlist|adverts|
        /// playlists|userplaylists|timetable}, GET /api/zones/{i}/artwork/{name},
        /// POST /api/zones/{i}/command with {"Command": PlayerCommands name, "Values": [...]}.
        /// </summary>
        private static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            // Example: "/api/zones/2/status/" gives api, zones, 2, status. Empty pieces from
            // doubled or trailing slashes are dropped.
            var parts = request.Url.AbsolutePath.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length == 0)
            {
                Write(response, 200, "text/html; charset=utf-8", Page());
                return;
            }

            // Reading parts[0] is fine here because Length is at least 1 at this point.
            if (parts[0] != "api" || parts.Length < 2 || parts[1] != "zones")
            {
                Write(response, 404, "application/json", Json(new { Error = "No such call " + request.Url.AbsolutePath }));
                return;
            }

            if (parts.Length == 2)
            {
                Write(response, 200, "application/json", Json(Zones()));
                return;
            }

            // A zone index that is not a number, or a path with nothing after the index, gets a
            // 404.
            if (!int.TryParse(parts[2], out var zoneIndex) || parts.Length < 4)
            {
                Write(response, 404, "application/json", Json(new { Error = "No such call " + request.Url.AbsolutePath }));
                return;
            }

            // Commands are passed on before the zone lookup, and RunZoneCommand receives the index
            // as given. Any method other than POST on command ends in the 404 default below.
            if (parts[3] == "command" && request.HttpMethod == "POST")
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                var command = JsonConvert.DeserializeObject<ZoneCommand>(body);
                // A whole number reaches the zone as an int, an object (or list of objects) as the type
                // its command reads, another list (e.g. a user playlist's tracks) as a string[].
                var values = command.Values?.Select(v => v.Type == JTokenType.Integer ? v.ToObject<int>()
                    : v is JContainer && ObjectValues.TryGetValue(command.Command, out var type) ? v.ToObject(type)
                    : v is JArray list ? list.ToObject<string[]>() : (object)v.ToString());
                // values is a lazy LINQ query, so the conversions run when RunZoneCommand walks
                // it. A missing Values list is passed on as null.
                var accepted = SharedServer.RunZoneCommand(zoneIndex, command.Command, values);
                Write(response, accepted ? 200 : 400, "application/json",
                    Json(accepted ? (object)new { Accepted = true } : new { Accepted = false, Error = "Command refused: " + command.Command + " for zone " + zoneIndex }));
                return;
            }

            var channel = SharedServer.Zone(zoneIndex);
            if (channel == null)
            {
                LogWriter.WriteLine(zoneIndex, "Web endpoint: no zone with index " + zoneIndex, LogMode.Error, SourceThread.RemoteServer);
                Write(response, 404, "application/json", Json(new { Error = "No zone with index " + zoneIndex }));
                return;
            }

            switch (parts[3])
            {
                case "status":
                    Write(response, 200, "application/json", Json(channel.StatusBase));
                    break;
                case "nowplaying":
                    Write(response, 200, "application/json", Json(channel.NowPlaying));
                    break;
                case "playlist":
                    Write(response, 200, "application/json", Json(channel.PlayListItems));
                    break;
                case "adverts":
                    Write(response, 200, "application/json", Json(channel.Adverts));
                    break;
                case "playlists":
                    Write(response, 200, "application/json", Json(channel.UserEvents));
                    break;
                case "userplaylists":
                    Write(response, 200, "application/json", Json(channel.UserListsLessDeleted));
                    break;
                case "timetable":
                    // Uses the local date from DateTime.Today.
                    Write(response, 200, "application/json", Json(channel.GetTimeSlotForDay(DateTime.Today)));
                    break;
                // Needs exactly one name after artwork; a path like /artwork/a/b falls to the
                // default 404.
                case "artwork" when parts.Length == 5:
                    var file = Artwork(parts[4]);
                    // A .png file is sent as image/png; anything else, including a name with no
                    // extension, is sent as image/jpeg.
                    if (file == null)
                        Write(response, 404, "application/json", Json(new { Error = "No artwork " + parts[4] }));
                    else
                        Write(response, 200, Path.GetExtension(file).ToLowerInvariant() == ".png" ? "image/png" : "image/jpeg", File.ReadAllBytes(file));
                    break;
                default:
                    Write(response, 404, "application/json", Json(new { Error = "No such call " + request.Url.AbsolutePath }));
                    break;
            }
        }

        /// <summary>
        /// Each zone with its name and its last message.
        /// </summary>
        private static List<object> Zones()
        {
            var zones = new List<object>();
            var channels = DownloadPlayer.Channels;
            // Starts at 1, so index 0 of Channels is not listed. With 3 entries this returns zones
            // 1 and 2.
            for (var i = 1; i < channels.Count; i++)
            {
                zones.Add(new { Index = i, Name = channels[i].Settings.ZoneName, channels[i].LastMessage });
            }
            return zones;
        }

        /// <summary>
        /// The image named name (as given, or with .jpg or .png) in the images folder, or null.
        /// </summary>
        private static string Artwork(string name)
        {
            var folder = Path.Combine(DownloadPlayer.GeneralSettings.ApplicationPath, Folders.DirImages);
            // UnescapeDataString turns "a%20b" into "a b". GetFileName then keeps only the last
            // part, so "../x" looks for x in the images folder.
            var fileName = Path.GetFileName(Uri.UnescapeDataString(name));
            // Tries the name as given first, then with .jpg, then with .png; the first file that
            // exists wins.
            return new[] { fileName, fileName + ".jpg", fileName + ".png" }
                .Select(f => Path.Combine(folder, f))
                .FirstOrDefault(File.Exists);
        }

        private static byte[] Page()
        {
            // The name must match the page's embedded resource name exactly, or
            // GetManifestResourceStream returns null.
            using (var stream = typeof(WebEndpoint).Assembly.GetManifestResourceStream("Torrino.Shared.Server.WebPage.html"))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        private static byte[] Json(object value)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, JsonSettings));
        }

        private static void Write(HttpListenerResponse response, int statusCode, string contentType, byte[] body)
        {
            response.StatusCode = statusCode;
            response.ContentType = contentType;
            // ContentLength64 is set before any body bytes are written, as HttpListener requires.
            // Closing the stream ends the response.
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
        }

        /// <summary>
        /// The body of a command POST, for example {"Command":"SetAudioCard","Values":[{...}]}.
        /// Values stay JTokens so that each one can be converted on its own.
        /// </summary>
        private class ZoneCommand
        {
            public string Command { get; set; }

            public List<JToken> Values { get; set; }
        }
    }
}
