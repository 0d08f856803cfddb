/*
 * Runs drag and drop for any element that has a DragSource or DropTarget advisor attached.
 * Mouse-down records the dragged element and start points. A move past the system drag distance
 * starts a blocking DoDragDrop. While the drag runs, the target's handlers show, move and remove a
 * preview adorner and auto-scroll nearby ScrollViewers. On drop the advisor's OnDropCompleted
 * result is stored and then passed to the source's FinishDrag. All state is held in static fields,
 * so only one drag can be in progress at a time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Markup;

namespace BRANELOR.Cyrarex.Util
{
    public static class DragDropManager
    {
        static FrameworkElement dragSourceElement;
        /// <summary>
        /// This is true between a qualifying mouse-down and either mouse-up or the start of a drag.
        /// It stops a second drag from starting during the same press.
        /// </summary>
        static bool dragCanGo;
        /// <summary>
        /// Written by the Drop handler while DoDragDrop is running, then read after DoDragDrop
        /// returns.
        /// </summary>
        static bool dropSucceded;
        /// <summary>
        /// Mouse-down position in top-container coordinates, compared against later moves for the
        /// threshold.
        /// </summary>
        static Point dragStartPoint;
        /// <summary>
        /// Point inside the preview that should sit under the cursor. It starts as the grab point
        /// in the source, is then replaced in CreateAdorner, and is reset to the origin after a
        /// drop.
        /// </summary>
        static Point dragAdornerStartPoint;
        static DragAdorner dragAdorner;

        static IDragSourceAdvisor dragSource;
        static IDropTargetAdvisor dropTarget;
        /// <summary>
        /// Scroll viewer found at drag-enter between the element under the mouse and the target.
        /// Auto-scroll tries it first.
        /// </summary>
        static ScrollViewer dropScroll;

        #region DragSource property

        public static readonly DependencyProperty DragSourceProperty =
            DependencyProperty.RegisterAttached("DragSource", typeof(IDragSourceAdvisor), typeof(DragDropManager),
                                                new FrameworkPropertyMetadata(DragSource_PropertyChanged));

        public static IDragSourceAdvisor GetDragSource(DependencyObject obj)
        {
            return (IDragSourceAdvisor)obj.GetValue(DragSourceProperty);
        }

        public static void SetDragSource(DependencyObject obj, IDragSourceAdvisor value)
        {
            obj.SetValue(DragSourceProperty, value);
        }

        private static void DragSource_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as FrameworkElement;

            // Only changes from null to an advisor and from an advisor to null are handled.
            // Swapping one advisor for another keeps the handlers and does not update
            // SourceElement on the new advisor.
            if (e.NewValue != null && e.OldValue == null)
            {
                element.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(SourceElement_PreviewMouseLeftButtonDown);
                element.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(SourceElement_PreviewMouseLeftButtonUp);
                element.PreviewMouseMove += new MouseEventHandler(SourceElement_PreviewMouseMove);
                (e.NewValue as IDragSourceAdvisor).SourceElement = element;
            }
            else if (e.NewValue == null && e.OldValue != null)
            {
                // Removal works with new delegate instances because delegates to the same static
                // method compare equal.
                element.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(SourceElement_PreviewMouseLeftButtonDown);
                element.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(SourceElement_PreviewMouseLeftButtonUp);
                element.PreviewMouseMove -= new MouseEventHandler(SourceElement_PreviewMouseMove);
            }
		}

		#endregion

        #region DropTarget property

		public static readonly DependencyProperty DropTargetProperty =
			DependencyProperty.RegisterAttached("DropTarget", typeof(IDropTargetAdvisor), typeof(DragDropManager),
								new FrameworkPropertyMetadata(DropTarget_PropertyChanged));

		public static IDropTargetAdvisor GetDropTarget(DependencyObject obj)
		{
			return (IDropTargetAdvisor)obj.GetValue(DropTargetProperty);
		}

		public static void SetDropTarget(DependencyObject obj, IDropTargetAdvisor value)
		{
			obj.SetValue(DropTargetProperty, value);
		}

        private static void DropTarget_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as FrameworkElement;

            // Only attaching and detaching are handled, so replacing one advisor with another
            // leaves the old TargetElement in place.
            if (e.NewValue != null && e.OldValue == null)
            {
                element.DragEnter += new DragEventHandler(DropTargetElement_DragEnter);
                element.DragOver += new DragEventHandler(DropTargetElement_DragOver);
                element.DragLeave += new DragEventHandler(DropTargetElement_DragLeave);
                element.Drop += new DragEventHandler(DropTargetElement_Drop);
                // WPF raises DragEnter, DragOver and Drop on an element only when AllowDrop is
                // true.
                element.AllowDrop = true;
                (e.NewValue as IDropTargetAdvisor).TargetElement = element;
            }
            else if (e.NewValue == null && e.OldValue != null)
            {
                element.DragEnter -= new DragEventHandler(DropTargetElement_DragEnter);
                element.DragOver -= new DragEventHandler(DropTargetElement_DragOver);
                element.DragLeave -= new DragEventHandler(DropTargetElement_DragLeave);
                element.Drop -= new DragEventHandler(DropTargetElement_Drop);
                element.AllowDrop = false;
            }
        }

        private static void DropTargetElement_DragEnter(object sender, DragEventArgs e)
        {
            // The advisor of the element being entered becomes the current target for the
            // following DragOver, DragLeave and Drop events.
            dropTarget = GetDropTarget(sender as DependencyObject);
            if (dropTarget != null)
            {
                // Searches upward from the element under the mouse and stops below the target
                // element, keeping the ScrollViewer nearest the target.
                dropScroll = FindScroller(e.OriginalSource as DependencyObject, dropTarget.TargetElement);
            }

            if ((dropTarget != null) && dropTarget.IsValidDataObject(e.Data, e.AllowedEffects))
            {
                DetermineDropEffect(e);
                // Does nothing if a preview already exists, so repeated events only move it.
                CreateAdorner(sender as FrameworkElement, e.Data);
                MoveAdorner(e.GetPosition(sender as UIElement));
            }
            else
            {
                RemoveAdorner();
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private static void DropTargetElement_DragOver(object sender, DragEventArgs e)
        {
            // Auto-scrolling runs on every DragOver, even when the data is rejected.
            ScrollOnVerticalArea(e);
            ScrollOnHorizontalArea(e);

            if ((dropTarget != null) && dropTarget.IsValidDataObject(e.Data, e.AllowedEffects))
            {
                DetermineDropEffect(e);
                CreateAdorner(sender as FrameworkElement, e.Data);
                MoveAdorner(e.GetPosition(sender as UIElement));
            }
            else
            {
                RemoveAdorner();
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private static void DropTargetElement_DragLeave(object sender, DragEventArgs e)
        {
            // The effect is set for consistency, but the preview is removed either way.
            if ((dropTarget != null) && dropTarget.IsValidDataObject(e.Data, e.AllowedEffects))
            {
                DetermineDropEffect(e);
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            RemoveAdorner();
            e.Handled = true;
        }

        private static void DropTargetElement_Drop(object sender, DragEventArgs e)
        {
            if ((dropTarget != null) && dropTarget.IsValidDataObject(e.Data, e.AllowedEffects))
            {
                DetermineDropEffect(e);

                // Subtracting the cursor's position within the adorner gives the adorner's
                // top-left in target coordinates. For example, a cursor at (100,80) in the target
                // and (20,10) in the adorner gives a drop point of (80,70).
                Point dropPoint = e.GetPosition(sender as UIElement);
                if(dragAdorner != null)
                {
                    Point p = e.GetPosition(dragAdorner);
                    dropPoint.X -= p.X;
                    dropPoint.Y -= p.Y;
                }

                // Stored for the source side, which receives it in FinishDrag after DoDragDrop
                // returns.
                dropSucceded = dropTarget.OnDropCompleted(e.Data, dropPoint);
                // Reset so a later preview does not reuse this drag's grab point.
                dragAdornerStartPoint = new Point(0.0, 0.0);
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            RemoveAdorner();
            e.Handled = true;
        }
        #endregion
 
        #region Drag source events

        private static void SourceElement_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragSource = GetDragSource(sender as DependencyObject);
            if (dragSource != null)
            {
                // The advisor may pick an ancestor or child of the clicked element as the one to
                // drag.
                dragSourceElement = dragSource.GetDraggedElement(e.Source as FrameworkElement,
                                                                 e.OriginalSource as FrameworkElement);

                if (!dragSource.IsDraggable(dragSourceElement))
                {
                    dragSourceElement = null;
                    return;
                }

                // Threshold coordinates are relative to the top container, so movement is compared
                // in one fixed space even when the source moves.
                dragStartPoint = e.GetPosition(dragSource.GetTopContainer());

                // Grab point inside the dragged element, later sent with the data as
                // "DragOffsetPoint".
                dragAdornerStartPoint = e.GetPosition(dragSourceElement);
                dragCanGo = true;
            }
        }

        private static void SourceElement_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing before the threshold is passed cancels the drag that was about to start.
            dragCanGo = false;
        }

        private static void SourceElement_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Only drag and drop when the mouse is pressed
            if (!dragCanGo || dragSource == null || dragSourceElement == null || e.LeftButton != MouseButtonState.Pressed)
                return;

            // Any exception raised while the drag starts or runs is caught and ignored. Steps
            // after the throw point, such as FinishDrag and clearing dragSourceElement, are then
            // skipped.
            try
            {
	            // Check if threshold expired for the drag mouse cursor
	            // itself; only then start drag and drop.
	            if (CheckThreshold(e.GetPosition(dragSource.GetTopContainer())))
	            {
                    
	                // Cleared before DoDragDrop so the mouse moves it generates cannot start
	                // another drag.
	                dragCanGo = false;
	                dropSucceded = false;
	
	                // Setup drag our data for drag and drop
	                var data = dragSource.GetDataObject(dragSourceElement);
                    // Sends the grab point to the drop target, which uses it when
                    // RespectOffsetPoint is true.
                    data.SetData("DragOffsetPoint", dragAdornerStartPoint);
	
	                // Do our drag and drop!
	                var resultDropEffects = DragDrop.DoDragDrop(dragSourceElement,
	                                                                data,
	                                                                dragSource.SupportedEffects);
	
	                // DoDragDrop blocks until the drop or cancel, so dropSucceded now holds the
	                // value written by the target's Drop handler, or false if no drop happened.
	                dragSource.FinishDrag(dragSourceElement, data, resultDropEffects, dropSucceded);
	
	                RemoveAdorner();
	
	                dragSourceElement = null;
	
	            }
            }
            catch (System.Exception)
            { }

        }

        #endregion

        #region Helping methods

        /// <summary>
        /// If neither Move nor Copy is allowed the effect is None. If both are allowed, Ctrl
        /// chooses Copy and otherwise Move. If only one is allowed, the effect WPF already set is
        /// kept. The target advisor then has the final word.
        /// </summary>
        private static void DetermineDropEffect(DragEventArgs e)
        {
            // Ctrl - DragDropEffects.Copy, otherwise DragDropEffects.Move

            if (((e.AllowedEffects & DragDropEffects.Move) == 0) &&
                ((e.AllowedEffects & DragDropEffects.Copy) == 0))
            {
                e.Effects = DragDropEffects.None;
            }
            else if (((e.AllowedEffects & DragDropEffects.Move) != 0) &&
                ((e.AllowedEffects & DragDropEffects.Copy) != 0))
            {
                e.Effects = (((e.KeyStates & DragDropKeyStates.ControlKey) != 0) ? DragDropEffects.Copy : DragDropEffects.Move);
            }

            if (dropTarget != null)
                e.Effects = dropTarget.GetDragDropEffect(e.Data, e.Effects);
        }

        /// <summary>
        /// A drag starts when the cursor has moved strictly more than the system minimum drag
        /// distance on at least one axis. Moving exactly that distance does not count.
        /// </summary>
        private static bool CheckThreshold(Point currentPosition)
        {
            // Get current mouse position
            var mousePos = currentPosition;

            // Check if the mouse moved
            var diff = Math.Abs(mousePos.X - dragStartPoint.X) > SystemParameters.MinimumHorizontalDragDistance;

            diff |= Math.Abs(mousePos.Y - dragStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance;

            return diff;
        }

        static void CreateAdorner(FrameworkElement element, IDataObject data)
        {
            if (dropTarget == null)
                return;

            // Only one preview exists at a time. Later calls leave it unchanged until
            // RemoveAdorner clears it.
            if (dragAdorner == null)
            {
                FrameworkElement draggedElement = dropTarget.GetVisualFeedback(data);
                if (draggedElement != null)
                {
                    if(data.GetDataPresent("DragOffsetPoint") && dropTarget.RespectOffsetPoint)
                    {
                        // Keeps the grab point from the source, so the preview stays under the
                        // cursor where the element was picked up.
                        dragAdornerStartPoint = (Point)data.GetData("DragOffsetPoint");
                         
                    }
                    else
                    {
                        draggedElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        // Centres the preview on the cursor. Width 100 with Height NaN and a
                        // desired height of 40 gives (50,20).
                        dragAdornerStartPoint = new Point((double.IsNaN(draggedElement.Width) ? draggedElement.DesiredSize.Width : draggedElement.Width) / 2,
                                                          (double.IsNaN(draggedElement.Height) ? draggedElement.DesiredSize.Height : draggedElement.Height) / 2);
                    }
                }

                AdornerLayer layer = AdornerLayer.GetAdornerLayer(dropTarget.GetTopContainer());

                // The adorner decorates the target element but goes into the top container's
                // layer. A null preview still creates an empty adorner.
                dragAdorner = new DragAdorner(element, draggedElement);
                layer.Add(dragAdorner);
            }
        }

        static void RemoveAdorner()
        {
            if (dragAdorner != null)
            {
                // Removal uses the same top container layer as creation. With no target the field
                // is cleared but the layer is left as it is.
                if (dropTarget != null)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(dropTarget.GetTopContainer());
                    layer.Remove(dragAdorner);
                }
                dragAdorner = null;
            }

        }

        static void MoveAdorner(Point location)
        {
            if (!(dragAdorner == null))
            {
                // Keeps the grab point under the cursor. A cursor at (120,90) with a grab point of
                // (50,20) gives an offset of (70,70) from the adorned element.
                dragAdorner.Offset = location - dragAdornerStartPoint;
            }
        }

        static void ScrollOnVerticalArea(DragEventArgs e)
        {
            const double scrollSpeed = 15;

            // Uses the viewer found at drag-enter if the cursor is in one of its scroll bands.
            // Otherwise it falls back to the first ScrollViewer at or above the target element.
            // The fallback is local and dropScroll keeps its value.
            ScrollViewer scroller = dropScroll;

            if (dropTarget != null)
            {
                if(scroller == null)
                {
                    scroller = FindScroller(dropTarget.TargetElement, null);
                }
                else
                {
                    Point mousePosition = e.GetPosition(scroller);
                    if(!ScrollOnVerticalAreaPossible(scroller, mousePosition))
                    {
                        scroller = FindScroller(dropTarget.TargetElement, null);
                    }
                }
            }

            if(scroller == null)
                return;

            Point mousePos = e.GetPosition(scroller); ;
            if(ScrollOnVerticalAreaPossible(scroller, mousePos))
            {
                // The nearer half decides the direction, and the step grows toward the edge. At
                // Y=5 it scrolls up by 10. With ViewportHeight 300 and Y=295 it scrolls down by
                // 10.
                if(mousePos.Y < (scroller.ViewportHeight - mousePos.Y))
                {
                    scroller.ScrollToVerticalOffset(scroller.VerticalOffset - (scrollSpeed - mousePos.Y));
                }
                else
                {
                    scroller.ScrollToVerticalOffset(scroller.VerticalOffset +  scrollSpeed - (scroller.ViewportHeight - mousePos.Y));
                }
            }
        }

        static void ScrollOnHorizontalArea(DragEventArgs e)
        {
            const double scrollSpeed = 15;

            // Same choice of viewer as the vertical case, applied to the horizontal bands.
            ScrollViewer scroller = dropScroll;

            if (dropTarget != null)
            {
                if(scroller == null)
                {
                    scroller = FindScroller(dropTarget.TargetElement, null);
                }
                else
                {
                    Point mousePosition = e.GetPosition(scroller);
                    if(!ScrollOnHorizontalAreaPossible(scroller, mousePosition))
                    {
                        scroller = FindScroller(dropTarget.TargetElement, null);
                    }
                }
            }

            if(scroller == null)
                return;

            Point mousePos = e.GetPosition(scroller); ;
            if(ScrollOnHorizontalAreaPossible(scroller, mousePos))
            {
                // At X=3 it scrolls left by 12. With ViewportWidth 400 and X=390 it scrolls right
                // by 5.
                if(mousePos.X < (scroller.ViewportWidth - mousePos.X))
                {
                    scroller.ScrollToHorizontalOffset(scroller.HorizontalOffset - (scrollSpeed - mousePos.X));
                }
                else
                {
                    scroller.ScrollToHorizontalOffset(scroller.HorizontalOffset +  scrollSpeed - (scroller.ViewportWidth - mousePos.X));
                }
            }
        }

        static bool ScrollOnVerticalAreaPossible(ScrollViewer scroller, Point mousePosition)
        {
            const double scrollMargin = 15.0;
            // True within 15 units inside the top edge when not already at the top, or within 15
            // units inside the bottom edge when more content lies below. Both ends of the band are
            // exclusive.
            return (mousePosition.Y > 0 && mousePosition.Y < scrollMargin && scroller.VerticalOffset > 0.0) ||
                (mousePosition.Y < scroller.ViewportHeight && (scroller.ViewportHeight - mousePosition.Y) < scrollMargin && scroller.VerticalOffset < (scroller.ExtentHeight - scroller.ViewportHeight));
        }

        static bool ScrollOnHorizontalAreaPossible(ScrollViewer scroller, Point mousePosition)
        {
            const double scrollMargin = 15.0;
            // The horizontal version of the same bands: the left band needs HorizontalOffset above
            // 0, and the right band needs room left before ExtentWidth.
            return (mousePosition.X > 0 && mousePosition.X < scrollMargin && scroller.HorizontalOffset > 0.0) ||
                (mousePosition.X < scroller.ViewportWidth && (scroller.ViewportWidth - mousePosition.X) < scrollMargin && scroller.HorizontalOffset < (scroller.ExtentWidth - scroller.ViewportWidth));
        }

        /// <summary>
        /// Walks visual parents from startElement. With no endElement it returns the first
        /// ScrollViewer found, which may be startElement itself. With an endElement it keeps the
        /// last ScrollViewer seen before reaching it, which is the one nearest endElement. The walk
        /// stops at a non-visual node and returns whatever has been found so far.
        /// </summary>
        static ScrollViewer FindScroller(DependencyObject startElement, DependencyObject endElement)
        {
            ScrollViewer result = null;
            while (startElement != null && startElement != endElement)
            {
                if (startElement is ScrollViewer)
                {
                    result = startElement as ScrollViewer;
                    if (endElement == null)
                        break;
                }


                if (startElement is System.Windows.Media.Visual || startElement is System.Windows.Media.Media3D.Visual3D)
                {
                    startElement = System.Windows.Media.VisualTreeHelper.GetParent(startElement);
                }
                else
                {
                    break;
                }
            }
            return result;
        }
        #endregion
    }
}
