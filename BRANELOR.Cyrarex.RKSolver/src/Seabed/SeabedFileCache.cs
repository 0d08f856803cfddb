/*
 * Keeps up to eight loaded seabed files in a static dictionary keyed by full path, shared by every
 * caller. GetSeabedFile drops the entry when the file is gone, creates one through AddEntry when
 * it is missing, and reloads the cached object in place when the file's write time is newer than
 * the stored one. Each lookup that finds the file stamps its access time, which RemoveOldestEntry
 * uses to evict the least recently accessed entry before a new one is added. Any exception during
 * a lookup is swallowed and null is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BRANELOR.ProfileFile;

namespace BRANELOR.Cyrarex.RKSolver.Seabed
{
    public class SeabedFileCache
    {
        /// <summary>
        /// Checked only in AddEntry, before each insert, so with 8 entries cached a ninth path
        /// evicts one first and the count stays at 8.
        /// </summary>
        private static int _maxCacheSize = 8;
        private sealed class CacheEntry
        {
            private SeabedFile _file;

            /// <summary>
            /// Write time seen when the file was last loaded; a newer time on disk triggers a
            /// reload.
            /// </summary>
            private DateTime _lastWriteTime;

            /// <summary>
            /// Set to DateTime.Now on creation and on every hit; RemoveOldestEntry evicts the
            /// smallest value.
            /// </summary>
            private DateTime _lastAccessTime;

            public SeabedFile GetFile()
            {
                return this._file;
            }

            public void SetFile(SeabedFile file)
            {
                this._file = file;
            }

            public DateTime GetLastWriteTime()
            {
                return this._lastWriteTime;
            }

            public void SetLastWriteTime(DateTime lastWriteTime)
            {
                this._lastWriteTime = lastWriteTime;
            }

            public DateTime GetLastAccessTime()
            {
                return this._lastAccessTime;
            }

            public void SetLastAccessTime(DateTime lastAccessTime)
            {
                this._lastAccessTime = lastAccessTime;
            }
        }

        private static Dictionary<string, SeabedFileCache.CacheEntry> _cache;

        static SeabedFileCache()
        {
            SeabedFileCache._cache = new Dictionary<string, SeabedFileCache.CacheEntry>();
        }

        public SeabedFileCache()
        {
        }

        public static SeabedFile GetSeabedFile(string path)
        {
            // A null, empty or whitespace path returns null without touching the cache.
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            SeabedFile result = null;
            try
            {
                // The full path lets relative and absolute spellings of one file share an entry;
                // keys are compared ordinally and case-sensitively by the default dictionary
                // comparer.
                string fullPath = Path.GetFullPath(path);
                if (!File.Exists(fullPath))
                {
                    // A file that has vanished loses its entry, so if it is recreated later it is
                    // loaded anew.
                    if (SeabedFileCache._cache.ContainsKey(fullPath))
                    {
                        SeabedFileCache._cache.Remove(fullPath);
                    }
                    return null;
                }
                DateTime lastWriteTime = File.GetLastWriteTime(fullPath);
                if (!SeabedFileCache._cache.ContainsKey(fullPath))
                {
                    SeabedFileCache.AddEntry(fullPath, lastWriteTime);
                }
                else
                {
                    // Only a strictly newer write time reloads; Load runs on the existing object,
                    // so references handed out earlier still point to the same object.
                    if (SeabedFileCache._cache[fullPath].GetLastWriteTime() < lastWriteTime)
                    {
                        SeabedFileCache._cache[fullPath].GetFile().Load(fullPath);
                        // Stored after Load, so if Load throws, the old time remains and the next
                        // call tries again.
                        SeabedFileCache._cache[fullPath].SetLastWriteTime(lastWriteTime);
                    }
                }
                SeabedFileCache._cache[fullPath].SetLastAccessTime(DateTime.Now);
                result = SeabedFileCache._cache[fullPath].GetFile();
            }
            catch
            {
            }
            return result;
        }

        private static void AddEntry(string fullPath, DateTime lastWriteTime)
        {
            if (SeabedFileCache._cache.Count >= _maxCacheSize)
            {
                SeabedFileCache.RemoveOldestEntry();
            }
            SeabedFile stacksAtSeabedFile = null;
            string extension = Path.GetExtension(fullPath);
            // Either QAFile extension, compared case-insensitively, selects DBSeabedFile; any
            // other extension gets a plain SeabedFile.
            if (string.Equals(extension, "." + QAFile.dbStringExtenstion, StringComparison.OrdinalIgnoreCase) || string.Equals(extension, "." + QAFile.dbStringExtenstion64, StringComparison.OrdinalIgnoreCase))
            {
                stacksAtSeabedFile = new DBSeabedFile(fullPath);
            }
            else
            {
                stacksAtSeabedFile = new SeabedFile(fullPath);
            }
            SeabedFileCache.CacheEntry entry = new SeabedFileCache.CacheEntry();
            entry.SetFile(stacksAtSeabedFile);
            entry.SetLastWriteTime(lastWriteTime);
            entry.SetLastAccessTime(DateTime.Now);
            SeabedFileCache._cache.Add(fullPath, entry);
        }

        private static void RemoveOldestEntry()
        {
            string key = null;
            // Placeholder only; isFirst makes the first entry's access time the starting value.
            DateTime oldestAccessTime = DateTime.Now;
            bool isFirst = true;
            foreach (KeyValuePair<string, SeabedFileCache.CacheEntry> current in SeabedFileCache._cache)
            {
                if (isFirst)
                {
                    key = current.Key;
                    oldestAccessTime = current.Value.GetLastAccessTime();
                    isFirst = false;
                }
                else
                {
                    // Strict less-than keeps the earlier-enumerated entry when two access times
                    // tie.
                    if (current.Value.GetLastAccessTime() < oldestAccessTime)
                    {
                        key = current.Key;
                        oldestAccessTime = current.Value.GetLastAccessTime();
                    }
                }
            }
            // Null only when the cache is empty.
            if (key != null)
            {
                SeabedFileCache._cache.Remove(key);
            }
        }
    }
}
