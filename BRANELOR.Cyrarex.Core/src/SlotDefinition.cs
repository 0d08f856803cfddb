using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Units;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable, XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/Menus" , IsNullable = false)]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/Menus", AnonymousType = true)]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[DebuggerDisplay("SlotDefinition: {Name} ({Description}) - {Optional}")]
	public class SlotDefinition
	{
		private OptionItem[] optionListField;

		private string nameField;

		private string titleField;

		private string defaultField;

		private bool readOnlyField;

		private bool readOnlyFieldSpecified;

		private SlotDefinitionOptional optionalField;

		private SlotDefinitionValidateAs validateAsField;

		public SlotDefinition()
		{
			this.optionalField = SlotDefinitionOptional.Required;
			this.validateAsField = SlotDefinitionValidateAs.SingleValue;
		}

		#region Behavior

		[XmlIgnore]
		public Boolean OldOptional { get; private set; }

		[XmlIgnore]
		public ConstraintList Constraint { get; set; }

		[XmlIgnore]
		public bool IsConstrained
		{
			get
			{
				return this.Constraint != null;
			}
		}

		[XmlIgnore]
		public bool HasDefault
		{
			get
			{
				return Default != null;
			}
		}

		[XmlIgnore]
		public bool HasUnits
		{
			get
			{
				return DimensionSpecified;
			}
		}

		[XmlIgnore]
		public bool DimensionSpecified
		{
			get
			{
				return Dimension != KeywordEntrySyntaxDimension.None;
			}
		}

		[XmlIgnore]
		public KeywordEntrySyntaxDimension Dimension { get; set; }

		[XmlIgnore]
		public UnitsDescription Units { get; set; }

		[XmlIgnore]
		public string Description { get; set; }

		internal string GetCellValue(string KeywordValue)
		{
			if (this.OptionList != null && string.IsNullOrEmpty(KeywordValue))
			{
				return this.Default;
			}

			return KeywordValue;
		}

		internal string KeywordValueToMenuValue(string KeywordValue)
		{
			if (this.OptionList == null || this.OptionList.Count() < 1)
			{
				return KeywordValue;
			}

			if (string.IsNullOrEmpty(KeywordValue))
			{
				return KeywordValue;
			}

			foreach (OptionItem i in this.OptionList)
			{
				if (i.Keyword.Equals(KeywordValue.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					return i.User;
				}
			}

			return KeywordValue;
		}

		internal void AutoDefaultOptionSlots()
		{
			if (Default == null && OptionList != null)
			{
				Default = OptionList[0].Keyword;
			}
		}

		#endregion

		/// <remarks/>
		[XmlArrayItem("OptionItem", IsNullable = false)]
		public OptionItem[] OptionList
		{
			get
			{
				return this.optionListField;
			}
			set
			{
				this.optionListField = value;
			}
		}

		/// <remarks/>
		[XmlAttribute]
		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}

		/// <remarks/>
		[XmlAttribute]
		public string Title
		{
			get
			{
				return this.titleField;
			}
			set
			{
				this.titleField = value;
			}
		}

		/// <remarks/>
		[XmlAttribute]
		public string Default
		{
			get
			{
				return this.defaultField;
			}
			set
			{
				this.defaultField = value;
			}
		}

		/// <remarks/>
		[XmlAttribute]
		public bool ReadOnly
		{
			get
			{
				return this.readOnlyField;
			}
			set
			{
				this.readOnlyField = value;
			}
		}

		/// <remarks/>
		[XmlIgnore]
		public bool ReadOnlySpecified
		{
			get
			{
				return this.readOnlyFieldSpecified;
			}
			set
			{
				this.readOnlyFieldSpecified = value;
			}
		}

		/// <remarks/>
		[XmlAttribute]
		[DefaultValue(SlotDefinitionOptional.Required)]
		public SlotDefinitionOptional Optional
		{
			get
			{
				return this.optionalField;
			}
			set
			{
				this.optionalField = value;
			}
		}

		/// <remarks/>
		[XmlAttribute]
		[DefaultValue(SlotDefinitionValidateAs.SingleValue)]
		public SlotDefinitionValidateAs ValidateAs
		{
			get
			{
				return this.validateAsField;
			}
			set
			{
				this.validateAsField = value;
			}
		}
	}
}
