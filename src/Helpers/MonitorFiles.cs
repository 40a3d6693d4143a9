using System;
using System.IO;
using System.Threading.Tasks;

namespace DorviVel.Helpers
{
    /// <summary>
    /// The saved profile: one comma-separated line in a file of the app's local data folder.
    /// </summary>
    public class MonitorFiles
    {
        private static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DorviVel", "profile.txt");

        public Task<bool> CheckFile()
        {
            return Task.Run(() => File.Exists(FilePath));
        }

        public Task<string> LoadFile()
        {
            return Task.Run(() => File.ReadAllText(FilePath));
        }

        public Task CreateFile(string contents)
        {
            return Task.Run(() =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, contents);
            });
        }
    }
}
