/*
 * Overlays one MeasuringTapeControl on an adorned element, registering it as both logical and
 * visual child. Layout measures it with the adorner's constraint and arranges it over the whole
 * final size from the origin. GetMeasuringTape hands the same instance to callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using BRANELOR.Cyrarex.DynDispImage;


internal sealed class MeasuringTapeAdorner : Adorner
   {
   private MeasuringTapeControl PolylineControl;

   System.Collections.ArrayList m_logicalChildren;

   public MeasuringTapeAdorner(UIElement element)
      : base(element)
      {
         this.PolylineControl = new MeasuringTapeControl();
         // The visual link makes it render and hit-test; the logical link lets resources and
         // inherited properties reach it.
         this.AddLogicalChild(PolylineControl);
         this.AddVisualChild(PolylineControl);
      }

   public MeasuringTapeControl GetMeasuringTape()
      {
      return PolylineControl;
      }

   protected override Size MeasureOverride(Size constraint)
      {
         PolylineControl.Measure(constraint);

         return PolylineControl.DesiredSize;
      }

   protected override Size ArrangeOverride(Size finalSize)
      {
         Point controlLocation = new Point(0, 0);
         // The control fills the adorner from its top-left corner regardless of its desired size.
         Rect rect = new Rect(controlLocation, finalSize);
         PolylineControl.Arrange(rect);
         return finalSize;
      }

   protected override int VisualChildrenCount
      {
      // Must match GetVisualChild, which serves only index 0.
      get { return 1; }
      }

   protected override Visual GetVisualChild(int index)
      {
      if (index != 0)
         {
         throw new ArgumentOutOfRangeException("Invalid visual child index");
         }
      return PolylineControl;
      }

   protected override IEnumerator LogicalChildren
      {
      get
         {
         // Built on first enumeration and reused afterwards; it holds only the one control.
         if (m_logicalChildren == null)
            {
            m_logicalChildren = new System.Collections.ArrayList();
            m_logicalChildren.Add(PolylineControl);
            }
         return m_logicalChildren.GetEnumerator();
         }
      }
   }
