/*
 * Shows a read-only summary of the filer and cover page data before e-filing. On open, a worker
 * thread first fetches the document data and then asks the server to create a draft. A UI-thread
 * continuation then fills the text views and caps the width of the longer ones by screen size. The
 * download button saves the draft PDF to the device's Download folder and offers a chooser of PDF
 * viewers, and the other button opens Efile.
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
using System.Net;
using System.IO;
using System.Threading.Tasks;
using Android.Net;
using Android.Util;

namespace SeiMobile.Droid
{
    [Activity(Label = "MiteVo Form 700 - Summary", MainLauncher = false)]
    public class EfileSummary : MenuActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            SetContentView(Resource.Layout.EfileSummary);
            base.OnCreate(bundle);

            var btnDownloadPdf = FindViewById<Button>(Resource.Id.btnDownloadPdf);
            btnDownloadPdf.Click += btnDownloadPdf_Click;

            var btnGoToEfile = FindViewById<Button>(Resource.Id.btnGoToEfile);
            btnGoToEfile.Click += btnGoToEfile_Click;

            SEI_DataEntryModel data = null;
            string msg = string.Empty;
            var progress = ProgressDialog.Show(this, "Loading...", "Loading Data from Server", true);
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // If the fetch throws, the draft is not requested. CreateDraftDocument catches
                    // its own errors and its returned model is not used, so only the fetch can set
                    // msg.
                    data = GetDataFromServer();
                    CreateDraftDocument();
                }
                catch (Exception)
                {
                    msg = "Unknown error occurred. Please try again.";
                }
                finally
                {
                    progress.Dismiss();
                }
            }).ContinueWith((task) =>
            {
                // The error is reported with no view. HandleData still runs and skips null data.
                if (!string.IsNullOrEmpty(msg))
                    OnFailure(null, msg);
                HandleData(data);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Divides by the screen density and truncates: 1080 pixels at density 2.625 gives 411.43,
        /// so 411 dp.
        /// </summary>
        private int ConvertPixelsToDp(float pixelValue)
        {
            return (int)(pixelValue / Resources.DisplayMetrics.Density);
        }

        /// <summary>
        /// Maps the screen width in dp to a maximum text width. Up to 400 dp gives 400, each
        /// further band of 100 dp adds 200, and anything above 1500 dp gives 2800. For example, 411
        /// dp falls in the 401 to 500 band and returns 600. The result is passed to SetMaxWidth,
        /// which takes pixels.
        /// </summary>
        private int GetWidthForTextValue()
        {
            var metrics = Resources.DisplayMetrics;
            var widthDp = ConvertPixelsToDp(metrics.WidthPixels);
            if (widthDp <= 400)
            {
                return 400;
            }
            else if (widthDp > 400 && widthDp <= 500)
            {
                return 600;
            }
            else if (widthDp > 500 && widthDp <= 600)
            {
                return 800;
            }
            else if (widthDp > 600 && widthDp <= 700)
            {
                return 1000;
            }
            else if (widthDp > 700 && widthDp <= 800)
            {
                return 1200;
            }
            else if (widthDp > 800 && widthDp <= 900)
            {
                return 1400;
            }
            else if (widthDp > 900 && widthDp <= 1000)
            {
                return 1600;
            }
            else if (widthDp > 1000 && widthDp <= 1100)
            {
                return 1800;
            }
            else if (widthDp > 1100 && widthDp <= 1200)
            {
                return 2000;
            }
            else if (widthDp > 1200 && widthDp <= 1300)
            {
                return 2200;
            }
            else if (widthDp > 1300 && widthDp <= 1400)
            {
                return 2400;
            }
            else if (widthDp > 1400 && widthDp <= 1500)
            {
                return 2600;
            }
            else
            {
                return 2800;
            }

        }

        /// <summary>
        /// Posts a draft-creation request and returns the deserialized reply. It returns null when
        /// the reply has no Data or when anything throws, since every exception is swallowed.
        /// Without local data the request is still sent, just with no parameters.
        /// </summary>
        protected SEI_DataEntryModel CreateDraftDocument()
        {
            SEI_DataEntryModel data = null;
            try
            {
                var client = SeiRestClient.Instance.RestClient;
                var request = new RestRequest("SEI/Documents/SEI_CreateDraft", Method.POST);
                using (var db = new Database(Database.DatabaseFilePath))
                {
                    var localData = db.GetLocalData();
                    if (localData != null)
                    {
                        request.AddParameter("UserName", localData.UserName);
                        request.AddParameter("Password", localData.Password);
                        request.AddParameter("DocumentId", localData.CurrentDocumentId);
                        // Here SystemTime is a short date string, while the other posts send the
                        // full DateTime value.
                        request.AddParameter("SystemTime", DateTime.Now.ToShortDateString());
                    }
                }

                var response = client.Execute<SEI_DataEntryModel>(request);
                if (response != null && response.Data != null)
                {
                    data = response.Data;
                }
            }
            catch
            {

            }

            return data;
        }

        /// <summary>
        /// Fills each summary view from the model. Only the name, city, jurisdiction, agency,
        /// department and position views get a width cap, and a null model leaves the layout's
        /// defaults.
        /// </summary>
        private void HandleData(SEI_DataEntryModel Data)
        {
            if (Data != null)
            {
                var etEfileSummaryFirstName = FindViewById<TextView>(Resource.Id.etEfileSummaryFirstName);
                etEfileSummaryFirstName.Text = Data.FirstName;
                etEfileSummaryFirstName.SetMaxWidth(GetWidthForTextValue());

                var etEfileSummaryMiddleName = FindViewById<TextView>(Resource.Id.etEfileSummaryMiddleName);
                etEfileSummaryMiddleName.Text = Data.MiddleName;
                etEfileSummaryMiddleName.SetMaxWidth(GetWidthForTextValue());

                var etEfileSummaryLastName = FindViewById<TextView>(Resource.Id.etEfileSummaryLastName);
                etEfileSummaryLastName.Text = Data.LastName;
                etEfileSummaryLastName.SetMaxWidth(GetWidthForTextValue());

                var etEfileSummaryDayPhone = FindViewById<TextView>(Resource.Id.etEfileSummaryDayPhone);
                etEfileSummaryDayPhone.Text = Data.DayPhone;

                var etEfileSummaryEmail = FindViewById<TextView>(Resource.Id.etEfileSummaryEmail);
                etEfileSummaryEmail.Text = Data.EMail;

                var etEfileSummaryStreet = FindViewById<TextView>(Resource.Id.etEfileSummaryStreet);
                etEfileSummaryStreet.Text = Data.AddressLine1;

                var etEfileSummaryCoAddressLint2 = FindViewById<TextView>(Resource.Id.etEfileSummaryCoAddressLint2);
                etEfileSummaryCoAddressLint2.Text = Data.AddressLine2;

                var etEfileSummaryCity = FindViewById<TextView>(Resource.Id.etEfileSummaryCity);
                etEfileSummaryCity.Text = Data.City;
                etEfileSummaryCity.SetMaxWidth(GetWidthForTextValue());

                var etEfileSummaryState = FindViewById<TextView>(Resource.Id.etEfileSummaryState);
                etEfileSummaryState.Text = Data.State;

                var etEfileSummaryZipcode = FindViewById<TextView>(Resource.Id.etEfileSummaryZipcode);
                etEfileSummaryZipcode.Text = Data.ZipCode;

                var etEfileSummaryJurisdiction = FindViewById<TextView>(Resource.Id.etEfileSummaryJurisdiction);
                etEfileSummaryJurisdiction.Text = Data.GetJurisdictionString();
                etEfileSummaryJurisdiction.SetMaxWidth(GetWidthForTextValue());

                var etEfileSummaryAgency = FindViewById<TextView>(Resource.Id.etEfileSummaryAgency);
                etEfileSummaryAgency.Text = Data.AgencyName;
                etEfileSummaryAgency.SetMaxWidth(GetWidthForTextValue());

                var etEfileSummaryDepartment = FindViewById<TextView>(Resource.Id.etEfileSummaryDepartment);
                etEfileSummaryDepartment.Text = Data.AgencyDivision;
                etEfileSummaryDepartment.SetMaxWidth(GetWidthForTextValue());

                var etEfileSummaryPosition = FindViewById<TextView>(Resource.Id.etEfileSummaryPosition);
                etEfileSummaryPosition.Text = Data.AgencyPosition;
                etEfileSummaryPosition.SetMaxWidth(GetWidthForTextValue());

                var etEfileSummaryAnnual = FindViewById<TextView>(Resource.Id.etEfileSummaryAnnual);
                etEfileSummaryAnnual.Text = Data.GetStatementTypeString();
            }
        }

        private void btnDownloadPdf_Click(object sender, EventArgs e)
        {
            var errorEditText = FindViewById<EditText>(Resource.Id.etEfileSignature);


            try
            {
                // Builds the target folder under external storage. Mkdir creates only this last
                // folder, not any missing parent.
                Java.IO.File fileSaveLocation = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory.Path + "/Download");

                if (!fileSaveLocation.Exists())
                    fileSaveLocation.Mkdir();


                // A new GUID name per download means each tap writes a new file instead of
                // replacing an earlier one.
                string fileName = Guid.NewGuid() + ".pdf";
                var filePath = Path.Combine(fileSaveLocation.Path, fileName);


                using (WebClient myWebClient = new WebClient())
                using (var db = new Database(Database.DatabaseFilePath))
                {
                    var localData = db.GetLocalData();
                    // With no local record nothing is downloaded and no message is shown.
                    if (localData != null)
                    {
                        // The stored user name and password travel as request headers, and the
                        // document id is the last URL segment.
                        myWebClient.Headers.Add("FilerUserName", localData.UserName);
                        myWebClient.Headers.Add("FilerPassword", localData.Password);
                        // DownloadFile blocks until the whole file is written, so the viewer
                        // intent starts only after the file exists.
                        myWebClient.DownloadFile(Constants.SERVER_URL + "SEI/Documents/SEI_ViewDraft/" + localData.CurrentDocumentId, filePath);

                        Intent objIntent = new Intent(Intent.ActionView);
                        objIntent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(filePath)), "application/pdf");

                        // Read permission lets the chosen viewer open the file URI. NewTask starts
                        // it in a new task, and NoHistory keeps it off the history stack once the
                        // user leaves it.
                        objIntent.SetFlags(ActivityFlags.GrantReadUriPermission);
                        objIntent.AddFlags(ActivityFlags.NewTask);
                        objIntent.AddFlags(ActivityFlags.NoHistory);


                        Intent intent = Intent.CreateChooser(objIntent, "Choose Pdf Viewer...");
                        this.StartActivity(intent);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, from folder creation through the download to the chooser, is shown
                // as the exception's own message against the view found by etEfileSignature.
                OnFailure(errorEditText, ex.Message);
            }
        }

        private void btnGoToEfile_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(Efile));
        }

    }
}
