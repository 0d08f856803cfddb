using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType = true)]
	public class MapParamGeneration
	{
		private object itemField;

		[XmlElement("MapConditionOr", typeof(MapConditionOr))]
		[XmlElement("MapConditionWhen", typeof(MapConditionWhen))]
		[XmlElement("MapConditionAnd", typeof(MapConditionAnd))]
		public object Item
		{
			get { return itemField; }
			set { itemField = value; }
		}
	}
}
