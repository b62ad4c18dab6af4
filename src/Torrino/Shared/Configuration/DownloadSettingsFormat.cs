/*
 * Selects between a full and a basic form of download settings.
 */
namespace Torrino.Shared.Configuration
{
    public enum DownloadSettingsFormat
    {
        Full,
        Basic
    }
}
