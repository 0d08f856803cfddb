using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Units;

namespace BRANELOR.Cyrarex.DataModels
{
    /// <summary>
    /// The vessel and wave keywords of a keyword file (those whose syntax affects vessel/wave
    /// data), from the file itself and from the files it restarts from, for the plots.
    /// </summary>
    public sealed class VesselWaveData
    {
        private readonly List<KeywordStorage> keywords = new List<KeywordStorage>();

        /// <summary>
        /// The keywords found, the file's own first, then those of its ancestors.
        /// </summary>
        public IList<KeywordStorage> Keywords
        {
            get { return keywords.AsReadOnly(); }
        }

        /// <summary>
        /// Takes the file's own keywords; the caller holds the storage's read lock.
        /// </summary>
        public void ProcessLocalStorage(KeywordFileDM file)
        {
            keywords.AddRange(Select(file.GetKeywordStorage(), s => s.EffectsVesselWaveData));
        }

        /// <summary>
        /// Takes the keywords of every file the given file restarts from, read from disk.
        /// </summary>
        public void ProcessAncestors(KeywordFileDM file)
        {
            foreach (string ancestor in ProjectManager.GetRestartSlaves(file.FileName, true))
            {
                KeywordFileStorage storage = KeywordParser.ParseKeywordContent(File.ReadAllText(ancestor), Dimensions.UnitSystemFromFileName(ancestor));
                if (storage != null)
                {
                    using (storage.WaitToReadLock())
                    {
                        keywords.AddRange(Select(storage, s => s.EffectsVesselWaveData));
                    }
                }
            }
        }

        internal static IEnumerable<KeywordStorage> Select(KeywordFileStorage storage, Func<KeywordSyntax, bool> affects)
        {
            if (storage == null)
                return Enumerable.Empty<KeywordStorage>();
            return storage.Content.OfType<KeywordFileSectionStorage>()
                .SelectMany(section => section.Content.OfType<KeywordStorage>())
                .Where(k => k.Syntax != null && affects(k.Syntax))
                .ToList();
        }
    }
}
