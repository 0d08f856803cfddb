using System;
using System.Collections.Generic;
using System.Linq;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Provides functionality to store grouped, but possibly inconsistently grouped/selected data
    /// by a primary key.
    /// </summary>
    public class FragmentedDataSet
    {
        /// <summary>
        /// Use to retrieve and set all values at one Key
        /// </summary>
        private Dictionary<string, double?> Values = new Dictionary<string, double?>();

        /// <summary>
        /// Our primary key for 'grouping'.
        /// </summary>
        private double key;

        /// <summary>
        /// The key is the grouping value shared by every named value in this set.
        /// </summary>
        public FragmentedDataSet(double primary)
        {
            this.Key = primary;
        }
        
        /// <summary>
        /// The value for the key (or column)
        /// </summary>
        public double Key 
        {
            get { return this.key; }
            set { this.key = value; }
        }

        /// <summary>
        /// Retrieve or update the value for a specific value type (secondary key)
        /// </summary>
        /// <param name="valueName">The value to retrieve or store</param>
        /// <returns>The specified value or null if the value isn't available.</returns>
        public double? this[string valueName]
        {
            get 
            {
                // A name that is missing and a name stored as null both read back as null.
                if (this.Values.ContainsKey(valueName))
                {
                    return this.Values[valueName];
                }
                else
                {
                    return null;
                }
            }
            // Setting a name that already exists replaces its value; setting null keeps the name
            // but marks it as having no value.
            set { this.Values[valueName] = value; }
        }

        public bool HasValue(string valueName)
        {
            if (this.Values.ContainsKey(valueName))
            {
                return this.Values[valueName].HasValue;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Give us a collection of FragmentedDataSets and valueName, we'll return a list of the column 
        /// values for that value with the row key value.  Sorted by default.
        /// </summary>
        /// <param name="dataSets"></param>
        /// <param name="valueName"></param>
        /// <param name="sort"></param>
        /// <returns></returns>
        static public List<Tuple<double, double>> GetSpecifiedValues(IEnumerable<FragmentedDataSet> dataSets, string valueName, bool sort = true)
        {
            // Validate Input
            List<Tuple<double, double>> ret = new List<Tuple<double, double>>();
            // A null or empty input gives an empty list; Count() walks the whole sequence once
            // before the loop walks it again.
            if (dataSets == null || dataSets.Count() < 1)
            {
                return ret;
            }

            // Go through each dataset present, and if it has a value with the specified name, add it with its primary key to our list of Tuples (ret).
            foreach (FragmentedDataSet dataSet in dataSets)
            {
                // Null entries and sets without the named value are skipped, so the result can be
                // shorter than the input.
                if (dataSet == null){ continue; }
                double? val = dataSet[valueName];
                if (val != null)
                {
                    ret.Add(new Tuple<double,double>(dataSet.Key, val.Value));
                }
            }

            // Sort, if needed.
            if (sort)
            {
                // Tuples sort by key first and then by value, so equal keys are ordered by their
                // values.
                ret.Sort();
            }

            // Return
            return ret;
        }
    }
}
