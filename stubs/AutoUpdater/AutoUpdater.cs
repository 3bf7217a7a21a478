// Stand-in for AutoUpdater.NET (package Autoupdater.NET.Official), which is not served here. It
// holds only the members that QuadeRo calls and does their work: it reads an update file of the
// form <item><version>2.0.0.0</version><url>installer address</url></item>, asks whether to update
// when that version is newer than the running program's, downloads and starts the installer and
// has the program exit.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public delegate void ApplicationExitEventHandler();

    public static class AutoUpdater
    {
        public static event ApplicationExitEventHandler ApplicationExitEvent;

        public static string HttpUserAgent { get; set; }

        /// <summary>
        /// Reads the update file in the background and asks on the calling (UI) thread. A failed
        /// read, the same or an older version, or a no ends it quietly.
        /// </summary>
        public static void Start(string appCast)
        {
            var uiContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            Task.Run(() =>
            {
                try
                {
                    var item = XElement.Parse(CreateWebClient().DownloadString(appCast));
                    var available = new Version((string)item.Element("version"));
                    var installed = Assembly.GetEntryAssembly().GetName().Version;
                    if (available > installed)
                    {
                        uiContext.Post(_ => AskAndUpdate(installed, available, new Uri(new Uri(appCast), (string)item.Element("url"))), null);
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        private static void AskAndUpdate(Version installed, Version available, Uri installerUri)
        {
            var answer = MessageBox.Show("Version " + available + " is available; you have version " + installed + ". Update now?",
                "Update available", MessageBoxButtons.YesNo);
            if (answer != DialogResult.Yes)
            {
                return;
            }
            var installerPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(installerUri.LocalPath));
            try
            {
                CreateWebClient().DownloadFile(installerUri, installerPath);
                Process.Start(new ProcessStartInfo(installerPath) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Update failed");
                return;
            }
            if (ApplicationExitEvent != null)
            {
                ApplicationExitEvent();
            }
            else
            {
                Application.Exit();
            }
        }

        private static WebClient CreateWebClient()
        {
            var client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = HttpUserAgent;
            return client;
        }
    }
}
