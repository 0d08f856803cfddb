using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordTemplateInfo")]
	[XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordTemplateInfo", IsNullable = false)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	public class KeywordTemplateExclusivity {
		
		private ExclusiveSection[][] keywordTemplateExclusiveSectionsField;
		
		[XmlArrayItemAttribute("ExclusiveSection", typeof(ExclusiveSection[]), IsNullable=false)]
		public ExclusiveSection[][] KeywordTemplateExclusiveSections {
			get {
				return this.keywordTemplateExclusiveSectionsField;
			}
			set {
				this.keywordTemplateExclusiveSectionsField = value;
			}
		}
	}

}
