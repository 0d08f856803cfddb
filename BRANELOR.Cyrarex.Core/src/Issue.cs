/*
 * Defines a serializable issue record holding a description, a severity level and a line number,
 * plus a static conversion from keyword syntax InvalidWhenLevel values to IssueLevels.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace BRANELOR.Cyrarex.Core
{
    [Serializable]
    [XmlType(AnonymousType=true)]
    [XmlRoot(Namespace="", IsNullable=false)]
    public class Issue
    {
        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public IssueLevels Level { get; set; }

        [XmlAttribute]
        public int Line { get; set; }

        public Issue()
        {
        }

        /// <summary>
        /// The line number defaults to 0 when the caller supplies none.
        /// </summary>
        public Issue(string description, IssueLevels severityLevel, int line = 0)
        {
            this.Description = description;
            this.Level = severityLevel;
            this.Line = line;
        }

        /// <summary>
        /// Copies each of the three properties from Other; a null Other throws
        /// NullReferenceException.
        /// </summary>
        public Issue(Issue Other)
        {
            this.Description = Other.Description;
            this.Level = Other.Level;
            this.Line = Other.Line;
        }
    }

    public static class IssueLevelConverter
    {
        /// <summary>
        /// Converts a keyword syntax issue level to an issue level.
        /// </summary>
        /// <param name="value">Keyword syntax issue level to convert.</param>
        /// <returns>Corresponding issue level.</returns>
        public static IssueLevels Convert(InvalidWhenLevel value)
        {
            switch (value)
            {
                case InvalidWhenLevel.Error:
                    return IssueLevels.Error;
                case InvalidWhenLevel.Warning:
                    return IssueLevels.Warning;
                case InvalidWhenLevel.Info:
                    return IssueLevels.Info;
                default:
                    // Any value outside the three handled levels, such as an integer cast to the
                    // enum, throws rather than falling back to a default level.
                    throw new InvalidOperationException();
            }
        }
    }
}
