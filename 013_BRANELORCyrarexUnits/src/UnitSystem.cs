namespace BRANELOR.Cyrarex.Units {
    /// <summary> Holds the valid unit systems. </summary>
    public enum UnitSystem {
        /// <summary>
        /// None means the unit belongs to neither metric nor imperial.
        /// </summary>
        None,
        Metric,
        Imperial
    }
}
