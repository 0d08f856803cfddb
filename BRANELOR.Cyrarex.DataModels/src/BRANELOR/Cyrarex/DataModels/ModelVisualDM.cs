using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Threading;
using BRANELOR.Cyrarex.DynDispImage;
using BRANELOR.Cyrarex.RKSolver;
using BRANELOR.Cyrarex.RKSolver.Database;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.DataModels
{
    /// <summary>
    /// The visual model of a keyword file, as a ModelViewUC shows it: the display model built from
    /// the file's model description, the element force source of its results, the frames and times
    /// of its motions database (the .dbm beside it), and the state of the animation through them.
    /// </summary>
    public class ModelVisualDM : PropertyChangeNotifier
    {
        private readonly KeywordFileDM keywordFile;
        private readonly ModelForceValuesSource modelForceValuesSource = new ModelForceValuesSource();
        private readonly DispatcherTimer animationTimer;
        private BRANELORDynDispModel visualSystemModel;
        private DBMFile motionsDatabase;
        private List<float> frameTimes = new List<float>();
        private int shownFrame = -1;

        private bool dynamicResultsAvailable;
        private bool isModesDatabase;
        private float dynamicStartTime;
        private float dynamicEndTime;
        private float dynamicCurrentTime;
        private float customStartTime;
        private float customEndTime;
        private float dynamicAnimationSpeed = 1f;
        private DisplacementScalingOption displacementScaling = DisplacementScalingOption.None;
        private float displacementScaleFactor = 1f;
        private float displacementReferenceTime;

        /// <summary>
        /// Follows the keyword file: each new model description of it rebuilds the display model,
        /// and re-reads the results beside it.
        /// </summary>
        public ModelVisualDM(KeywordFileDM keywordFile)
        {
            this.keywordFile = keywordFile;
            this.animationTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            this.animationTimer.Tick += OnAnimationTick;
            ((INotifyPropertyChanged)keywordFile).PropertyChanged += OnKeywordFilePropertyChanged;
            UpdateVisualModel();
        }

        #region Model and results

        /// <summary>
        /// The display model that the view panes show; null while the file describes no model.
        /// </summary>
        public BRANELORDynDispModel VisualSystemModel
        {
            get { return visualSystemModel; }
            private set
            {
                if (visualSystemModel != value)
                {
                    visualSystemModel = value;
                    SendPropertyChanged("VisualSystemModel");
                }
            }
        }

        /// <summary>
        /// The element forces of the file's results, for element colouring.
        /// </summary>
        public ModelForceValuesSource ModelForceValuesSource
        {
            get { return modelForceValuesSource; }
        }

        private void OnKeywordFilePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == KeywordFileDM.PropVisualModelDescription)
            {
                UpdateVisualModel();
            }
        }

        /// <summary>
        /// Builds the display model from the current description, or refills the one already shown
        /// so that the panes keep their views; then reloads the results and shows the current frame.
        /// </summary>
        private void UpdateVisualModel()
        {
            ModelDescription description = keywordFile.VisualModelDescription;
            if (description == null)
            {
                BRANELORDynDispModel old = VisualSystemModel;
                VisualSystemModel = null;
                if (old != null)
                {
                    old.DeleteModel();
                }
            }
            else if (VisualSystemModel == null)
            {
                VisualSystemModel = description.CreateBRANELORDynDispModel();
            }
            else
            {
                description.UpdateExistingModel(VisualSystemModel);
            }

            LoadResults();
        }

        /// <summary>
        /// Reads the frame times of the motions database beside the keyword file and points the
        /// force source at the same results.
        /// </summary>
        private void LoadResults()
        {
            // A file that is not there has no file item (KeywordFileDM reports it): no results.
            string resultsStub = keywordFile.FileDM?.FullName;
            List<float> times = new List<float>();
            motionsDatabase = null;
            if (resultsStub != null)
            {
                string motionsFile = Path.ChangeExtension(resultsStub, ".dbm");
                if (File.Exists(motionsFile))
                {
                    DBMFile database = new DBMFile(motionsFile);
                    if (database.HeaderReadSuccessfully)
                    {
                        motionsDatabase = database;
                        times = database.GetTimeSliceTimes();
                    }
                }
            }
            frameTimes = times;
            shownFrame = -1;
            modelForceValuesSource.SetDatabase(resultsStub);

            IsModesDatabase = motionsDatabase != null && motionsDatabase.ModesDatabase;
            DynamicStartTime = frameTimes.Count > 0 ? frameTimes[0] : 0f;
            DynamicEndTime = frameTimes.Count > 0 ? frameTimes[frameTimes.Count - 1] : 0f;
            CustomStartTime = DynamicStartTime;
            CustomEndTime = DynamicEndTime;
            DynamicResultsAvailable = frameTimes.Count > 0;
            if (!DynamicResultsAvailable)
            {
                IsAnimating = false;
            }
            DynamicCurrentTime = Math.Min(Math.Max(DynamicCurrentTime, DynamicStartTime), DynamicEndTime);
            ShowFrame();
        }

        public bool DynamicResultsAvailable
        {
            get { return dynamicResultsAvailable; }
            private set { SetField(ref dynamicResultsAvailable, value, "DynamicResultsAvailable"); }
        }

        /// <summary>
        /// True for a database of mode shapes rather than of time steps.
        /// </summary>
        public bool IsModesDatabase
        {
            get { return isModesDatabase; }
            private set { SetField(ref isModesDatabase, value, "IsModesDatabase"); }
        }

        #endregion

        #region Times and frames

        public float DynamicStartTime
        {
            get { return dynamicStartTime; }
            private set { SetField(ref dynamicStartTime, value, "DynamicStartTime"); }
        }

        public float DynamicEndTime
        {
            get { return dynamicEndTime; }
            private set { SetField(ref dynamicEndTime, value, "DynamicEndTime"); }
        }

        /// <summary>
        /// The time shown; the panes show the frame closest to it.
        /// </summary>
        public float DynamicCurrentTime
        {
            get { return dynamicCurrentTime; }
            set
            {
                if (SetField(ref dynamicCurrentTime, value, "DynamicCurrentTime"))
                {
                    ShowFrame();
                }
            }
        }

        /// <summary>
        /// The start of the part of the results that the animation runs through.
        /// </summary>
        public float CustomStartTime
        {
            get { return customStartTime; }
            set { SetField(ref customStartTime, value, "CustomStartTime"); }
        }

        /// <summary>
        /// The end of the part of the results that the animation runs through.
        /// </summary>
        public float CustomEndTime
        {
            get { return customEndTime; }
            set { SetField(ref customEndTime, value, "CustomEndTime"); }
        }

        /// <summary>
        /// The time of the last frame before the given time, or of the first frame.
        /// </summary>
        public float FindFrameBeforeTime(float time)
        {
            if (frameTimes.Count == 0)
            {
                return time;
            }
            int i = frameTimes.FindLastIndex(t => t < time);
            return frameTimes[Math.Max(i, 0)];
        }

        /// <summary>
        /// The time of the first frame after the given time, or of the last frame.
        /// </summary>
        public float FindFrameAfterTime(float time)
        {
            if (frameTimes.Count == 0)
            {
                return time;
            }
            int i = frameTimes.FindIndex(t => t > time);
            return frameTimes[i < 0 ? frameTimes.Count - 1 : i];
        }

        /// <summary>
        /// The time of the frame closest to the given time; the time itself when there are no frames.
        /// </summary>
        public float ClosestFrameTime(float time)
        {
            int i = ClosestFrame(time);
            return i < 0 ? time : frameTimes[i];
        }

        private int ClosestFrame(float time)
        {
            int closest = -1;
            for (int i = 0; i < frameTimes.Count; i++)
            {
                if (closest < 0 || Math.Abs(frameTimes[i] - time) < Math.Abs(frameTimes[closest] - time))
                {
                    closest = i;
                }
            }
            return closest;
        }

        #endregion

        #region Displacement scaling

        /// <summary>
        /// What the displacements of each frame are scaled from: nothing, the first frame, the
        /// frame at <see cref="DisplacementReferenceTime"/>, or the positions in the header.
        /// </summary>
        public DisplacementScalingOption DisplacementScaling
        {
            get { return displacementScaling; }
            set
            {
                if (SetField(ref displacementScaling, value, "DisplacementScaling"))
                {
                    ShowFrame(true);
                }
            }
        }

        public float DisplacementScaleFactor
        {
            get { return displacementScaleFactor; }
            set
            {
                if (SetField(ref displacementScaleFactor, value, "DisplacementScaleFactor"))
                {
                    ShowFrame(true);
                }
            }
        }

        public float DisplacementReferenceTime
        {
            get { return displacementReferenceTime; }
            set
            {
                if (SetField(ref displacementReferenceTime, value, "DisplacementReferenceTime"))
                {
                    ShowFrame(true);
                }
            }
        }

        /// <summary>
        /// The positions of one frame, with the displacements scaled as chosen; a modes database is
        /// never scaled.
        /// </summary>
        private ModelPositionalUpdate GetFrameUpdate(int frame)
        {
            double f = DisplacementScaleFactor;
            switch (IsModesDatabase ? DisplacementScalingOption.None : DisplacementScaling)
            {
                case DisplacementScalingOption.RelativeToFirstFrame:
                    return motionsDatabase.GetRelativePositionalUpdate(frame, 0, f, f, f);
                case DisplacementScalingOption.RelativeToTime:
                    return motionsDatabase.GetRelativePositionalUpdate(frame, Math.Max(ClosestFrame(DisplacementReferenceTime), 0), f, f, f);
                case DisplacementScalingOption.RelativeToHeader:
                    return motionsDatabase.GetRelativePositionalUpdate(frame, f, f, f);
                default:
                    return motionsDatabase.GetPositionalUpdate(frame);
            }
        }

        /// <summary>
        /// Sends the frame closest to the current time to the display model, and its frame number
        /// and unscaled node positions to the force source.
        /// </summary>
        private void ShowFrame(bool force = false)
        {
            int frame = ClosestFrame(DynamicCurrentTime);
            if (VisualSystemModel == null || motionsDatabase == null || frame < 0 || (frame == shownFrame && !force))
            {
                return;
            }

            ModelPositionalUpdate update = GetFrameUpdate(frame);
            if (update == null)
            {
                return;
            }
            shownFrame = frame;

            // A display model described by a keyword file stores one position per node.
            VisualSystemModel.SetFrameInfo(new[] { update }, 1);

            ModelPositionalUpdate positions = update.DisplacementsScaled ? motionsDatabase.GetPositionalUpdate(frame) : update;
            modelForceValuesSource.SetDatabaseFrameInfo(frame, positions == null ? null : positions.GetNodalPositions());
        }

        #endregion

        #region Animation

        /// <summary>
        /// How far the animation moves on each tick, in frames.
        /// </summary>
        public float DynamicAnimationSpeed
        {
            get { return dynamicAnimationSpeed; }
            set { SetField(ref dynamicAnimationSpeed, value, "DynamicAnimationSpeed"); }
        }

        /// <summary>
        /// Whether the animation timer is running; it runs only while there are results.
        /// </summary>
        public bool IsAnimating
        {
            get { return animationTimer.IsEnabled; }
            set
            {
                bool animate = value && DynamicResultsAvailable;
                if (animationTimer.IsEnabled != animate)
                {
                    animationTimer.IsEnabled = animate;
                    SendPropertyChanged("IsAnimating");
                }
            }
        }

        /// <summary>
        /// Moves the current time on by the speed times the mean frame spacing, at least one
        /// frame, and starts again from the custom start after the custom end.
        /// </summary>
        private void OnAnimationTick(object sender, EventArgs e)
        {
            if (frameTimes.Count < 2)
            {
                return;
            }

            float spacing = (DynamicEndTime - DynamicStartTime) / (frameTimes.Count - 1);
            float next = DynamicCurrentTime + Math.Max(DynamicAnimationSpeed, 0f) * spacing;
            float nextFrame = FindFrameAfterTime(DynamicCurrentTime);
            if (next < nextFrame)
            {
                next = nextFrame;
            }

            float end = Math.Min(CustomEndTime, DynamicEndTime);
            if (DynamicCurrentTime >= end || next > end)
            {
                next = DynamicCurrentTime >= end ? Math.Max(CustomStartTime, DynamicStartTime) : end;
            }
            DynamicCurrentTime = ClosestFrameTime(next);
        }

        #endregion

        private bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            SendPropertyChanged(propertyName);
            return true;
        }
    }
}
