using System.Xml.Serialization;
using System;
using System.Linq;
using BRANELOR.Cyrarex.Controls.Properties;

namespace BRANELOR.Cyrarex.Controls
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Axes {
        
        private XAxis[] xAxisField;
        
        private YAxis[] yAxisField;
        
        private ZAxis[] zAxisField;
        
        [System.Xml.Serialization.XmlElementAttribute("XAxis")]
        public XAxis[] XAxis {
            get {
                return this.xAxisField;
            }
            set {
                this.xAxisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("YAxis")]
        public YAxis[] YAxis {
            get {
                return this.yAxisField;
            }
            set {
                this.yAxisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ZAxis")]
        public ZAxis[] ZAxis {
            get {
                return this.zAxisField;
            }
            set {
                this.zAxisField = value;
            }
        }

        public Axes()
        {
        }

        public Axes(Axes other)
        {
            XAxis   = other.XAxis.Select(xa => new XAxis(xa)).ToArray();
            YAxis   = other.YAxis.Select(ya => new YAxis(ya)).ToArray();
            ZAxis   = other.ZAxis?.Select(za => new ZAxis(za)).ToArray();
        }
    }
}
