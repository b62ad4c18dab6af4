/*
 * Declares the data access contract for loading timetables, playlists, adverts, visuals,
 * downloads, interrupts, skins and library lookups from a source whose location is held in
 * DataSource. Count and reference queries return plain ints and strings, while the load methods
 * return lists of shared item types. Lookups by era, genre, title and artist return lists, and
 * LoadReference returns a single item. The interface declares its own Dispose member rather than
 * inheriting IDisposable.
 */
using System;
using System.Collections.Generic;
using Torrino.Shared.Downloader;
using Torrino.Shared.Player;

namespace Torrino.Shared.Database
{
    public interface IDataSource
    {
        string DataSource { get; set; }
        //queries
        int PlaylistId(string dateRequired);
        int ProfileCount(string id);
        List<string> ProfileRefs(string id);
        int PlaylistCount(string id);
        
        List<ProfileItem> LoadTimeTable(ProfileType profileType, DateTime date);
        List<TrackInfo> LoadDownloads();
        List<TrackInfo> LoadEventTracks();
        List<InterruptItem> LoadInterrupts();
        List<PlayItem> LoadPlaylist(int playlistId);
        List<PlayItem> LoadSkins();
        /// <summary>
        /// Overload that selects items by profile id and profile type, with a flag for distinct
        /// results and a play order id; LoadReferencePlaylist takes the same arguments but returns
        /// references as strings.
        /// </summary>
        List<PlayItem> LoadPlaylist(int profileId, ProfileType profileTypeId,
            bool distinct, int playOrderId);
        List<string> LoadReferencePlaylist(int profileId, ProfileType profileTypeId,
            bool distinct, int playOrderId);
        List<PlayItem> LoadAdverts();
        List<PlayItem> LoadTimedAdverts();
        List<PlayItem> LoadVisuals(ProfileType visualType, int profileId);
        List<PlayItem> LoadDistinctAdverts();
        List<PlayItem> LoadLibrary();

        List<PlayItem> LoadEra(string era);
        List<PlayItem> LoadGenre(string genre);
        List<PlayItem> LoadTitle(string title);
        List<PlayItem> LoadArtist(string artist);
        PlayItem LoadReference(string reference);
        List<QueryRecord> GetStyles();
        List<QueryRecord> GetEras();
        List<QueryRecord> GetBpms();
        void Dispose();
    }
}
