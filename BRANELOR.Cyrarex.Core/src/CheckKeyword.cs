using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Licensing;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType = true), XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
	public class CheckLineSectionStartEnd : CheckKeywordBase
	{
		private string sectionStartEntryField;

		private string sectionEndEntryField;

		private string lineNameEntryField;

		private string lineLengthEntryField;

		private string startXEntryField;

		private string startYEntryField;

		private string startZEntryField;

		private string endXEntryField;

		private string endYEntryField;

		private string endZEntryField;

		public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
		{
			var keywordEntityStorage = KeywordStorageBase as KeywordLineStorage;
			if (keywordEntityStorage == null)
				return false;

			float sectionStart;
			if (!keywordEntityStorage.GetEntryEvaluatedValue(SectionStartEntry, out sectionStart))
				return false;

			float sectionEnd;
			if (!keywordEntityStorage.GetEntryEvaluatedValue(SectionEndEntry, out sectionEnd))
				return false;

			var keywordFileLineList = KeywordFileSection.GetLineList();
			int currentLineIndex = keywordFileLineList.IndexOf(keywordEntityStorage);

			float calcLength;
			if (!CheckKeywordUtil.GetCalculatedLength(keywordFileLineList, currentLineIndex,
				LineNameEntry, LineLengthEntry,
				StartXEntry, StartYEntry, StartZEntry,
				EndXEntry, EndYEntry, EndZEntry, out calcLength))
				return false;

			if (sectionStart < 0)
				sectionStart += calcLength;
			if (sectionEnd < 0)
				sectionEnd += calcLength;

			return (sectionEnd < sectionStart)
				&& !DoubleComparer.AlmostEquals(sectionEnd, sectionStart, STANDARD_DISTANCE_TOLERANCE);
		}

		[XmlAttribute()]
		public string SectionStartEntry
		{
			get
			{
				return this.sectionStartEntryField;
			}
			set
			{
				this.sectionStartEntryField = value;
			}
		}

		[XmlAttribute()]
		public string SectionEndEntry
		{
			get
			{
				return this.sectionEndEntryField;
			}
			set
			{
				this.sectionEndEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineNameEntry
		{
			get
			{
				return this.lineNameEntryField;
			}
			set
			{
				this.lineNameEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineLengthEntry
		{
			get
			{
				return this.lineLengthEntryField;
			}
			set
			{
				this.lineLengthEntryField = value;
			}
		}

		[XmlAttribute()]
		public string StartXEntry
		{
			get
			{
				return this.startXEntryField;
			}
			set
			{
				this.startXEntryField = value;
			}
		}

		[XmlAttribute()]
		public string StartYEntry
		{
			get
			{
				return this.startYEntryField;
			}
			set
			{
				this.startYEntryField = value;
			}
		}

		[XmlAttribute()]
		public string StartZEntry
		{
			get
			{
				return this.startZEntryField;
			}
			set
			{
				this.startZEntryField = value;
			}
		}

		[XmlAttribute()]
		public string EndXEntry
		{
			get
			{
				return this.endXEntryField;
			}
			set
			{
				this.endXEntryField = value;
			}
		}

		[XmlAttribute()]
		public string EndYEntry
		{
			get
			{
				return this.endYEntryField;
			}
			set
			{
				this.endYEntryField = value;
			}
		}

		[XmlAttribute()]
		public string EndZEntry
		{
			get
			{
				return this.endZEntryField;
			}
			set
			{
				this.endZEntryField = value;
			}
		}
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType = true), XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
	public class CheckListsDontContainSameValue : CheckKeywordBase
	{
		private string entry1Field;

		private string entry2Field;

		public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
		{
			var keywordEntityStorage = KeywordStorageBase as KeywordStorage;
			if (keywordEntityStorage == null)
				return true;

			var list1 = keywordEntityStorage.GetValueList(Entry1);
			var list2 = keywordEntityStorage.GetValueList(Entry2);
			if ((list1 == null) || (list2 == null) || (list1.Count() < 1) || (list2.Count() < 1))
				return true;

			foreach (var value in list1)
				if (list2.Contains(value, StringComparer.OrdinalIgnoreCase))
					return false;

			return true;
		}

		[XmlAttribute()]
		public string Entry1
		{
			get
			{
				return this.entry1Field;
			}
			set
			{
				this.entry1Field = value;
			}
		}

		[XmlAttribute()]
		public string Entry2
		{
			get
			{
				return this.entry2Field;
			}
			set
			{
				this.entry2Field = value;
			}
		}
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType = true), XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
	public class CheckModuleLicenced : CheckKeywordBase
	{
		private short moduleNumberField;

		public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
		{
			return LicenceFile.ModuleAllowed(ModuleNumber);
		}

		[XmlAttribute()]
		public short ModuleNumber
		{
			get
			{
				return this.moduleNumberField;
			}
			set
			{
				this.moduleNumberField = value;
			}
		}
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.3038")]
	[XmlType(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType = true), XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
	public class CheckTruncatedSection : CheckKeywordBase
	{
		private string linesKeywordField;

		private string lineNameEntryField;

		private string lineLengthEntryField;

		private string lineStartXEntryField;

		private string lineStartYEntryField;

		private string lineStartZEntryField;

		private string lineEndXEntryField;

		private string lineEndYEntryField;

		private string lineEndZEntryField;

		private string sectionNameField;

		private string sectionStartEntryField;

		private string sectionEndEntryField;

		private string repeatGroupEntryField;

		private string lineSectionGroupsKeywordField;

		private string lineSectionGroupsNameEntryField;

		private string lineSectionGroupsSectionNameEntryField;

		private string lineSectionGroupsSectionLengthEntryField;

		public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
		{
			var keywordLineStorage = KeywordStorageBase as KeywordLineStorage;
			if (keywordLineStorage == null)
				return false;

			string thisSectionName;
			if (!keywordLineStorage.GetEntryEvaluatedValue(SectionName, out thisSectionName))
				return false;

			string thisLineSectionGroupName;
			if (!keywordLineStorage.GetEntryEvaluatedValue(RepeatGroupEntry, out thisLineSectionGroupName))
				return false;

			float sectionStart;
			if (!keywordLineStorage.GetEntryEvaluatedValue(SectionStartEntry, out sectionStart))
				return false;

			float? sectionEnd;
			float x;
			if (keywordLineStorage.GetEntryEvaluatedValue(SectionEndEntry, out x))
				sectionEnd = x;
			else
				sectionEnd = null;

			var linesStorage = KeywordFileSection.FindKeyword(LinesKeyword);
			if (linesStorage == null)
				return false;

			var matchedLineList = linesStorage.GetMatchedLineList();
			int currentKeywordLineIndex = matchedLineList.IndexOf(keywordLineStorage), lineStartIndex = -1;
			if (currentKeywordLineIndex < 0)
				return false; //This shouldn't happen as we have the line we want to find as an input

			float calcLength;
			if (!CheckKeywordUtil.GetCalculatedLength(matchedLineList, currentKeywordLineIndex,
				LineNameEntry, LineLengthEntry,
				LineStartXEntry, LineStartYEntry, LineStartZEntry,
				LineEndXEntry, LineEndYEntry, LineEndZEntry, out calcLength))
				return false;

			if (sectionStart < 0)
				sectionStart += calcLength;
			if (sectionEnd.HasValue && sectionEnd.Value < 0)
				sectionEnd = sectionEnd.Value + calcLength;

			if (!sectionEnd.HasValue)
			{
				for (int i = currentKeywordLineIndex; i >= 0; i--)
				{
					var keywordLineStorage2 = matchedLineList[i];
					string lineName;
					if (keywordLineStorage2.GetEntryEvaluatedValue(LineNameEntry, out lineName))
					{
						lineStartIndex = i;
						break;
					}
				}

				if (lineStartIndex < 0)
					return false;

				var sectionNameStart = new List<KeyValuePair<string, float>>();
				for (int i = lineStartIndex; i < matchedLineList.Count(); i++)
				{
					var keywordLineStorage2 = matchedLineList[i];
					string sectionName;
					float sectionStart1;
					if (keywordLineStorage2.GetEntryEvaluatedValue(SectionName, out sectionName) &&
						keywordLineStorage2.GetEntryEvaluatedValue(SectionStartEntry, out sectionStart1))
					{
						if (sectionStart1 < 0)
							sectionStart1 += calcLength;
						sectionNameStart.Add(new KeyValuePair<string, float>(sectionName, sectionStart1));
					}
				}
				sectionNameStart.Sort((e, k) => e.Value.CompareTo(k.Value));
				for (int i = 0; i < sectionNameStart.Count(); i++)
					if (sectionNameStart[i].Key.Equals(thisSectionName))
					{
						i++;
						if (i < sectionNameStart.Count())
						{
							sectionEnd = sectionNameStart[i].Value;
							break;
						}
					}

				if (!sectionEnd.HasValue)
					sectionEnd = calcLength;
			}

			var lineSectionGroupsStorage = KeywordFileSection.FindKeyword(LineSectionGroupsKeyword);
			if (lineSectionGroupsStorage == null)
				return false;

			var matchedLineSectionList = lineSectionGroupsStorage.GetMatchedLineList();
			var repeatGroupSectionLengths = new List<float>();
			bool sectionsStarted = false;
			foreach (var kls in matchedLineSectionList)
				if (kls.GetEntryEvaluatedValue(LineSectionGroupsNameEntry, out string lineSectionGroupName))
				{
					if (sectionsStarted)
						break; //We are only interested in the first group
					if (!string.IsNullOrEmpty(lineSectionGroupName) && lineSectionGroupName.Equals(thisLineSectionGroupName))
						sectionsStarted = true;
				}
				else
					 if (sectionsStarted
						&& kls.GetEntryEvaluatedValue(LineSectionGroupsSectionLengthEntry, out float sectionLength))
					repeatGroupSectionLengths.Add(sectionLength);

			if (repeatGroupSectionLengths.Count > 0)
			{
				float section2Examine = sectionEnd.Value - sectionStart;
				float currentLength = 0.0f;
				int sectionIndex = 0;
				while (currentLength < section2Examine - STANDARD_DISTANCE_TOLERANCE)
				{
					if (sectionIndex >= repeatGroupSectionLengths.Count())
						sectionIndex = 0;

					currentLength += repeatGroupSectionLengths[sectionIndex];
					if ((currentLength > section2Examine)
						&& !DoubleComparer.AlmostEquals(currentLength, section2Examine, STANDARD_DISTANCE_TOLERANCE))
						return true; //Repeat length truncates the section

					++sectionIndex;
				}
			}

			return false;
		}

		[XmlAttribute()]
		public string LinesKeyword
		{
			get
			{
				return this.linesKeywordField;
			}
			set
			{
				this.linesKeywordField = value;
			}
		}

		[XmlAttribute()]
		public string LineNameEntry
		{
			get
			{
				return this.lineNameEntryField;
			}
			set
			{
				this.lineNameEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineLengthEntry
		{
			get
			{
				return this.lineLengthEntryField;
			}
			set
			{
				this.lineLengthEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineStartXEntry
		{
			get
			{
				return this.lineStartXEntryField;
			}
			set
			{
				this.lineStartXEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineStartYEntry
		{
			get
			{
				return this.lineStartYEntryField;
			}
			set
			{
				this.lineStartYEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineStartZEntry
		{
			get
			{
				return this.lineStartZEntryField;
			}
			set
			{
				this.lineStartZEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineEndXEntry
		{
			get
			{
				return this.lineEndXEntryField;
			}
			set
			{
				this.lineEndXEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineEndYEntry
		{
			get
			{
				return this.lineEndYEntryField;
			}
			set
			{
				this.lineEndYEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineEndZEntry
		{
			get
			{
				return this.lineEndZEntryField;
			}
			set
			{
				this.lineEndZEntryField = value;
			}
		}

		[XmlAttribute()]
		public string SectionName
		{
			get
			{
				return this.sectionNameField;
			}
			set
			{
				this.sectionNameField = value;
			}
		}

		[XmlAttribute()]
		public string SectionStartEntry
		{
			get
			{
				return this.sectionStartEntryField;
			}
			set
			{
				this.sectionStartEntryField = value;
			}
		}

		[XmlAttribute()]
		public string SectionEndEntry
		{
			get
			{
				return this.sectionEndEntryField;
			}
			set
			{
				this.sectionEndEntryField = value;
			}
		}

		[XmlAttribute()]
		public string RepeatGroupEntry
		{
			get
			{
				return this.repeatGroupEntryField;
			}
			set
			{
				this.repeatGroupEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineSectionGroupsKeyword
		{
			get
			{
				return this.lineSectionGroupsKeywordField;
			}
			set
			{
				this.lineSectionGroupsKeywordField = value;
			}
		}

		[XmlAttribute()]
		public string LineSectionGroupsNameEntry
		{
			get
			{
				return this.lineSectionGroupsNameEntryField;
			}
			set
			{
				this.lineSectionGroupsNameEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineSectionGroupsSectionNameEntry
		{
			get
			{
				return this.lineSectionGroupsSectionNameEntryField;
			}
			set
			{
				this.lineSectionGroupsSectionNameEntryField = value;
			}
		}

		[XmlAttribute()]
		public string LineSectionGroupsSectionLengthEntry
		{
			get
			{
				return this.lineSectionGroupsSectionLengthEntryField;
			}
			set
			{
				this.lineSectionGroupsSectionLengthEntryField = value;
			}
		}
	}
}
