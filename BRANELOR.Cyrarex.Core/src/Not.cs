using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType = true)]
	[XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	public class Not : SyntaxConstraintItemBase
	{
		private object itemField;

		public Not()
		{
		}

		/// <remarks/>
		[XmlElement(Type = typeof(Check), ElementName = "Check")]
		[XmlElement(Type = typeof(And), ElementName = "And")]
		[XmlElement(Type = typeof(Or), ElementName = "Or")]
		public object Item
		{
			get
			{
				return this.itemField;
			}
			set
			{
				this.itemField = value;
			}
		}

		public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
		{
			bool b = true;

			if (Item is SyntaxConstraintItemBase)
			{
				b = ((SyntaxConstraintItemBase)Item).Validate(KeywordFile, KeywordFileSection, KeywordStorageBase);
			}

			return !b;
		}
	}
}
