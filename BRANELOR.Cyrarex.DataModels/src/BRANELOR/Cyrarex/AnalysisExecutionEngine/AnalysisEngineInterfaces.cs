using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ServiceModel;
using System;


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://BRANELOR.Cyrarex.ExecutionEngine", ConfigurationName="IAnalysisExecutionEngine")]
public interface IAnalysisExecutionEngine {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetMaxProcesses", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetMaxProcessesResponse" +
        "")]
    void SetMaxProcesses(uint userSetting, uint numCPUCores, uint numLicencedCores);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetMinDiskSpace", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetMinDiskSpaceResponse" +
        "")]
    void SetMinDiskSpace(uint userSetting);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/Restart", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/RestartResponse")]
    void Restart(bool resetDatabase);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetAllJobs", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetAllJobsResponse")]
    System.Guid[] GetAllJobs();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetJobElements", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetJobElementsResponse")]
    string[] GetJobElements(System.Guid jobID, int skip, int take);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetJobDetails", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetJobDetailsResponse")]
    bool GetJobDetails(out string jobName, out string projectFile, out BRANELOR.Cyrarex.AnalysisExecutionEngine.JobTypes jobType, out string jobRoot, out BRANELOR.Cyrarex.AnalysisExecutionEngine.Priorities jobPriority, out BRANELOR.Cyrarex.AnalysisExecutionEngine.JobStates jobState, out BRANELOR.Cyrarex.AnalysisExecutionEngine.AnalysisModes jobMode, out string jobStatus, out string ownerDomain, out string ownerName, System.Guid jobID);

    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetJobElementPriority", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetJobElementPriorityRespon" +
        "se")]
    BRANELOR.Cyrarex.AnalysisExecutionEngine.Priorities GetJobElementPriority(System.Guid jobID, string file);

    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetProjectElements", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetProjectElementsRespo" +
        "nse")]
    string[] GetProjectElements(string projectRoot, int skip, int take, bool looseElementsOnly);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetElementDetails", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetElementDetailsResp" +
        "onse")]
    bool GetElementDetails(out BRANELOR.Cyrarex.AnalysisExecutionEngine.MonitorStates elementState, out string elementStatus, string file);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetElementMessage", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetElementMessageRespons" +
        "e")]
    bool GetElementMessage(out BRANELOR.Cyrarex.AnalysisExecutionEngine.AnalysisMessageTypes msgType, out string msgText, out string msgSource, out int msgLine, string file, int msgIndex);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/ResetElements", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/ResetElementsResponse" +
        "")]
    bool ResetElements(string[] files);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/MarkElementsOutOfDate", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/MarkElementsOutOfDate" +
        "Response")]
    bool MarkElementsOutOfDate(string[] files);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetJob", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/GetJobResponse")]
    bool GetJob(out System.Guid jobID, out string error, string jobName, string projectFile, BRANELOR.Cyrarex.AnalysisExecutionEngine.JobTypes jobType, string jobRoot);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/DeleteJobs", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/DeleteJobsResponse" +
        "")]
    bool DeleteJobs(System.Guid[] jobID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetJobPriority", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetJobPriorityRespon" +
        "se")]
    bool SetJobPriority(System.Guid jobID, BRANELOR.Cyrarex.AnalysisExecutionEngine.Priorities priority);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/AddFilesToJob", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/AddFilesToJobRespons" +
        "e")]
    bool AddFilesToJob(System.Guid jobID, string[] files);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/RemoveAllFilesFromJob", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/RemoveAllFilesFromJobRe" +
      "sponse")]
    bool RemoveAllFilesFromJob(System.Guid jobID);

    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetJobElementPriority", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetJobElementPriorityR" +
        "esponse")]
    bool SetJobElementPriority(System.Guid jobID, string file, BRANELOR.Cyrarex.AnalysisExecutionEngine.Priorities priority);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetFileRelations", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetFileRelationsResponse" +
        "")]
    bool SetFileRelations(string file, string[] parents, string[] children);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/AddFileRelations", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/AddFileRelationsRespo" +
        "nse")]
    bool AddFileRelations(string file, string[] parents, string[] children);

    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetFileRunsLast", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/SetFileRunsLastResponse" +
      "")]
    bool SetFileRunsLast(string file, bool runsLast);

    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/StartJob", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/StartJobResponse")]
    bool StartJob(System.Guid jobID, bool postProcessingOnly, bool verbose, string userName, string userDomain);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/StopJob", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/StopJobResponse")]
    bool StopJob(System.Guid jobID, string userName, string userDomain);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/PauseJob", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/PauseJobResponse")]
    bool PauseJob(System.Guid jobID, string userName, string userDomain);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/ResumeJob", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/ResumeJobResponse")]
    bool ResumeJob(System.Guid jobID, string userName, string userDomain);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/StartFiles", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/StartFilesResponse" +
        "")]
    bool StartFiles(System.Guid jobID, string[] files, bool postProcessingOnly, bool runDependents, string userName, string userDomain);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/StopFiles", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/StopFilesResponse")]
    bool StopFiles(string[] files, string userName, string userDomain);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/PauseFiles", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/PauseFilesResponse" +
        "")]
    bool PauseFiles(string[] files, string userName, string userDomain);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/ResumeFiles", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IAnalysisExecutionEngine/ResumeFilesResponse" +
        "")]
    bool ResumeFiles(string[] files, string userName, string userDomain);
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://BRANELOR.Cyrarex.ExecutionEngine", ConfigurationName="IMonitor", SessionMode=System.ServiceModel.SessionMode.Required)]
public interface IMonitor {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BRANELOR.Cyrarex.ExecutionEngine/IMonitor/StartReporting", ReplyAction="http://BRANELOR.Cyrarex.ExecutionEngine/IMonitor/StartReportingResponse")]
    void StartReporting(string callbackEndpointAddress);
}

namespace BRANELOR.Cyrarex.AnalysisExecutionEngine
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AnalysisMessageTypes", Namespace="http://schemas.datacontract.org/2004/07/BRANELOR.Cyrarex.AnalysisExecutionEngine")]
    public enum AnalysisMessageTypes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Debug = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Info = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Warning = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AnalysisModes", Namespace="http://schemas.datacontract.org/2004/07/BRANELOR.Cyrarex.AnalysisExecutionEngine")]
    public enum AnalysisModes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Full = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PostProcessing = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="JobStates", Namespace="http://schemas.datacontract.org/2004/07/BRANELOR.Cyrarex.AnalysisExecutionEngine")]
    public enum JobStates : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = -1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ready = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Active = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pausing = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Paused = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Stopping = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Stopped = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Finished = 6,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="JobTypes", Namespace="http://schemas.datacontract.org/2004/07/BRANELOR.Cyrarex.AnalysisExecutionEngine")]
    public enum JobTypes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Single = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Selection = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Branch = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Folder = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Batch = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ReverseBranch = 5,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MonitorStates", Namespace="http://schemas.datacontract.org/2004/07/BRANELOR.Cyrarex.AnalysisExecutionEngine")]
    public enum MonitorStates : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Analysis_Disconnected = -6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Analysis_FailedToConnect = -5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Analysis_AwaitingResponce = -4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedToExecute = -3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Terminated = -2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = -1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Initialised = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Running = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RunningWarnings = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Paused = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Stopped = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Succeeded = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SucceededWarnings = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failed = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoLicense = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RerunRequired = 9,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Priorities", Namespace="http://schemas.datacontract.org/2004/07/BRANELOR.Cyrarex.AnalysisExecutionEngine")]
    public enum Priorities : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Low = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Normal = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        High = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Critical = 3,
    }
}
