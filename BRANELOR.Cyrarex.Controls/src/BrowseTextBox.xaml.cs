using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

using Path = System.IO.Path;
using Binding = System.Windows.Data.Binding;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace BRANELOR.Cyrarex.Controls
{ 
    /// <summary>
    /// Text box with built-in button allowing the user to pick a folder or file for browsing.
    /// </summary>
    /// <remarks>
    /// Logic for this control is in the code, not a view model since these features are fairly simple and convenient for what we're doing.
    /// </remarks>
    public partial class BrowseTextBox : UserControl
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BrowseTextBox()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Dependency property for the title of a browse dialog.
        /// </summary>
        public static readonly DependencyProperty BrowseDialogTitleProperty = DependencyProperty.Register("BrowseDialogTitle", typeof(string), typeof(BrowseTextBox));
        /// <summary>
        /// Gets or sets the title of a browse dialog.
        /// </summary>
        /// <value>
        /// The title of a browse dialog.
        /// </value>
        public string BrowseDialogTitle
        {
            get { return (string)GetValue(BrowseDialogTitleProperty); }
            set { SetValue(BrowseDialogTitleProperty, value); }
        }

        /// <summary>
        /// Dependency property for the text value of the text box.
        /// </summary>
        public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(BrowseTextBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender|FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, null, false, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));
        /// <summary>
        /// Gets or sets the text value of the text box.
        /// </summary>
        /// <value>
        /// The text value of the text box.
        /// </value>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Dependency property for the label displayed besides the browse text box.
        /// </summary>
        public static DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(BrowseTextBox), new FrameworkPropertyMetadata("File"));
        /// <summary>
        /// Gets or sets the label displayed besides the browse text box.
        /// </summary>
        /// <value>
        /// The label displayed besides the browse text box.
        /// </value>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Dependency property to determine whether the text box is enabled for user input.
        /// </summary>
        public static DependencyProperty TextBoxEnabledProperty = DependencyProperty.Register("TextBoxEnabled", typeof(bool), typeof(BrowseTextBox), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Gets or sets a value indicating whether [text box enabled] <see cref="TextBoxEnabled" />.
        /// </summary>
        /// <value>
        /// <c>true</c> if [text box enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool TextBoxEnabled
        {
            get { return (bool)GetValue(TextBoxEnabledProperty); }
            set { SetValue(TextBoxEnabledProperty, value); }
        }

        /// <summary>
        /// Dependency property for the width of the label associated with the browse text box.
        /// </summary>
        public static DependencyProperty LabelWidthProperty = DependencyProperty.Register("LabelWidth", typeof(double), typeof(BrowseTextBox), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure, null, VerifyLabelWidth));
        /// <summary>
        /// Verifies the label width
        /// </summary>
        /// <param name="d">The <see cref="BrowseTextBox"/>.</param>
        /// <param name="value">The specified label width. Should be greater than 0.</param>
        /// <returns></returns>
        static object VerifyLabelWidth(DependencyObject d, object value)
        {
            double width = (double)value;

            BrowseTextBox bt = d as BrowseTextBox;
            // A negative width is clamped to the label's MinWidth. NaN, the default meaning auto
            // width, fails every comparison and passes through unchanged.
            if (width < 0 || width < bt.labelControl.MinWidth)
            {
                return bt.labelControl.MinWidth;
            }
            else if(width > bt.labelControl.MaxWidth)
            {
                return bt.labelControl.MaxWidth;
            }        
            return value;
        }

        /// <summary>
        /// Gets or sets the width of the label associated with the browse text box.
        /// </summary>
        /// <value>
        /// The width of the label.
        /// </value>
        public double LabelWidth
        {
            get { return (double)GetValue(LabelWidthProperty); }
            set { SetValue(LabelWidthProperty, value); }
        }

        /// <summary>
        /// Dependency property for whether this text box is browsing for a file or a folder.
        /// </summary>
        public static DependencyProperty BrowseForProperty
            = DependencyProperty.Register("BrowseFor", typeof(BrowseTextBoxBrowseForOptions),
            typeof(BrowseTextBox), new PropertyMetadata(BrowseTextBoxBrowseForOptions.Folder, null,
            VerifyBrowseFor));
        /// <summary>
        /// Verifies the browse for.
        /// </summary>
        /// <param name="d">The <see cref="BrowseTextBox"/>.</param>
        /// <param name="value">The specified file browsing option.</param>
        /// <returns></returns>
        static object VerifyBrowseFor(DependencyObject d, object value)
        {
            // Accepts the names File and Folder as strings as well as the enum; any other value
            // coerces to null.
            if (value is string)
            {
                switch (value as string)
                {
                    case ("File"):
                        return BrowseTextBoxBrowseForOptions.File;

                    case ("Folder"):
                        return BrowseTextBoxBrowseForOptions.Folder;

                    default:
                        return null;
                }
            }
            else if(value is BrowseTextBoxBrowseForOptions)
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Gets or sets whether this text box is browsing for a file or a folder.
        /// </summary>
        /// <value>
        /// The browse for.
        /// </value>
        public BrowseTextBoxBrowseForOptions BrowseFor
        {
            get { return (BrowseTextBoxBrowseForOptions)GetValue(BrowseForProperty); }
            set { SetValue(BrowseForProperty, value); }
        }

        /// <summary>
        /// Dependency property for the <see cref="OpenFileDialog.Filter"/> used to browse files.
        /// </summary>
        public static readonly DependencyProperty BrowseFilterProperty
            = DependencyProperty.Register("BrowseFilter", typeof(string),
            typeof(BrowseTextBox), new FrameworkPropertyMetadata("All Files|*.*"));
        /// <summary>
        /// Gets or sets the <see cref="OpenFileDialog.Filter"/> used to browse files.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public string BrowseFilter
        {
            get { return (string)GetValue(BrowseFilterProperty); }
            set { SetValue(BrowseFilterProperty, value); }
        }

        /// <summary>
        /// Dependency property for the initial directory to display when browsing files.
        /// </summary>
        public static readonly DependencyProperty InitialDirectoryProperty
            = DependencyProperty.Register("InitialDirectory", typeof(string), typeof(BrowseTextBox));
        /// <summary>
        /// Gets or sets the initial directory to display when browsing files.
        /// </summary>
        /// <value>
        /// The initial directory.
        /// </value>
        public string InitialDirectory
        {
            get { return (string)GetValue(InitialDirectoryProperty); }
            set { SetValue(InitialDirectoryProperty, value); }
        }

        /// <summary>
        /// Shows a file or folder browse dialog and stores the chosen path in <see cref="Text"/>.
        /// </summary>
        /// <param name="sender">The browse <see cref="Button"/>.</param>
        /// <param name="e">Click event args.</param>
        void Browse_Click(object sender, RoutedEventArgs e)
        {
            string selectedPath = null;
            string path = string.Empty;

            if (!string.IsNullOrWhiteSpace(Text))
            {
                // Forward slashes become backslashes so the path tests below see a single
                // separator style.
                path = Text.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                if (!Path.IsPathRooted(path))
                {
                    // A relative path is resolved against the user's Documents folder, e.g.
                    // "data\\run.dat" becomes Documents\\data\\run.dat.
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path);
                }
            }

            if (BrowseFor == BrowseTextBoxBrowseForOptions.File)
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // For file browsing the dialog opens in the folder holding the current file.
                    path = Path.GetDirectoryName(path);
                }
                // Fallback order: the current file's folder, then InitialDirectory, then
                // Documents.
                if (!Directory.Exists(path))
                {
                    path = InitialDirectory;
                }
                if (!Directory.Exists(path))
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Title = BrowseDialogTitle;
                fileDialog.InitialDirectory = path;
                // RestoreDirectory puts the process working directory back after the dialog
                // closes.
                fileDialog.RestoreDirectory = true;
                fileDialog.Multiselect = false;
                fileDialog.Filter = BrowseFilter;
                fileDialog.CheckFileExists = true;

                // The dialog is owned by the application's main window so it stays modal above it.
                BRANELOR.Cyrarex.Util.Wpf32Window owner = new BRANELOR.Cyrarex.Util.Wpf32Window(Application.Current.MainWindow);
                if (System.Windows.Forms.DialogResult.OK == fileDialog.ShowDialog(owner))
                {
                    selectedPath = fileDialog.FileName;
                }
            }
            else if (BrowseFor == BrowseTextBoxBrowseForOptions.Folder)
            {
                // An existing folder path is passed as is; otherwise its parent folder is used if it
                // exists, else Documents.
                if (!Directory.Exists(path))
                {
                    if (!string.IsNullOrWhiteSpace(path) && Directory.Exists(Path.GetDirectoryName(path)))
                    {
                        path = Path.GetDirectoryName(path);
                    }
                    else
                    {
                        path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                }

                FolderBrowserDialog folderDialog = new FolderBrowserDialog();
                folderDialog.SelectedPath = path;
                folderDialog.ShowNewFolderButton = true;

                BRANELOR.Cyrarex.Util.Wpf32Window owner = new BRANELOR.Cyrarex.Util.Wpf32Window(Application.Current.MainWindow);
                if (System.Windows.Forms.DialogResult.OK == folderDialog.ShowDialog(owner))
                {
                    selectedPath = folderDialog.SelectedPath;
                }
            }

            if (selectedPath != null)
            {
                // The binding is fetched before Text is assigned, since a local assignment can
                // replace a non-two-way binding.
                Binding binding = BindingOperations.GetBinding(this, TextProperty);
                Text = selectedPath;
                if (binding != null)
                {
                    // The binding is reattached and pushed to its source so a bound view model
                    // receives the chosen path.
                    BindingOperations.SetBinding(this, TextProperty, binding);
                    BindingOperations.GetBindingExpression(this, TextProperty).UpdateSource();
                }
            }
        }
    }
}
