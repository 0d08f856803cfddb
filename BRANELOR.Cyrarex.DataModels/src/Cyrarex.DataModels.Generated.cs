[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThrough]
public class AnalysisExecutionEngineClient : System.ServiceModel.ClientBase<IAnalysisExecutionEngine>, IAnalysisExecutionEngine {
    
    public AnalysisExecutionEngineClient() {
    }
    
    public AnalysisExecutionEngineClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public AnalysisExecutionEngineClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public AnalysisExecutionEngineClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public AnalysisExecutionEngineClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public void SetMaxProcesses(uint userSetting, uint numCPUCores, uint numLicencedCores) {
        base.Channel.SetMaxProcesses(userSetting, numCPUCores, numLicencedCores);
    }
    
    public void SetMinDiskSpace(uint userSetting) {
        base.Channel.SetMinDiskSpace(userSetting);
    }
    
    public void Restart(bool resetDatabase) {
        base.Channel.Restart(resetDatabase);
    }
    
    public System.Guid[] GetAllJobs() {
        return base.Channel.GetAllJobs();
    }
    
    public string[] GetJobElements(System.Guid jobID, int skip, int take) {
        return base.Channel.GetJobElements(jobID, skip, take);
    }
    
    public bool GetJobDetails(
                out string jobName, 
                out string projectFile, 
                out BRANELOR.Cyrarex.AnalysisExecutionEngine.JobTypes jobType, 
                out string jobRoot, 
                out BRANELOR.Cyrarex.AnalysisExecutionEngine.Priorities jobPriority, 
                out BRANELOR.Cyrarex.AnalysisExecutionEngine.JobStates jobState, 
                out BRANELOR.Cyrarex.AnalysisExecutionEngine.AnalysisModes jobMode, 
                out string jobStatus, 
                out string ownerDomain, 
                out string ownerName, 
                System.Guid jobID) {
        return base.Channel.GetJobDetails(out jobName, out projectFile, out jobType, out jobRoot, out jobPriority, out jobState, out jobMode, out jobStatus, out ownerDomain, out ownerName, jobID);
    }
    
    public BRANELOR.Cyrarex.AnalysisExecutionEngine.Priorities GetJobElementPriority(System.Guid jobID, string file) {
        return base.Channel.GetJobElementPriority(jobID, file);
    }
    
    public string[] GetProjectElements(string projectRoot, int skip, int take, bool looseElementsOnly) {
        return base.Channel.GetProjectElements(projectRoot, skip, take, looseElementsOnly);
    }
    
    public bool GetElementDetails(out BRANELOR.Cyrarex.AnalysisExecutionEngine.MonitorStates elementState, out string elementStatus, string file) {
        return base.Channel.GetElementDetails(out elementState, out elementStatus, file);
    }
    
    public bool GetElementMessage(out BRANELOR.Cyrarex.AnalysisExecutionEngine.AnalysisMessageTypes msgType, out string msgText, out string msgSource, out int msgLine, string file, int msgIndex) {
        return base.Channel.GetElementMessage(out msgType, out msgText, out msgSource, out msgLine, file, msgIndex);
    }
    
    public bool ResetElements(string[] files) {
        return base.Channel.ResetElements(files);
    }
    
    public bool MarkElementsOutOfDate(string[] files) {
        return base.Channel.MarkElementsOutOfDate(files);
    }
    
    public bool GetJob(out System.Guid jobID, out string error, string jobName, string projectFile, BRANELOR.Cyrarex.AnalysisExecutionEngine.JobTypes jobType, string jobRoot) {
        return base.Channel.GetJob(out jobID, out error, jobName, projectFile, jobType, jobRoot);
    }
    
    public bool DeleteJobs(System.Guid[] jobID) {
        return base.Channel.DeleteJobs(jobID);
    }
    
    public bool SetJobPriority(System.Guid jobID, BRANELOR.Cyrarex.AnalysisExecutionEngine.Priorities priority) {
        return base.Channel.SetJobPriority(jobID, priority);
    }
    
    public bool AddFilesToJob(System.Guid jobID, string[] files) {
        return base.Channel.AddFilesToJob(jobID, files);
    }
    
    public bool RemoveAllFilesFromJob(System.Guid jobID) {
        return base.Channel.RemoveAllFilesFromJob(jobID);
    }
    
    public bool SetJobElementPriority(System.Guid jobID, string file, BRANELOR.Cyrarex.AnalysisExecutionEngine.Priorities priority) {
        return base.Channel.SetJobElementPriority(jobID, file, priority);
    }
    
    public bool SetFileRelations(string file, string[] parents, string[] children) {
        return base.Channel.SetFileRelations(file, parents, children);
    }
    
    public bool AddFileRelations(string file, string[] parents, string[] children) {
        return base.Channel.AddFileRelations(file, parents, children);
    }
    
    public bool SetFileRunsLast(string file, bool runsLast) {
        return base.Channel.SetFileRunsLast(file, runsLast);
    }
    
    public bool StartJob(System.Guid jobID, bool postProcessingOnly, bool verbose, string userName, string userDomain) {
        return base.Channel.StartJob(jobID, postProcessingOnly, verbose, userName, userDomain);
    }
    
    public bool StopJob(System.Guid jobID, string userName, string userDomain) {
        return base.Channel.StopJob(jobID, userName, userDomain);
    }
    
    public bool PauseJob(System.Guid jobID, string userName, string userDomain) {
        return base.Channel.PauseJob(jobID, userName, userDomain);
    }
    
    public bool ResumeJob(System.Guid jobID, string userName, string userDomain) {
        return base.Channel.ResumeJob(jobID, userName, userDomain);
    }
    
    public bool StartFiles(System.Guid jobID, string[] files, bool postProcessingOnly, bool runDependents, string userName, string userDomain) {
        return base.Channel.StartFiles(jobID, files, postProcessingOnly, runDependents, userName, userDomain);
    }
    
    public bool StopFiles(string[] files, string userName, string userDomain) {
        return base.Channel.StopFiles(files, userName, userDomain);
    }
    
    public bool PauseFiles(string[] files, string userName, string userDomain) {
        return base.Channel.PauseFiles(files, userName, userDomain);
    }
    
    public bool ResumeFiles(string[] files, string userName, string userDomain) {
        return base.Channel.ResumeFiles(files, userName, userDomain);
    }
}
