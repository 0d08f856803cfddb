// Client of the per-file analysis monitor service (IMonitor), in the form of the generated
// AnalysisExecutionEngineClient beside it.
[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThrough]
public class MonitorClient : System.ServiceModel.ClientBase<IMonitor>, IMonitor {
    
    public MonitorClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public void StartReporting(string callbackEndpointAddress) {
        base.Channel.StartReporting(callbackEndpointAddress);
    }
}
