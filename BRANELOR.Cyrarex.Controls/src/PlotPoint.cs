#pragma warning disable 1591

namespace BRANELOR.Cyrarex.Controls
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Xml.Serialization;

    /// <summary>
    /// The plot point.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [DebuggerDisplay("{X} : {Y}")]
    public class PlotPoint
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlotPoint"/> class.
        /// </summary>
        public PlotPoint()
        {
            // Do nothing.
            // The purpose of this constructor is to make it easier to initialize the object model
            // when marshalling-in the .plot files related to the latest version of Cyrarex.
        }

        public PlotPoint(double x, double y)
            : this()
        {
            this.X = x;
            this.Y = y;
            this.Tool = string.Empty;
        }

        public PlotPoint(PlotPoint other)
            : this(other, 1, 1)
        {
        }

        public PlotPoint(PlotPoint other, double xScale, double yScale)
            : this()
        {
            this.Tool = other.Tool;
            this.X = other.X*xScale;
            this.Y = other.Y*yScale;
        }

        [XmlAttribute]
        public double X { get; set; }

        [XmlAttribute]
        public double Y { get; set; }

        [XmlAttribute]
        public string Tool { get; set; }
    }
}
