using System.Windows;

using System.Windows.Controls;
using System.Windows.Media;
using BRANELOR.Cyrarex.Util;


namespace BRANELOR.Cyrarex.Controls
{
	/// <summary>
	/// A IndicatorImage is a graphic element that has an on and an off state.  When the 
	/// IndicatorImage is on it displays the OnSource otherwise it displays the offsource
	/// </summary>
	public partial class IndicatorImage : UserControl
	{
		public IndicatorImage()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Registered under a name from ResourceNames rather than "OnSource"; XAML binding and
		/// styling resolve by that registered name, so it must stay in step with
		/// ResourceNames.IndicatorOnSource.
		/// </summary>
		public static readonly DependencyProperty OnSourceProperty = DependencyProperty.Register(ResourceNames.IndicatorOnSource, typeof(System.Windows.Media.ImageSource), typeof(IndicatorImage), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnSourcePropertyChanged)));
		/// <summary>
		/// Get/Set The ImageSource to use when the value of the indicator is ON
		/// </summary>
		public System.Windows.Media.ImageSource OnSource
		{
			get { return (System.Windows.Media.ImageSource)GetValue(OnSourceProperty); }
			set { SetValue(OnSourceProperty, value); }
		}

		private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IndicatorImage ctl = d as IndicatorImage;
			if (ctl != null)
			{
				// Either source change recomputes the image from the current Value, so the two
				// sources may be set in any order, before or after Value.
				ctl.StateImage.Source = ctl.Value ? ctl.OnSource : ctl.OffSource;
			}
		}
		public static readonly DependencyProperty OffSourceProperty = DependencyProperty.Register(ResourceNames.IndicatorOffSource, typeof(System.Windows.Media.ImageSource), typeof(IndicatorImage), new FrameworkPropertyMetadata(new PropertyChangedCallback(OffSourcePropertyChanged)));
		/// <summary>
		/// Get/Set The ImageSource to use when the value of the indicator is OFF
		/// </summary>
		public System.Windows.Media.ImageSource OffSource
		{
			get { return (System.Windows.Media.ImageSource)GetValue(OffSourceProperty); }
			set { SetValue(OffSourceProperty, value); }
		}
		private static void OffSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IndicatorImage ctl = d as IndicatorImage;
			if (ctl != null)
			{
				ctl.StateImage.Source = ctl.Value ? ctl.OnSource : ctl.OffSource;
			}
		}

		/// <summary>
		/// The tooltips are plain strings; the control's ToolTip is replaced wholesale each time,
		/// never merged.
		/// </summary>
		public static readonly DependencyProperty OnToolTipProperty = DependencyProperty.Register(ResourceNames.IndicatorOnToolTip, typeof(string), typeof(IndicatorImage), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnToolTipPropertyChanged)));
		/// <summary>
		/// Get/Set The tool tip to show when the value of the indicator is ON
		/// </summary>
		public string OnToolTip
		{
			get { return (string)GetValue(OnToolTipProperty); }
			set { SetValue(OnToolTipProperty, value); }
		}

		private static void OnToolTipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IndicatorImage ctl = d as IndicatorImage;
			if (ctl != null)
			{
				// A null tooltip for the active state leaves the control with no tooltip at all.
				ctl.ToolTip = ctl.Value ? ctl.OnToolTip : ctl.OffToolTip;
			}
		}
		public static readonly DependencyProperty OffToolTipProperty = DependencyProperty.Register(ResourceNames.IndicatorOffToolTip, typeof(string), typeof(IndicatorImage), new FrameworkPropertyMetadata(new PropertyChangedCallback(OffToolTipPropertyChanged)));
		/// <summary>
		/// Get/Set The tool tip to show when the value of the indicator is OFF
		/// </summary>
		public string OffToolTip
		{
			get { return (string)GetValue(OffToolTipProperty); }
			set { SetValue(OffToolTipProperty, value); }
		}
		private static void OffToolTipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IndicatorImage ctl = d as IndicatorImage;
			if (ctl != null)
			{
				ctl.ToolTip = ctl.Value ? ctl.OnToolTip : ctl.OffToolTip;
			}
		}

		/// <summary>
		/// Defaults to false, so before Value is ever set the OFF image and tooltip are the ones
		/// shown. Two-way by default, so a binding writes user changes back to its source without
		/// Mode being given.
		/// </summary>
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(ResourceNames.IndicatorValue, typeof(bool), typeof(IndicatorImage), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnValuePropertyChanged)));
		/// <summary>
		/// Get/Set The Value of the IndicatorIamge. A True value means that the indicator is ON
		/// and a false value means that it is OFF
		/// </summary>
		public bool Value
		{
			get { return (bool)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		/// <summary>
		/// The callback fires only when Value actually changes; setting the same value again does
		/// not refresh the image or tooltip.
		/// </summary>
		private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IndicatorImage ctl = d as IndicatorImage;
			if (ctl != null)
			{
				// Image and tooltip are updated together so they always describe the same state.
				ctl.StateImage.Source = ctl.Value ? ctl.OnSource : ctl.OffSource;
				ctl.ToolTip = ctl.Value ? ctl.OnToolTip : ctl.OffToolTip;
			}
		}
	}
}
