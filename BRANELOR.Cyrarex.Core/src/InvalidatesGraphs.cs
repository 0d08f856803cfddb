using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [Serializable]
    [XmlType(Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType = true)]
    [XmlRoot(Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable=false)]
    public class InvalidatesGraphs
    {
        /// <remarks/>
        public InvalidatesGraphs()
        {
        }
    }
}
