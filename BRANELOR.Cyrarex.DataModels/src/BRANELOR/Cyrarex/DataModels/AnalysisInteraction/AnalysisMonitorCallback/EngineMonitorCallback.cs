using System.ServiceModel;
using BRANELOR.Cyrarex.AnalysisExecutionEngine;
#region Types 
/// ---------------------------------------------------------------------
///  New structures to hide the details of the types. These types are 
///  version dependent and this let us easily change this depending
///  on the types used by the engine.
///  
///  
///  !!!NB>> These Types must be identical to struct in the execution engine!!!!
/// ---------------------------------------------------------------------
namespace BRANELOR.Cyrarex.DataModels.AnalysisInteraction.AnalysisMonitorCallback
{
  /// <summary>
  /// Values must match AnalysisMessageTypes in the engine namespace one for one, because values
  /// cross the service boundary by number.
  /// </summary>
  public enum EEAnalysisMessageTypes
  {
    Debug = 0,
    Info = 1,
    Warning = 2,
    Error = 3
  }

  /// <summary>
  /// The values from Analysis_Disconnected through RerunRequired must keep the same numbers as the
  /// engine's MonitorStates. Negative values mark failures; Initialised starts at 0 by implicit
  /// numbering.
  /// </summary>
  public enum EEMonitorStates
  {
    Analysis_Disconnected = -6,
    Analysis_FailedToConnect = -5,
    Analysis_AwaitingResponce = -4,
    FailedToExecute = -3, // if an exception is thrown during preprocess or analysis
    Terminated = -2, // if the monitor is stopped abruptly
    Unknown = -1, // new elements may be added at the end. Make sure you update the conversion functions.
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
  /// A session is required, so the callbacks for one analysis arrive over a single channel in call
  /// order.
  /// </summary>
  [ServiceContract(Name = "IAnalysisMonitorCallback",
                 Namespace = "http://BRANELOR.Cyrarex.UI",
                 SessionMode = SessionMode.Required)]
  internal interface IAnalysisMonitorCallbackService
  {
    [OperationContract]
    void AnalysisFinished();

    [OperationContract]
    void SetState(EEMonitorStates state);

    /// <summary>
    /// Progress is a plain int; its range is not enforced here.
    /// </summary>
    [OperationContract]
    void SetProgress(int progress);

    [OperationContract]
    void SetStatus(string status);

    /// <summary>
    /// The line value is the position in the source reported for the message.
    /// </summary>
    [OperationContract]
    void AddMessage(EEAnalysisMessageTypes type, string message, string source, int line);

    [OperationContract]
    void ClearMessages();
  }
}
#endregion
