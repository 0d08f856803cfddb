/*
 * Extends the Desktop Window Manager glass frame into a WPF window's client area. ApplyGlassFrame
 * checks that composition is on and gets the native window handle. It then makes both the WPF
 * background and the composition target transparent so the glass shows through. Finally it passes
 * the margins, converted to whole numbers, to the native call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

internal sealed class WindowGlassHelper
{
    [DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea", PreserveSig = false)]
    private static extern void DwmExtendFrameIntoClientArea(IntPtr hwnd, ref Margins margins);

    [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled", PreserveSig = false)]
    private static extern bool DwmIsCompositionEnabled();

    public WindowGlassHelper()
    {
    }

    public static bool ApplyGlassFrame(Window window, Thickness margin)
    {
        try
        {
            // With PreserveSig false, a failing result becomes an exception, so any failure of
            // this query is treated as no glass.
            if (!DwmIsCompositionEnabled())
                return false;
        }
        catch
        {
            return false;
        }

        IntPtr hwnd = new WindowInteropHelper(window).Handle;
        // The handle is zero while the window has no native window yet.
        if (IntPtr.Zero == hwnd)
            throw new InvalidOperationException();

        window.Background = Brushes.Transparent;
        HwndSource.FromHwnd(hwnd).CompositionTarget.BackgroundColor = Colors.Transparent;

        Margins margins = new Margins(margin);
        DwmExtendFrameIntoClientArea(hwnd, ref margins);
        return true;
    }

    /// <summary>
    /// Field order matches the native MARGINS layout and must stay Left, Right, Top, Bottom.
    /// </summary>
    public struct Margins
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;

        public Margins(Thickness thickness)
        {
            // The cast truncates fractions, so 2.7 becomes 2.
            Left = (int)thickness.Left;
            Right = (int)thickness.Right;
            Top = (int)thickness.Top;
            Bottom = (int)thickness.Bottom;
        }
    }
}
