using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
    [Serializable]
    [XmlRoot(Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable=false)]
    [XmlType(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    public class DataSource
    {

        private string xField;

        private string yField;

        /// <remarks/>
        [XmlAttribute()]
        public string X
        {
            get
            {
                return this.xField;
            }
            set
            {
                this.xField = value;
            }
        }

        /// <remarks/>
        [XmlAttribute()]
        public string Y
        {
            get
            {
                return this.yField;
            }
            set
            {
                this.yField = value;
            }
        }
    }
}
