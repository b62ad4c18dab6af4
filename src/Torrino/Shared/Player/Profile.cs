using System;
using System.Collections.Generic;
using System.Linq;
using Torrino.Shared.Database;
using Torrino.Shared.Logging;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// A day's timetable of one profile type: its slots by start time. A slot runs until the next
    /// one starts; before the first slot of the day the day's last slot is still running.
    /// </summary>
    public class Profile
    {
        public Profile(int channelIndex, string applicationPath)
        {
            Items = new List<ProfileItem>();
        }

        public List<ProfileItem> Items { get; private set; }

        public void Load(int channelIndex, IDataSource database, ProfileType profileType, DateTime date)
        {
            try
            {
                Items = database.LoadTimeTable(profileType, date);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "Profile Load() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// The slot playing now, or with next set the slot after it. An empty item (ProfileId 0)
        /// when the timetable is empty.
        /// </summary>
        public ProfileItem CurrentProfile(bool next)
        {
            var index = CurrentIndex(DateTime.Now.TimeOfDay);
            if (index < 0)
            {
                return new ProfileItem();
            }

            if (next)
            {
                index = (index + 1) % Items.Count;
            }

            return Items[index];
        }

        /// <summary>
        /// Seconds the profile's slot lasts: from its start (or with fromNow, from now) until the next
        /// slot starts or midnight. 0 when the profile has no slot in this timetable.
        /// </summary>
        public int PlaylistDuration(int profileId, bool fromNow)
        {
            var now = DateTime.Now.TimeOfDay;
            var current = CurrentIndex(now);

            // The running slot when it is this profile's, else the profile's first slot.
            var index = current >= 0 && Items[current].ProfileId == profileId ? current : Items.FindIndex(i => i.ProfileId == profileId);
            if (index < 0)
            {
                return 0;
            }

            var end = index + 1 < Items.Count ? Items[index + 1].StartTime.TimeOfDay : TimeSpan.FromDays(1);
            var start = fromNow ? now : Items[index].StartTime.TimeOfDay;

            return Math.Max(0, (int)(end - start).TotalSeconds);
        }

        /// <summary>The first slot of that playlist name, or null.</summary>
        public ProfileItem SelectProfileByName(string name)
        {
            return Items.Find(i => string.Equals(i.PlaylistName, name, StringComparison.OrdinalIgnoreCase));
        }

        public void Add(ProfileItem item)
        {
            Items.Add(item);
            // OrderBy is stable, so slots at the same time keep their order.
            Items = Items.OrderBy(i => i.StartTime.TimeOfDay).ToList();
        }

        /// <summary>
        /// Index of the last slot started at or before the time of day; the last slot before the
        /// first start; -1 when there is none.
        /// </summary>
        private int CurrentIndex(TimeSpan timeOfDay)
        {
            var index = Items.FindLastIndex(i => i.StartTime.TimeOfDay <= timeOfDay);
            return index < 0 ? Items.Count - 1 : index;
        }
    }
}
