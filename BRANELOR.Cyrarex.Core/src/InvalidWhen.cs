using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace BRANELOR.Cyrarex.Core
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [Serializable]
    [XmlType(Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType = true)]
    [XmlRoot(Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable=false)]
    public class InvalidWhen : SyntaxConstraintItemBase
    {
        private object itemField;
        
        private string errorMessageField;
        
        private InvalidWhenLevel levelField;

        /// <remarks/>
        public InvalidWhen()
        {
            this.levelField = InvalidWhenLevel.Error;
        }

        /// <remarks/>
        [XmlElement("Not", typeof(Not))]
        [XmlElement("Or", typeof(Or))]
        [XmlElement("Check", typeof(Check))]
        [XmlElement("And", typeof(And))]
        public object Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        [XmlAttribute]
        public string ErrorMessage
        {
            get
            {
                return this.errorMessageField;
            }
            set
            {
                this.errorMessageField = value;
            }
        }
        
        /// <remarks/>
        [XmlAttribute]
        [DefaultValueAttribute(InvalidWhenLevel.Error)]
        public InvalidWhenLevel Level
        {
            get
            {
                return this.levelField;
            }
            set
            {
                this.levelField = value;
            }
        }

        /// <remarks/>
        public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
        {
            if (this.Item == null || !(this.Item is SyntaxConstraintItemBase))
            {
                return false;
            }
            else
            {
                return ((SyntaxConstraintItemBase)this.Item).Validate(KeywordFile, KeywordFileSection, KeywordStorageBase);
            }
        }
    }
}
