using System.IO;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Snapshot of a directory's state on disk; Update() reads it again.
    /// </summary>
    public class DirectoryHelper : FSHelper
    {
        public DirectoryHelper(string fullPath)
        {
            FullPath = fullPath;
            IsDirectory = true;
            Update();
        }

        public override void Update()
        {
            var info = new DirectoryInfo(FullPath);
            Exists = info.Exists;
            CreationTime = Exists ? info.CreationTime : default(System.DateTime);
            ModificationTime = Exists ? info.LastWriteTime : default(System.DateTime);
        }
    }
}
