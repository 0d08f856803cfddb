using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BRANELOR.Cyrarex.RKSolver.Database
{
    /// <summary>
    /// The lines of keyword text that begin with one of the allowed keywords, each keeping only
    /// the entries (NAME=value) whose names are allowed for its keyword. Other lines are dropped.
    /// Keywords and entry names are matched as the dictionary's comparer and case-insensitively.
    /// </summary>
    public class KeywordFileFilter : IEnumerable<string>
    {
        private readonly string[] _lines;
        private readonly Dictionary<string, IEnumerable<string>> _allowed;

        public KeywordFileFilter(string[] lines, Dictionary<string, IEnumerable<string>> allowed)
        {
            _lines = lines ?? new string[0];
            _allowed = allowed ?? new Dictionary<string, IEnumerable<string>>();
        }

        public IEnumerator<string> GetEnumerator()
        {
            foreach (string line in _lines)
            {
                string[] words = line.Trim().Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                IEnumerable<string> entries;
                if (words.Length == 0 || !_allowed.TryGetValue(words[0], out entries))
                    continue;

                var kept = words.Skip(1).Where(w => entries.Contains(w.Split('=')[0].Trim(), StringComparer.OrdinalIgnoreCase));
                yield return string.Join(" ", new[] { words[0] }.Concat(kept));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
