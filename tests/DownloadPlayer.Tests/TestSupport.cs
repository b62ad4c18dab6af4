using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;
using Torrino.Shared.Configuration;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;

namespace DownloadPlayerTests
{
    /// <summary>
    /// What several test classes need: a free port, a wait for a condition, a short WAV file, a zone
    /// database made from the shipped schema.
    /// </summary>
    internal static class TestSupport
    {
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Polls the condition until it holds or the time is up; returns whether it holds.</summary>
        public static bool WaitUntil(Func<bool> condition, int seconds)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
                Thread.Sleep(100);
            return condition();
        }

        /// <summary>A PCM WAV file of silence: 8 kHz, mono, 8 bit, so 8000 bytes a second.</summary>
        public static void WriteWav(string path, int seconds)
        {
            const int rate = 8000;
            var dataSize = rate * seconds;
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF")); writer.Write(36 + dataSize); writer.Write(Encoding.ASCII.GetBytes("WAVE"));
                writer.Write(Encoding.ASCII.GetBytes("fmt ")); writer.Write(16); writer.Write((short) 1); writer.Write((short) 1);
                writer.Write(rate); writer.Write(rate); writer.Write((short) 1); writer.Write((short) 8);
                writer.Write(Encoding.ASCII.GetBytes("data")); writer.Write(dataSize); writer.Write(Enumerable.Repeat((byte) 128, dataSize).ToArray());
            }
        }

        /// <summary>Makes the database file from schema.sql (as a user would with sqlite3) and runs the rows given.</summary>
        public static void CreateDatabase(string file, string rows)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));
            using (var connection = new SqliteConnection("Data Source=" + file + ";Version=3;"))
            {
                connection.Open();
                using (var command = new SqliteCommand(schema + rows, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
    }

    internal class TestZone : SharedPlayerChannel
    {
        public TestZone(PlayerSettings settings) : base(settings)
        {
        }

        /// <summary>What the zone's player thread runs once the database is there.</summary>
        public void RunInit() => Init(DownloadPlayer.GeneralSettings.ApplicationPath, false, true);
    }
}
