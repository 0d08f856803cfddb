/*
 * GreyableImage shows its colour image while enabled, and a Gray8 copy under a semi-transparent
 * mask while disabled. When Source or OpacityMask changes to a value the control did not set
 * itself, it records that value as the colour version, builds the grey counterparts, and queues
 * UpdateImage at Background priority to show the right pair. IsEnabled changes swap the pair at
 * once. At initialization, bindings on Source and OpacityMask are moved to private shadow
 * properties. Their callbacks push values into Source and OpacityMask, so UpdateImage's local
 * assignments do not replace a live binding.
 */
namespace BRANELOR.Cyrarex.Util
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    /// <summary>
    /// An image that can be greyed when disabled
    /// </summary>
    public class GreyableImage : Image
    {
        /// <summary>
        /// Last externally supplied Source; reference comparisons against this and _greyImage tell
        /// outside changes apart from the control's own swaps.
        /// </summary>
        private ImageSource _colorImage;
        /// <summary>
        /// Gray8 version of _colorImage, or the same object when conversion fails or is skipped.
        /// </summary>
        private ImageSource _greyImage;

        /// <summary>
        /// Only set when OpacityMask changes from outside; the grey mask is never derived from it.
        /// </summary>
        private Brush _colorOpacityMask;
        /// <summary>
        /// Built from the colour image's pixels, not from _colorOpacityMask.
        /// </summary>
        private Brush _greyOpacityMask;

        /// <summary>
        /// Original bindings are kept here; copies of them drive the shadow properties.
        /// </summary>
        private Binding _sourceBinding;
        private Binding _opacityMaskBinding;

        /// <summary>
        /// Constructor
        /// </summary>
        public GreyableImage()
        {
            this.SnapsToDevicePixels = true;
            this.UseLayoutRounding = true;

            Stretch = Stretch.None;
        }

        /// <summary>
        /// Constructor with image path
        /// </summary>
        /// <param name="sourceUri">The absolute URI or relative path of the image</param>
        public GreyableImage(string sourceUri)
            :
            this()
        {
            // Any failure to build the image is swallowed, leaving Source unset.
            try
            {
                Source = new BitmapImage(GetImageUri(sourceUri));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shadow source dependency property
        /// </summary>
        private static readonly DependencyProperty ShadowSourceProperty =
            DependencyProperty.Register("ShadowSource", typeof(ImageSource),
                                        typeof(GreyableImage),
                                        new PropertyMetadata(SourcePropertyChanged));

        /// <summary>
        /// Shadow opacity mask dependency property
        /// </summary>
        private static readonly DependencyProperty ShadowOpacityMaskProperty =
            DependencyProperty.Register("ShadowOpacityMask", typeof(Brush),
                                        typeof(GreyableImage),
                                        new PropertyMetadata(OpacityMaskPropertyChanged));

        /// <summary>
        /// Shadow source property 
        /// </summary>
        private ImageSource ShadowSource
        {
            get { return (ImageSource)GetValue(ShadowSourceProperty); }
            set { SetValue(ShadowSourceProperty, value); }
        }

        /// <summary>
        /// Handle the change shadow source property
        /// </summary>
        private static void SourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GreyableImage image = d as GreyableImage;

            if (image != null)
            {
                // This assignment reaches OnPropertyChanged as an outside Source change, which
                // regenerates the grey image.
                image.Source = e.NewValue as ImageSource;
            }
        }

        /// <summary>
        /// Shadow opacity mask property
        /// </summary>
        private Brush ShadowOpacityMask
        {
            get { return (Brush)GetValue(ShadowOpacityMaskProperty); }
            set { SetValue(ShadowOpacityMaskProperty, value); }
        }

        /// <summary>
        /// Handle the change shadow OpacityMask property
        /// </summary>
        private static void OpacityMaskPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GreyableImage image = d as GreyableImage;

            if (image != null)
            {
                // Routed back into OpacityMask, where OnPropertyChanged records it as the new
                // colour mask.
                image.OpacityMask = e.NewValue as Brush;
            }
        }

        /// <summary>
        /// Raises the Initialized event.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Runs after the element's markup properties are applied, so bindings declared there
            // already exist and can be moved to the shadows.
            DetachSourceFromShadowSource();
        }

        /// <summary>
        /// This method is invoked when a dependency property value changes.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name.Equals("IsEnabled"))
            {
                // Switching is immediate here, because both versions were already prepared when
                // Source was set.
                UpdateImage();
            }
            else if (e.Property.Name.Equals("Source")
                && Source != _colorImage
                && Source != _greyImage)
            {
                // The reference checks exclude the values UpdateImage itself assigns; without them
                // every swap would rebuild the grey image from the grey image.
                AttachGreyImagefromColorImage();
                AttachGreyOpacityMask();

                // Deferred rather than called inline, because this handler is still processing the
                // Source change.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(UpdateImage));
            }
            else if (e.Property.Name.Equals("OpacityMask")
                        && OpacityMask != _colorOpacityMask
                        && OpacityMask != _greyOpacityMask)
            {
                // An outside mask becomes the enabled-state mask; the disabled state keeps using
                // _greyOpacityMask.
                _colorOpacityMask = OpacityMask;
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(UpdateImage));
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Change the source property to the shadow source
        /// </summary>
        private void DetachSourceFromShadowSource()
        {
            if (BindingOperations.IsDataBound(this, Image.SourceProperty))
            {
                _sourceBinding = BindingOperations.GetBinding(this, Image.SourceProperty);
                BindingOperations.ClearBinding(this, Image.SourceProperty);
                Binding b = DuplicateBinding(_sourceBinding);
                // Forced to OneWay whatever the original mode, so the shadow only receives values
                // from the binding source.
                b.Mode = BindingMode.OneWay;
                this.SetBinding(ShadowSourceProperty, b);
            }

            if (BindingOperations.IsDataBound(this, OpacityMaskProperty))
            {
                _opacityMaskBinding = BindingOperations.GetBinding(this, OpacityMaskProperty);
                BindingOperations.ClearBinding(this, OpacityMaskProperty);
                Binding b = DuplicateBinding(_opacityMaskBinding);
                b.Mode = BindingMode.OneWay;
                this.SetBinding(ShadowOpacityMaskProperty, b);
            }
        }

        /// <summary>
        /// Attach the image grey source with the color source
        /// </summary>
        private void AttachGreyImagefromColorImage()
        {
            // With no source, both versions are cleared, so nothing shows in either state.
            if (Source == null)
            {
                _colorImage = null;
                _greyImage = null;
                return;
            }

            // The grey version defaults to the colour image itself, so if any step below fails or
            // returns early, the disabled state shows the colour image.
            _colorImage = Source;
            _greyImage = Source;

            try
            {
                BitmapSource bmpSource;
                if (_colorImage is BitmapSource)
                {
                    bmpSource = _colorImage as BitmapSource;
                }
                else if (_colorImage is DrawingImage)
                {
                    // A DrawingImage is rasterized at 96 DPI at its size truncated to whole
                    // pixels, e.g. 16.7 by 16.2 becomes a 16x16 bitmap. A size below 1 truncates
                    // to 0 and returns early.
                    int w = (int)_colorImage.Width;
                    int h = (int)_colorImage.Height;
                    if (w == 0 || h == 0)
                    {
                        return;
                    }
                    bmpSource = new RenderTargetBitmap(w, h, 96, 96, PixelFormats.Default);
                    DrawingVisual dv = new DrawingVisual();
                    DrawingContext dc = dv.RenderOpen();
                    dc.DrawImage(_colorImage, new Rect(new Size(_colorImage.Width, _colorImage.Height)));
                    dc.Close();
                    (bmpSource as RenderTargetBitmap).Render(dv);
                }
                else
                {
                    // Other ImageSource types are turned into a string by their type converter and
                    // reloaded as a bitmap through GetImageUri.
                    String from = TypeDescriptor.GetConverter(_colorImage).ConvertTo(_colorImage, typeof(String)) as String;
                    Uri fromUri = GetImageUri(from);

                    bmpSource = new BitmapImage(fromUri);
                }

                // Gray8 has no alpha channel, so transparent areas are lost here; the grey opacity
                // mask restores them.
                _greyImage = new FormatConvertedBitmap(bmpSource, PixelFormats.Gray8, null, 0);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Attach the image grey opacity mask with the color opacityMask
        /// </summary>
        private void AttachGreyOpacityMask()
        {
            // The brush's alpha comes from the colour image, recovering its transparent outline.
            // At 0.6 opacity it also makes the grey image partly see-through.
            _greyOpacityMask = new ImageBrush(_colorImage);
            _greyOpacityMask.Opacity = 0.6;
        }

        /// <summary>
        /// Update the image
        /// </summary>
        public void UpdateImage()
        {
            // Assigning Source and OpacityMask here re-enters OnPropertyChanged, but the reference
            // checks there ignore these values.
            if (this.IsEnabled)
            {
                Source = _colorImage;
                this.OpacityMask = _colorOpacityMask;
            }
            else
            {
                Source = _greyImage;
                this.OpacityMask = _greyOpacityMask;
            }
        }

        /// <summary>
        /// Helper to convert a relative path to an absolute URI
        /// </summary>
        /// <param name="file">The target file to convert to a URI</param>
        private Uri GetImageUri(String file)
        {
            Uri fromUri = null;

            // Absolute URIs are used unchanged. Otherwise leading separators are trimmed and the
            // path is placed under a fixed folder, e.g. "\save.png" becomes the relative URI
            // "/FResources/Controls/save.png".
            if (!Uri.TryCreate(file, UriKind.Absolute, out fromUri))
            {
                file = @"/FResources/Controls/" + file.TrimStart(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
                fromUri = new Uri(file, UriKind.Relative);
            }
            return fromUri;
        }

        /// <summary>
        /// Duplicate the binding
        /// </summary>
        /// <param name="b">The origin binding</param>
        /// <returns>A new instance of binding which has duplicated all possible properties</returns>
        private Binding DuplicateBinding(Binding b)
        {
            // Copies the commonly used Binding settings; any setting not listed below is not
            // carried over.
            Binding bTemp = new Binding();
            bTemp.Path = b.Path;
            // A Binding may set only one source kind, so just the first non-null of Source,
            // RelativeSource and ElementName is copied.
            if (b.Source != null)
            {
                bTemp.Source = b.Source;
            }
            else if (b.RelativeSource != null)
            {
                bTemp.RelativeSource = b.RelativeSource;
            }
            else if (b.ElementName != null)
            {
                bTemp.ElementName = b.ElementName;
            }
            bTemp.Mode = b.Mode;
            bTemp.TargetNullValue = b.TargetNullValue;
            bTemp.UpdateSourceTrigger = b.UpdateSourceTrigger;
            bTemp.ValidatesOnDataErrors = b.ValidatesOnDataErrors;
            bTemp.ValidatesOnExceptions = b.ValidatesOnExceptions;
            // The same rule instances are shared with the original binding, not cloned.
            foreach (ValidationRule rule in b.ValidationRules)
            {
                bTemp.ValidationRules.Add(rule);
            }
            bTemp.FallbackValue = b.FallbackValue;
            bTemp.Converter = b.Converter;
            bTemp.ConverterCulture = b.ConverterCulture;
            bTemp.ConverterParameter = b.ConverterParameter;
            return bTemp;
        }
    }
}
