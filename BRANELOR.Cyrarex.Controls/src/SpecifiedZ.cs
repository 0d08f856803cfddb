using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Controls
{
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType = true)]
    [XmlRootAttribute(Namespace = "", IsNullable = false)]
    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    public class SpecifiedZ
    {
        private double valueField;

        public SpecifiedZ()
        {
        }

        [XmlAttributeAttribute()]
        public double Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
