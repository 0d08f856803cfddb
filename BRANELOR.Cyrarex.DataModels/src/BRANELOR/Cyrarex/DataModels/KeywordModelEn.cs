/*
 * KeywordDM models one parsed keyword held in a KeywordStorage, under a document or section model;
 * KeywordChangedEventArgs carries such a model. Text edits go through UpdateContent (synchronous)
 * or AsyncUpdateContent. Both call UpdateKeywordModel, which adds missing header lines, parses the
 * text and replaces the storage content under a lock. While active, the model listens to the
 * storage content collection and turns changes into a ContentChanged event raised on the
 * dispatcher. A successful update marks this model, and through OnSetDirtyFlag its parent, dirty.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Core.Converters;
using BRANELOR.Cyrarex.DataModels;
using BRANELOR.Cyrarex.Util;
using BRANELOR.MathsParser;
using BRANELOR.Cyrarex.Units;


namespace BRANELOR.Cyrarex.DataModels
{
    public class KeywordChangedEventArgs : EventArgs
    {
        private KeywordDM _KeywordModel;

        public KeywordChangedEventArgs(KeywordDM keywordModel)
        {
            KeywordModel = keywordModel;
        }

        public KeywordDM KeywordModel { get { return _KeywordModel; } private set { _KeywordModel = value; } }
    }

    #region KeywordModel

    public class KeywordDM : DataModelBase
    {
        #region Private Fields

        private KeywordStorage _KeywordStorage;
        private DataModelBase _ParentDataModel;


        private AccessMonitor _ChildrenMonitor;
        private readonly object _ParserLock = new object();
        /// <summary>
        /// A per-instance Guid passed as the first argument to the DelayRun call in
        /// OnContentChanged.
        /// </summary>
        private Guid _ContentChanged_AsyncInvoker = Guid.NewGuid();

        #endregion

        #region Internal Methods

        internal KeywordStorage GetStorage()
        {
            return _KeywordStorage;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The parent may be null, a document or a section; any other model type throws.
        /// </summary>
        public KeywordDM(KeywordStorage keywordStorage, DataModelBase parentDataModel)
        {
            if (parentDataModel != null && !(parentDataModel is KeywordDocumentDM)
                && !(parentDataModel is KeywordDocumentSectionDM))
            {
                throw new ArgumentException(
                    @"Keywordmodel must only contain KeywordSectionModels.",
                    @"parentDataModel");
            }

            _ChildrenMonitor = new AccessMonitor(false);
            _KeywordStorage = keywordStorage;
            _ParentDataModel = parentDataModel;
            State = ModelStates.Valid;
        }

        #endregion

        #region Public Properties

        public string Name
        {
            get { return _KeywordStorage.Name; }
        }

        public KeywordDocumentSectionDM ParentSection
        {
            get { return _ParentDataModel as KeywordDocumentSectionDM; }
        }

        #endregion

        #region Public Events

        public event EventHandler ContentChanged;

        #endregion

        #region Public Methods

        /// <summary>
        /// Content changes are observed only between activation and deactivation.
        /// </summary>
        protected override void OnActivating()
        {
            _KeywordStorage.Content.CollectionChanged += ContentChangedHandler;
        }

        protected override void OnDeactivated()
        {
            _KeywordStorage.Content.CollectionChanged -= ContentChangedHandler;
        }

        public override DataModelBase GetParent()
        {
            return _ParentDataModel;
        }

        protected override void OnSetDirtyFlag()
        {
            if (IsDirty && _ParentDataModel != null)
            {
                // Dirty marks the parent too, when there is one.
                _ParentDataModel.IsDirty = true;
            }
        }

        /// <summary>
        /// While an update is replacing the content, per-item events are ignored. The monitor's
        /// finish callback raises a single change instead.
        /// </summary>
        private void ContentChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_ChildrenMonitor.IsBusy)
            {
                return;
            }

            OnContentChanged();
        }

        /// <summary>
        /// finishedCallback runs before the result is read, so it is called whether or not parsing
        /// succeeded. Touch and the dirty flag run only on success, posted to Dispatcher.
        /// </summary>
        public void AsyncUpdateContent(
            string content,
            UnitSystem unitSystem,
            Action finishedCallback)
        {
            Action d = finishedCallback;

            ThreadingUtil.DelayRun<bool, string, UnitSystem>(
                UpdateKeywordModel,
                content,
                unitSystem,
                ia =>
                    {
                        if (d != null)
                        {
                            d();
                        }

                        // If AsyncState is not the expected delegate, the result is never read and
                        // the model is not marked dirty.
                        Func<string, UnitSystem, bool> del = ia.AsyncState as Func<string, UnitSystem, bool>;

                        if (del != null)
                        {
                            if (del.EndInvoke(ia))
                            {
                                ThreadingUtil.DelayRun(
                                    Dispatcher,
                                    () =>
                                        {
                                            Touch();
                                            IsDirty = true;
                                        });
                            }
                        }
                    });
        }

        public void UpdateContent(string content, UnitSystem unitSystem)
        {
            if (UpdateKeywordModel(content, unitSystem))
            {
                Touch();
                IsDirty = true;
            }
        }

        public IEnumerable<string> GetPossibleLines(int atLineIndex)
        {
            return
                GetStorage().NextPossibleLines().Select(e => ((KeywordLineSyntax)e).ToString()).Distinct();
        }

        public string GetText(bool includeExternalContent)
        {
            return KeywordToTextConverter.ConvertToText(GetStorage(), includeExternalContent);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The lock serialises parses from the synchronous and asynchronous paths. Any exception,
        /// including the one thrown when the parse yields no file section, makes the result false,
        /// as does a null text.
        /// </summary>
        private bool UpdateKeywordModel(string text, UnitSystem uomGlobalSIUnitSystem)
        {
            lock (_ParserLock)
            {
                bool retVal = false;

                try
                {
                    if (text != null)
                    {
                        // If missing, insert needed keyword
                        FixSectionInformation(ref text);

                        // Parse keyword document
                        KeywordStorage keyword = KeywordParser.ParseKeywordContent(text, uomGlobalSIUnitSystem).Content.Where(s => s is KeywordFileSectionStorage)
                                                                  .Select(s => s as KeywordFileSectionStorage).FirstOrDefault().Content.Where(s => s is KeywordStorage)
                                                                  .Select(s => s as KeywordStorage).FirstOrDefault();

                        if (keyword != null)
                        {
                            retVal = true;

                            // The monitor suppresses the per-item events that SetContent triggers
                            // and hands OnContentChanged as its callback.
                            using (_ChildrenMonitor.StartAccess(OnContentChanged))
                            {
                                GetStorage().SetContent(keyword.Content);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                return retVal;
            }
        }

        /// <summary>
        /// Example: keyword MAT in section PARTS with text "1,2" becomes "*SECTION*PARTS",
        /// "*KEYWORD*MAT", "1,2" on separate lines. Text starting with *KEYWORD* gets only the
        /// section line. Text starting with *SECTION* is unchanged. Checks use trimmed text, but
        /// the insert goes at index 0 of the untrimmed string.
        /// </summary>
        private void FixSectionInformation(ref string keywordContent)
        {
            string insertString = @"*SECTION*" + (ParentSection == null ? null : ParentSection.Name) + Environment.NewLine
                                  + @"*KEYWORD*" + Name + Environment.NewLine;

            if (!keywordContent.Trim().StartsWith(@"*KEYWORD*") && !keywordContent.Trim().StartsWith(@"*SECTION*"))
            {
                keywordContent = keywordContent.Insert(0, insertString);
            }
            else if (!keywordContent.Trim().StartsWith(@"*SECTION*"))
            {
                keywordContent = keywordContent.Insert(0, @"*SECTION*" + (ParentSection == null ? null : ParentSection.Name) + Environment.NewLine);
            }
        }

        /// <summary>
        /// Touch and ContentChanged run on the model's dispatcher at Render priority, not on the
        /// thread that changed the content.
        /// </summary>
        private void OnContentChanged()
        {
            ThreadingUtil.DelayRun(
                _ContentChanged_AsyncInvoker,
                Dispatcher,
                DispatcherPriority.Render,
                () =>
                    {
                        Touch();
                        SendEvent(ContentChanged);
                    });
        }

        #endregion
    }

    #endregion
}
