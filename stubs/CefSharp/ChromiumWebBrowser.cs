// Stand-in for CefSharp.WinForms' ChromiumWebBrowser (see Cef.cs). It fetches nothing: it paints
// the settings' background colour, the address it was given and how often it was reloaded, so a
// look at the screen tells what a real browser would show, and it runs the context menu through
// its MenuHandler.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private int reloadCount;

        public ChromiumWebBrowser(string address)
        {
            Address = address;
            Dock = DockStyle.Fill;
            BackColor = Color.FromArgb((int)(Cef.Settings.BackgroundColor | 0xFF000000));
            ForeColor = Color.White;
        }

        public event EventHandler IsBrowserInitializedChanged;

        public string Address { get; private set; }
        public bool IsBrowserInitialized { get; private set; }
        public IContextMenuHandler MenuHandler { get; set; }

        public void Load(string url)
        {
            Address = url;
            Invalidate();
        }

        public void Reload(bool ignoreCache)
        {
            reloadCount++;
            Invalidate();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            IsBrowserInitialized = true;
            IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Address + "\nreloaded " + reloadCount + " times", Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }

        /// <summary>
        /// Offers the browser's default items to the handler, then shows what it left unless the
        /// handler runs the menu itself.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            var model = new MenuModel();
            model.AddItem(CefMenuCommand.Back, "Back");
            model.AddItem(CefMenuCommand.Forward, "Forward");
            MenuHandler?.OnBeforeContextMenu(this, null, null, null, model);
            if (model.Items.Count == 0 || MenuHandler?.RunContextMenu(this, null, null, null, model, null) == true)
            {
                return;
            }
            var menu = new ContextMenuStrip();
            foreach (var item in model.Items)
            {
                var command = item.Key;
                menu.Items.Add(item.Value, null, (s, a) => MenuHandler?.OnContextMenuCommand(this, null, null, null, command, CefEventFlags.None));
            }
            menu.Closed += (s, a) => MenuHandler?.OnContextMenuDismissed(this, null, null);
            menu.Show(this, e.Location);
        }

        private class MenuModel : IMenuModel
        {
            public List<KeyValuePair<CefMenuCommand, string>> Items { get; } = new List<KeyValuePair<CefMenuCommand, string>>();

            public bool Clear()
            {
                Items.Clear();
                return true;
            }

            public bool AddItem(CefMenuCommand commandId, string label)
            {
                Items.Add(new KeyValuePair<CefMenuCommand, string>(commandId, label));
                return true;
            }
        }
    }
}
