using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Collections.Generic;
namespace BRANELOR.Cyrarex.Core
{
	[GeneratedCode("xsd", "2.0.50727.3038"), Serializable, XmlRoot(Namespace="http://www.branelor.com/2009/schemas/Menus", IsNullable=false), XmlType(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/Menus")]
	public class FeatureCategory : FeatureBase
	{
		private FeatureItem[] featureItemField;
		private string nameField;
		[XmlElement("FeatureItem")]
		public FeatureItem[] FeatureItem
		{
			get
			{
				return this.featureItemField;
			}
			set
			{
				this.featureItemField = value;
			}
		}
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
		internal override bool MenuInFeature(string MenuName)
		{
			bool result;
			FeatureItem[] array = this.FeatureItem;
			foreach (FeatureItem featureItem in array)
			{
				result = featureItem.MenuInFeature(MenuName);
				if (result)
				{
					return result;
				}
			}
			result = false;
			return result;
		}
		internal override bool Validate(GuiFileSectionDefinition SectionDef, List<string> Messages)
		{
			bool result = true;
			FeatureItem[] array = this.FeatureItem;
			foreach (FeatureItem featureItem in array)
			{
				result &= featureItem.Validate(SectionDef, Messages);
			}
			return result;
		}
	}
	[GeneratedCode("xsd", "2.0.50727.3038"), Serializable, XmlRoot(Namespace="http://www.branelor.com/2009/schemas/Menus", IsNullable=false), XmlType(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/Menus")]
	public class FeatureDefinition : FeatureBase
	{
		private string[] menuDefinitionNamesField;
		private string nameField;
		private bool requiredField;
		[XmlArrayItem("Name", IsNullable=false)]
		public string[] MenuDefinitionNames
		{
			get
			{
				return this.menuDefinitionNamesField;
			}
			set
			{
				this.menuDefinitionNamesField = value;
			}
		}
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
		[XmlAttribute]
		[DefaultValue(false)]
		public bool Required
		{
			get
			{
				return this.requiredField;
			}
			set
			{
				this.requiredField = value;
			}
		}
		public FeatureDefinition()
		{
			this.requiredField = false;
		}
		internal override bool MenuInFeature(string MenuName)
		{
			bool result;
			string[] menuDefinitionNames = this.MenuDefinitionNames;
			foreach (string strA in menuDefinitionNames)
			{
				if (strA.Equals(MenuName))
				{
					result = true;
					return result;
				}
			}
			result = false;
			return result;
		}
		internal override bool Validate(GuiFileSectionDefinition SectionDef, List<string> Messages)
		{
			bool result = true;
			string[] menuDefinitionNames = this.MenuDefinitionNames;
			foreach (string text in menuDefinitionNames)
			{
				if (SectionDef.FindMenu(text) == null)
				{
					Messages.Add(string.Format("Menu {0} required for feature {1} not specified in Menu.xml.", text, this.Name));
					result = false;
				}
			}
			return result;
		}
	}
	[GeneratedCode("xsd", "2.0.50727.3038"), Serializable, XmlRoot(Namespace="http://www.branelor.com/2009/schemas/Menus", IsNullable=false), XmlType(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/Menus")]
	public class FeatureDefinitions
	{
		private FeatureItem[] featureItemField;
		[XmlElement("FeatureItem")]
		public FeatureItem[] FeatureItem
		{
			get
			{
				return this.featureItemField;
			}
			set
			{
				this.featureItemField = value;
			}
		}
	}
	[GeneratedCode("xsd", "2.0.50727.3038"), Serializable, XmlRoot(Namespace="http://www.branelor.com/2009/schemas/Menus", IsNullable=false), XmlType(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/Menus")]
	public class FeatureItem : FeatureBase
	{
		private object itemField;
		[XmlElement("FeatureCategory", typeof(FeatureCategory))]
		[XmlElement("FeatureDefinition", typeof(FeatureDefinition))]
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
		internal override bool MenuInFeature(string MenuName)
		{
			return ((FeatureBase)this.Item).MenuInFeature(MenuName);
		}
		internal override bool Validate(GuiFileSectionDefinition SectionDef, List<string> Messages)
		{
			return ((FeatureBase)this.Item).Validate(SectionDef, Messages);
		}
	}
}
namespace BRANELOR.Cyrarex.Core
{
	internal sealed class FileDependencyDescriptor
	{
		private readonly string _FileName;
		private readonly string _Version;
		private readonly RelationshipTypes _Required;
		private readonly bool _Enabled;
		private readonly string _compatibleType;
		private readonly List<string> _TypeSpecific = new List<string>();
		public FileDependencyDescriptor(string compatibleType, string FileName, RelationshipTypes Required, bool Enabled = false, string Version = null)
		{
			this._compatibleType = compatibleType;
			this._FileName = FileName;
			this._Required = Required;
			this._Enabled = Enabled;
			this._Version = Version;
		}
		public string GetFileName()
		{
			return this._FileName;
		}
		public string GetVersion()
		{
			return this._Version;
		}
		public RelationshipTypes GetRelationship()
		{
			return this._Required;
		}
		public bool IsEnabled()
		{
			return this._Enabled;
		}
		public string GetCompatibleType()
		{
			return this._compatibleType;
		}
		public List<string> GetTypeSpecificVersions()
		{
			return this._TypeSpecific;
		}
	}
}
