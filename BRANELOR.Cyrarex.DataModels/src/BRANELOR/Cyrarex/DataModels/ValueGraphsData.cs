using System.Collections.Generic;

namespace BRANELOR.Cyrarex.DataModels
{
    /// <summary>
    /// The keywords of a keyword file whose syntax affects the value graphs, for the graphs.
    /// </summary>
    public sealed class ValueGraphsData
    {
        private readonly List<BRANELOR.Cyrarex.Core.KeywordStorage> keywords = new List<BRANELOR.Cyrarex.Core.KeywordStorage>();

        public IList<BRANELOR.Cyrarex.Core.KeywordStorage> Keywords
        {
            get { return keywords.AsReadOnly(); }
        }

        /// <summary>
        /// Takes the file's own keywords; the caller holds the storage's read lock.
        /// </summary>
        public void ProcessLocalStorage(KeywordFileDM file)
        {
            keywords.AddRange(VesselWaveData.Select(file.GetKeywordStorage(), s => s.EffectsValueGraphs));
        }
    }
}
