using System.Diagnostics.CodeAnalysis;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.IO;

namespace BRANELOR.Cyrarex.DataModels.FileModels
{
    // Represents a file in the file system and the Data Management view database
    public sealed class ManagedFileDM : ManagedFSItem  // Subclasses cannot override equals
    {
        // C'tor
        public ManagedFileDM(string name, ManagedFolderDM parent)
            : base(name, parent)
        {
        }
    }
}
