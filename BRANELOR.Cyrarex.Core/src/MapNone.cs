using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType = true)]
	[XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
	public class MapNone : MapItemBase
	{
		private object itemField;

		internal override bool Validate(int GenerationRuleNumber, string GenerationRuleName, Dictionary<byte, MenuDefinition> UsedMenus, Dictionary<byte, KeywordSyntax> UsedKeywords, List<string> Messages)
		{
			if (Item == null)
				return true;

			var valid = true;

			if (Item is KeywordItem)
				valid &= ((KeywordItem)Item).Validate(GenerationRuleNumber, GenerationRuleName, UsedKeywords, Messages);
			else if (Item is MenuItem)
				valid &= ((MenuItem)Item).Validate(GenerationRuleNumber, GenerationRuleName, UsedMenus, Messages);

			return valid;
		}

		protected override bool MakesReferenceTo(MenuItem ThisMenuItem)
		{
			var thisItem = Item as MenuItem;
			return (thisItem != null && thisItem.Equals(ThisMenuItem));
		}

		protected override bool MakesReferenceTo(KeywordItem ThisKeywordItem)
		{
			var thisItem = Item as KeywordItem;
			return (thisItem != null && thisItem.Equals(ThisKeywordItem));
		}

		[XmlElement("MenuItem", typeof(MenuItem))]
		[XmlElement("KeywordItem", typeof(KeywordItem))]
		public object Item
		{
			get { return itemField; }
			set { itemField = value; }
		}
	}
}
