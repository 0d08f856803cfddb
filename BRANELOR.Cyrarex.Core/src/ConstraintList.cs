using BRANELOR.Cyrarex.Core.Converters;
using BRANELOR.Cyrarex.Units;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
    [Serializable]
    [XmlRoot(Namespace="http://www.branelor.com/2009/schemas/Constraint", IsNullable=false)]
    [XmlType(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/Constraint")]
    [DebuggerDisplay("ConstraintList: {Name}")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    public class ConstraintList
    {
        #region Members
        private List<ConstraintList> _addedConstraints;

        /// <summary>
        /// Stores values of the LimitationType property once it has been determined, which prevents unnecessary re-evaluation of that property.
        /// </summary>
        private ConstraintList.LimitationTypes? _limitationType = null;

        private Constraint[] constraintField;
        private string nameField;
        private string descriptionField;
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this ConstrainList was built from other ConstraintLists and has addedConstraints
        /// </summary>
        private bool HasAddedConstraints { get { return _addedConstraints != null; } }
        /// <summary>
        /// Gets the collection of AddedConstraints that this ConstraintList is built from
        /// </summary>
        private List<ConstraintList> AddedConstraints
        {
            get
            {
                if (_addedConstraints == null)
                    _addedConstraints = new List<ConstraintList>();
                return _addedConstraints;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this ConstraintList defines a limited number of valid values for the associated value of a keyword definition.
        /// In other words, it is a 'restrictive' list that defines a subset of all the possible values defined by another ConstraintList.
        /// </summary>
        [XmlIgnore]
        public bool IsLimiting
        {
            get
            {
                if (!_limitationType.HasValue)
                    _limitationType = DetermineValueLimitations();
                return _limitationType.Value == LimitationTypes.Limiting;
            }
        }
        /// <summary>
        /// Gets a value indicating whether this ConstraintList partially defines a limited number of valid values for the associated value of a keyword definition, even if this list doesn't fully define all child constraints within it.
        /// </summary>
        [XmlIgnore]
        public bool IsPartiallyLimiting
        {
            get
            {
                if (!_limitationType.HasValue)
                    _limitationType = DetermineValueLimitations();
                return _limitationType.Value != LimitationTypes.NonLimiting;
            }
        }
        /// <summary>
        /// Gets the "preset" values defined by the constraints within this ConstraintList that will be of greatest interest to the user.
        /// For example, in a list of constraints limiting an associated KeywordDefinition Value to nodes of type 3DBody, this property will return the names of all 3DBodyNodes the keyword can specifiy.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<string> PresetValues { get; private set; }
        /// <summary>
        /// Gets a list of KeywordDefinitionTypes that are specified in any Constraint of this ConstraintList.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<string> LimitedToDefinitionTypes { get; private set; }
        /// <summary>
        /// Gets a list of KeywordDefinitionTypes that are specified in any Constraint of this ConstraintList that sets the RequiresBraces flag of the associated KeywordDefinition to true.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<string> LimitingDefinitionTypesRequiringBraces { get; private set; }

        #endregion Properties

        #region Methods
        public override int GetHashCode()
        {
            return this.Constraint.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            ConstraintList list = obj as ConstraintList;

            if (list == null)
                return false;


            int thisConstraintArraySize = list.constraintField.Length;
            int thatConstraintArraySize = this.constraintField.Length;

            if (thisConstraintArraySize != thatConstraintArraySize)
                return false;

            bool[] constraintsMatch = new bool[thisConstraintArraySize];

            for (int i = 0; i < thisConstraintArraySize; i++)
                constraintsMatch[i] = false;

            for (int i = 0; i < thisConstraintArraySize; i++)
                foreach (Constraint _constraint in this.constraintField)
                    if (list.constraintField[i].Equals(_constraint))
                        constraintsMatch[i] = true;

            foreach (bool constraintMatch in constraintsMatch)
                if (!constraintMatch)
                    return false;
            return true;
        }

        public void Serialize(StreamWriter XMLStorageStream)
        {
            if (XMLStorageStream != null)
            {
                XmlSerializer ser = new XmlSerializer(typeof(ConstraintList));
                ser.Serialize(XMLStorageStream, this);
            }
        }

        public bool Validate(string value)
        {
            return Validate(String.Empty, value, new StorageConstraintHelper(UnitSystem.Unitless));
        }

        /// <summary>
        /// Validates the given value against the constraints, starting with the first and finishing with the last. After finding a constraint that validates the value, no more constraints are validated against.
        /// </summary>
        /// <param name="EntryValue">The value to validate</param>
        internal bool Validate(string Section, string EntryValue, StorageConstraintHelper ConstraintHelper)
        {
            // Create values for the KeywordEntry values so that they can be validated
            KeywordEntrySyntax syntax = new KeywordEntrySyntax();
            KeywordEntryStorage storage = new KeywordEntryStorage(EntryValue, syntax, true, ConstraintHelper.UnitSystem);
            return this.Validate(Section, storage, ConstraintHelper);
        }

        internal bool Validate(string Section, KeywordEntryStorage Entry, StorageConstraintHelper ConstraintHelper)
        {
            // There are no constraints, so anything is valid
            if (this.Constraint == null)
                return true;

            // Loop all the constraints defined in this list
            foreach (var constraint in this.Constraint)
                if (constraint.Validate(Section, Entry, ConstraintHelper))
                    return true;

            if (HasAddedConstraints)
                foreach (var constraintList in AddedConstraints)
                    if (constraintList.Validate(Section, Entry, ConstraintHelper))
                        return true;

            return false;
        }

        public bool IsSameOrBuiltFrom(ConstraintList other)
        {
            if (other == null)
                return false;

            return (this.Name == other.Name ||
                    (this.HasAddedConstraints && this.AddedConstraints.Contains(other)));
        }

        internal ConstraintList Clone()
        {
            return new ConstraintList()
            {
                Name = this.Name,
                Description = this.Description,
                _addedConstraints = this._addedConstraints == null ? null : new List<ConstraintList>(this._addedConstraints),
                Constraint = this.Constraint
            };
        }

        /// <summary>
        /// Merges this ConstraintList with another, keeping track of any other ConstraintLists that have been combined with this one.
        /// </summary>
        /// <param name="other"></param>
        internal void Merge(ConstraintList other)
        {
            if (other == null || this.IsSameOrBuiltFrom(other))
                return;

            this.Name += other.Name;
            this.Description += "\r\nand\r\n" + other.Description;

            this.AddedConstraints.Add(other);
        }

        private LimitationTypes DetermineValueLimitations(bool includeAddedConstraints = false)
        {
            var constraints = (this.Constraint ?? new Constraint[0]).ToList();

            // precompute useful linq queries
            this.PresetValues = new ReadOnlyCollection<string>
            (
                constraints
                .Where(_ => _.IsLimiting)
                .Aggregate(new List<string>(), (list, constraint) => {
                    if (constraint.PresetValues != null)
                        list.AddRange(constraint.PresetValues);
                    return list;
                })
                .Distinct()
                .ToList()
            );
            this.LimitedToDefinitionTypes = new ReadOnlyCollection<string>
            (
                constraints
                .Where(_ => null != _.LimitedToDefinitionType)
                .Select(_ => _.LimitedToDefinitionType)
                .ToList()
            );
            this.LimitingDefinitionTypesRequiringBraces = new ReadOnlyCollection<string>
            (
                constraints
                .Where(_ => null != _.LimitedToDefinitionType)
                .Where(_ => _.RequiresBraces)
                .Select(_ => _.LimitedToDefinitionType)
                .ToList()
            );

            if (constraints.FirstOrDefault(_ => _.IsLimiting) == null)
                return LimitationTypes.NonLimiting;

            if (constraints.FirstOrDefault(_ => !_.IsLimiting) == null)
                return LimitationTypes.Limiting;

            return LimitationTypes.PartiallyLimiting;
        }
        #endregion

        #region Nested Enums
        private enum LimitationTypes { NonLimiting, PartiallyLimiting, Limiting }
        #endregion

        #region XMLProperties

        /// <remarks/>
        [XmlElement("Constraint")]
        public Constraint[] Constraint
        {
            get
            {
                return this.constraintField;
            }
            set
            {
                this.constraintField = value;
            }
        }

        /// <remarks/>
        [XmlAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [XmlAttribute()]
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }
        #endregion
    }
}
