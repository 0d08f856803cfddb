using System;
using System.Windows;
using System.Windows.Interop;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Hands a WPF window to Windows Forms dialogs as their owner (IWin32Window).
    /// </summary>
    public class Wpf32Window : System.Windows.Forms.IWin32Window
    {
        public Wpf32Window(Window wpfWindow)
        {
            Handle = wpfWindow == null ? IntPtr.Zero : new WindowInteropHelper(wpfWindow).Handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
