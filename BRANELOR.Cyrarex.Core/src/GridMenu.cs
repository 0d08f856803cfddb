using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
    public class GridMenu {
        private byte menuIdField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MenuId {
            get {
                return this.menuIdField;
            }
            set {
                this.menuIdField = value;
            }
        }
    }
}
