using System;
using System.ServiceModel;
using AnalysisModes = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.CyrarexCallback.EEAnalysisModes;
using JobStates = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.CyrarexCallback.EEJobStates;
using JobTypes = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.CyrarexCallback.EEJobTypes;
using Priorities = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.CyrarexCallback.EEPriorities;

namespace BRANELOR.Cyrarex.DataModels.AnalysisInteraction.CyrarexCallback
{
  /// <summary>
  /// Job priority levels.
  /// </summary>
  public enum EEPriorities
  {
    /// <summary>
    /// The numbers must equal those of the engine's Priorities, so that mapping by value keeps its
    /// meaning.
    /// </summary>
    Low = 0,
    Normal = 1,
    High = 2,
    Critical = 3
  }

  /// <summary>
  /// Job analysis modes.
  /// </summary>
  public enum EEAnalysisModes
  {
    Full = 0,
    PostProcessing = 1
  }

  /// <summary>
  /// Job type.
  /// </summary>
  public enum EEJobTypes
  {
    Single = 0,
    Selection = 1,
    Branch = 2,
    Folder = 3,
    Batch = 4,
    ReverseBranch = 5
  }

  /// <summary>
  /// Job state.
  /// </summary>
  public enum EEJobStates
  {
    /// <summary>
    /// None is -1 so that 0 can stay Ready and still match the engine's JobStates numbering.
    /// </summary>
    None = -1, // new elements may be added at the end. Make sure you update the conversion functions.

    Ready = 0,  /// Will be able to run when the property "Start Job" is enabled.
    Active = 1,  /// Job is running
    Pausing = 2,
    Paused = 3,
    Stopping = 4,
    Stopped = 5,  /// Job was finished ubnormally by pressing stop.
    Finished = 6  /// Job has run all files and made all monitors finished or stopped.
  }
  
  /// <summary>
  /// Queue element state.
  /// </summary>
  public enum EEElementQueueState
  {
    /// <summary>
    /// Only this enum has no counterpart in the engine's namespace, and it is used only in the
    /// callback below.
    /// </summary>
    None = 0,
    Queued,
    Paused
  }
  
  /// <summary>
  /// Every operation is one-way, so the engine does not wait for the client. A client that throws
  /// in a handler does not report back to the engine.
  /// </summary>
  [ServiceContract(Name = "ICyrarexCallback",
                 Namespace = "http://BRANELOR.Cyrarex.UI",
                 SessionMode = SessionMode.Required)]
  public interface ICyrarexCallbackService
  {
    /// <summary>
    /// The client learns of new jobs here, including jobs created by other clients. It cannot rely
    /// on the return of GetJob alone.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void JobAdded(Guid jobID, string name, string projectFile, EEJobTypes type, string root);

    [OperationContract(IsOneWay = true)]
    void JobsDeleted(Guid[] jobIDs);

    [OperationContract(IsOneWay = true)]
    void JobStateChanged(Guid jobID, EEJobStates state);

    [OperationContract(IsOneWay = true)]
    void JobStatusChanged(Guid jobID, string status);

    [OperationContract(IsOneWay = true)]
    void JobPriorityChanged(Guid jobID, EEPriorities priority);

    [OperationContract(IsOneWay = true)]
    void JobModeChanged(Guid jobID, EEAnalysisModes mode);

    /// <summary>
    /// Files are identified by their path strings, so the same path must be used in added, removed
    /// and queue-state calls.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void JobElementsAdded(Guid jobID, string[] files);

    /// <summary>
    /// Reset clears the job's element states, but the elements stay in the job;
    /// JobAllElementsRemoved empties the job.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void JobElementsReset(Guid jobID);

    [OperationContract(IsOneWay = true)]
    void JobElementsRemoved(Guid jobID, string[] files);

    [OperationContract(IsOneWay = true)]
    void JobElementsQueueStateChanged(Guid jobID, string[] files, EEElementQueueState state);

    [OperationContract(IsOneWay = true)]
    void JobAllElementsRemoved(Guid jobID);

    [OperationContract(IsOneWay = true)]
    void JobElementPriorityChanged(Guid jobID, string file, EEPriorities priority);

    /// <summary>
    /// The queue size and the progress arrive together, so a display can show progress against the
    /// size without a second call.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void JobQueueSizeChanged(Guid jobID, int queueSize, int queueProgress);

    [OperationContract(IsOneWay = true)]
    void JobOwnerChanged(Guid jobID, string userDomain, string userName);

    /// <summary>
    /// These two calls are not tied to a job: they affect the named files in every job that
    /// contains them.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void ElementsReset(string[] files);

    [OperationContract(IsOneWay = true)]
    void ElementsOutOfDate(string[] files);
  }
}
