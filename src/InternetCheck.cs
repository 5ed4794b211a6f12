/*
 * Reports whether the given connectivity manager has an active network that is connected. A null
 * manager, no active network, a disconnected one, or any exception while checking all give false.
 */
using System;
using Android.Net;
using Java.Security;
using Android.Content;


namespace SeiMobile.Droid
{
    public static class InternetCheck
    {

        public static bool HasInternet(ConnectivityManager connectivityManager)
        {
            try
            {
                if (connectivityManager != null)
                {
                    var networkInfo = connectivityManager.ActiveNetworkInfo;

                    if (networkInfo != null && networkInfo.IsConnected)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
