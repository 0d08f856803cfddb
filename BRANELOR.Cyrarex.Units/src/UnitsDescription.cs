namespace BRANELOR.Cyrarex.Units {
    /// <summary> Holds unit system descriptions for a given dimension. </summary>
    public class UnitsDescription {
        #region Members
        /// <summary> Name of the metric unit. </summary>
        private string metricFull;

        /// <summary> Name of the metric unit suffix. </summary>
        private string metricShort;

        /// <summary> Name of the imperial unit. </summary>
        private string imperialFull;

        /// <summary> Name of the imperial unit suffix. </summary>
        private string imperialShort;
        #endregion

        #region Constructors
        /// <summary> Default constructor for the Unit Description class. </summary>
        /// <param name="dimention"> dimension reference. </param>
        public UnitsDescription(Dimension dimention) {
            // check to see if dual system
            if (dimention.IsDualSystem) {
                // A dual system dimension takes metric and imperial text from its two separate
                // base units.
                SetMetricFull(dimention.BaseMetric.Name);
                SetMetricShort(dimention.BaseMetric.Suffix);
                SetImperialFull(dimention.BaseImperial.Name);
                SetImperialShort(dimention.BaseImperial.Suffix);
            } else {
                string name;
                // A single system dimension has one common base unit, so the same name is used for
                // both metric and imperial.
                SetImperialFull(name = dimention.BaseCommon.Name);
                SetMetricFull(name);
                // The same local is reused to carry the common suffix to both short fields.
                SetImperialShort(name = dimention.BaseCommon.Suffix);
                SetMetricShort(name);
            }
        }
        #endregion

        #region Description Properties
        /// <summary>Name of the metric unit.</summary>
        public string MetricFull { get { return metricFull; } }

        /// <summary>Sets name of the metric unit.</summary>
        /// <param name="c">Name of the metric unit.</param>
        private void SetMetricFull(string c) { metricFull = c; }

        /// <summary>Abbreviations for the metric unit.</summary>
        public string MetricShort { get { return metricShort; } }

        /// <summary>Sets abbreviations for the metric unit.</summary>
        /// <param name="c">Abbreviations for the metric unit.</param>
        private void SetMetricShort(string c) { metricShort = c; }

        /// <summary>Name of the imperial unit.</summary>
        public string ImperialFull { get { return imperialFull; } }

        /// <summary>Sets name of the imerial unit.</summary>
        /// <param name="c">Name of the imerial unit.</param>
        private void SetImperialFull(string c) { imperialFull = c; }

        /// <summary>Abbreviations for the imperial unit.</summary>
        public string ImperialShort { get { return imperialShort; } }

        /// <summary>Sets abbreviations for the imperial unit.</summary>
        /// <param name="c">Abbreviations for the imperial unit.</param>
        private void SetImperialShort(string c) { imperialShort = c; }
        #endregion
    }
}
