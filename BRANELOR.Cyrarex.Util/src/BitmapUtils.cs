using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Conversions between GDI+ bitmaps and WPF images.
    /// </summary>
    public static class BitmapUtils
    {
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// A frozen WPF copy of the bitmap, or null when bitmap is null.
        /// </summary>
        public static BitmapSource ToBitmapSource(Bitmap bitmap)
        {
            if (bitmap == null)
                return null;
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }
    }
}
