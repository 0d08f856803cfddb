using System;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// The arguments of FileMonitor's events; ConfigFile's handler reads none.
    /// </summary>
    public class FileMonitorEventArgs : EventArgs
    {
    }
}
