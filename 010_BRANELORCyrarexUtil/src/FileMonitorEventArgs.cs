using System;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// What FileMonitor saw: the watched file and whether it exists now.
    /// </summary>
    public class FileMonitorEventArgs : EventArgs
    {
        public FileMonitorEventArgs(string filePath, bool exists)
        {
            FilePath = filePath;
            Exists = exists;
        }

        public string FilePath { get; private set; }

        public bool Exists { get; private set; }
    }
}
