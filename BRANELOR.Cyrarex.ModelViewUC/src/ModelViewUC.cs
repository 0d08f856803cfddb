namespace BRANELOR.Cyrarex.Controls
{
    using BRANELOR.Cyrarex.DataModels;
    using BRANELOR.Cyrarex.Util;
    using BRANELOR.Cyrarex.Util.CommandSystem;
    using System;
    using System.Collections.ObjectModel;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Xml.Linq;

    /// <summary>
    /// Displays a visual model in four view panes, with controls for animating
    /// dynamic results.
    /// </summary>
    public partial class ModelViewUC : UserControl
    {
        #region Commands

        private BRANELOR.Cyrarex.Util.CommandSystem.CommandCollection _commands;

        /// <summary>
        /// Simple wrapper for external consumers; it assumes that the control will 
        /// be used to display only one element.
        /// </summary>
        public ReadOnlyObservableCollection<CommandModel> Commands
        {
            get
            {
                // Returns null rather than an empty collection so that consumers can detect that
                // no commands are registered.
                if (_commands.Commands.Count > 0)
                {
                    return _commands.Commands;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Simple wrapper for external consumers; it assumes that the control will 
        /// be used to display only one element.
        /// </summary>
        public ReadOnlyObservableCollection<CommandModel> MenuCommands
        {
            get
            {
                if (_commands.MenuCommands.Count > 0)
                {
                    return _commands.MenuCommands;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Simple wrapper for external consumers; it assumes that the control will 
        /// be used to display only one element.
        /// </summary>
        public ReadOnlyObservableCollection<CommandModel> ToolBarCommands
        {
            get
            {
                if (_commands.ToolBarCommands.Count > 0)
                {
                    return _commands.ToolBarCommands;
                }
                else
                {
                    return null;
                }
            }
        }

        private FirstFrameCommand _firstFrameCommand;

        /// <summary>
        /// Gets the command that moves to the first frame.
        /// </summary>
        public FirstFrameCommand FirstFrameCommand
        {
            get { return _firstFrameCommand; }
        }

        internal void OnFirstFrameCommand()
        {
            DynamicCurrentTime = DynamicStartTime;
        }

        private LastFrameCommand _lastFrameCommand;

        /// <summary>
        /// Gets the command that moves to the last frame.
        /// </summary>
        public LastFrameCommand LastFrameCommand
        {
            get { return _lastFrameCommand; }
        }

        internal void OnLastFrameCommand()
        {
            DynamicCurrentTime = DynamicEndTime;
        }

        private PrevFrameCommand _prevFrameCommand;

        /// <summary>
        /// Gets the command that moves to the previous frame.
        /// </summary>
        public PrevFrameCommand PrevFrameCommand
        {
            get { return _prevFrameCommand; }
        }

        internal void OnPrevFrameCommand()
        {
            if (DataModel == null)
            {
                return;
            }

            DynamicCurrentTime = DataModel.FindFrameBeforeTime(DynamicCurrentTime);
        }

        private NextFrameCommand _nextFrameCommand;

        /// <summary>
        /// Gets the command that moves to the next frame.
        /// </summary>
        public NextFrameCommand NextFrameCommand
        {
            get { return _nextFrameCommand; }
        }

        internal void OnNextFrameCommand()
        {
            if (DataModel == null)
            {
                return;
            }

            DynamicCurrentTime = DataModel.FindFrameAfterTime(DynamicCurrentTime);
        }

        private ShowHideElementSetsCommand _showHideElementSetsCommand;

        /// <summary>
        /// Gets the command that shows the element set visibility dialog.
        /// </summary>
        public ShowHideElementSetsCommand ShowHideElementSetsCommand
        {
            get { return _showHideElementSetsCommand; }
        }

        internal void OnShowHideElementSetsCommand()
        {
            // With no element sets there is nothing to show or hide, so the dialog is not opened.
            if (DataModel == null
                || DataModel.VisualSystemModel == null
                || DataModel.VisualSystemModel.GetNumElementSets() < 1)
            {
                return;
            }

            // Create the dialog, position it, and open it
            ElementSetVisibilityDialog vsd = new ElementSetVisibilityDialog(DataModel.VisualSystemModel, ActiveImageControl.Content);
            // Opened at the mouse pointer and nudged up by PopupOffsetY.
            vsd.Placement = PlacementMode.Mouse;
            vsd.VerticalOffset = PopupOffsetY;
            vsd.IsOpen = true;
        }

        private ShowElementColourDialogCommand _showElementColourDialogCommand;

        /// <summary>
        /// Gets the command that shows the element colour dialog.
        /// </summary>
        public ShowElementColourDialogCommand ShowElementColourDialogCommand
        {
            get { return _showElementColourDialogCommand; }
        }

        internal void OnShowElementColourDialogCommand()
        {
            if (DataModel == null
                || DataModel.VisualSystemModel == null
                || DataModel.VisualSystemModel.GetNumElementSets() < 1)
            {
                return;
            }

            ElementColourDialog.ShowElementColourDialog(ActiveImageControl);
        }

        private DisplacementScalingCommand _displacementScalingCommand;

        /// <summary>
        /// Gets the command that shows the displacement scaling dialog.
        /// </summary>
        public DisplacementScalingCommand DisplacementScalingCommand
        {
            get { return _displacementScalingCommand; }
        }

        internal void OnDisplacementScalingCommand()
        {
            if (DataModel == null)
            {
                return;
            }

            DisplacementScalingDialog.ShowDisplacementScalingDialog(this);
        }

        private ShowPaneSelectionDialogCommand _paneSelectionCommand;

        /// <summary>
        /// Gets the command that shows the pane selection dialog.
        /// </summary>
        public ShowPaneSelectionDialogCommand PaneSelectionCommand
        {
            get { return _paneSelectionCommand; }
        }

        internal void OnShowPaneSelectionDialogCommand()
        {
            PaneSelectionPopup.ShowPaneSelectionDialog(MultiPane);
        }

        private ShowSavedCameraPositionsDialogCommand _cameraPositionsCommand;

        /// <summary>
        /// Gets the command that shows the saved camera positions dialog.
        /// </summary>
        public ShowSavedCameraPositionsDialogCommand CameraPositionsCommand
        {
            get { return _cameraPositionsCommand; }
        }

        internal void OnShowSavedCameraPositionsDialog()
        {
            SavedCameraViewsDialog.ShowSavedCameraPositionsDialog(this);
        }

        private ShowAllPanesDrawSettingsDialogCommand _allPanesDrawSettingsCommand;

        /// <summary>
        /// Gets the command that shows the draw settings dialog for all panes.
        /// </summary>
        public ShowAllPanesDrawSettingsDialogCommand AllPanesDrawSettingsCommand
        {
            get { return _allPanesDrawSettingsCommand; }
        }

        internal void OnShowAllPanesDrawSettingsDialogCommand()
        {
            AllPanesDrawSettingsDialog.ShowAllPanesDrawSettingsDialog(this);
        }

        public string SaveCurrentActivePaneCameraPosition(string name)
        {
            if (ActiveImageControl == null || ActiveImageControl.Content == null || SavedCameraProvider == null)
            {
                return null;
            }

            BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispViewCameraDetails details = new BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispViewCameraDetails();
            // If the pane cannot supply its camera details, nothing is saved and null is returned,
            // as when there is no pane or provider.
            if (!ActiveImageControl.Content.GetCameraDetails(ref details))
            {
                return null;
            }

            return SavedCameraProvider.SaveCameraPosition(name, details);
        }

        public void RestoreActivePaneCameraPosition(string name)
        {
            if (ActiveImageControl == null || ActiveImageControl.Content == null || SavedCameraProvider == null)
            {
                return;
            }

            // Restoring a name the provider does not hold does nothing.
            if (System.Linq.Enumerable.Contains(SavedCameraProvider.CameraPositionNames, name))
            {
                ActiveImageControl.Content.SetCameraDetails(SavedCameraProvider.GetCameraPosition(name));
            }
        }

        public void DeleteSavedCameraPosition(string name)
        {
            if (SavedCameraProvider == null)
            {
                return;
            }

            SavedCameraProvider.DeleteCameraPosition(name);
        }

        #endregion

        #region ZView image creation

        /// <summary>
        /// Offset of popup in Y direction; usually, this value will be equal to the height of the popup.
        /// </summary>
        private const int PopupOffsetY = -8;

        /// <summary>
        /// The display properties dependency property
        /// </summary>
        public static readonly DependencyProperty ActiveImageControlProperty =
            DependencyProperty.Register("ActiveImageControl", typeof(BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage),
            typeof(ModelViewUC),
            new UIPropertyMetadata(OnChangedActiveImageControl));

        /// <summary>
        /// Convenience function to get a pointer to the current image control that is receiving
        /// mouse events for view manipulations.
        /// </summary>
        /// <value>
        /// The image control that is associated with the currently active <see cref="ModelViewPane"/>.
        /// </value>
        public BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage ActiveImageControl
        {
            get { return GetValue(ActiveImageControlProperty) as BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage; }
            set { SetValue(ActiveImageControlProperty, value); }
        }

        /// <summary>
        /// The first display window. By default, this is the Start View.
        /// </summary>
        public static readonly DependencyProperty ImageControl0Property =
            DependencyProperty.Register("ImageControl0", typeof(BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage),
            typeof(ModelViewUC),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets or sets the image control0.
        /// </summary>
        /// <value>The image control0.</value>
        public BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage ImageControl0
        {
            get { return GetValue(ImageControl0Property) as BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage; }
            set { SetValue(ImageControl0Property, value); }
        }

        /// <summary>
        /// The second display window. By default, this is the Side View.
        /// </summary>
        public static readonly DependencyProperty ImageControl1Property =
            DependencyProperty.Register("ImageControl1", typeof(BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage),
            typeof(ModelViewUC),
            new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets or sets the image control1.
        /// </summary>
        /// <value>The image control1.</value>
        public BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage ImageControl1
        {
            get { return GetValue(ImageControl1Property) as BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage; }
            set { SetValue(ImageControl1Property, value); }
        }

        /// <summary>
        /// The third display window. By default, this is the Top View.
        /// </summary>
        public static readonly DependencyProperty ImageControl2Property =
            DependencyProperty.Register("ImageControl2", typeof(BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage),
            typeof(ModelViewUC),
            new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets or sets the image control2.
        /// </summary>
        /// <value>The image control2.</value>
        public BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage ImageControl2
        {
            get { return GetValue(ImageControl2Property) as BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage; }
            set { SetValue(ImageControl2Property, value); }
        }

        /// <summary>
        /// The fourth display window. By default, this is the Isometric View.
        /// </summary>
        public static readonly DependencyProperty ImageControl3Property =
            DependencyProperty.Register("ImageControl3", typeof(BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage),
            typeof(ModelViewUC),
            new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets or sets the image control3.
        /// </summary>
        /// <value>The image control3.</value>
        public BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage ImageControl3
        {
            get { return GetValue(ImageControl3Property) as BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage; }
            set { SetValue(ImageControl3Property, value); }
        }

        /// <summary>
        /// Reference to the implementation object which handles borders, view manipulations, et cetera.
        /// </summary>
        public static readonly DependencyProperty DataModelProperty =
             DependencyProperty.Register("DataModel", typeof(ModelVisualDM),
             typeof(ModelViewUC),
             new FrameworkPropertyMetadata(
                (object)null,
                new PropertyChangedCallback(OnChangedDataModel)));

        /// <summary>
        /// Gets or sets the data model.
        /// </summary>
        /// <value>The data model.</value>
        public ModelVisualDM DataModel
        {
            get
            {
                return GetValue(DataModelProperty) as ModelVisualDM;
            }
            set
            {
                SetValue(DataModelProperty, value);
            }
        }

        /// <summary>
        /// Handles changes to the <see cref="ModelViewUC.DataModel"/> property.
        /// </summary>
        /// <param name="o">The data model instance.</param>
        /// <param name="args">The property changed event args.</param>
        private static void OnChangedDataModel(DependencyObject o,
                                               DependencyPropertyChangedEventArgs args)
        {
            ModelViewUC mv = o as ModelViewUC;

            if (mv != null)
            {
                ModelVisualDM oldValue = args.OldValue as ModelVisualDM;
                ModelVisualDM newValue = args.NewValue as ModelVisualDM;
                if (oldValue != null)
                {
                    // Unhooks from the old model first so that its later notifications cannot
                    // overwrite this control's state.
                    oldValue.PropertyChanged -= mv.OnDMPropertyChanged;

                    // Although this clear operation would happen automatically
                    // on Window close, we do this to reduce the chances of 
                    // memory leaks.
                    if (mv.ImageControl0 != null)
                    {
                        BindingOperations.ClearBinding(mv.ImageControl0,
                                                       BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty);
                    }
                    if (mv.ImageControl1 != null)
                    {
                        BindingOperations.ClearBinding(mv.ImageControl1,
                                                       BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty);
                    }
                    if (mv.ImageControl2 != null)
                    {
                        BindingOperations.ClearBinding(mv.ImageControl2,
                                                       BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty);
                    }
                    if (mv.ImageControl3 != null)
                    {
                        BindingOperations.ClearBinding(mv.ImageControl3,
                                                       BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty);
                    }
                }

                if (newValue != null)
                {
                    // Initialize the new data model
                    Binding b = new Binding("VisualSystemModel")
                    {
                        Source = newValue,
                        Mode = BindingMode.OneWay,
                    };
                    // Image controls are null until OnApplyTemplate runs. A model set before then
                    // is bound to them there instead.
                    if (mv.ImageControl0 != null)
                    {
                        BindingOperations.SetBinding(mv.ImageControl0,
                                                     BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty,
                                                     b);
                    }
                    if (mv.ImageControl1 != null)
                    {
                        BindingOperations.SetBinding(mv.ImageControl1,
                                                     BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty,
                                                     b);
                    }
                    if (mv.ImageControl2 != null)
                    {
                        BindingOperations.SetBinding(mv.ImageControl2,
                                                     BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty,
                                                     b);
                    }
                    if (mv.ImageControl3 != null)
                    {
                        BindingOperations.SetBinding(mv.ImageControl3,
                                                     BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty,
                                                     b);
                    }

                    // The saved speed is applied only on the first attachment. Replacing one model
                    // with another keeps the speed currently set on the control.
                    if (oldValue == null)
                    {
                        // Set the dynamic animation speed...the DynamicAnimationSpeed property was NOT set,
                        // we grab it from the settings instance.
                        mv.DynamicAnimationSpeed = ModelView.Properties.Settings.Default.ViewModel_DynamicAnimationSpeed;
                    }
                    // The new model runs at the control's speed, also when the assignment above did
                    // not change the speed and so did not pass it on.
                    newValue.DynamicAnimationSpeed = mv.DynamicAnimationSpeed;

                    // Make sure we hook up to the data model details...
                    newValue.PropertyChanged += mv.OnDMPropertyChanged;

                    // Calculate which UI elements need to change
                    mv.DynamicResultsAvailable = newValue.DynamicResultsAvailable;

                    // Setting these times resets the custom range to the full range and re-clamps
                    // the cursor through their change handlers.
                    mv.DynamicStartTime = newValue.DynamicStartTime;
                    mv.DynamicEndTime = newValue.DynamicEndTime;
                }
                else
                {
                    // No data model, no dynamic results.
                    mv.DynamicResultsAvailable = false;
                }
            }
        }

        /// <summary>
        /// <para><b>Dependency property: </b><see cref="ModelViewUC.DynamicAnimationSpeed"/></para>
        /// <para>Sets/gets the dynamic animation speed.  This is the amount of time 
        /// taken to move between each frame in the dynamic model, and is measured in 
        /// simulation time-steps (not seconds).</para>
        /// </summary>
        public static readonly DependencyProperty DynamicAnimationSpeedProperty =
            DependencyProperty.Register("DynamicAnimationSpeed", typeof(float), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(
                    new PropertyChangedCallback(OnChangedDynamicAnimationSpeed)));

        /// <summary>
        /// Sets the dynamic animation speed
        /// </summary>
        public float DynamicAnimationSpeed
        {
            get
            {
                return (float)GetValue(DynamicAnimationSpeedProperty);
            }
            set
            {
                SetValue(DynamicAnimationSpeedProperty, value);
            }
        }

        private static void OnChangedDynamicAnimationSpeed(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).HandleChangedDynamicAnimationSpeed();
        }

        private void HandleChangedDynamicAnimationSpeed()
        {
            if (DataModel != null)
            {
                DataModel.DynamicAnimationSpeed = DynamicAnimationSpeed;
            }
            // Each change is written to the settings so that the next control attached to a model
            // starts with this speed.
            ModelView.Properties.Settings.Default.ViewModel_DynamicAnimationSpeed = DynamicAnimationSpeed;
        }

        /// <summary>
        /// <para><b>Dependency property: </b><see cref="ModelViewUC.DynamicResultsAvailable"/></para>
        /// <para>Sets/gets whether the current visual model has dynamic results available.</para>
        /// </summary>
        public static readonly DependencyProperty DynamicResultsAvailableProperty =
            DependencyProperty.Register("DynamicResultsAvailable", typeof(bool), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Sets whether dynamic results are available.
        /// </summary>
        public bool DynamicResultsAvailable
        {
            get
            {
                return (bool)GetValue(DynamicResultsAvailableProperty);
            }
            set
            {
                SetValue(DynamicResultsAvailableProperty, value);
            }
        }

        /// <summary>
        /// <para><b>Dependency property: </b><see cref="ModelViewUC.DynamicStartTime"/></para>
        /// <para>Sets/gets the start time for the current dynamic model.</para>
        /// </summary>
        public static readonly DependencyProperty DynamicStartTimeProperty =
            DependencyProperty.Register("DynamicStartTime", typeof(float), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(0f, new PropertyChangedCallback(OnChangedDynamicStartTime)));

        /// <summary>
        /// Sets the start time of the dynamics model.
        /// </summary>
        public float DynamicStartTime
        {
            get
            {
                return (float)GetValue(DynamicStartTimeProperty);
            }
            set
            {
                SetValue(DynamicStartTimeProperty, value);
            }
        }

        private static void OnChangedDynamicStartTime(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).HandleChangedDynamicStartTime();
        }

        private void HandleChangedDynamicStartTime()
        {
            // Resetting the custom start to the model start discards any earlier user trim of the
            // start whenever the model's start changes.
            CustomStartTime = DynamicStartTime;
            SnapDynamicCurrentTimeToRange();
        }

        /// <summary>
        /// <para><b>Dependency property: </b><see cref="ModelViewUC.DynamicEndTime"/></para>
        /// <para>Sets/gets the end time for the current dynamic model.</para>
        /// </summary>
        public static readonly DependencyProperty DynamicEndTimeProperty =
            DependencyProperty.Register("DynamicEndTime", typeof(float), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnChangedDynamicEndTime)));

        /// <summary>
        /// Sets the end time of the dynamic model.
        /// </summary>
        public float DynamicEndTime
        {
            get
            {
                return (float)GetValue(DynamicEndTimeProperty);
            }
            set
            {
                SetValue(DynamicEndTimeProperty, value);
            }
        }

        private static void OnChangedDynamicEndTime(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).HandleChangedDynamicEndTime((float)args.OldValue);
        }

        private void HandleChangedDynamicEndTime(float oldValue)
        {
            CustomEndTime = DynamicEndTime;

            // Only seek along in the timeline if we were previously at the end
            // (so that if the user has scrubbed to another part of the timeline
            // they stay there when extending it)
            if (oldValue == DynamicCurrentTime)
            {
                DynamicCurrentTime = DynamicEndTime;
            }

            // Runs after CustomEndTime is updated so the clamp uses the new bound. If the range
            // shrinks, a cursor past the new end is pulled back.
            SnapDynamicCurrentTimeToRange();
        }

        /// <summary>
        /// <para><b>Dependency property: </b><see cref="ModelViewUC.DynamicCurrentTime"/></para>
        /// <para>Sets/gets the dynamic time 'cursor' value - dependency properties related 
        /// to the other model cursor sliders include <see cref="ModelViewUC.DynamicStartTime"/> 
        /// and <see cref="ModelViewUC.DynamicEndTime">DynamicEndTime</see>.</para> 
        /// </summary>
        public static readonly DependencyProperty DynamicCurrentTimeProperty =
            DependencyProperty.Register("DynamicCurrentTime", typeof(float), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(
                    0f,
                    new PropertyChangedCallback(OnChangedDynamicCurrentTime),
                    new CoerceValueCallback(CoerceDynamicCurrentTime)));

        /// <summary>
        /// Sets the time shown in dynamic display mode.
        /// </summary>
        public float DynamicCurrentTime
        {
            get
            {
                return (float)GetValue(DynamicCurrentTimeProperty);
            }
            set
            {
                SetValue(DynamicCurrentTimeProperty, value);
            }
        }

        private static void OnChangedDynamicCurrentTime(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).HandleChangedDynamicCurrentTime();
        }

        private void HandleChangedDynamicCurrentTime()
        {
            if (DataModel != null)
            {
                DataModel.DynamicCurrentTime = DynamicCurrentTime;
            }

            // Keeps the text input in step with the cursor. That input handler then snaps to the
            // nearest frame and sets this property again with the same or a frame-aligned value.
            DynamicCurrentTimeInput = DynamicCurrentTime;
        }

        private static object CoerceDynamicCurrentTime(DependencyObject o, object value)
        {
            ModelViewUC mv = o as ModelViewUC;
            if (mv == null || !(value is float))
            {
                return value;
            }

            // Every write to DynamicCurrentTime is forced into the active range here, including
            // writes from frame stepping and from the data model's animation ticks.
            return mv.GetTimeValueInRange((float)value);
        }

        /// <summary>
        /// <para><b>Dependency property: </b><see cref="ModelViewUC.CustomStartTime"/></para>
        /// <para>Sets/gets the custom start time for when the animation will start from.
        /// Limited by <see cref="ModelViewUC.DynamicStartTime"/>.</para>
        /// </summary>
        public static readonly DependencyProperty CustomStartTimeProperty =
            DependencyProperty.Register("CustomStartTime", typeof(float), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(
                    0f,
                    new PropertyChangedCallback(OnChangedCustomStartTime)));

        /// <summary>
        /// Sets the custom start time for when the animation will start from.
        /// </summary>
        public float CustomStartTime
        {
            get
            {
                return (float)GetValue(CustomStartTimeProperty);
            }
            set
            {
                SetValue(CustomStartTimeProperty, value);
            }
        }

        private static void OnChangedCustomStartTime(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).HandleChangedCustomStartTime();
        }

        private void HandleChangedCustomStartTime()
        {
            // Any accepted change clears the error flag. The input handler sets the flag and
            // returns before it would assign this property.
            CustomStartBeyondRange = false;

            if (DataModel != null)
            {
                DataModel.CustomStartTime = CustomStartTime;
            }

            UpdateSliderColumnWidths();
            // True whenever the user has trimmed either end of the full dynamic range.
            CustomAnimationRange = (CustomStartTime > DynamicStartTime || CustomEndTime < DynamicEndTime);
            SnapDynamicCurrentTimeToRange();

            // Echoes the accepted value back to the input. This re-enters the input handler, but
            // the value is already in range, so the second pass is a no-op assignment.
            CustomStartTimeInput = CustomStartTime;
        }

        /// <summary>
        /// <para><b>Dependency property: </b><see cref="ModelViewUC.CustomStartTimeInput"/></para>
        /// <para>ModelView will reflect the input into <see cref="ModelViewUC.CustomStartTime"/>.</para>
        /// </summary>
        public static readonly DependencyProperty CustomStartTimeInputProperty =
            DependencyProperty.Register("CustomStartTimeInput", typeof(float), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(
                    new PropertyChangedCallback(OnChangedCustomStartTimeInput)));

        /// <summary>
        /// Sets the user input of the custom start time.
        /// </summary>
        public float CustomStartTimeInput
        {
            get { return (float)GetValue(CustomStartTimeInputProperty); }
            set { SetValue(CustomStartTimeInputProperty, value); }
        }

        private static void OnChangedCustomStartTimeInput(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).HandleChangedCustomStartTimeInput();
        }

        private void HandleChangedCustomStartTimeInput()
        {
            // A zero end time is treated as having no dynamic results loaded, so start input is
            // ignored rather than flagged as out of range.
            if (0.0 == DynamicEndTime)
            {
                return;
            }

            // Set the boolean flags
            if (Math.Round(CustomStartTimeInput, 1) > Math.Round(CustomEndTime, 1) ||
                Math.Round(CustomStartTimeInput, 1) < Math.Round(DynamicStartTime, 1))
            {
                CustomStartBeyondRange = true;
                return;
            }

            CustomStartTime = CustomStartTimeInput;
        }

        /// <summary>
        /// <para><b>Dependency property: </b><see cref="ModelViewUC.CustomEndTime"/></para>
        /// <para>Sets/gets the custom end time for the animation which would reflect the 
        /// changes entered in the <see cref="ModelViewUC.CustomEndTimeInput"/>.</para> 
        /// <para>Limited by <see cref="ModelViewUC.DynamicEndTime"/>.</para>
        /// </summary>
        public static readonly DependencyProperty CustomEndTimeProperty =
            DependencyProperty.Register("CustomEndTime", typeof(float), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(
                    0f,
                    new PropertyChangedCallback(OnChangedCustomEndTime)));

        /// <summary>
        /// Sets the custom end time for the animation.
        /// </summary>
        public float CustomEndTime
        {
            get
            {
                return (float)GetValue(CustomEndTimeProperty);
            }
            set
            {
                SetValue(CustomEndTimeProperty, value);
            }
        }

        private static void OnChangedCustomEndTime(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).HandleChangedCustomEndTime();
        }

        private void HandleChangedCustomEndTime()
        {
            CustomEndBeyondRange = false;
            if (DataModel != null)
            {
                DataModel.CustomEndTime = CustomEndTime;
            }
            UpdateSliderColumnWidths();
            CustomAnimationRange = (CustomStartTime > DynamicStartTime || CustomEndTime < DynamicEndTime);
            SnapDynamicCurrentTimeToRange();

            // Echoes the accepted value back to the input, as the start handler does.
            CustomEndTimeInput = CustomEndTime;
        }

        /// <summary>
        /// <para><b>Dependency property: </b><see cref="ModelViewUC.CustomEndTimeInput"/></para>
        /// <para>A user entered custom end time which will reflect the changes to the 
        /// <see cref="ModelViewUC.CustomEndTime"/>.</para>
        /// </summary>
        public static readonly DependencyProperty CustomEndTimeInputProperty =
            DependencyProperty.Register("CustomEndTimeInput", typeof(float), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(
                    new PropertyChangedCallback(OnChangedCustomEndTimeInput)));

        /// <summary>
        /// Sets the user input of the custom end time.
        /// </summary>
        public float CustomEndTimeInput
        {
            get { return (float)GetValue(CustomEndTimeInputProperty); }
            set { SetValue(CustomEndTimeInputProperty, value); }
        }

        private static void OnChangedCustomEndTimeInput(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).HandleChangedCustomEndTimeInput();
        }

        private void HandleChangedCustomEndTimeInput()
        {
            // Set the boolean flags
            if (Math.Round(CustomEndTimeInput, 1) < Math.Round(CustomStartTime, 1) ||
                Math.Round(CustomEndTimeInput, 1) > Math.Round(DynamicEndTime, 1))
            {
                CustomEndBeyondRange = true;
                return;
            }

            CustomEndTime = CustomEndTimeInput;
        }

        /// <summary>
        /// <para><b>Dependency property: </b><see cref="ModelViewUC.DynamicCurrentTimeInput"/></para>
        /// <para>Text input for <see cref="ModelViewUC.DynamicCurrentTime"/> to be set.</para>
        /// </summary>
        public static readonly DependencyProperty DynamicCurrentTimeInputProperty =
            DependencyProperty.Register("DynamicCurrentTimeInput", typeof(float), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(
                    0f,
                    new PropertyChangedCallback(OnChangedDynamicCurrentTimeInput)));

        /// <summary>
        /// Sets the user input of the dynamic current time.
        /// </summary>
        public float DynamicCurrentTimeInput
        {
            get { return (float)GetValue(DynamicCurrentTimeInputProperty); }
            set { SetValue(DynamicCurrentTimeInputProperty, value); }
        }

        private static void OnChangedDynamicCurrentTimeInput(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).HandleChangedDynamicCurrentTimeInput();
        }

        private void HandleChangedDynamicCurrentTimeInput()
        {
            // With no data model there are no frames to snap to, so any input counts as out of
            // range.
            if (DataModel == null)
            {
                CurrentTimeBeyondRange = true;
                return;
            }

            // Typed times are snapped to real frame times. The range bounds are snapped the same
            // way so that a bound lying between frames does not reject its nearest frame.
            float closestFrameTime = DataModel.ClosestFrameTime(DynamicCurrentTimeInput);
            float closestStartTimeFaceFrameTime = DataModel.ClosestFrameTime(CustomStartTime);
            float closestEndTimeFrameTime = DataModel.ClosestFrameTime(CustomEndTime);

            // Set the boolean flags
            if (closestFrameTime < closestStartTimeFaceFrameTime ||
                closestFrameTime > closestEndTimeFrameTime)
            {
                CurrentTimeBeyondRange = true;
                return;
            }

            CurrentTimeBeyondRange = false;
            DynamicCurrentTime = closestFrameTime;
        }

        /// <summary>
        /// <para><b>Dependency property: </b><see cref="ModelViewUC.CurrentTimeBeyondRange"/></para>
        /// <para>Bool value set when the entered current time lies before the custom start time or 
        /// after the custom end time.</para>
        /// </summary>
        public static readonly DependencyProperty CurrentTimeBeyondRangeProperty =
            DependencyProperty.Register("CurrentTimeBeyondRange", typeof(bool), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Sets whether the dynamic current time is beyond the custom range.
        /// </summary>
        public bool CurrentTimeBeyondRange
        {
            get { return (bool)GetValue(CurrentTimeBeyondRangeProperty); }
            set { SetValue(CurrentTimeBeyondRangeProperty, value); }
        }

        public static readonly DependencyProperty CustomAnimationRangeProperty =
            DependencyProperty.Register("CustomAnimationRange", typeof(bool), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(false));

        public bool CustomAnimationRange
        {
            get { return (bool)GetValue(CustomAnimationRangeProperty); }
            set { SetValue(CustomAnimationRangeProperty, value); }
        }

        public static readonly DependencyProperty CustomStartBeyondRangeProperty =
            DependencyProperty.Register("CustomStartBeyondRange", typeof(bool), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(false));

        public bool CustomStartBeyondRange
        {
            get { return (bool)GetValue(CustomStartBeyondRangeProperty); }
            set { SetValue(CustomStartBeyondRangeProperty, value); }
        }

        public static readonly DependencyProperty CustomEndBeyondRangeProperty =
            DependencyProperty.Register("CustomEndBeyondRange", typeof(bool), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(false));

        public bool CustomEndBeyondRange
        {
            get { return (bool)GetValue(CustomEndBeyondRangeProperty); }
            set { SetValue(CustomEndBeyondRangeProperty, value); }
        }

        /// <summary>
        /// Sets/gets the provider of saved camera positions.
        /// </summary>
        public static readonly DependencyProperty SavedCameraProviderProperty =
            DependencyProperty.Register("SavedCameraProvider", typeof(ISavedCameraProvider), typeof(ModelViewUC),
                new PropertyMetadata(OnChangedSavedCameraProvider));

        /// <summary>
        /// <para>Sets/gets the provider of saved camera positions.</para>
        /// <para><b>Dependency property:</b> <see cref="ModelViewUC.SavedCameraProviderProperty"/></para>
        /// </summary>
        public ISavedCameraProvider SavedCameraProvider
        {
            get
            {
                return GetValue(SavedCameraProviderProperty) as ISavedCameraProvider;
            }
            set
            {
                SetValue(SavedCameraProviderProperty, value);
            }
        }

        /// <summary>
        /// Whether to display the saved camera positions button
        /// </summary>
        public static readonly DependencyProperty ShowSavedCameraPositionsButtonProperty =
            DependencyProperty.Register("ShowSavedCameraPositionsButton", typeof(bool), typeof(ModelViewUC),
                new PropertyMetadata(false));

        /// <summary>
        /// Sets/gets whether to display the saved camera positions button
        /// </summary>
        public bool ShowSavedCameraPositionsButton
        {
            get { return (bool)GetValue(ShowSavedCameraPositionsButtonProperty); }
            set { SetValue(ShowSavedCameraPositionsButtonProperty, value); }
        }

        /// <summary>
        /// When ModelViewUC is used to display a single element, this property holds 
        /// that element number; -1 if there is no selected element.
        /// </summary>
        public static readonly DependencyProperty SelectedElementNumberProperty =
            DependencyProperty.Register("SelectedElementNumber", typeof(int),
            typeof(ModelViewUC),
            new FrameworkPropertyMetadata(-1));

        /// <summary>
        /// Sets/gets the selected element number; -1 if there is no selected element.
        /// </summary>
        public int SelectedElementNumber
        {
            get { return (int)GetValue(SelectedElementNumberProperty); }
            set { SetValue(SelectedElementNumberProperty, value); }
        }

        /// <summary>
        /// Start time slider marker
        /// </summary>
        public static readonly DependencyProperty SliderStartMarkerProperty =
            DependencyProperty.Register("SliderStartMarker",
                 typeof(GridLength), typeof(ModelViewUC),
                 new FrameworkPropertyMetadata(
                     new GridLength(0, GridUnitType.Star),
                     new PropertyChangedCallback(OnChangedSliderStartMarker)));

        /// <summary>
        /// Sets/gets the slider start time position
        /// </summary>
        public GridLength SliderStartMarker
        {
            get { return (GridLength)GetValue(SliderStartMarkerProperty); }
            set { SetValue(SliderStartMarkerProperty, value); }
        }

        private static void OnChangedSliderStartMarker(DependencyObject o,
                                                 DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).HandleChangedSliderStartMarker();
        }

        private void HandleChangedSliderStartMarker()
        {
            // Maps the start marker's pixel width back to a time. The usable track is SliderWidth
            // minus the thumb width. For example, start 0, end 100, SliderWidth 210 and a marker
            // width of 50 give 0 + 50 * 100 / 200 = 25. This is the inverse of
            // UpdateSliderColumnWidths.
            float customStartTimeTest =
                DynamicStartTime +
                   ((float)SliderStartMarker.Value * (DynamicEndTime - DynamicStartTime) /
                    ((float)SliderWidth - SLIDER_THUMB_WIDTH));
            // Stops a feedback loop. Setting CustomStartTime recomputes the marker widths, which
            // calls back here. Without this tolerance check, float round-off could keep the two
            // properties re-setting each other.
            if (DoubleComparer.AlmostEquals(customStartTimeTest, this.CustomStartTime))
            {
                return;
            }
            CustomStartTime = customStartTimeTest;
        }

        /// <summary>
        /// End time slider marker
        /// </summary>
        public static readonly DependencyProperty SliderEndMarkerProperty =
            DependencyProperty.Register("SliderEndMarker",
                 typeof(GridLength), typeof(ModelViewUC),
                 new FrameworkPropertyMetadata(
                     new GridLength(0, GridUnitType.Star),
                     new PropertyChangedCallback(OnChangedSliderEndMarker)));

        /// <summary>
        /// Sets/gets the slider end time position
        /// </summary>
        public GridLength SliderEndMarker
        {
            get { return (GridLength)GetValue(SliderEndMarkerProperty); }
            set { SetValue(SliderEndMarkerProperty, value); }
        }

        private static void OnChangedSliderEndMarker(DependencyObject o,
                                                 DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).HandleChangedSliderEndMarker();
        }

        private void HandleChangedSliderEndMarker()
        {
            // Mirror of the start marker, measured back from the end time. With end 100, start 0,
            // usable width 200 and a marker width of 40, the result is 100 - 40 * 100 / 200 = 80.
            float customEndTimeTest =
                   DynamicEndTime - ((float)SliderEndMarker.Value * (DynamicEndTime - DynamicStartTime) /
                                     ((float)SliderWidth - SLIDER_THUMB_WIDTH));
            // Breaks the same marker-to-time-to-marker cycle as the start marker does, so
            // round-off does not re-trigger the update.
            if (DoubleComparer.AlmostEquals(customEndTimeTest, this.CustomEndTime))
            {
                return;
            }
            CustomEndTime = customEndTimeTest;
        }

        public static readonly DependencyProperty LengthBetweenMarkersProperty =
            DependencyProperty.Register("LengthBetweenMarkers",
                 typeof(GridLength), typeof(ModelViewUC),
                 new FrameworkPropertyMetadata(
                     new GridLength(1, GridUnitType.Star)));

        public GridLength LengthBetweenMarkers
        {
            get { return (GridLength)GetValue(LengthBetweenMarkersProperty); }
            set { SetValue(LengthBetweenMarkersProperty, value); }
        }

        public static readonly DependencyProperty SliderWidthProperty =
            DependencyProperty.Register("SliderWidth", typeof(double), typeof(ModelViewUC),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnChangedSliderWidth)));

        public double SliderWidth
        {
            get { return (double)GetValue(SliderWidthProperty); }
            set { SetValue(SliderWidthProperty, value); }
        }

        private static void OnChangedSliderWidth(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            (o as ModelViewUC).UpdateSliderColumnWidths();
        }

        public static readonly DependencyProperty SliderContainerWidthProperty =
            DependencyProperty.Register("SliderContainerWidth", typeof(double), typeof(ModelViewUC));

        public double SliderContainerWidth
        {
            get { return (double)GetValue(SliderContainerWidthProperty); }
            set { SetValue(SliderContainerWidthProperty, value); }
        }

        /// <summary>
        /// Gets/Sets whether displacement scaling is allowed (i.e. whether this model has dynamic results).
        /// </summary>
        public static readonly DependencyProperty DisplacementScalingPossibleProperty =
            DependencyProperty.Register("DisplacementScalingPossible", typeof(bool), typeof(ModelViewUC),
                new UIPropertyMetadata(false));

        public bool DisplacementScalingPossible
        {
            get { return (bool)GetValue(DisplacementScalingPossibleProperty); }
            set { SetValue(DisplacementScalingPossibleProperty, value); }
        }

        public static readonly DependencyProperty ModelViewPropertiesHelperProperty =
            DependencyProperty.Register("ModelViewPropertiesHelper", typeof(ModelViewPropertiesHelper), typeof(ModelViewUC),
                new UIPropertyMetadata(null));

        public ModelViewPropertiesHelper ModelViewPropertiesHelper
        {
            get { return (ModelViewPropertiesHelper)GetValue(ModelViewPropertiesHelperProperty); }
            set { SetValue(ModelViewPropertiesHelperProperty, value); }
        }

        public static readonly DependencyProperty ShowInspectElementPropertiesButtonProperty =
            DependencyProperty.Register("ShowInspectElementPropertiesButton", typeof(bool), typeof(ModelViewUC),
                new UIPropertyMetadata(false));

        public bool ShowInspectElementPropertiesButton
        {
            get { return (bool)GetValue(ShowInspectElementPropertiesButtonProperty); }
            set { SetValue(ShowInspectElementPropertiesButtonProperty, value); }
        }

        /// <summary>
        /// Used to record if our call to Stop() is the result of the user rotating the 3D model, so that
        /// we can resume once the mouse button is released.
        /// </summary>
        private bool _animationPausedForRotation;

        /// <summary>
        /// The ModelViewUC constructor instantiates the commands and binds them to the
        /// corresponding command regions of the UI.
        /// </summary>
        public ModelViewUC()
        {
            // We instantiate the command structures here
            _firstFrameCommand = new FirstFrameCommand(this);
            _lastFrameCommand = new LastFrameCommand(this);
            _prevFrameCommand = new PrevFrameCommand(this);
            _nextFrameCommand = new NextFrameCommand(this);
            _showHideElementSetsCommand = new ShowHideElementSetsCommand(this);
            _showElementColourDialogCommand = new ShowElementColourDialogCommand(this);
            _displacementScalingCommand = new DisplacementScalingCommand(this);
            _paneSelectionCommand = new ShowPaneSelectionDialogCommand(this);
            _cameraPositionsCommand = new ShowSavedCameraPositionsDialogCommand(this);
            _allPanesDrawSettingsCommand = new ShowAllPanesDrawSettingsDialogCommand(this);

            // The command collection will ensure they appear in the right place in the GUI
            _commands = new BRANELOR.Cyrarex.Util.CommandSystem.CommandCollection();

            // The displacement scaling command is created but not added to the collection, so it
            // is reachable only through its property.
            _commands.AddCommand(_firstFrameCommand);
            _commands.AddCommand(_lastFrameCommand);
            _commands.AddCommand(_prevFrameCommand);
            _commands.AddCommand(_nextFrameCommand);
            _commands.AddCommand(_showHideElementSetsCommand);
            _commands.AddCommand(_showElementColourDialogCommand);
            _commands.AddCommand(_paneSelectionCommand);
            _commands.AddCommand(_cameraPositionsCommand);
            _commands.AddCommand(_allPanesDrawSettingsCommand);

            // InitializeComponent runs after the commands exist, so bindings made in markup find
            // them set.
            this.InitializeComponent();
        }

        /// <summary>
        /// Constructs the four image controls and binds them to our data model.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The image controls take the force-value source at construction. If DataModel is null
            // at this point, they are created with a null source.
            BRANELOR.Cyrarex.DataModels.ModelForceValuesSource valueSource =
                DataModel == null ? null : DataModel.ModelForceValuesSource;
            ImageControl0 = new BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage(valueSource,
                BRANELOR.Cyrarex.DynDispImage.ViewTypes.Start);
            ImageControl1 = new BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage(valueSource,
                BRANELOR.Cyrarex.DynDispImage.ViewTypes.Side);
            ImageControl2 = new BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage(valueSource,
                BRANELOR.Cyrarex.DynDispImage.ViewTypes.Top);
            ImageControl3 = new BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage(valueSource,
                BRANELOR.Cyrarex.DynDispImage.ViewTypes.Iso);

            BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage[] ImageControls = new BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage[] {
                ImageControl0, ImageControl1, ImageControl2, ImageControl3
            };

            foreach (BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage imageControl in ImageControls)
            {
                imageControl.Stretch = System.Windows.Media.Stretch.Fill;
                imageControl.SnapsToDevicePixels = true;
                imageControl.UseLayoutRounding = true;
                imageControl.MouseButtonClicked += OnImageControlMouseClicked;
                imageControl.InformFrontBufferAvailable = OnImageControlFrontBufferAvailable;
                imageControl.ElementSelected += OnElementSelected;
            }

            // The first pane starts as the active one. Its border is also set explicitly below
            // because the change callback ran before the bindings were set.
            ActiveImageControl = ImageControl0;

            // If DataModel is still null, the binding has no source until OnChangedDataModel
            // rebinds the panes to a model.
            Binding b = new Binding("VisualSystemModel")
            {
                Source = DataModel,
                Mode = BindingMode.OneWay,
            };
            BindingOperations.SetBinding(ImageControl0,
                                         BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty,
                                         b);
            BindingOperations.SetBinding(ImageControl1,
                                         BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty,
                                         b);
            BindingOperations.SetBinding(ImageControl2,
                                         BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty,
                                         b);
            BindingOperations.SetBinding(ImageControl3,
                                         BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage.ModelProperty,
                                         b);

            ImageControl0.ActiveBorder = true;

            // Initialize ModelViewPropertiesHelper for document properties.
            ModelViewPropertiesHelper = new ModelViewPropertiesHelper(this);
            base.OnApplyTemplate();
        }

        private void OnImageControlMouseClicked(object sender, EventArgs e)
        {
            BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage mdi = sender as BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage;
            if (mdi != null)
            {
                ActiveImageControl = mdi;
            }
        }

        private void OnElementSelected(object sender, ValueChangedEventArgs<int> e)
        {
            SelectedElementNumber = e.NewValue;
        }

        private void OnDMPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (DataModel == null)
            {
                DynamicResultsAvailable = false;
            }
            else if (e.PropertyName.Equals("DynamicResultsAvailable"))
            {
                DynamicResultsAvailable = DataModel.DynamicResultsAvailable;
            }
            else if (e.PropertyName.Equals("DynamicCurrentTime")
                     && DataModel.IsAnimating)
            {
                /*
                 * We must only handle changes to current time originating from
                 * ModelVisualDM if the animation timer is ticking.
                 */
                DynamicCurrentTime = DataModel.DynamicCurrentTime;
            }
            else if (e.PropertyName.Equals("DynamicStartTime"))
            {
                DynamicStartTime = DataModel.DynamicStartTime;
            }
            else if (e.PropertyName.Equals("DynamicEndTime"))
            {
                DynamicEndTime = DataModel.DynamicEndTime;
            }

            // Recomputed after every data model notification, whichever property changed.
            // Mode-shape databases never allow displacement scaling.
            DisplacementScalingPossible = DynamicResultsAvailable && DataModel != null && !DataModel.IsModesDatabase;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Pressing the mouse over the view pauses a running animation so the model can be
            // rotated. The flag records that this control did the pausing.
            if (DataModel != null && DataModel.IsAnimating)
            {
                DataModel.IsAnimating = false;
                _animationPausedForRotation = true;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Resumes only an animation this control paused. An animation that was already stopped
            // stays stopped after the mouse is released.
            if (DataModel != null && _animationPausedForRotation)
            {
                DataModel.IsAnimating = true;
                _animationPausedForRotation = false;
            }
        }

        private static void OnChangedActiveImageControl(DependencyObject d,
                                                        DependencyPropertyChangedEventArgs args)
        {
            ModelViewUC mv = d as ModelViewUC;
            if (mv == null)
            {
                return;
            }

            if (mv.ImageControl0 != null)
            {
                // Exactly one pane shows the active border, the one matching the new value. If the
                // new value is none of the four panes, all borders are cleared.
                mv.ImageControl0.ActiveBorder = args.NewValue == mv.ImageControl0;
            }
            if (mv.ImageControl1 != null)
            {
                mv.ImageControl1.ActiveBorder = args.NewValue == mv.ImageControl1;
            }
            if (mv.ImageControl2 != null)
            {
                mv.ImageControl2.ActiveBorder = args.NewValue == mv.ImageControl2;
            }
            if (mv.ImageControl3 != null)
            {
                mv.ImageControl3.ActiveBorder = args.NewValue == mv.ImageControl3;
            }
        }

        private static void OnChangedSavedCameraProvider(DependencyObject d,
                                                         DependencyPropertyChangedEventArgs args)
        {
            ModelViewUC mv = d as ModelViewUC;
            if (mv == null)
            {
                return;
            }

            // The camera-positions button is shown only while a provider exists, because every
            // camera operation needs one.
            mv.ShowSavedCameraPositionsButton = (args.NewValue != null);
        }

        public void OnImageControlFrontBufferAvailable()
        {
            // All four panes are recreated whenever any one of them reports its front buffer,
            // because they share the same callback. This assumes OnApplyTemplate has already
            // created them.
            foreach (BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage mdi in new BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispImage[] { ImageControl0, ImageControl1, ImageControl2, ImageControl3 })
            {
                mdi.RecreateD3DImage();
            }
        }

        #endregion

        #region Animation structure slider change handlers

        private void UpdateSliderColumnWidths()
        {
            float maxDynamicRange = DynamicEndTime - DynamicStartTime;
            double startGridWidth = 0.0;
            double endGridWidth = 0.0;
            double lenBetGridWidth = 1.0;

            // A zero-length dynamic range would divide by zero here. In that case the markers
            // collapse and the middle column takes the whole star width.
            if (maxDynamicRange != 0)
            {
                // Converts the custom range into proportional column widths over the usable track.
                // For example, start 0, end 100, custom range 25 to 80 and usable width 200 give a
                // start column of 50 and an end column of 40.
                startGridWidth = (SliderWidth - SLIDER_THUMB_WIDTH) *
                       (CustomStartTime - DynamicStartTime) / maxDynamicRange;
                endGridWidth = (SliderWidth - SLIDER_THUMB_WIDTH) *
                    (DynamicEndTime - CustomEndTime) / maxDynamicRange;
                // The middle column is whatever is left of the container after the two marker
                // columns. Since all three are star lengths, only their ratios affect the layout.
                lenBetGridWidth = SliderContainerWidth - startGridWidth - endGridWidth;
            }

            SliderStartMarker = new GridLength(startGridWidth, GridUnitType.Star);
            SliderEndMarker = new GridLength(endGridWidth, GridUnitType.Star);
            LengthBetweenMarkers = new GridLength(lenBetGridWidth, GridUnitType.Star);
        }
        #endregion

        #region State helper functions

        private void SnapDynamicCurrentTimeToRange()
        {
            DynamicCurrentTime = GetTimeValueInRange(DynamicCurrentTime);
        }

        private float GetTimeValueInRange(float val)
        {
            // Clamps against the custom range narrowed to the dynamic range, so a stale custom
            // bound can never place the cursor outside the model's own times.
            var customStartTime = Math.Max(CustomStartTime, DynamicStartTime);
            var customEndTime = Math.Min(CustomEndTime, DynamicEndTime);

            // If the custom start is later than the custom end, the start check wins, so the value
            // snaps to the start.
            if (val < customStartTime)
            {
                return customStartTime;
            }
            else if (val > customEndTime)
            {
                return customEndTime;
            }
            else
            {
                return val;
            }
        }

        #endregion

        #region StartEndModel helper functions

        /// <summary>
        /// Xml element under which the ModelView state is serialised.
        /// </summary>
        public const string XMLElementName = "ModelView";

        public const string XMLAnimationTime = "AnimationTime";
        public const string XMLAnimationCustomStartTime = "AnimationCustomStartTime";
        public const string XMLAnimationCustomEndTime = "AnimationCustomEndTime";
        public const int SLIDER_THUMB_WIDTH = 10;
        public const string CameraPosAutoNameStub = "Camera Position ";
        public const string XMLSavedCameraPositionsElem = "SavedCameraPositions";
        public const string XMLSavedCameraPositionElem = "SavedCameraPosition";
        public const string XMLSavedCameraPositionNameAttr = "Name";

        public void DeserialiseSavedCameraPositions(XElement firstContainer)
        {
            if (firstContainer == null || SavedCameraProvider == null)
            {
                return;
            }

            foreach (XElement savedCameraPositionElem in firstContainer.Elements(XMLSavedCameraPositionElem))
            {
                XAttribute nameAttr = savedCameraPositionElem.Attribute(XMLSavedCameraPositionNameAttr);
                XElement cameraDetailsElem = savedCameraPositionElem.Element("CameraDetails");

                // Entries with no name, an empty name or no camera details are skipped, so
                // malformed XML does not abort the rest of the load.
                if (nameAttr != null && !string.IsNullOrEmpty(nameAttr.Value) && cameraDetailsElem != null)
                {
                    var details = BRANELOR.Cyrarex.DynDispImage.BRANELORDynDispViewCameraDetails.Deserialize(cameraDetailsElem);
                    // Each entry is saved through the same call used for user saves, so how
                    // duplicate names are handled is up to the provider.
                    SavedCameraProvider.SaveCameraPosition(nameAttr.Value, details);
                }
            }
        }
        #endregion
    }
}
