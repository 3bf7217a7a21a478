// Stand-in for the signage server that QuadeRo signs up with and polls, which cannot be had here.
// It serves only the two calls the client makes, from a JSON file of devices that it reads on each
// request and writes after a sign-up. Editing that file plays the editor: register a device
// (NotRegistered false, a Name), assign it a page (NavigateToUrl, WebVersion) or delete it.
// Usage: SignageServer.exe [address, default http://127.0.0.1:5080/] [devices file, default devices.json]
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace SignageServer
{
    public class Device
    {
        public string DeviceCode { get; set; }
        public string UserCode { get; set; }
        public string Name { get; set; }
        public string NavigateToUrl { get; set; }
        public string WebVersion { get; set; }
        public bool NotRegistered { get; set; }
    }

    public static class Program
    {
        private const string UserCodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private static readonly Random random = new Random();

        public static void Main(string[] args)
        {
            var address = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            var devicesFile = args.Length > 1 ? args[1] : "devices.json";
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            Console.WriteLine("Signage server stand-in on " + address + " with devices in " + Path.GetFullPath(devicesFile));
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context, devicesFile);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, string devicesFile)
        {
            var devices = File.Exists(devicesFile) ? JsonConvert.DeserializeObject<List<Device>>(File.ReadAllText(devicesFile)) : null;
            devices = devices ?? new List<Device>();
            var path = context.Request.Url.AbsolutePath.TrimEnd('/').Split('/');
            var method = context.Request.HttpMethod;
            Console.WriteLine(method + " " + context.Request.Url.AbsolutePath);

            if (method == "POST" && path.Last().Equals("devicesignup", StringComparison.OrdinalIgnoreCase))
            {
                var device = new Device { DeviceCode = Guid.NewGuid().ToString("N"), UserCode = NewUserCode(devices), NotRegistered = true };
                devices.Add(device);
                File.WriteAllText(devicesFile, JsonConvert.SerializeObject(devices, Formatting.Indented));
                WriteJson(context.Response, new { device.DeviceCode, device.UserCode });
            }
            else if (method == "GET" && path.Length > 1 && path.Last().Equals("DeviceConfig", StringComparison.OrdinalIgnoreCase))
            {
                var device = devices.FirstOrDefault(d => d.DeviceCode == path[path.Length - 2]);
                if (device == null)
                {
                    context.Response.StatusCode = 204;
                    return;
                }
                WriteJson(context.Response, new { device.Name, device.NavigateToUrl, device.WebVersion, device.NotRegistered });
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }

        private static string NewUserCode(List<Device> devices)
        {
            string code;
            do
            {
                code = new string(Enumerable.Range(0, 6).Select(i => UserCodeLetters[random.Next(UserCodeLetters.Length)]).ToArray());
            }
            while (devices.Any(d => d.UserCode == code));
            return code;
        }

        private static void WriteJson(HttpListenerResponse response, object value)
        {
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
            response.ContentType = "application/json";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
