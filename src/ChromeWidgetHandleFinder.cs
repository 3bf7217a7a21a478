/*
 * Walks the descendant windows of the browser control's window, compares each one's window class
 * name with Chromium's render widget class and hands back the first match through the out
 * parameter.
 */
using CefSharp.WinForms;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuadeRo
{
    /// <summary>
    /// Finds Chromium's render widget, the child window that receives the mouse messages over the
    /// page. Nothing is caught: the caller retries while this returns false.
    /// </summary>
    internal static class ChromeWidgetHandleFinder
    {
        private const string ChromeRenderWidgetClassName = "Chrome_RenderWidgetHostHWND";

        private delegate bool EnumWindowProc(IntPtr hwnd, IntPtr lParam);

        [DllImport("user32")]
        private static extern bool EnumChildWindows(IntPtr hwndParent, EnumWindowProc callback, IntPtr lParam);

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);

        public static bool TryFindHandle(ChromiumWebBrowser browser, out IntPtr chromeWidgetHandle)
        {
            var found = IntPtr.Zero;
            EnumChildWindows(browser.Handle, (hwnd, lParam) =>
            {
                var className = new StringBuilder(256);
                // Names longer than the 256-character buffer come back cut short and so never
                // match.
                GetClassName(hwnd, className, className.Capacity);
                if (className.ToString() == ChromeRenderWidgetClassName)
                {
                    found = hwnd;
                    // Returning false ends the enumeration, so the first matching window wins.
                    return false;
                }
                return true;
            }, IntPtr.Zero);
            chromeWidgetHandle = found;
            // IntPtr.Zero stays in place when no window matched, so the result is false.
            return found != IntPtr.Zero;
        }
    }
}
