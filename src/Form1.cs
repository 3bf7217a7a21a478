/*
 * Runs a full-window Chromium browser that shows the page a remote server assigns to this device,
 * and pairs the device with that server when it has no codes yet. The constructor restores
 * backed-up appSettings, reads local settings and the stored device and user codes, and may start
 * the auto-updater. Form1_Load then fetches the remote config or signs up, creates the browser on
 * the resulting URL and decides whether the message panel shows. While AutoReload is on, a
 * one-minute timer repeats the fetch, then navigates or reloads on change. Mouse bursts from the
 * browser widget and the application message filter show the cursor and info bar, and a two-second
 * timer hides them after inactivity.
 */
using AutoUpdaterDotNET;
using CefSharp;
using CefSharp.WinForms;
using log4net;
using log4net.Config;
using Microsoft.ApplicationInsights;
using Microsoft.Win32;
using Newtonsoft.Json;
using QuadeRo.Properties;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

[assembly: XmlConfigurator]

namespace QuadeRo
{
    public partial class Form1 : Form
    {
        private const string MyProductName = "Nastenka.app";
        private const string INSTRUMENTATION_KEY = "YOUR_INSTRUMENTATION_KEY";
        private const string DEFAULT_SIGNUP_URL = "https://api.signage.example/api/screen/devicesignup";
        /// <summary>
        /// A format string whose {0} is filled with DeviceCode in AcquireRemoteConfig, so a
        /// ConfigUrl override in appSettings must keep that placeholder.
        /// </summary>
        private const string DEFAULT_CONFIG_URL = "https://api.signage.example/api/screen/{0}/DeviceConfig";
        private const string DEFAULT_EMPTY_PAGE_URL = "https://www.signage.example/empty";
        private const string DEFAULT_EDITOR_URL = "https://my.signage.example";
        /// <summary>
        /// InitAppInsights sets its key and session on load, and Form1_FormClosing flushes it.
        /// </summary>
        TelemetryClient tc = new TelemetryClient();
        
        /// <summary>
        /// These flags come from LoadConfig, where a setting counts as true only if it parses as an
        /// integer greater than zero.
        /// </summary>
        private bool Fullscreen { get; set; }
        private bool AutoReload { get; set; }
        private bool DisableContextMenu { get; set; }
        private bool ShowDevTools { get; set; }
        private bool DisableAutoUpdate { get; set; }

        private string CacheFolder { get; set; }
        private string AutoUpdateUrl { get; set; }
        /// <summary>
        /// An empty or null DeviceCode means the device is unpaired, which makes LoadRemoteConfig
        /// go straight to DeviceSignup.
        /// </summary>
        private string DeviceCode { get; set; }
        /// <summary>
        /// A non-empty UserCode makes DeviceSignup skip the network call and just show the stored
        /// code.
        /// </summary>
        private string UserCode { get; set; }
        private string DeviceName { get; set; }
        /// <summary>
        /// The poll timer compares this before and after a fetch, and a change forces a
        /// cache-ignoring reload.
        /// </summary>
        private string CurrentWebVersion { get; set; }

        /// <summary>
        /// Empty means no page is assigned, so PageToNavigate falls back to EmptyPageUrl and
        /// ShowDataOnForm keeps the message panel visible.
        /// </summary>
        private string OpenUrl { get; set; } = string.Empty; 

        private string SignUpUrl = DEFAULT_SIGNUP_URL;
        private string ConfigUrl = DEFAULT_CONFIG_URL;
        private string EmptyPageUrl = DEFAULT_EMPTY_PAGE_URL;
        private string PageToNavigate
        {
            get 
            {
                if (string.IsNullOrEmpty(OpenUrl))
                {
                    return EmptyPageUrl;
                }
                return OpenUrl;
            }
        }

        private string EditorUrl = DEFAULT_EDITOR_URL;

