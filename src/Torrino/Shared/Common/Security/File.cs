using System;
using System.IO;

namespace Torrino.Shared.Common.Security
{
    /// <summary>
    /// The security file in the application folder, which holds the token the central service
    /// encrypts its update instructions with.
    /// </summary>
    public static class File
    {
        public const string TokenFileName = "security.token";

        public static string Token()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TokenFileName);
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path).Trim() : string.Empty;
        }
    }
}
