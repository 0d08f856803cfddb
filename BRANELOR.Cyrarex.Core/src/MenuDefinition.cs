using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
    [Serializable]
    [XmlType(Namespace = "http://www.branelor.com/2009/schemas/Menus", AnonymousType = true)]
    [XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/Menus", IsNullable = false)]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [DebuggerDisplay("MenuDefinition: {Name} ({Title})")]
    public class MenuDefinition
    {
        private SlotDefinition[] slotDefinitionField;
        private string nameField;
        private string titleField;
        private MenuDefinitionType typeField;

        internal static string[] GridSlotNames =
        {
            Resources.MenuDefinition_GridSlotNames_Col,
            Resources.MenuDefinition_GridSlotNames_Row,
            Resources.MenuDefinition_GridSlotNames_Value,
            Resources.MenuDefinition_GridSlotNames_X,
            Resources.MenuDefinition_GridSlotNames_Y
        };

        public KeywordSyntax KeywordForHelp { get; set; }

        public SlotDefinition FindSlotByName(String SlotName)
        {
            return SlotDefinition.FirstOrDefault(e => e.Name == SlotName);
        }

        public Int32 FindSlotNumber(String SlotName)
        {
            return Array.IndexOf(SlotDefinition, FindSlotByName(SlotName));
        }

        internal Int32 FindSlotNumberByTitle(String SlotTitle)
        {
            var retVal = -1;
            foreach (var sd in SlotDefinition)
            {
                retVal++;
                if (sd.Title == SlotTitle)
                {
                    return retVal;
                }
            }
            return -1;
        }

        public Int32 SlotCount
        {
            get { return SlotDefinition.Length; }
        }

        internal String GetValueForCell(String SlotName, String KeywordValue)
        {
            SlotDefinition sd = FindSlotByName(SlotName);
            if (sd == null)
            {
                return KeywordValue;
            }
            return sd.GetCellValue(KeywordValue);
        }

        internal Boolean Validate(List<string> Messages)
        {
            bool IsValid = true;

            if (MenuDefinitionType.Grid == Type)
            {
                if ((SlotCount != 3) && (SlotCount != 5))
                {
                    Messages.Add(String.Format(Resources.MenuDefinition_Validate_Error_Resource_01, Name));
                    IsValid = false;
                }

                for (int slot = 0; slot < SlotCount; slot++)
                {
                    if (!SlotDefinition[slot].Name.Equals(GridSlotNames[slot], StringComparison.Ordinal))
                    {
                        Messages.Add(String.Format(Resources.MenuDefinition_Validate_Error_Resource_02, Name, slot, GridSlotNames[slot]));
                        IsValid = false;
                    }
                }
            }
            else
            {
                foreach (SlotDefinition sd in SlotDefinition)
                {
                    if (sd.OptionList != null)
                    {
                        var upperCase = sd.OptionList.FirstOrDefault(e => e.Keyword != e.Keyword.ToUpper());
                        if (upperCase != null)
                        {
                            Messages.Add(String.Format(Resources.MenuDefinition_Validate_Error_Resource_03, Name, sd.Name));
                            IsValid = false;
                        }
                    }

                    if (sd.HasDefault)
                    {
                        if (sd.OptionList != null)
                        {
                            var defaultForOption = sd.OptionList.FirstOrDefault(e => e.Keyword == sd.Default);
                            if (defaultForOption == null)
                            {
                                Messages.Add(String.Format(Resources.MenuDefinition_Validate_Error_Resource_04, Name, sd.Name));
                                IsValid = false;
                            }
                        }
                        else
                        {
                            if (SlotDefinitionOptional.Optional == sd.Optional)
                            {
                                if (String.IsNullOrWhiteSpace(sd.Default))
                                {
                                    Messages.Add(String.Format(Resources.MenuDefinition_Validate_Error_Resource_05, Name, sd.Name));
                                    IsValid = false;
                                }
                            }
                            else
                            {
                                Messages.Add(String.Format(Resources.MenuDefinition_Validate_Error_Resource_06, Name, sd.Name));
                                IsValid = false;
                            }
                        }
                    }
                    else
                    {
                        if (sd.OptionList != null)
                        {
                            Messages.Add(String.Format(Resources.MenuDefinition_Validate_Resource_01, Name, sd.Name));
                            IsValid = false;
                        }
                    }
                }
            }
            return IsValid;
        }

        public string GetHelpFilePath()
        {
            if (KeywordForHelp != null)
            {
                return KeywordForHelp.GetHelpFilePath(Name);

            }
            return string.Empty;
        }

        internal void AutoDefaultOptionSlots()
        {
            foreach (SlotDefinition sd in SlotDefinition)
            {
                sd.AutoDefaultOptionSlots();
            }
        }

        [XmlElement("SlotDefinition")]
        public SlotDefinition[] SlotDefinition
        {
            get { return slotDefinitionField; }
            set { slotDefinitionField = value; }
        }

        [XmlAttribute]
        public string Name
        {
            get { return nameField; }
            set { nameField = value; }
        }

        [XmlAttribute]
        public string Title
        {
            get { return titleField; }
            set { titleField = value; }
        }

        [XmlAttribute]
        public MenuDefinitionType Type
        {
            get { return typeField; }
            set { typeField = value; }
        }
    }
}
