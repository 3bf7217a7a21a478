using CefSharp;
using CefSharp.WinForms;
using Microsoft.Win32;
using QuadeRo.Properties;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuadeRo.Tests
{
    /// <summary>
    /// Drives the real Form1 as Program.cs starts it: shown (which raises Load), then its click
    /// handlers and timer ticks, against the Answerer.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        private const string ClientKey = "@SOFTWARE\\Nastenka.app\\Client";
        private const string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
        /// <summary>
        /// A registered device with an assigned page. The polling test derives changed answers from
        /// it by replacing the URL and the "1" version.
        /// </summary>
        private const string Page = "{\"Name\":\"Lobby\",\"NavigateToUrl\":\"http://pages.test/a\",\"WebVersion\":\"1\",\"NotRegistered\":false}";
        private Form1 form;

        public Form1Tests()
        {
            // False makes a missing tree no error, as on the first run.
            Registry.CurrentUser.DeleteSubKeyTree("@SOFTWARE", false);
            // The default signup answer; tests that expect a fresh pairing look for NEW222 and
            // device-2.
            Answerer.Set("devicesignup", 200, "{\"DeviceCode\":\"device-2\",\"UserCode\":\"NEW222\"}");
        }

        public void Dispose()
        {
            // Null when a test failed or never opened a form.
            form?.Close();
            Registry.CurrentUser.DeleteSubKeyTree("@SOFTWARE", false);
        }

        private static void StoreCodes()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(ClientKey))
            {
                key.SetValue("DeviceCode", "device-1");
                key.SetValue("UserCode", "OLD111");
            }
        }

        private static string StoredCode(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(ClientKey))
            {
                return (string)key?.GetValue(name);
            }
        }

        /// <summary>
        /// beforeLoad runs between construction and Show, so anything it sets is in effect when
        /// Load runs. DoEvents then lets pending messages be processed before the test asserts.
        /// </summary>
        private Form1 Open(Action<Form1> beforeLoad = null)
        {
            form = new Form1();
            beforeLoad?.Invoke(form);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Tries a field first, then a property. A field that holds null also falls through to the
        /// property lookup, and finding neither gives null.
        /// </summary>
        private static object Member(object target, string name)
        {
            var type = target.GetType();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            return type.GetField(name, flags)?.GetValue(target) ?? type.GetProperty(name, flags)?.GetValue(target);
        }

        private static void SetMember(object target, string name, object value)
        {
            // Looks only at non-public instance properties; a public one is not found, and
            // SetValue is then called on null.
            target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static object Call(object target, string name, params object[] args)
        {
            // The overload is chosen from the runtime types of the arguments. So a null argument
            // cannot be passed, and GetConfigValue with one or two strings reaches different
            // overloads.
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic, null,
                args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
        }

        private static void Raise(Form1 form, string handler)
        {
            // Event handlers get a null sender and empty args, so they must not rely on the
            // sender.
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        private string Text(string label) => ((Label)Member(form, label)).Text;

        private ChromiumWebBrowser Browser => (ChromiumWebBrowser)Member(form, "myBrowser");

        private bool PairingPanelVisible => ((Panel)Member(form, "panelMain")).Visible;

        [Fact]
        public void SignupShowsTheUserCodeAndStoresBothCodes()
        {
            // No codes are stored, so loading goes straight to signup.
            Open();

            Assert.Equal("NEW222", Text("labelMainMsg"));
            Assert.Equal("device-2", StoredCode("DeviceCode"));
            Assert.Equal("NEW222", StoredCode("UserCode"));
            Assert.True(PairingPanelVisible);
        }

        [Fact]
        public void FailedSignupSaysTheScreenCannotRegister()
        {
            // A 500 makes the signup call fail.
            Answerer.Set("devicesignup", 500);

            Open();

            Assert.Equal(Resources.CannotRegisterScreen, Text("labelMainMsg"));
            Assert.Equal(Resources.CheckNetworkConnection, Text("labelDetails"));
        }

        [Fact]
        public void AssignedPageIsLoadedAndThePairingPanelHidden()
        {
            // With stored codes the form fetches the config instead of signing up.
            StoreCodes();
            Answerer.Set("DeviceConfig", 200, Page);

            Open();

            Assert.Equal("http://pages.test/a", Browser.Address);
            Assert.False(PairingPanelVisible);
            Assert.Equal("Lobby", Text("labelScreenName"));
        }

        [Fact]
        public void RegisteredScreenWithoutPageAsksForAPlaylist()
        {
            StoreCodes();
            Answerer.Set("DeviceConfig", 200, "{\"Name\":\"Lobby\",\"NotRegistered\":false}");

            Open();

            Assert.True(PairingPanelVisible);
            Assert.Equal(Resources.AssignScreenPlaylist, Text("labelMainMsg"));
            Assert.Equal(string.Format(Resources.GoToEditorAndLinkPlaylist, "https://my.signage.example", "Lobby"), Text("labelDetails"));
        }

        [Fact]
        public void UnknownDeviceClearsTheCodesAndSignsUpAgain()
        {
            StoreCodes();
            Answerer.Set("DeviceConfig", 204);

            Open();

            Assert.Equal("NEW222", Text("labelMainMsg"));
            Assert.Equal("device-2", StoredCode("DeviceCode"));
        }

        /// <summary>
        /// GetResponse throws for error statuses, so a 500 ends in the catch like a lost connection;
        /// only other statuses reach the server-error branch.
        /// </summary>
        [Theory]
        [InlineData(202, "ServerError")]
        [InlineData(500, "CheckNetworkConnection")]
        public void ConfigNotObtainedKeepsTheCodesAndSaysWhy(int status, string details)
        {
            StoreCodes();
            Answerer.Set("DeviceConfig", status);

            Open();

            Assert.Equal(Resources.CannotAcquireConfig, Text("labelMainMsg"));
            Assert.Equal(Resources.ResourceManager.GetString(details), Text("labelDetails"));
            // A failed fetch must not clear the pairing, so the old user code stays.
            Assert.Equal("OLD111", StoredCode("UserCode"));
        }

        [Fact]
        public void PollNavigatesToAChangedPageAndReloadsAChangedVersion()
        {
            StoreCodes();
            Answerer.Set("DeviceConfig", 200, Page);
            Open();

            // Only the URL changes, so the form navigates without reloading and the reload count
            // stays 0.
            Answerer.Set("DeviceConfig", 200, Page.Replace("pages.test/a", "pages.test/b"));
            Raise(form, "timerGetRemoteSettings_Tick");
            Assert.Equal("http://pages.test/b", Browser.Address);
            Assert.Equal(0, Member(Browser, "reloadCount"));

            // The URL stays at /b and only WebVersion goes from "1" to "2", which triggers exactly
            // one Reload.
            Answerer.Set("DeviceConfig", 200, Page.Replace("pages.test/a", "pages.test/b").Replace("\"1\"", "\"2\""));
            Raise(form, "timerGetRemoteSettings_Tick");
            Assert.Equal(1, Member(Browser, "reloadCount"));
        }

        [Fact]
        public void QuietMouseHidesTheInfoBarAndABurstOfMovesShowsIt()
        {
            Open();
            var panelInfo = (Panel)Member(form, "panelInfo");
            // Backdates the last move by 5100 ms, so the next tick sees the mouse as idle and
            // hides the bar.
            form.GetType().GetField("lastMouseMoveTicks", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, Environment.TickCount - 5100);

            Raise(form, "timerMouseMove_Tick");
            Assert.False(panelInfo.Visible);

            Thread.Sleep(350);
            for (int i = 0; i < 5; i++)
            {
                form.OnBrowserMouseMove(null, EventArgs.Empty);
            }
            // Five moves in quick succession are not yet enough; the sixth shows the bar.
            Assert.False(panelInfo.Visible);
            form.OnBrowserMouseMove(null, EventArgs.Empty);
            Assert.True(panelInfo.Visible);
        }

        [Fact]
        public void AutostartToggleAddsThenRemovesTheRunValue()
        {
            // The Run key must exist, or the OpenSubKey calls below and in finally would give
            // null.
            Registry.CurrentUser.CreateSubKey(RunKey).Close();
            Open();
            // Closes the confirmation box that the toggle shows.
            var closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != form).ToList().ForEach(f => f.Close());
            // Started before the first click, so its ticks can close the box while the handler
            // waits on it.
            closer.Start();
            try
            {
                Raise(form, "labelToggleAutostart_Click");
                using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
                {
                    // The value name is the one the toggle writes, holding the running
                    // executable's path.
                    Assert.Equal(Application.ExecutablePath, key.GetValue("Nastenka.app"));
                }

                Raise(form, "labelToggleAutostart_Click");
                using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
                {
                    Assert.Null(key.GetValue("Nastenka.app"));
                }
            }
            finally
            {
                closer.Dispose();
                // Removes the value even when an assert failed; false means no error if it is
                // already gone.
                using (var key = Registry.CurrentUser.OpenSubKey(RunKey, true))
                {
                    key.DeleteValue("Nastenka.app", false);
                }
            }
        }

        [Fact]
        public void DisconnectClearsThePairingAndSignsUpAgain()
        {
            StoreCodes();
            // A device the server reports as not registered shows the stored user code for
            // pairing.
            Answerer.Set("DeviceConfig", 200, "{\"NotRegistered\":true}");
            Open();
            Assert.Equal("OLD111", Text("labelMainMsg"));

            // Disconnecting drops the stored codes and signs up again, so NEW222 replaces OLD111.
            Raise(form, "labelDisconnect_Click");

            Assert.Equal("NEW222", Text("labelMainMsg"));
            Assert.Equal("device-2", StoredCode("DeviceCode"));
        }

        /// <summary>
        /// Starts with Back and Forward, like the browser's defaults, and records only command ids,
        /// so tests can see what the handler removed or added.
        /// </summary>
        private class MenuModel : IMenuModel
        {
            public List<CefMenuCommand> Commands { get; } = new List<CefMenuCommand> { CefMenuCommand.Back, CefMenuCommand.Forward };

            public bool Clear()
            {
                Commands.Clear();
                return true;
            }

            public bool AddItem(CefMenuCommand commandId, string label)
            {
                Commands.Add(commandId);
                return true;
            }
        }

        [Fact]
        public void DisabledContextMenuLeavesNoItem()
        {
            // Set through beforeLoad, so the flag is in place before Load runs.
            Open(f => SetMember(f, "DisableContextMenu", true));
            var model = new MenuModel();

            Browser.MenuHandler.OnBeforeContextMenu(Browser, null, null, null, model);

            Assert.Empty(model.Commands);
        }

        [Fact]
        public void ShowDevToolsAddsAnItemThatOpensTheDevTools()
        {
            Open(f => SetMember(f, "ShowDevTools", true));
            var model = new MenuModel();

            Browser.MenuHandler.OnBeforeContextMenu(Browser, null, null, null, model);
            // The added item is the one id besides the defaults; Single fails if the handler added
            // none or more than one.
            var added = model.Commands.Single(c => c != CefMenuCommand.Back && c != CefMenuCommand.Forward);

            // True for the DevTools id and false for Back, which is left to the browser.
            Assert.True(Browser.MenuHandler.OnContextMenuCommand(Browser, null, null, null, added, CefEventFlags.None));
            Assert.False(Browser.MenuHandler.OnContextMenuCommand(Browser, null, null, null, CefMenuCommand.Back, CefEventFlags.None));
            // In the CefSharp stub, ShowDevTools opens a plain Form, so it is the only open form
            // besides the test form.
            var devTools = Application.OpenForms.Cast<Form>().Single(f => f != form);
            devTools.Close();
        }

        [Fact]
        public void UpdateExitBacksUpTheSettingsAndTheNextStartRestoresThem()
        {
            // The test host's own config file, which the update exit backs up and the next start
            // restores.
            var configPath = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            var backupPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "last.config");
            var original = File.ReadAllText(configPath);
            Open();

            // Runs the updater's exit handler directly, which must copy the config to last.config
            // unchanged.
            Call(form, "AutoUpdater_ApplicationExitEvent");
            Assert.Equal(original, File.ReadAllText(backupPath));

            // Marks the backup as if settings had changed, to prove the next start copies it back.
            File.AppendAllText(backupPath, "<!-- kept across the update -->");
            try
            {
                // Constructing a new form, without showing it, must restore the backup over the
                // config and delete last.config.
                form = new Form1();
                Assert.False(File.Exists(backupPath));
                Assert.EndsWith("<!-- kept across the update -->", File.ReadAllText(configPath));
            }
            finally
            {
                // Puts the original config back for the tests that follow.
                File.WriteAllText(configPath, original);
            }
        }

        [Theory]
        [InlineData("NumberSetting", 7, "7")]
        [InlineData("TextSetting", 0, "on")]
        [InlineData("MissingSetting", 0, "default")]
        public void ConfigValuesFallBackWhenMissingOrNotANumber(string key, int number, string text)
        {
            form = new Form1();

            // NumberSetting gives 7 and "7". For TextSetting, "on" is no number, so the numeric
            // overload gives 0 while the text one gives "on". MissingSetting gives 0 and the
            // passed default.
            Assert.Equal(number, Call(form, "GetConfigValue", key));
            Assert.Equal(text, Call(form, "GetConfigValue", key, "default"));
        }
    }
}
