/*
 * WPF adorner that hosts one FrameworkElement as content over an adorned FrameworkElement and
 * positions it relative to that element. Placement, alignment and offsets are dependency
 * properties, while explicit positions are plain fields in which NaN means automatic. During
 * arrange, an explicit position is used as it is. Otherwise, the content's own alignment picks an
 * edge of the adorned element, the placement puts the content inside, centered on, or outside that
 * edge, and the offset is added. DisconnectChild undoes the tree links made in the constructor.
 */
using System.Collections;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using BRANELOR.Cyrarex.Util.Generic;

namespace BRANELOR.Cyrarex.Util
{
  public class FrameworkElementAdorner : Adorner
  {
    public static readonly DependencyProperty ContentProperty =
      DependencyProperty.Register(
        HiddenStrings.Lookup(1661403728), typeof(FrameworkElement),
        typeof(FrameworkElementAdorner));

    public static readonly DependencyProperty HorizontalPlacementProperty =
      DependencyProperty.Register(HiddenStrings.Lookup(1661408457),
        typeof(AdornerPlacement),
        typeof(FrameworkElementAdorner),
        new FrameworkPropertyMetadata(AdornerPlacement.Inside));

    public static readonly DependencyProperty VerticalPlacementProperty =
      DependencyProperty.Register(HiddenStrings.Lookup(1661408483),
        typeof(AdornerPlacement),
        typeof(FrameworkElementAdorner),
        new FrameworkPropertyMetadata(AdornerPlacement.Inside));

    public static readonly DependencyProperty HorizontalOffsetProperty =
      DependencyProperty.Register(HiddenStrings.Lookup(1661408507),
        typeof(double), typeof(FrameworkElementAdorner),
        new FrameworkPropertyMetadata(0.0));

    public static readonly DependencyProperty VerticalOffsetProperty =
      DependencyProperty.Register(HiddenStrings.Lookup(1661409040),
        typeof(double), typeof(FrameworkElementAdorner),
        new FrameworkPropertyMetadata(0.0));

    /// <summary>
    /// NaN means the coordinate is computed in ArrangeOverride; any other value is used directly as
    /// the coordinate.
    /// </summary>
    private double m_horizontalPosition;
    private double m_verticalPosition;

    public FrameworkElementAdorner(FrameworkElement adornerContent, FrameworkElement adornedElement)
      : base(adornedElement)
    {
      // Both start as NaN, so positioning is automatic until a caller sets them.
      HorizontalPosition = VerticalPosition = double.NaN;
      Content = adornerContent;

      // Content becomes the single logical and visual child; VisualChildrenCount and
      // GetVisualChild assume exactly this one child.
      AddLogicalChild(Content);
      AddVisualChild(Content);
    }

    public double HorizontalPosition
    {
      get { return m_horizontalPosition; }
      set { m_horizontalPosition = value; }
    }


    public double VerticalPosition
    {
      get { return m_verticalPosition; }
      set { m_verticalPosition = value; }
    }


    public FrameworkElement Content
    {
      get { return (FrameworkElement)GetValue(ContentProperty); }
      set { SetValue(ContentProperty, value); }
    }


    public AdornerPlacement HorizontalPlacement
    {
      get { return (AdornerPlacement)GetValue(HorizontalPlacementProperty); }
      set { SetValue(HorizontalPlacementProperty, value); }
    }


    public AdornerPlacement VerticalPlacement
    {
      get { return (AdornerPlacement)GetValue(VerticalPlacementProperty); }
      set { SetValue(VerticalPlacementProperty, value); }
    }


    public double HorizontalOffset
    {
      get { return (double)GetValue(HorizontalOffsetProperty); }
      set { SetValue(HorizontalOffsetProperty, value); }
    }


    public double VerticalOffset
    {
      get { return (double)GetValue(VerticalOffsetProperty); }
      set { SetValue(VerticalOffsetProperty, value); }
    }

    protected override int VisualChildrenCount
    {
      get { return 1; }
    }

    protected override IEnumerator LogicalChildren
    {
      get { return Content.AsEnumerable().GetEnumerator(); }
    }

    /// <summary>
    /// Content receives the full constraint, and its desired size becomes the adorner's.
    /// </summary>
    protected override Size MeasureOverride(Size constraint)
    {
      Content.Measure(constraint);
      return Content.DesiredSize;
    }

    /// <summary>
    /// Offsets affect only computed positions, not explicit ones. The result is the child's size
    /// rather than finalSize.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
      var x = HorizontalPosition;
      if (double.IsNaN(x))
      {
        x = DetermineXPosition();
      }

      var y = VerticalPosition;
      if (double.IsNaN(y))
      {
        y = DetermineYPosition();
      }

      var childWidth = DetermineWidth();
      var childHeight = DetermineHeight();

      Content?.Arrange(new Rect(x, y, childWidth, childHeight));

      return new Size(childWidth, childHeight);
    }

