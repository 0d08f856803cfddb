using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace BRANELOR.Cyrarex.Controls.KeywordBrackets
{
	/// <summary>
	/// Interaction logic for Brackets.xaml
	/// </summary>
	public partial class Brackets : UserControl
	{
		public Brackets()
		{
			this.InitializeComponent();
		}

		public enum Colour
		{
            Keyword,
            Section,
            Option

		}

		/// <summary>
		/// Registered under the name "Caption" with type string, as its wrapper property; XAML
		/// sets it through that name, as in the example below.
		/// </summary>
		public static readonly DependencyProperty CaptionTextProperty = DependencyProperty.Register("Caption", typeof(string), typeof(Brackets), new FrameworkPropertyMetadata(new PropertyChangedCallback(CaptionTextProperty_PropertyChanged)));
		/// <summary>
		/// This property holds the caption shown in the brackets
		/// </summary>
		public string Caption
		{
			get { return (string)GetValue(CaptionTextProperty); }
			set { SetValue(CaptionTextProperty, value); }

		}

		private static void CaptionTextProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Brackets b = d as Brackets;
			// The cast result is not checked; the callback is only registered for Brackets, so d
			// is a Brackets here.
			b.CaptionPropertyChanged(e);
		}

		/// <summary>
		/// This is called when the caption of the control changes
		/// </summary>
		/// <param name="e">The arguments from the property changed event</param>
		/// <example>To change the Caption property in XAML of the Control:
		/// <code lang="Xaml">
		///	  	<Brackets
		///							Caption="Loaded Load Angle"
		///					/>
		/// </code>
		/// </example>
		protected virtual void CaptionPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
            // A null new value throws on ToString, so Caption is expected to be set to text rather
            // than cleared.
            this.CaptionBlock.Text = e.NewValue.ToString();
		}

		/// <summary>
		/// Stored as a string holding the integer value of a Colour member, e.g. "0" for Keyword,
		/// "1" for Section, "2" for Option.
		/// </summary>
		public static readonly DependencyProperty BracketColourProperty = DependencyProperty.Register("BracketColour", typeof(string), typeof(Brackets), new FrameworkPropertyMetadata(new PropertyChangedCallback(BracketColourProperty_PropertyChanged)));
		/// <summary>
		/// This property defines the colour of the brackets
		/// </summary>
		public string BracketColour
		{
			get { return (string)GetValue(BracketColourProperty); }
			set { SetValue(BracketColourProperty, value); }

		}

		private static void BracketColourProperty_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Brackets b = d as Brackets;
            b.BracketColourChanged(e);
		}

		/// <summary>
		/// This is called when the colour of the brackets changes
		/// </summary>
		/// <param name="e">The arguments from the property changed event</param>
		/// <example>To change the BracketColour property in XAML of the Control:
		/// <code lang="Xaml">
		///	  	<Brackets
		///							BracketColour="0"
		///					/>
		/// </code>
		/// </example>
		protected virtual void BracketColourChanged(DependencyPropertyChangedEventArgs e)
		{
            // int.Parse throws on non-numeric text. A number with no matching case leaves the
            // brush unchanged, and until a colour is set the border keeps the Green given in the
            // XAML.
            switch ((Colour)int.Parse(e.NewValue.ToString()))
            {
                case (Colour.Keyword):
                    BracketBorder.BorderBrush = Brushes.Green;
                    break;

                case (Colour.Option):
                    BracketBorder.BorderBrush = Brushes.Pink;
                    break;

                case (Colour.Section):
                    BracketBorder.BorderBrush = Brushes.PaleVioletRed;
                    break;

            }
		}
	}
}
