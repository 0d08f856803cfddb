/*
 * Draws a measuring tape between two screen points and keeps its derived values current through
 * dependency property callbacks. Changing ScreenPoint1 or ScreenPoint2 recomputes ScreenDistance
 * and TapeAngle. A change of TapeAngle then sets TextAngle to 0 or 180 degrees so the label stays
 * upright, and changing DarkBackground sets TextBrush to white or black. WorldDistance and Units
 * are values the control only stores; the three derived properties are registered read-only and
 * set through their keys.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace BRANELOR.Cyrarex.DynDispImage
{
  /// <summary>
  /// Interaction logic for MeasuringTapeControl.xaml
  /// </summary>
  public partial class MeasuringTapeControl : UserControl
  {
    public MeasuringTapeControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Both points share OnChangedScreenPoint, which reads the current values of both from the
    /// control, so changing either one recomputes the same results.
    /// </summary>
    public static readonly DependencyProperty ScreenPoint1Property = DependencyProperty.Register("ScreenPoint1",
                                                                                       typeof(Point),
                                                                                       typeof(MeasuringTapeControl),
                                                                                       new UIPropertyMetadata(
                                                                                         new Point(0.0, 0.0),
                                                                                         OnChangedScreenPoint));

    public static readonly DependencyProperty ScreenPoint2Property = DependencyProperty.Register("ScreenPoint2",
                                                                                       typeof(Point),
                                                                                       typeof(MeasuringTapeControl),
                                                                                       new UIPropertyMetadata(
                                                                                         new Point(0.0, 0.0),
                                                                                         OnChangedScreenPoint));

    /// <summary>
    /// Registered read-only, so outside code can read ScreenDistance but only this class or a
    /// subclass can set it, through the key.
    /// </summary>
    public static readonly DependencyPropertyKey ScreenDistancePropertyKey = DependencyProperty.RegisterReadOnly("ScreenDistance",
                                                                                       typeof(Double),
                                                                                       typeof(MeasuringTapeControl),
                                                                                       new UIPropertyMetadata(
                                                                                         0.0));

     public static readonly DependencyProperty ScreenDistanceProperty = ScreenDistancePropertyKey.DependencyProperty;


    public static readonly DependencyProperty WorldDistanceProperty = DependencyProperty.Register("WorldDistance",
                                                                                       typeof(Double),
                                                                                       typeof(MeasuringTapeControl),
                                                                                       new UIPropertyMetadata(0.0));

    /// <summary>
    /// The default true matches the White default of TextBrush. The callback runs only on an actual
    /// change, so these two defaults must stay paired or the initial text colour will not match the
    /// flag.
    /// </summary>
    public static readonly DependencyProperty DarkBackgroundProperty = DependencyProperty.Register("DarkBackground",
                                                                                       typeof(Boolean),
                                                                                       typeof(MeasuringTapeControl),
                                                                                       new UIPropertyMetadata(true, OnChangedDarkBackground));

    /// <summary>
    /// TextBrush can also be set directly; such a value lasts until DarkBackground next changes and
    /// overwrites it.
    /// </summary>
    public static readonly DependencyProperty TextBrushProperty = DependencyProperty.Register("TextBrush",
                                                                                       typeof(Brush),
                                                                                       typeof(MeasuringTapeControl),
                                                                                       new UIPropertyMetadata(Brushes.White));

    public static readonly DependencyProperty UnitsProperty = DependencyProperty.Register("Units",
                                                                                       typeof(String),
                                                                                       typeof(MeasuringTapeControl),
                                                                                       new UIPropertyMetadata(String.Empty));

    /// <summary>
    /// Setting TapeAngle fires OnTapeAngleChanged, which is the only code that sets TextAngle.
    /// </summary>
    public static readonly DependencyPropertyKey TapeAnglePropertyKey = DependencyProperty.RegisterReadOnly("TapeAngle",
                                                                                       typeof(Double),
                                                                                       typeof(MeasuringTapeControl),
                                                                                       new UIPropertyMetadata(0.0, OnTapeAngleChanged));

    public static readonly DependencyProperty TapeAngleProperty = TapeAnglePropertyKey.DependencyProperty;

    public static readonly DependencyPropertyKey TextAnglePropertyKey = DependencyProperty.RegisterReadOnly("TextAngle",
                                                                                       typeof(Double),
                                                                                       typeof(MeasuringTapeControl),
                                                                                       new UIPropertyMetadata(0.0));

    public static readonly DependencyProperty TextAngleProperty = TextAnglePropertyKey.DependencyProperty;

    #region Properties
    public Point ScreenPoint1
    {
      get { return (Point)GetValue(ScreenPoint1Property); }
      set { SetValue(ScreenPoint1Property, value); }
    }

    public Point ScreenPoint2
    {
      get { return (Point)GetValue(ScreenPoint2Property); }
      set { SetValue(ScreenPoint2Property, value); }
    }

    public double ScreenDistance
    {
      get { return (double)GetValue(ScreenDistanceProperty); }
      protected set { SetValue(ScreenDistancePropertyKey, value); }
    }

    public double WorldDistance
    {
      get { return (double)GetValue(WorldDistanceProperty); }
      set  { SetValue(WorldDistanceProperty, value);}
    }

    public bool DarkBackground
    {
      get { return (bool)GetValue(DarkBackgroundProperty); }
      set  { SetValue(DarkBackgroundProperty, value);}
    }

    public Brush TextBrush
    {
      get { return (Brush)GetValue(TextBrushProperty); }
      set  { SetValue(TextBrushProperty, value);}
    }

    public string Units
    {
      get { return (string)GetValue(UnitsProperty); }
      set  { SetValue(UnitsProperty, value);}
    }

    public double TapeAngle
    {
      get { return (double)GetValue(TapeAngleProperty);}
      protected set { SetValue(TapeAnglePropertyKey, value);}
    }

    public double TextAngle
    {
      get { return (double)GetValue(TextAngleProperty);}
      protected set { SetValue(TextAnglePropertyKey, value);}
    }

    #endregion
      
    public static void OnChangedScreenPoint(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var tapeControl = o as MeasuringTapeControl;
      if (tapeControl == null)
        return;
      // Differences are taken as point 2 minus point 1, so the angle gives the direction from the
      // first point to the second.
      double dx = tapeControl.ScreenPoint2.X - tapeControl.ScreenPoint1.X;
      double dy = tapeControl.ScreenPoint2.Y - tapeControl.ScreenPoint1.Y;

      // Euclidean length: points (0,0) and (3,4) give dx 3, dy 4 and a distance of 5; equal points
      // give 0.
      tapeControl.ScreenDistance = Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
      // Atan2 returns radians in -π..π, converted here to degrees in -180..180, so (3,4) gives
      // about 53.13. WPF screen y grows downward, so a positive angle turns clockwise on screen.
      // Equal points give Atan2(0,0) = 0.
      tapeControl.TapeAngle = Math.Atan2(dy, dx) / Math.PI * 180.0;
    }

    public static void OnTapeAngleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var tapeControl = o as MeasuringTapeControl;
      if (tapeControl == null)
        return;
      // Maps the angle into 0..360 so that one range test covers every leftward direction; for
      // example, -90 becomes 270.
      double displayAngle = (tapeControl.TapeAngle < 0.0) ? 360.0 + tapeControl.TapeAngle : tapeControl.TapeAngle;
      // if it goes from right to left, we need to flip the textblock so that we can see it (otherwise it's upside down
      if (displayAngle > 90.0 && displayAngle <= 270.0)
      {
        // Angles in (90, 270] point leftward: a tape from (10,0) to (0,0) gives 180 and turns the
        // text by 180, while exactly 90 (straight down on screen) keeps 0.
        tapeControl.TextAngle = 180.0;
      }
      else
        tapeControl.TextAngle = 0.0;
    }

    public static void OnChangedDarkBackground(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var tapeControl = o as MeasuringTapeControl;
      if (tapeControl == null)
        return;
      // Only these two fixed brushes are used, and any custom TextBrush is replaced whenever this
      // flag changes.
      if (tapeControl.DarkBackground) 
        tapeControl.TextBrush = Brushes.White;
      else
        tapeControl.TextBrush = Brushes.Black;
    }
  }
}
