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
        /// True when the file's md5 is the expected one (hex, any case).
        /// </summary>
        public static bool VerifyMd5(string fileName, string expectedMd5)
        {
            return File.Exists(fileName) && string.Equals(GetMd5(fileName), expectedMd5?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks a file against the md5 written beside it in fileName + ".md5" (the md5sum tool's
        /// format: the hex digest first, then anything). False when either file is missing.
        /// </summary>
        public static bool VerifyMd5File(string fileName)
        {
            var md5File = fileName + ".md5";
            if (!File.Exists(md5File))
                return false;
            var text = File.ReadAllText(md5File).Trim();
            var end = text.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
            return VerifyMd5(fileName, end < 0 ? text : text.Substring(0, end));
        }
    }
}
