/*
 * Event argument types for the file models. One carries a created file's name, one carries a list
 * of the files concerned, and one carries a flag for whether changed dependencies should be
 * updated. Each value is set once in its constructor behind a private setter.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using Microsoft.VisualBasic.FileIO;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.IO;
using Wintellect.Threading.ResourceLocks;

namespace BRANELOR.Cyrarex.DataModels.FileModels
{
    // Event fired after a file has been created in a certain folder
    public class FileCreatedEventArgs : EventArgs
    {
        private string _fileName;

        // C'tor
        public FileCreatedEventArgs(string fileName)
        {
            FileName = fileName;
        }

        // Access to file name of created file
        public string FileName
        {
            get { return _fileName; }
            private set { _fileName = value; }
        }
    }

    public class FilesNotificationEventArgs : EventArgs
    {
        public FilesNotificationEventArgs(IEnumerable<string> relatives)
        {
            FilesConcerned = new List<string>();
            // A null sequence gives an empty list, never a null one, so handlers can enumerate
            // without checking.
            if (relatives != null)
                FilesConcerned.AddRange(relatives);
        }

        /// <summary>
        /// The setter is private, but the list itself can still be changed by anyone who receives
        /// the args.
        /// </summary>
        public List<string> FilesConcerned { get; private set; }
    }

    public class FinishedDependencyUpdateArgs : EventArgs
    {
        public FinishedDependencyUpdateArgs(bool updateChangedDependencies)
        {
            this.UpdateChangedDependencies = updateChangedDependencies;
        }

        public bool UpdateChangedDependencies { get; private set; }
    }
}
