using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordTemplateInfo")]
	[XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordTemplateInfo", IsNullable = false)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	public class KeywordTemplateDirectives {
		
		private KeywordTemplateDirective[] keywordTemplateDirectiveField;
		
		[System.Xml.Serialization.XmlElementAttribute("KeywordTemplateDirective")]
		public KeywordTemplateDirective[] KeywordTemplateDirective {
			get {
				return this.keywordTemplateDirectiveField;
			}
			set {
				this.keywordTemplateDirectiveField = value;
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/KeywordTemplateInfo")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.branelor.com/2009/schemas/KeywordTemplateInfo", IsNullable=false)]
	public class KeywordTemplateDirective {
		
		private string nameField;
		
		private bool hasValueField;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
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

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool HasValue 
		{
			get 
			{
				return this.hasValueField;
			}
			set 
			{
				this.hasValueField = value;
			}
		}
	}

}
