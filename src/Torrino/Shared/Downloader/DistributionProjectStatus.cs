/*
 * Defines the states a distribution project can take and the fixed message texts reported when a
 * download or update is aborted or stopped. The status enum is serialized under its own contract
 * name and numbered implicitly from Unassigned = 0, so inserting a member shifts the value of
 * every member after it. The states cover setup (Created, Disabled, Cancelled), transfer (Caching,
 * Delivering, Delivered, Delayed) and outcome (Undeliverable, Warning, Failed, Completed).
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Downloader
{
    [DataContract(Name = "DistributionProjectStatus")]
    public enum DistributionProjectStatus
    {
        Unassigned,
        Created,
        Disabled,
        Cancelled,
        Caching,
        Delivering,
        Delivered,
        Delayed,
        Undeliverable,
        Warning,
        Failed,
        Completed
    }

    /// <summary>
    /// Message texts for download and update failures such as a full disk, a missing data.zip or
    /// its md5 file, or an exceeded quota, plus one warning for downloads stopped by day or time
    /// settings; each text ends with a space.
    /// </summary>
    public static class DistributionProjectStatusErrorMessage
    {
        public const string ErrorDiskFull = "Disk has reached 95% ";
        public const string ErrorNoMd5UpdateFile = "Error downloading data.zip.md5 file update from server, Aborting. ";
        public const string ErrorNoUpdateFile = "Error downloading data.zip file update from server, Aborting. ";
        public const string ErrorUpdateDownloadException = "Error processing data.zip, Aborting. ";
        public const string ErrorRecurringDownloadException = "Recurring Download Failure, Aborting. ";
        public const string ErrorDownloadStoppedByServer = "Stopped by Server. ";
        public const string ErrorUpdateInvalidNoContentTxt = "Update did not contain content.txt, Aborting. ";
        public const string ErrorUpdateExceedsQuota = "Total update size exceeded the download quota, Aborting. ";
        public const string ErrorUpdateExceedsStorage = "Total media collection size exceeded the storage capacity of the device, Aborting. ";
        public const string ErrorExtractingZip = "Error Extracting Zip File. ";
        public const string WarningDownloadsStoppedBySettings = "Download Day or Time Expired, aborting downloads. ";
        
    }
}
