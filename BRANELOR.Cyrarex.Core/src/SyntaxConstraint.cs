using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable=false)]
    public partial class SyntaxConstraint {
        
        private InvalidWhen[] invalidWhenField;
        public SyntaxConstraint() {
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("InvalidWhen")]
        public InvalidWhen[] InvalidWhen {
            get {
                return this.invalidWhenField;
            }
            set {
                this.invalidWhenField = value;
            }
        }
    }
}
