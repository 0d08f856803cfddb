using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/Menus", IsNullable = false)]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/Menus", AnonymousType = true)]
	public class MenuDefinitionNames
	{
		private string[] nameField;

		[XmlElement("Name")]
		public string[] Name
		{
			get { return nameField; }
			set { nameField = value; }
		}
	}
}
