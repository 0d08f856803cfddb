using System;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Core;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace BRANELOR.Cyrarex.DataModels
{
	/// <summary>
	/// Represents the current state of a KeywordDocument.
	/// </summary>
	public class KeywordDocumentDM : HierarchicalDataModel<KeywordFileDM, DataModelBase>
	{
		static Dictionary<string, Dictionary<string, HashSet<string>>> validTags;
		Dictionary<int, KeywordLineDM> lineModelCache;

		KeywordFileStorage fileStorage;

        private object syncObject = new object();

		#region Construction and Disposal
		public KeywordDocumentDM(KeywordFileStorage storage, KeywordFileDM parentFileModel)
			: base(parentFileModel)
		{
			EnableChangeDetection = true;
			lineModelCache = new Dictionary<int, KeywordLineDM>();

			SetKeywordStorage(storage);

			GetKeywordStorage().ParametersChanged += FileStorage_ParametersChanged;
			GetKeywordStorage().DefinedItemsChanged += FileStorage_DefinedItemsChanged;
			GetKeywordStorage().ValidationFinished += FileStorage_ValidationFinishedHandler;

            // Children are built and the change handler is subscribed under a single read lock.
            // This stops a content change from landing between the two and being missed.
            using (GetKeywordStorage().WaitToReadLock())
            {
                CreateChildrenFromFileStorage();

                GetKeywordStorage().Content.CollectionChanged += FileStorageContentChangedHandler;
            }

			//Cache a new model
			ResetChangeDetection();
			State = ModelStates.Valid;
		}

		#endregion

		#region Properties

		internal KeywordFileStorage GetKeywordStorage()
		{
			return fileStorage;
		}

		private void SetKeywordStorage(KeywordFileStorage storage)
		{
			fileStorage = storage;
		}

		/// <summary>
		/// Returns a list of valid keyword sections names
		/// </summary>
		public static IEnumerable<string> ValidSectionNames
		{
			get
			{
				return KeywordTemplateInfo.KnownSectionNames;
			}
		}

		/// <summary>
		/// Returns a list of valid keyword file directives.
		/// </summary>
		public static IEnumerable<DirectiveDefinition> ValidDirectives
		{
			get
			{
				return KeywordTemplateInfo.KnownDirectives
					.Select(e => new DirectiveDefinition(e.Name, e.HasValue));
			}

		}

		/// <summary>
		/// Gets the names of all valid directives.
		/// </summary>
		public static IEnumerable<string> ValidDirectiveNames
		{
			get
			{
				return KeywordTemplateInfo.KnownDirectives.Select(e => e.Name);
			}
		}

		/// <summary>
		/// Inidicates all valid tags in a flattened hiearchiy representation.
		/// Key: SectionName
		/// Value (Key): KeywordName
		/// Value (Value): List of valid tag names
		/// </summary>
		public static Dictionary<string, Dictionary<string, HashSet<string>>> ValidTags
		{
			get
			{
				// This is built lazily once and shared by all instances. The check is not locked,
				// so concurrent first calls may each build it.
				if (validTags == null)
				{
					// ToDictionary throws if two sections, or two keywords within a section, have
					// the same name.
					validTags = KeywordTemplateInfo.KeywordTemplates.KeywordTemplateSections.ToDictionary(e => e.Name, e => e.KeywordSyntaxRules.KeywordSyntax.ToDictionary(o => o.Name, o => new HashSet<string>(o.TagInfo.Keys)));
				}

				return validTags;
			}
		}

		/// <summary>
		/// Gets current Parameters defined in the document.
		/// Supplying consumers with read-access right now.
		/// </summary>
		public Dictionary<string, MathsParser.EqValue> Parameters
		{
			get
			{
				if (GetKeywordStorage() != null && GetKeywordStorage().EvaluatedParameters != null)
					return GetKeywordStorage().EvaluatedParameters;

				// Returns a new empty dictionary when nothing is evaluated, so callers never get
				// null. Changes to that dictionary are not kept.
				return new Dictionary<string, MathsParser.EqValue>();
			}
		}

		public Dictionary<string, int> ParameterDefinitionLineNumbers
		{
			get
			{
				if (GetKeywordStorage() != null && GetKeywordStorage().ParameterDefinitionLineNumbers != null)
					return GetKeywordStorage().ParameterDefinitionLineNumbers;

				return new Dictionary<string, int>();
			}
		}

		/// <summary>
		/// Indicates the Unit-System assigned to the system.
		/// </summary>
		public Units.UnitSystem UnitSystem
		{
			get
			{
				if (GetKeywordStorage() != null && GetKeywordStorage().ConstraintHelper != null)
					return GetKeywordStorage().ConstraintHelper.UnitSystem;

				return default(Units.UnitSystem);
			}
		}
		#endregion

        #region Events
        public event KeywordChangedEventHandler KeywordChanged;
		public event EventHandler DefinitionsChanged;
		public event EventHandler ParametersChanged;
		public event EventHandler ValidationFinished;
        #endregion

        #region Public Methods
        #region Base Methods
        protected override void OnActivating()
		{
			foreach (DataModelBase child in Children)
			{
				if (child != null)
				{
					child.Activate();
				}
			}
		}

		protected override void OnDeactivated()
		{
			foreach (DataModelBase child in Children)
			{
				if (child != null)
				{
					child.Deactivate();
				}
			}
		}

		protected override void OnDispose()
		{
			// Change detection is turned off first, so the teardown below is not recorded as an
			// edit.
			EnableChangeDetection = false;

			GetKeywordStorage().ParametersChanged -= FileStorage_ParametersChanged;
			GetKeywordStorage().DefinedItemsChanged -= FileStorage_DefinedItemsChanged;
			GetKeywordStorage().ValidationFinished -= FileStorage_ValidationFinishedHandler;

            GetKeywordStorage().Content.CollectionChanged -= FileStorageContentChangedHandler;

			Deactivate();

			// Children are disposed before Clear, so each model is released while still attached.
			Children.ForEach(e => e.Dispose());

			Children.Clear();

			State = ModelStates.Invalid;
		}

		protected override void OnTouch()
		{
			if (GetKeywordStorage() != null)
				GetKeywordStorage().ClearCachedLines();

			// The line cache is keyed by line number, so any change to the structure can move
			// lines. The whole cache is dropped instead of being adjusted.
			lineModelCache.Clear();
		}
		#endregion

		#region Event Handlers
		private void FileStorageContentChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddChildNodes(e.NewItems.OfType<KeywordStorageBase>());
					break;
				case NotifyCollectionChangedAction.Move:
					// Gives the net distance of the move from the event indices. For example, an
					// item moved from 5 to 2 gives -3, and MoveChildNodes then moves the child
					// from itemIndex + 3 back to itemIndex.
					MoveChildNodes(e.OldItems.OfType<KeywordStorageBase>(), e.NewStartingIndex - e.OldStartingIndex);
					break;
				case NotifyCollectionChangedAction.Remove:
					RemoveChildNodes(e.OldItems.OfType<KeywordStorageBase>());
					break;
				case NotifyCollectionChangedAction.Replace:
					ReplaceChildNodes(e.OldItems.OfType<KeywordStorageBase>().ToList(), e.NewItems.OfType<KeywordStorageBase>().ToList());
					break;
				case NotifyCollectionChangedAction.Reset:
                    // A reset rebuilds every child from the storage while holding the read lock,
                    // so the storage cannot change partway through. Bulk mode gathers the Clear
                    // and re-adds into one batch instead of sending a notification for each item.
                    using (GetKeywordStorage().WaitToReadLock())
                    {
                        using (Children.BeginBulkOperation(false))
                        {
                            Children.ForEach(@as => @as.Dispose());
                            Children.Clear();

                            CreateChildrenFromFileStorage();

                            if (IsActive)
                                Children.ForEach(by => by.Activate());
                            break;
                        }
                    }
			}

			//Invalidate cached model
			Touch();
		}

		void FileStorage_ParametersChanged(object sender, EventArgs e)
		{
			SendEvent(ParametersChanged);
		}

		void FileStorage_DefinedItemsChanged(object sender, EventArgs e)
		{
			SendEvent(DefinitionsChanged);
		}

		void FileStorage_ValidationFinishedHandler(object sender, EventArgs e)
		{
			SendEvent(ValidationFinished);
		}

		internal void OnKeywordChildChanged(object sender, EventArgs e)
		{
			if (sender is KeywordDM)
			{
				if (KeywordChanged != null)
					KeywordChanged(this, new KeywordChangedEventArgs(sender as KeywordDM));
			}
		}
		#endregion

		public void UpdateWholeDocument(string content)
		{
			// A null content leaves the document untouched. An empty string is still parsed.
			if (content == null)
				return;

			// The change baseline is reset before the storage is re-parsed. The whole-document
			// update is then recorded through IsDirty rather than through change tracking.
			ResetChangeDetection();
			KeywordParser.UpdateKeywordStorage(content, GetKeywordStorage(), Parent.FileName, true);

			Touch();

			IsDirty = true;
		}

		/// <summary>
		/// Removes the part or keyword at the specified index (and all child keywords)
		/// Triggers a re-evaluation of the underlying keyword storage and all objects affected by the removal.
		/// </summary>
		/// <param name="index">Index for part or keyword to removed</param>
		/// <param name="sectionCollectionChangedHandler">A handler to subscribe to all the section(s) that the controller will generate</param>
		public void RemovePartAt(int index, NotifyCollectionChangedEventHandler sectionCollectionChangedHandler)
		{
			RemovePartAt(index, 1, sectionCollectionChangedHandler);
		}
        
		/// <summary>
		/// Removes the part(s) or keyword(s) starting at the specified index and having the given count
		/// Triggers a re-evaluation of the underlying keyword storage and all objects affected by the removal.
		/// </summary>
		/// <param name="index">First index for part or keyword to removed</param>
		/// <param name="sectionCollectionChangedHandler">A handler to subscribe to all the section(s) that the controller will generate</param>
		public void RemovePartAt(int index, int count, NotifyCollectionChangedEventHandler sectionCollectionChangedHandler)
		{
            using (GetKeywordStorage().WaitToWriteLock())
            {
                // The check covers the whole range [index, index + count - 1]. For example, index
                // 3 with count 2 needs at least 5 children.
                if (index < 0 || index + (count - 1) >= Children.Count)
                    throw new ArgumentNullException("Index;Document has not element at given index and of provided count.");

                // The removed children are captured before the storage changes, because the
                // storage removal raises a Remove event and that event disposes these models.
                List<DataModelBase> before = new List<DataModelBase>();

                for (int i = 0; i < count; i++)
                {
                    before.Add(this[index + i]);
                }

                if (RemoveChildStorageNodes(index, count))
                {
                    Touch();

                    bool significantChange = false;

                    foreach (DataModelBase keywordBefore in before)
                    {
                        // Only sections were subscribed when they were inserted, so only sections
                        // are unsubscribed here.
                        if (sectionCollectionChangedHandler != null)
                            if (keywordBefore is KeywordDocumentSectionDM)
                                (keywordBefore as KeywordDocumentSectionDM).ChildrenCollectionChanged -= sectionCollectionChangedHandler;

                        if (keywordBefore.IsSignificant)
                            significantChange = true;
                    }

                    // When an inserted or removed part is significant, this document is marked
                    // dirty. Otherwise only the owning file is marked dirty, so a change to
                    // comments or blank lines still registers as a file edit.
                    if (significantChange)
                    {
                        IsDirty = true;
                    }
                    else
                    {
                        if (GetTopParent() is KeywordFileDM)
                            (GetTopParent() as KeywordFileDM).FileDM.IsDirty = true;
                    }
                }
            }
		}

        /// <summary>
        /// Inserts the part at the specified index, containing given content string.
        /// Triggers a re-evaluation of the underlying keyword storage and all objects affected by the removal.
        /// </summary>
        /// <param name="index">Index of insertion. Insert is pre it, so if left empty, will insert at index 0. Can not be negative or greater than count of keywords.</param>
        /// <param name="content">Actual new content to de-/serialize from/to.</param>
        /// <param name="unitSystem">UnitSystem for parsing.</param>
        /// <param name="sectionCollectionChangedHandler">A handler to subscribe to all the section(s) that the controller will generate</param>
        public void InsertPartAt(int index, string content, Units.UnitSystem unitSystem, NotifyCollectionChangedEventHandler sectionCollectionChangedHandler)
        {
            var content2 = new List<string>();
            content2.Add(content);

            InsertPartAt(index, content2, unitSystem, sectionCollectionChangedHandler);
        }
        /// <summary>
        /// Inserts the part at the specified index, containing given content string.
        /// Triggers a re-evaluation of the underlying keyword storage and all objects affected by the removal.
        /// </summary>
        /// <param name="index">Index of insertion. Insert is pre it, so if left empty, will insert at index 0. Can not be negative or greater than count of keywords.</param>
        /// <param name="content">Actual new content to de-/serialize from/to.</param>
        /// <param name="unitSystem">UnitSystem for parsing.</param>
        /// <param name="sectionCollectionChangedHandler">A handler to subscribe to all the section(s) that the controller will generate</param>
        public void InsertPartAt(int index, List<string> content, Units.UnitSystem unitSystem, NotifyCollectionChangedEventHandler sectionCollectionChangedHandler)
        {
            var lines = new List<string>();
            var separator = new string[] { Environment.NewLine };

            foreach (var c in content)
            {
                // Only Environment.NewLine is used as the separator, so a line ending in another
                // form stays inside one line. StringSplitOptions.None keeps empty lines, so blank
                // lines survive.
                lines.AddRange(c.Split(separator, StringSplitOptions.None));
            }

            InsertLinesAt(index, lines, unitSystem, sectionCollectionChangedHandler);
        }

        private void InsertLinesAt(int index, List<string> part, Units.UnitSystem unitSystem, NotifyCollectionChangedEventHandler sectionCollectionChangedHandler)
        {
            if (index < 0 || index > Children.Count)
                throw new IndexOutOfRangeException("Index must be between 0 and Children.Count.");
            if (part == null)
                throw new ArgumentNullException("Part", "A null value can not be inserted");

            // Build temp data structure to insert.
            var newContent = KeywordParser.ParseKeywordContent(part.Select(l => new Tuple<string, bool>(l, false)).ToList(), unitSystem).Content;

            using (GetKeywordStorage().WaitToWriteLock())
            {
                // Inserting into the storage raises Add events that create the child models
                // synchronously. Because of that, this[index + i] below already refers to the new
                // children.
                if (InsertChildStorageNodes(index, newContent))
                {
                    Touch();

                    bool significantChange = false;

                    for (int i = 0; i < newContent.Count; i++)
                    {
                        DataModelBase newKeyword = this[index + i];
                        if (sectionCollectionChangedHandler != null)
                            if (newKeyword is KeywordDocumentSectionDM)
                                (newKeyword as KeywordDocumentSectionDM).ChildrenCollectionChanged += sectionCollectionChangedHandler;

                        if (newKeyword.IsSignificant)
                            significantChange = true;
                    }

                    if (significantChange)
                    {
                        IsDirty = true;
                    }
                    else
                    {
                        if (GetTopParent() is KeywordFileDM)
                            (GetTopParent() as KeywordFileDM).FileDM.IsDirty = true;
                    }
                }
            }
        }

		/// <summary>
		/// Returns a Collection of available Keyword Sections that can be defined from this point onwards
		/// </summary>
		/// <returns>Collection of available Keyword Sections</returns>
		public IEnumerable<string> GetAvailableSections()
		{
			// Excludes the names of every section already present, so each section name is offered
			// only while it is not yet in the document.
			return ValidSectionNames.Except(Children.OfType<KeywordDocumentSectionDM>().Select(e => e.Name));
		}

		/// <summary>
		/// Returns the Keyword Line at the specified position
		/// </summary>
		/// <param name="lineNumber">Line index (starting at 1)</param>
		/// <returns></returns>
		public KeywordLineDM GetLine(int lineNumber)
		{
			if (lineNumber < 1)
				return null;

			KeywordLineDM retValue = null;

			// Any exception while building a line model results in null, and the failure is not
			// cached, so the next call tries again.
			try
			{
				if (lineModelCache.ContainsKey(lineNumber))
				{
					retValue = lineModelCache[lineNumber];
				}
				else
				{
					var newLineModel = new KeywordLineDM(this, lineNumber);

					// Only valid line models are cached. A line number that does not resolve gives
					// null.
					if (newLineModel.State == ModelStates.Valid)
					{
						retValue = newLineModel;
						lineModelCache[lineNumber] = retValue;
					}
				}
			}
			catch { }

			return retValue;
		}

		public KeywordStorage GetKeywordStorageForLine(int index)
		{
			return GetKeywordStorage().FindKeywordStorageForLine(index);
		}

		public KeywordStorage GetKeywordStorageForLine(int index, out int indexInKeyword)
		{
			indexInKeyword = 0;

			var keywordStorage = GetKeywordStorageForLine(index);

			if (keywordStorage != null)
			{
				var keywordIndex = GetKeywordStorage().FindLineForStorage(keywordStorage as KeywordStorageBase);

				// The offset is measured from the line where the keyword starts. It stays 0 when
				// no keyword covers the line.
				indexInKeyword = index - keywordIndex;
			}

			return keywordStorage;
		}

		public KeywordFileSectionStorage GetHelpKeywordSectionStorageForLine(int index)
		{
			return GetKeywordStorage().FindKeywordSectionStorageForLine(index);
		}

		/// <summary>
		/// Gets a section-specific index; will also count defined sections multiple times
		/// </summary>
		/// <param name="section">Section to search for</param>
		/// <returns>Index starting at 0</returns>
		public int GetSectionSpecificIndex(KeywordDocumentSectionDM section)
		{
			return Children.OfType<KeywordDocumentSectionDM>().ToList().IndexOf(section);
		}

		/// <summary>
		/// Gets a continuous section number (defined sections are identified as 0!)
		/// </summary>
		/// <param name="section">Section to search for</param>
		/// <returns>Index starting at 0</returns>
		public int GetSectionNumber(KeywordDocumentSectionDM section)
		{
			// Counts only sections with the same name, so the second section with a given name
			// returns 1. -1 means the section is not a child.
			return Children.OfType<KeywordDocumentSectionDM>().Where(e => e.Name == section.Name).ToList().IndexOf(section);
		}

		/// <summary>
		/// Returns a list of possible values in the entire file (filtering by constraints if available)
		/// </summary>
		/// <param name="entrySyntax">Entry syntax to analyze</param>
		/// <returns></returns>
		public List<string> GetPresetValues(KeywordEntrySyntax entrySyntax)
		{
			var values = new List<string>();

			if (entrySyntax.Constraint.IsPartiallyLimiting)
			{
				//Add Constraints
				values.AddRange(entrySyntax.Constraint.PresetValues);

				//Add defined items
				foreach (var dType in entrySyntax.Constraint.LimitedToDefinitionTypes)
				{
					var tArray = GetKeywordStorage().ConstraintHelper.GetDefinedValues(dType);

					if (tArray != null)
					{
						if (entrySyntax.Constraint.LimitingDefinitionTypesRequiringBraces.Contains(dType))
						{
							// Add braces to defined constraint values.
							tArray = tArray.Select(e => string.Format("{0}{1}{2}", '{', e, '}')).ToList();
						}
							
						values.AddRange(tArray);
					}
				}

				// Constraint presets and defined values can overlap, so duplicates are removed
				// while the first occurrence keeps its place.
				values = values.Distinct().ToList();
			}

			return values;
		}

		/// <summary>
		/// Gets the complete text representation of the file content stored in the lines of the DataModel
		/// </summary>
		/// <param name="includeExternalLines">Exclude external lines (also adds back empty lines hidden in keywords)</param>
		/// <returns>Complete file content</returns>
		public string GetText(bool includeExternalLines)
		{
            using (GetKeywordStorage().WaitToReadLock())
            {
                return Core.Converters.KeywordToTextConverter.ConvertToText(GetKeywordStorage(), includeExternalLines);
            }
		}

		/// <summary>
		/// Returns a mask of external lines
		/// </summary>
		/// <returns>Mask of external lines</returns>
		public bool[] GetExternalLines()
		{
			return GetKeywordStorage().GetExternalLines();
		}

		#endregion

		#region Storage Helper Methods

		private void AddChildNodes(IEnumerable<KeywordStorageBase> istorages)
		{
            using (GetKeywordStorage().WaitToReadLock())
            {
                using (Children.BeginBulkOperation(false))
                {
                    foreach (KeywordStorageBase doNode in istorages)
                    {
                        // The storage has already been changed when this runs, so the index in the
                        // storage is where the child belongs. An item no longer in Content gives
                        // -1 and is skipped.
                        int index = GetKeywordStorage().Content.IndexOf(doNode);

                        // Make sure index is in range
                        if (index >= 0 && index <= Children.Count)
                        {
                            DataModelBase newChildDataModel = CreateNodeFromStorageNode(doNode);

                            if (newChildDataModel != null)
                            {
                                // An index equal to Count means append, because Insert needs an
                                // existing position. Items are processed in order, so each one's
                                // storage index is at most the current child count.
                                if (index == Children.Count)
                                {
                                    // A null model, from a storage type that has no data model, is
                                    // never added here. CreateChildrenFromFileStorage and
                                    // ReplaceChildNodes do add the result without a null check.
                                    Children.Add(newChildDataModel);
                                }
                                else
                                {
                                    Children.Insert(index, newChildDataModel);

                                }

                                if (IsActive)
                                    newChildDataModel.Activate();
                            }
                        }
                    }
                }
            }
		}

		private void MoveChildNodes(IEnumerable<KeywordStorageBase> iStorages, int netStepCount)
		{
            using (GetKeywordStorage().WaitToReadLock())
            {
                using (Children.BeginBulkOperation(false))
                {
                    foreach (KeywordStorageBase @as in iStorages)
                    {
                        int itemIndex = GetKeywordStorage().Content.IndexOf(@as);

                        // Works back to the child's previous position from its current index in
                        // the storage. A negative result is skipped and the child is left where it
                        // is.
                        int oldIndex = itemIndex - netStepCount;

                        //Check oldoffset for negative offset (turns up as a bug from time to time)
                        if (oldIndex >= 0)
                        {
                            // Make sure indices are in range
                            if (oldIndex < Children.Count && itemIndex >= 0 && itemIndex < Children.Count)
                            {
                                Children.Move(itemIndex - netStepCount, itemIndex);
                            }
                        }
                    }
                }
            }
		}

		private void RemoveChildNodes(IEnumerable<KeywordStorageBase> istorages)
		{
            using (GetKeywordStorage().WaitToReadLock())
            {
                using (Children.BeginBulkOperation(false))
                {
                    foreach (KeywordStorageBase item in istorages)
                    {
                        DataModelBase child = GetDataModelFromStorage(item);

                        if (child != null)
                        {
                            child.Deactivate();
                            child.Dispose();

                            Children.Remove(child);
                        }
                    }
                }
            }
		}

		private void ReplaceChildNodes(IList<KeywordStorageBase> old, IList<KeywordStorageBase> nc)
		{
			// Replacements are paired by position, so lists of different lengths are ignored and
			// the children are left unchanged.
			if (old.Count != nc.Count)
				return;

            using (GetKeywordStorage().WaitToReadLock())
            {
                using (Children.BeginBulkOperation(false))
                {
                    for (int i = 0; i < old.Count; i++)
                    {
                        var affected = GetDataModelFromStorage(old[i]);

                        if (affected != null)
                        {
                            var ncIndex = GetKeywordStorage().Content.IndexOf(nc[i]);
                            // A child is swapped only when the new storage item sits at the
                            // position of the model it replaces. If the positions differ, that
                            // pair is skipped.
                            if (ncIndex == Children.IndexOf(affected))
                            {
                                affected.Deactivate();
                                affected.Dispose();

                                Children.Remove(affected);

                                var newModel = CreateNodeFromStorageNode(nc[i]);

                                if (ncIndex == Children.Count)
                                    Children.Add(newModel);
                                else
                                    Children.Insert(ncIndex, newModel);

                                if (IsActive)
                                    newModel.Activate();
                            }
                        }
                    }
                }
            }
		}

		private bool InsertChildStorageNodes(int iOffset, IEnumerable<KeywordStorageBase> iStorages)
		{
			if (iStorages == null || iStorages.Count() == 0)
				return false;

			if (iOffset < 0 || iOffset > GetKeywordStorage().Content.Count)
				return false;

			if (iOffset == GetKeywordStorage().Content.Count)
				GetKeywordStorage().Content.AddRange(iStorages);
			else
				GetKeywordStorage().Content.InsertRange(iOffset, iStorages);

			return true;
		}

		private bool RemoveChildStorageNodes(int iOffset, int iCount)
		{
			if (iOffset < 0 || iOffset >= GetKeywordStorage().Content.Count)
				return false;

			var oldState = State;
			// The state is Updating while the storage entries are removed, so code that checks
			// State can tell this is a removal in progress and not a steady state. The old state
			// is then restored, not forced to Valid.
			State = ModelStates.Updating;

			for (int i = 0; i < iCount; i++)
			{
				GetKeywordStorage().Content.RemoveAt(iOffset);
			}

			State = oldState;

			// Returns true even when iCount is zero or the range runs past the end; the caller
			// checks the range first. Each RemoveAt uses the same offset because the later items
			// shift down after every removal.
			return true;
		}

		private void CreateChildrenFromFileStorage()
		{
			// Must only run when there are no children, or the models would be duplicated. Callers
			// clear Children first.
			if (Children.Count > 0)
				throw new InvalidOperationException();

			foreach (KeywordStorageBase item in GetKeywordStorage().Content)
			{
				Children.Add(CreateNodeFromStorageNode(item));
			}
		}

		private DataModelBase CreateNodeFromStorageNode(KeywordStorageBase iStorage)
		{

			DataModelBase newModel = null;

			// Check types
			if (iStorage is KeywordFileSectionStorage)
			{
				newModel = new KeywordDocumentSectionDM(iStorage as KeywordFileSectionStorage, this);
			}
			else if (iStorage is KeywordStorage)
			{
				newModel = new KeywordDM(iStorage as KeywordStorage, this);
			}
			else if (iStorage is KeywordLineStorage)
			{
				newModel = new DummyLineDM(iStorage as KeywordLineStorage, this);
			}

			return newModel;
		}

		private DataModelBase GetDataModelFromStorage(KeywordStorageBase istorage)
		{
			if (istorage is KeywordFileSectionStorage)
			{
				// Lookup is by reference identity, so a storage item that compares equal to
				// another but is a different instance will not match.
				return Children.OfType<KeywordDocumentSectionDM>().FirstOrDefault(e => (object)istorage == (object)e.GetSectionStorage());
			}
			else if (istorage is KeywordLineStorage)
			{
				// KeywordLineStorage is checked before KeywordStorage. If the order matters for
				// derived types, keep it. The models are looked up by their own type.
				return Children.OfType<DummyLineDM>().FirstOrDefault(e => (object)istorage == (object)e.GetLineStorage());
			}
			else if (istorage is KeywordStorage)
			{
				return Children.OfType<KeywordDM>().FirstOrDefault(e => (object)istorage == (object)e.GetStorage());
			}

			return null;
		}

		#endregion
	}
}