        private ChromiumWebBrowser myBrowser;
        private ChromeWidgetMessageInterceptor chromeWidgetMessageInterceptor;
        /// <summary>
        /// Burst detection state: MouseMoved counts moves inside a 300 ms window that starts at the
        /// first move after a reset, and more than five moves in that window count as a burst.
        /// </summary>
        private int mouseMoveCount = 0;
        private int mouseMoveTickStart = 0;
        private const int MOUSE_MOVE_THRESHOLD_COUNT = 5;
        private const int MOUSE_MOVE_THRESHOLD_MS = 300;

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public Form1()
        {
            InitializeComponent();

            log.Info("Application starting...");

            RestoreSettings();

            // InitializeComponent must run first because LoadConfig sets timerGetRemoteSettings,
            // and RestoreSettings must run before it so the restored appSettings are the ones
            // read.
            LoadConfig();

            // The updater starts only when UpdateUrl is set and DisableAutoUpdate is not above
            // zero, and its exit request backs up the config before quitting.
            if (!string.IsNullOrEmpty(AutoUpdateUrl) && !DisableAutoUpdate)
            {
                AutoUpdater.ApplicationExitEvent += AutoUpdater_ApplicationExitEvent;
                AutoUpdater.HttpUserAgent = "AutoUpdater";
                AutoUpdater.Start(AutoUpdateUrl);
            }

            // Placeholder text that SaveConfigResponse or the signup messages replace once the
            // form loads.
            SetDetailsText(String.Format(Resources.RegisterDeviceWithCode,MyProductName));

            if (Fullscreen)
            {
                SetFullscreen();
            }
        }

        /// <summary>
        /// The state goes to Normal and back to Maximized around the border change, so the window
        /// ends up maximized with no border.
        /// </summary>
        private void SetFullscreen()
        {
            WindowState = FormWindowState.Normal;
            FormBorderStyle = FormBorderStyle.None; 
            WindowState = FormWindowState.Maximized;
            BringToFront();
        }

        /// <summary>
        /// Missing, empty or non-numeric values all give 0, so "1" turns a flag on while "true",
        /// "0" or "-1" leave it off.
        /// </summary>
        private int GetConfigValue(string key)
        {
            int value = 0;
            string tempValue = ConfigurationManager.AppSettings[key];
            if (!String.IsNullOrEmpty(tempValue))
            {
                if (int.TryParse(tempValue, out value))
                {
                    return value;
                }
            }
            return 0;
        }

        /// <summary>
        /// An empty string counts as missing and also yields defaultValue.
        /// </summary>
        private string GetConfigValue(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            return defaultValue;
        }

        private void LoadConfig()
        {
            Fullscreen = GetConfigValue("Fullscreen") > 0;
            DisableContextMenu = GetConfigValue("DisableContextMenu") > 0;
            ShowDevTools = GetConfigValue("ShowDevTools") > 0;

            CacheFolder = GetConfigValue("CacheFolder", System.IO.Path.Combine(Path.GetTempPath(), MyProductName));
            AutoUpdateUrl = GetConfigValue("UpdateUrl", string.Empty);
            DisableAutoUpdate = GetConfigValue("DisableAutoUpdate") > 0;
            AutoReload = GetConfigValue("AutoReload") > 0;

            SignUpUrl = GetConfigValue("SignupUrl", DEFAULT_SIGNUP_URL);
            ConfigUrl = GetConfigValue("ConfigUrl", DEFAULT_CONFIG_URL);
            EmptyPageUrl = GetConfigValue("EmptyPageUrl", DEFAULT_EMPTY_PAGE_URL);
            EditorUrl = GetConfigValue("EditorUrl", DEFAULT_EDITOR_URL);

            // The key is opened read-only, and if it is absent both codes stay null, which
            // string.IsNullOrEmpty checks treat as unpaired.
            RegistryKey subKey = Registry.CurrentUser.OpenSubKey("@SOFTWARE\\Nastenka.app\\Client");
            if (subKey != null)
            {
                DeviceCode = (string)subKey.GetValue("DeviceCode", string.Empty);
                UserCode = (string)subKey.GetValue("UserCode", string.Empty);
            }

            // This overrides the designer's Enabled setting, so polling runs only when AutoReload
            // is on. With the 60000 ms interval the log reads "60 s".
            if (AutoReload)
            {
                timerGetRemoteSettings.Enabled = true;
                log.Info("Autoreload enabled with interval " + (timerGetRemoteSettings.Interval/1000) + " s");
            }
            else
            {
                timerGetRemoteSettings.Enabled = false;
                log.Info("Autoreload disabled");
            }
        }