    /// <summary>
    /// The content's HorizontalAlignment picks the edge and HorizontalPlacement picks the side of
    /// that edge, with Inside as the fall-through. With adorned width 100, content width 20 and
    /// offset 5: Right+Inside gives 85, Right+Center 95, Right+Outside 105, Left+Outside -15, and
    /// Center alignment 45.
    /// </summary>
    private double DetermineXPosition()
    {
      switch (Content.HorizontalAlignment)
      {
        case HorizontalAlignment.Left:
          if (HorizontalPlacement == AdornerPlacement.Center)
          {
            return 0 - Content.DesiredSize.Width / 2 + HorizontalOffset;
          }

          if (HorizontalPlacement == AdornerPlacement.Outside)
          {
            return 0 - Content.DesiredSize.Width + HorizontalOffset;
          }

          return HorizontalOffset;
        case HorizontalAlignment.Right:
          if (HorizontalPlacement == AdornerPlacement.Center)
          {
            // AdornedElement comes from the constructor's FrameworkElement parameter, so this cast
            // yields a non-null element.
            return (AdornedElement as FrameworkElement).ActualWidth - Content.DesiredSize.Width / 2 + HorizontalOffset;
          }

          if (HorizontalPlacement == AdornerPlacement.Outside)
          {
            return (AdornedElement as FrameworkElement).ActualWidth + HorizontalOffset;
          }

          return (AdornedElement as FrameworkElement).ActualWidth - Content.DesiredSize.Width + HorizontalOffset;
        case HorizontalAlignment.Center:
          return ((AdornedElement as FrameworkElement).ActualWidth - Content.DesiredSize.Width) / 2 +
                 HorizontalOffset;
        // Stretch pins the content to 0 and ignores the offset; DetermineWidth then spans the full
        // adorned width.
        case HorizontalAlignment.Stretch:
          return 0;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Vertical counterpart of DetermineXPosition, using Top and Bottom edges and ActualHeight. For
    /// example, Bottom+Outside with height 40 and offset 2 gives 42, just below the element.
    /// </summary>
    private double DetermineYPosition()
    {
      switch (Content.VerticalAlignment)
      {
        case VerticalAlignment.Top:
          if (VerticalPlacement == AdornerPlacement.Center)
          {
            return 0 - Content.DesiredSize.Height / 2 + VerticalOffset;
          }

          if (VerticalPlacement == AdornerPlacement.Outside)
          {
            return 0 - Content.DesiredSize.Height + VerticalOffset;
          }

          return VerticalOffset;
        case VerticalAlignment.Bottom:
          if (VerticalPlacement == AdornerPlacement.Center)
          {
            return (AdornedElement as FrameworkElement).ActualHeight - Content.DesiredSize.Height / 2 + VerticalOffset;
          }

          if (VerticalPlacement == AdornerPlacement.Outside)
          {
            return (AdornedElement as FrameworkElement).ActualHeight + VerticalOffset;
          }

          return (AdornedElement as FrameworkElement).ActualHeight - Content.DesiredSize.Height + VerticalOffset;
        case VerticalAlignment.Center:
          return ((AdornedElement as FrameworkElement).ActualHeight - Content.DesiredSize.Height) / 2 +
                 VerticalOffset;
        case VerticalAlignment.Stretch:
          return 0;
        default:
          return 0;
      }
    }

    /// <summary>
    /// An explicit HorizontalPosition always uses the desired width, even under Stretch; only
    /// automatic Stretch takes the adorned element's ActualWidth.
    /// </summary>
    private double DetermineWidth()
    {
      if (!double.IsNaN(HorizontalPosition))
      {
        return Content.DesiredSize.Width;
      }

      switch (Content.HorizontalAlignment)
      {
        case HorizontalAlignment.Left:
        case HorizontalAlignment.Center:
        case HorizontalAlignment.Right:
          return Content.DesiredSize.Width;
        case HorizontalAlignment.Stretch:
          return (AdornedElement as FrameworkElement).ActualWidth;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Same rule as DetermineWidth, applied to height and VerticalPosition.
    /// </summary>
    private double DetermineHeight()
    {
      if (!double.IsNaN(VerticalPosition))
      {
        return Content.DesiredSize.Height;
      }

      switch (Content.VerticalAlignment)
      {
        case VerticalAlignment.Top:
        case VerticalAlignment.Center:
        case VerticalAlignment.Bottom:
          return Content.DesiredSize.Height;
        case VerticalAlignment.Stretch:
          return (AdornedElement as FrameworkElement).ActualHeight;
        default:
          return 0;
      }
    }

    /// <summary>
    /// The index is ignored because Content is the only child.
    /// </summary>
    protected override Visual GetVisualChild(int index)
    {
      return Content;
    }

    /// <summary>
    /// WPF allows one visual parent per element, so Content must be detached here before it can be
    /// placed in another parent.
    /// </summary>
    public void DisconnectChild()
    {
      RemoveLogicalChild(Content);
      RemoveVisualChild(Content);
    }
  }
}
