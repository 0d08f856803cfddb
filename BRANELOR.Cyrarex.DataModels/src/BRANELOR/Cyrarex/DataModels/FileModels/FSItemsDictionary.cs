/*
 * Keeps a map from item name to ManagedFSItem that can be used from several threads. Keys ignore
 * case, and each read or write runs under a Wintellect reader-writer lock. Adding an item
 * subscribes to its NameChanged event, so the entry is moved to the new key after a rename.
 * Removing an item, or clearing the map, unsubscribes the handler so the map stops following that
 * item. Lookups of a missing name return null rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.DataModels.FileModels
{
    [System.Reflection.DefaultMember("Item")]
    internal sealed class FSItemsDictionary
    {
        private Dictionary<string, ManagedFSItem> _dictionary;
        private Wintellect.Threading.ResourceLocks.ReaderWriterResourceLock _dictionaryRwLock;

        public FSItemsDictionary()
        {
            _dictionaryRwLock = new Wintellect.Threading.ResourceLocks.ReaderWriterResourceLock();
            // Ordinal ignore-case keys mean "A.txt" and "a.txt" are the same entry.
            _dictionary = new Dictionary<string, ManagedFSItem>(StringComparer.OrdinalIgnoreCase);
        }

        public ManagedFSItem GetItem(string name)
        {
            using (_dictionaryRwLock.WaitToRead())
            {
                // The check and the read happen under one read lock, so a writer cannot remove the
                // key between them.
                if (_dictionary.ContainsKey(name))
                {
                    return _dictionary[name];
                }
            }
            return null;
        }

        public void Clear()
        {
            using (_dictionaryRwLock.WaitToWrite())
            {
                foreach (ManagedFSItem item in _dictionary.Values)
                {
                    if (null != item)
                    {
                        item.NameChanged -= OnNameChanged;
                    }
                }
                _dictionary.Clear();
            }
        }

        public bool ContainsItem(string name)
        {
            using (_dictionaryRwLock.WaitToRead())
            {
                return ContainsKeyUnlocked(name);
            }
        }

        /// <summary>
        /// Takes no lock, so the caller must already hold the read or write lock to get a
        /// consistent answer.
        /// </summary>
        public bool ContainsKeyUnlocked(string name)
        {
            return _dictionary.ContainsKey(name);
        }

        public void AddRange(ManagedFSItem[] items)
        {
            using (_dictionaryRwLock.WaitToWrite())
            {
                // Where runs lazily during the loop, so a name added earlier in the same array
                // filters out later duplicates. For [x, X], only x is stored and subscribed. A
                // name that is already present keeps its existing item.
                foreach (ManagedFSItem item in items.Where(i => !_dictionary.ContainsKey(i.Name)))
                {
                    _dictionary[item.Name] = item;
                    item.NameChanged += OnNameChanged;
                }
            }
        }

        public void RemoveRange(string[] names)
        {
            using (_dictionaryRwLock.WaitToWrite())
            {
                ManagedFSItem item;
                foreach (string name in names.Where(i => i != null))
                {
                    // TryGetValue sets item to null when the name is missing, so an item from an
                    // earlier pass is never unsubscribed twice.
                    _dictionary.TryGetValue(name, out item);
                    if (null != item)
                    {
                        item.NameChanged -= OnNameChanged;
                    }
                    _dictionary.Remove(name);
                }
            }
        }

        private void OnNameChanged(object sender, NameChangedEventArgs e)
        {
            // A change only in case needs no re-keying, because the comparer already treats both
            // names as one key.
            if (e.OldName.Equals(e.NewName, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            using (_dictionaryRwLock.WaitToWrite())
            {
                if (!_dictionary.ContainsKey(e.OldName))
                {
                    return;
                }
                
                ManagedFSItem item = _dictionary[e.OldName];

                try
                {
                    _dictionary.Remove(e.OldName);
                    // The item is re-added under its current Name. If Add throws because that key
                    // is taken, the exception is swallowed and the old entry stays removed.
                    _dictionary.Add(item.Name, item);
                }
                catch
                {
                }
            }
        }
    }
}
