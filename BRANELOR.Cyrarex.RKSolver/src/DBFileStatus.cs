using System;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    namespace Database
    {
        /// <summary>
        /// Maintain file info to determine if database file has been
        /// opened and/or modified while it is being written to during a simulation
        /// </summary>
        public class DBFileStatus
        {
            /// <summary>
            /// The time is taken when the object is built, so each instance is a snapshot of the
            /// file's state at that moment. Compare two snapshots to detect a change.
            /// </summary>
            DateTime _time;
            public DateTime Time { get { return _time; } }
            private void SetTime(DateTime t) { _time = t; }

            bool _exists;
            public bool Exists { get { return _exists; } }
            private void SetExists(bool e) { _exists = e; }

            /// <summary>
            /// True only if the file header could be read when this snapshot was taken.
            /// </summary>
            bool _hdr;
            public bool HeaderRead { get { return _hdr; } }
            private void SetHeaderRead(bool r) { _hdr = r; }

            bool _mod;
            public bool Modified { get { return _mod; } }
            private void SetModified(bool m) { _mod = m; }

            /// <summary>
            /// Modified means the file's modify time differs. Changed means the stored checksum
            /// values differ. The two are tracked separately.
            /// </summary>
            bool _changed;
            public bool Changed { get { return _changed; } }
            private void SetChanged(bool c) { _changed = c; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="FileExists">Whether the file even exists</param>
            /// <param name="FileHeaderRead">Whether the file header could be read</param>
            /// <param name="FileModified">Whether the file modify time has changed</param>
            /// <param name="FileChanged">Whether the file checksum values have changed</param>
            public DBFileStatus(bool FileExists, bool FileHeaderRead, bool FileModified, bool FileChanged)
            {
                SetTime(DateTime.Now);
                SetExists(FileExists);
                SetHeaderRead(FileHeaderRead);
                SetModified(FileModified);
                SetChanged(FileChanged);
            }
        }
    }
}
