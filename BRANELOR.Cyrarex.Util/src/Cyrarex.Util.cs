using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Wintellect.Threading.ResourceLocks;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Enhanced monitor class that allows you to lock/unlock it.
    /// This class is thread-safe.
    /// </summary>
    public class AccessMonitor : IDisposable
    {
        private bool isAccessReentranceAllowed_;
        private int lockAccessCounter_;
        private Action onAccessFinishedCallback_;
        private Tuple<Action<object>, object> onAccessFinishedCallback1param_;
        private Tuple<Action<object, object>, object, object> onAccessFinishedCallback2params_;

        private ResourceLock lockResourceLock_;

        /// <summary>
        /// Initialize an instance of AccessMonitor class.
        /// </summary>
        /// <param name="allowReentrance">If true, reentrance of locking is allowed.</param>
        public AccessMonitor(bool allowReentrance = true)
        {
            // One lock guards the counter and the callback fields. IsBusy reads under the read
            // lock, and every change happens under the write lock.
            this.lockResourceLock_ = new ReaderWriterResourceLock();
            this.isAccessReentranceAllowed_ = allowReentrance;
            this.lockAccessCounter_ = 0; // 0 => unlocked
        }

        /// <summary>
        /// Indicates if the monitor is currently being accessed.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                using (this.lockResourceLock_.WaitToRead())
                {
                    return this.unprotectedGetIsBusy();
                }
            }
        }

        private bool unprotectedGetIsBusy()
        {
            return (this.lockAccessCounter_ > 0);
        }

        /// <summary>
        /// True, if reentrance is allowed.
        /// </summary>
        public bool IsReentranceAllowed
        {
            get { return this.isAccessReentranceAllowed_; }
        }

        /// <summary>
        /// The current nesting level of the code blocks who couldn't reentrant.
        /// </summary>
        public int NestingLevel
        {
            // Read without taking the lock, unlike IsBusy.
            get { return this.lockAccessCounter_; }
        }

        /// <summary>
        /// Try to lock the monitor.
        /// </summary>
        /// <returns>Returns an IDisposable that can be used to unlock that same monitor.</returns>
        /// <exception cref="InvalidOperationException">
        /// If the monitor is already locked and reentrance 
        /// has been not allowed at initialization.
        /// </exception>
        public IDisposable StartAccess()
        {
            // Every successful call must be matched by one FinishAccess, usually through Dispose
            // on the returned object. Otherwise the level never returns to 0 and no callback runs.
            using (this.lockResourceLock_.WaitToWrite())
            {
                // This if prevent multiple locks when reentrance has been 
                // not allowed at initialization:
                if (this.IsReentranceAllowed == false
                    && this.unprotectedGetIsBusy())
                {
                    throw new InvalidOperationException(
                        "Object already locked and reentrance is not allowed.");
                }

                this.lockAccessCounter_++;
            }
            // The returned IDisposable is the monitor itself, so each Dispose of it ends exactly
            // one access, and disposing it twice ends two.
            return this;
        }

        /// <summary>
        /// Try to lock the monitor.
        /// Optionally a callback method can be specified that will be 
        /// called when all monitor's access are done.
        /// </summary>
        /// <param name="accessFinishedCallback">The callback.</param>
        /// <returns>Returns an IDisposable that can be used to unlock that same monitor.</returns>
        /// <exception cref="InvalidOperationException">
        /// If the monitor is already locked and reentrance has been not allowed at initialization
        /// or if the callback with two parameters has been already defined.
        /// </exception>
        public IDisposable StartAccess(Action accessFinishedCallback)
        {
            using (this.lockResourceLock_.WaitToWrite())
            {
                // This if prevent multiple locks when reentrance has been 
                // not allowed at initialization:
                if (this.IsReentranceAllowed == false
                    && this.unprotectedGetIsBusy())
                {
                    throw new InvalidOperationException(
                        "Object already locked and reentrance is not allowed.");
                }
                // Only a pending two-parameter callback makes this throw. If a no-parameter
                // callback is already stored, it is kept and this one is dropped. A stored
                // one-parameter callback does not block this, and the no-parameter one then runs
                // first at the end.
                if (this.onAccessFinishedCallback2params_ != null)
                {
                    throw new InvalidOperationException("Can't assign a callback without params "
                        + "when a callback with params has been already assigned.");
                }

                if (this.onAccessFinishedCallback_ == null)
                {
                    this.onAccessFinishedCallback_ = accessFinishedCallback;
                }
                // The callback is stored before the nesting level is raised. The nested
                // StartAccess takes the write lock again from inside this one and repeats the
                // reentrance check, which has already passed here.
                return this.StartAccess();
            }
        }

        /// <summary>
        /// Try to lock the monitor.
        /// Optionally a callback method witch params can be specified that 
        /// will be called when all monitor's access are done.
        /// </summary>
        /// <param name="accessFinishedCallback">The callback.</param>
        /// <param name="param">The parameter passed to callback.</param>
        /// <returns>Returns an IDisposable that can be used to unlock that same monitor.</returns>
        /// <exception cref="InvalidOperationException">
        /// If the monitor is already locked and reentrance has been not allowed at initialization
        /// or if the callback with no parameters or with two parameters have been already defined.
        /// </exception>
        public IDisposable StartAccess(Action<object> accessFinishedCallback, object param)
        {
            using (this.lockResourceLock_.WaitToWrite())
            {
                // This if prevent multiple locks when reentrance has been 
                // not allowed at initialization:
                if (this.IsReentranceAllowed == false
                    && this.unprotectedGetIsBusy())
                {
                    throw new InvalidOperationException(
                        "Object already locked and reentrance is not allowed.");
                }

                if (this.onAccessFinishedCallback_ != null 
                    || this.onAccessFinishedCallback2params_ != null)
                {
                    throw new InvalidOperationException("Can't assign a callback with one param"
                        + " when a callback with no params or with two params"
                        + " has been already assigned.");
                }
                // Only the first one-parameter callback and its argument are kept until they run.
                // Later ones are dropped without error.
                if (this.onAccessFinishedCallback1param_ == null)
                {
                    this.onAccessFinishedCallback1param_ = new Tuple<Action<object>, object>(
                        accessFinishedCallback, param);
                }

                return this.StartAccess();
            }
        }

        /// <summary>
        /// Try to lock the monitor.
        /// Optionally a callback method witch two params can be specified 
        /// that will be called when all monitor's access are done.
        /// </summary>
        /// <param name="accessFinishedCallback">The callback.</param>
        /// <param name="param1">The first parameter passed to callback.</param>
        /// <param name="param2">The second parameter passed to callback.</param>
        /// <returns>Returns an IDisposable that can be used to unlock that same monitor.</returns>
        /// <exception cref="InvalidOperationException">
        /// If the monitor is already locked and reentrance has been not allowed at initialization
        /// or if the callback with no parameters or with only one parameter have been already defined.
        /// </exception>
        public IDisposable StartAccess(Action<object, object> accessFinishedCallback, object param1, object param2)
        {
            using (this.lockResourceLock_.WaitToWrite())
            {
                // This if prevent multiple locks when reentrance has been 
                // not allowed at initialization:
                if (this.IsReentranceAllowed == false
                    && this.unprotectedGetIsBusy())
                {
                    throw new InvalidOperationException(
                        "Object already locked and reentrance is not allowed.");
                }

                if (this.onAccessFinishedCallback_ != null 
                    || this.onAccessFinishedCallback1param_ != null)
                {
                    throw new InvalidOperationException("Can't assign a callback with one param"
                        + " when a callback with no params or with two params"
                        + " has been already assigned.");
                }
                // Only the first two-parameter callback and its arguments are kept until they run.
                // Later ones are dropped without error.
                if (this.onAccessFinishedCallback2params_ == null)
                {
                    this.onAccessFinishedCallback2params_ = new Tuple<Action<object, object>, object, object>(
                        accessFinishedCallback, param1, param2);
                }

                return this.StartAccess();
            }
        }

        /// <summary>
        /// Try to unlock the monitor, decrementing nesting level by one.
        /// </summary>
        public void FinishAccess()
        {
            using (this.lockResourceLock_.WaitToWrite())
            {
                this.lockAccessCounter_--;
                // An unbalanced call, with more finishes than starts or a second Dispose, drives
                // the counter below zero. It is pinned back to 0 and no callback runs on that
                // call. Only the step from 1 to 0 triggers the callbacks.
                if (this.lockAccessCounter_ < 0)
                {
                    // This reset is done to restabilize the nesting level 
                    // witch could be corrupted use caused by wrong 
                    // use of this class instance:
                    this.lockAccessCounter_ = 0;
                }
                else if (this.unprotectedGetIsBusy() == false)
                {
                    // Try to run the callbacks if defined:
                    this.executeAccessFinishedCallbacks();
                }
            }
        }

        /// <summary>
        /// Use only if you understand how works accessMonitor otherwise 
        /// this function can produce wrong handling of that monitor instance 
        /// as it will set the nesting level to zero.
        /// Forcefully finish access to the monitor 
        /// by seting nesting level to 0 (zero).
        /// By forceing the monitor to release all locks 
        /// can cause and run AccessFinishedCallback_.
        /// </summary>
        public void ForceFinishAccess()
        {
            using (this.lockResourceLock_.WaitToWrite())
            {
                // Sets the level to 0 and runs a pending callback even if the monitor was already
                // free or nested several levels deep.
                this.lockAccessCounter_ = 0;

                this.executeAccessFinishedCallbacks();
            }
        }

        /// <summary>
        /// Runs at most one callback per call, checked in the order no-param, one-param,
        /// two-params. It runs while the write lock is still held. The field is cleared only after
        /// the callback returns, so if the callback throws, it stays stored and the exception
        /// leaves FinishAccess or ForceFinishAccess.
        /// </summary>
        private void executeAccessFinishedCallbacks()
        {
            if (this.onAccessFinishedCallback_ != null)
            {
                // Execute the callback, deleting it to be sure only one 
                // execution will be done as only one callback has been defined:
                this.onAccessFinishedCallback_();
                this.onAccessFinishedCallback_ = null;
            }
            else if (this.onAccessFinishedCallback1param_ != null
                    && this.onAccessFinishedCallback1param_.Item1 != null)
            {
                // Execute the callback, deleting it to be sure only one 
                // execution will be done as only one callback has been defined:
                this.onAccessFinishedCallback1param_.Item1(
                    this.onAccessFinishedCallback1param_.Item2);
                this.onAccessFinishedCallback1param_ = null;
            }
            else if (this.onAccessFinishedCallback2params_ != null
                    && this.onAccessFinishedCallback2params_.Item1 != null)
            {
                // Execute the callback, deleting it to be sure only one 
                // execution will be done as only one callback has been defined:
                this.onAccessFinishedCallback2params_.Item1(
                    this.onAccessFinishedCallback2params_.Item2,
                    this.onAccessFinishedCallback2params_.Item3);
                this.onAccessFinishedCallback2params_ = null;
            }
        }

        /// <summary>
        /// Handling to remove 
        /// the objet instance by using "using" construct.
        /// </summary>
        public void Dispose()
        {
            // Lets a using block around StartAccess end the access. Dispose decrements like
            // FinishAccess and can be called once per started access.
            this.FinishAccess();
        }
    }

    public static class AdornerBehaviour
    {
        /// <summary>
        /// Private per-element slot for the live adorner; null means none is shown.
        /// </summary>
        private static readonly DependencyProperty AdornerInstanceProperty =
            DependencyProperty.RegisterAttached("AdornerInstance_", typeof(FrameworkElementAdorner), typeof(AdornerBehaviour));

        /// <summary>
        /// Defaults to true, so setting only AdornerContent or AdornerTemplate is enough to show
        /// the adorner.
        /// </summary>
        public static readonly DependencyProperty IsAdornerVisibleProperty =
            DependencyProperty.RegisterAttached(
                "IsAdornerVisible",
                typeof(bool),
                typeof(AdornerBehaviour),
                new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnIsAdornerVisibleChanged)));

        public static readonly DependencyProperty AdornerContentProperty =
            DependencyProperty.RegisterAttached(
                "AdornerContent",
                typeof(object),
                typeof(AdornerBehaviour),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAdornerContentChanged)));

        public static readonly DependencyProperty AdornerTemplateProperty =
            DependencyProperty.RegisterAttached(
                "AdornerTemplate",
                typeof(DataTemplate),
                typeof(AdornerBehaviour),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAdornerTemplateChanged)));

        public static readonly DependencyProperty HorizontalPlacementProperty =
            DependencyProperty.RegisterAttached(
                "HorizontalPlacement",
                typeof(AdornerPlacement),
                typeof(AdornerBehaviour),
                new FrameworkPropertyMetadata(AdornerPlacement.Inside));

        public static readonly DependencyProperty VerticalPlacementProperty =
            DependencyProperty.RegisterAttached(
                "VerticalPlacement",
                typeof(AdornerPlacement),
                typeof(AdornerBehaviour),
                new FrameworkPropertyMetadata(AdornerPlacement.Inside));

        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "HorizontalOffset",
                typeof(double),
                typeof(AdornerBehaviour),
                new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "VerticalOffset",
                typeof(double),
                typeof(AdornerBehaviour),
                new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty HorizontalAlignmentProperty =
            DependencyProperty.RegisterAttached(
                "HorizontalAlignment",
                typeof(System.Windows.HorizontalAlignment),
                typeof(AdornerBehaviour),
                new FrameworkPropertyMetadata(System.Windows.HorizontalAlignment.Stretch));

        public static readonly DependencyProperty VerticalAlignmentProperty =
            DependencyProperty.RegisterAttached(
                "VerticalAlignment",
                typeof(System.Windows.VerticalAlignment),
                typeof(AdornerBehaviour),
                new FrameworkPropertyMetadata(System.Windows.VerticalAlignment.Stretch));

        public static bool GetIsAdornerVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAdornerVisibleProperty);
        }

        public static void SetIsAdornerVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAdornerVisibleProperty, value);
        }

        private static void OnIsAdornerVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var element = o as FrameworkElement;
            OnAdornerPropertyChanged(element);
        }

        public static object GetAdornerContent(DependencyObject obj)
        {
            return obj.GetValue(AdornerContentProperty);
        }

        public static void SetAdornerContent(DependencyObject obj, object value)
        {
            obj.SetValue(AdornerContentProperty, value);
        }

        private static void OnAdornerContentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var element = o as FrameworkElement;
            OnAdornerPropertyChanged(element);
        }

        public static DataTemplate GetAdornerTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(AdornerTemplateProperty);
        }

        public static void SetAdornerTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(AdornerTemplateProperty, value);
        }

        private static void OnAdornerTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var element = o as FrameworkElement;
            OnAdornerPropertyChanged(element);
        }

        public static AdornerPlacement GetHorizontalPlacement(DependencyObject obj)
        {
            return (AdornerPlacement)obj.GetValue(HorizontalPlacementProperty);
        }

        public static void SetHorizontalPlacement(DependencyObject obj, AdornerPlacement value)
        {
            obj.SetValue(HorizontalPlacementProperty, value);
        }

        public static AdornerPlacement GetVerticalPlacement(DependencyObject obj)
        {
            return (AdornerPlacement)obj.GetValue(VerticalPlacementProperty);
        }

        public static void SetVerticalPlacement(DependencyObject obj, AdornerPlacement value)
        {
            obj.SetValue(VerticalPlacementProperty, value);
        }

        public static double GetHorizontalOffset(DependencyObject obj)
        {
            return (double)obj.GetValue(HorizontalOffsetProperty);
        }

        public static void SetHorizontalOffset(DependencyObject obj, double value)
        {
            obj.SetValue(HorizontalOffsetProperty, value);
        }

        public static double GetVerticalOffset(DependencyObject obj)
        {
            return (double)obj.GetValue(VerticalOffsetProperty);
        }

        public static void SetVerticalOffset(DependencyObject obj, double value)
        {
            obj.SetValue(VerticalOffsetProperty, value);
        }

        public static System.Windows.HorizontalAlignment GetHorizontalAlignment(DependencyObject obj)
        {
            return (System.Windows.HorizontalAlignment)obj.GetValue(HorizontalAlignmentProperty);
        }

        public static void SetHorizontalAlignment(DependencyObject obj, System.Windows.HorizontalAlignment value)
        {
            obj.SetValue(HorizontalAlignmentProperty, value);
        }

        public static System.Windows.VerticalAlignment GetVerticalAlignment(DependencyObject obj)
        {
            return (System.Windows.VerticalAlignment)obj.GetValue(VerticalAlignmentProperty);
        }

        public static void SetVerticalAlignment(DependencyObject obj, System.Windows.VerticalAlignment value)
        {
            obj.SetValue(VerticalAlignmentProperty, value);
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            OnAdornerPropertyChanged((FrameworkElement)sender);
        }

        private static void OnAdornerPropertyChanged(FrameworkElement element)
        {
            if (element != null)
            {
                // Detaching first keeps exactly one Loaded handler per element, however often the
                // properties change. The handler is reattached only while visible, so a visible
                // element reruns this on every Loaded. That retries ShowAdorner when no adorner
                // layer was found before the element was in the visual tree.
                element.Loaded -= OnLoaded;

                if (GetIsAdornerVisible(element))
                {
                    ShowAdorner(element);
                    element.Loaded += OnLoaded;
                }
                else
                {
                    HideAdorner(element);
                }
            }
        }

        private static void ShowAdorner(FrameworkElement element)
        {
            // If an adorner is already stored on the element, nothing is created. Repeated calls
            // from Loaded or from content and template changes leave the existing one in place.
            // Later values reach it through the bindings set in UpdateAdornerContent.
            if (element != null
                && element.GetValue(AdornerInstanceProperty) == null)
            {
                var presenter = new ContentPresenter();
                // The presenter ignores hit testing, so the overlay content does not take mouse
                // input.
                presenter.IsHitTestVisible = false;

                // Get adorner layer and check
                var layer = AdornerLayer.GetAdornerLayer(element);
                // GetAdornerLayer returns null when no adorner layer is above the element, for
                // example before it is loaded. Then nothing is stored, and the Loaded handler
                // tries again.
                if (layer != null)
                {
                    // Create new instance for adorner and add to adorner layer
                    var adorner = new FrameworkElementAdorner(presenter, element);
                    layer.Add(adorner);

                    // Update adorner content
                    UpdateAdornerContent(element, adorner);

                    // Store instance
                    element.SetValue(AdornerInstanceProperty, adorner);
                }
            }
        }

        private static void HideAdorner(FrameworkElement element)
        {
            var adorner = element.GetValue(AdornerInstanceProperty) as FrameworkElementAdorner;

            if (element != null && adorner != null)
            {
                var layer = AdornerLayer.GetAdornerLayer(element);
                // When no layer is found, the adorner stays stored on the element and stays in
                // place.
                if (layer != null)
                {
                    layer.Remove(adorner);
                    adorner.DisconnectChild();
                    // This clears the adorner's own bindings to the element (DataContext,
                    // placement, offsets) before the stored instance is set to null.
                    BindingOperations.ClearAllBindings(adorner);
                    element.SetValue(AdornerInstanceProperty, null);
                }
            }
        }

        /// <summary>
        /// All bindings are OneWay with the element as source, so later changes to the element's
        /// attached properties and DataContext reach the adorner without recreating it. Content,
        /// template and alignments go to the presenter; DataContext, placement and offsets go to
        /// the adorner itself.
        /// </summary>
        private static void UpdateAdornerContent(FrameworkElement element, FrameworkElementAdorner adorner)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (adorner == null)
            {
                throw new ArgumentNullException("adorner");
            }

            // Update adorner content
            var content = new Binding()
            {
                Path = new PropertyPath(AdornerContentProperty),
                Mode = BindingMode.OneWay,
                Source = element,
            };
            adorner.Content.SetBinding(ContentPresenter.ContentProperty, content);

            // Update adorner content template
            var template = new Binding()
            {
                Path = new PropertyPath(AdornerTemplateProperty),
                Mode = BindingMode.OneWay,
                Source = element,
            };
            adorner.Content.SetBinding(ContentPresenter.ContentTemplateProperty, template);

            // Update adorner content alignments
            var getHorizontalAlignment = new Binding()
            {
                Path = new PropertyPath(HorizontalAlignmentProperty),
                Mode = BindingMode.OneWay,
                Source = element,
            };
            adorner.Content.SetBinding(ContentPresenter.HorizontalAlignmentProperty, getHorizontalAlignment);

            var getVerticalAlignment = new Binding()
            {
                Path = new PropertyPath(VerticalAlignmentProperty),
                Mode = BindingMode.OneWay,
                Source = element,
            };
            adorner.Content.SetBinding(ContentPresenter.VerticalAlignmentProperty, getVerticalAlignment);

            // Update content additional parameters
            var dataContext = new Binding()
            {
                Path = new PropertyPath(FrameworkElement.DataContextProperty),
                Mode = BindingMode.OneWay,
                Source = element,
            };
            // The adorner follows the element's DataContext, so bindings inside the template
            // resolve against the same data as the element.
            adorner.SetBinding(FrameworkElement.DataContextProperty, dataContext);

            var horizontalPlacement = new Binding()
            {
                Path = new PropertyPath(HorizontalPlacementProperty),
                Mode = BindingMode.OneWay,
                Source = element,
            };
            adorner.SetBinding(FrameworkElementAdorner.HorizontalPlacementProperty, horizontalPlacement);

            var verticalPlacement = new Binding()
            {
                Path = new PropertyPath(VerticalPlacementProperty),
                Mode = BindingMode.OneWay,
                Source = element,
            };
            adorner.SetBinding(FrameworkElementAdorner.VerticalPlacementProperty, verticalPlacement);

            var horizontalOffset = new Binding()
            {
                Path = new PropertyPath(HorizontalOffsetProperty),
                Mode = BindingMode.OneWay,
                Source = element,
            };
            adorner.SetBinding(FrameworkElementAdorner.HorizontalOffsetProperty, horizontalOffset);

            var verticalOffset = new Binding()
            {
                Path = new PropertyPath(VerticalOffsetProperty),
                Mode = BindingMode.OneWay,
                Source = element,
            };
            adorner.SetBinding(FrameworkElementAdorner.VerticalOffsetProperty, verticalOffset);
        }
    }

    public static class AngleConversion
    {
        public static double RadiansToDegrees(double Radians)
        {
            // 180/π is about 57.2958, so π radians gives 180 degrees.
            return Radians * (180 / Math.PI);
        }

        public static double RadiansToGrads(double Radians)
        {
            // 200/π is about 63.662, so π radians gives 200 grads.
            return Radians * (200 / Math.PI);
        }

        public static double DegreesToRadians(double Degrees)
        {
            return Degrees / (180 / Math.PI);
        }

        public static double DegreesToGrads(double Degrees)
        {
            // A grad is 0.9 degrees, so 90 degrees gives 100 grads.
            return Degrees / 0.9;
        }

        public static double GradsToRadians(double Grads)
        {
            return Grads / (200 / Math.PI);
        }

        public static double GradsToDegrees(double Grads)
        {
            // 100 grads gives 90 degrees.
            return Grads * 0.9;
        }
    }

    public class AnimationTimeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Needs exactly two values, a boxed float followed by a bool. A double or
            // DependencyProperty.UnsetValue fails the type test and yields an empty string rather
            // than an exception.
            if (values == null
                || values.Count() != 2
                || values[0] is float == false
                || values[1] is bool == false)
            {
                return string.Empty;
            }
            float animationTime = (float)values[0];

            string result;
            // True selects the "alpha" label with one decimal, false the "numeric" label with two.
            // With comma grouping and dot decimals, 1234.5 gives "1,234.5" or "1,234.50". The
            // culture argument is ignored in favour of NumberHandlerCulture.Culture.
            if((bool)values[1])
            {
                result = string.Format("Animation time (alpha): {0}s",
                                        animationTime.ToString("#,##0.0", NumberHandlerCulture.Culture));
            }
            else
            {
                result = string.Format("Animation time (numeric): {0}s",
                                        animationTime.ToString("#,##0.00", NumberHandlerCulture.Culture));
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; a TwoWay binding throws here.
            throw new NotSupportedException();
        }
    }
}
