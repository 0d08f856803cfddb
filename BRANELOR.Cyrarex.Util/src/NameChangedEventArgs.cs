using System;
using System.IO;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Carries the full path of a file-system item before and after a rename or move.
    /// </summary>
    public class NameChangedEventArgs : EventArgs
    {
        public NameChangedEventArgs(string oldFullName, string newFullName)
        {
            OldFullName = oldFullName;
            NewFullName = newFullName;
        }

        public string OldFullName { get; private set; }

        public string NewFullName { get; private set; }

        public string OldName => Path.GetFileName(OldFullName);

        public string NewName => Path.GetFileName(NewFullName);
    }
}
