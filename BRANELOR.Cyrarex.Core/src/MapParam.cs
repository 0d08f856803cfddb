using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType = true)]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
	public class MapParam
	{
		private MapParamGeneration generationField;
		private MapParamImport importField;
		private string nameField;

		internal bool Validate(int GenerationRuleNumber, string GenerationRuleName,
			Dictionary<byte, MenuDefinition> UsedMenus, Dictionary<byte, KeywordSyntax> UsedKeywords, List<string> Messages)
		{
			var IsValid = true;

			if (Generation != null && Generation.Item != null)
			{
				if (Generation.Item is ConditionalBase)
				{
					ConditionalBase cond = Generation.Item as ConditionalBase;
					IsValid &= cond.Validate(GenerationRuleNumber, GenerationRuleName, UsedMenus, UsedKeywords, MappingDirection.Generation, Messages);
				}
			}

			if (Import != null && Import.Item != null)
			{
				if (Import.Item is ConditionalBase)
				{
					ConditionalBase cond = Import.Item as ConditionalBase;
					IsValid &= cond.Validate(GenerationRuleNumber, GenerationRuleName, UsedMenus, UsedKeywords, MappingDirection.Import, Messages);
				}
			}
			return IsValid;
		}

		internal bool Evaluate(MenuStorageHelperBase MapContext)
		{
			var retVal = true;

			if (MapContext.GetMappingDirection() == MappingDirection.Generation && Generation != null && Generation.Item != null)
			{
				MenuStorageHelper gc = MapContext as MenuStorageHelper;
				ConditionalBase condition = Generation.Item as ConditionalBase;

				if (gc != null && condition != null)
				{
					retVal = condition.Evaluate(gc) & retVal;
				}
			}
			else if (MapContext.GetMappingDirection() == MappingDirection.Import && Import != null && Import.Item != null)
			{
				ImportMapper ic = MapContext as ImportMapper;
				ConditionalBase condition = Import.Item as ConditionalBase;

				if (ic != null && condition != null)
				{
					retVal = condition.Evaluate(ic) & retVal;
				}
			}

			return retVal;
		}

		public MapParamGeneration Generation
		{
			get { return generationField; }
			set { generationField = value; }
		}

		public MapParamImport Import
		{
			get { return importField; }
			set { importField = value; }
		}

		[XmlAttribute]
		public string Name
		{
			get { return nameField; }
			set { nameField = value; }
		}
	}
}
