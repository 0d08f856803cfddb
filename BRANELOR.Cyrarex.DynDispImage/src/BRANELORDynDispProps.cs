/*
 * Holds the options that control what the dynamic display draws, as a struct of public fields:
 * on/off switches for layers and annotations, plus rotation, background, element width and
 * colouring, and force-range and heatmap settings. Equals compares the fields one at a time and
 * stops at the first one that differs, so two option sets can be tested for a change. GetHashCode
 * defers to the value type default, and Dump is compiled only under a conditional symbol.
 */
using System.Diagnostics;

namespace BRANELOR.Cyrarex.DynDispImage
{
	/// <summary>
	/// The BRANELORDynDispProps class is the property class for an MultiCodasDynDisp control
	/// </summary>
	public struct BRANELORDynDispProps
    {
        /// <summary>
        /// Each flag switches one drawn feature on or off. As with any struct, a default instance
        /// has every flag false and every number 0.
        /// </summary>
        public bool
            PolygonsShown,
            NodeNumbersShown,
            NodeDataShown,
            NodeLabelsShown,
            ElementNumbersShown,
            ElementLabelsShown,
            PanelsShown,
            EstimatedWaveShown,
            PanelNumbersShown,
            TexturesShown,
            VesselOrientationShown,
            VesselReferencePointShown,
            WaveDirectionShown,
            PointMassesShown,
            PointLoadsShown,
            BoundaryConditionsShown,
            SeabedShown,
            WaveSurfaceShown,
            CurrentShown,
            PerspectiveShown,
            HighlightShown,
            AxesShown,
            GuidesShown;
		/// <summary>
		/// Compared exactly in Equals, as are the other float fields.
		/// </summary>
		public float
			RotationAngle;
		public int
            Background;
        public float
            ElementWidthFactor;
        public int
            ElementColourChoice;
		public bool
			AutoForceRanges;
		/// <summary>
		/// Compared with != in Equals. A NaN here makes an instance unequal even to an exact copy
		/// of itself, while 0 and -0 count as equal.
		/// </summary>
		public float
			ForceRangeMin,
			ForceRangeMax;
        public int
            HeatmapPalette;
        public bool
            AbsoluteForceValues;
        public bool
            OverlappedLabelsShown;
        public bool
            ElementSetsShown;
        /// <summary>
        /// All display option fields are compared, so settings that differ in any of them count
        /// as different.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The type test rejects both null and boxed values of other types before the unboxing
            // cast below.
            if (obj == null || (obj is BRANELORDynDispProps) == false)
                return false;

            if (obj == (object)this)
                return true;

            // Unboxes a copy of the other value. The fields are then checked in turn, and the
            // method returns false at the first difference.
            BRANELORDynDispProps mdp = (BRANELORDynDispProps)obj;

            if (PolygonsShown != mdp.PolygonsShown)
                return false;

            if (NodeNumbersShown != mdp.NodeNumbersShown)
                return false;

            if (NodeDataShown != mdp.NodeDataShown)
                return false;

            if (NodeLabelsShown != mdp.NodeLabelsShown)
                return false;

            if (ElementLabelsShown != mdp.ElementLabelsShown)
                return false;

            if (ElementNumbersShown != mdp.ElementNumbersShown)
                return false;
            
            if (PanelsShown != mdp.PanelsShown)
                return false;

            if (EstimatedWaveShown != mdp.EstimatedWaveShown)
                return false;

            if (PanelNumbersShown != mdp.PanelNumbersShown)
                return false;

            if (TexturesShown != mdp.TexturesShown)
                return false;

            if (VesselOrientationShown != mdp.VesselOrientationShown)
                return false;

            if (VesselReferencePointShown != mdp.VesselReferencePointShown)
                return false;

            if (WaveDirectionShown != mdp.WaveDirectionShown)
                return false;

            if (PointMassesShown != mdp.PointMassesShown)
                return false;

            if (PointLoadsShown != mdp.PointLoadsShown)
                return false;

            if (BoundaryConditionsShown != mdp.BoundaryConditionsShown)
                return false;

            if (SeabedShown != mdp.SeabedShown)
                return false;

            if (WaveSurfaceShown != mdp.WaveSurfaceShown)
                return false;

            if (CurrentShown != mdp.CurrentShown)
                return false;

            if (PerspectiveShown != mdp.PerspectiveShown)
                return false;

            if (HighlightShown != mdp.HighlightShown)
                return false;

            if (AxesShown != mdp.AxesShown)
                return false;

            if (Background != mdp.Background)
                return false;

            // Exact float comparison: two angles that differ only by rounding count as different
            // settings.
            if (RotationAngle != mdp.RotationAngle)
                return false;

            if (ElementWidthFactor != mdp.ElementWidthFactor)
                return false;

            if (ElementColourChoice != mdp.ElementColourChoice)
                return false;

			if (AutoForceRanges != mdp.AutoForceRanges)
				return false;

			if (ForceRangeMin != mdp.ForceRangeMin)
				return false;

			if (ForceRangeMax != mdp.ForceRangeMax)
				return false;

            if (OverlappedLabelsShown != mdp.OverlappedLabelsShown)
                return false;

            if (GuidesShown != mdp.GuidesShown)
                return false;

            if (HeatmapPalette != mdp.HeatmapPalette)
                return false;

            if (AbsoluteForceValues != mdp.AbsoluteForceValues)
                return false;

            if (ElementSetsShown != mdp.ElementSetsShown)
                return false;

            return true;
        }
        /// <summary>
        /// Uses ValueType.GetHashCode rather than hashing the fields that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Calls to this method are compiled only where the conditional symbol Debug is defined.
        /// Symbol names are case-sensitive, so DEBUG does not enable it.
        /// </summary>
        [Conditional("Debug")]
        public void Dump()
        {
        }
	};
}
