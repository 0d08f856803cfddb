namespace BRANELOR.Cyrarex.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using BRANELOR.Cyrarex.Util;
    using BRANELOR.Cyrarex.Util.IO;

    /// <summary>
    /// Item which can be edited.
    /// </summary>
    [TemplatePart(Type = typeof(TextBox), Name = TextBoxName)]
    public partial class EditableItem : UserControl
    {
        /// <summary>
        /// Must match the x:Name of the TextBox in the IsEditable template; OnApplyTemplate and
        /// UpdateTextFromEdit look the box up by this name.
        /// </summary>
        private const string TextBoxName = "PART_TextBox";

        private readonly Collection<ValidationRule> validationRules;
        /// <summary>
        /// One key per instance, so repeated template applications schedule a single delayed
        /// selection for this item rather than one per call.
        /// </summary>
        private readonly Guid validationDelayRunGuid;

        /// <summary>
        /// A dependency property definition of the IsEdting state.
        /// </summary>
        /// <remarks>
        /// Set to <c>true</c> to start interactive editing of the Text.
        /// </remarks>
        public static DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(EditableItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsEditableChanged));

        /// <summary>
        /// Defines the <see cref="KeepExtension"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty KeepExtensionProperty = DependencyProperty.Register(
            "KeepExtension",
            typeof(bool),
            typeof(EditableItem),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Defines the <see cref="Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(EditableItem),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        /// <summary>
        /// Private so only the template's TextBox binds to it; it holds the text being typed so
        /// Text changes only when an edit is committed.
        /// </summary>
        private static DependencyProperty editValueProperty = DependencyProperty.Register(
            "EditValue",
            typeof(string),
            typeof(EditableItem),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// A dependency property definition of the IgnoreFocus state.
        /// </summary>
        /// <remarks>
        /// Set to <c>true</c> to allow the first click of the on the item to start editing.
        /// </remarks>
        public static DependencyProperty IgnoreFocusProperty = DependencyProperty.Register("IgnoreFocus", typeof(bool), typeof(EditableItem));

        /// <summary>
        /// Defines the <see cref="EditOnDoubleClick"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditOnDoubleClickProperty = DependencyProperty.Register(
            "EditOnDoubleClick",
            typeof(bool),
            typeof(EditableItem),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Defines the <see cref="EditOnSingleClick"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditOnSingleClickProperty = DependencyProperty.Register(
            "EditOnSingleClick",
            typeof(bool),
            typeof(EditableItem),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The event raised when the <see cref="Text"/> changed.
        /// </summary>
        private event EventHandler textChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditableItem"/> class.
        /// </summary>
        public EditableItem()
        {
            // The key is created before InitializeComponent because applying the template can
            // already schedule work under it.
            this.validationDelayRunGuid = Guid.NewGuid();
            this.validationRules = new Collection<ValidationRule>();
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the EditItem is currently in edit mode.
        /// </summary>
        public bool IsEditable
        {
            get { return (bool)this.GetValue(IsEditableProperty); }
            set { this.SetValue(IsEditableProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the original text's file extension should be kept intact and not editable.
        /// </summary>
        /// <value>
        /// <c>true</c> to keep original text's file extension; otherwise, <c>false</c>.
        /// </value>
        public bool KeepExtension
        {
            get { return (bool)this.GetValue(KeepExtensionProperty); }
            set { this.SetValue(KeepExtensionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text of the item.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets the validation rules.
        /// </summary>
        /// <value>
        /// The validation rules.
        /// </value>
        public Collection<ValidationRule> ValidationRules
        {
            get { return this.validationRules; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the first click of the mouse button while the item is in focus start the editing.
        /// </summary>
        public bool IgnoreFocus
        {
            get { return (bool)this.GetValue(IgnoreFocusProperty); }
            set { this.SetValue(IgnoreFocusProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the editing is started with a double click.
        /// </summary>
        /// <value>
        /// <c>true</c> to start with double click; otherwise, <c>false</c>.
        /// </value>
        public bool EditOnDoubleClick
        {
            get { return (bool)this.GetValue(EditOnDoubleClickProperty); }
            set { this.SetValue(EditOnDoubleClickProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the editing is started with a single click.
        /// </summary>
        /// <value>
        /// <c>true</c> to a single click; otherwise, <c>false</c>.
        /// </value>
        public bool EditOnSingleClick
        {
            get { return (bool)this.GetValue(EditOnSingleClickProperty); }
            set { this.SetValue(EditOnSingleClickProperty, value); }
        }

        /// <summary>
        /// Triggered when the <see cref="Text"/> change.
        /// </summary>
        public event EventHandler TextChanged
        {
            add { this.textChanged += value; }
            remove { this.textChanged -= value; }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // With no rules the TextBox binding is left untouched; without KeepExtension as well,
            // there is nothing to do here.
            if (this.ValidationRules.Count <= 0 && !this.KeepExtension)
            {
                return;
            }

            var textBox = this.GetTemplateChild(TextBoxName) as TextBox;
            if (textBox != null)
            {
                BindingExpression expression = textBox.GetBindingExpression(TextBox.TextProperty);
                foreach (ValidationRule rule in this.ValidationRules)
                {
                    // Rules go onto the existing binding of the new TextBox, and the IsEditable
                    // trigger creates a fresh TextBox each time. The rules therefore take effect
                    // only if the template is applied after they were added.
                    expression.ParentBinding.ValidationRules.Add(rule);
                }

                if (this.KeepExtension && CommonOperations.IsValidPath(this.Text, false) && Path.HasExtension(this.Text))
                {
                    // Deferred because OnTextBoxLoaded later selects the whole text; running
                    // afterwards narrows the selection to the name, e.g. "data.csv" selects only
                    // "data" (4 characters).
                    ThreadingUtil.DelayRun(this.validationDelayRunGuid, this, () => this.SelectFileNameWithinText(textBox));
                }
            }
        }

        /// <summary>
        /// Leaving edit mode removes the focused TextBox, so focus is taken back by the control
        /// itself and not lost.
        /// </summary>
        private static void OnIsEditableChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var labelledItem = sender as EditableItem;
            if (labelledItem != null && labelledItem.IsEditable == false && labelledItem.IsKeyboardFocusWithin)
            {
                FocusHelper.TryFocus(labelledItem);
            }
        }

        private static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var labelledItem = sender as EditableItem;
            if (labelledItem != null && labelledItem.textChanged != null)
            {
                labelledItem.textChanged(labelledItem, EventArgs.Empty);
            }
        }

        private string EditValue
        {
            get { return (string)this.GetValue(editValueProperty); }
            set { this.SetValue(editValueProperty, value); }
        }

        private void OnTextBlockMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            // Unless IgnoreFocus is set, the first click only focuses the control through
            // OnMouseDown, and a later click starts editing. Single-click takes precedence over
            // double-click when both are set.
            if (this.IgnoreFocus || this.IsFocused)
            {
                if (this.EditOnSingleClick)
                {
                    this.IsEditable = true;
                }
                else if (this.EditOnDoubleClick && e.ClickCount == 2)
                {
                    this.IsEditable = true;
                }
            }
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            if (key == Key.Enter)
            {
                var element = sender as DependencyObject;
                if (element != null)
                {
                    // While validation reports an error, Enter leaves the box in edit mode. The
                    // key is still marked handled so it does not reach the parent.
                    if ((bool)element.GetValue(Validation.HasErrorProperty) == false)
                    {
                        this.UpdateTextFromEdit();
                    }
                }

                e.Handled = true;
            }
            else if (key == Key.Escape)
            {
                this.IsEditable = false;
                this.EditValue = this.Text;
                e.Handled = true;
            }
            else if (key == Key.Subtract)
            {
                // The key is marked handled first, so the box never inserts the character itself.
                // The dash is inserted here by hand at the caret. For example, caret 2 in "ab"
                // gives "ab-" with the caret at 3.
                e.Handled = true;

                var textbox = sender as TextBox;
                if (textbox != null)
                {
                    int caretIndex = textbox.CaretIndex;
                    this.EditValue = this.EditValue.Insert(textbox.CaretIndex, "-");
                    textbox.CaretIndex = caretIndex + 1;
                }
            }
        }

        private void OnTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Each edit session starts from the committed Text, not from any left-over EditValue.
            this.EditValue = this.Text;

            FocusHelper.TryFocus(textBox);

            // The whole text is selected so typing replaces it. With KeepExtension, the delayed
            // call scheduled in OnApplyTemplate then narrows this selection.
            textBox.SelectionStart = 0;
            textBox.SelectionLength = textBox.Text.Length;
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var element = sender as UIElement;
            if (element == null)
            {
                return;
            }

            // An invalid entry is reverted to the committed text before the delayed commit runs,
            // so nothing invalid is written to Text.
            if ((bool)element.GetValue(Validation.HasErrorProperty))
            {
                this.EditValue = this.Text;
            }

            // Deferred so focus changes caused by this loss of focus settle first.
            // UpdateTextFromEdit returns early if editing has already ended, for example after
            // Escape.
            ThreadingUtil.DelayRun(this, this.UpdateTextFromEdit);
        }

        /// <summary>
        /// Not calling base and not marking the event handled; the click only moves keyboard focus
        /// to the control, which the focus check in OnTextBlockMouseDown relies on.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            FocusHelper.TryFocus(this);
        }

        private void UpdateTextFromEdit()
        {
            if (!this.IsEditable)
            {
                return;
            }

            // UpdateTarget pulls the value back from a bound source. If the source rejected or
            // altered the value, Text no longer matches EditValue and editing stays open.
            this.Text = this.EditValue;
            BindingExpression binding = BindingOperations.GetBindingExpression(this, TextProperty);
            if (binding != null)
            {
                binding.UpdateTarget();
            }

            if (this.Text == this.EditValue)
            {
                this.IsEditable = false;
                return;
            }

            // The value was not accepted, so the TextBox is focused again for the user to correct
            // it.
            var elementToRefocus = this.GetTemplateChild(TextBoxName) as TextBox;
            if (elementToRefocus != null)
            {
                FocusHelper.TryFocus(elementToRefocus);
            }
        }

        private void SelectFileNameWithinText(TextBox textBox)
        {
            textBox.SelectionStart = 0;
            textBox.SelectionLength = Path.GetFileNameWithoutExtension(this.Text).Length;
        }
    }
}
