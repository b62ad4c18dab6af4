/*
 * Three disk usage levels, from normal through warning to stop.
 */
namespace Torrino.Shared.Device
{
    public enum DiskUsageStatus
    {
        Normal,
        Warning,
        Stop
    }
}
