/*
 * Stands in for the signup and config server during tests. A background listener thread answers
 * each request from a table keyed by the URL's last segment, and tests fill that table through
 * Set. Both sides lock the table because the listener thread reads it while test threads write it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace QuadeRo.Tests
{
    /// <summary>
    /// Answers the client's calls on 127.0.0.1:5391 (the test App.config points SignupUrl and
    /// ConfigUrl there) with the status and body that the test set for the call's last path segment.
    /// </summary>
    internal static class Answerer
    {
        /// <summary>
        /// Keys match case-insensitively, so a test that sets "DeviceConfig" also answers a request
        /// ending in "deviceconfig".
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<int, string>> answers =
            new Dictionary<string, KeyValuePair<int, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Runs once, on the first use of Answerer, so the listener is already up before the first
        /// request a test triggers.
        /// </summary>
        static Answerer()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:5391/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    // For a path ending in /device-1/DeviceConfig this gives "DeviceConfig". A
                    // trailing slash would keep the slash in the segment and miss the table.
                    var call = context.Request.Url.Segments[context.Request.Url.Segments.Length - 1];
                    KeyValuePair<int, string> answer;
                    lock (answers)
                    {
                        answers.TryGetValue(call, out answer);
                    }
                    var body = Encoding.UTF8.GetBytes(answer.Value ?? "");
                    // A call no test has set leaves the default pair (status 0, null body), which
                    // is answered as 404 with an empty body.
                    context.Response.StatusCode = answer.Key == 0 ? 404 : answer.Key;
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public static void Set(string call, int status, string body = "")
        {
            lock (answers)
            {
                answers[call] = new KeyValuePair<int, string>(status, body);
            }
        }
    }
}
