/*
 * Finds a length for the block of matched lines just above a given line, scanning upward until a
 * keyword or section line. An explicit length entry takes precedence. Without one, the
 * straight-line distance between start and end coordinates is used, provided both X coordinates
 * were found.
 */
namespace BRANELOR.Cyrarex.Core
{
    using System;
    using System.Collections.Generic;

    internal static class KeywordLineLengthHelper
    {
        /// <summary>
        /// Each entry parameter names the entry read from matched lines. The method returns true
        /// and sets length only when a length entry evaluated or both X coordinates were found;
        /// otherwise length stays 0.
        /// </summary>
        internal static bool TryGetLength(List<KeywordLineStorage> lines, int lineIndex, string stopEntry, string lengthEntry, string startXEntry, string startYEntry, string startZEntry, string endXEntry, string endYEntry, string endZEntry, out float length)
        {
            length = 0f;
            // With lineIndex below 1 there is no line above the target to scan.
            if ((lines == null) || (lines.Count < 0) || (lineIndex < 1))
            {
                return false;
            }
            // Only the X coordinates are nullable, because they decide whether the distance
            // fallback applies. A missing Y or Z simply counts as 0.
            float? startX = null;
            float startY = 0f;
            float startZ = 0f;
            float? endX = null;
            float endY = 0f;
            float endZ = 0f;
            float value;
            bool found = false;
            // Because the scan runs upward, a later assignment comes from a line further up, so
            // the line furthest from lineIndex that still lies inside the block wins for each
            // entry.
            for (int i = lineIndex - 1; i >= 0; i--)
            {
                KeywordLineStorage line = lines[i];
                if ((line.Type == SyntaxLineType.Keyword) || (line.Type == SyntaxLineType.Section))
                {
                    break;
                }
                if (line.Type == SyntaxLineType.Matched)
                {
                    // The length is read before the stop check, so a line holding both the stop
                    // entry and a length still contributes its length.
                    if (line.ContainsEntry(lengthEntry) && line.GetEntryEvaluatedValue(lengthEntry, out value))
                    {
                        length = value;
                        found = true;
                    }
                    // A stop entry ends the scan before that line's coordinates are read, so
                    // coordinates from that line and above are ignored.
                    if (line.ContainsEntry(stopEntry))
                    {
                        break;
                    }
                    if (line.ContainsEntry(startXEntry) && line.GetEntryEvaluatedValue(startXEntry, out value))
                    {
                        startX = value;
                    }
                    if (line.ContainsEntry(startYEntry) && line.GetEntryEvaluatedValue(startYEntry, out value))
                    {
                        startY = value;
                    }
                    if (line.ContainsEntry(startZEntry) && line.GetEntryEvaluatedValue(startZEntry, out value))
                    {
                        startZ = value;
                    }
                    if (line.ContainsEntry(endXEntry) && line.GetEntryEvaluatedValue(endXEntry, out value))
                    {
                        endX = value;
                    }
                    if (line.ContainsEntry(endYEntry) && line.GetEntryEvaluatedValue(endYEntry, out value))
                    {
                        endY = value;
                    }
                    if (line.ContainsEntry(endZEntry) && line.GetEntryEvaluatedValue(endZEntry, out value))
                    {
                        endZ = value;
                    }
                }
            }
            // Example: start (0, 0, 0) and end (3, 4, 0) give sqrt(9 + 16 + 0) = 5. An explicit
            // length found anywhere in the block suppresses this calculation.
            if (!found && startX.HasValue && endX.HasValue)
            {
                length = (float)Math.Sqrt(Math.Pow(endX.Value - startX.Value, 2d) + Math.Pow(endY - startY, 2d) + Math.Pow(endZ - startZ, 2d));
                found = true;
            }
            return found;
        }
    }
}
