namespace BRANELOR.Cyrarex.Units
{
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.branelor.com/2009/schemas/Units")]
    public enum DimensionType {
        
        Acceleration,
        
        Angle,
        
        Area,
        
        [System.Xml.Serialization.XmlEnumAttribute("Bending Stiffness")]
        BendingStiffness,
        
        [System.Xml.Serialization.XmlEnumAttribute("Coupled Damping")]
        CoupledDamping,
        
        Curvature,
        
        Damping,
        
        Force,
        
        Frequency,
        
        Inertia,
        
        [System.Xml.Serialization.XmlEnumAttribute("Inertia/Length")]
        InertiaLength,
        
        Length,
        
        Mass,
        
        [System.Xml.Serialization.XmlEnumAttribute("Mass Density")]
        MassDensity,
        
        [System.Xml.Serialization.XmlEnumAttribute("Mass/Length")]
        MassLength,
        
        Moment,
        
        [System.Xml.Serialization.XmlEnumAttribute("Pitch Damping")]
        PitchDamping,
        
        [System.Xml.Serialization.XmlEnumAttribute("Quadratic Damping")]
        QuadraticDamping,
        
        [System.Xml.Serialization.XmlEnumAttribute("Rao Rotational")]
        RaoRotational,
        
        [System.Xml.Serialization.XmlEnumAttribute("Rao Translational")]
        RaoTranslational,
        
        [System.Xml.Serialization.XmlEnumAttribute("Roll and Pitch Stiffness")]
        RollandPitchStiffness,
        
        [System.Xml.Serialization.XmlEnumAttribute("Translation-Rotation Coupling Stiffness")]
        TranslationRotationCouplingStiffness,
        
        [System.Xml.Serialization.XmlEnumAttribute("Moment RAO")]
        MomentRAO,
        
        [System.Xml.Serialization.XmlEnumAttribute("Second Moment of Area")]
        SecondMomentofArea,
        
        [System.Xml.Serialization.XmlEnumAttribute("Drag Moment of Area")]
        DragMomentofArea,
        
        [System.Xml.Serialization.XmlEnumAttribute("Spectral Value")]
        SpectralValue,
        
        Stiffness,

        [System.Xml.Serialization.XmlEnumAttribute("Stiffness/Length")]
        StiffnessLength,
        
        [System.Xml.Serialization.XmlEnumAttribute("Stress/Pressure")]
        StressPressure,
        
        [System.Xml.Serialization.XmlEnumAttribute("Stress Range")]
        StressRange,
        
        [System.Xml.Serialization.XmlEnumAttribute("Temperature Differential")]
        TemperatureDifferential,
        
        [System.Xml.Serialization.XmlEnumAttribute("Thermal Expansion")]
        ThermalExpansion,
        
        Time,
        
        [System.Xml.Serialization.XmlEnumAttribute("Time in Hours")]
        TimeinHours,
        
        [System.Xml.Serialization.XmlEnumAttribute("Torsional Stiffness")]
        TorsionalStiffness,
        
        Twist,
        
        Velocity,
        
        Viscosity,
        
        Volume,

        [System.Xml.Serialization.XmlEnumAttribute("Rotational Velocity")]
        RotationalVelocity,

        [System.Xml.Serialization.XmlEnumAttribute("Rotational Acceleration")]
        RotationalAcceleration,
        
        [System.Xml.Serialization.XmlEnumAttribute("Weight/Length")]
        WeightLength,
        
        [System.Xml.Serialization.XmlEnumAttribute("Circular Frequency")]
        CircularFrequency,
        
        Impulse,
        
        Power,
    }
}
