using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/Menus", AnonymousType = true)]
	[XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/Menus", IsNullable = false)]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	public class MenuDefinitions
	{
		private MenuDefinition[] menuDefinitionField;

		[XmlElement("MenuDefinition")]
		public MenuDefinition[] MenuDefinition
		{
			get { return menuDefinitionField; }
			set { menuDefinitionField = value; }
		}
	}
}
