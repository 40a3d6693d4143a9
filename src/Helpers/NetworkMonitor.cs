using System.Net.NetworkInformation;

namespace DorviVel.Helpers
{
    public static class NetworkMonitor
    {
        //true when the device has a network connection other than loopback
        public static bool IsConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
