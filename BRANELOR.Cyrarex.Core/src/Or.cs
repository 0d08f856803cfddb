using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType = true)]
	[XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	public class Or : SyntaxConstraintItemBase
	{

		private object itemField;

		private object item1Field;

		public Or()
		{
		}

		/// <remarks/>
		[XmlElement(Type = typeof(Or), ElementName = "Or", Order = 0)]
		[XmlElement(Type = typeof(And), ElementName = "And", Order = 0)]
		[XmlElement(Type = typeof(Not), ElementName = "Not", Order = 0)]
		[XmlElement(Type = typeof(Check), ElementName = "Check", Order = 0)]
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

		/// <remarks/>
		[XmlElement(Type = typeof(Check), ElementName = "Check", Order = 1)]
		[XmlElement(Type = typeof(Not), ElementName = "Not", Order = 1)]
		[XmlElement(Type = typeof(Or), ElementName = "Or", Order = 1)]
		[XmlElement(Type = typeof(And), ElementName = "And", Order = 1)]
		public object Item1
		{
			get
			{
				return this.item1Field;
			}
			set
			{
				this.item1Field = value;
			}
		}

		public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
		{
			bool b0 = false;
			bool b1 = false;

			if (Item is SyntaxConstraintItemBase)
			{
				b0 = ((SyntaxConstraintItemBase)Item).Validate(KeywordFile, KeywordFileSection, KeywordStorageBase);
			}
			if (Item1 is SyntaxConstraintItemBase)
			{
				b1 = ((SyntaxConstraintItemBase)Item1).Validate(KeywordFile, KeywordFileSection, KeywordStorageBase);
			}

			return b0 || b1;
		}
	}
}
