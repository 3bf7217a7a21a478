/*
 * The three outcomes of loading the device's config from the server.
 */
namespace QuadeRo
{
    public enum LoadConfigResult
    {
        DeviceRegistered,
        DeviceNotRegistered,
        ConfigNotObtained
    }
}
