using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType = true)]
	[XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
	public class MapMatrix : MapItemBase
	{
		private GridMenu gridMenuField;
		private KeywordItem[] keywordItemField;

		internal override bool Validate(int GenerationRuleNumber, string GenerationRuleName,
			Dictionary<byte, MenuDefinition> UsedMenus, Dictionary<Byte, KeywordSyntax> UsedKeywords, List<string> Messages)
		{
			//  If any result components are nil, return an error; may be due to an error causing Deserialization to fail
            if (KeywordItem == null || GridMenu == null) return false;

			bool IsValid = true;

			if (!UsedMenus.ContainsKey(GridMenu.MenuId))
			{
                string message = string.Format(Resources.MapMatrix_Validate_Resource_01, GenerationRuleNumber, GenerationRuleName, GridMenu.MenuId);
				Messages.Add(message);
				return false;
			}

			int numberOfMatrixParameters = (KeywordItem.GetLength(0));
			int numberOfMenuSlots = UsedMenus[GridMenu.MenuId].SlotCount;

			if (numberOfMatrixParameters != 3)
			{
                string message = string.Format(Resources.MapMatrix_Validate_Resource_02, GenerationRuleNumber, GenerationRuleName);
				Messages.Add(message);
				IsValid = false;
			}

			if (numberOfMenuSlots != 3)
			{
                string message = string.Format(Resources.MapMatrix_Validate_Resource_03, GenerationRuleNumber, GenerationRuleName);
				Messages.Add(message);
				IsValid = false;
			}

			int commonKeyword = KeywordItem[0].KeywordId;
			foreach (KeywordItem key in KeywordItem)
			{
				IsValid &= key.Validate(GenerationRuleNumber, GenerationRuleName, UsedKeywords, Messages);
				if (commonKeyword != key.KeywordId)
				{
                    string message = string.Format(Resources.MapMatrix_Validate_Resource_04, GenerationRuleNumber, GenerationRuleName);
					Messages.Add(message);
					IsValid = false;
				}
			}

			return IsValid;
		}

		protected override bool MakesReferenceTo(MenuItem ThisMenuItem)
		{
			return MapsMenu(ThisMenuItem.MenuId);
		}

		protected override bool MakesReferenceTo(KeywordItem ThisKeywordItem)
		{
			if (KeywordItem == null) return false;
			foreach (KeywordItem keyword in KeywordItem)
			{
				if (keyword.Equals(ThisKeywordItem))
				{
					return true;
				}
			}
			return false;
		}

		internal override bool MapsMenuItem(MenuItem ThisMenuItem)
		{
			return MakesReferenceTo(ThisMenuItem);
		}

		internal override bool MapsKeywordItem(KeywordItem ThisKeywordItem)
		{
			return MakesReferenceTo(ThisKeywordItem);
		}

		internal override bool MapsMenu(Byte MenuId)
		{
			if (GridMenu == null) return false;
			return GridMenu.MenuId == MenuId;
		}

		internal override bool MapsKeyword(Byte KeywordId)
		{
			if (KeywordItem == null) return false;
			foreach (KeywordItem keyword in KeywordItem)
			{
				if (keyword.KeywordId == KeywordId)
				{
					return true;
				}
			}
			return false;
		}

		internal override void RunGenerate(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword,
			Byte KeywordId, ref bool AddedSomething)
		{
			if (KeywordItem == null || KeywordItem[0].KeywordId != KeywordId || KeywordItem.Length != 3)
				return;

			KeywordItem ColKeywordItem = KeywordItem[0];
			KeywordItem RowKeywordItem = KeywordItem[1];
			KeywordItem ValKeywordItem = KeywordItem[2];

			MenuItem ColMenuItem = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[0]);
			MenuItem RowMenuItem = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[1]);
			MenuItem ValMenuItem = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[2]);


			List<KeywordSyntaxBase> syntaxList = new List<KeywordSyntaxBase>();
			Boolean IsColVecVert = LineStorage.GetSyntax().FindSyntaxEntry(ColKeywordItem.Item, syntaxList);
			LineStorage.Content.Clear();
			if (IsColVecVert)
			{
				AddedSomething = GenerateColLine(GenContext, LineStorage, ColKeywordItem, ColMenuItem, RowMenuItem, ValMenuItem);
			}
			else
			{
				AddedSomething = GenerateRowValLine(GenContext, LineStorage, ColKeywordItem, RowKeywordItem, ValKeywordItem, ColMenuItem, RowMenuItem, ValMenuItem);
			}
		}

		private bool GenerateRowValLine(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordItem ColKeywordItem,
			KeywordItem RowKeywordItem, KeywordItem ValKeywordItem, MenuItem ColMenuItem, MenuItem RowMenuItem, MenuItem ValMenuItem)
		{
			if (!GenContext.HasAppendedMatrix(ColKeywordItem)) return false;

			string[] keywordFullRowVec;
			GenContext.GenerateRowForKeyword(ColKeywordItem, out keywordFullRowVec);

			if (keywordFullRowVec.Length != 0)
			{
				string[] keywordRow = keywordFullRowVec.Reverse().SkipWhile(e => e == null || e.Length == 0).Reverse().ToArray();
				if (keywordRow.Length > 0)
				{
					LineStorage.SetEntryValue(RowKeywordItem.Item, keywordRow[0]);
				}

				for (int row = 1; row < keywordFullRowVec.Length; row++)
				{
					if (row < keywordRow.Length)
					{
						LineStorage.SetEntryValue(ValKeywordItem.Item, keywordRow[row]);
					}
					GenContext.GetGivenName(ColMenuItem);
					GenContext.GetGivenName(RowMenuItem);
					GenContext.GetGivenName(ValMenuItem);
				}
			}
			return true;
		}

		private bool GenerateColLine(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordItem ColKeywordtem,
			MenuItem ColMenuItem, MenuItem RowMenuItem, MenuItem ValMenuItem)
		{
			double TestUsingOperation;
			List<string> ColQualifierList = GenContext.GetMenu(ColMenuItem);
			List<string> ColValueList = GenContext.GetQualifiedValues(ColMenuItem);
			List<double> ColQualDdl = new List<double>(ColQualifierList.Where(e => BRANELORDoubleParser.TryParse(e, out TestUsingOperation))
				.OrderBy(e => BRANELORDoubleParser.Parse(e)).Select(e => BRANELORDoubleParser.Parse(e)).Distinct().ToList());

			List<string> RowQualifierList = new List<string>(ColValueList.Distinct());
			List<string> RowValueList = GenContext.GetMenu(RowMenuItem);
			List<string> RowQuDtmpalifierList = GenContext.GetQualifiedValues(RowMenuItem);
			List<double> RowQualDdl = new List<double>(RowValueList.Where(e => BRANELORDoubleParser.TryParse(e, out TestUsingOperation))
				.OrderBy(e => BRANELORDoubleParser.Parse(e)).Select(e => BRANELORDoubleParser.Parse(e)).Distinct().ToList());

			List<string> RowValList = new List<string>(RowQuDtmpalifierList.Distinct());
			List<string> ValMenuList = GenContext.GetMenu(ValMenuItem);
			List<string> ValQualifierList = GenContext.GetQualifiedValues(ValMenuItem);

			int MaxRow = RowQualDdl.Count;
			int MaxCol = ColQualDdl.Count;
			int MaxVal = ValMenuList.Count();

			double[,] DoubleMatrix = new double[MaxRow, MaxCol + 1];
			string[,] StringMatrix = new string[MaxRow, MaxCol + 1];

			for (int row = 0; row < MaxRow; row++)
			{
				for (int col = 0; col <= MaxCol; col++)
				{
					if (col == 0)
					{
						DoubleMatrix[row, col] = RowQualDdl[row];
						StringMatrix[row, col] = row < RowValList.Count ? RowValList[row] : String.Empty;
					}
					else
					{
						DoubleMatrix[row, col] = 0;
						StringMatrix[row, col] = String.Empty;
					}
				}
			}

			for (int valIdx = 0; valIdx < MaxVal; valIdx++)
			{
				double ThisCol, ThisRow;
				if (BRANELORDoubleParser.TryParse(ColQualifierList[valIdx], out ThisCol) && BRANELORDoubleParser.TryParse(RowValueList[valIdx], out ThisRow))
				{
					int IdxRow = RowQualDdl.FindIndex(e => DoubleComparer.AlmostEquals(e, ThisRow));
					int IdxCol = ColQualDdl.FindIndex(e => DoubleComparer.AlmostEquals(e, ThisCol));

					double DoubleValue;
					Boolean DoubleValueValid = BRANELORDoubleParser.TryParse(ValMenuList[valIdx], out DoubleValue);
					if (DoubleValueValid)
					{
						DoubleMatrix[IdxRow, IdxCol + 1] = DoubleValue;
					}
					else
					{
						DoubleMatrix[IdxRow, IdxCol + 1] = DoubleValue;
					}
					StringMatrix[IdxRow, IdxCol + 1] = ValQualifierList[valIdx];
				}
			}

			GenContext.AppendMatrix(ColKeywordtem, DoubleMatrix, StringMatrix);

			int RowCount = Math.Min(ColQualDdl.Count, RowQualifierList.Count);
			for (int row = 0; row < RowCount; row++)
				LineStorage.SetEntryValue(ColKeywordtem.Item, RowQualifierList[row]);

			return true;
		}

		internal override void RunImport(ImportMapper ImpContext, GuiFileSectionStorage GuiFileSection)
		{
			if (KeywordItem == null || KeywordItem.Length != 3) return;

			Boolean UpdatedColumn = false;

			KeywordItem ColKeywordtem = KeywordItem[0];
			KeywordItem RowKeywordItem = KeywordItem[1];
			KeywordItem ValKeywordItem = KeywordItem[2];

			ImpContext.GetMenuStorage(GuiFileSection, GridMenu.MenuId);
			MenuItem ColMenuItem = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[0]);
			MenuItem RowMenuItem = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[1]);
			MenuItem ValMenuItem = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[2]);

			string ColVal;
			while (String.Empty != (ColVal = ImpContext.GetImportValue(ColKeywordtem, ref UpdatedColumn)))
			{
				ImpContext.SetValueForKeywordAt(ColKeywordtem, ColVal);
			}

			var RowVal = ImpContext.GetImportValue(RowKeywordItem, ref UpdatedColumn);
			if (String.Empty != RowVal)
			{
				string MatrixValue;
				for (int row = 0; row < ImpContext.GetMenuCountForKeywordAt(ColKeywordtem); row++)
				{
					MatrixValue = ImpContext.GetImportValue(ValKeywordItem, ref UpdatedColumn);
					ColVal = ImpContext.GetMenuItemForKeywordAt(ColKeywordtem, row);
					ImpContext.AddMenuPropagatedValue(ColMenuItem, ColVal, UpdatedColumn);
					ImpContext.AddMenuPropagatedValue(RowMenuItem, RowVal, UpdatedColumn);
					ImpContext.AddMenuPropagatedValue(ValMenuItem, MatrixValue, UpdatedColumn);
					ImpContext.PropagateMigratedItems(GuiFileSection);
				}
			}
		}

		public GridMenu GridMenu
		{
			get { return gridMenuField; }
			set { gridMenuField = value; }
		}

		[XmlElement("KeywordItem")]
		public KeywordItem[] KeywordItem
		{
			get { return keywordItemField; }
			set { keywordItemField = value; }
		}
	}
}
