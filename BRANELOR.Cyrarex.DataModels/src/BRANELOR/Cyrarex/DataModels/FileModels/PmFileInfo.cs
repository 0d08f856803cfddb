/*
 * Holds the facts known about a PM file: a unit system and a keyword file info, each stored by an
 * internal setter, with read-only properties that report which analyses and features the keyword
 * file info contains.
 */
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Units;

namespace BRANELOR.Cyrarex.DataModels.FileModels
{
    public class PMFileInfo
    {
        private UnitSystem unitSystem;
        private KeywordFileInfo keywordFileInfo;
        /// <summary>
        /// Each Has property reads through GetKeywordFileInfo when accessed, so the flags follow
        /// whichever instance SetKeywordFileInfo last stored; it must be set before any flag is
        /// read.
        /// </summary>
        public bool HasPostProcessing => GetKeywordFileInfo().HasPostProcessing;
        public bool HasVariations => GetKeywordFileInfo().HasVariations;
        public bool HasCollate => GetKeywordFileInfo().HasCollate;
        public bool HasStatic => GetKeywordFileInfo().HasStatic;
        public bool HasMooring => GetKeywordFileInfo().HasMooring;
        public bool HasQuasiStatic => GetKeywordFileInfo().HasQuasiStatic;
        public bool HasTimeDomain => GetKeywordFileInfo().HasTimeDomain;
        public bool HasFrequencyDomain => GetKeywordFileInfo().HasFrequencyDomain;
        public bool HasRegularWave => GetKeywordFileInfo().HasRegularWave;
        public bool HasRandomWave => GetKeywordFileInfo().HasRandomWave;
        public bool HasModalAnalysis => GetKeywordFileInfo().HasModalAnalysis;
        public bool HasWindRenewablesAnalysis => GetKeywordFileInfo().HasWindRenewablesAnalysis;
        public bool HasWaveRenewablesAnalysis => GetKeywordFileInfo().HasWaveRenewablesAnalysis;
        /// <summary>
        /// Holds its default value until SetUnitSystem is called.
        /// </summary>
        public UnitSystem UnitSystem => unitSystem;

        internal void SetUnitSystem(UnitSystem value)
        {
            unitSystem = value;
        }

        internal KeywordFileInfo GetKeywordFileInfo()
        {
            return keywordFileInfo;
        }

        internal void SetKeywordFileInfo(KeywordFileInfo value)
        {
            keywordFileInfo = value;
        }
    }
}
