#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Controls;
using BRANELOR.Cyrarex.Core.DataPacket;
using BRANELOR.Cyrarex.Resources;
using BRANELOR.Cyrarex.Util.Diagnostics;
using BRANELOR.Cyrarex.Units;
using BRANELORAnalytics;
using BRANELORAnalytics.Constants;

#endregion

namespace BRANELOR.Cyrarex.DataModels
    {
    /// <summary>
    /// Provides a data model class for exposing a <see cref="SlotDefinition"/> 
    /// object to a GUI.  In addition, it provides the value that has been set for 
    /// the slot in a <see cref="MenuRowDM"/>.
    /// </summary>
    public class MenuColumnDM : DataModelBase
        {
        #region Constructor

        /// <summary>
        /// Takes the slot definition at slotIndex from the menu definition, so slotIndex must be a
        /// valid slot position; the same index is kept as ValueIndex to find this column's value in
        /// a row.
        /// </summary>
        public MenuColumnDM(MenuStorage menu, int slotIndex)
            {
            m_Slot = menu.MenuDefinition.SlotDefinition[slotIndex];
            m_ParentMenuStorage = menu;
            ValueIndex = slotIndex;
            m_PresetValues = new ObservableList<ColumnPresetValue>();

           // preset values
            //
            m_ExistingPresetValues =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Fills the presets before anything is subscribed. This does nothing while the menu
            // has no top container or the container is temporary, and the allegiance handlers fill
            // them later.
            UpdatePossibleValues();
          
            // The allegiance events let the column drop its handler on the old top container and
            // attach to the new one, so defined-item changes keep reaching the column after the
            // menu moves.
            m_ParentMenuStorage.ChangingAllegiance +=
                Menu_ChangingAllegiance;
            m_ParentMenuStorage.ChangedAllegiance +=
                Menu_ChangedAllegiance;
            if (null != m_ParentMenuStorage.TopContainer)
                {
                m_ParentMenuStorage.TopContainer.DefinedItemsChanged +=
                    TopContainer_DefinedItemsChanged;
                }

            // The model is marked valid only after its slot, storage and subscriptions are all in
            // place.
            State = ModelStates.Valid;
            }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the index of this column.
        /// </summary>
        public int ValueIndex
            {
            get;
            private set;
            }

        /// <summary>
        /// Gets the name of the column, as provided by the menu definition.
        /// </summary>
        public string Name
            {
            get
                {
                return m_Slot.Name;
                }
            }

        /// <summary>
        /// Gets data on how to display the column header.
        /// </summary>
        public string Title
            {
            get
                {
                return m_Slot.Title;
                }
            }

        /// <summary>
        /// Gets a description of the column.
        /// </summary>
        public string Description
            {
            get
                {
                return m_Slot.Description;
                }
            }

        /// <summary>
        /// Gets a value indicating whether or not the column can be left 
        /// empty (for blank) without causing problems with type-checking 
        /// input to the program.
        /// </summary>
        public bool IsOptional
            {
            get
                {
                return SlotDefinitionOptional.Optional == m_Slot.Optional;
                }
            }

        /// <summary>
        /// Gets a value indicating whether or not the column is read only.
        /// </summary>
        public bool IsReadOnly
            {
            get
                {
                return m_Slot.ReadOnlySpecified && m_Slot.ReadOnly;
                }
            }

        /// <summary>
        /// Gets the default value for a new menu row.
        /// </summary>
        public string DefaultValue
            {
            get;
            private set;
            }

        #region PresetValues Property - ObservableList<ColumnPresetValue>

        /// <summary>
        /// Gets or sets the value for the PresetValues property.
        /// </summary>
        public ObservableList<ColumnPresetValue> PresetValues
            {
            get
                {
                return m_PresetValues;
                }
            private set
                {
                m_PresetValues = value;
                }
            }

        #endregion ... PresetValues property ...

        #region ParentMenuStorage Property - MenuStorage

        /// <summary>
        /// Gets or sets the value for the ParentMenuStorage property.
        /// </summary>
        public MenuStorage ParentMenuStorage
            {
            get
                {
                return m_ParentMenuStorage;
                }
            private set
                {
                m_ParentMenuStorage = value;
                }
            }

        #endregion ... ParentMenuStorage property ...


        /// <summary>
        /// Gets a value indicating whether or not the data model 
        /// has units.
        /// </summary>
        public bool HasUnits
            {
            get
                {
                return null != m_Slot.Units;
                }
            }

        /// <summary>
        /// Gets a units description.
        /// </summary>
        public UnitsDescription Units
            {
            get
                {
                return m_Slot.Units;
                }
            }

        /// <summary>
        /// Gets the current unit system.
        /// </summary>
        public UnitSystem UnitSystem
            {
            get
                {
                // Falls back to metric when the column has been detached from its menu or the menu
                // has no top container.
                return (null == ParentMenuStorage ||
                        null == ParentMenuStorage.TopContainer ? 
                        UnitSystem.Metric :
                        ParentMenuStorage.TopContainer.UnitSystem);
                }
            }

        /// <summary>
        /// Gets a string representation of the default units.
        /// </summary>
        public string DefaultUnitsDescription
            {
            get
                {
                if (false == HasUnits)
                    {
                    return null;
                    }

                // In a non-metric system the hint names the other system's short units. It names
                // metric units when the system is imperial and imperial units otherwise.
                if (UnitSystem.Metric != UnitSystem)
                    {
                    return String.Format(
                        Strings.UnitsColumnDataModel_Description, 
                        (UnitSystem.Imperial == UnitSystem ? 
                            Units.MetricShort : Units.ImperialShort));
                    }
                else
                    {
                    // Units whose metric and imperial short forms are the same have no conversion
                    // to describe.
                    if (Units.ImperialShort == Units.MetricShort)
                        {
                        return String.Format(Strings.UnitsColumnDataModel_NoConversionDesc,
                            Units.MetricShort);
                        }
                    else
                        {
                        return String.Format(Strings.UnitsColumnDataModel_OptionalConversionDesc,
                            Units.MetricShort, Units.ImperialShort);
                        }
                    }
                }
            }


        /// <summary>
        /// Gets a value indicating whether or not the column is constrained.
        /// </summary>
        public bool IsConstrained
            {
            get
                {
                return null != m_Slot.Constraint;
                }
            }

        /// <summary>
        /// Gets a description of the constraint applied to this input.
        /// </summary>
        public string ConstraintDescription
            {
            get
                {
                if (false == IsConstrained)
                    {
                    return null;
                    }

                return m_Slot.Constraint.Description;
                }
            }

        /// <summary>
        /// Gets a value indicating whether or not the preset values for data 
        /// source and display replacement differ.
        /// </summary>
        public bool DisplayAndDataPresetValuesDiffer
            {
            get
                {
                // An option list pairs each stored keyword with a different user-facing text,
                // which is why a non-empty list means display and data values differ.
                return (null != m_Slot &&
                        null != m_Slot.OptionList &&
                        0 < m_Slot.OptionList.Length);
                }
            }
        #endregion

        #region Private Methods

        /// <summary>
        /// Handles the TopContainer_DefinedItemsChanged event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event args.</param>
        private void TopContainer_DefinedItemsChanged(object sender, EventArgs e)
            {
            UpdatePossibleValues();
            }

        /// <summary>
        /// Handles the Menu_ChangingAllegiance event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event args.</param>
        private void Menu_ChangingAllegiance(object sender, EventArgs e)
            {
            // The handler is removed while the old top container is still attached. Once the
            // allegiance has changed it could no longer be reached.
            if (null != m_ParentMenuStorage.TopContainer)
                {
                m_ParentMenuStorage.TopContainer.DefinedItemsChanged -=
                    TopContainer_DefinedItemsChanged;
                }
            }

        /// <summary>
        /// Handles the Menu_ChangedAllegiance event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event args.</param>
        private void Menu_ChangedAllegiance(object sender, EventArgs e)
            {
            // Presets are rebuilt against the new top container before the column subscribes to
            // it.
            UpdatePossibleValues();
            
            if (null != m_ParentMenuStorage.TopContainer)
                {
                m_ParentMenuStorage.TopContainer.DefinedItemsChanged +=
                    TopContainer_DefinedItemsChanged;
                }
            }

        /// <summary>
        /// Undoes the subscriptions made in the constructor and Menu_ChangedAllegiance, so the menu
        /// and its top container no longer hold references to this column. The storage reference is
        /// cleared last because the unsubscriptions need it.
        /// </summary>
        protected override void OnDispose()
            {
            m_ParentMenuStorage.ChangingAllegiance -=
                Menu_ChangingAllegiance;
            m_ParentMenuStorage.ChangedAllegiance -=
                Menu_ChangedAllegiance;
            if (null != m_ParentMenuStorage.TopContainer)
                {
                m_ParentMenuStorage.TopContainer.DefinedItemsChanged -=
                    TopContainer_DefinedItemsChanged;
                }

            m_ExistingPresetValues.Clear();
            PresetValues.Clear();
            State = ModelStates.Invalid;
            m_ParentMenuStorage = null;
            }

        /// <summary>
        /// Updates the collection of preset values from the menu 
        /// and all datasets.
        /// </summary>
        public void UpdatePossibleValues(bool skipNumbers = true)
            {
            // Nothing is computed for a detached menu or a temporary container. The existing
            // presets are left unchanged in that case.
            if (null == ParentMenuStorage ||
                null == ParentMenuStorage.TopContainer ||
                ParentMenuStorage.TopContainer.IsTemporary)
                {
                return;
                }

            Dictionary<string, string> results =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            #region ... if preset values aren't constrained add only those values ...

            // An option list is only loaded while the preset list is empty, so it goes in once.
            // Later calls go to the branch below and, unless the constraint is partially limiting,
            // return early without changes.
            if (null != m_Slot.OptionList && 
                0 == PresetValues.Count)
                {
                foreach (OptionItem item in m_Slot.OptionList)
                    {
                    // The keyword becomes the stored data value and the user text becomes the
                    // displayed value.
                    results[item.Keyword] = item.User;
                    }
                }
            else
                {
                #endregion

                #region ... otherwise add defined values too ...

                // The null-conditional chain makes a missing slot or constraint count as not
                // partially limiting.
                if (true == m_Slot?.Constraint?.IsPartiallyLimiting)
                    {
                    if (null != m_Slot.Constraint.PresetValues)
                        {
                        foreach (var value in m_Slot.Constraint.PresetValues)
                            {
                            results[value] = value;
                            }
                        }

                    if (null != ParentMenuStorage.TopContainer.ConstraintHelper)
                        {
                        foreach (var type in m_Slot.Constraint.LimitedToDefinitionTypes)
                            {
                            var currentItems =
                                ParentMenuStorage.TopContainer.ConstraintHelper.GetDefinedValues(type);

                            if (null != currentItems)
                                {
                                // Values of these definition types are stored wrapped in braces.
                                // For example, the item A becomes {A}. Braced items are never
                                // dropped by the number filter below.
                                bool add = m_Slot.Constraint.LimitingDefinitionTypesRequiringBraces.Contains(type);

                                foreach (var item in currentItems)
                                    {
                                    String keyWord = item;
                                    if (add)
                                        {
                                        keyWord= String.Format("{0}{1}{2}", '{', item, '}');
                                        }
                                    // if there are more than a limited number of preset values, skip numbers 
                                    // because there's too much to display, we can't build numbers from these values 
                                    // and presumably users SHOULD be allowed to specify numbers
                                    //
                                    else if ((currentItems.Count > PRESET_VALUE_THRESHOLD_TO_IGNORE_NUMBERS) && 
                                        skipNumbers && KeywordEntrySyntax.IsNumber(item, false))
                                        {
                                        continue;
                                        }

                                    results[keyWord] = keyWord;
                                    }
                                }
                            }
                        }
                    }
                else
                    {
                    // A column with no option list to load and no partially limiting constraint
                    // keeps whatever presets it already has.
                    return;
                    }
                }
            #endregion

            // The observable list is changed on the model's dispatcher, presumably because the
            // interface binds to it. The bulk operation groups the removals and additions.
            ThreadingUtil.Run(
                Dispatcher, 
                () =>
            {
                using (PresetValues.BeginBulkOperation(true))
                    {
                    // Only the difference from the previous results is applied, so unchanged
                    // entries stay in place. Keys are compared without regard to case, but removal
                    // matches DataValue exactly.
                    foreach (String presetValue in m_ExistingPresetValues.Keys.Except(results.Keys).ToList())
                        {
                        foreach (var col in PresetValues.Where(e => e.DataValue == presetValue).ToList())
                            {
                            PresetValues.Remove(col);
                            }
                        }

                    foreach (String presetValue in results.Keys.Except(m_ExistingPresetValues.Keys).ToList())
                        {
                        PresetValues.Add(new ColumnPresetValue(presetValue, results[presetValue]));
                        }
                    }
            });

            // The new result set becomes the basis for the next comparison. It is assigned outside
            // the dispatched action.
            m_ExistingPresetValues = results;
            }

        #endregion

        private const int PRESET_VALUE_THRESHOLD_TO_IGNORE_NUMBERS = 50;
        private ObservableList<ColumnPresetValue> m_PresetValues;

        private Dictionary<String, String> m_ExistingPresetValues;

        private SlotDefinition m_Slot;

        private MenuStorage m_ParentMenuStorage;

        #region Nested Class - ColumnPresetValue

        /// <summary>
        /// One selectable value for the column, holding the stored data text and the text shown to
        /// the user.
        /// </summary>
        public class ColumnPresetValue : IComparable<ColumnPresetValue>, IComparable
            {
            internal ColumnPresetValue(String dataValue, String displayValue = null)
                {
                DataValue = dataValue;
                // With no display text the data text is shown. Display text that parses as a
                // number is remembered so it can be sorted by value.
                DisplayValue = displayValue ?? dataValue;

                double result;
                if (BRANELORDoubleParser.TryParse(DisplayValue, out result))
                    {
                    m_DoubleComparisonHelper = result;
                    }
                }


            public const string PropSortingProp = "SortingProp";

            /// <summary>
            /// Returns the item itself, so sorting by this property uses CompareTo.
            /// </summary>
            public IComparable SortingProp
                {
                get
                    {
                    return this;
                    }
                }


            public const String PropDisplayValue = "DisplayValue";

            public String DisplayValue
                {
                get;
                private set;
                }

            public const String PropDataValue = "DataValue";

            public String DataValue
                {
                get;
                private set;
                }


            #region ... IComparable<ColumnPresetValue> Implementation ...

            // If both are numbers, sort as a number.  
            // If one is a number and the other is a string, put the string first.
            //
            // Otherwise, sort alphabetically.
            //
            public int CompareTo(Object obj)
                {
                return CompareTo(obj as ColumnPresetValue);
                }

            /// <summary>
            /// Non-numeric values sort before numeric ones. Two numbers compare by value, for
            /// example 2 before 10, and two non-numbers compare by display text with the current
            /// culture. A null other is not guarded.
            /// </summary>
            public int CompareTo(ColumnPresetValue other)
                {
                if (null == m_DoubleComparisonHelper && null != other.m_DoubleComparisonHelper)
                    {
                    return -1;
                    }
                else
                    {
                    if (null != m_DoubleComparisonHelper &&
                        null != other.m_DoubleComparisonHelper)
                        {
                        if (m_DoubleComparisonHelper > other.m_DoubleComparisonHelper)
                            {
                            return 1;
                            }
                        else if (m_DoubleComparisonHelper < other.m_DoubleComparisonHelper)
                            {
                            return -1;
                            }
                        else
                            {
                            return 0;
                            }
                        }
                    else if (null != m_DoubleComparisonHelper)
                        {
                        return 1;
                        }
                    else
                        {
                        return String.Compare(DisplayValue, other.DisplayValue);
                        }
                    }
                }

            #endregion


            private Double? m_DoubleComparisonHelper;
            }

        #endregion
        }
    }
