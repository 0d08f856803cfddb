/*
 * An immutable record of one issue: message text, severity level and line number. It is built
 * either from a core Issue or directly from values. GetLevel maps each named IssueLevels case to
 * the matching Levels member and throws NotSupportedException for anything else.
 */
using System;

using BRANELOR.Cyrarex.Core;

namespace BRANELOR.Cyrarex.DataModels
{
    public class IssueDM
    {
        private string _Message;
        private Levels _Level;
        private int _Line;

        /// <summary>
        /// All three values are read from the issue when the object is built, so later changes to
        /// the issue are not reflected.
        /// </summary>
        internal IssueDM(Issue issue)
        {
            Message = issue.Description;
            Level = GetLevel(issue.Level);
            Line = issue.Line;
        }

        internal IssueDM(string message, Levels level, int line)
        {
            Message = message;
            Level = level;
            Line = line;
        }

        public string Message
        {
            get { return _Message; }
            private set { _Message = value; }
        }

        public Levels Level
        {
            get { return _Level; }
            private set { _Level = value; }
        }

        public int Line
        {
            get { return _Line; }
            private set { _Line = value; }
        }

        /// <summary>
        /// The numbers order severity from Debug (-1) up to Error (3), so a test such as Level
        /// &gt;= Warning selects warnings and errors.
        /// </summary>
        public enum Levels
        {
            Debug = -1,
            None = 0,
            Info = 1,
            Warning = 2,
            Error = 3
        }

        /// <summary>
        /// Mapping case by case rather than by cast keeps this enum independent of IssueLevels'
        /// numeric values.
        /// </summary>
        private Levels GetLevel(IssueLevels issueLevel)
        {
            switch (issueLevel)
            {
                case IssueLevels.Debug:
                    return Levels.Debug;
                case IssueLevels.Info:
                    return Levels.Info;
                case IssueLevels.Warning:
                    return Levels.Warning;
                case IssueLevels.Error:
                    return Levels.Error;
                case IssueLevels.None:
                    return Levels.None;
                default:
                    throw new NotSupportedException(@"IssueLevel not mapped");
            }
        }
    }
}
