namespace BRANELOR.Cyrarex.Units
{
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/Units")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.branelor.com/2009/schemas/Units", IsNullable=false)]
    public class SingleSystem {
        public Common Common {
            get {
                return this.commonField;
            }
            set {
                this.commonField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("CommonScaled")]
        public CommonScaled[] CommonScaled {
            get {
                return this.commonScaledField;
            }
            set {
                this.commonScaledField = value;
            }
        }
        
        private Common commonField;

        private CommonScaled[] commonScaledField;
    }
}
