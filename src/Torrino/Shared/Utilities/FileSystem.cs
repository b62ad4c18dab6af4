using System;
using System.IO;
using Torrino.Shared.Logging;

namespace Torrino.Shared.Utilities
{
    public static class FileSystem
    {
        /// <summary>Writes contents to the file, creating or replacing it.</summary>
        public static void Touch(string fileName, string contents)
        {
            File.WriteAllText(fileName, contents);
        }

        /// <summary>Copies source over destination, making its folder if needed; false (logged) when it fails.</summary>
        public static bool Copy(string source, string destination)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                File.Copy(source, destination, true);
                return true;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine("Copy() " + source + " to " + destination + " " + ex.Message, LogMode.Error, SourceThread.System);
                return false;
            }
        }

        /// <summary>Makes sure the directory exists.</summary>
        public static void CreateDirectory(string path, bool flag)
        {
            Directory.CreateDirectory(path);
        }
    }
}
