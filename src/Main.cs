/*
 * Launcher activity for a login screen. It opens only when the device reports internet access, and
 * otherwise starts NoInternet. It makes sure a LocalData record exists, fills the form from it,
 * and checks the entered fields. It then posts the credentials to the initialization endpoint on a
 * background task. HandleResult runs back on the UI thread and either saves the credentials and
 * document id and opens CoverPageMain, or shows an error.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Net;
using SeiMobile.Core;
using System.Threading.Tasks;
using RestSharp;
using mitevo.utilities;

namespace SeiMobile.Droid
{
	[Activity(Label = "MiteVo Form 700", MainLauncher = true)]
	public class Main : BaseActivity
	{
		int count = 1;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// The layout is set only on this branch, so without a connection none of the form's
			// views exist.
			if (InternetCheck.HasInternet((ConnectivityManager)GetSystemService(ConnectivityService)))
			{
				// Creating and committing an empty record here lets HandleResult later update it.
				// HandleResult saves and navigates only when a record is found.
				using (var db = new Database(SeiMobile.Core.Database.DatabaseFilePath))
				{
					var localData = db.GetLocalData();
					if (localData == null)
					{
						localData = new LocalData();
						db.SaveLocalData(localData);
						db.Commit();
					}
				}
				SetContentView(Resource.Layout.CoverPageLogin);

				var btnCoverPageLogin = FindViewById<Button>(Resource.Id.btnCoverPageLogin);
				btnCoverPageLogin.Click += btnCoverPageLogin_Click;

				var btnNeedPassword = FindViewById<Button>(Resource.Id.btnNeedPassword);
				btnNeedPassword.Click += btnNeedPassword_Click;

				var etCoverPageEmail = FindViewById<EditText>(Resource.Id.etCoverPageEmail);
				var etCoverPagePassword = FindViewById<EditText>(Resource.Id.etCoverPagePassword);

				// Restores the credentials that HandleResult stored after an earlier successful
				// login.
				using (var db = new Database(SeiMobile.Core.Database.DatabaseFilePath))
				{
					var localData = db.GetLocalData();
					if (localData != null)
					{
						etCoverPageEmail.Text = localData.UserName;
						etCoverPagePassword.Text = localData.Password;
					}
				}

				var tvMessage = FindViewById<TextView>(Resource.Id.tvMessage);
				tvMessage.Text = "seiMobile.Droid 2.6 - 01/02/2015";
			}
			else
			{
				StartActivity(typeof(NoInternet));
			}
		}

		/// <summary>
		/// Shows the message in red, and does nothing when the message view is absent.
		/// </summary>
		private void PrintError(string Message)
		{
			var tvMessage = FindViewById<TextView>(Resource.Id.tvMessage);
			if (tvMessage != null)
			{
				tvMessage.Text = Message;
				tvMessage.SetTextColor(new Color(255, 0, 0));
			}
		}

		private void btnCoverPageLogin_Click(object sender, EventArgs e)
		{
			var etCoverPageEmail = FindViewById<EditText>(Resource.Id.etCoverPageEmail);
			var etCoverPagePassword = FindViewById<EditText>(Resource.Id.etCoverPagePassword);

			var tvMessage = FindViewById<TextView>(Resource.Id.tvMessage);

			try
			{
				if (tvMessage != null)
					tvMessage.Text = string.Empty;
				// The two fields are checked separately, so OnFailure is called for each bad
				// field. Each PrintError overwrites the last one, so only the final error text
				// stays visible.
				var isvalid = true;

				if (string.IsNullOrEmpty(etCoverPageEmail.Text))
				{
					isvalid = false;
					OnFailure(etCoverPageEmail, "E-Mail Required");
					PrintError("E-Mail Required");
				}
				else if (!StringUtils.IsValidEmail(etCoverPageEmail.Text))
				{
					isvalid = false;
					OnFailure(etCoverPageEmail, "Valid E-Mail Required");
					PrintError("Valid E-Mail Required");
				}

				if (string.IsNullOrEmpty(etCoverPagePassword.Text))
				{
					isvalid = false;
					OnFailure(etCoverPagePassword, "Password Required");
					PrintError("Password Required");
				}

				if (isvalid)
				{
					IRestResponse<SEI_RemoteInitializationModel> Model = null;
					var Message = string.Empty;
					// The dialog is dismissed in the task's finally block, so it closes whether
					// the request succeeds or throws.
					var progress = ProgressDialog.Show(this, "Loading...", "Attempting Login", true);
					// Model and Message are captured by the closure. They are written on the
					// background thread and read by the continuation only after the task has
					// finished.
					Task.Factory.StartNew(() =>
					{
						try
						{
							// Post
							var client = SeiRestClient.Instance.RestClient;
							var request = new RestRequest(Constants.SEI_INITIALIZATION, RestSharp.Method.POST);
							// Trimmed values are posted, but the continuation passes the field
							// text as typed to HandleResult, and that text is what gets stored.
							request.AddParameter("UserName", etCoverPageEmail.Text.Trim());
							request.AddParameter("Password", etCoverPagePassword.Text.Trim());
							Model = client.Execute<SEI_RemoteInitializationModel>(request);
						}
						catch (Exception ex)
						{
							// This text is shown only when the response has no data.
							Message = ex.Message;
						}
						finally
						{
							progress.Dismiss();
						}
					}
					).ContinueWith((task) => HandleResult(Model, etCoverPageEmail.Text, etCoverPagePassword.Text, Message),
						TaskScheduler.FromCurrentSynchronizationContext()); // CallOnMainThread because this callback isn't already on the UI thread
				}
			}
			catch (Exception ex)
			{
				// Catches only errors from the synchronous validation. Failures inside the task
				// are captured at the inner catch instead.
				OnFailure(etCoverPageEmail, ex.Message);
			}
		}

		private void HandleResult(IRestResponse<SEI_RemoteInitializationModel> Model, string UserName, string Password, string Message)
		{
			var etCoverPageEmail = FindViewById<EditText>(Resource.Id.etCoverPageEmail);
			// A valid response with one position or none goes ahead. For example, a PositionCount
			// of 0 or 1 saves and navigates, while 2 shows the multiple-positions message.
			if (Model != null && Model.Data != null)
			{
				if (Model.Data.IsValid)
				{
					if (Model.Data.PositionCount <= 1)
					{
						using (var db = new Database(SeiMobile.Core.Database.DatabaseFilePath))
						{
							var localData = db.GetLocalData();
							// If no local record exists, nothing is saved and no new activity
							// starts.
							if (localData != null)
							{
								localData.UserName = UserName;
								localData.Password = Password;
								localData.CurrentDocumentId = Model.Data.DocumentId.ToString();
								db.Update(localData);
								db.Commit();
								StartActivity(typeof(CoverPageMain));
							}
						}
					}
					else
					{
						var msg = "Your account is attached to multiple positions. Contact your agency if this is an error.";
						PrintError(msg);
						OnFailure(etCoverPageEmail, msg);
					}
				}
				else
				{
					PrintError(Model.Data.Message);
					OnFailure(etCoverPageEmail, Model.Data.Message);
				}
			}
			else
			{
				// Without response data, the captured exception message is shown, or the generic
				// text if there was none.
				if (!string.IsNullOrEmpty(Message))
				{
					PrintError(Message);
					OnFailure(etCoverPageEmail, Message);
				}
				else
				{
					PrintError("No valid response was received from the server");
					OnFailure(etCoverPageEmail, "No valid response was received from the server");
				}
			}
		}

		private void btnNeedPassword_Click(object sender, EventArgs e)
		{
			StartActivity(typeof(NeedPassword));
		}
	}
}
