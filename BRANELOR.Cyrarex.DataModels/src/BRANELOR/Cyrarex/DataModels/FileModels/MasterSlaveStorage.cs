using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Core;
using System.Collections.ObjectModel;

namespace BRANELOR.Cyrarex.DataModels.FileModels
{
    /// <summary>
    /// Stores the relationships between items called masters and slaves. A master can have many slaves and a slave can have many masters. Each link is flagged when it closes a cycle of links.
    /// </summary>
    internal sealed class MasterSlaveStorage
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of MasterSlaveStorage
        /// </summary>
        public MasterSlaveStorage()
        {
            // All three maps use the same comparer, so ids that differ only in letter case or in
            // the trimming it applies are one key. Any new inner dictionary must use it too.
            forwardLinks = new Dictionary<string, Dictionary<string, bool>>(TrimmingStringComparer.OrdinalIgnoreCase);
            reverseLinks = new Dictionary<string, Dictionary<string, bool>>(TrimmingStringComparer.OrdinalIgnoreCase);
            observed = new Dictionary<string, CacheEntry>(TrimmingStringComparer.OrdinalIgnoreCase);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Checks if a change has occured since the last time this method was called and resets the change indicator.
        /// </summary>
        /// <returns>True if a change has occured since the last check, else false</returns>
        public bool ConsumeModified()
        {
            // The flag is read and cleared in one call, so two callers that poll it will see each
            // change only once between them.
            if (!modified) return false;
            modified = false;
            return true;
        }

        private void SetModified(bool changed)
        {
            if (changed)
                modified = true;
        }

        /// <summary>
        /// Adds a master-slave relationship. If either id is null or empty, nothing is done.
        /// </summary>
        /// <param name="master">The id of the master.</param>
        /// <param name="slave">The id of the slave.</param>
        public void AddLink(string master, string slave)
        {
            if (string.IsNullOrWhiteSpace(master) || string.IsNullOrWhiteSpace(slave))
                return;

            InsertLink(master, slave);
        }

        /// <summary>
        /// Adds a master to multiple slaves. If any of the id's is non-valid, nothing is done.
        /// </summary>
        /// <param name="master">The id of the master. Cannot be null or empty.</param>
        /// <param name="slaves">The ids of the slaves, if any is non-valid, no addition is done. Cannot be null or contain any empty string.</param>
        public void AddLinks(string master, IEnumerable<string> slaves)
        {
            // The whole batch is checked before anything is inserted, so one blank slave id means
            // no link is added at all.
            if (string.IsNullOrWhiteSpace(master) || slaves == null || slaves.Contains(null) || slaves.FirstOrDefault(s => string.IsNullOrWhiteSpace(s)) != null)
                return;

            foreach (var slave in slaves)
                InsertLink(master, slave);
        }

        /// <summary>
        /// Removes the master slave relationship between the given master and slave. If either id is null or empty, the method doesn't do anything.
        /// </summary>
        /// <param name="master">The id of the master.</param>
        /// <param name="slave">The id of the slave.</param>
        public void RemoveLink(string master, string slave)
        {
            if (string.IsNullOrWhiteSpace(master) || string.IsNullOrWhiteSpace(slave))
                return;

            DeleteLink(master, slave);
        }

        /// <summary>
        /// Removes the relationships where a master is related to multiple slaves. If any of the id's is non-valid, the method doesn't do anything.
        /// </summary>
        /// <param name="master">The id of the master. Cannot be null or empty.</param>
        /// <param name="slaves">The ids of the slaves. Cannot be null or contain any empty string.</param>
        public void RemoveLinks(string master, IEnumerable<string> slaves)
        {
            if (string.IsNullOrWhiteSpace(master) || slaves == null || slaves.Contains(null) || slaves.FirstOrDefault(v => string.IsNullOrWhiteSpace(v)) != null)
                return;

            foreach (var slave in slaves)
                DeleteLink(master, slave);
        }
        
        
        /// <summary>
        /// Sets the slaves of a master. Relationships to slaves that are not in the input list are removed, then the missing input slaves are added.
        /// </summary>
        /// <param name="master">The id of the master.</param>
        /// <param name="slaves">The id's of the slaves.</param>
        public void SetLinks(string master, IEnumerable<string> slaves)
        {
            if (string.IsNullOrWhiteSpace(master) || slaves == null || slaves.Contains(null) || slaves.FirstOrDefault(p => string.IsNullOrWhiteSpace(p)) != null)
                return;

            // A master that has no links yet just gets every input slave. This also avoids reading
            // the keys of an entry that isn't there.
            if (!forwardLinks.ContainsKey(master))
            {
                foreach (var s in slaves)
                    InsertLink(master, s);
                return;
            }

            // Both differences are turned into lists before anything changes, because InsertLink
            // and DeleteLink change this key collection and can remove the entry when it empties.
            var current = forwardLinks[master].Keys;
            var add = slaves.Except(current, TrimmingStringComparer.OrdinalIgnoreCase).ToList();
            var del = current.Except(slaves, TrimmingStringComparer.OrdinalIgnoreCase).ToList();

            // Additions run before deletions, so the master entry keeps at least one slave while
            // the new ones go in. Cycle flags on the new links are worked out while the old links
            // still exist.
            foreach (var s in add)
                InsertLink(master, s);
            foreach (var s in del)
                DeleteLink(master, s);
        }

        /// <summary>
        /// Detaches the given master, or every master whose id starts with the given id, from its slaves and from the observed dependency lists. If the item isn't in the storage, the method does nothing.
        /// </summary>
        /// <param name="master">The id of the master entry. Cannot be null or empty.</param>
        public void RemoveNode(string master)
        {
            var filter = new PrefixFilter();
            filter.Prefix = master;
            if (string.IsNullOrWhiteSpace(filter.Prefix))
                return;
            // An exact id wins over prefix matching. With masters "A" and "AB", removing "A"
            // detaches only "A".
            if (forwardLinks.ContainsKey(filter.Prefix))
            {
                DetachNode(filter.Prefix);
                return;
            }
            // The matching keys are copied to a list first so that detaching does not change the
            // dictionary while it is being enumerated.
            foreach (var s in forwardLinks.Where(filter.MatchesPrefix).Select(v => v.Key).ToList())
                DetachNode(s);
        }

        /// <summary>
        /// Renames a master entry. If the old id is a master, it is replaced by the new id. Otherwise every master whose id starts with the old id gets that part of its id replaced by the new id.
        /// </summary>
        /// <param name="oldPrefix">The id, or start of the ids, of the existing masters. Cannot be null or empty.</param>
        /// <param name="newPrefix">The id that replaces the old one. Cannot be null or empty.</param>
        public void RenamePrefix(string oldPrefix, string newPrefix)
        {
            var rename = new PrefixRename();
            rename.OldPrefix = oldPrefix;
            rename.NewPrefix = newPrefix;
            if (string.IsNullOrWhiteSpace(rename.OldPrefix) || string.IsNullOrWhiteSpace(rename.NewPrefix))
                return;
            // An exact match is renamed alone. Otherwise each master that starts with the old id
            // gets a new id. For example, old "Pipe", new "Riser" turns "Pipe1" into "Riser1".
            if (forwardLinks.ContainsKey(rename.OldPrefix))
            {
                MoveNode(rename.OldPrefix, rename.NewPrefix);
                return;
            }

            // The rename pairs are listed before any move, because MoveNode adds and removes keys
            // in forwardLinks.
            foreach (var pair in forwardLinks.Where(rename.MatchesOldPrefix).Select(rename.ToRenamePair).ToList())
                MoveNode(pair.GetFirst(), pair.GetSecond());
        }

        /// <summary>
        /// Removes all relationships and observed dependencies held in this instance.
        /// </summary>
        public void Clear()
        {
            // The inner maps and the observed collections are emptied before the outer maps are
            // cleared. Observed collections already handed to callers are emptied in place, but
            // they stop being kept current.
            foreach (var entry in forwardLinks)
                entry.Value.Clear();
            foreach (var entry in reverseLinks)
                entry.Value.Clear();
            foreach (var entry in observed)
            {
                entry.Value.RefCount = 0;
                entry.Value.Items.Clear();
            }
            forwardLinks.Clear();
            reverseLinks.Clear();
            observed.Clear();
        }

        /// <summary>
        /// Checks if the given slave has any master link that doesn't close a cycle.
        /// </summary>
        /// <param name="slave">The id of the slave.</param>
        /// <returns>True if such a link exists, false otherwise.</returns>
        public bool HasUnresolvedReverse(string slave)
        {
            // A false value marks a link that doesn't close a cycle. A slave whose only masters
            // come through cycle-closing links counts as having none.
            return reverseLinks.ContainsKey(slave) && reverseLinks[slave].ContainsValue(false);
        }

        /// <summary>
        /// Checks if the given master has any slave link that doesn't close a cycle.
        /// </summary>
        /// <param name="master">The id of the master.</param>
        /// <returns>True if such a link exists, false otherwise.</returns>
        public bool HasUnresolvedForward(string master)
        {
            return forwardLinks.ContainsKey(master) && forwardLinks[master].ContainsValue(false);
        }

        /// <summary>
        /// Checks if the given key has an observed dependency list.
        /// </summary>
        /// <param name="key">The key to be checked</param>
        /// <returns>True if the key is observed, false otherwise.</returns>
        public bool IsObserved(string key)
        {
            return observed.ContainsKey(key);
        }

        /// <summary>
        /// Returns the slaves of the given master whose links don't close a cycle. If the id isn't a master, the slaves of all masters whose id starts with it are returned.
        /// </summary>
        /// <param name="master">The id of the master.</param>
        /// <returns>A hash set of slave ids, empty if there are none.</returns>
        public HashSet<string> GetUnresolvedForward(string master)
        {
            string prefix = master;
            if (forwardLinks.ContainsKey(prefix))
                return new HashSet<string>(forwardLinks[prefix].Where(v => !v.Value).Select(v => v.Key));
            // Prefix matching uses a plain ordinal ignore-case StartsWith, not the trimming
            // comparer used for keys, so leading spaces can match differently here than in an
            // exact lookup.
            return forwardLinks.Where(s => s.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).Aggregate(new HashSet<string>(), AccumulateUnresolvedForward);
        }

        /// <summary>
        /// Calculates all slaves reachable from the given master, directly or through other masters, following only links that don't close a cycle.
        /// </summary>
        /// <param name="master">The id of the master.</param>
        /// <returns>A hash set containing the dependencies. If there are no dependencies, the returned hash set will be empty.</returns>
        public HashSet<string> GetAllForward(string master)
        {
            return this.CollectForward(master, true, null);
        }

        /// <summary>
        /// Returns the masters of the given slave whose links don't close a cycle. If the id isn't a slave, the masters of all slaves whose id starts with it are returned.
        /// </summary>
        /// <param name="slave">The id of the slave.</param>
        /// <returns>A hash set of master ids, empty if there are none.</returns>
        public HashSet<string> GetUnresolvedReverse(string slave)
        {
            string prefix = slave;
            if (reverseLinks.ContainsKey(prefix))
                return new HashSet<string>(reverseLinks[prefix].Where(s => !s.Value).Select(s => s.Key));

            return reverseLinks.Where(entry => entry.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).Aggregate(new HashSet<string>(), AccumulateUnresolvedReverse);
        }

        /// <summary>
        /// Calculates all masters reachable from the given slave, directly or through other masters, following only links that don't close a cycle.
        /// </summary>
        /// <param name="slave">The id of the slave.</param>
        /// <returns>A hash set containing the dependent masters. If there are no dependent masters, the returned hash set will be empty.</returns>
        public HashSet<string> GetAllReverse(string slave)
        {
            return this.CollectReverse(slave, true, null);
        }

        /// <summary>
        /// Returns an observable collection containing up to date master dependencies for the given item. Each call should be matched by a call to Release. If the given item doesn't have any dependency, an empty collection is returned.
        /// </summary>
        /// <param name="item">The id of an item.</param>
        /// <returns>The observable collection containing up to date master dependencies.</returns>
        public ObservableCollection<string> Observe(string item)
        {
            // The first Observe builds the list from all indirect masters. Later calls share the
            // same collection and only raise the reference count.
            if (!observed.ContainsKey(item))
            {
                if (reverseLinks.ContainsKey(item))
                    observed[item] = new CacheEntry(this.CollectReverse(item, true, null));
                else
                    observed[item] = new CacheEntry(null);
            }

            // RefCount counts callers. The entry is dropped only when Release brings it back to
            // zero.
            observed[item].RefCount++;
            return observed[item].Items;
        }

        /// <summary>
        /// Returns the observable collection of an item that is already observed and adds a reference to it.
        /// </summary>
        /// <param name="item">The id of an item.</param>
        /// <returns>The observable collection containing up to date master dependencies, or null if the item isn't observed.</returns>
        public ObservableCollection<string> GetObserved(string item)
        {
            if (observed.ContainsKey(item))
            {
                observed[item].RefCount++;
                return observed[item].Items;
            }
            return null;
        }

        /// <summary>
        /// Stops tracking changes for the unloaded item.
        /// </summary>
        /// <param name="item">The id of the item to be unloaded.</param>
        public void Release(string item)
        {
            if (observed.ContainsKey(item))
            {
                // Calling Release more times than Observe plus GetObserved drops the entry early.
                // Later calls then do nothing because the key is gone.
                observed[item].RefCount--;
                if (observed[item].RefCount == 0)
                    observed.Remove(item);
            }
        }
        #endregion

        #region Fields
        private Dictionary<string, Dictionary<string, bool>> forwardLinks; // first key is master, second key is slave, value is true if the link closes a cycle.
        private Dictionary<string, Dictionary<string, bool>> reverseLinks; // first key is slave, second key is master, value as in forwardLinks.
        private Dictionary<string, CacheEntry> observed; // the key is an observed item, the value holds its up to date master dependencies.
        private bool modified;
        #endregion

        #region Helper Methods
        private void InsertLink(string master, string slave)
        {
            SetModified(true);
            // Here a link closes a cycle if the master is already reachable from the slave. A link
            // from an item to itself is always flagged, because IsReachable counts the start item.
            bool circular = IsReachable(master, slave);

            if (!reverseLinks.ContainsKey(slave))
                reverseLinks[slave] = new Dictionary<string, bool>(TrimmingStringComparer.OrdinalIgnoreCase);
            if (!forwardLinks.ContainsKey(master))
                forwardLinks[master] = new Dictionary<string, bool>(TrimmingStringComparer.OrdinalIgnoreCase);

            reverseLinks[slave][master] = circular;
            forwardLinks[master][slave] = circular;
            // Only the new slave and everything reachable from it can have gained this master and
            // its masters as indirect dependencies. The Contains check keeps each observed list
            // free of duplicates.
            if (observed.Count > 0 && !circular)
            {
                var affected = this.CollectForward(slave, true, null);
                affected.Add(slave);
                var masters = this.CollectReverse(master, true, null);
                masters.Add(master);
                foreach (var item in affected)
                    if (observed.ContainsKey(item))
                        foreach (var m in masters)
                            if (!observed[item].Items.Contains(m, observed.Comparer))
                                observed[item].Items.Add(m);
            }
        }

        public void DeleteLink(string master, string slave)
        {
            SetModified(true);
            // Removing the last link empties the inner dictionary, and the empty entry is removed,
            // so a key in either map always has at least one link.
            if (reverseLinks.ContainsKey(slave))
            {
                reverseLinks[slave].Remove(master);
                if (reverseLinks[slave].Count == 0)
                    reverseLinks.Remove(slave);
            }

            if (forwardLinks.ContainsKey(master))
            {
                forwardLinks[master].Remove(slave);
                if (forwardLinks[master].Count == 0)
                    forwardLinks.Remove(master);
            }
            // The master is removed from every reachable observed list, even where it may still be
            // reachable through another path.
            if (observed.Count > 0)
            {
                var affected = this.CollectForward(slave, true, null);
                affected.Add(slave);
                foreach (var item in affected)
                    if (observed.ContainsKey(item))
                        observed[item].Items.Remove(master);
            }
        }

        private void DetachNode(string master)
        {
            // The reverse links and the observed lists are changed first, then the master's own
            // forwardLinks entry is removed.
            foreach (var s in forwardLinks[master].Keys)
            {
                if (reverseLinks.ContainsKey(s))
                {
                    SetModified(true);
                    reverseLinks[s].Remove(master);
                    if (reverseLinks[s].Count == 0)
                        reverseLinks.Remove(s);
                }
                if (observed.ContainsKey(s))
                {
                    SetModified(true);
                    observed[s].Items.Remove(master);
                }
            }
            forwardLinks.Remove(master);
        }

        private void MoveNode(string oldId, string newId)
        {
            if (!forwardLinks.ContainsKey(oldId)) return;
            // Renaming to an id the comparer treats as equal does nothing. This also keeps the
            // Remove after the copy from deleting the entry just written under the new id.
            if (forwardLinks.Comparer.Equals(oldId, newId)) return;

            // Observed lists are updated before any link moves, while the old reachability still
            // holds. The new id and its masters are added only where they don't reach back to the
            // item.
            foreach (var item in this.CollectForward(oldId, false, null).Where(key => observed.ContainsKey(key)))
            {
                observed[item].Items.Remove(oldId);
                foreach (var oldMaster in this.CollectReverse(oldId, true, null))
                    observed[item].Items.Remove(oldMaster);
                if (!this.IsReachable(newId, item))
                {
                    observed[item].Items.Add(newId);
                    foreach (var newMaster in this.CollectReverse(newId, true, null))
                        if (!this.IsReachable(newMaster, item))
                            observed[item].Items.Add(newMaster);
                }
            }

            foreach (var slave in forwardLinks[oldId].Keys)
            {
                if (reverseLinks.ContainsKey(slave))
                    reverseLinks[slave].Remove(oldId);
                else
                    reverseLinks[slave] = new Dictionary<string, bool>(TrimmingStringComparer.OrdinalIgnoreCase);

                // The new id gets fresh cycle flags for its links, because the same links can
                // close different cycles under a different id.
                reverseLinks[slave][newId] = this.IsReachable(newId, slave);
            }
            forwardLinks[newId] = forwardLinks[oldId];
            forwardLinks.Remove(oldId);
            // The keys are copied to a list because the loop writes into the same dictionary it
            // reads.
            foreach (var slave in forwardLinks[newId].Keys.ToList())
                forwardLinks[newId][slave] = this.IsReachable(newId, slave);

            SetModified(true);
        }

        /// <summary>
        /// Collects every id reachable from the given master through forward links. The found collection holds the ids collected so far and is returned.
        /// When skipCircular is true, links flagged as closing a cycle are not followed.
        /// </summary>
        private HashSet<string> CollectForward(string master, bool skipCircular, HashSet<string> found)
        {
            if (found == null)
                found = new HashSet<string>(forwardLinks.Comparer);
            // The found set stops repeat visits, so a walk that ignores the cycle flags still
            // ends. Recursion depth grows with the length of the link chain.
            if (forwardLinks.ContainsKey(master))
                foreach (var next in forwardLinks[master].Where(v => !skipCircular || !v.Value).Select(v => v.Key).Except(found).ToList())
                {
                    found.Add(next);
                    this.CollectForward(next, skipCircular, found);
                }
            return found;
        }

        /// <summary>
        /// This is the same as CollectForward, only it uses the reverse links.
        /// </summary>
        private HashSet<string> CollectReverse(string slave, bool skipCircular, HashSet<string> found)
        {
            if (found == null)
                found = new HashSet<string>(reverseLinks.Comparer);
            if (reverseLinks.ContainsKey(slave))
                foreach (var next in reverseLinks[slave].Where(v => !skipCircular || !v.Value).Select(v => v.Key).Except(found).ToList())
                {
                    found.Add(next);
                    this.CollectReverse(next, skipCircular, found);
                }
            return found;
        }

        /// <summary>
        /// The argument order is the opposite of the names: it tests whether target is reachable
        /// from start, with start itself counting as reachable.
        /// </summary>
        private bool IsReachable(string target, string start)
        {
            var s = this.CollectForward(start, true, null);
            s.Add(start);
            return s.Contains(target);
        }
        #endregion

        #region Aggregates
        private HashSet<string> AccumulateUnresolvedForward(HashSet<string> result, KeyValuePair<string, Dictionary<string, bool>> entry)
        {
            foreach (var link in forwardLinks[entry.Key])
            {
                if (link.Value == false)
                    result.Add(link.Key);
            }
            return result;
        }

        private HashSet<string> AccumulateUnresolvedReverse(HashSet<string> result, KeyValuePair<string, Dictionary<string, bool>> entry)
        {
            foreach (var link in reverseLinks[entry.Key])
            {
                if (link.Value == false)
                    result.Add(link.Key);
            }
            return result;
        }
        #endregion

        #region helper types
        /// <summary>
        /// Maintains dependency observable collections.
        /// </summary>
        private sealed class CacheEntry
        {
            #region Constructors
            /// <summary>
            /// A null list gives an empty collection. The reference count starts at zero, and the
            /// caller raises it.
            /// </summary>
            public CacheEntry(IEnumerable<string> items = null )
            {
                RefCount = 0;
                if (items == null) Items = new ObservableCollection<string>();
                else Items = new ObservableCollection<string>(items);
            }
            #endregion

            #region Fields
            public ObservableCollection<string> Items;
            public int RefCount;
            #endregion
        }
        #endregion
        private sealed class PrefixFilter
        {
            public string Prefix;

            internal bool MatchesPrefix(KeyValuePair<string, Dictionary<string, bool>> entry)
            {
                return entry.Key.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase);
            }
        }
        private sealed class PrefixRename
        {
            public string OldPrefix;
            public string NewPrefix;
            internal bool MatchesOldPrefix(KeyValuePair<string, Dictionary<string, bool>> entry)
            {
                return entry.Key.StartsWith(OldPrefix, StringComparison.OrdinalIgnoreCase);
            }
            internal Pair<string, string> ToRenamePair(KeyValuePair<string, Dictionary<string, bool>> entry)
            {
                // The new id keeps the rest of the old key after the old prefix. For example, old
                // "ab", new "xy" and key "abC" give "xyC".
                return new Pair<string, string>(entry.Key, NewPrefix + entry.Key.Substring(OldPrefix.Length));
            }
        }
    }
}
