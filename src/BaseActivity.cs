using Android.App;
using Android.Widget;

namespace SeiMobile.Droid
{
	/// <summary>
	/// Base of every screen.
	/// </summary>
	public class BaseActivity : Activity
	{
		/// <summary>
		/// Tells the user the message in a Toast, and sets it as the view's error when there is a
		/// view; some callers pass a view that is not on their screen, so null.
		/// </summary>
		protected void OnFailure(TextView view, string message)
		{
			if (view != null)
				view.Error = message;
			Toast.MakeText(this, message, ToastLength.Long).Show();
		}
	}
}
