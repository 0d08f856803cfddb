using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	/// <summary>
	/// indicates if an item is mapped or not
	/// </summary>
	public enum MenuItemStates
	{
		/// <summary>
		/// we don't know if the item is mapped or not
		/// </summary>
		Indeterminate,

		/// <summary>
		/// the item isn't mapped
		/// </summary>
		Unmapped,

		/// <summary>
		/// the item is mapped
		/// </summary>
		Mapped
	}


	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType=true)]
	public enum MapConditionWhenType
	{
    
	    /// <remarks/>
	    Equals,
    
	    /// <remarks/>
	    NotEquals,
    
	    /// <remarks/>
	    Number,
    
	    /// <remarks/>
	    NotNumber,
    
	    /// <remarks/>
	    NumberOrLabel,
    
	    /// <remarks/>
	    NotNumberOrLabel,
    
	    /// <remarks/>
	    Blank,
    
	    /// <remarks/>
	    NotBlank,
    
	    /// <remarks/>
	    Exists,
    
	    /// <remarks/>
	    NotExists,
    
	    /// <remarks/>
	    GenPattern,
    
	    /// <remarks/>
	    NotGenPattern,
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/Menus", AnonymousType=true)]
	public enum MenuDefinitionType
	{

		/// <remarks/>
		[System.Xml.Serialization.XmlEnumAttribute("1D")]
		Item1D,

		/// <remarks/>
		[System.Xml.Serialization.XmlEnumAttribute("2D")]
		Item2D,

		/// <remarks/>
		Grid,
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/Menus", AnonymousType=true)]
	public enum SlotDefinitionValidateAs
	{
    
	    /// <remarks/>
	    SingleValue,
    
	    /// <remarks/>
	    SimpleList,
    
	    /// <remarks/>
	    ListWithGenStartEnd,
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/Menus", AnonymousType=true)]
	public enum SlotDefinitionOptional
	{
    
	    /// <remarks/>
	    Required,
    
	    /// <remarks/>
	    Optional,
    
	    /// <remarks/>
	    ExceptInFirst,
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType=true)]
	public enum InvalidWhenLevel
	{
    
	    /// <remarks/>
	    Error,
    
	    /// <remarks/>
	    Warning,
    
	    /// <remarks/>
	    Info,
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType=true)]
	public enum KeywordEntrySyntaxDimension
	{
    
	    /// <remarks/>
	    None,
    
	    /// <remarks/>
	    Acceleration,
    
	    /// <remarks/>
	    Angle,
    
	    /// <remarks/>
	    Area,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Bending Stiffness")]
	    BendingStiffness,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Coupled Damping")]
	    CoupledDamping,
    
	    /// <remarks/>
	    Curvature,
    
	    /// <remarks/>
	    Damping,
    
	    /// <remarks/>
	    Force,
    
	    /// <remarks/>
	    Frequency,
    
	    /// <remarks/>
	    Inertia,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Inertia/Length")]
	    InertiaLength,
    
	    /// <remarks/>
	    Length,
    
	    /// <remarks/>
	    Mass,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Mass Density")]
	    MassDensity,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Mass/Length")]
	    MassLength,
    
	    /// <remarks/>
	    Moment,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Pitch Damping")]
	    PitchDamping,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Quadratic Damping")]
	    QuadraticDamping,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Rao Rotational")]
	    RaoRotational,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Rao Translational")]
	    RaoTranslational,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Roll and Pitch Stiffness")]
	    RollandPitchStiffness,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Translation-Rotation Coupling Stiffness")]
	    TranslationRotationCouplingStiffness,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Moment RAO")]
	    MomentRAO,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Second Moment of Area")]
	    SecondMomentofArea,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Drag Moment of Area")]
	    DragMomentofArea,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Spectral Value")]
	    SpectralValue,
    
	    /// <remarks/>
	    Stiffness,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Stiffness/Length")]
	    StiffnessLength,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Stress/Pressure")]
	    StressPressure,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Stress Range")]
	    StressRange,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Temperature Differential")]
	    TemperatureDifferential,
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Thermal Expansion")]
	    ThermalExpansion,
    
	    /// <remarks/>
	    Time,

	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Time in Hours")]
	    TimeinHours,

	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("Torsional Stiffness")]
	    TorsionalStiffness,
    
	    /// <remarks/>
	    Twist,
    
	    /// <remarks/>
	    Velocity,
    
	    /// <remarks/>
	    Viscosity,
    
	    /// <remarks/>
	    Volume,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Rotational Velocity")]
        RotationalVelocity,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Rotational Acceleration")]
        RotationalAcceleration,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Weight/Length")]
        WeightLength,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Circular Frequency")]
        CircularFrequency,

		/// <remarks/>
		Impulse,

        /// <remarks/>
        Power,

	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", AnonymousType=true)]
	public enum KeywordOptionalSyntaxType
	{
    
	    /// <remarks/>
	    Inclusive,
    
	    /// <remarks/>
	    Exclusive,
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/Constraint", AnonymousType=true)]
	public enum TestType
	{
    
	    /// <remarks/>
	    Integer,
    
	    /// <remarks/>
	    Float,
    
	    /// <remarks/>
	    Equal,
    
	    /// <remarks/>
	    NotEqual,
    
	    /// <remarks/>
	    EqualOrLess,
    
	    /// <remarks/>
	    EqualOrGreater,
    
	    /// <remarks/>
	    Less,
    
	    /// <remarks/>
	    Greater,
    
	    /// <remarks/>
	    Even,
    
	    /// <remarks/>
	    Odd,
    
	    /// <remarks/>
	    StringContains,
    
	    /// <remarks/>
	    StringNotContains,
    
	    /// <remarks/>
	    StringEqualIgnoreCase,
    
	    /// <remarks/>
	    StringNotEqualIgnoreCase,
    
	    /// <remarks/>
	    Path,
    
	    /// <remarks/>
	    FileName,
    
	    /// <remarks/>
	    Folder,
    
	    /// <remarks/>
	    Defined,
    
	    /// <remarks/>
	    DefinedInBraces,
    
	    /// <remarks/>
	    Regex,
    
	    /// <remarks/>
	    ParameterizedPath,
    
	    /// <remarks/>
	    ParameterizedFileName,
    
	    /// <remarks/>
	    NotReservedWord,
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
	public enum UsageRights
	{

		/// <remarks/>
		Allowed,

		/// <remarks/>
		Ignored,

		/// <remarks/>
		Required,

		/// <remarks/>
		Prohibited,
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
	public enum RelationshipTypes
	{

		/// <remarks/>
		None,

		/// <remarks/>
		Ignore,

		/// <remarks/>
		Generated,

		/// <remarks/>
		Reference,

		/// <remarks/>
		RestartAndData,

		/// <remarks/>
		RestartOnly,
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
	public enum DefinitionScopes
	{

		/// <remarks/>
		Global,

		/// <remarks/>
		SectionOnly,

		/// <remarks/>
		Override,
	}
}
