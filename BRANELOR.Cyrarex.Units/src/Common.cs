namespace BRANELOR.Cyrarex.Units
{
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/Units")]
    [XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/Units", IsNullable = false)]
    public class Common : UnitBase
    {

        private string nameField;

        private string suffixField;

        private string aliasesField;

        public Common()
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
            return UnitSystem.None;
        }

        public override double GetScaleToBase()
        {
            return 1.0;
        }
    }
}
