using System;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Receives debug messages and exceptions from the helpers that report what they do
    /// (Communicator, TaskExecutionQueue, ServiceDiscoverer, HttpApiWrapper).
    /// </summary>
    public interface IDebugReporter
    {
        void DebugReport(string message, params object[] values);

        void ExceptionReport(string message, Exception exception);
    }
}
