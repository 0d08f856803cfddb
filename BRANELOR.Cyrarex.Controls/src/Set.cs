using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;

namespace BRANELOR.Cyrarex.Controls
{
    [SerializableAttribute()]
    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [XmlTypeAttribute(AnonymousType = true)]
    [XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Set
    {
        private SpecifiedZ specifiedZField;
        private PlotPoint[] plotPointField;
        private string nameField;
        private int xAxisIDField;
        private int yAxisIDField;
        private int zAxisIDField;
        private float xScaleField;
        private float yScaleField;
        private float zScaleField;
        private string lineColourField;
        private int lineThicknessField;
        private MarkerTypes markerTypeField;
        private bool hiddenField;
        private int type1Field;
        private int type2Field;
        private int type4Field;

        [XmlIgnore()]
        public Guid SetID { get; } = System.Guid.NewGuid();

        public Set()
        {
            this.xAxisIDField = 0;
            this.yAxisIDField = 0;
            this.zAxisIDField = 0;
            this.xScaleField = 1F;
            this.yScaleField = 1F;
            this.zScaleField = 1F;
            this.lineThicknessField = 3;
            this.markerTypeField = MarkerTypes.None;
            this.hiddenField = false;
            this.type1Field = -1;
            this.type2Field = -1;
            this.type4Field = -1;
        }

        public Set(Set other) : this(other, false)
        {
        }

        /// <summary>
        /// Copy constructor for backwards compatibility with 
        /// where Set type had a constructor and was using a custom set ID
        /// with some loss of flexibility.
        /// </summary>
        public Set(Set other, bool makeScalingDirect)
        {
            this.Hidden = other.Hidden;
            this.LineColour = other.LineColour;
            this.LineThickness = other.LineThickness;
            this.MarkerType = other.MarkerType;
            this.Name = other.Name;
            this.PlotPoint = other.PlotPoint?
                .Select(p => makeScalingDirect
                    ? new PlotPoint(p, other.XScale, other.YScale)
                    : new PlotPoint(p))
                .ToArray();
            this.XAxisID = other.XAxisID;
            this.XScale = makeScalingDirect ? 1.0f : other.XScale;
            this.YAxisID = other.YAxisID;
            this.YScale = makeScalingDirect ? 1.0f : other.YScale;
            this.ZAxisID = other.ZAxisID;
            this.ZScale = makeScalingDirect ? 1.0f : other.ZScale;
            this.Type1 = other.Type1;
            this.Type2 = other.Type2;
            this.Type4 = other.Type4;
            if (other.SpecifiedZ == null) { this.SpecifiedZ = null; }
            else
            {
                this.SpecifiedZ = new SpecifiedZ();
                this.SpecifiedZ.Value = other.SpecifiedZ.Value;
                if (makeScalingDirect) { this.SpecifiedZ.Value *= other.ZScale; }
            }
        }

        public SpecifiedZ SpecifiedZ
        {
            get
            {
                return this.specifiedZField;
            }
            set
            {
                this.specifiedZField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PlotPoint")]
        public PlotPoint[] PlotPoint
        {
            get
            {
                return this.plotPointField;
            }
            set
            {
                this.plotPointField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int XAxisID
        {
            get
            {
                return this.xAxisIDField;
            }
            set
            {
                this.xAxisIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int YAxisID
        {
            get
            {
                return this.yAxisIDField;
            }
            set
            {
                this.yAxisIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int ZAxisID
        {
            get
            {
                return this.zAxisIDField;
            }
            set
            {
                this.zAxisIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(typeof(float), "1")]
        public float XScale
        {
            get
            {
                return this.xScaleField;
            }
            set
            {
                this.xScaleField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(typeof(float), "1")]
        public float YScale
        {
            get
            {
                return this.yScaleField;
            }
            set
            {
                this.yScaleField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(typeof(float), "1")]
        public float ZScale
        {
            get
            {
                return this.zScaleField;
            }
            set
            {
                this.zScaleField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LineColour
        {
            get
            {
                return this.lineColourField;
            }
            set
            {
                this.lineColourField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(3)]
        public int LineThickness
        {
            get
            {
                return this.lineThicknessField;
            }
            set
            {
                this.lineThicknessField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(MarkerTypes.None)]
        public MarkerTypes MarkerType
        {
            get
            {
                return this.markerTypeField;
            }
            set
            {
                this.markerTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Hidden
        {
            get
            {
                return this.hiddenField;
            }
            set
            {
                this.hiddenField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int Type1
        {
            get
            {
                return this.type1Field;
            }
            set
            {
                this.type1Field = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int Type2
        {
            get
            {
                return this.type2Field;
            }
            set
            {
                this.type2Field = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int Type4
        {
            get
            {
                return this.type4Field;
            }
            set
            {
                this.type4Field = value;
            }
        }

        [XmlIgnore]
        public double Z
        {
            get
            {
                double val = 0;
                if (this.SpecifiedZ != null) { val = this.SpecifiedZ.Value; }
                return val;
            }
            set
            {
                if (this.SpecifiedZ == null) { this.SpecifiedZ = new SpecifiedZ(); }
                this.SpecifiedZ.Value = value;
            }
        }
    }
}
