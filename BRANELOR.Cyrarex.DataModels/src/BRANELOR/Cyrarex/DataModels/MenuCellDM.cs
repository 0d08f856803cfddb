/*
 * Exposes one menu storage row item as a bindable cell model. Reads pass straight through to the
 * storage item, while writes to Value go into it after smart-character replacement and mark the
 * cell dirty, which OnSetDirtyFlag hands up to the parent row. The constructor subscribes to four
 * storage events and OnDispose removes the same four handlers. Value changes reach ValueChanged
 * subscribers at once, while property-change notifications are handed to ThreadingUtil.DelayRun on
 * the Dispatcher under per-cell keys.
 */
using System;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Units;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.DataModels
{
    public class MenuCellDM : DataModelBase
    {
        private AccessMonitor m_activeChangeMonitor;
        /// <summary>
        /// Property names for change notifications, matching the strings passed to
        /// SendPropertyChanged below.
        /// </summary>
        public const string PropValue = "Value";
        public const string PropEvaluatedValue = "EvaluatedValue";
        public const string PropDisplayValue = "DisplayValue";
        public const string PropHasValue = "HasValue";
        public const string PropIsValid = "IsValid";
        private MenuStorageRowItem m_targetMenuItem;
        private MenuRowDM m_parentRow;
        public const string PropIssue = "Issue";

        /// <summary>
        /// Per-cell keys given to ThreadingUtil.DelayRun; IsValid and Issue notifications share
        /// invalidChangedGuid.
        /// </summary>
        private Guid valueChangedGuid = Guid.NewGuid();
        private Guid invalidChangedGuid = Guid.NewGuid();
        private Guid evaluatedValueChangedGuid = Guid.NewGuid();

        internal MenuCellDM(MenuStorageRowItem item)
        {
            m_activeChangeMonitor = new AccessMonitor(true);
            SetTargetMenuItem(item);
            // The cell is marked Valid before it has a parent row; AssignParentRow sets the same
            // state again when the row is attached.
            State = ModelStates.Valid;
            GetStorageItem().EvaluatedValueChanged += EvaluatedValueChanged;
            GetStorageItem().ValueChanged += MenuItem_ValueChanged;
            GetStorageItem().IsValidChanged += MenuItem_IsValidChanged;
            GetStorageItem().IssueChanged += MenuItem_IssueChanged;
        }

        public string Value
        {
            get { return GetStorageItem().Value; }
            set
            {
                // Equal values skip the write and the dirty flag entirely.
                if (value != GetStorageItem().Value)
                {
                    using (m_activeChangeMonitor.StartAccess())
                    {
                        GetStorageItem().Value = value.ReplaceSmartCharacters();
                        IsDirty = true;
                    }
                }
            }
        }

        public string EvaluatedValue
        {
            get { return GetStorageItem().EvaluatedValue; }
        }

        public string DisplayValue
        {
            get { return GetStorageItem().OptionListDisplayValue; }
        }

        public bool HasValue
        {
            // An empty string counts as no value, the same as null.
            get { return !string.IsNullOrEmpty(Value); }
        }

        public string DefaultValue
        {
            get { return GetStorageItem().DefaultValue; }
        }

        public string DefaultValueForDisplay
        {
            get { return GetStorageItem().DefaultValueForDisplay; }
        }

        public bool HasDefaultValue
        {
            get { return !string.IsNullOrEmpty(GetStorageItem().DefaultValue); }
        }

        public bool IsValid
        {
            get { return GetStorageItem().IsValid; }
        }

        internal MenuStorageRowItem GetStorageItem()
        {
            return m_targetMenuItem;
        }

        private void SetTargetMenuItem(MenuStorageRowItem item)
        {
            m_targetMenuItem = item;
        }

        public MenuRowDM ParentRow
        {
            get { return m_parentRow; }
        }

        /// <summary>
        /// Only the first parent row sticks; later calls, including ones with a different row, are
        /// ignored.
        /// </summary>
        internal void AssignParentRow(MenuRowDM parentRow)
        {
            if (m_parentRow == null)
            {
                m_parentRow = parentRow;
                State = ModelStates.Valid;
            }
        }

        public bool HasUnits
        {
            get { return GetStorageItem().Units != null; }
        }

        public UnitsDescription Units
        {
            get { return GetStorageItem().Units; }
        }

        public UnitSystem UnitSystem
        {
            get { return GetStorageItem().UnitSystem; }
        }

        public string Issue
        {
            get { return GetStorageItem().Issue; }
        }

        public event EventHandler<ValueChangedEventArgs<string>> ValueChanged;

        /// <summary>
        /// Removes the four handlers the constructor attached, so the storage item stops calling
        /// into a disposed cell.
        /// </summary>
        protected override void OnDispose()
        {
            GetStorageItem().EvaluatedValueChanged -= EvaluatedValueChanged;
            GetStorageItem().ValueChanged -= MenuItem_ValueChanged;
            GetStorageItem().IsValidChanged -= MenuItem_IsValidChanged;
            GetStorageItem().IssueChanged -= MenuItem_IssueChanged;
        }

        /// <summary>
        /// Hands the cell's dirty flag to its parent row and then clears it, so a cell with no row
        /// just loses the flag.
        /// </summary>
        protected override void OnSetDirtyFlag()
        {
            if (IsDirty && ParentRow != null)
            {
                ParentRow.IsDirty = true;
            }
            IsDirty = false;
        }

        private void EvaluatedValueChanged(object sender, EventArgs e)
        {
            ThreadingUtil.DelayRun(evaluatedValueChangedGuid, Dispatcher, () => SendPropertyChanged("EvaluatedValue"));
        }

        private void MenuItem_ValueChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // The ValueChanged event is raised right away with the storage's old and new values;
            // the property notifications go through DelayRun.
            RaiseValueChangedEvent(e.OldValue, e.NewValue);
            ThreadingUtil.DelayRun(valueChangedGuid, Dispatcher, SendValueChanged);
        }

        private void MenuItem_IsValidChanged(object sender, EventArgs e)
        {
            // Shares its DelayRun key with MenuItem_IssueChanged.
            ThreadingUtil.DelayRun(invalidChangedGuid, Dispatcher, SendIsValidChanged);
        }

        private void MenuItem_IssueChanged(object sender, EventArgs e)
        {
            ThreadingUtil.DelayRun(invalidChangedGuid, Dispatcher, SendIssueChanged);
        }

        private void RaiseValueChangedEvent(string oldValue, string newValue)
        {
            // Skipped when nobody has subscribed.
            if (ValueChanged != null)
            {
                ValueChanged(this, new ValueChangedEventArgs<string>(oldValue, newValue));
            }
        }

        private void SendValueChanged()
        {
            // Raises both Value and DisplayValue, since DisplayValue is read from the same storage
            // item.
            SendPropertyChanged("Value");
            SendPropertyChanged("DisplayValue");
            if (DisplayValue != GetStorageItem().OptionListDisplayValue)
                SendPropertyChanged("DisplayValue");
        }

        private void SendIsValidChanged()
        {
            SendPropertyChanged("IsValid");
        }

        private void SendIssueChanged()
        {
            SendPropertyChanged("Issue");
        }
    }
}
