namespace BRANELOR.Cyrarex.Controls
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;

    /// <remarks/>
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [XmlRoot(Namespace = "", IsNullable = false)]
    [XmlType(AnonymousType = true)]
    public class Graph
    {
        /// <remarks/>
        public Axes Axes
        {
            get
            {
                return this.axesField;
            }

            set
            {
                this.axesField = value;
            }
        }

        /// <remarks/>
        [XmlElement("Set")]
        public Set[] Set
        {
            get
            {
                return this.setField;
            }

            set
            {
                this.setField = value;
            }
        }

        /// <remarks/>
        [DefaultValue(GraphLegend.TopRight)]
        [XmlAttribute]
        public GraphLegend Legend
        {
            get
            {
                return this.legendField;
            }

            set
            {
                this.legendField = value;
            }
        }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool ShowMajorGridLines
        {
            get { return this.showMajorGridLinesField; }
            set { this.showMajorGridLinesField = value; }
        }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool ShowMinorGridLines
        {
            get { return this.showMinorGridLinesField; }
            set { this.showMinorGridLinesField = value; }
        }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Show3D
        {
            get { return this.show3DField; }
            set { this.show3DField = value; }
        }


        public Graph(Graph other) : this(other, false)
        {
        }

        public Graph(Graph other, bool makeScalingDirect)
        {
            this.Legend = other.Legend;
            this.ShowMajorGridLines = other.ShowMajorGridLines;
            this.ShowMinorGridLines = other.ShowMinorGridLines;
            this.Show3D = other.Show3D;
            this.Axes = new Axes(other.Axes);
            this.Set = other.Set.Select(e => new Set(e, makeScalingDirect)).ToArray();
        }

        public Graph()
        {
            this.legendField = GraphLegend.TopRight;
            this.showMajorGridLinesField = true;
            this.showMinorGridLinesField = true;
            this.show3DField = false;
        }
        private Axes axesField;

        private Set[] setField;

        private GraphLegend legendField;

        private bool showMajorGridLinesField;

        private bool showMinorGridLinesField;

        private bool show3DField;
    }

    /// <remarks/>
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [XmlRoot(Namespace = "", IsNullable = false)]
    [XmlType(AnonymousType = true)]
    public class HeaderInfo
    {
        /// <remarks/>
        public Titles Titles
        {
            get
            {
                return this.titlesField;
            }

            set
            {
                this.titlesField = value;
            }
        }

        /// <remarks/>
        [XmlAttribute]
        public string Product
        {
            get
            {
                return this.productField;
            }

            set
            {
                this.productField = value;
            }
        }

        /// <remarks/>
        [XmlAttribute]
        public string ProductVersion
        {
            get
            {
                return this.productVersionField;
            }

            set
            {
                this.productVersionField = value;
            }
        }

        public HeaderInfo()
        {
        }

        public HeaderInfo(HeaderInfo other)
        {
            this.Product = other.Product;
            this.ProductVersion = other.ProductVersion;
            this.Titles = new Titles(other.Titles);
        }
        private Titles titlesField;

        private string productField;

        private string productVersionField;
    }
}
