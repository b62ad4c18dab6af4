namespace Torrino.Shared.Web
{
    /// <summary>
    /// One setting the service holds for the player: zone 0 for the player-wide (general and
    /// download) settings, 1 or more for a zone's; Name is the settings property's name.
    /// </summary>
    public class PlayerSettingCore
    {
        public int ZoneIndex { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
