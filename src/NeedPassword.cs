/*
 * Sends the typed e-mail to the server's password-request endpoint off the main thread and shows
 * the server's answer. The background task fills two captured locals, the response and an error
 * message, which its continuation reads after the task has ended.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Widget;
using RestSharp;
using SeiMobile.Core;

namespace SeiMobile.Droid
{
	/// <summary>
	/// Asks the server to mail the filer's password to the e-mail given, and shows its answer.
	/// </summary>
	[Activity(Label = "MiteVo Form 700 - Need Password", MainLauncher = false)]
	public class NeedPassword : BaseActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.NeedPassword);

			var btnNeedPasswordSubmit = FindViewById<Button>(Resource.Id.btnNeedPasswordSubmit);
			btnNeedPasswordSubmit.Click += btnNeedPasswordSubmit_Click;
		}

		private void btnNeedPasswordSubmit_Click(object sender, EventArgs e)
		{
			var etNeedPasswordEmail = FindViewById<EditText>(Resource.Id.etNeedPasswordEmail);
			if (string.IsNullOrEmpty(etNeedPasswordEmail.Text))
			{
				OnFailure(etNeedPasswordEmail, "E-Mail Required");
				return;
			}

			IRestResponse<SEI_RemoteInitializationModel> model = null;
			var msg = string.Empty;
			var progress = ProgressDialog.Show(this, "Loading...", "Requesting Password", true);
			// The continuation's scheduler is taken on the click's thread, so the continuation
			// runs there and may update views.
			Task.Factory.StartNew(() =>
			{
				try
				{
					var request = new RestRequest("SEI/Documents/SEI_NeedPassword", Method.POST);
					request.AddParameter("UserName", etNeedPasswordEmail.Text.Trim());
					model = SeiRestClient.Instance.RestClient.Execute<SEI_RemoteInitializationModel>(request);
				}
				catch (Exception ex)
				{
					// A thrown request leaves model null, so the continuation shows this text
					// instead.
					msg = ex.Message;
				}
				finally
				{
					// This sits in finally so the dialog closes whether or not the request threw.
					progress.Dismiss();
				}
			}).ContinueWith((task) =>
			{
				var tvMessage = FindViewById<TextView>(Resource.Id.tvMessage);
				// An answer without a readable body falls to the else branch, just like a thrown
				// request.
				if (model != null && model.Data != null)
				{
					tvMessage.Text = model.Data.Message;
					if (!model.Data.IsValid)
						OnFailure(etNeedPasswordEmail, model.Data.Message);
				}
				else
				{
					tvMessage.Text = string.IsNullOrEmpty(msg) ? "No valid response was received from the server" : msg;
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}
	}
}
