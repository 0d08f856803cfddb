namespace BRANELOR.Cyrarex.DataModels.AnalysisInteraction
{
    using System;

    /// <summary>
    /// The analysis element data model.
    /// </summary>
    /// <remarks>
    /// Each job can have one or more elements, where this is viewed as a single file at a time within
    /// the job's file list.
    /// </remarks>
    public class AnalysisElementDM
    {
        /// <summary>
        /// The file name the element represents.
        /// </summary>
        private readonly string itemName;

        /// <summary>
        /// The local version of the item's priority.
        /// </summary>
        private Priorities itemPriority;

        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisElementDM"/> class.
        /// </summary>
        /// <param name="fileName">
        /// The file Name.
        /// </param>
        public AnalysisElementDM(string fileName)
        {
            // The name is kept exactly as given; the job's dictionary matches it
            // case-insensitively, but the monitor lookup receives this stored spelling.
            this.itemName = fileName;
            // Going through the property rather than the field raises PriorityChanged, but no
            // handler can be attached yet, so the event is silent here.
            this.Priority = Priorities.Normal;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the monitor for the file.
        /// </summary>
        public AnalysisMonitor Monitor => AnalysisManager.GetInstance().GetMonitor(this.itemName);

        /// <summary>
        /// Gets or sets the priority of the analysis item.
        /// </summary>
        public Priorities Priority
        {
            get => this.itemPriority;

            set
            {
                this.itemPriority = value;
                // The event fires on every assignment, even when the value is unchanged, so
                // handlers must tolerate repeated equal values.
                this.PriorityChanged?.Invoke(this, new Util.ValueChangedEventArgs<Priorities>(this.itemPriority));
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Signals that the <see cref="Priority"/> was changed to a new value.
        /// </summary>
        public event EventHandler<Util.ValueChangedEventArgs<Priorities>> PriorityChanged;

        #endregion
    }
}
