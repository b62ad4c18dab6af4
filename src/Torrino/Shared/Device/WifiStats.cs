/*
 * Wi-Fi statistics held as one settable Details string.
 */
namespace Torrino.Shared.Device
{
    public class WifiStats
    {
        public string Details { get; set; }
    }
}
