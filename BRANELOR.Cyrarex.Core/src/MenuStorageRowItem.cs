/*
 * Holds one cell of a menu row: its raw Value, the EvaluatedValue worked out from it against the
 * top container's evaluated parameters, and the IsValid and Issue results of checking that value
 * against its SlotDefinition. Each of these raises its own change event only when the stored value
 * really changes. Setting Value runs Evaluate and then ValidateConstraints. The order matters,
 * because validation reads EvaluatedValue and is skipped until an evaluation has marked the cell
 * evaluated. Both steps do nothing while the cell has no top container or that container is
 * temporary, and both run again when the top container changes.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Units;

namespace BRANELOR.Cyrarex.Core
{
	[Serializable, XmlRoot(ElementName = "Item", Namespace = "", IsNullable = false)]
	[XmlType(AnonymousType = true)]
	public class MenuStorageRowItem : StorageContentBase<GuiFileStorage>
	{
		/// <summary>
		/// Per-cell lock held while Evaluate, ValidateConstraints and the list checks read
		/// TopContainer; ValidateListContent takes it again inside ValidateConstraints, which works
		/// because a C# lock is reentrant on the same thread.
		/// </summary>
		private readonly Object _topContainerAccessLock = new Object();

		/// <summary>
		/// For the XML serializer.
		/// </summary>
		private MenuStorageRowItem()
		{
		}

		/// <summary>
		/// A cell read from a saved file gets its slot when its row joins its menu.
		/// </summary>
		internal void SetSlotDefinition(SlotDefinition SlotDef)
		{
			_slotDef = SlotDef;
		}

		public MenuStorageRowItem(SlotDefinition SlotDef)
		{
			_slotDef = SlotDef;

			// Clear sets Value to empty without evaluating it and marks the cell valid and
			// Indeterminate, so a new cell starts with no issue.
			Clear();
		}

		#region Behavior

		public string DefaultValue
		{
			get
			{
				return _slotDef.Default;
			}
		}

		public string DefaultValueForDisplay
		{
			get
			{
				// Translating needs both an option list and a default; a default keyword found in
				// the list is shown as that option's User text, and otherwise the raw default
				// comes back.
				if ((_slotDef.OptionList != null) && (_slotDef.Default != null))
				{
					return _slotDef.KeywordValueToMenuValue(_slotDef.Default);
				}
				else
				{
					return _slotDef.Default;
				}
			}
		}

		public string OptionListDisplayValue
		{
			get
			{
				// Null here marks a slot with no option list; with a list, a value matching no
				// keyword comes back unchanged from KeywordValueToMenuValue.
				if (_slotDef.OptionList != null)
				{
					return _slotDef.KeywordValueToMenuValue(this.Value);
				}
				else
				{
					return null;
				}
			}
		}

		#endregion

		#region EvaluatedValue

		public event EventHandler EvaluatedValueChanged;

		private string _evaluatedValue;

		[XmlAttribute(AttributeName = "EvaluatedValue")]
		public string EvaluatedValue
		{
			get
			{
				return _evaluatedValue;
			}
		}

		private void SetEvaluatedValue(string Value)
		{
			// Writing the same string again raises no event; string != compares by value, not by
			// reference.
			if (_evaluatedValue != Value)
			{
				_evaluatedValue = Value;

				SendEvent(EvaluatedValueChanged);
			}
		}

		#endregion

		#region Value

		public event EventHandler<ValueChangedEventArgs<String>> ValueChanged;

		private void OnValueChanged(String OldValue, String NewValue)
		{
			var F = ValueChanged;

			if (F != null)
			{
				F(this, new ValueChangedEventArgs<String>(OldValue, NewValue));
			}
		}

		private string _value;

		[XmlAttribute(AttributeName = "Value")]
		public String Value
		{
			get
			{
				return _value;
			}

			set
			{
				// Only a real change notifies and re-evaluates, so assigning the current value
				// again does nothing.
				if (_value != value)
				{
					string _oldValue = _value;
					_value = value;
					OnValueChanged(_oldValue, _value);

					// Evaluate must come first: ValidateConstraints reads EvaluatedValue and
					// returns early unless an evaluation has set _isEvaluated.
					Evaluate();
					ValidateConstraints();
				}
			}
		}

		#endregion

		#region IsValid

		public event EventHandler IsValidChanged;

		private bool _isValid;

		[XmlAttribute(AttributeName = "IsValid")]
		public bool IsValid
		{
			get
			{
				return _isValid;
			}
			set
			{
				if (_isValid != value)
				{
					_isValid = value;

					SendEvent(IsValidChanged);
				}
			}
		}

		#endregion

		#region Issue

		public event EventHandler IssueChanged;

		private String _issue;

		[XmlAttribute(AttributeName = "Issue")]
		public string Issue
		{
			get
			{
				return _issue;
			}
		}

		private void SetIssue(String Value)
		{
			if (_issue != Value)
			{
				_issue = Value;

				SendEvent(IssueChanged);
			}
		}

		#endregion

		private MenuItemStates _state;

		internal MenuItemStates GetState()
		{
			return _state;
		}

		internal void SetState(MenuItemStates value)
		{
			_state = value;
		}

		private bool _enabled;

		internal bool GetEnabled()
		{
			return _enabled;
		}

		internal void SetEnabled(bool value)
		{
			_enabled = value;
		}

		private string _parentSectionName;

		private SlotDefinition _slotDef;

		#region SlotDef properties

		public string Description
		{
			get
			{
				return _slotDef.Description;
			}
		}

		public bool DimensionSpecified
		{
			get
			{
				return _slotDef.DimensionSpecified;
			}
		}

		public KeywordEntrySyntaxDimension Dimension
		{
			get
			{
				return _slotDef.Dimension;
			}
		}

		[XmlIgnore]
		public UnitSystem UnitSystem
		{
			get
			{
				if (this.TopContainer == null)
				{
					// Without a top container the enum's default value is returned.
					return default(UnitSystem);
				}
				else
				{
					return this.TopContainer.UnitSystem;
				}
			}
		}

		public UnitsDescription Units
		{
			get
			{
				return _slotDef.Units;
			}
		}

		public ConstraintList Constraint
		{
			get
			{
				return _slotDef.Constraint;
			}
		}

		#endregion

		#region Map

		internal void Map(MenuStorageRowItem source)
		{
			// When the source value equals the current one the setter does nothing, so the next
			// two calls make sure the cell is evaluated and checked in every case before it is
			// marked Mapped.
			Value = source.Value;

			Evaluate();
			ValidateConstraints();
			this.SetState(MenuItemStates.Mapped);
		}

		#endregion

		#region Clear

		internal void Clear()
		{
			SetEvaluatedValue(string.Empty);

			// Writing _value directly skips the setter's Evaluate and ValidateConstraints;
			// ValueChanged is still raised, even when the value was already empty.
			string oldVal = this.Value;
			_value = string.Empty;
			OnValueChanged(oldVal, this.Value);

			IsValid = true;

			SetIssue(String.Empty);

			this.SetState(MenuItemStates.Indeterminate);
		}

		#endregion

		#region Evaluate Constraints

		private bool _isEvaluated = false;

		internal void Evaluate()
		{
			string evaluatedValue = this.Value;

			// Set before the readiness check, so a cell whose container is absent or temporary
			// still counts as evaluated; EvaluateCommon later overwrites this flag through its out
			// parameter.
			_isEvaluated = true;
			IsValid = true;

			lock (_topContainerAccessLock)
			{
				try
				{
					// On this early return EvaluatedValue keeps what it held before, for example
					// the empty string set by Clear.
					if ((TopContainer == null) ||
						(TopContainer.IsTemporary) ||
						(TopContainer.EvaluatedParameters == null) ||
						(this.Value == null))
					{
						return;
					}
					//Evaluate the item
					bool isValid;
					string reason;
					bool isReplacementNeeded;

					// A slot without a dimension passes 0 as the dimension.
					evaluatedValue = StorageConstraintHelper.EvaluateCommon(this.Value, TopContainer.EvaluatedParameters, this.UnitSystem, this.DimensionSpecified ? this.Dimension : 0, out isValid, out _isEvaluated, out reason, out isReplacementNeeded);

					IsValid = isValid;
					// A valid result leaves the previous Issue in place; ValidateConstraints is
					// what clears it.
					if (!isValid)
					{
						SetIssue(reason);
					}

					SetEvaluatedValue(evaluatedValue);
				}
				catch (Exception exc)
				{
					// Any failure marks the cell unevaluated, so ValidateConstraints returns early
					// and the exception message stays as the issue.
					_isEvaluated = false;
					IsValid = false;
					SetIssue(exc.Message);
				}
			}
		}

		#endregion

		#region Validate Constraints

		internal void ValidateConstraints()
		{
			lock (_topContainerAccessLock)
			{
				if ((TopContainer == null) ||
					(TopContainer.IsTemporary) ||
					(TopContainer.ConstraintHelper == null) ||
					(!_isEvaluated))
				{
					return;
				}

				if (GetEnabled())
				{
					this.IsValid = false;
					SetIssue("Item is disabled.");
					return;
				}

				// Fallback text used when a branch below marks the cell invalid without supplying
				// its own message.
				string issue = "Unknown error.";

				if (string.IsNullOrEmpty(this.EvaluatedValue))
				{
					if (_slotDef.Optional == SlotDefinitionOptional.ExceptInFirst)
					{
						MenuStorageRow row = this.GetParent<MenuStorageRow>();
						int match = row == null ? -1 : row.GetRowIndex();

						this.IsValid = match != 0;
						issue = "Cannot be empty when not the first match pattern in a section with multiple match patterns.";
					}
					else if (_slotDef.Optional == SlotDefinitionOptional.Required)
					{
						// An empty Required value passes when the slot has a default, or when the
						// empty value itself is an option keyword; Optional values not named here
						// keep IsValid as Evaluate left it.
						IsValid = ((DefaultValue != null) || ((this.EvaluatedValue != null) && ((_slotDef.OptionList != null) && (_slotDef.OptionList.FirstOrDefault(e => e.Keyword == this.EvaluatedValue) != null))));
					}
				}
				else
				{
					// A constraint list takes precedence over an option list; a slot with both is
					// checked only against its constraints.
					if (_slotDef.IsConstrained)
					{
						if (_slotDef.ValidateAs == SlotDefinitionValidateAs.SimpleList)
						{
							IsValid = ValidateListContent(ref issue);
						}
						else if (_slotDef.ValidateAs == SlotDefinitionValidateAs.ListWithGenStartEnd)
						{
							IsValid = ValidateListWithGenStartEndContent(ref issue);
						}
						else
						{
							issue = "Invalid {" + _slotDef.Constraint.Description;
							IsValid = _slotDef.Constraint.Validate(this._parentSectionName, this.EvaluatedValue, TopContainer.ConstraintHelper);
						}
					}
					else if ((_slotDef.OptionList != null) && (_slotDef.OptionList.FirstOrDefault(e => e.Keyword == this.EvaluatedValue) == null))
					{
						// This keyword match is exact and case-sensitive, unlike the trimmed,
						// case-insensitive lookup used for display.
						issue = "Invalid option.";
						IsValid = false;
					}
					else
					{
						IsValid = true;
					}
				}

				// Clears the issue whenever the cell ends up valid, including a message left
				// behind by Evaluate.
				SetIssue(IsValid ? String.Empty : issue);
			}
		}

		private bool ValidateListContent(ref string Issue)
		{
			return ValidateListContent(ref Issue, false);
		}

		private bool ValidateListWithGenStartEndContent(ref string Issue)
		{
			return ValidateListContent(ref Issue, true);
		}

		private bool ValidateListContent(ref string Issue, bool DoHandleGenSplitValues)
		{
			lock (_topContainerAccessLock)
			{
				if ((TopContainer == null) ||
					 (TopContainer.IsTemporary) ||
					 ((TopContainer.ConstraintHelper) == null) ||
					 (!_isEvaluated))
				{
					// Returning false here leaves Issue as the caller's fallback text.
					return false;
				}

				// Empty items from the split are skipped below, but they still count in
				// items.Length when the message is chosen.
				string[] items = DataLineParser.UseParserToSplitSimpleList(this.EvaluatedValue, false);

				string[] genSplitValues = null;
				int count;

				bool valid = true;

				foreach (string item in items)
				{
					if (item == string.Empty)
					{
						continue;
					}

					bool shouldDoRegularItemValidation = true;

					if (DoHandleGenSplitValues)
					{
						genSplitValues = MenuGenSplitter.Split(item);
						count = genSplitValues.Length;
						// An item that splits into two or three parts is checked by its first two
						// parts only; e.g. three parts validates parts 0 and 1 and ignores the
						// third, while one part, or four or more, validates the whole item.
						shouldDoRegularItemValidation = (count < 2) || ((count > 3));
					}

					if (shouldDoRegularItemValidation)
					{
						// Using &= instead of returning early keeps checking every item; the
						// result is false if any one of them fails.
						valid &= this._slotDef.Constraint.Validate(this._parentSectionName, item, this.TopContainer.ConstraintHelper);
					}
					else
					{
						bool isValid1 = this._slotDef.Constraint.Validate(this._parentSectionName, genSplitValues[0], this.TopContainer.ConstraintHelper);
						bool isValid2 = this._slotDef.Constraint.Validate(this._parentSectionName, genSplitValues[1], this.TopContainer.ConstraintHelper);

						valid &= isValid1 && isValid2;
					}
				}

				if (!valid)
				{
					if (items.Length == 1)
					{
						Issue = "Invalid {" + this._slotDef.Constraint.Description;
					}
					else
					{
						Issue = "One or more invalid {" + this._slotDef.Constraint.Description;
					}
				}

				return valid;
			}
		}

		#endregion

		#region Display

		/// <summary>
		/// The tooltip shows the cell's issue: checks the value again.
		/// </summary>
		internal void UpdateTooltip()
		{
			ValidateConstraints();
		}

		/// <summary>
		/// The highlight follows the evaluated value: evaluates the cell again and checks it (a cell
		/// is checked only once evaluated).
		/// </summary>
		internal void UpdateHighLight()
		{
			Evaluate();
			ValidateConstraints();
		}

		#endregion

		#region Container Management

		protected override Boolean IsValidParent(IStorageContainer value)
		{
			// A cell accepts only a MenuStorageRow as its parent; UpdateTopContainer likewise
			// reads its parent as a row.
			return value is MenuStorageRow;
		}

		protected override void OnTopContainerChanged()
		{
			// Caches the section name that constraint checks receive; if any link of the row, menu
			// and section chain is missing, the previous name is kept.
			var seg = this.GetParent<MenuStorageRow>()?.GetParent<MenuStorage>()?.GetParent<GuiFileSectionStorage>();
			if (seg != null)
			{
				_parentSectionName = seg.Name;
			}

			// A new top container can bring other evaluated parameters and another constraint
			// helper, so the cell is evaluated and checked again.
			Evaluate();
			ValidateConstraints();
		}

		internal override void UpdateTopContainer()
		{
			if (this.Parent == null)
			{
				this.TopContainer = null;
			}
			else
			{
				MenuStorageRow parent = this.GetParent<MenuStorageRow>();
				// The container is assigned only when it differs from the row's.
				if (TopContainer != parent.TopContainer)
				{
					TopContainer = parent.TopContainer;
				}
			}
		}

		#endregion
	}
}
