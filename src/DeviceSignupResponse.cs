namespace QuadeRo
{
    /// <summary>
    /// The JSON answer of the server's device signup call.
    /// </summary>
    public class DeviceSignupResponse
    {
        public string UserCode { get; set; }
        public string DeviceCode { get; set; }
    }
}
