/*
 * Final e-file step: the user gives a signature, a signing date and a notification address. Once
 * both text fields are non-empty, the data is posted with the stored credentials and document id
 * to the e-file endpoint on a worker thread. A valid reply opens EfileStatus, and errors are shown
 * against the signature field.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using RestSharp;
using SeiMobile.Core;
using System.Threading.Tasks;
using Android.Net;

namespace SeiMobile.Droid
{
	[Activity (Label = "MiteVo Form 700 - E-File", MainLauncher = false)]			
	public class Efile : MenuActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			SetContentView (Resource.Layout.Efile);
			base.OnCreate(bundle);

			var btnEfileSubmit = FindViewById<Button>(Resource.Id.eFileSubmit);
			btnEfileSubmit.Click += btnEfileSubmit_Click;

            var dpEfileDateSigned = FindViewById<DatePicker>(Resource.Id.dpEfileDateSigned);
            // The signing date defaults to today. It is later sent as a short date string in the
            // device culture.
            dpEfileDateSigned.DateTime = DateTime.Now;
		}

	    private void btnEfileSubmit_Click(object sender, EventArgs e)
	    {
            IRestResponse<SEI_DataEntryModel> model = null;
            string msg = string.Empty;

            var dpEfileDateSigned = FindViewById<DatePicker>(Resource.Id.dpEfileDateSigned);
            var etEfileSignature = FindViewById<EditText>(Resource.Id.etEfileSignature);
			var etEfileNotificationEmail = FindViewById<EditText>(Resource.Id.etEfileNotificationEmail);

			// Both checks run so each empty field reports its own error, and nothing is sent
			// unless both pass.
			var validated = true;
			if (string.IsNullOrEmpty(etEfileSignature.Text))
			{
				validated = false;
				OnFailure(etEfileSignature, "Signature Required");
			}
			if (string.IsNullOrEmpty(etEfileNotificationEmail.Text))
			{
				validated = false;
				OnFailure(etEfileNotificationEmail, "E-Mail Required");
			}
			if (validated)
			{
				var progress = ProgressDialog.Show(this, "E-Filing...", "E-Filing in progress", true);
				Task.Factory.StartNew(() =>
					{
						try
						{
							LocalData data = null;
							using (var db = new Database(Database.DatabaseFilePath))
							{
								data = db.GetLocalData();
							}
							if (data != null)
							{
								var client = SeiRestClient.Instance.RestClient;
								var request = new RestRequest("SEI/Documents/SEI_Efile", Method.POST);
								request.AddParameter("UserName", data.UserName);
		                        request.AddParameter("Password", data.Password);
                                request.AddParameter("SystemTime", DateTime.Now);
		                        request.AddParameter("DocumentId", data.CurrentDocumentId);
								request.AddParameter("EfileSignatureDate", dpEfileDateSigned.DateTime.ToShortDateString());
								request.AddParameter("EfileSignature", etEfileSignature.Text);
								request.AddParameter("EfileNotificationEmail", etEfileNotificationEmail.Text);
								model = client.Execute<SEI_DataEntryModel>(request);
							}
							else
							{
								// With no local record no request is sent, model stays null, and
								// HandleResult shows this message.
								msg = "No local data was found. Please close the app and try again.";
							}
						}
						catch (System.Exception)
						{
							// Any exception during the database read or the request ends up as
							// this generic message.
							msg = "Unknown error occurred. Please try again.";
						}
						finally
						{
							progress.Dismiss();
						}
					}).ContinueWith((task) =>
						{
							HandleResult(model, msg);
						}, TaskScheduler.FromCurrentSynchronizationContext());
			}
	    }

		/// <summary>
		/// Same three-way outcome as the other pages, but the valid case passes IsValid to
		/// EfileStatus as the extra "IsValid". Inside this branch its value is always "True", the
		/// bool's string form.
		/// </summary>
		private void HandleResult(IRestResponse<SEI_DataEntryModel> model, string Message)
		{
			var etEfileSignature = FindViewById<EditText>(Resource.Id.etEfileSignature);
			if (model != null && model.Data != null) {
				if (model.Data.IsValid)
				{
					var intent = new Intent(this, typeof(EfileStatus));
					intent.PutExtra("IsValid", model.Data.IsValid.ToString());
					StartActivity(intent);
				}
				else
				OnFailure(etEfileSignature, model.Data.Message);
			}
			else {
				if (!string.IsNullOrEmpty(Message))
					OnFailure (etEfileSignature, Message);
				else
					OnFailure(etEfileSignature, "No valid response was received from the server");
			}
		}
	}
}
