/*
 * Overall distribution state, numbered from Created = 1 through Warning = 6.
 */
namespace Torrino.Shared.Downloader
{
    public enum DistributionStatus
    {
        Created = 1,
        Updating,
        Completed,
        Failed,
        Disabled,
        Warning
    }
}
