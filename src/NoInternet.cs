/*
 * Android screen that shows the noinetview layout, with any other behavior inherited from
 * BaseActivity.
 */
using System.Linq;
using System.Net.NetworkInformation;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

namespace SeiMobile.Droid
{
    /// <summary>
    /// With MainLauncher false the app launcher does not open this activity.
    /// </summary>
    [Activity(Label = "MiteVo Form 700", MainLauncher = false)]
    public class NoInternet : BaseActivity
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            // Android requires the base OnCreate call, so it runs before the layout is set.
            base.OnCreate(bundle);

            // Set our view from the "noinetview" layout resource
            SetContentView(Resource.Layout.noinetview);
        }

        int count = 1;

    }
}
