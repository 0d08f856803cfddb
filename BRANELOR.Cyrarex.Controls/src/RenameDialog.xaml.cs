/*
 * Modal dialog that edits one positive number, used to name a column or a row by value. NewName,
 * Label and IsValid are dependency properties, and DataContext is the window itself, so the XAML
 * binds to them directly. Every change to NewName runs SetValidity through OnNewNameChanged, which
 * keeps IsValid equal to NewName > 0. The constructor chooses the icon, title and label from the
 * NamingTargets value, and the caller reads NewName after ShowDialog returns true.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Controls
{
    public partial class RenameDialog : Window
    {
        #region Nested types

        /// <summary>
        /// Selects the icon, title and label text set in the constructor; apart from that, the
        /// dialog behaves the same for every target.
        /// </summary>
        public enum NamingTargets
        {
            ExistingColumn,
            NewColumn,
            ExistingRow,
            NewRow
        }

        #endregion

        #region Fields

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(RenameDialog), new FrameworkPropertyMetadata("Text box value:"));

        /// <summary>
        /// The property is typed as double, so the dialog only ever yields numeric names; its
        /// change callback keeps IsValid up to date.
        /// </summary>
        public static readonly DependencyProperty NewNameProperty =
            DependencyProperty.Register("NewName", typeof(double), typeof(RenameDialog), new FrameworkPropertyMetadata(0d, OnNewNameChanged));

        /// <summary>
        /// Starts as false and is recomputed by SetValidity; pressing Enter is refused while it is
        /// false.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register("IsValid", typeof(bool), typeof(RenameDialog), new FrameworkPropertyMetadata(false));

        #endregion

        #region Constructors

        public RenameDialog(double name, RenameDialog.NamingTargets target)
        {
            InitializeComponent();
            DataContext = this;
            NewName = name;
            // A value outside the four cases keeps the window's default icon and title and the
            // default Label text.
            switch (target)
            {
                case NamingTargets.ExistingColumn:
                    this.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Icons/Icon_generic_edit_16.png"));
                    this.Title = "Rename Column";
                    this.Label = "New column parameter value:";
                    break;
                case NamingTargets.NewColumn:
                    this.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Icons/Icon_generic_add_16.png"));
                    this.Title = "Add New Column";
                    this.Label = "New column parameter value:";
                    break;
                case NamingTargets.ExistingRow:
                    this.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Icons/Icon_generic_edit_16.png"));
                    this.Title = "Rename Row";
                    this.Label = "New row parameter value:";
                    break;
                case NamingTargets.NewRow:
                    this.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Icons/Icon_generic_add_16.png"));
                    this.Title = "Add New Row";
                    this.Label = "New row parameter value:";
                    break;
                
            }
            // Computes IsValid from the starting value: for example, 2.5 makes it true, while 0
            // leaves it false.
            SetValidity();

            NameTextBox.Focus();

            // SelectAll is handed to ThreadingUtil.DelayRun together with this window instead of
            // being called directly after Focus.
            ThreadingUtil.DelayRun(this, new Action(() => NameTextBox.SelectAll()));
        }

        #endregion

        #region Properties

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public double NewName
        {
            get
            {
                return (double)GetValue(NewNameProperty);
            }
            set
            {
                SetValue(NewNameProperty, value);
            }
        }

        /// <summary>
        /// Static change callback shared by every RenameDialog. d is the instance whose NewName
        /// changed, and the type check ignores any other object.
        /// </summary>
        static void OnNewNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenameDialog rd = d as RenameDialog;

            if (rd != null)
            {
                rd.SetValidity();
            }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        #endregion

        #region Event handlers

        void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true makes ShowDialog return true, after which the caller
            // reads NewName.
            DialogResult = true;
            Close();
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Enter accepts a valid value and Escape cancels. Any other key returns early, so the dialog stays open.
        /// </summary>
        void textBox_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                if (!IsValid)
                {
                    return;
                }
                DialogResult = true;
            }
            else if (Key.Escape == e.Key)
            {
                DialogResult = false;
            }
            else
            {
                return;
            }
            Close();
        }

        #endregion

        #region Methods

        private void SetValidity()
        {
            // Only strictly positive values are valid; 0 or a negative value such as -1 makes
            // IsValid false.
            IsValid = (NewName > 0);
        }

        #endregion
    }
}
