/*
 * Shows the outcome of an e-filing attempt. It reads an "IsValid" string extra from the starting
 * intent and picks one of four messages, depending on that result and on whether a local record
 * exists.
 */
using System.Diagnostics;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SeiMobile.Core;

namespace SeiMobile.Droid {
    [Activity (Label = "MiteVo Form 700 - E-Filing Status", MainLauncher = false)] 
    public class EfileStatus : BaseActivity {
        protected override void OnCreate (Bundle bundle)
        {
            SetContentView (Resource.Layout.Form700EFilingStatus);
            base.OnCreate (bundle);
            
            // A missing extra becomes "0", which bool.TryParse rejects, so IsValid stays false.
            // Text such as "True" or "true" marks success.
            var IsValidStr = Intent.GetStringExtra("IsValid") ?? "0";
            bool IsValid = false;
            
            bool.TryParse (IsValidStr, out IsValid);
            
            TextView tvMessage = FindViewById<TextView>(Resource.Id.tvMessage);
            LocalData LocalData = null;
            
            // The local record is read on the UI thread; only its UserName is used, inside the
            // success message.
            using (var db = new Database(Database.DatabaseFilePath)) {
                LocalData = db.GetLocalData ();
            }
            
            if (LocalData != null) {
                if (IsValid) {
                    tvMessage.Text = string.Format("Your E-Filing was submitted successfully. Please check your E-Mail, {0}, for the results of your E-Filing attempt.", LocalData.UserName);
                }
                else {
                    tvMessage.Text = string.Format("Your E-Filing submission failed. Please try again.", LocalData.UserName);
                }
            }
            else {
                if (IsValid) {
                    tvMessage.Text = "Your E-Filing was submitted successfully. Please check your E-Mail for the results of your E-Filing attempt.";
                }
                else {
                    tvMessage.Text = "Your E-Filing submission failed. Please try again.";
                }
            }
        }
    }
}
