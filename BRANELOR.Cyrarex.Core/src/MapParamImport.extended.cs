using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType = true)]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	public class MapParamImport
	{
		private object itemField;

		[XmlElement("MapConditionOr", typeof(MapConditionOr))]
		[XmlElement("MapConditionAnd", typeof(MapConditionAnd))]
		[XmlElement("MapConditionWhen", typeof(MapConditionWhen))]
		public object Item
		{
			get { return itemField; }
			set { itemField = value; }
		}
	}
}
