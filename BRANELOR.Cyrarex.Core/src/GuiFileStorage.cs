using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.MathsParser;
using Wintellect.Threading.ResourceLocks;

namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// Full GUI file storage as found in .gui and .fgi files.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class GuiFileStorage : IStorageContainer<GuiFileSectionStorage>, IStorageContainer, ISynchronizable
    {
        /// <summary>
        /// Constructor which creates and populates members with defaults.
        /// </summary>
        internal GuiFileStorage(StorageConstraintHelper constraintHelper)
        {
            // The lock must exist before Content is assigned, because SetContent takes the write
            // lock.
            _contentAccessLock = new MutexResourceLock();

            ConstraintHelper = constraintHelper;

            // Create observable collection
            _content = new ObservableStorageCollection<GuiFileSectionStorage>(this);

            // Default value is true until storage is parsed from a file
            IsTemporary = true;
        }

        /// <summary>
        /// For the XML serializer (Serialize, and reading a saved file back): a file read on its own
        /// gets a constraint helper of the base unit system.
        /// </summary>
        private GuiFileStorage() : this(new StorageConstraintHelper(Units.UnitSystem.Base))
        {
        }

        /// <summary>
        /// Cleanup method.
        /// </summary>
        internal void Cleanup()
        {
            Content.Clear();

            // The lock is disposed after Content is cleared, so no further read or write locks can
            // be taken after cleanup.
            ConstraintHelper = null;
            _contentAccessLock.Dispose();
        }

        #region Helper methods
        /// <summary>
        /// Returns the first section whose name matches ignoring case, or null when none matches; a
        /// leading '$' on the query is dropped, so "$Data" and "data" find the same section.
        /// </summary>
        private GuiFileSectionStorage FindSectionStorageByName(string name)
        {
            // Ignore preceding '$' character
            name = name.TrimStart('$');

            foreach (var section in Content)
            {
                if (section.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return section;
            }

            return null;
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Method to set all usage flags (*UsedAsEvaluationParameter) to false for an
        /// entire tree hierarchy at once.
        /// </summary>
        public void ResetUsageFlags()
        {
            // Only a read lock is held, so usage flags can be reset while other readers run, but
            // not while content is being replaced.
            using (WaitToReadLock())
            {
                foreach (var section in Content)
                    section.ResetUsageFlags();
            }
        }

        /// <summary>
        /// Save as XML to a stream.
        /// </summary>
        /// <param name="XMLStorageStream"></param>
        public void Serialize(StreamWriter XMLStorageStream)
        {
            if (XMLStorageStream != null)
            {
                // The serializer is created only when a stream is given; a null stream writes
                // nothing and raises no error.
                var serializer = new XmlSerializer(typeof(GuiFileStorage));

                // Don't serialize while others are writing
                using (WaitToReadLock())
                {
                    serializer.Serialize(XMLStorageStream, this);
                }
            }
        }

        /// <summary>
        /// Merge a storage container into this one.
        /// </summary>
        /// <param name="Other">Other container to merge into this one.</param>
        /// <param name="removeUnused">True if any sections that don't occur in the other container should be removed, false to leave them.</param>
        /// <param name="replaceExisting">True if duplicate sections should assume the content in the other container, false for the content of this container to be kept.</param>
        internal void MergeDataFrom(GuiFileStorage Other, bool removeUnused, bool replaceExisting)
        {
            // Sections found in this container are merged in place; sections not found are moved
            // across as objects, not copied, after their top container is refreshed.
            foreach (GuiFileSectionStorage newSection in Other.Content)
            {
                var existingSection = FindSectionStorageByName(newSection.Name);

                if (existingSection != null)
                {
                    existingSection.MergeContent(newSection, replaceExisting);
                }
                else
                {
                    // Refreshes the top container reference of the incoming section before it
                    // joins this collection.
                    newSection.UpdateTopContainer();
                    Content.Add(newSection);
                }
            }

            if (removeUnused)
            {
                // The list is materialised with ToList before removal, because removing from
                // Content while enumerating it would invalidate the enumerator.
                foreach (var unusedSection in Content.Where(e => e != null).Where(e => Other.FindSectionStorageByName(e.Name) == null).ToList())
                {
                    Content.Remove(unusedSection);
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Constraint helper that provides knowledge of the constraint set data, defined parameters, units etc.
        /// </summary>
        [XmlIgnore]
        public StorageConstraintHelper ConstraintHelper { get; private set; }

        ObservableStorageCollection<GuiFileSectionStorage> _content = null;
        /// <summary>
        /// Collection of sections.
        /// </summary>
        [XmlElement("GuiFileSectionStorage")]
        public ObservableStorageCollection<GuiFileSectionStorage> Content
        {
            get
            {
                return _content;
            }
            // Assignment goes through SetContent, so XML deserialization and callers both replace
            // content under the write lock, and the collection instance itself is never swapped.
            set 
            {
                SetContent(value);
            }
        }

        /// <summary>
        /// True if the file container has no contents, thus occupying no significant disk space.
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty
        {
            get
            {
                return Content == null || Content.Count == 0;
            }
        }

        /// <summary>
        /// Replace all content in a thread-safe manner.
        /// </summary>
        /// <param name="newContent">Content to replace.</param>
        public void SetContent(IEnumerable<GuiFileSectionStorage> newContent)
        {
            using (WaitToWriteLock())
            {
                // Clearing happens even when newContent is null, so passing null empties the
                // container.
                _content.Clear();
                if (newContent != null)
                {
                    _content.AddRange(newContent);
                }
            }
        }

        /// <summary>
        /// Raised when defined items storages are added to or removed from any contained parameter sections at any hierarchy level.
        /// </summary>
        public event EventHandler DefinedItemsChanged
        {
            // Handlers are attached to the constraint helper, so they are lost when the helper is
            // replaced and throw NullReferenceException after Cleanup has set it to null.
            add
            {
                ConstraintHelper.DefinedItemsChanged += value;
            }
            remove
            {
                ConstraintHelper.DefinedItemsChanged -= value;
            }
        }

        /// <summary>
        /// Raised when parameters within any contained parameter sections at any hierarchy level change.
        /// </summary>
        public event EventHandler ParametersChanged
        {
            add
            {
                ConstraintHelper.ParametersChanged += value;
            }
            remove
            {
                ConstraintHelper.ParametersChanged -= value;
            }
        }

        /// <summary>
        /// True if this gui file storage was not loaded from a file.
        /// </summary>
        [XmlIgnore]
        public bool IsTemporary
        {
            get
            {
                return _isTemporary;
            }
            set
            {
                // The event fires only on an actual change, so repeated assignments of the same
                // value stay silent.
                if (_isTemporary != value)
                {
                    _isTemporary = value;
                    SendEvent(IsTemporaryChanged);
                }
            }
        }
        private bool _isTemporary;

        /// <summary>
        /// Raised when value of IsTemporary changes.
        /// </summary>
        public event EventHandler IsTemporaryChanged;

        /// <summary>
        /// Dictionary containing numeric parameters (section specific)
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, EqValue> EvaluatedParameters
        {
            get
            {
                // Returns null once Cleanup has cleared the helper; callers must check before use.
                if (ConstraintHelper != null)
                {
                    return ConstraintHelper.EvaluatedParams;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Unit system in effect for the contained .gui file data.
        /// </summary>
        [XmlIgnore]
        public Units.UnitSystem UnitSystem
        {
            get
            {
                if (ConstraintHelper != null)
                {
                    return ConstraintHelper.UnitSystem;
                }
                else
                {
                    // Falls back to the base unit system when no constraint helper is attached.
                    return Units.UnitSystem.Base;
                }
            }
        }
        #endregion

        #region Thread safety helpers
        private Wintellect.Threading.ResourceLocks.ResourceLock _contentAccessLock;

        /// <summary>
        /// Enables multiple reading and locks writing to Content. Release the lock object when done.
        /// </summary>
        /// <returns>An IDisposable resource lock.</returns>
        public IDisposable WaitToReadLock()
        {
            return _contentAccessLock.WaitToRead();
        }

        /// <summary>
        /// Locks writing to Content. Release the lock object when done.
        /// </summary>
        /// <returns>An IDisposable resource lock.</returns>
        public IDisposable WaitToWriteLock()
        {
            return _contentAccessLock.WaitToWrite();
        }
        #endregion

        #region Event support
        /// <summary>
        /// Safely send an event.
        /// </summary>
        /// <param name="event">The event object to send.</param>
        protected void SendEvent(EventHandler @event)
        {
            if (@event != null)
            {
                try
                {
                    @event(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        #endregion
    }
}
