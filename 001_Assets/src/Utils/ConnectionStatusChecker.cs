/*
 * Returns true when the platform reports any network reachability, carrier or local area network.
 */
using UnityEngine;

namespace Utils
{
    public static class ConnectionStatusChecker
    {
        public static bool CheckInternetAvailability()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
