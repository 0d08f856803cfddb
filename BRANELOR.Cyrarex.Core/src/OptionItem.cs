using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	/// <remarks/>
	[Serializable]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/Menus", AnonymousType = true)]
	[XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/Menus", IsNullable = false)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	public class OptionItem
	{
		private string userField;

		private string keywordField;

		public OptionItem()
		{
		}

		/// <remarks/>
		[XmlAttribute]
		public string User
		{
			get
			{
				return this.userField;
			}
			set
			{
				this.userField = value;
			}
		}

		/// <remarks/>
		[XmlAttribute]
		public string Keyword
		{
			get
			{
				return this.keywordField;
			}
			set
			{
				this.keywordField = value;
			}
		}
	}
}
