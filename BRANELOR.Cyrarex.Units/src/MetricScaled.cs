namespace BRANELOR.Cyrarex.Units
{
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/Units")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.branelor.com/2009/schemas/Units", IsNullable=false)]
    public class MetricScaled: UnitBase {
        
        private string nameField;
        
        private string suffixField;
        
        private string aliasesField;

        private double toBaseField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Suffix {
            get {
                return this.suffixField;
            }
            set {
                this.suffixField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Aliases {
            get {
                return this.aliasesField;
            }
            set {
                this.aliasesField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double ToBase {
            get {
                return this.toBaseField;
            }
            set {
                this.toBaseField = value;
            }
        }

        public override string GetName() {
            return Name;
        }

        public override string GetDefaultSuffix() {
            return Suffix;
        }

        public override string GetSuffixAliases() {
            return Aliases;
        }

        public override UnitSystem GetUnitSystem() {
            return UnitSystem.Metric;
        }

        public override double GetScaleToBase() {
            return ToBase;
        }
    }
}
