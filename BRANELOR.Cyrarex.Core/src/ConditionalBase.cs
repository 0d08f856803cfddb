using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/Menus", AnonymousType = true), XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/Menus", IsNullable = false)]
	public class Choice
	{
		private string menuTextField;
		
		private string keywordTextField;
		
		private string idField;

		[XmlAttribute()]
		public string Id
		{
			get
			{
				return this.idField;
			}
			set
			{
				this.idField = value;
			}
		}

		[XmlAttribute()]
		public string MenuText
		{
			get
			{
				return this.menuTextField;
			}
			set
			{
				this.menuTextField = value;
			}
		}

		[XmlAttribute()]
		public string KeywordText
		{
			get
			{
				return this.keywordTextField;
			}
			set
			{
				this.keywordTextField = value;
			}
		}
	}

	public abstract class ConditionalBase
	{
		internal abstract bool Validate(int lineNumber, string mywarningstringheader, Dictionary<byte, MenuDefinition> MenuDefinitions, Dictionary<byte, KeywordSyntax> KeywordSyntaxList, MappingDirection direction, List<string> MenuErrorsList);
		internal abstract bool Evaluate(MenuStorageHelperBase EvaluateParams);
    }
}
