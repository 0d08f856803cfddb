using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/Constraint", AnonymousType = true), XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/Constraint", IsNullable = false)]
	public class Constraint
	{
		private bool? _isLimitingNumberOfValues = null;

		private Test[] testField;

		private string dummyToMakeXSDBehaveField;

		public Constraint()
		{
		}

		private static TestType[] NonLimitingTests = new TestType[] { TestType.Float, TestType.NotEqual,
			TestType.StringContains, TestType.StringNotContains, TestType.StringNotEqualIgnoreCase,
			TestType.Path, TestType.Folder, TestType.Regex, TestType.ParameterizedPath, TestType.ParameterizedFileName, TestType.NotReservedWord };

		[XmlIgnore]
		public bool IsLimiting
		{
			get
			{
				if (!_isLimitingNumberOfValues.HasValue)
					_isLimitingNumberOfValues = DetermineValueLimitations();
				return _isLimitingNumberOfValues.Value;
			}
		}

		[XmlIgnore]
		public ReadOnlyCollection<string> PresetValues
		{
			get;
			private set;
		}

		[XmlIgnore]
		public string LimitedToDefinitionType
		{
			get;
			private set;
		}

		[XmlIgnore]
		public bool RequiresBraces
		{
			get;
			private set;
		}

		public override int GetHashCode()
		{
			return this.Test.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			var cte = obj as Constraint;
			if (cte == null)
				return false;

			// (protect against test elements that are the same are just not in the
			// same order)

			int testCountX = cte.Test.Length,
				testCount = this.Test.Length;

			if(testCountX != testCount)
				return false;

			var testFound = new bool[testCountX]; 

			for (int i = 0; i < testCountX; i++)
				testFound[i] = false;
			
			foreach (var testte in cte.Test)
			{
				for (int i = 0; i < testCountX; i++)
				{
					if (testte.Equals(this.Test[i]))
						testFound[i] = true;
				} 
			}

			foreach (var test in testFound)
			{
				if (!test)
					return false;
			}

			return true;
		}

		public void Serialize(StreamWriter XMLStorageStream)
		{
			if (XMLStorageStream != null)
			{
				var serializer = new XmlSerializer(typeof(Constraint));
				serializer.Serialize(XMLStorageStream, this);
			}
		}

		internal bool Validate(string Section, KeywordEntryStorage Entry, StorageConstraintHelper ConstraintHelper)
		{
			if (this.Test != null)
			{
				foreach(var test in this.Test)
				{
					if (!test.Validate(Section, Entry, ConstraintHelper))
						return false;
				}
			}
			return true;
		}

		private bool DetermineValueLimitations()
		{
			var retVal = false;
			PresetValues = null;
			RequiresBraces = false;
			var testCounts = this.Test.GroupBy(e => e.Type).ToDictionary(e => e.Key, e => e.Select(k => k.Value));
			if (testCounts.Keys.Intersect(NonLimitingTests).Count() == 0)
			{
				// All tests are limiting, now we need to figure out what fixed values there are - only for integers at the moment
				retVal = true;
				var values = new Collection<string>();
				if (testCounts.ContainsKey(TestType.Integer))
				{
					int i;
					int? min = null, max = null;
					if (testCounts.ContainsKey(TestType.Greater))
					{
						var greaterValues = testCounts[TestType.Greater].Where(e => int.TryParse(e, out i)).Select(e => int.Parse(e));
						if (greaterValues.Count() > 0)
							min = greaterValues.Max() + 1;
					}
					else if (testCounts.ContainsKey(TestType.EqualOrGreater))
					{
						var greaterValues = testCounts[TestType.EqualOrGreater].Where(e => int.TryParse(e, out i)).Select(e => int.Parse(e));
						if (greaterValues.Count() > 0)
							min = greaterValues.Max();
					}
					if (testCounts.ContainsKey(TestType.Less))
					{
						var lessValues = testCounts[TestType.Less].Where(e => int.TryParse(e, out i)).Select(e => int.Parse(e));
						if (lessValues.Count() > 0)
							max = lessValues.Min() - 1;
					}
					else if (testCounts.ContainsKey(TestType.EqualOrLess))
					{
						var lessValues = testCounts[TestType.EqualOrLess].Where(e => int.TryParse(e, out i)).Select(e => int.Parse(e));
						if (lessValues.Count() > 0)
							max = lessValues.Min();
					}
					if (!max.HasValue || !min.HasValue || (max.Value < min.Value))
						return false; //This shouldn't really happen, if it does the constraint has an error, but it isn't limiting
					var isOdd = testCounts.ContainsKey(TestType.Odd);
					var isEven = testCounts.ContainsKey(TestType.Even);
					if (((max.Value - min.Value) / (isOdd || isEven ? 2 : 1)) < 50) // This shouldn't be too many
						for(i = min.Value; i <= max.Value; i++)
							if ((isOdd && (i % 2 == 1)) || (isEven && (i % 2 == 0)) || (!isOdd && !isEven))
								values.Add(i.ToString());
				}
				if (testCounts.ContainsKey(TestType.Equal) && (testCounts[TestType.Equal].Count() == 1))
					values.Add(testCounts[TestType.Equal].ElementAt(0)); //Only one value, it must be equalto that one
				if (testCounts.ContainsKey(TestType.StringEqualIgnoreCase) && (testCounts[TestType.StringEqualIgnoreCase].Count() == 1))
					values.Add(testCounts[TestType.StringEqualIgnoreCase].ElementAt(0)); //Only one value, it must be equalto that one
				if (values.Count > 0)
					PresetValues = new ReadOnlyCollection<string>(values);

				if (testCounts.ContainsKey(TestType.Defined) && testCounts[TestType.Defined].Count() == 1)
				{
					LimitedToDefinitionType = testCounts[TestType.Defined].ElementAt(0);
				}
				else if (testCounts.ContainsKey(TestType.DefinedInBraces) && testCounts[TestType.DefinedInBraces].Count() == 1)
				{
					LimitedToDefinitionType = testCounts[TestType.DefinedInBraces].ElementAt(0);
					RequiresBraces = true;
				}

			}
			return retVal;
		}

		[XmlElement("Test")]
		public Test[] Test
		{
			get
			{
				return this.testField;
			}
			set
			{
				this.testField = value;
			}
		}

		[XmlAttribute()]
		public string DummyToMakeXSDBehave
		{
			get
			{
				return this.dummyToMakeXSDBehaveField;
			}
			set
			{
				this.dummyToMakeXSDBehaveField = value;
			}
		}
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/Constraint", AnonymousType = true), XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/Constraint", IsNullable = false)]
	public class ConstraintDefinitions
	{
		private ConstraintList[] constraintListField;

		public ConstraintDefinitions()
		{
		}

		[XmlElement("ConstraintList")]
		public ConstraintList[] ConstraintList
		{
			get
			{
				return this.constraintListField;
			}
			set
			{
				this.constraintListField = value;
			}
		}

		public ConstraintList this[string name]
		{
			get
			{
				return this.ConstraintList.FirstOrDefault(e => e.Name == name);
			}
		}

		public bool HasConstraint(string name)
		{
			return this[name] != null;
		}
	}
}
