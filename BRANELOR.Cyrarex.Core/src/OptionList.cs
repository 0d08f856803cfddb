using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	/// <remarks/>
	[Serializable]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/Menus", AnonymousType = true)]
	[XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/Menus", IsNullable = false)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	public class OptionList
	{
		private OptionItem[] optionItemField;

		public OptionList()
		{
		}

		/// <remarks/>
		[XmlElement("OptionItem")]
		public OptionItem[] OptionItem
		{
			get
			{
				return this.optionItemField;
			}
			set
			{
				this.optionItemField = value;
			}
		}
	}
}
