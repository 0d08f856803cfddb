// Stand-in for the "DifferenceEngine" generic list diff library, which is not served here.
// Only the members the Cyrarex code calls: IDiffList (GetCount/GetByIndex, as the callers implement it),
// DiffEngine.ProcessDiff(source, destination, level) and DiffReport(), DiffResultSpan and its status.
// Written from the callers: the report is an ordered list of spans covering both lists; items are equal
// when CompareTo gives 0; a run of deletions next to a run of additions is reported as Replace.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DifferenceEngine
{
    /// <summary>A list the engine can compare, item by item.</summary>
    public interface IDiffList
    {
        int GetCount();
        IComparable GetByIndex(int index);
    }

    public enum DiffEngineLevel
    {
        SlowPerfect
    }

    public enum DiffResultSpanStatus
    {
        NoChange,
        Replace,
        DeleteSource,
        AddDestination
    }

    /// <summary>One run of the report: Length items from SourceIndex (source) and/or DestIndex (destination); -1 where absent.</summary>
    public class DiffResultSpan
    {
        public DiffResultSpan(DiffResultSpanStatus status, int destIndex, int sourceIndex, int length)
        {
            Status = status;
            DestIndex = destIndex;
            SourceIndex = sourceIndex;
            Length = length;
        }

        public DiffResultSpanStatus Status { get; private set; }
        public int DestIndex { get; private set; }
        public int SourceIndex { get; private set; }
        public int Length { get; private set; }
    }

    /// <summary>Computes the shortest edit between two lists (longest common subsequence).</summary>
    public class DiffEngine
    {
        private IDiffList _source;
        private IDiffList _dest;
        private readonly List<DiffResultSpan> _spans = new List<DiffResultSpan>();

        /// <summary>Compares the lists; the result is exact.</summary>
        public void ProcessDiff(IDiffList source, IDiffList destination, DiffEngineLevel level)
        {
            _source = source;
            _dest = destination;
            _spans.Clear();

            int n = source.GetCount();
            int m = destination.GetCount();
            // lcs[i, j]: length of the common subsequence of source[i..] and destination[j..]
            int[,] lcs = new int[n + 1, m + 1];
            for (int i = n - 1; i >= 0; i--)
            {
                for (int j = m - 1; j >= 0; j--)
                {
                    lcs[i, j] = Same(i, j) ? lcs[i + 1, j + 1] + 1 : Math.Max(lcs[i + 1, j], lcs[i, j + 1]);
                }
            }

            int s = 0, d = 0;
            while (s < n || d < m)
            {
                if (s < n && d < m && Same(s, d))
                {
                    int len = 0;
                    while (s + len < n && d + len < m && Same(s + len, d + len)) len++;
                    _spans.Add(new DiffResultSpan(DiffResultSpanStatus.NoChange, d, s, len));
                    s += len;
                    d += len;
                    continue;
                }
                int dels = 0, adds = 0;
                // collect the changed run up to the next common item
                while (s + dels < n || d + adds < m)
                {
                    int si = s + dels, di = d + adds;
                    if (si < n && di < m && Same(si, di)) break;
                    if (di >= m || (si < n && lcs[si + 1, di] >= lcs[si, di + 1])) dels++;
                    else adds++;
                }
                int replaced = Math.Min(dels, adds);
                if (replaced > 0)
                {
                    _spans.Add(new DiffResultSpan(DiffResultSpanStatus.Replace, d, s, replaced));
                }
                if (dels > replaced)
                {
                    _spans.Add(new DiffResultSpan(DiffResultSpanStatus.DeleteSource, -1, s + replaced, dels - replaced));
                }
                if (adds > replaced)
                {
                    _spans.Add(new DiffResultSpan(DiffResultSpanStatus.AddDestination, d + replaced, -1, adds - replaced));
                }
                s += dels;
                d += adds;
            }
        }

        /// <summary>The spans of the last ProcessDiff, in list order.</summary>
        public ArrayList DiffReport()
        {
            return new ArrayList(_spans);
        }

        private bool Same(int sourceIndex, int destIndex)
        {
            return _source.GetByIndex(sourceIndex).CompareTo(_dest.GetByIndex(destIndex)) == 0;
        }
    }
}
