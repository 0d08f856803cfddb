/*
 * Keeps a tree of child data models in step with the observable content of one keyword-file
 * section storage. The constructor builds one child per storage item under a read lock and
 * subscribes to the storage collection's change events. Each add, move, remove, replace or reset
 * event is turned into the matching change on Children, and keyword children are hooked to the
 * parent document's change handler while the section is active. Edits run the other way:
 * RemovePartAt and InsertPartAt change the storage content under a write lock, and the collection
 * events they raise update Children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Core.Converters;
using BRANELOR.Cyrarex.Core.DataModels;
using BRANELOR.Cyrarex.Core.DataModels.Extensions;
using BRANELOR.Cyrarex.Units;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.DataModels
{
    /// <summary>
    /// Data model for a section of a keyword document.
    /// </summary>
    public class KeywordDocumentSectionDM : HierarchicalDataModel<KeywordDocumentDM, DataModelBase>
    {
        /// <summary>
        /// Cache of keyword names the section syntax allows, filled on first read of
        /// ValidKeywordNames and never cleared in this class.
        /// </summary>
        private HashSet<string> validKeywords;
        /// <summary>
        /// Backing storage for this section, set once by the constructor.
        /// </summary>
        private KeywordFileSectionStorage storage;

        internal KeywordFileSectionStorage GetSectionStorage()
        {
            return storage;
        }

        private void SetSectionStorage(KeywordFileSectionStorage value)
        {
            storage = value;
        }

        /// <summary>
        /// Initializes a new instance of the BRANELOR.Cyrarex.DataModels.KeywordDocumentSectionDM class.
        /// </summary>
        public KeywordDocumentSectionDM(KeywordFileSectionStorage storage, KeywordDocumentDM parent)
            : base(parent)
        {
            // Change detection is switched on before the children are built, and
            // ResetChangeDetection below clears whatever that build recorded, so a fresh model
            // starts from a clean baseline.
            EnableChangeDetection = true;

            SetSectionStorage(storage);

            // The read lock covers both the snapshot of the content and the event subscription, so
            // a writer that takes the write lock cannot change the content between the two.
            using (GetSectionStorage().WaitToReadLock())
            {
                GenerateChildren();
                ((ObservableCollection<KeywordStorageBase>)GetSectionStorage().Content).CollectionChanged += new NotifyCollectionChangedEventHandler(KeywordDocumentSectionDM_CollectionChanged);
            }

            ResetChangeDetection();
            State = ModelStates.Valid;
        }

        public string Name
        {
            get { return GetSectionStorage().Name; }
        }

        public HashSet<string> ValidKeywordNames
        {
            get
            {
                // If the storage, its Syntax or KeywordsProper is null, an empty set is cached,
                // and a syntax that appears later is not picked up.
                if (validKeywords == null)
                {
                    if (GetSectionStorage() != null && GetSectionStorage().Syntax != null && GetSectionStorage().Syntax.KeywordsProper != null)
                        validKeywords = new HashSet<string>(GetSectionStorage().Syntax.KeywordsProper.Select(e => e.Name));
                    else
                        validKeywords = new HashSet<string>();
                }

                return validKeywords;
            }
        }

        public bool IsPostProcessing
        {
            get
            {
                // False when the storage or its syntax is missing.
                return GetSectionStorage() != null && GetSectionStorage().Syntax != null && GetSectionStorage().Syntax.PostProcessing;
            }
        }

        public KeywordDM this[string keywordName]
        {
            get
            {
                // Leading asterisks are stripped, so "*NODE" and "NODE" find the same child. The
                // first keyword child with that exact name is returned, or null if there is none.
                // keywordName must not be null.
                keywordName = keywordName.TrimStart('*');
                return Children.OfType<KeywordDM>().Where(e => e.Name == keywordName).FirstOrDefault();
            }
        }

        protected override void OnActivating()
        {
            foreach (DataModelBase child in Children)
                if (child != null)
                {
                    // The handler is attached only to a child that is still inactive, so
                    // activating an already active child does not subscribe it twice.
                    if (child is KeywordDM && !child.IsActive)
                        (child as KeywordDM).ContentChanged += Parent.OnKeywordChildChanged;
                    child.Activate();
                }
        }

        protected override void OnDeactivated()
        {
            foreach (DataModelBase child in Children)
                if (child != null)
                {
                    child.Deactivate();
                    // The handler is detached only once Deactivate has really left the child
                    // inactive, which mirrors the check in OnActivating.
                    if (child is KeywordDM && !child.IsActive)
                        (child as KeywordDM).ContentChanged -= Parent.OnKeywordChildChanged;
                }
        }

        protected override void OnDispose()
        {
            // Change detection is switched off first so the teardown below is not recorded as a
            // change. The storage event is then unsubscribed so later storage edits no longer
            // reach a disposed model.
            EnableChangeDetection = false;

            ((ObservableCollection<KeywordStorageBase>)GetSectionStorage().Content).CollectionChanged -= new NotifyCollectionChangedEventHandler(KeywordDocumentSectionDM_CollectionChanged);

            // Deactivating first detaches the children's handlers from the parent before they are
            // disposed.
            Deactivate();

            Children.ForEach(e => e.Dispose());
            Children.Clear();

            State = ModelStates.Invalid;
        }

        #region CollectionChanged
        /// <summary>
        /// Runs for every change to the storage content and translates it into the same change on
        /// Children. Touch is called at the end for every action, including cases where nothing
        /// changed.
        /// </summary>
        private void KeywordDocumentSectionDM_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    HandleItemsAdded(e.NewItems.OfType<KeywordStorageBase>());
                    break;

                case NotifyCollectionChangedAction.Move:
                    // The offset is the distance moved: an item moved from 3 to 5 gives 5 - 3 = 2.
                    HandleItemsMoved(e.OldItems.OfType<KeywordStorageBase>(), e.NewStartingIndex - e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    HandleItemsRemoved(e.OldItems.OfType<KeywordStorageBase>());
                    break;

                case NotifyCollectionChangedAction.Replace:
                    HandleItemsReplaced(e.OldItems.OfType<KeywordStorageBase>().ToList(), e.NewItems.OfType<KeywordStorageBase>().ToList());
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // A reset rebuilds everything. Each old child is detached from the parent's
                    // handler and disposed, a new child is made for each storage item, and the new
                    // children are activated and hooked up only if the section is active.
                    using (GetSectionStorage().WaitToReadLock())
                        using (Children.BeginBulkOperation())
                        {
                            Children.ForEach(@as =>
                            {
                                if (@as is KeywordDM)
                                    (@as as KeywordDM).ContentChanged -= Parent.OnKeywordChildChanged;
                                @as.Dispose();
                            });
                            Children.Clear();
                            GenerateChildren();
                            if (IsActive)
                                Children.ForEach(@as =>
                                {
                                    @as.Activate();
                                    if (@as is KeywordDM)
                                        (@as as KeywordDM).ContentChanged += Parent.OnKeywordChildChanged;
                                });
                        }
                    break;
            }

            Touch();
        }
        #endregion CollectionChanged

        /// <summary>
        /// Fjerner et tall av indekser med gitt størrelse til bloken og oppdaterer modellen nedover i hierarkiet.
        /// </summary>
        public DataModelBase RemovePartAt(int index, int count = 1)
        {
            // Valid calls need 1 <= index and index + count - 1 < Children.Count. For example,
            // index 2 with count 3 needs at least 5 children. Index 0 is the section header and
            // cannot be removed.
            using (GetSectionStorage().WaitToWriteLock())
            {
                if (index < 0 || index + count - 1 >= Children.Count)
                    throw new ArgumentNullException("index");
                if (index == 0)
                    throw new NotSupportedException("Section header cannot be deleted");

                // Only the first removed child is returned, taken before removal changes the
                // positions.
                DataModelBase part = this[index];

                // RemoveParts changes only the storage. Children are removed and disposed by
                // HandleItemsRemoved through the collection event.
                if (RemoveParts(index, count))
                {
                    Touch();
                    // The first removed part decides what is marked dirty. A significant part
                    // makes this section dirty. Otherwise the file is marked dirty through the top
                    // parent, but only when that parent is a KeywordFileDM.
                    if (part.IsSignificant)
                        IsDirty = true;
                    else
                    {
                        var parent = GetTopParent() as KeywordFileDM;
                        if (parent != null)
                            parent.FileDM.IsDirty = true;
                    }
                }

                return part;
            }
        }

        /// <summary>
        /// Setter inn tekst på gitt indeks og oppdaterer modellen nedover i hierarkiet.
        /// </summary>
        /// <param name="index">Indeksen som teksten skal settes inn i.</param>
        public void InsertPartAt(int index, string content, UnitSystem unitSystem)
        {
            // Wraps the single string so both overloads go through the same splitting.
            List<string> list = new List<string>();
            list.Add(content);
            InsertPartAt(index, list, unitSystem);
        }

        /// <summary>
        /// Setter inn tekst på gitt indeks og oppdaterer modellen nedover i hierarkiet.
        /// </summary>
        /// <param name="index">Indeksen som teksten skal settes inn i.</param>
        public void InsertPartAt(int index, List<string> content, UnitSystem unitSystem)
        {
            // The lines are copied into a new list, so the header insertion in InsertPart never
            // changes the caller's list.
            List<string> lines = new List<string>();

            // Each entry is split only on Environment.NewLine, so one string holding several
            // platform lines becomes several lines.
            foreach (string line in content)
                lines.AddRange(line.Split(new[] { Environment.NewLine }, StringSplitOptions.None));

            InsertPart(index, lines, unitSystem);
        }

        private void InsertPart(int index, List<string> content, UnitSystem unitSystem)
        {
            // index may equal Children.Count, which appends. Index 0 is the header and is
            // rejected, and content must hold at least one line.
            if (index < 0 || index > Children.Count)
                throw new IndexOutOfRangeException();
            if (index == 0)
                throw new NotSupportedException("Insering into section header is not possible.");
            if (content == null || content.Count < 1)
                throw new ArgumentNullException("content");

            // Text that does not begin with a keyword line gets this section's header added in
            // front. For example, with Name "NODE", ["1 2 3"] becomes ["*NODE", "1 2 3"], so the
            // parser reads it as this section.
            if (!content.First().StartsWith("*"))
                content.Insert(0, "*" + Name);

            var file = KeywordParser.ParseKeywordContent(content.Select(@do => new Tuple<string, bool>(@do, false)).ToList(), unitSystem);

            KeywordFileSectionStorage section = null;
            // The parse must give exactly one section. Anything else leaves section null and is
            // rejected below.
            if (file != null && file.Content.Count == 1)
                section = file.Content[0] as KeywordFileSectionStorage;

            // At least two items are needed, the parsed header plus one part. Skip(1) later drops
            // that header so only the parts are inserted.
            if (section == null || section.Content.Count < 2)
                throw new ArgumentException("Import file must contain at least two keywords.", "content");

            // Text that starts with another section's header parses but is rejected here.
            if (section.Name != Name)
            {
                throw new ArgumentException("Import file contain keywords from another section than the current document.", "content");
            }

            using (GetSectionStorage().WaitToWriteLock())
            {
                // index is applied to the storage content and the new children come from the Add
                // event. After that, Children[index] is the first inserted part, which decides the
                // dirty flag as in RemovePartAt.
                if (InsertParts(index, section.Content.Skip(1)))
                {
                    Touch();
                    if (Children[index].IsSignificant)
                        IsDirty = true;
                    else
                    {
                        var parent = GetTopParent() as KeywordFileDM;
                        if (parent != null)
                            parent.FileDM.IsDirty = true;
                    }
                }
            }
        }

        public IEnumerable<string> GetAvailableKeywords()
        {
            // Allowed names not yet used by any keyword child. Except also removes duplicates.
            return ValidKeywordNames.Except(Children.OfType<KeywordDM>().Select(@as => @as.Name));
        }

        /// <summary>
        /// Gets the text content of this section.
        /// </summary>
        public string GetText(bool includeExternalContent)
        {
            return KeywordToTextConverter.ConvertToText(GetSectionStorage(), includeExternalContent);
        }

        /// <summary>
        /// Insert a set of KeywordStorageBase as DataModel children.
        /// </summary>
        private void HandleItemsAdded(IEnumerable<KeywordStorageBase> items)
        {
            // Each added item is located in the storage by IndexOf and placed at the same position
            // in Children. Items whose position lies beyond the end of Children are skipped.
            using (GetSectionStorage().WaitToReadLock())
                using (Children.BeginBulkOperation())
                    foreach (KeywordStorageBase item in items)
                    {
                        int i = ((ObservableCollection<KeywordStorageBase>)GetSectionStorage().Content).IndexOf(item);
                        if (i >= 0 && i <= Children.Count)
                        {
                            DataModelBase node = GenerateDataModel(item);
                            if (node != null)
                            {
                                if (i == Children.Count)
                                    Children.Add(node);
                                else
                                    Children.Insert(i, node);
                                
                                // Inactive sections leave the new child inactive and unhooked;
                                // OnActivating does both later.
                                if (IsActive)
                                {
                                    node.Activate();
                                    if (node is KeywordDM)
                                        (node as KeywordDM).ContentChanged += Parent.OnKeywordChildChanged;
                                }
                            }
                        }
                    }
        }

        private void HandleItemsMoved(IEnumerable<KeywordStorageBase> items, int offset)
        {
            using (GetSectionStorage().WaitToReadLock())
                using (Children.BeginBulkOperation())
                    foreach (KeywordStorageBase item in items)
                    {
                        int pos = ((ObservableCollection<KeywordStorageBase>)GetSectionStorage().Content).IndexOf(item);
                        // prev is the child's old position. For a move from 3 to 5, pos is 5,
                        // offset is 2 and prev is 3, so Children.Move(3, 5) is called. Both
                        // positions must lie inside Children or the item is skipped.
                        int prev = pos - offset;
                        if (prev >= 0 && prev < Children.Count &&
                            pos >= 0 && pos < Children.Count)
                            ((ObservableCollection<DataModelBase>)Children).Move(pos - offset, pos);
                    }
        }

        private void HandleItemsRemoved(IEnumerable<KeywordStorageBase> items)
        {
            using (GetSectionStorage().WaitToReadLock())
                using (Children.BeginBulkOperation())
                    foreach (KeywordStorageBase item in items)
                    {
                        // The child is found through its storage object, not by position.
                        DataModelBase child = FindChild(item);
                        if (child != null)
                        {
                            if (child is KeywordDM)
                                (child as KeywordDM).ContentChanged -= Parent.OnKeywordChildChanged;
                            // The order matters: detach the handler, deactivate, dispose and only
                            // then remove the child.
                            child.Deactivate();
                            child.Dispose();
                            Children.Remove(child);
                        }
                    }
        }

        private void HandleItemsReplaced(IList<KeywordStorageBase> oldItems, IList<KeywordStorageBase> newItems)
        {
            // A replace with different old and new counts is ignored completely, and Children is
            // left unchanged.
            if (oldItems.Count != newItems.Count)
                return;

            using (GetSectionStorage().WaitToReadLock())
                using (Children.BeginBulkOperation())
                    for (int i = 0; i < oldItems.Count; i++)
                    {
                        DataModelBase node = FindChild(oldItems[i]);
                        if (node != null)
                        {
                            int pos = ((ObservableCollection<KeywordStorageBase>)GetSectionStorage().Content).IndexOf(newItems[i]);
                            // The child is swapped only when the new item's storage position
                            // matches the old child's position in Children. Otherwise that pair is
                            // skipped.
                            if (pos == Children.IndexOf(node))
                            {
                                if (node is KeywordDM)
                                    (node as KeywordDM).ContentChanged -= Parent.OnKeywordChildChanged;
                                node.Deactivate();
                                node.Dispose();
                                Children.Remove(node);

                                DataModelBase newNode = GenerateDataModel(newItems[i]);
                                if (pos == Children.Count)
                                    Children.Add(newNode);
                                else
                                    Children.Insert(pos, newNode);
                                
                                if (IsActive)
                                {
                                    newNode.Activate();
                                    if (newNode is KeywordDM)
                                        (newNode as KeywordDM).ContentChanged += Parent.OnKeywordChildChanged;
                                }
                            }
                        }
                    }
        }

        /// <summary>
        /// Returns false, and changes nothing, for null or empty parts or an index outside
        /// 0..Count. Content is cast to ObservableList for AddRange and InsertRange.
        /// </summary>
        private bool InsertParts(int index, IEnumerable<KeywordStorageBase> parts)
        {
            if (parts == null || parts.Count() == 0)
                return false;
            if (index < 0 || index > ((ObservableCollection<KeywordStorageBase>)GetSectionStorage().Content).Count)
                return false;
            if (index == ((ObservableCollection<KeywordStorageBase>)GetSectionStorage().Content).Count)
                ((ObservableList<KeywordStorageBase>)GetSectionStorage().Content).AddRange(parts);
            else
                ((ObservableList<KeywordStorageBase>)GetSectionStorage().Content).InsertRange(index, parts);

            return true;
        }

        /// <summary>
        /// Only the start index is checked here, so the caller must check count. State shows
        /// Updating during the removals and is then restored.
        /// </summary>
        private bool RemoveParts(int index, int count)
        {
            if (index < 0 || index >= ((ObservableCollection<KeywordStorageBase>)GetSectionStorage().Content).Count)
                return false;

            ModelStates oldState = State;
            State = ModelStates.Updating;

            // Removing at the same index count times works because later items shift down. With
            // index 2 and count 3, the items first at 2, 3 and 4 go.
            for (int i = 0; i < count; i++)
                ((ObservableCollection<KeywordStorageBase>)GetSectionStorage().Content).RemoveAt(index);

            State = oldState;

            return true;
        }

        private void GenerateChildren()
        {
            // Must only run on empty Children, as in the constructor and after Clear in a reset. A
            // second call would add duplicates.
            if (Children.Count > 0)
                throw new InvalidOperationException("Das Boot");

            // Storage items of other types add a null child, which OnActivating and OnDeactivated
            // skip.
            foreach (KeywordStorageBase item in ((ObservableCollection<KeywordStorageBase>)GetSectionStorage().Content))
                Children.Add(GenerateDataModel(item));
        }

        private DataModelBase GenerateDataModel(KeywordStorageBase item)
        {
            DataModelBase child = null;

            // Maps KeywordStorage to KeywordDM and KeywordLineStorage to DummyLineDM. Any other
            // type gives null.
            if (item is KeywordStorage)
                child = new KeywordDM(item as KeywordStorage, this);
            else if (item is KeywordLineStorage)
                child = new DummyLineDM(item as KeywordLineStorage, this);

            return child;
        }

        private DataModelBase FindChild(KeywordStorageBase item)
        {
            // Matches with == against each child's own storage object, looking only among children
            // of the matching model type.
            if (item is KeywordStorage)
                return Children.OfType<KeywordDM>().FirstOrDefault(s => item == s.GetStorage());
            if (item is KeywordLineStorage)
                return Children.OfType<DummyLineDM>().FirstOrDefault(@as => item == @as.GetLineStorage());

            return null;
        }
    }
}