        /// <summary>
        /// Called after a signup, on a 204 config answer and on closing. Any registry exception is
        /// logged and swallowed, so callers carry on.
        /// </summary>
        private void SaveConfig()
        {
            log.Info("Saving device code and user code '" + UserCode + "' to registry");
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey("@SOFTWARE\\Nastenka.app\\Client");
                key.SetValue("DeviceCode", DeviceCode);
                key.SetValue("UserCode", UserCode);
                key.Close();
            }
            catch (Exception ex)
            {
                log.Error("Cannot save configuration to registry", ex);
            }
        }

        /// <summary>
        /// Clears both codes in memory and in the registry, so the next LoadRemoteConfig sees no
        /// DeviceCode and signs up again.
        /// </summary>
        private void RemoveSettings()
        {
            DeviceCode = string.Empty;
            UserCode = string.Empty;
            log.Info("Remove pairing");
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey("@SOFTWARE\\Nastenka.app\\Client");
                key.SetValue("DeviceCode", string.Empty);
                key.SetValue("UserCode", string.Empty);
                key.Close();
            }
            catch (Exception ex)
            {
                log.Error("Cannot clear configuration in registry", ex);
            }
        }

        /// <summary>
        /// Cef.Initialize must run before the ChromiumWebBrowser is created. The first URL is
        /// PageToNavigate, so Form1_Load loads the remote config before calling this.
        /// </summary>
        private void PrepareBrowser()
        {
            log.Debug("Initializing browser configuration");

            var settings = new CefSettings();
            settings.BackgroundColor = 6710886;
            settings.CachePath = CacheFolder;

            Cef.Initialize(settings);
            myBrowser = new ChromiumWebBrowser(PageToNavigate);

            var menuHandler = new CustomMenuHandler();
            menuHandler.ShowDevTools = ShowDevTools;
            menuHandler.DisableContextMenu = DisableContextMenu;
            myBrowser.MenuHandler = menuHandler;
            // The mouse interceptor needs the browser's native window, so it is attached only
            // after initialization.
            myBrowser.IsBrowserInitializedChanged += OnIsBrowserInitializedChanged;

            Controls.Add(myBrowser);

            log.Debug("Browser configuration init completed");
        }

        private void ReloadBrowser()
        {
            // The argument makes the reload ignore the cache, so a new web version is fetched
            // rather than served from CacheFolder.
            myBrowser.Reload(true);
        }

        private void OnIsBrowserInitializedChanged(object sender, EventArgs e)
        {
            if (myBrowser.IsBrowserInitialized)
            {
                SetupChromeWidgetMessageInterceptor();
            }
        }

        /// <summary>
        /// A background task keeps invoking onto the control's thread to look for the Chrome widget
        /// window, and stops once a handle is found. The 10 ms sleep runs inside the invoked
        /// delegate, so that thread waits between attempts. Exceptions end the task silently.
        /// </summary>
        private void SetupChromeWidgetMessageInterceptor()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var chromiumWebBrowser = myBrowser;
                    var foundWidget = false;

                    while (!foundWidget)
                    {
                        chromiumWebBrowser.Invoke(new Action(() =>
                        {
                            if (ChromeWidgetHandleFinder.TryFindHandle(chromiumWebBrowser, out var handle))
                            {
                                foundWidget = true;
                                chromeWidgetMessageInterceptor = new ChromeWidgetMessageInterceptor(handle);

                                // Mouse moves over browser content reach the same burst handler as
                                // the form's message filter.
                                chromeWidgetMessageInterceptor.MouseMove += OnBrowserMouseMove;
                            }
                            else
                            {
                                Thread.Sleep(10);
                            }
                        }));
                    }
                }
                catch
                {
                    // Errors are likely to happen when browser window closes so not going to handle it.
                }

            });
        }

        private void ResetMouseMoveCounter()
        {
            mouseMoveCount = 0;
            mouseMoveTickStart = Environment.TickCount;
        }

        /// <summary>
        /// The window is reset only when more than 300 ms have passed since it started, not since
        /// the last move. If TickCount has wrapped to a lower value, the start moves to now without
        /// clearing the count. Example: moves at 0, 50, 100, 150, 200 and 250 ms give a count of 6,
        /// which exceeds 5.
        /// </summary>
        private void MouseMoved()
        {
            int ticknow = Environment.TickCount;
            if (ticknow > mouseMoveTickStart)
            {
                if (ticknow-mouseMoveTickStart > MOUSE_MOVE_THRESHOLD_MS)
                {
                    ResetMouseMoveCounter();
                }
            }
            else
            {
                mouseMoveTickStart = ticknow;
            }
            mouseMoveCount += 1;
        }
        /// <summary>
        /// Strictly greater, so exactly five moves is not a burst.
        /// </summary>
        private bool MouseMoveExceededThreshold()
        {
            if (mouseMoveCount > MOUSE_MOVE_THRESHOLD_COUNT)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Public so Program can subscribe it to MouseMessageFilter. A single stray move never
        /// reveals the cursor.
        /// </summary>
        public void OnBrowserMouseMove(object sender, EventArgs e)
        {
            MouseMoved();
            if (MouseMoveExceededThreshold())
            {
                // Show cursor
                ShowCursorAndInfo();
            }
        }
        #region Events

        /// <summary>
        /// Order matters: the remote fetch sets OpenUrl before PrepareBrowser picks the first page,
        /// and ShowDataOnForm then uses that result.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            InitAppInsights();
            LoadRemoteConfig();
            PrepareBrowser();
            ShowDataOnForm();
        }

        private void InitAppInsights()
        {
            tc.InstrumentationKey = INSTRUMENTATION_KEY;
            // Each run gets a fresh session id.
            tc.Context.Session.Id = Guid.NewGuid().ToString();
            tc.Context.Device.OperatingSystem = Environment.OSVersion.ToString();
            tc.TrackPageView("MainForm");
        }

        /// <summary>
        /// The message panel with the user code or errors stays up only while no page is assigned,
        /// otherwise the browser is left uncovered.
        /// </summary>
        private void ShowDataOnForm()
        {
            if (string.IsNullOrEmpty(OpenUrl))
            {
                ShowInfoPanel();
                return;
            }
            HideInfoPanel();
        }

        private void HideInfoPanel()
        {
            panelMain.Visible = false;
            log.Debug("Info panel hidden");
        }

        private void ShowInfoPanel()
        {
            panelMain.Visible = true;
            log.Debug("Info panel visible");
        }

        /// <summary>
        /// CEF shuts down before the codes are saved. The 500 ms pause after Flush gives buffered
        /// telemetry time to be sent before the process ends.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            log.Info("Application stopping...");
            Cef.Shutdown();

            try
            {
                SaveConfig();
            }
            catch (Exception ex)
            {
                log.Warn("Error while saving configuration on exit", ex);
            }

            if (tc != null)
            {
                tc.Flush();
                Thread.Sleep(500);
            }
        }

        #endregion

        #region ApplicationBackup

        /// <summary>
        /// The config is copied to last.config before the updater exits the app, and
        /// RestoreSettings copies it back on the next start.
        /// </summary>
        private void AutoUpdater_ApplicationExitEvent()
        {
            log.Info("AutoUpdater application exit");
            BackupSettings();
            Application.Exit();
        }

        /// <summary>
        /// Overwrites any earlier last.config. Copy errors are not caught here.
        /// </summary>
        public static void BackupSettings()
        {
            var originalConfigPath = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            var backupConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "last.config");
            File.Copy(originalConfigPath, backupConfigPath, true);
        }

        /// <summary>
        /// Failed copies and deletes are ignored, so a backup that cannot be deleted is restored
        /// again on every start. RefreshSection drops the cached appSettings so LoadConfig reads
        /// the restored file.
        /// </summary>
        private static void RestoreSettings()
        {
            var originalConfigPath = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            var backupConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "last.config");

            if (!File.Exists(backupConfigPath))
            {
                return;
            }

            try
            {
                File.Copy(backupConfigPath, originalConfigPath, true);
            }
            catch (Exception)
            {
                
            }
            try
            {
                File.Delete(backupConfigPath);
            }
            catch (Exception)
            {

            }
            ConfigurationManager.RefreshSection("appSettings");
        }

        #endregion

        private void labelClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A URL change, compared case-insensitively, updates the panel and navigates, and skips
        /// the version check. Otherwise a version change such as "3" to "4" reloads the page. A
        /// failed fetch leaves both values unchanged, so nothing happens in the browser.
        /// </summary>
        private void timerGetRemoteSettings_Tick(object sender, EventArgs e)
        {
            var previousOpenUrl = OpenUrl;
            var currentWebVersion = CurrentWebVersion;

            LoadRemoteConfig();

            if (!string.Equals(previousOpenUrl, OpenUrl, StringComparison.InvariantCultureIgnoreCase))
            {
                ShowDataOnForm();
                NavigateToScreen();
                return;
            }
            if (!string.Equals(currentWebVersion, CurrentWebVersion, StringComparison.InvariantCultureIgnoreCase))
            {
                ReloadBrowser();
            }
        }

        private void DeviceSignup()
        {
            // A stored UserCode means the device already signed up, so no request is sent.
            if (string.IsNullOrEmpty(UserCode))
            {
                log.Info("Attempting to signup this device");
                var request = (HttpWebRequest)WebRequest.Create(SignUpUrl);
                request.Method = "POST";
                request.ContentType = "application/json";
                // The POST body is empty.
                string postData = "";
                try
                {
                    byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                    request.ContentLength = byteArray.Length;

                    using (Stream dataStream = request.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);
                    }

                    using (var response = request.GetResponse())
                    {
                        // HttpWebRequest throws for error status codes, so those land in the catch
                        // below and only other success codes reach the warning branch.
                        var statusCode = (int)((HttpWebResponse)response).StatusCode;

                        log.Info("Device signup request returned status code '" + statusCode + "'");
                        if (statusCode == 200)
                        {
                            using (Stream responseStream = response.GetResponseStream())
                            {
                                // Open the stream using a StreamReader for easy access.  
                                StreamReader reader = new StreamReader(responseStream, Encoding.UTF8);
                                // Read the content.  
                                string responseData = reader.ReadToEnd();

                                log.Debug("Signup response received");
                                var data = JsonConvert.DeserializeObject<DeviceSignupResponse>(responseData);
                                // A body that deserializes to null leaves the codes unchanged, and
                                // DisplayUserCode(null) then shows the error message.
                                SaveCodes(data);
                                DisplayUserCode(data?.UserCode);
                            }
                        }
                        else
                        {
                            log.Warn("Device signup request failed with code '" + statusCode + "'");
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Device signup request failed with error '" + ex.Message + "'", ex);
                    DisplayMessage(Resources.CannotRegisterScreen, Resources.CheckNetworkConnection);
                }
            }
            else 
            {
                DisplayUserCode(UserCode);
            }
        }

        private void SaveCodes(DeviceSignupResponse data)
        {
            if (data != null)
            {
                UserCode = data.UserCode;
                DeviceCode = data.DeviceCode;
                SaveConfig();
            }
        }

        private void DisplayMessage(string mainMessage, string details)
        {
            labelMainMsg.Text = mainMessage;
            SetDetailsText(details);
        }

        /// <summary>
        /// An empty code means signup gave nothing to show, so the error text replaces it.
        /// </summary>
        private void DisplayUserCode(string userCode)
        {
            if (string.IsNullOrEmpty(userCode))
            {
                labelMainMsg.Text = Resources.CannotRegisterScreen;
                SetDetailsText(Resources.CheckNetworkConnection);
                return;
            }
            labelMainMsg.Text = userCode;
        }

        private void DisplayNoLayoutAssigned()
        {
            // The message is built from EditorUrl and DeviceName, which SaveConfigResponse set.
            DisplayMessage(Resources.AssignScreenPlaylist, String.Format(Resources.GoToEditorAndLinkPlaylist,EditorUrl,DeviceName));
        }

        /// <summary>
        /// Signup runs when there is no DeviceCode or when the server answered 204 because the
        /// pairing no longer exists. A failed fetch (ConfigNotObtained) never triggers signup, so a
        /// network outage does not discard the pairing.
        /// </summary>
        private void LoadRemoteConfig()
        {
            var loadResult = LoadConfigResult.DeviceNotRegistered;

            if (!string.IsNullOrEmpty(DeviceCode))
            {
                loadResult = AcquireRemoteConfig();
            }
            if (loadResult == LoadConfigResult.DeviceNotRegistered)
            {
                DeviceSignup();
            }
        }

        private LoadConfigResult AcquireRemoteConfig()
        {
            log.Debug("Acquiring remote configuration");
            // DeviceCode fills the {0} in ConfigUrl.
            var request = (HttpWebRequest)WebRequest.Create(string.Format(ConfigUrl, DeviceCode));
            request.Method = "GET";

            try
            {
                using (var response = request.GetResponse())
                {
                    var statusCode = (int)((HttpWebResponse)response).StatusCode;

                    log.Debug("Acquire remote configuration returned status code '" + statusCode + "'");
                    if (statusCode == 200)
                    {
                        Stream dataStream = response.GetResponseStream();
                        // Open the stream using a StreamReader for easy access.  
                        StreamReader reader = new StreamReader(dataStream, Encoding.UTF8);
                        // Read the content.  
                        string responseData = reader.ReadToEnd();
                        log.Debug("Acquire remote configuration returned data: " + responseData);
                        var data = JsonConvert.DeserializeObject<DeviceConfigResponse>(responseData);
                        SaveConfigResponse(data);
                        return LoadConfigResult.DeviceRegistered;
                    }
                    else if (statusCode == 204)
                    {
                        // Device config/pairing does not exist anymore
                        UserCode = string.Empty;
                        DeviceCode = string.Empty;
                        SaveConfig();
                    }
                    else
                    {
                        log.Warn("Acquire configuration request failed with code '" + statusCode + "'");
                        DisplayMessage(Resources.CannotAcquireConfig, Resources.ServerError);
                        return LoadConfigResult.ConfigNotObtained;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Acquire configuration request failed with error '" + ex.Message + "'", ex);
                DisplayMessage(Resources.CannotAcquireConfig, Resources.CheckNetworkConnection);
                return LoadConfigResult.ConfigNotObtained;
            }
            return LoadConfigResult.DeviceNotRegistered;
        }

        /// <summary>
        /// With a URL, the name, version and URL are stored and shown. Without one, only OpenUrl is
        /// cleared and CurrentWebVersion keeps its old value. Details show the name, else "name not
        /// set" for a registered device, else the registration prompt. When data says registered,
        /// DisplayNoLayoutAssigned then replaces both labels, even if a URL is present. Null data
        /// or NotRegistered shows the user code instead.
        /// </summary>
        public void SaveConfigResponse(DeviceConfigResponse data)
        {
            if (!string.IsNullOrEmpty(data?.NavigateToUrl))
            {
                DeviceName = data.Name;
                labelScreenName.Text = DeviceName;
                CurrentWebVersion = data.WebVersion;
                labelVersion.Text = CurrentWebVersion;
                OpenUrl = data.NavigateToUrl;
                log.Debug("NavigateToUrl: '" + OpenUrl + "'");
            }
            else
            {
                OpenUrl = string.Empty;
            }
            if (!string.IsNullOrEmpty(data?.Name))
            {
                DeviceName = data.Name;
                labelScreenName.Text = DeviceName;
                SetDetailsText(data.Name);
            }
            else if (data != null && !data.NotRegistered)
            {
                SetDetailsText(Resources.DeviceNameNotSet);
            }
            else
            {
                SetDetailsText(String.Format(Resources.RegisterDeviceWithCode, MyProductName));
            }
            if (data != null && !data.NotRegistered)
            {
                DisplayNoLayoutAssigned();
            }
            else
            {
                DisplayUserCode(UserCode);
            }
        }
        
        /// <summary>
        /// Null is turned into an empty label text.
        /// </summary>
        public void SetDetailsText(string text)
        {
            labelDetails.Text = text;
            if (string.IsNullOrEmpty(text))
            {
                labelDetails.Text = "";
            }
        }

        public void NavigateToScreen()
        {
            log.Info("Navigating to '" + PageToNavigate + "'");
            // With no assigned URL this loads EmptyPageUrl.
            myBrowser.Load(PageToNavigate);
        }

        private void labelToggleAutostart_Click(object sender, EventArgs e)
        {
            // The using covers the whole if, so the key is disposed after either branch. A missing
            // Run key does nothing.
            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
            if (key != null)
            {
                // The Run value is named by MyProductName. An absent value reads as empty, so the
                // click adds the executable path, and otherwise it removes the value.
                if (string.IsNullOrEmpty(key.GetValue(MyProductName, string.Empty).ToString()))
                {
                    try
                    {
                        key.SetValue(MyProductName,Application.ExecutablePath);
                        MessageBox.Show(Resources.AutostartHasBeenConfigured);
                    }
                    catch(Exception ex)
                    {
                        log.Error("Error while attempting to set the application to auto-start",ex);
                    }
                }
                else
                {
                    try
                    {
                        key.DeleteValue(MyProductName, false);
                        MessageBox.Show(Resources.AutostartHasBeenDisabled);
                    }
                    catch(Exception ex)
                    {
                        log.Error("Error while attempting to remove the application from auto-start",ex);
                    }
                }
            }
        }

        /// <summary>
        /// The last time the cursor was shown or hidden, shared by ShowCursorAndInfo,
        /// HideCursorAndInfo and the hide timer.
        /// </summary>
        private int lastMouseMoveTicks = Environment.TickCount;

        /// <summary>
        /// Cursor.Show and Cursor.Hide adjust a display counter, so this flag keeps the calls
        /// paired and prevents repeated hides from stacking.
        /// </summary>
        private bool cursorVisible = true;

        /// <summary>
        /// Calls within 300 ms of the last recorded time are ignored. Otherwise the time is
        /// refreshed even when the cursor is already visible, so ongoing bursts keep postponing the
        /// hide timer. Invoke is needed because the interceptor may call this off the UI thread.
        /// </summary>
        private void ShowCursorAndInfo()
        {
            int ticknow = Environment.TickCount;
            if (ticknow >= lastMouseMoveTicks)
            {
                if (ticknow - lastMouseMoveTicks < MOUSE_MOVE_THRESHOLD_MS)
                {
                    // Dont do anything
                    // mouse move happened too recently
                    return;
                }
            }
            lastMouseMoveTicks = Environment.TickCount;
            if (cursorVisible == false)
            {
                Cursor.Show();
                cursorVisible = true;
                

                if (panelInfo.InvokeRequired)
                {
                    panelInfo.Invoke(new MethodInvoker(delegate { panelInfo.Visible = true; }));
                }
                else
                {
                    panelInfo.Visible = true;
                }
            }
        }

        /// <summary>
        /// Recording the time here means another burst within 300 ms is ignored.
        /// </summary>
        private void HideCursorAndInfo()
        {
            if (cursorVisible == true)
            {
                lastMouseMoveTicks = Environment.TickCount;
                Cursor.Hide();
                cursorVisible = false;

                if (panelInfo.InvokeRequired)
                {
                    panelInfo.Invoke(new MethodInvoker(delegate { panelInfo.Visible = false; }));
                }
                else
                {
                    panelInfo.Visible = false;
                }
            }
        }

        /// <summary>
        /// Runs every 2 s and hides once more than 5000 ms have passed. Example: last show at
        /// 10000, ticks at 12000 and 14000 do nothing, and at 16000 the gap is 6000, so it hides.
        /// </summary>
        private void timerMouseMove_Tick(object sender, EventArgs e)
        {
            var ticknow = Environment.TickCount;

            if (ticknow > lastMouseMoveTicks) { 
                // Check if we should hide the mouse cursor
                if (ticknow - lastMouseMoveTicks > 5000)
                {
                    // Has been 5 seconds so hide the cursor
                    HideCursorAndInfo();
                }
            }
            else
            {
                // Tick counter overflow so hide the cursor
                HideCursorAndInfo();
            }
        }

        /// <summary>
        /// Unpairs, then signs up at once so the screen shows a new user code.
        /// </summary>
        private void labelDisconnect_Click(object sender, EventArgs e)
        {
            RemoveSettings();
            LoadRemoteConfig();
        }
    }

    /// <summary>
    /// Registered application-wide in Program, it sees every WM_MOUSEMOVE in this thread's queue
    /// and raises MouseMove with the screen position from Control.MousePosition. Returning false
    /// lets the message continue to its window, and the empty default delegate lets the event be
    /// raised with no subscribers.
    /// </summary>
    internal class MouseMessageFilter : IMessageFilter
    {
        private const int WM_MOUSEMOVE = 0x0200;
        public static event MouseEventHandler MouseMove = delegate { };

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_MOUSEMOVE)
            {
                System.Drawing.Point mousePos = Control.MousePosition;
                MouseMove(null, new MouseEventArgs(MouseButtons.None, 0, mousePos.X, mousePos.Y, 0));
            }
            return false;
        }
    }
}
