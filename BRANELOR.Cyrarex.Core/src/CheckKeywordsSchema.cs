using System;
using System.Collections.Generic;
using System.Linq;

namespace BRANELOR.Cyrarex.Core
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class CheckKeywordEntryGreaterThanEntry : CheckKeywordBase
    {

        private string keywordCheckField;

        private string sectionCheckField;

        private string entryCheckField;

        private string keywordAgainstField;

        private string sectionAgainstField;

        private string entryAgainstField;

        public CheckKeywordEntryGreaterThanEntry()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string KeywordCheck
        {
            get
            {
                return this.keywordCheckField;
            }
            set
            {
                this.keywordCheckField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SectionCheck
        {
            get
            {
                return this.sectionCheckField;
            }
            set
            {
                this.sectionCheckField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EntryCheck
        {
            get
            {
                return this.entryCheckField;
            }
            set
            {
                this.entryCheckField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string KeywordAgainst
        {
            get
            {
                return this.keywordAgainstField;
            }
            set
            {
                this.keywordAgainstField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SectionAgainst
        {
            get
            {
                return this.sectionAgainstField;
            }
            set
            {
                this.sectionAgainstField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EntryAgainst
        {
            get
            {
                return this.entryAgainstField;
            }
            set
            {
                this.entryAgainstField = value;
            }
        }

        public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
        {
            KeywordStorageBase keywordStorageBase = FindStorage(KeywordCheck, SectionCheck, KeywordFile, KeywordFileSection, KeywordStorageBase);
            if (keywordStorageBase == null)
                return false;

            KeywordStorageBase keywordStorageAgainst = FindStorage(KeywordAgainst, SectionAgainst, KeywordFile, KeywordFileSection, KeywordStorageBase);
            if (keywordStorageAgainst == null)
                return false;

            float checkValue, againstValue;
            if (!keywordStorageBase.GetFloat(EntryCheck, out checkValue) ||
                !keywordStorageAgainst.GetFloat(EntryAgainst, out againstValue))
                return false;

            if (checkValue > againstValue)
                return true;

            return false;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class CheckKeywordEntryLessThanConst : CheckKeywordBase
    {

        private string keywordField;

        private string sectionField;

        private string entryField;

        private float constValueField;

        public CheckKeywordEntryLessThanConst()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Keyword
        {
            get
            {
                return this.keywordField;
            }
            set
            {
                this.keywordField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Section
        {
            get
            {
                return this.sectionField;
            }
            set
            {
                this.sectionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Entry
        {
            get
            {
                return this.entryField;
            }
            set
            {
                this.entryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float ConstValue
        {
            get
            {
                return this.constValueField;
            }
            set
            {
                this.constValueField = value;
            }
        }

        public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
        {
            KeywordStorageBase keywordStorageBase = FindStorage(Keyword, Section, KeywordFile, KeywordFileSection, KeywordStorageBase);
            if (keywordStorageBase == null)
                return false;

            float entryValue;
            if (!keywordStorageBase.GetFloat(Entry, out entryValue))
                return false;

            if (entryValue < ConstValue)
                return true;

            return false;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class CheckKeywordEntryLessThanEntry : CheckKeywordBase
    {

        private string keywordCheckField;

        private string sectionCheckField;

        private string entryCheckField;

        private string keywordAgainstField;

        private string sectionAgainstField;

        private string entryAgainstField;

        public CheckKeywordEntryLessThanEntry()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string KeywordCheck
        {
            get
            {
                return this.keywordCheckField;
            }
            set
            {
                this.keywordCheckField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SectionCheck
        {
            get
            {
                return this.sectionCheckField;
            }
            set
            {
                this.sectionCheckField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EntryCheck
        {
            get
            {
                return this.entryCheckField;
            }
            set
            {
                this.entryCheckField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string KeywordAgainst
        {
            get
            {
                return this.keywordAgainstField;
            }
            set
            {
                this.keywordAgainstField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SectionAgainst
        {
            get
            {
                return this.sectionAgainstField;
            }
            set
            {
                this.sectionAgainstField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EntryAgainst
        {
            get
            {
                return this.entryAgainstField;
            }
            set
            {
                this.entryAgainstField = value;
            }
        }

        public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
        {
            KeywordStorageBase keywordStorageBase = FindStorage(KeywordCheck, SectionCheck, KeywordFile, KeywordFileSection, KeywordStorageBase);
            if (keywordStorageBase == null)
                return false;

            KeywordStorageBase keywordStorageAgainst = FindStorage(KeywordAgainst, SectionAgainst, KeywordFile, KeywordFileSection, KeywordStorageBase);
            if (keywordStorageAgainst == null)
                return false;

            float checkValue, againstValue;
            if (!keywordStorageBase.GetFloat(EntryCheck, out checkValue) ||
                !keywordStorageAgainst.GetFloat(EntryAgainst, out againstValue))
                return false;

            if (checkValue < againstValue)
                return true;

            return false;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class CheckKeywordEntryValueEquals : CheckKeywordBase
    {

        private string keywordField;

        private string sectionField;

        private string entryField;

        private string valueField;

        public CheckKeywordEntryValueEquals()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Keyword
        {
            get
            {
                return this.keywordField;
            }
            set
            {
                this.keywordField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Section
        {
            get
            {
                return this.sectionField;
            }
            set
            {
                this.sectionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Entry
        {
            get
            {
                return this.entryField;
            }
            set
            {
                this.entryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
        {
            KeywordStorageBase keywordStorageBase = FindStorage(Keyword, Section, KeywordFile, KeywordFileSection, KeywordStorageBase);
            return keywordStorageBase != null && keywordStorageBase.ContainsEntry(Entry, Value);
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class CheckKeywordExists : CheckKeywordBase
    {

        private string keywordField;

        private string sectionField;

        public CheckKeywordExists()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Keyword
        {
            get
            {
                return this.keywordField;
            }
            set
            {
                this.keywordField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Section
        {
            get
            {
                return this.sectionField;
            }
            set
            {
                this.sectionField = value;
            }
        }

        public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase Ignored)
        {
            return FindStorage(Keyword, Section, KeywordFile, KeywordFileSection, null) != null;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class CheckKeywordNeverReferences : CheckKeywordBase
    {

        private string keywordField;

        private string sectionField;

        private string entryField;

        private string localEntryField;

        public CheckKeywordNeverReferences()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Keyword
        {
            get
            {
                return this.keywordField;
            }
            set
            {
                this.keywordField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Section
        {
            get
            {
                return this.sectionField;
            }
            set
            {
                this.sectionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Entry
        {
            get
            {
                return this.entryField;
            }
            set
            {
                this.entryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LocalEntry
        {
            get
            {
                return this.localEntryField;
            }
            set
            {
                this.localEntryField = value;
            }
        }

        public override bool Validate(KeywordFileStorage KeywordFile, KeywordFileSectionStorage KeywordFileSection, KeywordStorageBase KeywordStorageBase)
        {
            if (KeywordStorageBase == null)
                return false;

            KeywordStorage keywordStorage = FindStorage(Keyword, Section, KeywordFile, KeywordFileSection, null) as KeywordStorage;
            if (keywordStorage == null)
                return true;    // the check success if the always ref is never assigned (unnecessary)

            string valueRef;
            IEnumerable<string> alwaysRefs = keywordStorage.GetValueList(Entry);
            if (!KeywordStorageBase.GetString(LocalEntry, out valueRef) ||
                alwaysRefs.Count() < 1)
                return true;

            foreach (string alwaysRef in alwaysRefs)
            {
                if (alwaysRef.Equals(valueRef, StringComparison.OrdinalIgnoreCase))
                    return false;
            }

            return true;
        }
    }
}
