/*
 * Event data carrying the AnalysisMonitor whose state changed. The monitor is fixed at
 * construction and exposed read-only through Monitor, which is backed by the private _monitor
 * field.
 */
using System;

namespace BRANELOR.Cyrarex.DataModels.AnalysisInteraction
{
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    public class MonitorStateChangedEventArgs : EventArgs
    {
        //--------------------------------------------------------------------------
        AnalysisMonitor _monitor;




        //--------------------------------------------------------------------------
        public MonitorStateChangedEventArgs(AnalysisMonitor monitor)
        {
            // Assigns through the private setter; no null check is made, so a null monitor is
            // stored as is.
            Monitor = monitor;
        } // MonitorStateChangedEventArgs().




        //--------------------------------------------------------------------------
        public AnalysisMonitor Monitor
        {
            get { return _monitor; }
            private set { _monitor = value; }
        } // Monitor.
    } // MonitorStateChangedEventArgs.
}
