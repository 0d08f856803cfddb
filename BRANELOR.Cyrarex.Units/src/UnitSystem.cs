namespace BRANELOR.Cyrarex.Units {
    /// <summary> Holds the valid unit systems. </summary>
    public enum UnitSystem {
        /// <summary>
        /// None means the unit belongs to neither metric nor imperial.
        /// </summary>
        None,
        Metric,
        Imperial,
        /// <summary>Values already converted to the base units of their system; no suffix is mapped.</summary>
        Base,
        /// <summary>US factors apply only when gravity is given in SI units (9 to 10).</summary>
        UnifiedUS,

        // Other names the callers use for the systems above.
        /// <summary>No unit system known yet.</summary>
        Unknown = None,
        /// <summary>Values that carry no units.</summary>
        Unitless = None,
        /// <summary>Metre-kilogram-second.</summary>
        MKS = Metric,
        /// <summary>Foot-slug-second.</summary>
        British = Imperial,
        /// <summary>US customary (foot-slug-second).</summary>
        US = Imperial,
        /// <summary>The base system that values are converted to.</summary>
        SI = Base,
        /// <summary>A converted copy; its elements carry values in base units.</summary>
        Invalid = Base
    }
}
