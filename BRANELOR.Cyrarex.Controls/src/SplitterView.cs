/*
 * Hosts two content panels separated by an embedded Splitter and lays them out side by side or
 * stacked, keeping each panel's size as a GridLength dependency property. When a template is
 * applied, OnApplyTemplate first restores sizes, orientation and mode from application settings.
 * It then binds the template's row and column definitions two-way to those size properties, binds
 * the splitter's titles to the ViewTitle of each panel's content, and attaches the routed command
 * handlers. Size and orientation changes recompute the two expanded flags, and those flags pick
 * the splitter's expand icon. Setting IsActive to false writes the current layout back to
 * settings.
 */
namespace BRANELOR.Cyrarex.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Controls.Primitives;
    using System.Xml.Serialization;
    using System.IO;
    using System.Windows.Markup;
    using System.Windows.Resources;
    using System.Windows.Threading;
    using System.Collections.ObjectModel;

    using BRANELOR.Cyrarex.Util;
    using BRANELOR.Cyrarex.Util.CommandSystem;

    [TemplatePart(Name = PART_SPLITTER, Type = typeof(Splitter))]
    [TemplatePart(Name = PART_PRIMARYPANEL, Type = typeof(Decorator))]
    [TemplatePart(Name = PART_SECONDARYPANEL, Type = typeof(Decorator))]
    [TemplatePart(Name = PART_PRIMARYCONTENT, Type = typeof(ContentControl))]
    [TemplatePart(Name = PART_GRID, Type = typeof(Grid))]
    [TemplatePart(Name = PART_SECONDARYCONTENT, Type = typeof(ContentControl))]
    public partial class SplitterView : Control
    {
        /// <summary>
        /// Defines some commands that are available to this element.
        /// </summary>
        static SplitterView()
        {
            // Registered with a default of true and no change callback.
            IsLayoutPersistentProperty = DependencyProperty.Register(
                "IsLayoutPersistent", typeof(Boolean), typeof(SplitterView),
                new FrameworkPropertyMetadata(true));

            // Defaults to Horizontal. A change re-derives both expanded flags and the expand icon,
            // because Orientation decides whether the heights or the widths are examined.
            OrientationProperty = DependencyProperty.Register(
                "Orientation", typeof(SplitterOrientations), typeof(SplitterView),
                new FrameworkPropertyMetadata(SplitterOrientations.Horizontal,
                    OnSplitterOrientationChanged));

            // Defaults to Advanced. ToggleSplitterModeExecuted copies the embedded Splitter's mode
            // into this property, and LoadSettings and SaveSettings persist it.
            SplitterModeProperty = DependencyProperty.Register(
                "SplitterMode", typeof(SplitterModes), typeof(SplitterView),
                new FrameworkPropertyMetadata(SplitterModes.Advanced));

            // Used to show the active window of splitter view
            IsActiveProperty = DependencyProperty.Register(
                IsActiveString, typeof(Boolean), typeof(SplitterView),
                new FrameworkPropertyMetadata(false, OnIsActiveChanged));

            // Registered without metadata, so it defaults to null and no callback runs when it
            // changes; the same holds for SecondarySection below.
            PrimarySectionProperty = DependencyProperty.Register(
                "PrimarySection", typeof(object), typeof(SplitterView));

            SecondarySectionProperty = DependencyProperty.Register(
                "SecondarySection", typeof(object), typeof(SplitterView));

            // All four size properties share OnSplitterSizeChanged. Any change recomputes
            // IsPrimaryViewExpanded and IsSecondaryViewExpanded, whether it comes from code, from
            // LoadSettings or from the two-way grid bindings made in CreateTemplateBindings.
            PrimaryWidthProperty = DependencyProperty.Register(
                "PrimaryWidth", typeof(GridLength), typeof(SplitterView),
                new FrameworkPropertyMetadata(OnSplitterSizeChanged));

            SecondaryWidthProperty = DependencyProperty.Register(
                "SecondaryWidth", typeof(GridLength), typeof(SplitterView),
                new FrameworkPropertyMetadata(OnSplitterSizeChanged));

            PrimaryHeightProperty = DependencyProperty.Register(
                "PrimaryHeight", typeof(GridLength), typeof(SplitterView),
                new FrameworkPropertyMetadata(OnSplitterSizeChanged));

            SecondaryHeightProperty = DependencyProperty.Register(
                "SecondaryHeight", typeof(GridLength), typeof(SplitterView),
                new FrameworkPropertyMetadata(OnSplitterSizeChanged));

            // Both expanded flags default to false. Their change callback only refreshes the
            // expand icon and never touches the size properties, so these flags report layout
            // rather than drive it.
            IsPrimaryViewExpandedProperty = DependencyProperty.Register(
                "IsPrimaryViewExpanded", typeof(Boolean), typeof(SplitterView),
                new FrameworkPropertyMetadata(OnExpandedStateChanged));

            IsSecondaryViewExpandedProperty = DependencyProperty.Register(
                "IsSecondaryViewExpanded", typeof(Boolean), typeof(SplitterView),
                new FrameworkPropertyMetadata(OnExpandedStateChanged));

            // No collection is created at registration, so UserCommands stays null until a caller
            // assigns one.
            UserCommandsProperty = DependencyProperty.Register(
                "UserCommands", typeof(ObservableCollection<CommandModel>), typeof(SplitterView));

            // The commands are static and shared by every SplitterView. Each instance attaches its
            // own handlers in CreateCommandBindings, and routing delivers an invocation to the
            // view whose bindings it reaches.
            SwapPanelsCommand = new RoutedUICommand(
                "Swap panels", "SwapPanels", typeof(SplitterView));

            ExpandPanelCommand = new RoutedUICommand(
                "Maximize Panel", "ExpandPanel", typeof(SplitterView));

            ToggleOrientationCommand = new RoutedUICommand(
                "Toggle Orientation",         // Text
                "ToggleOrientation",          // Name
                typeof(SplitterView));        // Owner

            // SelectPanel accepts an optional string parameter: "Left" or "Top" selects the
            // primary panel, "Right" or "Bottom" selects the secondary one, and no parameter moves
            // focus to the other panel.
            SelectPanelCommand = new RoutedUICommand(
                "Select Panel", "SelectPanel", typeof(SplitterView));

            ToggleSplitterModeCommand = new RoutedUICommand(
                "Toggle Splitter Mode", "ToggleSplitterMode", typeof(SplitterView));

            // Register ourselves as a 'templated parent'
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SplitterView),
                new FrameworkPropertyMetadata(typeof(SplitterView)));
        }

        /// <summary>
        /// Initializes a new instance of the SplitterView.
        /// </summary>
        public SplitterView()
        {
            // Start both axes at an even 1*:1* split; for example, 400 px of width gives 200 px to
            // each panel. Each assignment runs OnSplitterSizeChanged, and once all four values are
            // 1* both expanded flags end up false.
            this.PrimaryWidth = new GridLength(1, GridUnitType.Star);
            this.SecondaryWidth = new GridLength(1, GridUnitType.Star);
            this.PrimaryHeight = new GridLength(1, GridUnitType.Star);
            this.SecondaryHeight = new GridLength(1, GridUnitType.Star);
        }

        /// <summary>
        /// Gets or sets whether the state of the SplitterView is saved (and restored
        /// during the next program execution).
        /// </summary>
        public Boolean IsLayoutPersistent
        {
            get
            {
                return (Boolean)this.GetValue(IsLayoutPersistentProperty);
            }

            set
            {
                this.SetValue(IsLayoutPersistentProperty, value);
            }
        }

        /// <summary>
        /// Registered with Orientation to be notified when the Orientation changes.
        /// </summary>
        /// <param name="obj">The object on which the property changed.</param>
        /// <param name="e">Additional context about the property change.</param>
        static void OnSplitterOrientationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The flags are recomputed first and the icon refreshed afterwards. The icon is
            // refreshed here even if neither flag changed, because the choice of icon also depends
            // on Orientation.
            SplitterView view = obj as SplitterView;
            if (view != null)
            {
                view.UpdateExpandedState();
                view.UpdateExpandIcon();
            }
        }

        /// <summary>
        /// Gets or sets the orientation of the SplitterView.
        /// </summary>
        public SplitterOrientations Orientation
        {
            get
            {
                return (SplitterOrientations)this.GetValue(OrientationProperty);
            }

            set
            {
                this.SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the mode used by the embedded <see cref="Splitter"/>.
        /// </summary>
        public SplitterModes SplitterMode
        {
            get
            {
                return (SplitterModes)this.GetValue(SplitterModeProperty);
            }

            set
            {
                this.SetValue(SplitterModeProperty, value);
            }
        }

        /// <summary>
        /// Only the change to false has an effect, through OnIsActiveChanged.
        /// </summary>
        public Boolean IsActive
        {
            get
            {
                return (Boolean)this.GetValue(IsActiveProperty);
            }
            set
            {
                this.SetValue(IsActiveProperty, value);
            }
        }

        /// <summary>
        /// Persists the layout each time IsActive becomes false; becoming true does nothing.
        /// SaveSettings writes fixed keys in Properties.Settings.Default, so with several views the
        /// one deactivated last decides what LoadSettings restores.
        /// </summary>
        private static void OnIsActiveChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            SplitterView view = obj as SplitterView;
            if (view != null && !view.IsActive)
            {
                view.SaveSettings();
            }
        }

        /// <summary>
        /// Gets or sets the object to display in the primary (top or left) panel.  This
        /// may be any valid XAML.
        /// </summary>
        public Object PrimarySection
        {
            get
            {
                return this.GetValue(PrimarySectionProperty);
            }

            set
            {
                this.SetValue(PrimarySectionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the object to display in the secondary (bottom or right)
        /// panel.  This may be any valid XAML.
        /// </summary>
        public Object SecondarySection
        {
            get
            {
                return this.GetValue(SecondarySectionProperty);
            }

            set
            {
                this.SetValue(SecondarySectionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the current width of the left panel.
        /// </summary>
        public GridLength PrimaryWidth
        {
            get
            {
                return (GridLength)this.GetValue(PrimaryWidthProperty);
            }

            set
            {
                this.SetValue(PrimaryWidthProperty, value);
            }
        }

        /// <summary>
        /// Registered with PrimaryWidth/SecondaryWidth/PrimaryHeight/SecondaryHeight
        /// to be notified when the size changes.
        /// </summary>
        /// <param name="obj">The object on which the property changed.</param>
        /// <param name="e">Additional context about the property change.</param>
        static void OnSplitterSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Only the flags are recomputed here. The icon update follows through
            // OnExpandedStateChanged, which the property system calls only when a flag actually
            // changes value.
            SplitterView view = obj as SplitterView;
            if (view != null)
            {
                view.UpdateExpandedState();
            }
        }

        /// <summary>
        /// Gets or sets the current width of the right panel.  This value is
        /// interpreted as if it were passed to the GridLength constructor.
        /// </summary>
        public GridLength SecondaryWidth
        {
            get
            {
                return (GridLength)this.GetValue(SecondaryWidthProperty);
            }

            set
            {
                this.SetValue(SecondaryWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the current height of the top panel.  This value is
        /// interpreted as if it were passed to the GridLength constructor.
        /// </summary>
        public GridLength PrimaryHeight
        {
            get
            {
                return (GridLength)this.GetValue(PrimaryHeightProperty);
            }

            set
            {
                this.SetValue(PrimaryHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the current height of the bottom panel.  This value is
        /// interpreted as if it were passed to the GridLength constructor.
        /// </summary>
        public GridLength SecondaryHeight
        {
            get
            {
                return (GridLength)this.GetValue(SecondaryHeightProperty);
            }

            set
            {
                this.SetValue(SecondaryHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the left panel is currently expanded (i.e., taking
        /// up the entire space of the control).
        /// </summary>
        public Boolean IsPrimaryViewExpanded
        {
            get
            {
                return (Boolean)this.GetValue(IsPrimaryViewExpandedProperty);
            }

            set
            {
                this.SetValue(IsPrimaryViewExpandedProperty, value);
            }
        }

        /// <summary>
        /// Registered with IsPrimaryViewExpanded/IsSecondaryViewExpanded to be notified
        /// when the state changes.
        /// </summary>
        /// <param name="obj">The object on which the property changed.</param>
        /// <param name="e">Additional context about the property change.</param>
        static void OnExpandedStateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SplitterView view = obj as SplitterView;
            if (view != null)
            {
                // The icon reflects both flags together, so it is rebuilt whichever flag changed.
                view.UpdateExpandIcon();
            }
        }

        /// <summary>
        /// Gets or sets whether the right panel is currently expanded (i.e., taking
        /// up the entire space of the control).
        /// </summary>
        public Boolean IsSecondaryViewExpanded
        {
            get
            {
                return (Boolean)this.GetValue(IsSecondaryViewExpandedProperty);
            }

            set
            {
                this.SetValue(IsSecondaryViewExpandedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets an ObservableCollection of CommandModel objects that will
        /// be added to the Splitter's context menu.
        /// </summary>
        public ObservableCollection<CommandModel> UserCommands
        {
            get
            {
                return (ObservableCollection<CommandModel>)this.GetValue(UserCommandsProperty);
            }
            set
            {
                this.SetValue(UserCommandsProperty, value);
            }
        }

        /// <summary>
        /// Accessors for the attached ViewTitle property. Content placed in a panel sets it on
        /// itself, and CreateTemplateBindings binds the splitter's two title properties to that
        /// value.
        /// </summary>
        public static string GetViewTitle(DependencyObject obj)
        {
            return (string)obj.GetValue(ViewTitleProperty);
        }

        public static void SetViewTitle(DependencyObject obj, string value)
        {
            obj.SetValue(ViewTitleProperty, value);
        }
        #region Private fields

        // ---------------------------------------------------------------------
        //
        //  Private fields
        //
        // ---------------------------------------------------------------------

        private GridLength previousPrimaryHeight;
        /// <summary>
        /// Sizes stored by ExpandPanelCommand just before it collapses a panel, and written back
        /// when the command is invoked again. Until a collapse has stored them they hold
        /// default(GridLength).
        /// </summary>
        private GridLength previousPrimaryWidth;
        private GridLength previousSecondaryHeight;
        private GridLength previousSecondaryWidth;
        #endregion Private fields

        #region Dependency Properties

        // ---------------------------------------------------------------------
        //
        //  Dependency Properties
        //
        // ---------------------------------------------------------------------
        #region IsLayoutPersistentProperty
        public static readonly DependencyProperty IsLayoutPersistentProperty;
        #endregion IsLayoutPersistentProperty

        #region OrientationProperty
        public static readonly DependencyProperty OrientationProperty;
        #endregion OrientationProperty

        #region SplitterModeProperty
        public static readonly DependencyProperty SplitterModeProperty;
        #endregion SplitterModeProperty

        #region IsActiveProperty
        public static readonly DependencyProperty IsActiveProperty;
        /// <summary>
        /// Name used when registering IsActive, kept as a public constant next to the property.
        /// </summary>
        public const string IsActiveString = "IsActive";
        #endregion IsActiveProperty

        #region PrimarySectionProperty
        public static readonly DependencyProperty PrimarySectionProperty;
        #endregion PrimarySectionProperty

        #region SecondarySectionProperty
        public static readonly DependencyProperty SecondarySectionProperty;
        #endregion SecondarySectionProperty

        #region PrimaryWidthProperty
        public static readonly DependencyProperty PrimaryWidthProperty;
        #endregion PrimaryWidthProperty

        #region SecondaryWidthProperty
        public static readonly DependencyProperty SecondaryWidthProperty;
        #endregion SecondaryWidthProperty

        #region PrimaryHeightProperty
        public static readonly DependencyProperty PrimaryHeightProperty;
        #endregion PrimaryHeightProperty

        #region SecondaryHeightProperty
        public static readonly DependencyProperty SecondaryHeightProperty;
        #endregion SecondaryHeightProperty

        #region IsPrimaryViewExpandedProperty
        public static readonly DependencyProperty IsPrimaryViewExpandedProperty;
        #endregion IsPrimaryViewExpandedProperty

        #region IsSecondaryViewExpandedProperty
        public static readonly DependencyProperty IsSecondaryViewExpandedProperty;
        #endregion IsSecondaryViewExpandedProperty

        #region UserCommandsProperty
        public static readonly DependencyProperty UserCommandsProperty;
        #endregion UserCommandsProperty

        #region ViewTitle
        /// <summary>
        /// Initialized inline rather than in the static constructor. C# runs static field
        /// initializers before the static constructor body, so this property exists before the
        /// others are registered.
        /// </summary>
        public static readonly DependencyProperty ViewTitleProperty =
            DependencyProperty.RegisterAttached("ViewTitle", typeof(string), typeof(SplitterView));
        #endregion ViewTitle
        #endregion Dependency Properties

        #region Protected Methods

        // ---------------------------------------------------------------------
        //
        //  Protected Methods
        //
        // ---------------------------------------------------------------------

        /// <summary>
        /// Extends Control.OnPropertyChanged to register/unregister the panels'
        /// command bindings when the panels change.
        /// </summary>
        /// <param name="e">Additional context about the property change.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // A template change replaces the PART_ elements, so the splitter and grid bindings and
            // the focus handlers are removed from the current parts first. This runs before
            // base.OnPropertyChanged, ahead of the framework's own handling of the new template,
            // and OnApplyTemplate binds the new parts later.
            if (e.Property.Name.Equals("Template"))
            {
                UnbindSplitter();
            }

            base.OnPropertyChanged(e);
        }

        #endregion Protected Methods

        #region Public Methods

        // ---------------------------------------------------------------------
        //
        //  Public Methods
        //
        // ---------------------------------------------------------------------
        /// <summary>
        /// Executes after the template has been modified, but before
        /// the template has been instantiated in the element tree.
        /// Here we register the commands.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The order matters. LoadSettings assigns sizes, orientation and mode once the
            // template parts exist, so UpdateExpandIcon inside their callbacks can find
            // PART_SPLITTER; the grid definitions are then bound to those loaded values.
            base.OnApplyTemplate();

            // Runs on every template application and overwrites any sizes, orientation or mode set
            // earlier, for example in markup.
            LoadSettings();

            CreateTemplateBindings();

            CreateCommandBindings();
        }

        /// <summary>
        /// Attached to both panels' IsKeyboardFocusWithinChanged in CreateTemplateBindings and
        /// detached in UnbindSplitter. Its only effect is writing a console message.
        /// </summary>
        protected void OnFocusedPanelChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            // The new value is the panel's IsKeyboardFocusWithin, so only the gain of focus passes
            // the check below.
            Boolean? IsFocused = e.NewValue as Boolean?;

            if (IsFocused == true && sender is ContentControl)
            {
                if (GetTemplateChild(PART_PRIMARYPANEL) as System.Windows.Controls.ContentControl == sender)
                {
                    Console.WriteLine("Setting Primary View");
                }
                else if (GetTemplateChild(PART_SECONDARYPANEL) as System.Windows.Controls.ContentControl == sender)
                {
                    Console.WriteLine("Setting Secondary View");
                }
            }
        }
        #endregion Public Methods

        #region Public properties

        // ---------------------------------------------------------------------
        //
        //  Public properties
        //
        // ---------------------------------------------------------------------
        public static RoutedUICommand SwapPanelsCommand { get; private set; }
        /// <summary>
        /// Private setters: each command is created once in the static constructor and shared by
        /// every instance.
        /// </summary>
        public static RoutedUICommand ExpandPanelCommand { get; private set; }
        public static RoutedUICommand ToggleOrientationCommand { get; private set; }
        public static RoutedUICommand SelectPanelCommand { get; private set; }
        public static RoutedUICommand ToggleSplitterModeCommand { get; private set; }
        #endregion Public properties

        #region Event Handlers

        // ---------------------------------------------------------------------
        //
        //  Event Handlers
        //
        // ---------------------------------------------------------------------

        private void ToggleOrientationExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter may be a SplitterOrientations value, or the exact, case-sensitive
            // strings "Vertical" or "Horizontal". Anything else, including null, toggles the
            // current value; for example, a null parameter while Horizontal yields Vertical.
            String _Orientation = e.Parameter as String;

            if (e.Parameter != null && e.Parameter is SplitterOrientations)
            {
                this.Orientation = (SplitterOrientations)e.Parameter;
            }
            else if (_Orientation != null &&
                "Vertical".Equals(_Orientation))
            {
                this.Orientation = SplitterOrientations.Vertical;
            }
            else if (_Orientation != null &&
                "Horizontal".Equals(_Orientation))
            {
                this.Orientation = SplitterOrientations.Horizontal;
            }
            else if (SplitterOrientations.Horizontal == this.Orientation)
            {
                this.Orientation = SplitterOrientations.Vertical;
            }
            else
            {
                this.Orientation = SplitterOrientations.Horizontal;
            }

            // Marks the routed command as handled so it travels no further up the element tree.
            e.Handled = true;
        }

        /// <summary>
        /// Called when the 'ToggleSplitterModeCommand' is invoked.
        /// </summary>
        /// <param name="sender">The Object on which the command was invoked.</param>
        /// <param name="e">Additional context about the command invocation.</param>
        private void ToggleSplitterModeExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            // Reads the embedded Splitter's current Mode and copies it into SplitterMode: Simple
            // stays Simple, and every other mode becomes Advanced. Without a PART_SPLITTER the
            // command does nothing.
            Splitter _Splitter = this.GetTemplateChild(PART_SPLITTER) as Splitter;

            // Take over the mode of the embedded Splitter.
            if (_Splitter != null)
            {
                if (_Splitter.Mode == SplitterModes.Simple)
                {
                    this.SplitterMode = SplitterModes.Simple;
                }
                else
                {
                    this.SplitterMode = SplitterModes.Advanced;
                }
            }
        }
        #endregion Event Handlers

        #region Private Methods

        // ---------------------------------------------------------------------
        //
        //  Private Methods
        //
        // ---------------------------------------------------------------------

        private void CreateCommandBindings()
        {
            // SwapPanels exchanges the two Decorators' visual children, not the PrimarySection and
            // SecondarySection values. Those properties keep their values while the panels show
            // each other's content.
            this.CommandBindings.Add(new CommandBinding(
                SwapPanelsCommand,
                delegate(Object sender, ExecutedRoutedEventArgs e)
                {
                    Decorator _PrimaryPanel, _SecondaryPanel;

                    _SecondaryPanel = this.GetTemplateChild(PART_SECONDARYPANEL) as Decorator;
                    _PrimaryPanel = this.GetTemplateChild(PART_PRIMARYPANEL) as Decorator;

                    if (_SecondaryPanel == null || _PrimaryPanel == null)
                    {
                        return;
                    }

                    // Both children are captured before either panel is cleared.
                    UIElement current = _SecondaryPanel.Child;
                    UIElement newValue = _PrimaryPanel.Child;

                    // Title bindings and focus handlers are removed so they can be rebuilt against
                    // the swapped children.
                    this.UnbindSplitter();

                    // A UIElement can have only one parent. Both Child slots must be empty before
                    // reassignment; giving the secondary panel its new child while the primary
                    // panel still held it would throw.
                    _PrimaryPanel.Child = null;
                    _SecondaryPanel.Child = null;

                    _SecondaryPanel.Child = newValue;
                    _PrimaryPanel.Child = current;

                    // Rebuilding makes the titles follow the moved content. For example, after a
                    // swap, RightOrTopTitle reads the ViewTitle of the content that was in the
                    // primary panel.
                    this.CreateTemplateBindings();
                }
            ));

            // Toggles between collapsing one panel and restoring the sizes saved before that
            // collapse. It works on heights when Horizontal and on widths when Vertical.
            this.CommandBindings.Add(new CommandBinding(
                ExpandPanelCommand,
                delegate(Object sender, ExecutedRoutedEventArgs e)
                {
                    if (SplitterOrientations.Horizontal == this.Orientation)
                    {
                        // A zero primary height counts as already collapsed and brings back the
                        // saved pair. Otherwise the current heights are saved and the primary row
                        // becomes 0*, so the secondary row fills the height. For example, 2*:1*
                        // becomes 0*:1*, UpdateExpandedState then reports the secondary view as
                        // expanded, and the next invocation restores 2*:1*.
                        if (this.PrimaryHeight.Value == 0)
                        {
                            this.PrimaryHeight = previousPrimaryHeight;
                            this.SecondaryHeight = previousSecondaryHeight;
                        }
                        else
                        {
                            this.previousPrimaryHeight = this.PrimaryHeight;
                            this.previousSecondaryHeight = this.SecondaryHeight;

                            this.PrimaryHeight = new GridLength(0, GridUnitType.Star);
                            this.SecondaryHeight = new GridLength(1, GridUnitType.Star);
                        }
                    }
                    else if (SplitterOrientations.Vertical == this.Orientation)
                    {
                        // Vertical checks the secondary width and collapses the secondary column
                        // instead, so the primary panel fills the width. For example, 1*:3*
                        // becomes 1*:0*, IsPrimaryViewExpanded becomes true, and invoking again
                        // restores 1*:3*.
                        if (this.SecondaryWidth.Value == 0)
                        {
                            this.PrimaryWidth = previousPrimaryWidth;
                            this.SecondaryWidth = previousSecondaryWidth;
                        }
                        else
                        {
                            this.previousPrimaryWidth = this.PrimaryWidth;
                            this.previousSecondaryWidth = this.SecondaryWidth;

                            this.PrimaryWidth = new GridLength(1, GridUnitType.Star);
                            this.SecondaryWidth = new GridLength(0, GridUnitType.Star);
                        }
                    }
                }
            ));

            this.CommandBindings.Add(new CommandBinding(
                ToggleOrientationCommand,
                this.ToggleOrientationExecuted
            ));

            this.CommandBindings.Add(new CommandBinding(
                SelectPanelCommand,
                delegate(Object sender, ExecutedRoutedEventArgs e)
                {
                    String param = e.Parameter as String;
                    Decorator panelToSelect = null;

                    // An explicit parameter picks a panel by side name. "Left" and "Top" both mean
                    // primary, "Right" and "Bottom" both mean secondary, and any other string
                    // selects nothing.
                    if (param != null)
                    {
                        if (param.Equals("Left") || param.Equals("Top"))
                        {
                            panelToSelect = this.GetTemplateChild(PART_PRIMARYPANEL) as Decorator;
                        }
                        else if (param.Equals("Right") || param.Equals("Bottom"))
                        {
                            panelToSelect = this.GetTemplateChild(PART_SECONDARYPANEL) as Decorator;
                        }
                    }
                    else
                    {
                        // With no parameter, focus moves to whichever panel does not currently
                        // hold keyboard focus. If neither panel holds it, nothing is selected.
                        Decorator primaryPanel = this.GetTemplateChild(PART_PRIMARYPANEL) as Decorator;
                        Decorator secondaryPanel = this.GetTemplateChild(PART_SECONDARYPANEL) as Decorator;

                        if (primaryPanel.IsKeyboardFocusWithin)
                        {
                            panelToSelect = secondaryPanel;
                        }
                        else if (secondaryPanel.IsKeyboardFocusWithin)
                        {
                            panelToSelect = primaryPanel;
                        }
                    }

                    // A panel that already has focus somewhere inside it is skipped, so the
                    // focused element within it stays focused instead of focus moving to the
                    // panel's child.
                    if (panelToSelect != null && !panelToSelect.IsKeyboardFocusWithin)
                    {
                        FocusHelper.TryFocus(panelToSelect.Child);
                    }
                }
            ));

            this.CommandBindings.Add(new CommandBinding(
                ToggleSplitterModeCommand,
                this.ToggleSplitterModeExecuted
            ));
        }

        /// <summary>
        /// Called after the template is expanded to connect the sub-components
        /// of the style together.
        /// </summary>
        private void CreateTemplateBindings()
        {
            // The title bindings take each panel's current ContentControl child's Content as their
            // source. They therefore track whatever sits in each panel at the moment of this call,
            // which is why SwapPanels rebuilds them.
            Decorator secondaryPanel = GetTemplateChild(PART_SECONDARYPANEL) as Decorator;
            Decorator primaryPanel = GetTemplateChild(PART_PRIMARYPANEL) as Decorator;
            Splitter splitter = this.GetTemplateChild(PART_SPLITTER) as Splitter;

            if (secondaryPanel != null && primaryPanel != null && splitter != null)
            {
                Binding titleBinding = new Binding();

                // Set the bindings to the Titlebar values
                titleBinding.Path = new PropertyPath(ViewTitleProperty);
                // The secondary panel's content feeds RightOrTopTitle and the primary panel's
                // content feeds LeftOrBottomTitle. The cast result is used directly, so this
                // relies on each panel's child being a ContentControl.
                titleBinding.Source = (secondaryPanel.Child as ContentControl).Content;
                BindingOperations.SetBinding(splitter, Splitter.RightOrTopTitleProperty, titleBinding);
                // The focus handler is added on each call. The swap path calls UnbindSplitter
                // before calling this again, so the handler is not added twice there.
                secondaryPanel.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(OnFocusedPanelChanged);

                titleBinding = new Binding();
                titleBinding.Path = new PropertyPath(ViewTitleProperty);
                titleBinding.Source = (primaryPanel.Child as ContentControl).Content;
                BindingOperations.SetBinding(splitter, Splitter.LeftOrBottomTitleProperty, titleBinding);
                primaryPanel.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(OnFocusedPanelChanged);
            }

            RowDefinition top = this.GetTemplateChild(PART_TOPROWDEFINTION) as RowDefinition;
            RowDefinition bottom = this.GetTemplateChild(PART_BOTTOMROWDEFINITION) as RowDefinition;
            ColumnDefinition left = this.GetTemplateChild(PART_LEFTCOLUMNDEFINTION) as ColumnDefinition;
            ColumnDefinition right = this.GetTemplateChild(PART_RIGHTCOLUMNDEFINTION) as ColumnDefinition;

            // All four definitions must be found before any is bound. Rows and columns are bound
            // regardless of orientation.
            if (top != null && bottom != null && left != null && right != null)
            {
                Binding _Binding;

                // The bindings are two-way. A resize of a row or column writes back into the size
                // property and so reaches OnSplitterSizeChanged, and setting a property resizes
                // the grid. This control is the explicit Source, so the binding does not depend on
                // DataContext.
                _Binding = new Binding("PrimaryHeight");
                _Binding.Source = this;
                _Binding.Mode = BindingMode.TwoWay;
                top.SetBinding(RowDefinition.HeightProperty, _Binding);

                _Binding = new Binding("SecondaryHeight");
                _Binding.Source = this;
                _Binding.Mode = BindingMode.TwoWay;
                bottom.SetBinding(RowDefinition.HeightProperty, _Binding);

                _Binding = new Binding("PrimaryWidth");
                _Binding.Source = this;
                _Binding.Mode = BindingMode.TwoWay;
                left.SetBinding(ColumnDefinition.WidthProperty, _Binding);

                _Binding = new Binding("SecondaryWidth");
                _Binding.Source = this;
                _Binding.Mode = BindingMode.TwoWay;
                right.SetBinding(ColumnDefinition.WidthProperty, _Binding);
            }
        }

        /// <summary>
        /// Undoes CreateTemplateBindings. Each part is checked for null on its own, so the parts
        /// that are present are cleaned up even when others are absent.
        /// </summary>
        private void UnbindSplitter()
        {
            Splitter splitter = this.GetTemplateChild(PART_SPLITTER) as Splitter;
            if (splitter != null)
            {
                // ClearAllBindings removes every binding on the target, not only the ones
                // CreateTemplateBindings added; the same applies to the grid definitions below.
                System.Windows.Data.BindingOperations.ClearAllBindings(splitter);
            }

            Decorator secondaryPanel = GetTemplateChild(PART_SECONDARYPANEL) as Decorator;
            if (secondaryPanel != null)
            {
                // Removing a freshly created delegate works because delegate equality compares
                // target and method, so this detaches the handler added in CreateTemplateBindings.
                secondaryPanel.IsKeyboardFocusWithinChanged -= new DependencyPropertyChangedEventHandler(OnFocusedPanelChanged);
            }

            Decorator primaryPanel = GetTemplateChild(PART_PRIMARYPANEL) as Decorator;
            if(primaryPanel != null)
            {
                primaryPanel.IsKeyboardFocusWithinChanged -= new DependencyPropertyChangedEventHandler(OnFocusedPanelChanged);
            }

            RowDefinition row1 = this.GetTemplateChild(PART_TOPROWDEFINTION) as RowDefinition;
            if (row1 != null)
            {
                System.Windows.Data.BindingOperations.ClearAllBindings(row1);
            }

            RowDefinition row2 = this.GetTemplateChild(PART_BOTTOMROWDEFINITION) as RowDefinition;
            if (row2 != null)
            {
                System.Windows.Data.BindingOperations.ClearAllBindings(row2);
            }

            ColumnDefinition column1 = this.GetTemplateChild(PART_LEFTCOLUMNDEFINTION) as ColumnDefinition;
            if (column1 != null)
            {
                System.Windows.Data.BindingOperations.ClearAllBindings(column1);
            }

            ColumnDefinition column2 = this.GetTemplateChild(PART_RIGHTCOLUMNDEFINTION) as ColumnDefinition;
            if (column2 != null)
            {
                System.Windows.Data.BindingOperations.ClearAllBindings(column2);
            }
        }

        /// <summary>
        /// Called when the size of a panel has changed, and we need to update the
        /// IsPrimaryViewExpanded/IsSecondaryViewExpanded properties.
        /// </summary>
        private void UpdateExpandedState()
        {
            // A panel counts as expanded when its own size is positive and the other's is zero.
            // Only GridLength.Value is compared, not the unit. For example, with Horizontal, 0*:1*
            // gives primary false and secondary true, 1*:1* gives both false, and 0:0 also gives
            // both false.
            if (SplitterOrientations.Vertical == this.Orientation)
            {
                this.IsPrimaryViewExpanded = this.PrimaryWidth.Value > 0 &&
                    this.SecondaryWidth.Value == 0;
                this.IsSecondaryViewExpanded = this.PrimaryWidth.Value == 0 &&
                    this.SecondaryWidth.Value > 0;
            }
            else
            {
                this.IsPrimaryViewExpanded = this.PrimaryHeight.Value > 0 &&
                    this.SecondaryHeight.Value == 0;
                this.IsSecondaryViewExpanded = this.PrimaryHeight.Value == 0 &&
                    this.SecondaryHeight.Value > 0;
            }
        }

        /// <summary>
        /// Call when IsPrimaryViewExpanded/IsSecondaryViewExpanded changes, so
        /// that the Splitter updates the expand icon for both parts.
        /// </summary>
        private void UpdateExpandIcon()
        {
            // Does nothing until the template provides PART_SPLITTER, so calls triggered from the
            // constructor or before OnApplyTemplate have no effect.
            Splitter splitter = this.GetTemplateChild(PART_SPLITTER) as Splitter;
            if (splitter == null)
            {
                return;
            }

            String uriIcon = String.Empty;
            // When Horizontal the icon depends only on IsSecondaryViewExpanded, and when Vertical
            // only on IsPrimaryViewExpanded. This matches which panel ExpandPanelCommand reports
            // as expanded in each orientation.
            if (this.Orientation == SplitterOrientations.Horizontal)
            {
                if (this.IsSecondaryViewExpanded)
                {
                    uriIcon = "/BRANELOR.Cyrarex.Controls;component/Icons/Expand_Right.png";
                }
                else
                {
                    uriIcon = "/BRANELOR.Cyrarex.Controls;component/Icons/Expand_Left.png";
                }
            }
            else
            {
                if (this.IsPrimaryViewExpanded)
                {
                    uriIcon = "/BRANELOR.Cyrarex.Controls;component/Icons/Expand_Bottom.png";
                }
                else
                {
                    uriIcon = "/BRANELOR.Cyrarex.Controls;component/Icons/Expand_Top.png";
                }
            }
            // The path uses WPF's "assembly;component" resource form as a relative URI. A new
            // BitmapImage is created on every call.
            splitter.ExpandIcon = new BitmapImage(new Uri(uriIcon, UriKind.Relative));
        }

        /// <summary>
        /// Restore the previous state of the SplitterView.
        /// </summary>
        private void LoadSettings()
        {
            // Reads the six persisted values in order, and each assignment fires its change
            // callback. If any read or assignment throws, every value falls back to a default,
            // including those already loaded, so no partial restore remains.
            try
            {
                this.PrimaryWidth = Properties.Settings.Default.SplitterView_PrimaryWidth;
                this.PrimaryHeight = Properties.Settings.Default.SplitterView_PrimaryHeight;
                this.SecondaryWidth = Properties.Settings.Default.SplitterView_SecondaryWidth;
                this.SecondaryHeight = Properties.Settings.Default.SplitterView_SecondaryHeight;
                this.Orientation = Properties.Settings.Default.SplitterView_Orientation;
                this.SplitterMode = Properties.Settings.Default.SplitterView_Mode;
            }
            catch (System.Exception)
            {
                // The fallback values match the constructor and the registered defaults: an even
                // 1* split on both axes, Horizontal and Advanced.
                GridLength defaultHeight, defaultWidth;

                defaultHeight = defaultWidth = new GridLength(1, GridUnitType.Star);
                this.SecondaryHeight = this.SecondaryWidth = defaultWidth;
                this.PrimaryHeight = this.PrimaryWidth = defaultWidth;
                this.Orientation = SplitterOrientations.Horizontal;
                this.SplitterMode = SplitterModes.Advanced;
            }
        }

        /// <summary>
        /// Save away the settings so we can restore the state of the
        /// splitter view when the next program runs.
        /// </summary>
        private void SaveSettings()
        {
            // Writes the same six keys LoadSettings reads, then calls SettingsSaver.SaveSettings.
            // All instances share these keys, so the most recent save overwrites earlier ones.
            Properties.Settings.Default.SplitterView_PrimaryWidth = this.PrimaryWidth;
            Properties.Settings.Default.SplitterView_PrimaryHeight = this.PrimaryHeight;
            Properties.Settings.Default.SplitterView_SecondaryWidth = this.SecondaryWidth;
            Properties.Settings.Default.SplitterView_SecondaryHeight = this.SecondaryHeight;
            Properties.Settings.Default.SplitterView_Orientation = this.Orientation;
            Properties.Settings.Default.SplitterView_Mode = this.SplitterMode;
            SettingsSaver.SaveSettings();
        }
        #endregion Private Methods
    }
}
