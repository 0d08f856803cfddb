/*
 * Keeps one keyword file's two editable views in step and derives display data from it. One view
 * is the parsed keyword storage behind a text document model; the other is the menu storage built
 * from it behind a menu document model. Construction resolves the file item, parses the file
 * through Load, collects items defined by ancestor files, runs license and syntax checks and
 * subscribes to project relation events. Edits raise the dirty flag, and SynchronizeViews pushes
 * changes from the dirty document into the other storage while a shared access monitor reports
 * IsSynchronizing. Derived data (visual model description, vessel/wave data, value graphs) is
 * rebuilt on worker threads when an XOR checksum over the relevant keywords changes, and applied
 * on the dispatcher under reader/writer locks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.RKSolver;
using BRANELOR.Cyrarex.Analytics;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Units;
using BRANELOR.Cyrarex.DataModels.FileModels;
using Wintellect.Threading.ResourceLocks;

namespace BRANELOR.Cyrarex.DataModels
{
    /// <summary>
    /// Data model class for keyword files.
    /// </summary>
    public class KeywordFileDM : DataModelBase
    {
        /// <summary>
        /// Property names passed to SendPropertyChanging/SendPropertyChanged so bindings know which
        /// property to re-read.
        /// </summary>
        public const string PropVisualModelDescription = "VisualModelDescription";
        public const string PropVesselWaveData = "VesselWaveData";
        public const string PropValueGraphsData = "ValueGraphsData";

        public const string PropMenuDocumentModel = "MenuDocumentModel";
        public const string PropKeywordDocumentModel = "KeywordDocumentModel";

        public const string PropRaoPlotModel = "RaoPlotModel";
        public const string PropVesselResponsePlotModel = "VesselResponsePlotModel";
        public const string PropWaveSpectrumPlotModel = "WaveSpectrumPlotModel";
        public const string PropWaterSurfacePlotModel = "WaterSurfacePlotModel";

        public const string PropIsSafe = "IsSafe";

        /// <summary>
        /// Names raised as change notifications for the computed MenuDocumentOutOfSync and
        /// KeywordDocumentOutOfSync properties, which have no setters of their own and are
        /// announced from OnSetDirtyFlag and OnClearDirtyFlag.
        /// </summary>
        public static string PropMenuDocumentOutOfSync = "MenuDocumentOutOfSync";
        public static string PropKeywordDocumentOutOfSync = "KeywordDocumentOutOfSync";

        #region Private fields

        /// <summary>
        /// Parsed keyword content of the file; replaced only through SetKeywordStorage, which also
        /// rebuilds KeywordDocumentModel around it.
        /// </summary>
        private BRANELOR.Cyrarex.Core.KeywordFileStorage keywordFileStorage;
        /// <summary>
        /// Menu storage built from the keyword storage in Load; replaced only through
        /// SetGuiStorage, which rebuilds MenuDocumentModel around it.
        /// </summary>
        private BRANELOR.Cyrarex.Core.GuiFileStorage guiFileStorage;
        private ModelDescription visualModelDescription;
        private VesselWaveData vesselWaveData;
        private ValueGraphsData valueGraphsData;
        private MenuDocumentDM menuDocumentModel;
        private KeywordDocumentDM keywordDocumentModel;
        private RaoDM raoPlotModel;
        private VesselResponseDM vesselResponsePlotModel;
        private WaveSpectrumDM waveSpectrumPlotModel;
        private WaterSurfaceDM waterSurfacePlotModel;
        private bool isSafe;

        /// <summary>
        /// When false, OnSetDirtyFlag stops synchronizing the two documents and only announces
        /// which one is out of sync; toggled by PauseSynchronization and ResumeSynchronization.
        /// </summary>
        private bool fileSynchronizingPermitted = true;
        private FSItemBase fileDM;
        /// <summary>
        /// Its busy state is IsSynchronizing; StartIgnoreFileAccess opens an access and
        /// FinishIgnoringFileAccess or disposing the returned handle closes it.
        /// </summary>
        private BRANELOR.Cyrarex.Util.AccessMonitor synchronizationMonitor = new BRANELOR.Cyrarex.Util.AccessMonitor(true);
        private ObservableCollection<IssueDM> outputMessages = new ObservableCollection<IssueDM>();

        /// <summary>
        /// Checksums for which the current derived data was built; 0 means no data or a failed
        /// build. A recomputed checksum equal to the stored one skips the rebuild, so a computed
        /// value of 0 also leaves the reset state untouched.
        /// </summary>
        private int fsItemSymbolChecksum;
        private int vesselWaveDataSymbolChecksum;
        private int valueGraphsDataSymbolChecksum;
        /// <summary>
        /// Stays true until the first SetFSItemSymbolChecksum callback runs on the dispatcher,
        /// whether or not that callback stores a description.
        /// </summary>
        private bool visualModelDescriptionNeverSet = true;
        private ReaderWriterResourceLock fsItemSymbolChecksumAccessLock = new ReaderWriterResourceLock();
        /// <summary>
        /// Write locks on these are taken in the dispatcher callbacks that replace the matching
        /// derived data.
        /// </summary>
        private ReaderWriterResourceLock visualModelDescriptionAccessLock = new ReaderWriterResourceLock();
        private ReaderWriterResourceLock vesselWaveDataAccessLock = new ReaderWriterResourceLock();
        private ReaderWriterResourceLock valueGraphsDataAccessLock = new ReaderWriterResourceLock();
        /// <summary>
        /// Fixed keys passed to ThreadingUtil.DelayRun, one per kind of derived data, so every
        /// scheduled update of one kind carries the same identifier.
        /// </summary>
        private Guid delayRunVisualModelUpdateID = Guid.NewGuid();
        private Guid delayRunValueGraphsDataUpdateID = Guid.NewGuid();
        private Guid delayRunVesselWaveDataUpdateID = Guid.NewGuid();

        #endregion

        #region Private methods

        /// <summary>
        /// Gets the keyword file storage.
        /// </summary>
        /// <returns></returns>
        internal BRANELOR.Cyrarex.Core.KeywordFileStorage GetKeywordStorage()
        {
            // Internal so other models in this assembly can read the storage; may return null
            // after a failed parse.
            return this.keywordFileStorage;
        }

        /// <summary>
        /// Private method, sets the keyword file storage.
        /// </summary>
        /// <param name="value"></param>
        private void SetKeywordStorage(BRANELOR.Cyrarex.Core.KeywordFileStorage value)
        {
            // Assigning the same storage again returns here, so the document model isn't recreated
            // and its active state is untouched.
            if (this.keywordFileStorage == value)
                return;

            // The keyword document's active state is captured before deactivation so the
            // replacement model can be activated in its place.
            bool isKeywordActive = false;
            if(this.KeywordDocumentModel != null)
            {
                isKeywordActive = this.KeywordDocumentModel.IsActive;

                this.KeywordDocumentModel.Deactivate();
            }

            // Plot models that exist are deactivated before the storage changes; this method
            // doesn't recreate them.
            if (this.RaoPlotModel != null)
            {
                bool isActive = this.RaoPlotModel.IsActive;

                this.RaoPlotModel.Deactivate();
            }
            if (this.VesselResponsePlotModel != null)
            {
                bool isActive = this.VesselResponsePlotModel.IsActive;

                this.VesselResponsePlotModel.Deactivate();
            }
            if (this.WaveSpectrumPlotModel != null)
            {
                bool isActive = this.WaveSpectrumPlotModel.IsActive;

                this.WaveSpectrumPlotModel.Deactivate();
            }
            if (this.WaterSurfacePlotModel != null)
            {
                bool isActive = this.WaterSurfacePlotModel.IsActive;

                this.WaterSurfacePlotModel.Deactivate();
            }

            // The new storage is stored before the document model is built, because the model is
            // constructed around this field's value.
            this.keywordFileStorage = value;

            if (this.keywordFileStorage != null)
            {
                // The document model is rebuilt around the new storage and activated only if the
                // previous one was active.
                this.KeywordDocumentModel = new KeywordDocumentDM(this.keywordFileStorage, this);
                if (isKeywordActive) this.KeywordDocumentModel.Activate();
            }
            else
                this.KeywordDocumentModel = null;
        }

        /// <summary>
        /// Private method, gets the 'GuiFileStorage' private variable.
        /// </summary>
        /// <returns></returns>
        private BRANELOR.Cyrarex.Core.GuiFileStorage GetGuiStorage()
        {
            return this.guiFileStorage;
        }

        /// <summary>
        /// Private method, sets the 'GuiFileStorage' private variable.
        /// </summary>
        /// <param name="value"></param>
        private void SetGuiStorage(BRANELOR.Cyrarex.Core.GuiFileStorage value)
        {
            // Same-reference assignment returns early, keeping the current menu document model.
            if (this.guiFileStorage == value)
                return;

            // The menu document's active state is captured so the replacement can be activated in
            // its place.
            bool isMenuActive = false;
            if (this.MenuDocumentModel != null)
            {
                isMenuActive = this.MenuDocumentModel.IsActive;

                this.MenuDocumentModel.Deactivate();

            }

            this.guiFileStorage = value;

            // A null storage leaves the deactivated MenuDocumentModel in place, unlike
            // SetKeywordStorage, which sets its model to null.
            if (this.guiFileStorage != null)
            {
                this.MenuDocumentModel = new MenuDocumentDM(this.guiFileStorage, this);
                if (isMenuActive) this.MenuDocumentModel.Activate();
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Written only by SetFSItemSymbolChecksum on the dispatcher under the write lock of
        /// VisualModelDescriptionAccessLock; notifications fire only when the reference changes.
        /// </summary>
        public ModelDescription VisualModelDescription
        {
            get
            {
                return this.visualModelDescription;
            }
            private set
            {
                if (this.visualModelDescription != value)
                {
                    this.SendPropertyChanging(PropVisualModelDescription);
                    this.visualModelDescription = value;
                    this.SendPropertyChanged(PropVisualModelDescription);
                }
            }
        }

        /// <summary>
        /// Written only by SetFSItemVesselWaveData on the dispatcher under
        /// VesselWaveDataAccessLock; null after a failed build or when no keyword storage exists.
        /// </summary>
        public VesselWaveData VesselWaveData
        {
            get
            {
                return this.vesselWaveData;
            }

            private set
            {
                if (this.vesselWaveData != value)
                {
                    this.SendPropertyChanging(PropVesselWaveData);
                    this.vesselWaveData = value;
                    this.SendPropertyChanged(PropVesselWaveData);
                }
            }
        }

        /// <summary>
        /// Written only by SetFSItemValueGraphsData on the dispatcher under the value-graphs lock;
        /// null after a failed build or when no keyword storage exists.
        /// </summary>
        public ValueGraphsData ValueGraphsData
        {
            get
            {
                return this.valueGraphsData;
            }

            private set
            {
                if (this.valueGraphsData != value)
                {
                    this.SendPropertyChanging(PropValueGraphsData);
                    this.valueGraphsData = value;
                    this.SendPropertyChanged(PropValueGraphsData);
                }
            }
        }
        
        /// <summary>
        /// Replaced by SetGuiStorage when the menu storage changes; notifications fire only on a
        /// different reference.
        /// </summary>
        public MenuDocumentDM MenuDocumentModel
        {
            get
            {
                return this.menuDocumentModel;
            }
            private set
            {
                if (value != this.menuDocumentModel)
                {
                    this.SendPropertyChanging(PropMenuDocumentModel);
                    this.menuDocumentModel = value;
                    this.SendPropertyChanged(PropMenuDocumentModel);
                }
            }
        }

        /// <summary>
        /// Replaced by SetKeywordStorage; null when parsing produced no storage.
        /// </summary>
        public KeywordDocumentDM KeywordDocumentModel
        {
            get
            {
                return this.keywordDocumentModel;
            }
            private set
            {
                if (value != this.keywordDocumentModel)
                {
                    this.SendPropertyChanging(PropKeywordDocumentModel);
                    this.keywordDocumentModel = value;
                    this.SendPropertyChanged(PropKeywordDocumentModel);
                }
            }
        }

        /// <summary>
        /// Plot models; each non-null one is deactivated in SetKeywordStorage and disposed in
        /// OnDispose.
        /// </summary>
        public RaoDM RaoPlotModel
        {
            get
            {
                return raoPlotModel;
            }
            private set
            {
                if (value != this.raoPlotModel)
                {
                    this.SendPropertyChanging(PropRaoPlotModel);
                    this.raoPlotModel = value;
                    this.SendPropertyChanged(PropRaoPlotModel);
                }
            }
        }

        public VesselResponseDM VesselResponsePlotModel
        {
            get
            {
                return vesselResponsePlotModel;
            }
            private set
            {
                if (value != this.vesselResponsePlotModel)
                {
                    this.SendPropertyChanging(PropVesselResponsePlotModel);
                    this.vesselResponsePlotModel = value;
                    this.SendPropertyChanged(PropVesselResponsePlotModel);
                }
            }
        }

        public WaveSpectrumDM WaveSpectrumPlotModel
        {
            get
            {
                return waveSpectrumPlotModel;
            }
            private set
            {
                if (value != this.waveSpectrumPlotModel)
                {
                    this.SendPropertyChanging(PropWaveSpectrumPlotModel);
                    this.waveSpectrumPlotModel = value;
                    this.SendPropertyChanged(PropWaveSpectrumPlotModel);
                }
            }
        }

        public WaterSurfaceDM WaterSurfacePlotModel
        {
            get
            {
                return waterSurfacePlotModel;
            }
            private set
            {
                if (value != this.waterSurfacePlotModel)
                {
                    this.SendPropertyChanging(PropWaterSurfacePlotModel);
                    this.waterSurfacePlotModel = value;
                    this.SendPropertyChanged(PropWaterSurfacePlotModel);
                }
            }
        }

        /// <summary>
        /// Starts at the file's last write time and is set to DateTime.Now whenever a non-forced
        /// update replaces the visual model description.
        /// </summary>
        public DateTime VisualModelModificationTime { get; protected set; }

        /// <summary>
        /// Raises only PropertyChanged, not PropertyChanging, and only when the value actually
        /// changes.
        /// </summary>
        public bool IsSafe
        {
            get
            {
                return isSafe;
            }
            set
            {
                if(value != this.isSafe)
                {
                    this.isSafe = value;
                    this.SendPropertyChanged("IsSafe");
                }
            }
        }
        #endregion

        public KeywordFileDM(string fileName)
        {
            OutputMessages = new ObservableCollection<IssueDM>();

            // Resolves the file-system item for the path. On null, an error message is recorded
            // and the constructor returns without setting State to Valid and with FileDM unset.
            FSItemBase item = ProjectManager.GetOrCreateFSItem(fileName);
            if (item == null)
            {
                string msg = string.Format(Strings.CannotLoadFileFormat, fileName);
                this.OutputMessages.Add(new IssueDM(msg, IssueDM.Levels.Error, 0));
                return;
            }            
            // The FileDM setter rejects null and activates the item if this model is already
            // active.
            this.FileDM = item;

            // A failed parse records an error and returns before the event subscriptions, so a
            // model in this state gets no relation notifications.
            if (!this.Load())
            {
                string msg = string.Format(Strings.ErrorDuringLoadFormat, this.FileName);
                this.OutputMessages.Add(new IssueDM(msg, IssueDM.Levels.Error, 0));
                return;
            }
            
            // Needs KeywordDocumentModel, which exists only after a successful Load, so it must
            // follow it.
            UpdateVersionOrRevision();
            CheckLicenseAndSyntax();
            // These handlers are detached in OnDispose.
            ProjectManager.InheritanceRelationsChanged += ProjectManager_InheritanceRelationsChanged;
            ProjectManager.ReferenceRelationsChanged += ProjectManager_ReferenceRelationsChanged;

            // Baseline modification time; later non-forced visual model updates overwrite it with
            // the current time.
            this.VisualModelModificationTime = File.GetLastWriteTime(FileName);
               
            this.fileSynchronizingPermitted = true;

            // Valid is reached only when the item was found and Load succeeded.
            this.State = ModelStates.Valid;
        }

        #region Event handlers

        protected override void OnActivating()
        {
            // The file item's activation follows this model's activation.
            this.FileDM.Activate();

            // For items outside the project tree, renames are tracked so the item's ancestor
            // connection can follow the new path, and the item is connected to its ancestors now.
            if (ProjectManager.IsProjectFileOrFolder(this.FileDM.FullName) == false)
            {
                this.FileDM.NameChanged += FileDM_FullNameChanged;
                ProjectManager.ConnectItemToAncestors(FileDM.FullName);
            }
        }

        protected override void OnActivated()
        {
            // Any edits pending while inactive are pushed between the two documents as soon as the
            // model becomes active.
            SynchronizeViews();
        }

        protected override void OnDeactivated()
        {
            // Mirrors OnActivating: the item is deactivated and, if outside the project, its
            // rename handler and ancestor connection are removed.
            this.FileDM.Deactivate();

            if (ProjectManager.IsProjectFileOrFolder(this.FileDM.FullName) == false)
            {
                this.FileDM.NameChanged -= FileDM_FullNameChanged;

                ProjectManager.DisconnectItemFromAncestors(FileDM.FullName);
            }
        }
        #endregion // Event handlers
        #region IModel       

        /// <summary>
        /// Called when the SetDirtyFlag() method is called and the document is not synchronizing.
        /// </summary>
        protected override void OnSetDirtyFlag()
        {
            // Dirty flags raised while the monitor is busy are ignored, so storage writes made by
            // a running synchronization don't start another one.
            if (!this.IsSynchronizing)
            {
                // With synchronization permitted, every edit from either document is pushed to the
                // other immediately.
                if (this.fileSynchronizingPermitted)
                {
                    // There was an edit on the graphic or the text editor, so the model is dirty.
                    SynchronizeViews();
                }
                else
                {
                    // While paused, the menu document is checked first, so when both documents are
                    // dirty only KeywordDocumentOutOfSync is announced.
                    if (this.MenuDocumentModel.IsDirty)
                    {
                        this.SendPropertyChanged(PropKeywordDocumentOutOfSync);
                    }
                    else if (this.KeywordDocumentModel.IsDirty)
                    {
                        this.SendPropertyChanged(PropMenuDocumentOutOfSync);
                    }
                }

                // In both branches the file item is marked as having unsaved changes.
                this.FileDM.IsDirty = true;
            }                 
        }

        protected override void OnClearDirtyFlag()
        {
            // Each document's flag is cleared and the matching out-of-sync property is announced,
            // because those properties are computed from the documents' IsDirty values. For
            // example, a dirty keyword document makes MenuDocumentOutOfSync true; after this block
            // it reads false and bindings are told to refresh.
            if (this.KeywordDocumentModel.IsDirty)
            {
                this.KeywordDocumentModel.IsDirty = false;

                this.SendPropertyChanged(PropMenuDocumentOutOfSync);
            }
            if (this.MenuDocumentModel.IsDirty)
            {
                this.MenuDocumentModel.IsDirty = false;

                this.SendPropertyChanged(PropKeywordDocumentOutOfSync);
            }
        }
        protected override void OnDispose()
        {
            // Detaching from the static ProjectManager events stops further notifications to this
            // model.
            ProjectManager.InheritanceRelationsChanged -= ProjectManager_InheritanceRelationsChanged;
            ProjectManager.ReferenceRelationsChanged -= ProjectManager_ReferenceRelationsChanged;

            // Unsaved edits are reverted with the lightweight path, which reparses the file for
            // the project without replacing this model's storages.
            if (this.FileDM.IsDirty) 
                 this.DiscardChanges(false);           

            // Only an UnManagedFileDM item is disposed here; other item types are left alive.
            if (this.FileDM is UnManagedFileDM)            
                this.FileDM.Dispose();

            // Each child model is disposed only if it exists, since any of them may be null after
            // a failed or partial load.
            if(this.MenuDocumentModel != null)
                this.MenuDocumentModel.Dispose();
            if (this.KeywordDocumentModel != null)
                this.KeywordDocumentModel.Dispose();
            if (this.RaoPlotModel != null)
                this.RaoPlotModel.Dispose();
            if (this.VesselResponsePlotModel != null)
                this.VesselResponsePlotModel.Dispose();
            if (this.WaterSurfacePlotModel != null)
                this.WaterSurfacePlotModel.Dispose();
            if (this.WaveSpectrumPlotModel != null)
                this.WaveSpectrumPlotModel.Dispose(); 
        }

        protected override void OnTouch()
        {
            // Reruns post-parse steps on the current storage before messages are rebuilt from it.
            KeywordParser.PerformPostParsingSteps(this.GetKeywordStorage());

            // Messages are cleared first because the check only appends.
            this.OutputMessages.Clear();
            CheckLicenseAndSyntax();

            // Checksums and derived data are recomputed off the calling thread; force is false, so
            // a changed visual model updates VisualModelModificationTime.
            ThreadingUtil.QueueWorkItem(() =>
            {
                UpdateFSItemSymbolChecksum(false);
                UpdateVesselWaveData();
                UpdateValueGraphsData();
            });
        }
        #endregion

        protected void ProjectManager_InheritanceRelationsChanged(object sender, FilesNotificationEventArgs e)
        {
            // Only notifications naming this file are handled.
            if (e.FilesConcerned.Contains(this.FileName))
            {
                // Ancestor-defined items are re-collected at once; messages and vessel/wave data
                // are refreshed later on the dispatcher through Update.
                UpdateVersionOrRevision();
                ThreadingUtil.DelayRun(Dispatcher, Update);
            }              
        }

        protected void ProjectManager_ReferenceRelationsChanged(object sender, FilesNotificationEventArgs e)
        {
            if (e.FilesConcerned.Contains(this.FileName))
            {              
                // The stored checksums are reset to 0 before recomputing, so the data is rebuilt
                // even when local keywords are unchanged, since referenced files may have changed.
                // For example, with a stored checksum 0x1234 and a recomputed 0x1234, no rebuild
                // would happen without the reset.
                ThreadingUtil.QueueWorkItem(() =>
                    {
                        this.vesselWaveDataSymbolChecksum = 0;
                        UpdateVesselWaveData();
                        this.fsItemSymbolChecksum = 0;
                        UpdateFSItemSymbolChecksum(false);
                    });                
            }
        }

        private void FileDM_FullNameChanged(object sender, NameChangedEventArgs e)
        {
            // Moves the ancestor connection from the old path to the new one.
            ProjectManager.DisconnectItemFromAncestors(e.OldFullName);

            ProjectManager.ConnectItemToAncestors(e.NewFullName);
        }
       
        public FSItemBase FileDM
        {
            get { return this.fileDM; }
            // Throws ArgumentNullException for null; a new item is activated when this model is
            // already active so its state matches.
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException(Strings.CannotConnectToNullMsg);
                }

                this.fileDM = value;
                if (this.IsActive)
                    this.fileDM.Activate();
            }
        }

        /// <summary>
        /// Public method, saves the keyword and menu data to the 'FileStorage'-es.
        /// </summary>
        public void Save()
        {
            // Synchronizes first so menu edits reach the keyword storage before its text is
            // written.
            SynchronizeViews();

            // The keyword document's text is the file content written to disk; an exception here
            // leaves the file item dirty.
            File.WriteAllText(this.FileName, this.KeywordDocumentModel.GetText(false));
            // Cleared only after the write succeeded.
            this.FileDM.IsDirty = false;
        }

        /// <summary>
        /// Public method, loads the keyword and menu data from the 'FileStorage'-es. If the is any problem during loading,
        /// returns false.
        /// </summary>
        /// <returns></returns>
        public bool Load()
        {
            // Parses the file into a new keyword storage; parser messages go to
            // OnMenuParsingMessageReceived. SetKeywordStorage replaces KeywordDocumentModel with
            // one built on the new storage.
            this.SetKeywordStorage(KeywordParser.KeywordFileStorageFromFile(
                this.FileName,
                true,
                null,
                this.OnMenuParsingMessageReceived,
                true));
            
            // A null storage means the parse failed; LoadFailed then reports true.
            if (this.GetKeywordStorage() == null) return false;

            // The menu storage is built from the keyword storage just parsed, so both views start
            // from the same content.
            this.SetGuiStorage(KeywordParser.MenuFileStorageFromKeywordStorage(this.GetKeywordStorage(), false));

            if (this.GetGuiStorage() == null) return false;

            // Freshly loaded content matches disk, so the file item starts clean.
            this.FileDM.IsDirty = false;

            // Derived data is built on a worker thread with force set, so the initial visual model
            // doesn't change VisualModelModificationTime.
            ThreadingUtil.QueueWorkItem(DoSoilLoad);

            return true;
        }
        
        #region Batch actions

        #region Extended logic

        public void CheckLicenseAndSyntax()
        {
            // The check appends to OutputMessages, so it runs on this model's dispatcher thread:
            // inline when already there, otherwise scheduled through DelayRun.
            if (System.Windows.Threading.Dispatcher.CurrentDispatcher == this.Dispatcher)
            {
                DoLicenseAndSyntaxCheck();
                return;
            }

            ThreadingUtil.DelayRun(this.Dispatcher, DoLicenseAndSyntaxCheck);
        }

        #endregion

        /// <summary>
        /// Discards all changes made to the file.
        /// This is done by reparsing the file from disk.
        /// </summary>
        public void DiscardChanges(bool doFullReload)
        {
            // Does nothing when the file item has no unsaved changes.
            if (this.FileDM.IsDirty)
            {
                try
                {
                    // A full reload replaces this model's storages and document models, then hands
                    // the reloaded keyword document to the project.
                    if (doFullReload)
                    {
                        this.Load();

                        ProjectManager.OverrideContent(this.KeywordDocumentModel);
                    }
                    else
                    {
                        // Lightweight restore is only used when closing the application.
                        KeywordDocumentDM keywordDocument = new KeywordDocumentDM(
                            KeywordParser.KeywordFileStorageFromFile(this.FileName, true, null, null, true), this);
                        // The temporary document built from the freshly parsed file only carries
                        // disk content to the project and is disposed at once, leaving this
                        // model's storages as they are.
                        ProjectManager.OverrideContent(keywordDocument);
                        keywordDocument.Dispose();
                    }
                }
                catch (Exception) { }
                finally
                {
                    // Runs whether or not the reload succeeded, so the file item is reported clean
                    // afterwards either way.
                    this.FileDM.IsDirty = false;
                }
            }
        }

        #endregion

        #region Synchronization
        public void PauseSynchronization()
        {
            // Edits keep setting the dirty flags while paused; they are pushed on
            // ResumeSynchronization.
            this.fileSynchronizingPermitted = false;
        }

        public void ResumeSynchronization()
        {
            // Re-enables synchronization and immediately pushes edits made during the pause.
            this.fileSynchronizingPermitted = true;
            this.SynchronizeViews();
        }

        public void SynchronizeViews()
        {
            // Nothing happens unless this model is dirty.
            if (this.IsDirty)
            {
                // The keyword document is checked first, so when both documents are dirty only
                // keyword changes are pushed to the menus in this pass.
                if (this.KeywordDocumentModel.IsDirty)
                {
                    this.UpdateMenuStorageFromKeywords();
                }
                else if (this.MenuDocumentModel.IsDirty)
                {
                    this.UpdateKeywordStorageFromMenus();
                }

                this.IsDirty = false;
            }
        }

        /// <summary>
        /// <para>Public method. Current data in the keyword document is replaced with the data in the menu document.</para>
        /// 
        /// <para>If the menu containing the current keyword is closed, the changes are lost. Hence, use
        /// AsyncUpdateMenuStorage() instead of this method then.</para>
        /// </summary>
        public void UpdateMenuStorage()
        {
            // Rebuilds the whole menu storage from the whole keyword storage on the calling
            // thread.
            KeywordParser.UpdateMenuStorage(this.GetKeywordStorage(), this.GetGuiStorage());
        }

        /// <summary>
        /// Rebuilds the menus of one keyword section, using the parameter values already evaluated
        /// for the file.
        /// </summary>
        private void UpdateMenuStorage(KeywordFileSectionStorage section)
        {
            KeywordParser.UpdateMenuStorage(
                section,
                this.GetGuiStorage(),
                this.GetKeywordStorage().EvaluatedParameters);
        }

        /// <summary>
        /// Pushes a batch of keywords of one section into the menu storage.
        /// </summary>
        private void UpdateMenuStorage(IEnumerable<KeywordStorage> keywords, KeywordFileSectionStorage section)
        {
            KeywordParser.UpdateMenuStorage(keywords, section, this.GetKeywordStorage(), this.GetGuiStorage());
        }

        /// <summary>
        /// Pushes a single keyword of one section into the menu storage.
        /// </summary>
        private void UpdateMenuStorage(KeywordStorage keyword, KeywordFileSectionStorage section)
        {
            KeywordParser.UpdateMenuStorage(keyword, section, this.GetKeywordStorage(), this.GetGuiStorage());
        }

        public void AsyncUpdateMenuStorage()
        {
            // Access is opened on the calling thread before queuing, so IsSynchronizing is true as
            // soon as this returns; the queued work closes it after the update.
            this.StartIgnoreFileAccess(null);

            ThreadingUtil.QueueWorkItem(() =>
            {
                KeywordParser.UpdateMenuStorage(
                    this.GetKeywordStorage(),
                    this.GetGuiStorage());

                this.FinishIgnoringFileAccess();
            });
        }

        private void AsyncUpdateMenuStorage(KeywordFileSectionStorage section)
        {
            // Section-level variant of the asynchronous menu rebuild; access is opened before
            // queuing and closed by the worker.
            this.StartIgnoreFileAccess(null);

            ThreadingUtil.QueueWorkItem(() =>
            {
                KeywordParser.UpdateMenuStorage(
                    section,
                    this.GetGuiStorage(),
                    this.GetKeywordStorage().EvaluatedParameters);

                this.FinishIgnoringFileAccess();
            });
        }

        private void AsyncUpdateMenuStorage(IEnumerable<KeywordStorage> keywords, KeywordFileSectionStorage section)
        {
            // Asynchronous variant for a batch of keywords; the monitor stays busy until the
            // worker finishes.
            this.StartIgnoreFileAccess(null);

            ThreadingUtil.QueueWorkItem(() =>
            {
                KeywordParser.UpdateMenuStorage(
                    keywords,
                    section,
                    this.GetKeywordStorage(),
                    this.GetGuiStorage());

                this.FinishIgnoringFileAccess();
            });
        }

        private void AsyncUpdateMenuStorage(KeywordStorage keyword, KeywordFileSectionStorage section)
        {
            // Asynchronous variant for a single keyword; the monitor stays busy until the worker
            // finishes.
            this.StartIgnoreFileAccess(null);

            ThreadingUtil.QueueWorkItem(() =>
            {
                KeywordParser.UpdateMenuStorage(
                    keyword,
                    section,
                    this.GetKeywordStorage(),
                    this.GetGuiStorage());

                this.FinishIgnoringFileAccess();
            });
        }

        /// <summary>
        /// <para>Public method. Current data in the menu document is replaced with the data in the keyword document.</para>
        /// 
        /// <para>If the menu containing the current keyword data is closed, the changes are lost. Hence, use
        /// AsyncUpdateKeywordStorage() instead of this method then.</para>
        /// </summary>
        public void UpdateKeywordStorage()
        {
            // Rebuilds the whole keyword storage from the whole menu storage on the calling
            // thread.
            KeywordParser.UpdateKeywordStorage(
                this.GetGuiStorage(),
                this.GetKeywordStorage());
        }

        public void UpdateKeywordStorage(GuiFileSectionStorage section)
        {
            // Rebuilds keywords from one menu section.
            KeywordParser.UpdateKeywordStorage(
                section,
                this.GetKeywordStorage());
        }

        /// <summary>
        /// affectedKeywords is optional; when null the parser gets no restriction list.
        /// </summary>
        public void UpdateKeywordStorage(IEnumerable<MenuStorage> menuStorages, GuiFileSectionStorage originalSection, IEnumerable<string> affectedKeywords = null)
        {
            KeywordParser.UpdateKeywordStorage(
                menuStorages,
                originalSection,
                this.GetGuiStorage(),
                this.GetKeywordStorage(),
                affectedKeywords);
        }
        public void UpdateKeywordStorage(MenuStorage menuStorage, GuiFileSectionStorage originalSection)
        {
            // Single-menu variant; it always passes null for the affected keywords.
            KeywordParser.UpdateKeywordStorage(
                menuStorage,
                originalSection,
                this.GetGuiStorage(),
                this.GetKeywordStorage(),
                null);
        }

        public void AsyncUpdateKeywordStorage()
        {
            // Access is opened before queuing, so IsSynchronizing is true while the worker
            // rebuilds the keyword storage.
            this.StartIgnoreFileAccess(null);

            ThreadingUtil.QueueWorkItem(() =>
            {
                KeywordParser.UpdateKeywordStorage(
                    this.GetGuiStorage(),
                    this.GetKeywordStorage());

                this.FinishIgnoringFileAccess();
            });
        }

        public void AsyncUpdateKeywordStorage(GuiFileSectionStorage section)
        {
            // Section-level variant; the monitor stays busy until the worker finishes.
            this.StartIgnoreFileAccess(null);

            ThreadingUtil.QueueWorkItem(() =>
            {
                KeywordParser.UpdateKeywordStorage(
                    section,
                    this.GetKeywordStorage());

                this.FinishIgnoringFileAccess();
            });
        }

        public void AsyncUpdateKeywordStorage(IEnumerable<MenuStorage> menuStorages, GuiFileSectionStorage originalSection, IEnumerable<string> affectedKeywords = null)
        {
            // Batch variant; the optional affectedKeywords list is captured by the queued work.
            this.StartIgnoreFileAccess(null);

            ThreadingUtil.QueueWorkItem(() =>
            {
                KeywordParser.UpdateKeywordStorage(
                    menuStorages,
                    originalSection,
                    this.GetGuiStorage(),
                    this.GetKeywordStorage(),
                    affectedKeywords);

                this.FinishIgnoringFileAccess();
            });
        }

        public void AsyncUpdateKeywordStorage(MenuStorage menuStorage, GuiFileSectionStorage originalSection)
        {
            // Single-menu variant; the monitor stays busy until the worker finishes.
            this.StartIgnoreFileAccess(null);

            ThreadingUtil.QueueWorkItem(() =>
            {
                KeywordParser.UpdateKeywordStorage(
                    menuStorage,
                    originalSection,
                    this.GetGuiStorage(),
                    this.GetKeywordStorage(),
                    null);

                this.FinishIgnoringFileAccess();
            });
        }
        #endregion 

        #region Synchronization-related

        private void UpdateFSItemSymbolChecksum(bool force)
        {
            // Without a storage, or without a section found under that column name, the visual
            // model is cleared and the checksum reset to 0.
            if (this.GetKeywordStorage() == null || this.GetKeywordStorage().FindFirstFileSectionStorage(AnalyticsCategories.DISPINP_COLUMN_NAME) == null)
            {
                this.SetFSItemSymbolChecksum(0, null, force);
                return;
            }

            // Recomputes the checksum over keywords that affect the visual model.
            int newChecksum = this.FSItemSymbolChecksum;

            // The description is rebuilt only when the checksum differs from the one it was built
            // for.
            if (this.fsItemSymbolChecksum != newChecksum)
            {
                ModelDescription newVisualModelDescription = null;

                try
                {
                    // Built under the storage's read lock so its content can't be written during
                    // construction.
                    using (this.keywordFileStorage.WaitToReadLock())
                    {
                        newVisualModelDescription = new ModelDescription(this.keywordFileStorage, this.FileDM.FullName);
                    }

                    // Success stores the new checksum and description and skips the reset below.
                    this.SetFSItemSymbolChecksum(newChecksum, newVisualModelDescription, force);
                    return;
                }
                catch (Exception)
                {
                    // Ignore exceptions.
                }

                // A failed build clears the description and stores 0, so the next differing
                // checksum triggers a rebuild.
                this.SetFSItemSymbolChecksum(0, null, force);
            }
        }

        private void SetFSItemSymbolChecksum(int newChecksum, ModelDescription newVisualModelDescription, bool force)
        {
            // Scheduled on this model's dispatcher under the visual-model key; inside, the write
            // lock is held while the flag, checksum and description are replaced. force is true
            // from the load path and false from OnTouch and relation changes.
            ThreadingUtil.DelayRun(this.delayRunVisualModelUpdateID, this.Dispatcher,
                DispatcherPriority.Normal, () =>
            {
                using (this.VisualModelDescriptionAccessLock.WaitToWrite())
                {
                    this.visualModelDescriptionNeverSet = false;
                    this.fsItemSymbolChecksum = newChecksum;
                    this.VisualModelDescription = newVisualModelDescription;

                    // If the visual system changes, the visual model is considered to be modified
                    // but it will not result in unsaved changes.
                    if (!force)
                        this.VisualModelModificationTime = DateTime.Now;
                }
            });
        }

        /// <summary>
        /// The result is the captured checkSum: the XOR of GetValueHashCode over every keyword with
        /// a non-null Syntax whose EffectsVisualModel is set, across all sections. For hashes 5 and
        /// 3 it is 0^5^3 = 6; with no such keywords it is 0. XOR ignores order, and two equal
        /// hashes cancel out.
        /// </summary>
        private int FSItemSymbolChecksum
        {
            get
            {
                int checkSum = 0;
                using (this.keywordFileStorage.WaitToReadLock())
                {
                    return this.keywordFileStorage.Content.OfType<KeywordFileSectionStorage>()
                        .Aggregate(checkSum, (int e, KeywordFileSectionStorage o) =>
                        {
                            e ^= o.Content.OfType<KeywordStorage>()
                                .Where(s => s.Syntax != null)
                                .Where(s => s.Syntax.EffectsVisualModel)
                                .Aggregate(e, (a, s) =>
                                {
                                    checkSum ^= s.GetValueHashCode();

                                    return checkSum;
                                });
                            return checkSum;
                        });
                }
            }
        }

        private void UpdateVesselWaveData()
        {
            // Without a keyword storage the vessel/wave data is cleared and the checksum reset to
            // 0, whatever the stored checksum was.
            if (this.GetKeywordStorage() == null)
            {
                this.SetFSItemVesselWaveData(0, null);
                return;
            }

            // Same XOR scheme as the visual model checksum, over keywords whose syntax affects
            // vessel/wave data.
            int newChecksum = VesselWaveDataSymbolChecksum;

            if (this.vesselWaveDataSymbolChecksum != newChecksum)
            {
                VesselWaveData newVesselWaveData = null;
                try
                {
                    // Local keywords are processed under the storage's read lock; ancestors are
                    // processed after the lock is released.
                    newVesselWaveData = new VesselWaveData();
                    using (this.keywordFileStorage.WaitToReadLock())
                    {
                        newVesselWaveData.ProcessLocalStorage(this);
                    }
                    newVesselWaveData.ProcessAncestors(this);
                    this.SetFSItemVesselWaveData(newChecksum, newVesselWaveData);
                    return;
                }
                catch (Exception)
                {
                    // Ignore exceptions.
                }

                // A failed build clears the data and stores 0.
                this.SetFSItemVesselWaveData(0, null);
            }
        }

        private void SetFSItemVesselWaveData(int newChecksum, VesselWaveData newVesselWaveData)
        {
            // Applied on the dispatcher under the vessel/wave key, holding
            // VesselWaveDataAccessLock for writing while checksum and data are replaced.
            ThreadingUtil.DelayRun(this.delayRunVesselWaveDataUpdateID, this.Dispatcher,
                DispatcherPriority.Normal, () =>
                {
                    using (this.VesselWaveDataAccessLock.WaitToWrite())
                    {
                        this.vesselWaveDataSymbolChecksum = newChecksum;
                        this.VesselWaveData = newVesselWaveData;
                    }
                });
        }

        /// <summary>
        /// XOR of GetValueHashCode over keywords whose syntax has EffectsVesselWaveData set; for
        /// example, hashes 12 and 10 give 12^10 = 6.
        /// </summary>
        private int VesselWaveDataSymbolChecksum
        {
            get
            {
                int checkSum = 0;
                using (this.keywordFileStorage.WaitToReadLock())
                {
                    return this.keywordFileStorage.Content.OfType<KeywordFileSectionStorage>()
                        .Aggregate(checkSum, (int e, KeywordFileSectionStorage o) =>
                        {
                            e ^= o.Content.OfType<KeywordStorage>()
                                .Where(s => s.Syntax != null)
                                .Where(s => s.Syntax.EffectsVesselWaveData)
                                .Aggregate(e, (a, s) =>
                                {
                                    checkSum ^= s.GetValueHashCode();

                                    return checkSum;
                                });
                            return checkSum;
                        });
                }
            }
        }

        private void UpdateValueGraphsData()
        {
            // Without a keyword storage the value graphs are cleared and the checksum reset to 0.
            if (this.GetKeywordStorage() == null)
            {
                this.SetFSItemValueGraphsData(0, null);
                return;
            }

            // Same XOR scheme, over keywords whose syntax affects value graphs.
            int newChecksum = ValueGraphsDataSymbolChecksum;

            if (this.valueGraphsDataSymbolChecksum != newChecksum)
            {
                ValueGraphsData newValueGraphsData = null;
                try
                {
                    // Unlike vessel/wave data, only local storage is processed; there is no
                    // ancestor pass.
                    newValueGraphsData = new ValueGraphsData();
                    using (this.keywordFileStorage.WaitToReadLock())
                    {
                        newValueGraphsData.ProcessLocalStorage(this);                        
                    }
                    SetFSItemValueGraphsData(newChecksum, newValueGraphsData);
                    return;
                }
                catch (Exception)
                {
                    // Ignore exceptions.
                }

                // A failed build clears the data and stores 0.
                this.SetFSItemValueGraphsData(0, null);
            }
        }
        
        private void SetFSItemValueGraphsData(int newChecksum, ValueGraphsData newValueGraphsData)
        {
            // Applied on the dispatcher under the value-graphs key, holding the value-graphs lock
            // for writing.
            ThreadingUtil.DelayRun(this.delayRunValueGraphsDataUpdateID, this.Dispatcher,
                DispatcherPriority.Normal, () =>
                {
                    using (this.valueGraphsDataAccessLock.WaitToWrite())
                    {
                        this.valueGraphsDataSymbolChecksum = newChecksum;
                        this.ValueGraphsData = newValueGraphsData;
                    }
                });
        }

        /// <summary>
        /// XOR of GetValueHashCode over keywords whose syntax has EffectsValueGraphs set; no such
        /// keywords gives 0.
        /// </summary>
        private int ValueGraphsDataSymbolChecksum
        {
            get
            {
                int checkSum = 0;
                using (this.keywordFileStorage.WaitToReadLock())
                {
                    return this.keywordFileStorage.Content.OfType<KeywordFileSectionStorage>()
                        .Aggregate(checkSum, (int e, KeywordFileSectionStorage o) =>
                        {
                            e ^= o.Content.OfType<KeywordStorage>()
                                .Where(s => s.Syntax != null)
                                .Where(s => s.Syntax.EffectsValueGraphs)
                                .Aggregate(e, (a, s) =>
                                {
                                    checkSum ^= s.GetValueHashCode();

                                    return checkSum;
                                });
                            return checkSum;
                        });
                }
            }
        }

        private void UpdateMenuStorageFromKeywords()
        {
            // Change detection on the menu document is paused for the pass and resumed in the
            // callback handed to StartIgnoreFileAccess.
            this.MenuDocumentModel.BeginChangeDetectionPause(true);

            // The callback runs on the application dispatcher after access ends. It resumes
            // detection and, if keyword sections became dirty during the pass and no
            // synchronization is running, repeats the pass and marks the file item as unsaved.
            using (this.StartIgnoreFileAccess(() =>
            {
                this.MenuDocumentModel.EndChangeDetectionPause(true);

                if (this.KeywordDocumentModel.HasDirtyChildOfType<KeywordDocumentSectionDM>() && !this.IsSynchronizing)
                {
                    this.UpdateMenuStorageFromKeywords();
                    this.IsDirty = false;
                    this.FileDM.IsDirty = true;
                }
            }))
            {
                // Process sections
                foreach (KeywordDocumentSectionDM keywordSection in this.KeywordDocumentModel.DirtyChildrenOfType<KeywordDocumentSectionDM>())
                {
                    // Process top-level menus
                    List<KeywordStorage> keywordsInMenus = keywordSection.DirtyChildrenOfType<KeywordDM>().Select(e => e.GetStorage()).ToList();
                    // Dirty keywords of a section are pushed in one call; added keywords follow
                    // one at a time.
                    if (keywordsInMenus.Count > 0)
                    {
                        this.UpdateMenuStorage(keywordsInMenus, keywordSection.GetSectionStorage());
                    }

                    foreach (KeywordDM keywordDM in keywordSection.TakeAddedChildrenOfType<KeywordDM>())
                    {
                        this.UpdateMenuStorage(keywordDM.GetStorage(), keywordSection.GetSectionStorage());
                    }
                    // The removed set is read only to detect that any removal happened; then the
                    // menus of the whole section are rebuilt.
                    if (keywordSection.TakeRemovedChildrenOfType<KeywordDM>().Count() > 0)
                    {
                        this.UpdateMenuStorage(keywordSection.GetSectionStorage());
                    }
                }

                // Remove sections that were removed from the keyword document
                IEnumerable<string> sections =
                    this.KeywordDocumentModel.TakeRemovedChildrenOfType<KeywordDocumentSectionDM>().Select(e => e.Name);
                // Menu sections whose names match removed keyword sections are dropped from the
                // menu storage under its write lock; matching is by name only.
                using (this.GetGuiStorage().WaitToWriteLock())
                {
                    foreach (MenuDocumentSectionDM menuSection in
                        this.MenuDocumentModel.Children.Where(e => sections.Contains(e.Name)).ToList())
                    {
                        this.GetGuiStorage().Content.Remove(menuSection.Storage);
                    }
                }

                // Process added sections
                foreach (KeywordDocumentSectionDM keywordSection in this.KeywordDocumentModel.TakeAddedChildrenOfType<KeywordDocumentSectionDM>())
                {
                    this.UpdateMenuStorage(keywordSection.GetSectionStorage());
                }
            }
        }

        private void UpdateKeywordStorageFromMenus()
        {
            // Mirror of the keyword-to-menu pass: keyword change detection is paused and resumed
            // in the end-of-access callback, which repeats the pass if menus became dirty
            // meanwhile.
            this.KeywordDocumentModel.BeginChangeDetectionPause(true);

            using (this.StartIgnoreFileAccess(() =>
            {
                this.KeywordDocumentModel.EndChangeDetectionPause(true);

                if (this.MenuDocumentModel.HasDirtyChildren() && !this.IsSynchronizing)
                {
                    this.UpdateKeywordStorageFromMenus();
                    this.IsDirty = false;
                    this.FileDM.IsDirty = true;
                }
            }))
            {
                // Process each document section
                foreach (MenuDocumentSectionDM menuSection in this.MenuDocumentModel.DirtyChildren())
                {
                    // Process top-level menus
                    List<MenuStorage> menuStoragesInMenus = menuSection.DirtyChildren().Select(e => e.Storage).ToList();
                    // Dirty menus with more than 10 content entries are sent in a separate call
                    // from the rest. For example, menus with 12, 4 and 3 entries give one call
                    // with the 12-entry menu and one with the other two.
                    if (menuStoragesInMenus.Count > 0)
                    {
                        // In case there are changes in the parameter menus

                        List<MenuStorage> parameterMenus =
                            menuStoragesInMenus.Where(e => e.Content.Count > 10).ToList();
                        if (parameterMenus.Count > 0)
                        {
                            this.UpdateKeywordStorage(parameterMenus, menuSection.Storage);
                        }

                        // In all other cases
                        if (menuStoragesInMenus.Count > parameterMenus.Count)
                        {
                            this.UpdateKeywordStorage(menuStoragesInMenus.Except(parameterMenus).ToList(), menuSection.Storage);
                        }
                    }

                    // Process added menus
                    foreach (MenuDM menu in menuSection.TakeAddedChildren())
                    {
                        // Each added menu is pushed on its own.
                        this.UpdateKeywordStorage(menu.Storage, menuSection.Storage);
                    }

                    // For removed menus, the section storage supplies the associated menus and the
                    // keywords behind them, so the keyword update covers only those.
                    List<MenuStorage> subMenus = menuSection.TakeRemovedChildren().Select(e => e.Storage).ToList();
                    if (subMenus.Count > 0)
                    {
                        // In cases when menus were removed
                        HashSet<MenuStorage> potentiallyRelevantMenus = menuSection.Storage.GetAssociatedMenus(subMenus, false);
                        HashSet<string> keywordsCausingChangesInMenus = menuSection.Storage.GetAffectedKeywords(subMenus);

                        this.UpdateKeywordStorage(potentiallyRelevantMenus, menuSection.Storage, keywordsCausingChangesInMenus);
                    }
                }

                // Keyword sections whose names match removed menu sections are removed from the
                // keyword storage under its write lock.
                var sections = this.MenuDocumentModel.TakeRemovedChildren().Select(e => e.Name);
                using (this.GetKeywordStorage().WaitToWriteLock())
                {
                    foreach (KeywordDocumentSectionDM currentSection in
                        this.KeywordDocumentModel.Children.OfType<KeywordDocumentSectionDM>().Where(e => sections.Contains(e.Name)).ToList())
                    {
                        this.GetKeywordStorage().Content.Remove(currentSection.GetSectionStorage());
                    }
                }

                // Process sections
                foreach (MenuDocumentSectionDM currentSection in this.MenuDocumentModel.TakeAddedChildren())
                {
                    // Added menu sections are converted to keyword sections after removals.
                    this.UpdateKeywordStorage(currentSection.Storage);
                }
            }
        }
        #endregion

        #region File system actions and RKSolver-extended logic
        /// <summary>
        /// Look through all project files that might influence this file and collect
        /// the items they define.
        /// </summary>
        private void UpdateVersionOrRevision()
        {
            // A fresh collection is used on each call, so items from ancestors that no longer
            // apply don't linger.
            DefinedItemsCollection parentDefinedItems = new DefinedItemsCollection();

            // We will call this recursively, down the tree.
            GetVersionOrRevisionRecursively(this.FileName, parentDefinedItems);

            // Requires KeywordDocumentModel to exist; the collected items become the
            // parent-defined items of the keyword storage.
            KeywordDocumentModel.GetKeywordStorage().SetParentDefineItems(parentDefinedItems);
        }

        private void GetVersionOrRevisionRecursively(
            string filename,
            DefinedItemsCollection localDefinedItems)
        {
            // Go to the oldest ancestor, automatically recursively
            foreach (string parent in ProjectManager.GetRestartSlaves(filename, false))
            {
                GetVersionOrRevisionRecursively(parent, localDefinedItems);

                try
                {
                    // The unit system used for parsing is derived from the parent's file name.
                    UnitSystem unitSystem = Dimensions.UnitSystemFromFileName(parent);
                    BRANELOR.Cyrarex.Core.KeywordFileStorage parentStorage = BRANELOR.Cyrarex.Core.KeywordParser.ParseKeywordContent(
                         File.ReadAllText(parent), unitSystem);
                    if (parentStorage != null)
                    {
                        // Parameter values, equations and defined items are computed in this
                        // order, each step depending on the previous.
                        parentStorage.DetermineParamValues();

                        // Determine parameter values and evaluate equations in equation variables.
                        parentStorage.EvaluateEquations();

                        // Update defined items.
                        parentStorage.UpdateDefinedItems();

                        // Items are appended, not replaced, so later files add to what earlier
                        // ancestors defined.
                        localDefinedItems.Append(parentStorage.FileDefinedItems);
                    }
                }
                catch (Exception)
                {
                    // Ok, if we cannot read the file (maybe it is empty or gone)
                }
            }
        }

        private void DoLicenseAndSyntaxCheck()
        {
            // Nothing to check when parsing failed.
            if (this.GetKeywordStorage() == null) return;

            // Results are appended; callers that want a fresh list clear OutputMessages first. An
            // exception stops the check but keeps messages already added.
            try
            {
                foreach (Issue issue in this.GetKeywordStorage().ValidateLicense())
                {
                    this.OutputMessages.Add(new IssueDM(issue));
                }
                // Check syntax
                foreach (Issue issue in this.GetKeywordStorage().ValidateSyntax(this.FileDM.Folder))
                {
                    this.OutputMessages.Add(new IssueDM(issue));
                }
            }
            catch (Exception)
            { }
        }
        
        private void OnMenuParsingMessageReceived(string msg, int line)
        {
            // Posted to the dispatcher before touching OutputMessages; every parser message is
            // recorded as an error with its line number.
            ThreadingUtil.DelayRun(this.Dispatcher,
                () => this.OutputMessages.Add(new IssueDM(
                    new BRANELOR.Cyrarex.Core.Issue(msg, IssueLevels.Error, line))));
        }

        private IDisposable StartIgnoreFileAccess(Action beforeMonitorEnds)
        {
            // When the monitor is already busy, a nested access is opened and the callback given
            // here is not registered.
            if (synchronizationMonitor.IsBusy)
            {
                return synchronizationMonitor.StartAccess();
            }

            // For the first access, the registered end callback posts to the application
            // dispatcher: it runs the caller's action, hands the keyword document to the project,
            // then clears and rebuilds the messages.
            return synchronizationMonitor.StartAccess(() =>
                {
                    ThreadingUtil.DelayRun(Application.Current, () =>
                        {
                            if (beforeMonitorEnds != null)
                                beforeMonitorEnds();

                            ProjectManager.OverrideContent(this.KeywordDocumentModel);

                            OutputMessages.Clear();
                            CheckLicenseAndSyntax();
                        });
                });
        }

        private void FinishIgnoringFileAccess()
        {
            // Closes an access opened by StartIgnoreFileAccess; the asynchronous update methods
            // call it from their queued work.
            synchronizationMonitor.FinishAccess();
        }

        private void Update()
        {
            // Run on the dispatcher after an inheritance change: messages are rebuilt and
            // vessel/wave data recomputed, while the visual model and value graphs are left as
            // they are.
            OutputMessages.Clear();
            CheckLicenseAndSyntax();

            UpdateVesselWaveData();
        }

        private void DoSoilLoad()
        {
            // Forced so the first visual model after loading doesn't change
            // VisualModelModificationTime.
            UpdateFSItemSymbolChecksum(true);
            UpdateVesselWaveData();
            UpdateValueGraphsData();
        }
        #endregion

        #region Public read-only properties
        /// <summary>
        /// Retrieves the FileName string from the document.
        /// </summary>
        public string FileName
        {
            // Read from the file item, so renames of the item are reflected here.
            get { return this.fileDM.FullName; }
        }

        /// <summary>
        /// Returns all the messages created by a (or the last) check.
        /// </summary>
        public ObservableCollection<IssueDM> OutputMessages
        {
            get { return this.outputMessages; }
            // Replacing the collection raises no change notification; bindings keep the old
            // instance.
            private set
            {
                if (this.outputMessages != value)
                {
                    this.outputMessages = value;
                }
            }
        }

        public bool LoadFailed
        {
            // True whenever no keyword storage exists, including after a failed Load.
            get { return this.GetKeywordStorage() == null; }
        }

        public bool IsSynchronizing
        {
            // True while any synchronization access on the monitor is open, including queued
            // asynchronous updates not yet finished.
            get { return this.synchronizationMonitor.IsBusy; }
        }

        public bool MenuDocumentOutOfSync
        {
            // True when the keyword document holds edits not yet pushed, meaning the menu view is
            // stale.
            get { return this.KeywordDocumentModel != null && this.KeywordDocumentModel.IsDirty; }
        }

        public bool KeywordDocumentOutOfSync
        {
            // True when the menu document holds edits not yet pushed, meaning the keyword view is
            // stale.
            get { return this.MenuDocumentModel != null && this.MenuDocumentModel.IsDirty; }
        }

        /// <summary>
        /// Guards VisualModelDescription.
        /// </summary>
        public ReaderWriterResourceLock VisualModelDescriptionAccessLock
        {
            get { return this.visualModelDescriptionAccessLock; }
        }

        /// <summary>
        /// Guards VesselWaveData; writers hold it in SetFSItemVesselWaveData.
        /// </summary>
        public ReaderWriterResourceLock VesselWaveDataAccessLock
        {
            get { return this.vesselWaveDataAccessLock; }
        }

        /// <summary>
        /// Lets readers tell "no description yet" from a description deliberately cleared to null.
        /// </summary>
        public bool VisualModelDescriptionNeverSet
        {
            get { return this.visualModelDescriptionNeverSet; }
        }
        #endregion
    }
}
