using System;
using System.Collections.Concurrent;
using System.Configuration;

namespace BRANELOR.Cyrarex.DataModels.AnalysisInteraction
{
    /// <summary>
    /// The application's analysis manager: one instance that owns the analysis monitor of each
    /// file, and the base address of the application's HTTP callback services.
    /// </summary>
    public sealed class AnalysisManager
    {
        /// <summary>
        /// Base address of the HTTP services the application hosts (the monitor callbacks). It is
        /// read from the application setting "CyrarexHttpServiceBaseAddress" and points at this
        /// machine when that setting is absent.
        /// </summary>
        public static readonly string CYRAREX_HTTP_SERVICE_BASE_ADDRESS =
            ConfigurationManager.AppSettings["CyrarexHttpServiceBaseAddress"] ?? "http://127.0.0.1:8000/BRANELOR/Cyrarex";

        private static readonly AnalysisManager _instance = new AnalysisManager();

        private readonly ConcurrentDictionary<string, AnalysisMonitor> _monitors =
            new ConcurrentDictionary<string, AnalysisMonitor>(StringComparer.OrdinalIgnoreCase);

        private AnalysisManager()
        {
        }

        public static AnalysisManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// The monitor of the given file; the first request for a file creates it.
        /// </summary>
        public AnalysisMonitor GetMonitor(string fileName)
        {
            return _monitors.GetOrAdd(fileName, f => new AnalysisMonitor(f));
        }
    }
}
