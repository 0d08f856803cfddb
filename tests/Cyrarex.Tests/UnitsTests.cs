/*
 * Checks the shared Dimensions instance by loading its embedded unit definitions, converting
 * between unit suffixes and value-with-unit text, checking dimensions and aliases, and mapping
 * unit systems to file extensions. Every test reads the instance through the D property, so all of
 * them depend on the same lazily loaded state.
 */
using System;
using System.Collections.Generic;
using BRANELOR.Cyrarex.Units;
using Xunit;

namespace Cyrarex.Tests
{
    // Dimensions.Instance loads lazily without a lock: classes that use it share one collection,
    // so they do not load it twice at once.
    [Collection("Dimensions")]
    public class UnitsTests
    {
        /// <summary>
        /// Each access goes through Dimensions.Instance, so the first test to touch D triggers the
        /// load.
        /// </summary>
        private static Dimensions D
        {
            get { return Dimensions.Instance; }
        }

        // ---- loading the embedded definitions ----

        [Fact]
        public void Instance_LoadsEveryDimensionTypeWithBaseUnits_AndDefinitionsValidate()
        {
            Assert.NotNull(D);
            // Every DimensionType value must resolve to a dimension; dual-system dimensions need
            // both a metric and an imperial base unit, and the others need a common base.
            foreach (DimensionType type in Enum.GetValues(typeof(DimensionType)))
            {
                Dimension dimension = D[type];
                Assert.True(dimension != null, "no definition for " + type);
                // Single-system units load only when their elements share the file's namespace.
                Assert.True(dimension.IsDualSystem ? dimension.BaseMetric != null && dimension.BaseImperial != null : dimension.BaseCommon != null, "no base unit for " + type);
            }

            // ValidateDefinitions reports problems into this list, which is joined into the
            // failure message.
            var messages = new List<string>();
            Assert.True(Dimensions.ValidateDefinitions(messages), string.Join("\n", messages));
        }

        // ---- conversions ----

        [Fact]
        public void GetConversionFactor_BetweenSuffixes_WithinAndAcrossSystems()
        {
            double factor;
            // The factor turns an amount in the first unit into the second: 1 mm is 1/25.4 in, 1
            // kN is 1000 N, and 1 rad is 180/π ≈ 57.296 deg.
            Assert.True(D.GetConversionFactor("mm", "in", out factor));
            Assert.Equal(1 / 25.4, factor, 12);
            Assert.True(D.GetConversionFactor("kN", "N", out factor));
            Assert.Equal(1000, factor, 9);
            Assert.True(D.GetConversionFactor("rad", "deg", out factor)); // single system
            Assert.Equal(180 / Math.PI, factor, 9);
        }

        [Fact]
        public void GetConversionFactor_UnknownUnitOrOtherDimension_IsFalse()
        {
            double factor;
            // An unknown suffix fails, and so do two known units of different dimensions, such as
            // length and mass.
            Assert.False(D.GetConversionFactor("furlong", "m", out factor));
            Assert.False(D.GetConversionFactor("m", "kg", out factor));
        }

        [Fact]
        public void ConvertToBase_ValueWithUnitText_GivesBaseUnitsOfTheSystem()
        {
            double value;
            // The result is in the base unit of the requested system: 5 mm gives 0.005 m, 12.5 kN
            // gives 12500 / 4.4482216152605 ≈ 2810 lbf, and 2 ft gives 2 × 0.3048 = 0.6096 m.
            Assert.True(D.ConvertToBase(UnitSystem.Metric, "5 mm", out value));
            Assert.Equal(0.005, value, 12);
            Assert.True(D.ConvertToBase(UnitSystem.Imperial, "12.5 kN", out value));
            Assert.Equal(12500 / 4.4482216152605, value, 6);
            Assert.True(D.ConvertToBase(UnitSystem.Metric, "2 ft", out value));
            Assert.Equal(0.6096, value, 12);
            // An unknown unit fails, and so does a unit with no number.
            Assert.False(D.ConvertToBase(UnitSystem.Metric, "5 parsecs", out value));
            Assert.False(D.ConvertToBase(UnitSystem.Metric, "mm", out value));
        }

        [Fact]
        public void GetConversion_ChecksTheDimension_AndTakesTheUnitOnlyForm()
        {
            double value;
            // 2 kNm is 2000 in the metric base moment unit, but the same text fails when Force is
            // the expected dimension.
            Assert.True(D.GetConversion(UnitSystem.Metric, "2 kNm", DimensionType.Moment, out value));
            Assert.Equal(2000, value, 9);
            Assert.False(D.GetConversion(UnitSystem.Metric, "2 kNm", DimensionType.Force, out value));
            // "<unit>" (how keyword entries ask for a factor) stands for one of the unit.
            Assert.True(D.GetConversion(UnitSystem.Metric, "<mm", DimensionType.Length, out value));
            Assert.Equal(0.001, value, 12);
        }

        [Fact]
        public void Aliases_MatchOnlyAWholeSuffix()
        {
            double value;
            // "feet" is an alias of the foot: 3 × 0.3048 = 0.9144.
            Assert.True(D.ConvertToBase(UnitSystem.Metric, "3 feet", out value));
            Assert.Equal(0.9144, value, 12);
            // Every alternative is anchored at both ends: not the end of "xfoot", not the start of "secx".
            Assert.False(D.ConvertToBase(UnitSystem.Metric, "3 xfoot", out value));
            Assert.False(D.ConvertToBase(UnitSystem.Metric, "2 secx", out value));
            // A compound suffix resolves to its own dimension; Item1 of the returned tuple is the
            // dimension.
            Assert.Equal(DimensionType.Velocity, D.GetDimensionAndUnitByCleanSuffix("ft/s").Item1.Type);
        }

        // ---- unit systems ----

        [Fact]
        public void UnitSystem_FileExtensionsRoundTrip_AndOtherNamesJoinTheirSystem()
        {
            // Writing each system's extension in upper case after a full path still maps back to
            // that system, so both matching on the file name and ignoring case are covered.
            foreach (UnitSystem us in new[] { UnitSystem.None, UnitSystem.Metric, UnitSystem.Imperial })
                Assert.Equal(us, Dimensions.UnitSystemFromFileName(@"C:\models\riser" + Dimensions.FileExtensionFromUnitSystem(us).ToUpper()));
            // An extension that no unit system uses gives None.
            Assert.Equal(UnitSystem.None, Dimensions.UnitSystemFromFileName("riser.txt"));
            // British shares the Imperial extension, and US and MKS pick the imperial and metric
            // default suffixes respectively.
            Assert.Equal(Dimensions.FileExtensionFromUnitSystem(UnitSystem.Imperial), Dimensions.FileExtensionFromUnitSystem(UnitSystem.British));
            Assert.Equal("lbf", D[DimensionType.Force].GetDefaultSuffix(UnitSystem.US));
            Assert.Equal("N", D[DimensionType.Force].GetDefaultSuffix(UnitSystem.MKS));
        }
    }
}
