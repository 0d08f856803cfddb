/*
 * Immutable record of one analysis diagnostic: its type, source line, location and text. Only the
 * constructor assigns these values.
 */
using System;




namespace BRANELOR.Cyrarex.DataModels.AnalysisInteraction
{
    public class AnalysisMessage
    {
        /// <summary>
        /// Line comes before location here, and AddMessage in AnalysisMonitor reorders its callback
        /// arguments to match this order.
        /// </summary>
        public AnalysisMessage(AnalysisMessageTypes type, int line, string location, string message)
        {
            Type = type;
            LineNumber = line;
            Location = location;
            Message = message;
        }



        public AnalysisMessageTypes Type { get; private set; }


        public int LineNumber { get; private set; }


        public string Location { get; private set; }


        public string Message { get; private set; }
    }
}
