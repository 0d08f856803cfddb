/*
 * A grid splitter whose template shows a title for each of its two panels. It adds dependency
 * properties for the titles, an icon, orientation, mode and user commands. After the template is
 * applied and on every height change, it binds the template's two text parts to the title
 * properties. A double click asks the splitter view's toggle-mode command to run with this
 * splitter as target.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Controls
{
    // http://social.msdn.microsoft.com/Forums/en/wpf/thread/14fbffb7-d338-4d8a-8f68-24bcb9f6891b
    // http://www.codeproject.com/KB/WPF/WPF_Splitter.aspx
    [TemplatePart(Name = "PART_LBSelector", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_RTSelector", Type = typeof(TextBlock))]
    public class Splitter : GridSplitter
    {
        #region dependence properties

        /// <summary>
        /// The coerce callback lets a string be given for the icon; it is turned into a bitmap.
        /// </summary>
        public static readonly DependencyProperty ExpandIconProperty =
            DependencyProperty.Register("ExpandIcon", typeof(ImageSource), typeof(Splitter),
            new FrameworkPropertyMetadata(null, new CoerceValueCallback(CoerceImageSourceValue)));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(SplitterOrientations), typeof(Splitter));

        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(SplitterModes), typeof(Splitter));

        /// <summary>
        /// The two titles default to "Panel A" and "Panel B" until set.
        /// </summary>
        public static readonly DependencyProperty LeftOrBottomTitleProperty =
            DependencyProperty.Register("LeftOrBottomTitle", typeof(string), typeof(Splitter),
            new FrameworkPropertyMetadata("Panel A"));

        public static readonly DependencyProperty RightOrTopTitleProperty =
            DependencyProperty.Register("RightOrTopTitle", typeof(string), typeof(Splitter),
            new FrameworkPropertyMetadata("Panel B"));

        /// <summary>
        /// No default is registered, so this is null until a caller sets a collection.
        /// </summary>
        public static readonly DependencyProperty UserCommandsProperty =
            DependencyProperty.Register("UserCommands", typeof(ObservableCollection<CommandModel>), typeof(Splitter));

        #endregion

        static Splitter()
        {
            // The default style key points at this type, so the style for Splitter in the theme
            // resources is applied, not GridSplitter's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Splitter),
               new FrameworkPropertyMetadata(typeof(Splitter)));
        }

        #region Properties

        public ImageSource ExpandIcon
        {
            get { return (ImageSource)GetValue(ExpandIconProperty); }
            set { SetValue(ExpandIconProperty, value); }
        }

        /// <summary>
        /// A string value is read as a URI for a new bitmap. Any other value, including an
        /// ImageSource or null, passes through unchanged.
        /// </summary>
        private static object CoerceImageSourceValue(DependencyObject d, object value)
        {
            if (value is string)
            {
                // The single-argument Uri constructor needs an absolute URI; a relative path
                // string throws UriFormatException.
                return new BitmapImage(new System.Uri(value as string));
            }
            return value;
        }

        public SplitterOrientations Orientation
        {
            get { return (SplitterOrientations)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public SplitterModes Mode
        {
            get { return (SplitterModes)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the title of left or bottom splitter's panel
        /// </summary>
        public string LeftOrBottomTitle
        {
            get { return (string)GetValue(LeftOrBottomTitleProperty); }
            set { SetValue(LeftOrBottomTitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the title of right or top splitter's panel
        /// </summary>
        public string RightOrTopTitle
        {
            get { return (string)GetValue(RightOrTopTitleProperty); }
            set { SetValue(RightOrTopTitleProperty, value); }
        }

        public ObservableCollection<CommandModel> UserCommands
        {
            get { return (ObservableCollection<CommandModel>)GetValue(UserCommandsProperty); }
            set { SetValue(UserCommandsProperty, value); }
        }

        #endregion

        #region overrides

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // A height change clears all bindings on both title blocks. They are then bound again
            // to their title properties.
            if (e.Property.Name.Equals("ActualHeight"))
            {
                this.ClearUpdateTitleBindings();
                this.SetUpdateTitleBindings();
            }
            // The base handler runs after the rebinding, so GridSplitter's own property handling
            // still takes place.
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Template parts only exist once the template is applied, so the first title bindings are
        /// made here, after base.OnApplyTemplate.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.SetUpdateTitleBindings();
        }

        /// <summary>
        /// The base handler is not called. Nothing happens if the command cannot run for this
        /// target.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            if (SplitterView.ToggleSplitterModeCommand.CanExecute(null, this))
            {
                SplitterView.ToggleSplitterModeCommand.Execute(null, this);
            }
        }
        
        #endregion

        #region helper methods

        private void SetUpdateTitleBindings()
        {
            // A template that lacks either named TextBlock part is tolerated: that title is just
            // not bound.
            TextBlock textBlockA = this.GetTemplateChild("PART_LBSelector") as TextBlock;
            if (textBlockA != null)
            {
                Binding t = new Binding("LeftOrBottomTitle");
                // The splitter is set as the binding source, so the title comes from its own
                // property and not from the text block's DataContext.
                t.Source = this;
                textBlockA.SetBinding(TextBlock.TextProperty, t);
            }

            TextBlock textBlockB = this.GetTemplateChild("PART_RTSelector") as TextBlock;
            if (textBlockB != null)
            {
                Binding t = new Binding("RightOrTopTitle");
                t.Source = this;
                textBlockB.SetBinding(TextBlock.TextProperty, t);
            }
        }

        private void ClearUpdateTitleBindings()
        {
            TextBlock textBlockB = this.GetTemplateChild("PART_RTSelector") as TextBlock;
            if (textBlockB != null)
            {
                // ClearAllBindings removes every binding on the text block, not only the one on
                // Text.
                BindingOperations.ClearAllBindings(textBlockB);
            }
            TextBlock textBlockA = this.GetTemplateChild("PART_LBSelector") as TextBlock;
            if (textBlockA != null)
            {
                BindingOperations.ClearAllBindings(textBlockA);
            }
        }
        #endregion
    }
}
