// Stand-in for the central player service: a server that commands other machines is not rebuilt.
// It serves one folder a user fills (zones.json, settings.json, <zone index>/data.db, media/...),
// records what a player sends in that folder (distribution.log, checkin.log, discover.log),
// hands out the commands queued in commands.json and the jukebox requests queued in
// discover/<zone id>/requests.json (both emptied once handed out), and its licence answer always
// refuses.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace PlayerService
{
    public class Service
    {
        private readonly HttpListener _listener = new HttpListener();

        public Service(string folder, int port)
        {
            Folder = Path.GetFullPath(folder);
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public string Folder { get; }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: mono PlayerService.exe <folder> <port>");
                return;
            }

            new Service(args[0], int.Parse(args[1])).Start();
            Console.WriteLine("Player service stand-in serving " + Path.GetFullPath(args[0]) + " on http://127.0.0.1:" + args[1] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "PlayerService" }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/');
            try
            {
                if (request.HttpMethod == "POST")
                {
                    string body;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }

                    Write(response, Post(path, body));
                }
                else
                {
                    Get(path, response);
                }
            }
            catch (Exception exception)
            {
                response.StatusCode = 500;
                Console.WriteLine(exception.Message);
            }

            Console.WriteLine(request.HttpMethod + " " + path + " " + response.StatusCode);
            response.Close();
        }

        /// <summary>
        /// zones/N is the entry of zones.json whose ZoneIndex is N; discover/Z/requests hands out
        /// discover/Z/requests.json (a zone request) and empties its RequestedTracks; anything else
        /// is the file of that path in the folder, or that path plus .json.
        /// </summary>
        private void Get(string path, HttpListenerResponse response)
        {
            var parts = path.Split('/');
            if (parts.Length == 3 && parts[0] == "discover" && parts[2] == "requests")
            {
                var requestsFile = Path.Combine(Folder, "discover", parts[1], "requests.json");
                var zoneRequest = File.Exists(requestsFile) ? JObject.Parse(File.ReadAllText(requestsFile)) : new JObject();
                Write(response, zoneRequest.ToString());
                if (File.Exists(requestsFile))
                {
                    zoneRequest["RequestedTracks"] = new JArray();
                    File.WriteAllText(requestsFile, zoneRequest.ToString());
                }

                return;
            }

            if (parts.Length == 2 && parts[0] == "zones")
            {
                var zones = JArray.Parse(File.ReadAllText(Path.Combine(Folder, "zones.json")));
                var zone = zones.FirstOrDefault(z => (string)z["ZoneIndex"] == parts[1]);
                if (zone != null)
                    Write(response, zone.ToString());
                else
                    response.StatusCode = 404;
                return;
            }

            var file = Path.Combine(Folder, path);
            if (!File.Exists(file))
                file += ".json";
            if (!File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }

            using (var stream = File.OpenRead(file))
            {
                response.ContentLength64 = stream.Length;
                stream.CopyTo(response.OutputStream);
            }
        }

        /// <summary>
        /// The licence answer always refuses. Anything else sent is recorded as a line of
        /// &lt;first path part&gt;.log; a check-in is answered with the queued commands; a jukebox
        /// snapshot (discover/Z/snapshot) is also kept, the latest, as discover/Z/snapshot.json.
        /// </summary>
        private string Post(string path, string body)
        {
            if (path == "licence")
                return "\"Disabled\"";

            var name = path.Split('/')[0];
            File.AppendAllText(Path.Combine(Folder, name + ".log"), DateTime.Now.ToString("s") + "\t" + path + "\t" + body.Replace("\n", " ") + "\n");
            var parts = path.Split('/');
            if (parts.Length == 3 && parts[0] == "discover" && parts[2] == "snapshot")
            {
                Directory.CreateDirectory(Path.Combine(Folder, "discover", parts[1]));
                File.WriteAllText(Path.Combine(Folder, "discover", parts[1], "snapshot.json"), JToken.Parse(body).ToString());
            }

            if (name != "checkin")
                return "0";

            var commandsFile = Path.Combine(Folder, "commands.json");
            var commands = File.Exists(commandsFile) ? File.ReadAllText(commandsFile) : "[]";
            File.WriteAllText(commandsFile, "[]");
            return commands;
        }

        private static void Write(HttpListenerResponse response, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
