using System;
using BRANELOR.Cyrarex.Core.Helpers;
using MonitorStates = BRANELOR.Cyrarex.AnalysisExecutionEngine.MonitorStates;
using JobTypes = BRANELOR.Cyrarex.AnalysisExecutionEngine.JobTypes;
using Priorities = BRANELOR.Cyrarex.AnalysisExecutionEngine.Priorities;
using AnalysisMessageTypes = BRANELOR.Cyrarex.AnalysisExecutionEngine.AnalysisMessageTypes;
using AnalysisModes = BRANELOR.Cyrarex.AnalysisExecutionEngine.AnalysisModes;
using JobStates = BRANELOR.Cyrarex.AnalysisExecutionEngine.JobStates;
using MonitorStatesNoIP = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.MonitorStates;
using JobTypesNoIP = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.JobTypes;
using PrioritiesNoIP = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.Priorities;
using AnalysisModesNoIP = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.AnalysisModes;
using JobStatesNoIP = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.JobStates;


namespace BRANELOR.Cyrarex.DataModels.AnalysisInteraction
{
  #region Enums
  /// <summary>
  /// Client-side copy of the engine's JobStates; each member must keep the same number for the
  /// conversion functions to work.
  /// </summary>
  public enum JobStates
  {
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
  /// This enum extends the engine's MonitorStates with three AnalysisMonitor values (-9 to -7).
  /// Those values exist only on the client, so they have no engine value to map to.
  /// </summary>
  public enum MonitorStates
  {
    // negative states indicate something is wrong with the AnalysisMonitor communications. 
    AnalysisMonitor_Disconnected = -9,
    AnalysisMonitor_FailedToConnect = -8,
    AnalysisMonitor_AwaitingResponce = -7,
    Analysis_Disconnected = -6,
    Analysis_FailedToConnect = -5,
    Analysis_AwaitingResponce = -4,
    FailedToExecute = -3, // if an exception is thrown during preprocess or analysis
    Terminated = -2, // if the monitor is stopped abruptly
    Unknown = -1, // new elements may be added at the end. Make sure you update the conversion functions.
    /// <summary>
    /// Initialised is 0 by implicit numbering, matching the engine. Adding members above this point
    /// would shift every value after it.
    /// </summary>
    Initialised,
    Running,
    RunningWarnings,
    Paused,
    Stopped,
    Succeeded,
    SucceededWarnings,
    Failed,
    NoLicense,
    RerunRequired
  }

  /// <summary>
  /// This enum, Priorities, AnalysisModes and AnalysisMessageTypes mirror the engine enums number
  /// for number, so a change to one must be made to both.
  /// </summary>
  public enum JobTypes
  {
    Single = 0,
    Selection = 1,
    Branch = 2,
    Folder = 3,    
    Batch = 4,
    ReverseBranch = 5
  }

  public enum Priorities
  {
    Low = 0,
    Normal = 1,
    High = 2,
    Critical = 3
  }

  public enum AnalysisModes
  {
    Full = 0,
    PostProcessing = 1
  }

  public enum AnalysisMessageTypes
  {
    Debug = 0,
    Info = 1,
    Warning = 2,
    Error = 3
  } 
  #endregion
}
