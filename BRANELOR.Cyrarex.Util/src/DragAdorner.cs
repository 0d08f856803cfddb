/*
 * Draws drag feedback above an adorned element. The feedback UI sits in a single ContentPresenter
 * that ignores hit testing. It is moved by a translation added to the transform the adorner layer
 * computes, and each change to Offset asks the layer to redo the adorned element's adorners.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BRANELOR.Cyrarex.Util
{
    public class DragAdorner : Adorner
    {
        private ContentPresenter contentPresenter;
        private Vector offset;

        public DragAdorner(UIElement adornedElt, UIElement feedbackUI)
            : base(adornedElt)
        {
            contentPresenter = new ContentPresenter();
            contentPresenter.Content = feedbackUI;
            // Hit testing is off so the feedback under the cursor does not take drag events from
            // the elements beneath it.
            contentPresenter.IsHitTestVisible = false;
        }

        public Vector Offset
        {
            get { return offset; }
            // Setting Offset triggers an update, which makes the layer call GetDesiredTransform
            // again with the new value.
            set { offset = value; Update(); }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            // The translation is added after the base transform, so Offset is measured in the
            // adorned element's coordinate space.
            result.Children.Add(new TranslateTransform(Offset.X, Offset.Y));
            return result;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            contentPresenter.Measure(constraint);
            return contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return contentPresenter;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        private void Update()
        {
            // Parent is an AdornerLayer only after the adorner has been added to one. Before that,
            // Update does nothing.
            AdornerLayer adornerLayer = this.Parent as AdornerLayer;
            if (adornerLayer != null)
            {
                adornerLayer.Update(this.AdornedElement);
            }
        }
    }
}
