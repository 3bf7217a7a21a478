/*
 * Adjusts the page's right-click menu before the browser shows it, and handles the one item it may
 * add. OnBeforeContextMenu either empties the model or appends the DevTools entry.
 * OnContextMenuCommand then recognizes that entry by its id and opens the developer tools.
 */
using CefSharp;

namespace QuadeRo
{
    /// <summary>
    /// Shapes the page's context menu: DisableContextMenu leaves no menu at all, ShowDevTools adds
    /// an item that opens the developer tools. The browser runs the menu itself.
    /// </summary>
    public class CustomMenuHandler : IContextMenuHandler
    {
        /// <summary>
        /// The first id of CEF's range for custom commands, so the added item cannot clash with a
        /// built-in command such as Back or Forward.
        /// </summary>
        private const CefMenuCommand ShowDevToolsCommand = CefMenuCommand.CustomFirst;

        public bool ShowDevTools { get; set; }
        public bool DisableContextMenu { get; set; }

        public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            if (DisableContextMenu)
            {
                // An empty model means the browser shows no menu at all, so adding the DevTools
                // item after this would be pointless.
                model.Clear();
                return;
            }
            if (ShowDevTools)
            {
                model.AddItem(ShowDevToolsCommand, "Show DevTools");
            }
        }

        public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            if (commandId == ShowDevToolsCommand)
            {
                chromiumWebBrowser.ShowDevTools();
                // True marks the command as handled; false for any other id leaves it to the
                // browser's default action.
                return true;
            }
            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
        }

        public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            // False lets the browser display the menu it was given instead of this handler drawing
            // one.
            return false;
        }
    }
}
