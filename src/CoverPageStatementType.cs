/*
 * Collects the statement type for the cover page. It defaults the choice to an annual statement
 * for the previous calendar year, labels both radio options with that year, and on submit posts
 * the start date with the stored credentials and document id on a worker thread. A valid reply
 * opens CoverPageOffice; otherwise the error is set on the Annual radio button.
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
	[Activity(Label = "MiteVo Form 700 - Cover Page Statement Type", MainLauncher = false)]
	public class CoverPageStatementType : MenuActivity
	{
		/// <summary>
		/// January 1 of the year before the current one, fixed when the activity instance is
		/// created: with current year Y it is 1/1/(Y-1). Both labels and the picker's default use
		/// it.
		/// </summary>
		DateTime START_OF_YEAR = new DateTime(DateTime.Now.Year - 1, 1, 1);
		
		protected override void OnCreate(Bundle bundle)
		{
			SetContentView(Resource.Layout.CoverPageStatementType);
			base.OnCreate(bundle);
				
			var btnCoverPageStatementType = FindViewById<Button>(Resource.Id.btnCoverPageStatementType_Submit);
			btnCoverPageStatementType.Click += btnCoverPageStatementType_Submit_Click;

            var rdbTypeAnnual = FindViewById<RadioButton>(Resource.Id.rdbTypeAnnual);
			rdbTypeAnnual.Checked = true;


            // The same year fills both {0} slots, so the label shows the full previous calendar
            // year.
            rdbTypeAnnual.Text = string.Format("Annual Period Covered is 1/1/{0} to 12/31/{0}", START_OF_YEAR.Year);

            var rdbTypeAnnualOther = FindViewById<RadioButton>(Resource.Id.rdbTypeAnnualOther);
			rdbTypeAnnualOther.Checked = false;
            rdbTypeAnnualOther.Text = string.Format("Annual Period is from the start date below to 12/31/{0}", START_OF_YEAR.Year);

			var dpAnnualEffective = FindViewById<DatePicker>(Resource.Id.dpAnnualEffective);
			// The picker starts at START_OF_YEAR so that an unchanged picker can be recognised on
			// submit.
			dpAnnualEffective.DateTime = START_OF_YEAR;	
		}
		
		private void btnCoverPageStatementType_Submit_Click(object sender, EventArgs e)
		{
            var rdbTypeAnnual = FindViewById<RadioButton>(Resource.Id.rdbTypeAnnual);
            var dp = FindViewById<DatePicker>(Resource.Id.dpAnnualEffective);

            IRestResponse<SEI_DataEntryModel> model = null;
            string msg = string.Empty;
			var progress = ProgressDialog.Show(this, "Loading...", "Saving Data to Server", true);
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
				                              var request = new RestRequest("SEI/Documents/SEI_CoverPageDataEntry", Method.POST);
							                  request.AddParameter("UserName", data.UserName);
			                                  request.AddParameter("Password", data.Password);
			                                  request.AddParameter("SystemTime", DateTime.Now);
			                                  request.AddParameter("DocumentId", data.CurrentDocumentId);
							                  request.AddParameter("IsAnnual", true);
							                  // A picker still equal to START_OF_YEAR sends an
							                  // empty string. Any other chosen date is sent as a
							                  // short date string in the device culture.
							                  request.AddParameter("Annual_StartDate", (dp.DateTime == START_OF_YEAR ? string.Empty : dp.DateTime.ToShortDateString()));
                                              model = client.Execute<SEI_DataEntryModel>(request);
						                  }
						                  else
						                  {
							                  // Without a local record no request is sent, and
							                  // HandleResult shows this message.
							                  msg = "No local data was found. Please close the app and try again.";
						                  }
					                  }
					                  catch
					                  {
						                  // Any exception leaves model null, so HandleResult shows
						                  // this message.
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

		/// <summary>
		/// Shows the outcome on the Annual radio button. IsValid opens CoverPageOffice, a reply
		/// without IsValid shows the server's message, and no usable reply shows the caught message
		/// or, if that is empty, a generic one.
		/// </summary>
		private void HandleResult(IRestResponse<SEI_DataEntryModel> model, string Message)
		{
            var rdbTypeAnnual = FindViewById<RadioButton>(Resource.Id.rdbTypeAnnual);
            if (model != null && model.Data != null) {
                if (model.Data.IsValid)
				{	
					StartActivity(typeof(CoverPageOffice));
				}
				else
                    rdbTypeAnnual.SetError(model.Data.Message, null);
			}
			else {
				if (!string.IsNullOrEmpty(Message))
					rdbTypeAnnual.SetError(Message, null);
				else
                    rdbTypeAnnual.SetError("No valid response was received from the server", null);
			}
		}

	}
}
