namespace BRANELOR.Cyrarex.Units
{
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/Units")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.branelor.com/2009/schemas/Units", IsNullable=false)]
    public class DualSystem {
        
        private Metric metricField;
        
        private Imperial imperialField;
        
        private MetricScaled[] metricScaledField;
        
        private ImperialScaled[] imperialScaledField;
        
        private double metricToImperialField;
        
        public DualSystem() {
        }
        
        public Metric Metric {
            get {
                return this.metricField;
            }
            set {
                this.metricField = value;
            }
        }
        
        public Imperial Imperial {
            get {
                return this.imperialField;
            }
            set {
                this.imperialField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MetricScaled")]
        public MetricScaled[] MetricScaled {
            get {
                return this.metricScaledField;
            }
            set {
                this.metricScaledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ImperialScaled")]
        public ImperialScaled[] ImperialScaled {
            get {
                return this.imperialScaledField;
            }
            set {
                this.imperialScaledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double MetricToImperial {
            get {
                return this.metricToImperialField;
            }
            set {
                this.metricToImperialField = value;
            }
        }
    }
}
