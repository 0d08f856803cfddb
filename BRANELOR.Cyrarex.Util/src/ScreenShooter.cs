/*
 * Renders a WPF element into a 96 dpi bitmap and offers it raw, wrapped in an Image control, or on
 * the clipboard; the latter two build on GetScreenShotAsBitmap and pass on its null result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
namespace BRANELOR.Cyrarex.Util
{
    public static class ScreenShooter
    {
        public static BitmapSource GetScreenShotAsBitmap(UIElement element)
        {
            RenderTargetBitmap memoryBitmap = null;
            // A null element or a zero width or height yields null instead of a bitmap.
            if (null != element && element.RenderSize.Width > 0 && null != element && element.RenderSize.Height > 0)
            {
                int resolution = 96;    // we are using 96dpi (which is standard on VGA devices)
                // At 96 dpi one pixel matches one device-independent unit; sizes are truncated, so
                // 300.7 by 200.2 becomes a 300 by 200 bitmap.
                memoryBitmap = new RenderTargetBitmap((int)element.RenderSize.Width, (int)element.RenderSize.Height, resolution, resolution, PixelFormats.Default);
                memoryBitmap.Render(element);
            }
            return memoryBitmap;
        }

        public static Image GetScreenShotAsImage(UIElement element, bool allowStretch = true)
        {
            Image screenshotImg = null;
            BitmapSource screenshotBmp = ScreenShooter.GetScreenShotAsBitmap(element);
            if (null != screenshotBmp)
            {
                screenshotImg = new Image()
                {
                    Source = screenshotBmp,
                    Stretch = Stretch.None
                };
                // Uniform with StretchDirection.Both scales the shot up or down to fill its
                // container while keeping the aspect ratio.
                if (allowStretch)
                {
                    screenshotImg.StretchDirection = StretchDirection.Both;
                    screenshotImg.Stretch = Stretch.Uniform;
                    screenshotImg.HorizontalAlignment = HorizontalAlignment.Stretch;
                    screenshotImg.VerticalAlignment = VerticalAlignment.Stretch;
                }
            }
            return screenshotImg;
        }

        public static void CopyScreenshotToClipboard(UIElement element)
        {
            // Clearing first means the clipboard ends up empty, not holding old content, when
            // there is nothing to copy.
            Clipboard.Clear();
            System.Windows.Media.Imaging.BitmapSource screenshotBmp = ScreenShooter.GetScreenShotAsBitmap(element);
            if (null != screenshotBmp)
            {
                Clipboard.SetImage(screenshotBmp);
            }
        }

    }//end class
}//end namespace
