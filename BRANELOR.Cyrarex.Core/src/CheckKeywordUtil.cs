using System;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// Shared part of the section-on-line checks: the length of the line a section lies on.
    /// </summary>
    internal static class CheckKeywordUtil
    {
        /// <summary>
        /// The length of the line that the line at currentIndex belongs to: that line, or the nearest
        /// line before it with the same line name, gives its length entry or, without one, the distance
        /// between its start and end points (a missing Y or Z counts as 0). False when none gives it.
        /// </summary>
        internal static bool GetCalculatedLength(List<KeywordLineStorage> lines, int currentIndex,
            string lineNameEntry, string lineLengthEntry,
            string startXEntry, string startYEntry, string startZEntry,
            string endXEntry, string endYEntry, string endZEntry, out float length)
        {
            length = 0;
            if (lines == null || currentIndex < 0 || currentIndex >= lines.Count)
                return false;

            string lineName = null;
            if (lineNameEntry != null)
                lines[currentIndex].GetEntryEvaluatedValue(lineNameEntry, out lineName);

            for (int i = currentIndex; i >= 0; i--)
            {
                KeywordLineStorage line = lines[i];
                string name;
                if (i != currentIndex && !string.IsNullOrEmpty(lineName) &&
                    !(line.GetEntryEvaluatedValue(lineNameEntry, out name) && string.Equals(name, lineName, StringComparison.OrdinalIgnoreCase)))
                    continue;

                if (lineLengthEntry != null && line.GetEntryEvaluatedValue(lineLengthEntry, out length))
                    return true;

                float startX, endX, startY, startZ, endY, endZ;
                if (startXEntry != null && endXEntry != null &&
                    line.GetEntryEvaluatedValue(startXEntry, out startX) && line.GetEntryEvaluatedValue(endXEntry, out endX))
                {
                    if (startYEntry == null || !line.GetEntryEvaluatedValue(startYEntry, out startY)) startY = 0;
                    if (startZEntry == null || !line.GetEntryEvaluatedValue(startZEntry, out startZ)) startZ = 0;
                    if (endYEntry == null || !line.GetEntryEvaluatedValue(endYEntry, out endY)) endY = 0;
                    if (endZEntry == null || !line.GetEntryEvaluatedValue(endZEntry, out endZ)) endZ = 0;
                    length = (float)Math.Sqrt(Math.Pow(startX - endX, 2) + Math.Pow(startY - endY, 2) + Math.Pow(startZ - endZ, 2));
                    return true;
                }
            }
            return false;
        }
    }
}
