using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace Torrino.Shared.Device
{
    /// <summary>
    /// What the machine's network interfaces tell, for the check-in.
    /// </summary>
    public static class NetworkDevice
    {
        /// <summary>
        /// One line per wireless interface: name, state, speed in Mbit/s and MAC address.
        /// </summary>
        public static WifiStats GetWifiStats()
        {
            var details = new StringBuilder();
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces()
                         .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211))
            {
                details.AppendLine(string.Format("{0} {1} {2} Mbit/s {3}", networkInterface.Name, networkInterface.OperationalStatus,
                    networkInterface.Speed / 1000000, FormatMacAddress(networkInterface.GetPhysicalAddress())));
            }
            return new WifiStats { Details = details.ToString().TrimEnd() };
        }

        /// <summary>
        /// One line per interface that is not the loopback: name, type, state and MAC address.
        /// </summary>
        public static string GetWifiNetworkMacAddressMessage()
        {
            var message = new StringBuilder();
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces()
                         .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
            {
                message.AppendLine(string.Format("{0} {1} {2} {3}", networkInterface.Name, networkInterface.NetworkInterfaceType,
                    networkInterface.OperationalStatus, FormatMacAddress(networkInterface.GetPhysicalAddress())));
            }
            return message.ToString().TrimEnd();
        }

        /// <summary>
        /// The MAC address of the first interface that is up and not the loopback, or an empty string.
        /// </summary>
        internal static string GetMacAddress()
        {
            var networkInterface = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return networkInterface == null ? string.Empty : FormatMacAddress(networkInterface.GetPhysicalAddress());
        }

        private static string FormatMacAddress(PhysicalAddress address)
        {
            return string.Join(":", address.GetAddressBytes().Select(b => b.ToString("X2")));
        }
    }
}
