using System;
using System.IO;

namespace Torrino.Shared.Common.Security
{
    /// <summary>
    /// Writes the certificate an offline update leaves: which licence and machine it was applied to,
    /// when, and until when the player may stay offline. It grants nothing by itself.
    /// </summary>
    public static class Certificate
    {
        public const string CertificateFileName = "certificate.txt";

        public static void Create(string licenceKey, string machineKey, string applicationPath, int daysOfflineAllowed)
        {
            var issued = DateTime.Now;
            System.IO.File.WriteAllText(Path.Combine(applicationPath, CertificateFileName),
                "Licence=" + licenceKey + Environment.NewLine +
                "Machine=" + machineKey + Environment.NewLine +
                "Issued=" + issued.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine +
                "OfflineUntil=" + issued.AddDays(daysOfflineAllowed).ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine);
        }
    }
}
