using System;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Core
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum IssueLevels
    {
        /// <summary>
        /// A debug message.
        /// </summary>
        Debug = -1,

        /// <summary>
        /// not assigned
        /// </summary>
        None = 0,

        /// <summary>
        /// An info message.
        /// </summary>
        Info,

        /// <summary>
        /// A warning message.
        /// </summary>
        Warning,

        /// <summary>
        /// An error message.
        /// </summary>
        Error,
    }
}
