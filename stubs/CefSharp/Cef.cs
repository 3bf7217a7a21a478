// Stand-in for CefSharp, the embedded Chromium browser, which is not served here and whose native
// Chromium cannot run under Mono. It holds only the members that QuadeRo calls; no page is fetched
// or rendered (see ChromiumWebBrowser.cs).
using System.Drawing;
using System.Windows.Forms;

namespace CefSharp
{
    public static class Cef
    {
        internal static CefSettings Settings { get; private set; } = new CefSettings();

        public static bool Initialize(CefSettings settings)
        {
            Settings = settings;
            return true;
        }

        /// <summary>
        /// Nothing runs outside the browser controls, so there is nothing to stop.
        /// </summary>
        public static void Shutdown()
        {
        }
    }

    public class CefSettings
    {
        /// <summary>
        /// ARGB; the alpha byte is ignored and the colour is painted opaque.
        /// </summary>
        public uint BackgroundColor { get; set; }
        public string CachePath { get; set; }
    }

    public interface IWebBrowser
    {
        string Address { get; }
    }

    public static class WebBrowserExtensions
    {
        /// <summary>
        /// Opens a plain window in place of Chromium's developer tools.
        /// </summary>
        public static void ShowDevTools(this IWebBrowser browser)
        {
            new Form { Text = "DevTools - " + browser.Address, Size = new Size(640, 400) }.Show();
        }
    }

    public interface IBrowser
    {
    }

    public interface IFrame
    {
    }

    public interface IContextMenuParams
    {
    }

    public interface IRunContextMenuCallback
    {
    }

    public enum CefMenuCommand
    {
        Back = 100,
        Forward = 101,
        CustomFirst = 26500
    }

    public enum CefEventFlags
    {
        None = 0
    }

    public interface IMenuModel
    {
        bool Clear();
        bool AddItem(CefMenuCommand commandId, string label);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }
}
