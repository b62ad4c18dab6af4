using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torrino.Shared.Database;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// A zone's own lists, kept as text files of one track reference (file name or track id) a line
    /// in data/zone under the application folder: the exception lists (exceptions.txt = disabled,
    /// favorites.txt, skipped.txt) and the user playlists (playlists/name.txt). Event playlists come
    /// from the database.
    /// </summary>
    public class PlaylistIo
    {
        private const string ListExtension = ".txt";

        private readonly int _channelIndex;
        private readonly string _rootDirectory;

        /// <summary>Reads the list files with Playlist's own reference-file readers.</summary>
        private readonly Playlist _lists;

        public PlaylistIo(int channelIndex, string rootDirectory)
        {
            _channelIndex = channelIndex;
            _rootDirectory = rootDirectory;
            _lists = new Playlist(rootDirectory);

            UserPlaylists = new List<ProfileItem>();
            PlayerEvents = new Profile(channelIndex, rootDirectory);
            PlayerFavorites = new List<PlayItem>();
            PlayerDisabled = new List<PlayItem>();
            PlayerSkipped = new List<PlayItem>();
        }

        /// <summary>The user playlists; a deleted one stays, marked Deleted, until the next synchronisation.</summary>
        public List<ProfileItem> UserPlaylists { get; private set; }

        public Profile PlayerEvents { get; private set; }

        public List<PlayItem> PlayerFavorites { get; private set; }

        public List<PlayItem> PlayerDisabled { get; private set; }

        public List<PlayItem> PlayerSkipped { get; private set; }

        /// <summary>The references of an exception list; empty when there is none.</summary>
        public string[] ReadChannelExceptions(int channelIndex, MusicExceptionType type)
        {
            return _lists.LoadReferenceFile(ExceptionFile(channelIndex, type)).ToArray();
        }

        public void AppendChannelExceptions(int channelIndex, string fileName, MusicExceptionType type)
        {
            var file = ExceptionFile(channelIndex, type);
            if (_lists.LoadReferenceFile(file).Contains(fileName))
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.AppendAllLines(file, new[] { fileName });
        }

        public void RemoveChannelExceptions(int channelIndex, string fileName, MusicExceptionType type)
        {
            var file = ExceptionFile(channelIndex, type);
            var lines = _lists.LoadReferenceFile(file);
            if (lines.RemoveAll(l => l == fileName) > 0)
            {
                File.WriteAllLines(file, lines);
            }
        }

        /// <summary>Loads the favourite, disabled and skipped tracks from their lists.</summary>
        public void LoadExceptionList(int channelIndex, IDataSource database)
        {
            PlayerFavorites = _lists.LoadPlaylistFromReferenceFile(channelIndex, ExceptionFile(channelIndex, MusicExceptionType.Favorites), database, MusicExceptionType.Favorites);
            PlayerDisabled = _lists.LoadPlaylistFromReferenceFile(channelIndex, ExceptionFile(channelIndex, MusicExceptionType.Exceptions), database, MusicExceptionType.Exceptions);
            PlayerSkipped = _lists.LoadPlaylistFromReferenceFile(channelIndex, ExceptionFile(channelIndex, MusicExceptionType.Skipped), database, MusicExceptionType.Skipped);
        }

        /// <summary>Loads the event playlists, the user playlists and the exception lists.</summary>
        public void LoadPlaylists(IDataSource database)
        {
            PlayerEvents.Load(_channelIndex, database, ProfileType.Events, DateTime.Now);
            LoadUserPlaylists();
            LoadExceptionList(_channelIndex, database);
        }

        /// <summary>True when the item is on the disabled (exceptions) list.</summary>
        public bool IsDisabled(int channelIndex, PlayItem item)
        {
            var disabled = ReadChannelExceptions(channelIndex, MusicExceptionType.Exceptions);
            return disabled.Contains(item.FileName) || disabled.Contains(item.TrackId);
        }

        /// <summary>The user playlist of that name, or null.</summary>
        public ProfileItem SelectUserPlaylistByName(string name)
        {
            return UserPlaylists.Find(p => !p.Deleted && string.Equals(p.PlaylistName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The user playlists with their tracks, deleted ones included, for the central service.</summary>
        public List<ZonePlaylist> GetPlaylistsForSync(int channelIndex)
        {
            return UserPlaylists.Select(p => new ZonePlaylist
            {
                Name = p.PlaylistName,
                Deleted = p.Deleted,
                Tracks = _lists.LoadReferenceFile(p.PlaylistFileName)
            }).ToList();
        }

        /// <summary>Writes (or deletes) the playlists the central service sends, then reloads them.</summary>
        public void SynchronisePlaylists(int channelIndex, IDataSource database, List<ZonePlaylist> playlists)
        {
            foreach (var playlist in playlists)
            {
                var file = UserPlaylistFile(playlist.Name);
                if (playlist.Deleted)
                {
                    File.Delete(file);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllLines(file, playlist.Tracks);
                }
            }

            UserPlaylists.RemoveAll(p => p.Deleted);
            LoadUserPlaylists();
        }

        /// <summary>Deletes the playlist's file; the playlist stays listed as Deleted for the next synchronisation.</summary>
        public void RemoveUserPlaylist(string name)
        {
            var playlist = SelectUserPlaylistByName(name);
            if (playlist == null)
            {
                return;
            }

            File.Delete(playlist.PlaylistFileName);
            playlist.Deleted = true;
        }

        /// <summary>Adds the tracks not already in the playlist, making the playlist when it is new.</summary>
        public void SavePlaylist(string name, string[] tracks)
        {
            var file = UserPlaylistFile(name);
            var existing = _lists.LoadReferenceFile(file);

            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.AppendAllLines(file, tracks.Except(existing));
            LoadUserPlaylists();
        }

        /// <summary>Saves the tracks (a preview) as the playlist, replacing what it held.</summary>
        public void SavePlaylist(string name, List<PlayItem> tracks, List<QueryRecord> styles, List<QueryRecord> eras, List<QueryRecord> bpms)
        {
            var file = UserPlaylistFile(name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, tracks.Select(t => t.FileName));
            LoadUserPlaylists();
        }

        private void LoadUserPlaylists()
        {
            var folder = UserPlaylistFolder();
            var files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*" + ListExtension) : new string[0];

            // A deleted playlist stays listed until it is synchronised or made again.
            UserPlaylists = files.OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .Select(f => new ProfileItem { ProfileTypeId = ProfileType.User, PlaylistName = Path.GetFileNameWithoutExtension(f), PlaylistFileName = f })
                .Concat(UserPlaylists.Where(p => p.Deleted && !File.Exists(p.PlaylistFileName)))
                .ToList();
        }

        private string ZoneFolder(int channelIndex)
        {
            return Path.Combine(_rootDirectory, "data", channelIndex.ToString());
        }

        private string ExceptionFile(int channelIndex, MusicExceptionType type)
        {
            return Path.Combine(ZoneFolder(channelIndex), type.ToString().ToLowerInvariant() + ListExtension);
        }

        private string UserPlaylistFile(string name)
        {
            return Path.Combine(UserPlaylistFolder(), name + ListExtension);
        }

        private string UserPlaylistFolder()
        {
            return Path.Combine(ZoneFolder(_channelIndex), "playlists");
        }
    }
}
