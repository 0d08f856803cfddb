namespace BRANELOR.Cyrarex.Util
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using System.Windows.Threading;

    /// <summary>
    /// Handles right-click-drag in the target element and converts it to
    /// scrolling of the scroll viewer containing the target element.
    /// </summary>
    public class GrabDragger : IWeakEventListener
    {
        private FrameworkElement _target;
        private double _prevMouseX;
        private double _prevMouseY;
        private double _nowMouseX;
        private double _nowMouseY;
        private double _moveX;
        private double _moveY;
        private DragDirection _dragDirection;
        private ScrollViewer _scrollViewer;
        private Cursor _dragCursor;
        private Cursor _horizontalCursor;
        private Cursor _verticalCursor;
        private DispatcherTimer _cursorTimer;
        private enum DragDirection
        {
            Undecided,
            Vertical,
            Horizontal
        }

        /// <summary>
        /// This attach object is used to store the instance of GrabDragger for the current element
        /// </summary>
        public static DependencyProperty EasyScrollingEffectProperty =
                DependencyProperty.RegisterAttached("EasyScrollingEffect", typeof(GrabDragger), typeof(GrabDragger));

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="element">The FrameworkElement on which to listen for drag operations.</param>
        public GrabDragger(FrameworkElement element)
        {
            // The drag cursor appears only after the button has been held for 333 ms. The release
            // handler stops the timer, so a shorter click never shows it. The timer starts on
            // every press, even when no ScrollViewer was found.
            _cursorTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(333), DispatcherPriority.Normal, (sender, e) =>
            {
                _cursorTimer.Stop();
                Mouse.OverrideCursor = _dragCursor;
            }, Dispatcher.CurrentDispatcher);
            // This DispatcherTimer constructor starts the timer immediately. Stopping it here
            // keeps it idle until the first right-button press.
            _cursorTimer.Stop();
            _target = element;
            // Weak managers keep the element's events from holding this listener alive. The
            // attached EasyScrollingEffect value on the element is what keeps the instance
            // referenced.
            WeakEventManagerBase<EventManagers.PreviewMouseRightButtonDownEventManager, FrameworkElement>.AddListener(_target, this);
            WeakEventManagerBase<EventManagers.PreviewMouseRightButtonUpEventManager, FrameworkElement>.AddListener(_target, this);
            WeakEventManagerBase<EventManagers.PreviewMouseMoveEventManager, FrameworkElement>.AddListener(_target, this);

            // If any cursor resource fails to load, all three cursors fall back to the system
            // scroll cursors, replacing any that had already loaded.
            try
            {
                using (var stm = Application.GetResourceStream(new Uri(
                    @"/BRANELOR.Cyrarex.Util;component/mcsdrag65.cur", UriKind.Relative)).Stream)
                {
                    _dragCursor = new Cursor(stm);
                }
                using (var stm = Application.GetResourceStream(new Uri(
                    @"/BRANELOR.Cyrarex.Util;component/mcsdragw65.cur", UriKind.Relative)).Stream)
                {
                    _horizontalCursor = new Cursor(stm);
                }
                using (var stm = Application.GetResourceStream(new Uri(
                    @"/BRANELOR.Cyrarex.Util;component/mcsdrag65.cur", UriKind.Relative)).Stream)
                {
                    _verticalCursor = new Cursor(stm);
                }
            }
            catch
            {
                _dragCursor = Cursors.ScrollAll;
                _horizontalCursor = Cursors.ScrollWE;
                _verticalCursor = Cursors.ScrollNS;
            }
        }

        /// <summary>
        /// A property indicating whether to use easy scrolling.
        /// </summary>
        public static DependencyProperty UseEasyScrollerProperty =
            DependencyProperty.RegisterAttached("UseEasyScroller", typeof(bool), typeof(GrabDragger),
            new PropertyMetadata(false, OnUseEasyScrollerPropertyChanged));

        public static bool GetUseEasyScroller(DependencyObject sender)
        {
            return (bool) sender.GetValue(UseEasyScrollerProperty);
        }

        public static void SetUseEasyScroller(DependencyObject sender, bool useEasyScroller)
        {
            sender.SetValue(UseEasyScrollerProperty, useEasyScroller);
        }

        private static void OnUseEasyScrollerPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var element = obj as FrameworkElement;

            if (element != null)
            {
                if ((bool)e.NewValue)
                {
                    // This is a local-value check, so setting true again never creates a second
                    // GrabDragger or a second set of listeners on the same element.
                    if (element.ReadLocalValue(EasyScrollingEffectProperty) == DependencyProperty.UnsetValue)
                    {
                        var scroller = new GrabDragger(element);
                        element.SetValue(EasyScrollingEffectProperty, scroller);
                    }
                }
                else
                {
                    // The listeners are removed before the stored instance is dropped. Otherwise
                    // the element would keep delivering events to an orphaned GrabDragger.
                    if (element.ReadLocalValue(EasyScrollingEffectProperty) != DependencyProperty.UnsetValue)
                    {
                        ((GrabDragger)element.ReadLocalValue(EasyScrollingEffectProperty)).DetachListeners();
                        element.SetValue(EasyScrollingEffectProperty, DependencyProperty.UnsetValue);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the mouse right button is pressed down on the element.
        /// </summary>
        /// <param name="sender">Object in which the event occurred (should be our _target).</param>
        /// <param name="args">Mouse button event arguments.</param>
        public void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs args)
        {
            var source = args.OriginalSource as UIElement;

            // Begin handling and capturing the mouse only if we find a ScrollViewer.
            if (DoesVisualChainContainScrollViewer(GetVisualChild(args)))
            {
                // Capture goes to the original source so moves keep arriving outside it.
                // OnPreviewMouseMove acts only on events whose OriginalSource is this captured
                // element.
                Mouse.Capture(source, CaptureMode.Element);

                // Positions are relative to the _scrollViewer that
                // DoesVisualChainContainScrollViewer just stored, so this must run after that
                // call.
                _prevMouseX = args.GetPosition(_scrollViewer).X;
                _prevMouseY = args.GetPosition(_scrollViewer).Y;
                _dragDirection = DragDirection.Undecided;
            }
            _cursorTimer.Start();
        }

        /// <summary>
        /// Called when the mouse right button is released over the element.  This is only considered
        /// to be the end of the drag if we are currently in a drag.
        /// </summary>
        /// <param name="sender">Object in which the event occurred (should be our _target).</param>
        /// <param name="args">Mouse button event arguments.</param>
        public void OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs args)
        {
            _cursorTimer.Stop();
            Mouse.Capture(args.OriginalSource as UIElement, CaptureMode.None);
            _scrollViewer = null;
            Mouse.OverrideCursor = null;
            // A non-zero _nowMouseX or _nowMouseY means a drag move was measured since the last
            // release. Only then is the release marked handled, so a plain right click without a
            // drag still reaches later handlers.
            if (0 != _nowMouseX || 0 != _nowMouseY)
            {
                _nowMouseX = _nowMouseY = 0;
                _dragDirection = DragDirection.Undecided;

                args.Handled = true;
            }
        }

        /// <summary>
        /// Called when the mouse moves over the element.
        /// </summary>
        /// <param name="sender">Object in which the event occurred (should be our _target).</param>
        /// <param name="args">Mouse event arguments.</param>
        public void OnPreviewMouseMove(object sender, MouseEventArgs args)
        {
            // _scrollViewer is set only by a press over a scrollable viewer and is cleared on
            // release, so moves outside a drag do nothing.
            if (null == _scrollViewer) return;
            if (args.RightButton == MouseButtonState.Pressed)
            {
                var source = args.OriginalSource as UIElement;
                if (Mouse.Captured == source)
                {
                    _nowMouseX = args.GetPosition(_scrollViewer).X;
                    _nowMouseY = args.GetPosition(_scrollViewer).Y;

                    // Deltas are measured from the last point that produced a scroll, not from the
                    // previous move, because only OnScrollHorizontal and OnScrollVertical advance
                    // _prevMouseX and _prevMouseY. Small moves therefore add up: horizontal moves
                    // of 2, 2 and 2 pixels give _moveX of 2, 4 and then 6, and only the 6 passes
                    // the 5-pixel threshold and scrolls.
                    _moveX = _nowMouseX - _prevMouseX;
                    _moveY = _nowMouseY - _prevMouseY;

                    // Honor the initial drag direction unless the movement clearly changes direction.
                    bool validMovement = false;
                    // A locked direction flips only when the other axis clearly dominates, with a
                    // ratio above 2. For example, _moveX = 3 and _moveY = 7 gives 7/3 ≈ 2.33, so
                    // the drag switches to vertical and scrolls at once, skipping the 5-pixel
                    // threshold. A zero divisor is handled separately, by requiring more than 5
                    // pixels on the other axis.
                    if (DragDirection.Horizontal == _dragDirection)
                    {
                        // consider the special case where _moveX equals 0
                        if ((0 == _moveX && Math.Abs(_moveY) > 5)
                            ||(0 != _moveX && Math.Abs(_moveY/_moveX) > 2))
                        {
                            _dragDirection = DragDirection.Vertical;
                            validMovement = true;
                        } 
                        else
                        {
                            // Threshold of more than 5 logical pixels horizontally to suppress
                            // false-positive scrolling
                            validMovement = Math.Abs(_moveX) > 5;
                        }
                    }
                    else if (DragDirection.Vertical == _dragDirection)
                    {
                        // consider the special case where _moveY equals 0
                        if ((0 == _moveY && Math.Abs(_moveX) > 5 )
                            ||(0 != _moveY && Math.Abs(_moveX/_moveY) > 2))
                        {
                            _dragDirection = DragDirection.Horizontal;
                            validMovement = true;
                        } 
                        else
                        {
                            // Threshold of more than 5 logical pixels vertically to suppress
                            // false-positive scrolling
                            validMovement = Math.Abs(_moveY) > 5;
                        }
                    }
                    else
                    {
                        // The first move after a press only chooses a direction and never scrolls.
                        // A tie goes to vertical. The press point stays the reference, so the next
                        // move's delta still counts this first movement.
                        _dragDirection = (Math.Abs(_moveX) > Math.Abs(_moveY)) ?
                               DragDirection.Horizontal : DragDirection.Vertical;
                    }
                    
                    if (validMovement)
                    {
                        if (DragDirection.Horizontal == _dragDirection)
                        {
                            OnScrollHorizontal(_moveX);
                        }
                        else if (DragDirection.Vertical == _dragDirection)
                        {
                            OnScrollVertical(_moveY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the manager invokes this listener because the element
        /// is receiving an event that this listener has indicated it wishes to
        /// receive.
        /// </summary>
        /// <param name="managerType">Type of WeakEventManager that received this call.</param>
        /// <param name="sender">Object originating the event.</param>
        /// <param name="e">Event-specific arguments.</param>
        /// <returns>
        /// True if the listener handled the event.
        /// False is the listener did not recognize and handle the event.
        /// </returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(EventManagers.PreviewMouseRightButtonDownEventManager))
            {
                OnPreviewMouseRightButtonDown(sender, e as MouseButtonEventArgs);
                return true;
            }

            if (managerType == typeof(EventManagers.PreviewMouseRightButtonUpEventManager))
            {
                OnPreviewMouseRightButtonUp(sender, e as MouseButtonEventArgs);
                return true;
            }

            if (managerType == typeof(EventManagers.PreviewMouseMoveEventManager))
            {
                OnPreviewMouseMove(sender, e as MouseEventArgs);
                return true;
            }

            return false;
        }

        /// <summary>
        /// _target is cleared so a second call removes nothing twice.
        /// </summary>
        private void DetachListeners()
        {
            if (_target != null)
            {
                WeakEventManagerBase<EventManagers.PreviewMouseRightButtonDownEventManager, FrameworkElement>.RemoveListener(_target, this);
                WeakEventManagerBase<EventManagers.PreviewMouseRightButtonUpEventManager, FrameworkElement>.RemoveListener(_target, this);
                WeakEventManagerBase<EventManagers.PreviewMouseMoveEventManager, FrameworkElement>.RemoveListener(_target, this);

                _target = null;
            }
        }

        /// <summary>
        /// Finds the visual element under the mouse for the given event.
        /// </summary>
        /// <param name="args">Mouse button event arguments.</param>
        /// <returns>The visual element hit, or null.</returns>
        private DependencyObject GetVisualChild(MouseButtonEventArgs args)
        {
            // Visual sources are used as they are. Content elements are resolved by walking
            // logical parents to the first visual input element and hit-testing it at the mouse
            // position. Anything else yields null, so no drag starts.
            if (args.OriginalSource is Visual || args.OriginalSource is Visual3D)
            {
                return args.OriginalSource as DependencyObject;
            }
            else if (args.OriginalSource is FrameworkElement || args.OriginalSource is FrameworkContentElement)
            {
                var depObj = args.OriginalSource as DependencyObject;

                while ((depObj = LogicalTreeHelper.GetParent(depObj)) != null)
                {
                    if (depObj is Visual && depObj is IInputElement)
                    {
                        var visualHit = VisualTreeHelper.HitTest(depObj as Visual, args.GetPosition(depObj as IInputElement));

                        if (visualHit != null)
                        {
                            return visualHit.VisualHit;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the visual tree for a scrollable ScrollViewer and remembers it.
        /// </summary>
        /// <param name="element">The element to start from.</param>
        /// <returns>True if a scrollable ScrollViewer was found.</returns>
        private bool DoesVisualChainContainScrollViewer(DependencyObject element)
        {
            // Only visual parents are followed. A non-visual element ends the walk with no viewer
            // found.
            while (element != null && (element is Visual || element is Visual3D))
            {
                if (element is ScrollViewer)
                {
                    _scrollViewer = element as ScrollViewer;
                    // A ScrollViewer with nothing to scroll is skipped, and the walk continues to
                    // outer viewers.
                    if (_scrollViewer.ExtentHeight > _scrollViewer.ViewportHeight
                        || _scrollViewer.ExtentWidth > _scrollViewer.ViewportWidth)
                    {
                        return 0 != _scrollViewer.ViewportHeight && 0 != _scrollViewer.ExtentWidth;
                    }
                }
                element = VisualTreeHelper.GetParent(element);
            }
            _scrollViewer = null;
            return false;
        }

        /// <summary>
        /// Scrolls the scroll viewer horizontally by the given mouse movement.
        /// </summary>
        /// <param name="delta">Horizontal mouse movement.</param>
        private void OnScrollHorizontal(double delta)
        {
            // The reference point resets before the scrollability check, so a move along an axis
            // that cannot scroll is still used up and does not build toward a later scroll.
            _prevMouseX = _nowMouseX;
            _prevMouseY = _nowMouseY;

            if (_scrollViewer.ViewportWidth < _scrollViewer.ExtentWidth)
            {
                Mouse.OverrideCursor = _horizontalCursor;
                // The mouse delta is scaled by extent/viewport, so a drag across the full viewport
                // covers the full content. With extent 3000 and viewport 1000, a 10-pixel move
                // scrolls 30 pixels. The offset grows as the mouse moves right, the same way a
                // scrollbar thumb moves the content.
                _scrollViewer.ScrollToHorizontalOffset(
                    _scrollViewer.HorizontalOffset + delta * (_scrollViewer.ExtentWidth / _scrollViewer.ViewportWidth));
            }
        }

        /// <summary>
        /// Scrolls the scroll viewer vertically by the given mouse movement.
        /// </summary>
        /// <param name="delta">Vertical mouse movement.</param>
        private void OnScrollVertical(double delta)
        {
            _prevMouseX = _nowMouseX;
            _prevMouseY = _nowMouseY;

            if (_scrollViewer.ViewportHeight < _scrollViewer.ExtentHeight)
            {
                Mouse.OverrideCursor = _verticalCursor;
                _scrollViewer.ScrollToVerticalOffset(
                    _scrollViewer.VerticalOffset + delta * (_scrollViewer.ExtentHeight / _scrollViewer.ViewportHeight));
            }
        }

        /// <summary>
        /// Weak event managers so that the events do not hold a reference
        /// to the GrabDragger or the element it was attached to.
        /// </summary>
        internal sealed class EventManagers
        {
            public sealed class PreviewMouseRightButtonDownEventManager : WeakEventManagerBase<PreviewMouseRightButtonDownEventManager, FrameworkElement>
            {
                protected override void StartListening(FrameworkElement source)
                {
                    if (source != null)
                    {
                        source.PreviewMouseRightButtonDown += DeliverEvent;
                    }
                }

                protected override void StopListening(FrameworkElement source)
                {
                    if (source != null)
                    {
                        source.PreviewMouseRightButtonDown -= DeliverEvent;
                    }
                }
            }

            public sealed class PreviewMouseRightButtonUpEventManager : WeakEventManagerBase<PreviewMouseRightButtonUpEventManager, FrameworkElement>
            {
                protected override void StartListening(FrameworkElement source)
                {
                    if (source != null)
                    {
                        source.PreviewMouseRightButtonUp += DeliverEvent;
                    }
                }

                protected override void StopListening(FrameworkElement source)
                {
                    if (source != null)
                    {
                        source.PreviewMouseRightButtonUp -= DeliverEvent;
                    }
                }
            }

            public sealed class PreviewMouseMoveEventManager : WeakEventManagerBase<PreviewMouseMoveEventManager, FrameworkElement>
            {
                protected override void StartListening(FrameworkElement source)
                {
                    if (source != null)
                    {
                        source.PreviewMouseMove += DeliverEvent;
                    }
                }

                protected override void StopListening(FrameworkElement source)
                {
                    if (source != null)
                    {
                        source.PreviewMouseMove -= DeliverEvent;
                    }
                }
            }
        }
    }
}
