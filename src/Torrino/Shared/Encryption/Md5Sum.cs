using System;
using System.IO;
using System.Security.Cryptography;

namespace Torrino.Shared.Encryption
{
    public static class Md5Sum
    {
        /// <summary>
        /// The file's md5 as 32 lower-case hex digits.
        /// </summary>
        public static string GetMd5(string fileName)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(fileName))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// Checks a file against the md5 written beside it in fileName + ".md5" (the md5sum tool's
        /// format: the hex digest first, then the file name). Throws when either file is missing.
        /// </summary>
        public static bool VerifyMd5File(string fileName)
        {
            var expected = File.ReadAllText(fileName + ".md5").Trim().Split(' ')[0];
            return string.Equals(GetMd5(fileName), expected, StringComparison.OrdinalIgnoreCase);
        }
    }
}
