namespace QuadeRo
{
    /// <summary>
    /// The JSON answer of the server's device config call.
    /// </summary>
    public class DeviceConfigResponse
    {
        public string Name { get; set; }
        public string NavigateToUrl { get; set; }
        public string WebVersion { get; set; }
        public bool NotRegistered { get; set; }
    }
}
