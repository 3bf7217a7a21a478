using System;
using System.Windows.Forms;

namespace QuadeRo
{
    /// <summary>
    /// Listens on Chromium's render widget window and raises MouseMove for each WM_MOUSEMOVE;
    /// every message is passed on unchanged.
    /// </summary>
    internal class ChromeWidgetMessageInterceptor : NativeWindow
    {
        private const int WM_MOUSEMOVE = 0x0200;

        public event EventHandler MouseMove;

        public ChromeWidgetMessageInterceptor(IntPtr chromeWidgetHandle)
        {
            AssignHandle(chromeWidgetHandle);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_MOUSEMOVE)
            {
                MouseMove?.Invoke(this, EventArgs.Empty);
            }
            base.WndProc(ref m);
        }
    }
}
