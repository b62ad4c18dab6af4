-- The zone's database, data/<zone index>/data.db under the application folder.
-- Make one with:  sqlite3 data.db < schema.sql   (then INSERT the zone's rows).
-- Times of day are text 'HH:mm:ss', dates 'yyyy-MM-dd'. Types are written by name.

-- Every media file the zone uses: music, adverts, visuals, branding. The file lies in
-- media/<server_path>/<file_name>. media_type: Music, Advert, Visual, Image, Video, Audio, ...
-- duration in seconds; file_size in bytes lets the downloader check the file.
CREATE TABLE tracks (
    track_id INTEGER PRIMARY KEY,
    file_name TEXT NOT NULL,
    server_path TEXT NOT NULL DEFAULT '',
    media_type TEXT NOT NULL DEFAULT 'Music',
    artist TEXT NOT NULL DEFAULT '',
    artist_id INTEGER NOT NULL DEFAULT 0,
    title TEXT NOT NULL DEFAULT '',
    genre TEXT NOT NULL DEFAULT '',
    era TEXT NOT NULL DEFAULT '',
    bpm INTEGER NOT NULL DEFAULT 0,
    duration INTEGER NOT NULL DEFAULT 0,
    file_size INTEGER NOT NULL DEFAULT 0
);

-- A playlist the zone can play: profile_type Music (timetable slots), Events (event playlists),
-- PrimaryVisuals or SecondaryVisuals. play_order 'Bpm' orders by BPM (bpm_order is the
-- PlaylistSortType number); anything else keeps the profile's order, shuffled when shuffle is 1.
CREATE TABLE profiles (
    profile_id INTEGER PRIMARY KEY,
    profile_type TEXT NOT NULL DEFAULT 'Music',
    name TEXT NOT NULL,
    shuffle INTEGER NOT NULL DEFAULT 1,
    play_order TEXT NOT NULL DEFAULT '',
    bpm_order INTEGER NOT NULL DEFAULT 0
);

-- The tracks of a profile, in order.
CREATE TABLE profile_tracks (
    profile_id INTEGER NOT NULL,
    track_id INTEGER NOT NULL,
    position INTEGER NOT NULL DEFAULT 0
);

-- When a profile starts: day 0 (Sunday) to 6 (Saturday), or NULL for every day. A slot runs
-- until the next one starts. Event profiles need no row: they are all listed every day.
CREATE TABLE timetable (
    profile_id INTEGER NOT NULL,
    day INTEGER,
    start_time TEXT NOT NULL
);

-- Adverts and the time of day each is due; timed 1 interrupts the music at that time,
-- timed 0 plays at the next track change. The day columns say on which days it runs.
CREATE TABLE adverts (
    track_id INTEGER NOT NULL,
    play_time TEXT NOT NULL,
    timed INTEGER NOT NULL DEFAULT 0,
    monday INTEGER NOT NULL DEFAULT 1,
    tuesday INTEGER NOT NULL DEFAULT 1,
    wednesday INTEGER NOT NULL DEFAULT 1,
    thursday INTEGER NOT NULL DEFAULT 1,
    friday INTEGER NOT NULL DEFAULT 1,
    saturday INTEGER NOT NULL DEFAULT 1,
    sunday INTEGER NOT NULL DEFAULT 1
);

-- A playlist fixed to the clock for one date: when one exists for today, it replaces the
-- timetable for the whole day and each track starts at its play_time.
CREATE TABLE daily_playlists (
    playlist_id INTEGER PRIMARY KEY,
    date TEXT NOT NULL
);

CREATE TABLE daily_playlist_tracks (
    playlist_id INTEGER NOT NULL,
    track_id INTEGER NOT NULL,
    play_time TEXT NOT NULL
);

-- Interrupts: a touch or key (key), or the playing of a file (file_name), runs a player
-- command (a PlayerCommands name, e.g. PlayAdvertByName) with its arguments separated by '|'.
CREATE TABLE interrupts (
    key TEXT NOT NULL DEFAULT '',
    file_name TEXT NOT NULL DEFAULT '',
    command TEXT NOT NULL,
    args TEXT NOT NULL DEFAULT ''
);

-- Branding files (scene presets, logos).
CREATE TABLE skins (
    track_id INTEGER NOT NULL
);
