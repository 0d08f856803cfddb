using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
  #region Structure Definition

  [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [SerializableAttribute()]
  [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
  [XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
  public class And : SyntaxConstraintItemBase
  {
    #region Fields

    private object itemField;

    private object item1Field;

    #endregion

    #region Construction & Initialisation

    public And()
    : base()
    {
    }

    #endregion

    #region Properties

    [XmlElement("Not", typeof(Not), Order = 0)]
    [XmlElement("Or", typeof(Or), Order = 0)]
    [XmlElement("And", typeof(And), Order = 0)]
    [XmlElement("Check", typeof(Check), Order = 0)]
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

    [XmlElement("Not", typeof(Not), Order = 1)]
    [XmlElement("Or", typeof(Or), Order = 1)]
    [XmlElement("And", typeof(And), Order = 1)]
    [XmlElement("Check", typeof(Check), Order = 1)]
    public object Item1
    {
      get
      {
        return this.item1Field;
      }
      set
      {
        this.item1Field = value;
      }
    }

    #endregion

    #region Helper Methods

    public override Boolean Validate(KeywordFileStorage KeywordFile,
                                     KeywordFileSectionStorage KeywordFileSection,
                                     KeywordStorageBase KeywordStorageBase)
    {
      bool bLeft = false;
      bool bRight = false;

      if (this.Item is SyntaxConstraintItemBase)
      {
        bLeft = ((SyntaxConstraintItemBase)this.Item).Validate(KeywordFile,
                                                               KeywordFileSection,
                                                               KeywordStorageBase);
      }

      if (this.Item1 is SyntaxConstraintItemBase)
      {
        bRight = ((SyntaxConstraintItemBase)this.Item1).Validate(KeywordFile,
                                                                 KeywordFileSection,
                                                                 KeywordStorageBase);
      }

      return bLeft & bRight ;
    }

    #endregion
  }

  [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [SerializableAttribute()]
  [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
  [XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
  public class Check : SyntaxConstraintItemBase
  {
    #region Fields

    private object itemField;

    #endregion

    #region Construction & Initialisation

    public Check()
      : base()
    {
    }

    #endregion

    #region Properties

    [XmlElement("CheckKeywordEntriesAxisVector", typeof(CheckKeywordEntriesAxisVector))]
    [XmlElement("CheckKeywordEntryExists", typeof(CheckKeywordEntryExists))]
    [XmlElement("CheckKeywordEntryExistsNonBlank", typeof(CheckKeywordEntryExistsNonBlank))]
    [XmlElement("CheckKeywordEntryGreaterThanConst", typeof(CheckKeywordEntryGreaterThanConst))]
    [XmlElement("CheckKeywordEntryGreaterThanEntry", typeof(CheckKeywordEntryGreaterThanEntry))]
    [XmlElement("CheckKeywordEntryLessThanConst", typeof(CheckKeywordEntryLessThanConst))]
    [XmlElement("CheckKeywordEntryLessThanEntry", typeof(CheckKeywordEntryLessThanEntry))]
    [XmlElement("CheckKeywordEntryValueEquals", typeof(CheckKeywordEntryValueEquals))]
    [XmlElement("CheckKeywordExists", typeof(CheckKeywordExists))]
    [XmlElement("CheckKeywordNeverReferences", typeof(CheckKeywordNeverReferences))]
    [XmlElement("CheckLineLength", typeof(CheckLineLength))]
    [XmlElement("CheckLineLocationDistance", typeof(CheckLineLocationDistance))]
    [XmlElement("CheckLineSectionOverlap", typeof(CheckLineSectionOverlap))]
    [XmlElement("CheckLineSectionPosition", typeof(CheckLineSectionPosition))]
    [XmlElement("CheckLineSectionStartEnd", typeof(CheckLineSectionStartEnd))]
    [XmlElement("CheckListsDontContainSameValue", typeof(CheckListsDontContainSameValue))]
    [XmlElement("CheckModuleLicenced", typeof(CheckModuleLicenced))]
    [XmlElement("CheckTruncatedSection", typeof(CheckTruncatedSection))]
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

    #endregion

    #region Helper Methods

    public override Boolean Validate(KeywordFileStorage KeywordFile,
                                     KeywordFileSectionStorage KeywordFileSection,
                                     KeywordStorageBase KeywordStorageBase)
    {
      if (this.Item is CheckKeywordBase)
      {
        return ((CheckKeywordBase)this.Item).Validate(KeywordFile,
                                                      KeywordFileSection,
                                                      KeywordStorageBase);
      }

      return false;
    }

    #endregion
  }

  [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [SerializableAttribute()]
  [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
  [XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
  public class CheckKeywordEntriesAxisVector : CheckKeywordBase
  {
    #region Fields

    private string keywordField;

    private string sectionField;

    private string entryX0Field;

    private string entryY0Field;

    private string entryZ0Field;

    private string entryX1Field;

    private string entryY1Field;

    private string entryZ1Field;

    #endregion

    #region Construction & Initialisation

    public CheckKeywordEntriesAxisVector()
      : base()
    {
    }

    #endregion

    #region Properties

    [XmlAttribute()]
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

    [XmlAttribute()]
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

    [XmlAttribute()]
    public string EntryX0
    {
      get
      {
        return this.entryX0Field;
      }
      set
      {
        this.entryX0Field = value;
      }
    }

    [XmlAttribute()]
    public string EntryY0
    {
      get
      {
        return this.entryY0Field;
      }
      set
      {
        this.entryY0Field = value;
      }
    }

    [XmlAttribute()]
    public string EntryZ0
    {
      get
      {
        return this.entryZ0Field;
      }
      set
      {
        this.entryZ0Field = value;
      }
    }

    [XmlAttribute()]
    public string EntryX1
    {
      get
      {
        return this.entryX1Field;
      }
      set
      {
        this.entryX1Field = value;
      }
    }

    [XmlAttribute()]
    public string EntryY1
    {
      get
      {
        return this.entryY1Field;
      }
      set
      {
        this.entryY1Field = value;
      }
    }

    [XmlAttribute()]
    public string EntryZ1
    {
      get
      {
        return this.entryZ1Field;
      }
      set
      {
        this.entryZ1Field = value;
      }
    }

    #endregion

    #region Helper Methods

    public override Boolean Validate(KeywordFileStorage KeywordFile,
                                     KeywordFileSectionStorage KeywordFileSection,
                                     KeywordStorageBase KeywordStorageBase)
    {
      KeywordStorageBase storage = FindStorage(this.Keyword, this.Section, KeywordFile, KeywordFileSection, KeywordStorageBase);
      if (storage == null)
        return false;

      bool vectorNotSpecified = string.IsNullOrEmpty(EntryX1) || string.IsNullOrEmpty(EntryY1) || string.IsNullOrEmpty(EntryZ1);
      bool[] success = new bool[vectorNotSpecified ? 3 : 6];

      float v0x = 0;
      float v0y = 0;
      float v0z = 0;
      float v1x = 0;
      float v1y = 0;
      float v1z = 0;

      success[0] = storage.GetFloat(this.EntryX0, out v0x);
      success[1] = storage.GetFloat(this.EntryY0, out v0y);
      success[2] = storage.GetFloat(this.EntryZ0, out v0z);

      if (!success[0] || !success[1] || !success[2])
        return false;

      if (!vectorNotSpecified)
      {
        success[3] = storage.GetFloat(this.EntryX1, out v1x);
        success[4] = storage.GetFloat(this.EntryY1, out v1y);
        success[5] = storage.GetFloat(this.EntryZ1, out v1z);

        vectorNotSpecified = !success[3] || !success[4] || !success[5];
      }

      if ((v0x * v0x + v0y * v0y + v0z * v0z) <= float.Epsilon)
        return false;

      if (vectorNotSpecified)
        return true;

      if ((v1x * v1x + v1y * v1y + v1z * v1z) <= float.Epsilon)
        return false;

      if (Math.Abs(v0x * v1x + v0y * v1y + v0z * v1z) <= float.Epsilon)
        return true;

      return false;
    }

    #endregion
  }

  [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [SerializableAttribute()]
  [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
  [XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
  public class CheckKeywordEntryExists : CheckKeywordBase
  {
    #region Fields

    private string keywordField;

    private string sectionField;

    private string entryField;

    #endregion

    #region Construction & Initialisation

    public CheckKeywordEntryExists()
      : base()
    {
    }

    #endregion

    #region Properties

    [XmlAttribute()]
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

    [XmlAttribute()]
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

    [XmlAttribute()]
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

    #endregion

    #region Helper Methods

    public override Boolean Validate(KeywordFileStorage KeywordFile,
                                     KeywordFileSectionStorage KeywordFileSection,
                                     KeywordStorageBase KeywordStorageBase)
    {
      KeywordStorageBase storage = FindStorage(this.Keyword, this.Section, KeywordFile, KeywordFileSection, KeywordStorageBase);
      return (storage != null) && (storage.ContainsEntry(this.Entry));
    }

    #endregion
  }

  [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [SerializableAttribute()]
  [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
  [XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
  public class CheckKeywordEntryExistsNonBlank : CheckKeywordBase
  {
    #region Fields

    private string keywordField;

    private string sectionField;

    private string entryField;

    #endregion

    #region Construction & Initialisation

    public CheckKeywordEntryExistsNonBlank()
      : base()
    {
    }

    #endregion

    #region Properties

    [XmlAttribute()]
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

    [XmlAttribute()]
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

    [XmlAttribute()]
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

    #endregion

    #region Helper Methods

    public override Boolean Validate(KeywordFileStorage KeywordFile,
                                     KeywordFileSectionStorage KeywordFileSection,
                                     KeywordStorageBase KeywordStorageBase)
    {
      KeywordStorageBase storage = FindStorage(this.Keyword, this.Section, KeywordFile, KeywordFileSection, KeywordStorageBase);
      return (storage != null) && (storage.ContainsNonBlankEntry(this.Entry));
    }

    #endregion
  }

  [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [SerializableAttribute()]
  [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
  [XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
  public class CheckKeywordEntryGreaterThanConst : CheckKeywordBase
  {
    #region Fields

    private string keywordField;

    private string sectionField;

    private string entryField;

    private float constValueField;

    #endregion

    #region Construction & Initialisation

    public CheckKeywordEntryGreaterThanConst()
      : base()
    {
    }

    #endregion

    #region Properties

    [XmlAttribute()]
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

    [XmlAttribute()]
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

    [XmlAttribute()]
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

    [XmlAttribute()]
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

    #endregion

    #region Helper Methods

    public override Boolean Validate(KeywordFileStorage KeywordFile,
                                     KeywordFileSectionStorage KeywordFileSection,
                                     KeywordStorageBase KeywordStorageBase)
    {
      KeywordStorageBase storage = FindStorage(this.Keyword, this.Section, KeywordFile, KeywordFileSection, KeywordStorageBase);
      if (storage == null)
        return false;

      float value;
      if (!storage.GetFloat(this.Entry, out value))
        return false;

      if (value > ConstValue)
        return true;

      return false;
    }

    #endregion
  }

  public abstract class CheckKeywordBase
  {
    #region Fields

    protected const double STANDARD_DISTANCE_TOLERANCE = 0.01;

    #endregion

    #region Construction & Initialisation

    protected CheckKeywordBase()
    {
    }

    #endregion

    #region Helper Methods

    public abstract Boolean Validate(KeywordFileStorage KeywordFile,
                                     KeywordFileSectionStorage KeywordFileSection,
                                     KeywordStorageBase KeywordStorageBase);

    protected internal KeywordStorageBase FindStorage(String Keyword, String Section,
                                                      KeywordFileStorage KeywordFile,
                                                      KeywordFileSectionStorage KeywordFileSection,
                                                      KeywordStorageBase storage)
    {
      if (string.IsNullOrEmpty(Keyword))
      {
        return storage;
      }

      if (KeywordFile != null)
      {
        if (!string.IsNullOrEmpty(Section))
        {
          return KeywordFile.FindFirstKeywordStorage(Keyword, Section);
        }
        else if (KeywordFileSection != null)
        {
          return KeywordFile.FindFirstKeywordStorage(Keyword, KeywordFileSection.Name);
        }
      }

      return null;
    }

    #endregion
  }

  #endregion

}
