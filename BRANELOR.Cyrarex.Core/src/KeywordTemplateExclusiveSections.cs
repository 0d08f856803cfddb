using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/KeywordTemplateInfo")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.branelor.com/2009/schemas/KeywordTemplateInfo", IsNullable=false)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	public class KeywordTemplateExclusiveSections {
		
		private ExclusiveSection[] exclusiveSectionField;
		
		[System.Xml.Serialization.XmlElementAttribute("ExclusiveSection")]
		public ExclusiveSection[] ExclusiveSection {
			get {
				return this.exclusiveSectionField;
			}
			set {
				this.exclusiveSectionField = value;
			}
		}
	}

}
