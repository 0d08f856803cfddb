using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType = true)]
	public class MapNamedTable : MapItemBase
	{
		private MenuItem[] menuItemField;
		private string defaultKeyField;

		internal override bool Validate(int GenerationRuleNumber, string GenerationRuleName,
			Dictionary<byte, MenuDefinition> UsedMenus, Dictionary<Byte, KeywordSyntax> UsedKeywords, List<string> Messages)
		{
            if (MenuItem == null) 
				return true;

			bool IsValid = true;

			if (MenuItem.GetLength(0) != 2)
			{
                string message = string.Format(Resources.MapMatrix_Validate_Resource_05, GenerationRuleNumber, GenerationRuleName);
				Messages.Add(message);
				IsValid = false;
			}

			foreach (MenuItem menuitem in MenuItem)
			{
				IsValid &= menuitem.Validate(GenerationRuleNumber, GenerationRuleName, UsedMenus, Messages);
			}

			return IsValid;
		}

		protected override bool MakesReferenceTo(MenuItem ThisMenuItem)
		{
			if (MenuItem == null) return false;

			foreach (MenuItem thisItem in MenuItem)
			{
				if (thisItem.Equals(ThisMenuItem))
				{
					return true;
				}
			}
			return false;
		}

		internal override void DiscoverLookupTables(ref List<MapNamedTable> _menuLookupTables)
		{
			if (_menuLookupTables == null)
			{
				_menuLookupTables = new List<MapNamedTable>();
			}
			_menuLookupTables.Add(this);
		}

		internal MenuItem GetReferingMenuItem()
		{
			if (MenuItem == null || MenuItem.GetLength(0) < 2) return null;
			return MenuItem[0];
		}

		internal MenuItem GetTableMenuItem()
		{
			if (MenuItem == null || MenuItem.GetLength(0) < 2) return null;
			return MenuItem[1];
		}

		[XmlElement("MenuItem")]
		public MenuItem[] MenuItem
		{
			get { return menuItemField; }
			set { menuItemField = value; }
		}

		[XmlAttribute]
		public string DefaultKey
		{
			get { return defaultKeyField; }
			set { defaultKeyField = value; }
		}
	}
}
