using System.IO;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Snapshot of a file's state on disk; Update() reads it again.
    /// </summary>
    public class FileHelper : FSHelper
    {
        public FileHelper(string fullPath)
        {
            FullPath = fullPath;
            IsDirectory = false;
            Update();
        }

        /// <summary>
        /// The lines of a text file.
        /// </summary>
        public static string[] ReadAllLines(string path)
        {
            return File.ReadAllLines(path);
        }

        public override void Update()
        {
            var info = new FileInfo(FullPath);
            Exists = info.Exists;
            CreationTime = Exists ? info.CreationTime : default(System.DateTime);
            ModificationTime = Exists ? info.LastWriteTime : default(System.DateTime);
        }
    }
}
