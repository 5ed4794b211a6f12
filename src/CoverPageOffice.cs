/*
 * Shows the office and agency part of the cover page: on open it fetches the current document's
 * data on a worker thread and fills the agency, department and position fields, and on submit it
 * checks that all three are non-empty and posts them with the stored credentials and document id.
 * Each background job writes its result and error message into locals captured by the lambda, and
 * a continuation scheduled on the UI synchronization context reads them after the job ends. A
 * valid server reply opens EfileSummary, and any other outcome is reported through OnFailure.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SeiMobile.Core;
using RestSharp;
using System.Threading.Tasks;

namespace SeiMobile.Droid
{
	[Activity(Label = "MiteVo Form 700 - Cover Page Office and Agency", MainLauncher = false)]
	public class CoverPageOffice : MenuActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			// The layout has to be set before any FindViewById call, which finds nothing without
			// it and would leave the button lookup below null.
			SetContentView(Resource.Layout.CoverPageOffice);
			base.OnCreate(bundle);
				
			var btnCoverPageOffice = FindViewById<Button>(Resource.Id.btnCoverPageOffice_Submit);
			btnCoverPageOffice.Click += btnCoverPageOffice_Submit_Click;

            SEI_DataEntryModel data = null;
            string msg = string.Empty;
            // The indeterminate dialog stays up until the worker's finally block dismisses it,
            // whether the fetch succeeds or throws.
            var progress = ProgressDialog.Show(this, "Loading...", "Loading Data from Server", true);
            Task.Factory.StartNew(() =>
            {
                try
                {
                    data = GetDataFromServer();
                }
                catch
                {
                    // Any exception becomes one generic message and data stays null, so HandleData
                    // later leaves the fields unchanged.
                    msg = "Unknown error occurred. Please try again.";
                }
                finally
                {
                    progress.Dismiss();
                }
            }).ContinueWith((task) =>
                             {
                                 // Runs on the UI thread because the scheduler is captured here in
                                 // OnCreate. An error is shown against the agency field, but
                                 // HandleData is still called and does nothing for null data.
                                 if (!string.IsNullOrEmpty(msg))
                                     OnFailure(FindViewById<EditText>(Resource.Id.etCoverPageOfficeAgency), msg);
                                 HandleData(data);
                             }, TaskScheduler.FromCurrentSynchronizationContext());
		}

        /// <summary>
        /// Copies the three agency values into their edit fields. A null model leaves whatever the
        /// fields already hold.
        /// </summary>
        private void HandleData(SEI_DataEntryModel Data)
		{
            if (Data != null)
            {
				var etCoverPageOfficeAgency = FindViewById<EditText>(Resource.Id.etCoverPageOfficeAgency);
				var etCoverPageOfficeDepartment = FindViewById<EditText>(Resource.Id.etCoverPageOfficeDepartment);
				var etCoverPageOfficePosition = FindViewById<EditText>(Resource.Id.etCoverPageOfficePosition);
				
                etCoverPageOfficeAgency.Text = Data.AgencyName;
				etCoverPageOfficeDepartment.Text = Data.AgencyDivision;
                etCoverPageOfficePosition.Text = Data.AgencyPosition;	
            }
        }

		private void btnCoverPageOffice_Submit_Click(object sender, EventArgs e)
		{
            IRestResponse<SEI_DataEntryModel> model = null;
            string msg = string.Empty;

            var etCoverPageOfficeAgency = FindViewById<EditText>(Resource.Id.etCoverPageOfficeAgency);
            var etCoverPageOfficeDepartment = FindViewById<EditText>(Resource.Id.etCoverPageOfficeDepartment);
            var etCoverPageOfficePosition = FindViewById<EditText>(Resource.Id.etCoverPageOfficePosition);

            // Every check runs instead of stopping at the first, so each empty field gets its own
            // error, and the request is sent only when none failed.
            var validated = true;
			if (string.IsNullOrEmpty(etCoverPageOfficeAgency.Text))
			{
				validated = false;
				OnFailure(etCoverPageOfficeAgency, "Agency Required");
			}
			if (string.IsNullOrEmpty(etCoverPageOfficeDepartment.Text))
			{
				validated = false;
				OnFailure(etCoverPageOfficeDepartment, "Department Required");
			}
			if (string.IsNullOrEmpty(etCoverPageOfficePosition.Text))
			{
				validated = false;
				OnFailure(etCoverPageOfficePosition, "Position Required");
			}
			if (validated)
			{
				var progress = ProgressDialog.Show(this, "Loading...", "Saving Data to Server", true);
				Task.Factory.StartNew(() =>
					                      {
						                      try
						                      {
							                      LocalData data = null;
							                      // The local record supplies the user name, password
							                      // and document id, and the database is disposed
							                      // before the network call starts.
							                      using (var db = new Database(Database.DatabaseFilePath))
							                      {
								                      data = db.GetLocalData();
							                      }
							                      if (data != null)
							                      {
				                                      var client = SeiRestClient.Instance.RestClient;
				                                      var request = new RestRequest("SEI/Documents/SEI_CoverPageDataEntry", Method.POST);
							                          request.AddParameter("UserName", data.UserName);
				                                      request.AddParameter("Password", data.Password);
				                                      request.AddParameter("SystemTime", DateTime.Now);
				                                      request.AddParameter("DocumentId", data.CurrentDocumentId);
							                          request.AddParameter("AgencyName", etCoverPageOfficeAgency.Text);
							    	                  request.AddParameter("AgencyDivision", etCoverPageOfficeDepartment.Text);
							    	                  request.AddParameter("AgencyPosition", etCoverPageOfficePosition.Text);
                                                      // Execute runs synchronously on the worker thread.
                                                      // HandleResult treats a response without
                                                      // deserialized Data as no valid response.
                                                      model = client.Execute<SEI_DataEntryModel>(request);
							                      }
							                      else
							                      {
								                      // Without local data no request is sent and model
								                      // stays null, so this message is what HandleResult
								                      // shows.
								                      msg = "No local data was found. Please close the app and try again.";
							                      }
						                      }
						                      catch
						                      {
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
		/// A deserialized reply with IsValid moves on to EfileSummary, and one without IsValid
		/// shows the server's own message. With no usable reply the caught message is shown, or a
		/// generic text when it is empty. All errors go against the view found by efileTosTitle.
		/// </summary>
		private void HandleResult(IRestResponse<SEI_DataEntryModel> model, string Message)
		{
			var efileTosTitle = FindViewById<EditText>(Resource.Id.efileTosTitle);
            if (model != null && model.Data != null) {
                if (model.Data.IsValid)
				{	
					StartActivity(typeof(EfileSummary));
				}
				else
				OnFailure(efileTosTitle, model.Data.Message);
			}
			else {
				if (!string.IsNullOrEmpty(Message))
					OnFailure (efileTosTitle, Message);
				else
					OnFailure(efileTosTitle, "No valid response was received from the server");
			}
		}

	}
}
