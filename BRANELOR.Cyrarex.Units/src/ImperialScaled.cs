namespace BRANELOR.Cyrarex.Units
{
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/Units")]
    [XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/Units", IsNullable = false)]
    public class ImperialScaled : UnitBase
    {

        private string nameField;

        private string suffixField;

        private string aliasesField;

        private double toBaseField;

        public ImperialScaled()
        {
        }

        [XmlAttributeAttribute()]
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

        [XmlAttributeAttribute()]
        public string Suffix
        {
            get
            {
                return this.suffixField;
            }
            set
            {
                this.suffixField = value;
            }
        }

        [XmlAttributeAttribute()]
        public string Aliases
        {
            get
            {
                return this.aliasesField;
            }
            set
            {
                this.aliasesField = value;
            }
        }

        [XmlAttributeAttribute()]
        public double ToBase
        {
            get
            {
                return this.toBaseField;
            }
            set
            {
                this.toBaseField = value;
            }
        }


        public override string GetName()
        {
            return Name;
        }

        public override string GetDefaultSuffix()
        {
            return Suffix;
        }

        public override string GetSuffixAliases()
        {
            return Aliases;
        }

        public override UnitSystem GetUnitSystem()
        {
            return UnitSystem.Imperial;
        }

        public override double GetScaleToBase()
        {
            return ToBase;
        }
    }
}
