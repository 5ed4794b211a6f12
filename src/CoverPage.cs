/*
 * Three activities form a chain of cover page entry screens that all follow one pattern. OnCreate
 * shows a layout, wires the submit button and loads the current document from the server on a
 * background task, then fills the fields on the UI thread. Submitting checks the fields locally,
 * reads the stored login and document id from the local database, and posts the values with
 * RestSharp to the SEI_CoverPageDataEntry endpoint. The reply decides what happens next: a valid
 * reply opens the next screen (name, then address, then jurisdiction, then
 * CoverPageStatementType); otherwise the server's message or a local one is passed to OnFailure.
 */
using System;
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gestures;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using RestSharp;
using SeiMobile.Core;
using System.Threading.Tasks;

namespace SeiMobile.Droid {
    /// <summary>
    /// First screen of the chain. It collects first, middle and last name, day phone and e-mail,
    /// and a valid save moves on to CoverPageAddress.
    /// </summary>
    [Activity (Label = "MiteVo Form 700 - Cover Page Name", MainLauncher=false)] 
    public class CoverPageMain : MenuActivity  {
        /// <summary>
        /// Sets the layout before calling base.OnCreate, then starts the load. The progress dialog
        /// stays up until the background task ends, and the continuation is posted back to the UI
        /// thread because it touches views.
        /// </summary>
        protected override void OnCreate (Bundle bundle)
        {
            SetContentView (Resource.Layout.CoverPageMain);
            base.OnCreate (bundle);

            // The handler is attached once, when the activity is created, so each tap starts one
            // validation and save.
            Button btnCoverPageName_Submit = FindViewById<Button> (Resource.Id.btnCoverPageName_Submit);
            btnCoverPageName_Submit.Click += btnCoverPageName_Submit_Click;

            // Both locals are captured by the two lambdas. The background task writes them, and
            // the continuation reads them only after that task has completed.
            SEI_DataEntryModel data = null;
            string msg = string.Empty;

            // The dialog is shown on the UI thread before the task starts and is closed in the
            // task's finally block.
            var progress = ProgressDialog.Show (this, "Loading...", "Loading Data from Server", true);

            // GetDataFromServer is inherited, and it runs on a pool thread here rather than on the
            // UI thread.
            Task.Factory.StartNew(() => {
                try {
                    data = GetDataFromServer();
                } catch {
                    msg = "Unknown error occurred. Please try again.";
                    return;
                }
                finally {
                    progress.Dismiss (); 
                }
            }).ContinueWith(task => {
                // Runs after both success and failure. On failure msg is reported against the
                // first name field, and HandleData then receives null and changes nothing; on
                // success msg is empty and only the fields are filled.
                if (!string.IsNullOrEmpty(msg))
                    OnFailure(FindViewById<EditText> (Resource.Id.etCoverPageName_FirstName), msg);
                HandleData(data);
            },TaskScheduler.FromCurrentSynchronizationContext());   
        }


        /// <summary>
        /// Copies the server's saved values into the five text fields so the user edits existing
        /// data. A null model, as after a failed load, leaves the form as it is.
        /// </summary>
        private void HandleData (SEI_DataEntryModel Data)
        {
            if (Data != null) {
                var etCoverPageName_FirstName = FindViewById<EditText> (Resource.Id.etCoverPageName_FirstName);
                var etCoverPageName_LastName = FindViewById<EditText> (Resource.Id.etCoverPageName_LastName);
                var etCoverPageName_MiddleName = FindViewById<EditText> (Resource.Id.etCoverPageName_MiddleName);
                var etCoverPageName_DayPhone = FindViewById<EditText> (Resource.Id.etCoverPageName_DayPhone);
                var etCoverPageName_EMail = FindViewById<EditText> (Resource.Id.etCoverPageName_EMail);

                etCoverPageName_FirstName.Text = Data.FirstName;
                etCoverPageName_LastName.Text = Data.LastName;
                etCoverPageName_MiddleName.Text = Data.MiddleName;
                etCoverPageName_DayPhone.Text = Data.DayPhone;
                etCoverPageName_EMail.Text = Data.EMail;
            }
        }

        /// <summary>
        /// Checks the required fields, then saves in the background. The checks are not chained, so
        /// one tap reports every empty required field; middle name and e-mail may be left empty.
        /// </summary>
        void btnCoverPageName_Submit_Click (object sender, EventArgs e)
        {
            var etCoverPageName_FirstName = FindViewById<EditText> (Resource.Id.etCoverPageName_FirstName);
            var etCoverPageName_LastName = FindViewById<EditText> (Resource.Id.etCoverPageName_LastName);
            var etCoverPageName_MiddleName = FindViewById<EditText> (Resource.Id.etCoverPageName_MiddleName);
            var etCoverPageName_DayPhone = FindViewById<EditText> (Resource.Id.etCoverPageName_DayPhone);
            var etCoverPageName_EMail = FindViewById<EditText> (Resource.Id.etCoverPageName_EMail);

            bool IsValid = true;

            // IsNullOrEmpty rejects only empty text, so a value made only of spaces passes here
            // and is later sent trimmed.
            if (string.IsNullOrEmpty(etCoverPageName_FirstName.Text)) {
                IsValid = false;
                OnFailure(etCoverPageName_FirstName, "First Name Required");
            }

            if (string.IsNullOrEmpty(etCoverPageName_LastName.Text)) {
                IsValid = false;
                OnFailure(etCoverPageName_LastName, "Last Name Required");
            }

            if (string.IsNullOrEmpty(etCoverPageName_DayPhone.Text)) {
                IsValid = false;
                OnFailure(etCoverPageName_DayPhone, "Phone Required");
            }

            // Nothing is sent unless all three required fields passed.
            if (IsValid) {
                // As in OnCreate, these locals carry the task's outcome to the continuation; if
                // both are still null and empty at the end, HandleResult falls back to its generic
                // message.
                IRestResponse<SEI_DataEntryModel> model = null;
                string msg = string.Empty;

                var progress = ProgressDialog.Show (this, "Loading...", "Saving Data to Server", true);

                Task.Factory.StartNew(() => {
                    try {
                        LocalData data = null;
                        
                        // The stored login and current document id come from the local database;
                        // the using block closes it before the network call starts.
                        using (var db = new Database(Database.DatabaseFilePath)) {
                            data = db.GetLocalData ();
                        }
                        
                        // Without a local record there are no credentials to send, so the request
                        // is skipped, model stays null and msg explains why.
                        if (data != null) {
							var client = SeiRestClient.Instance.RestClient;
                            
                            var request = new RestRequest("SEI/Documents/SEI_CoverPageDataEntry", Method.POST);
                            // The EditText references were looked up on the UI thread and their
                            // text is read here from the background task; each value is trimmed
                            // before sending.
                            request.AddParameter ("FirstName", etCoverPageName_FirstName.Text.Trim());
                            request.AddParameter ("MiddleName", etCoverPageName_MiddleName.Text.Trim());
                            request.AddParameter ("LastName", etCoverPageName_LastName.Text.Trim());
                            request.AddParameter ("DayPhone", etCoverPageName_DayPhone.Text.Trim());
                            request.AddParameter ("EMail", etCoverPageName_EMail.Text.Trim());
                            // Every save carries the stored UserName and Password together with
                            // DocumentId, which tells the server which document these fields
                            // belong to.
                            request.AddParameter ("UserName", data.UserName);
                            request.AddParameter ("Password", data.Password);
                            // SystemTime is the device's local clock at the moment the request is
                            // built.
                            request.AddParameter ("SystemTime", DateTime.Now);
                            request.AddParameter ("DocumentId", data.CurrentDocumentId);
                            
                            // Execute is RestSharp's synchronous call, so this thread waits until
                            // the reply has been received and its body read into
                            // SEI_DataEntryModel.
                            model = client.Execute<SEI_DataEntryModel> (request);
                        }
                        else {
                            msg = "No local data was found. Please close the app and try again.";
                        }
                    }
                    catch {
                        // Exceptions from the database or the request end up here; model may still
                        // be null, and HandleResult then shows this message.
                        msg = "Unknown error occurred. Please try again.";
                    }
                    finally {
                        progress.Dismiss ();
                    }
                }).ContinueWith(task => {
                    // Hands over whatever the task left, a response, a message or neither, to
                    // HandleResult on the UI thread.
                    HandleResult (model, msg);
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Picks the outcome in a fixed order. A reply whose body was read into a model wins:
        /// IsValid true opens CoverPageAddress, false passes the server's Message on. With no
        /// model, the local message is used, or the generic text when msg is empty, for example
        /// when the request returned but its body did not map to SEI_DataEntryModel.
        /// </summary>
        private void HandleResult (IRestResponse<SEI_DataEntryModel> model, string Message)
        {
            // Every outcome message is reported against the first name field, whichever field the
            // server objected to.
            var etCoverPageName_FirstName = FindViewById<EditText> (Resource.Id.etCoverPageName_FirstName);

            if (model != null && model.Data != null) {             
                if (model.Data.IsValid) {
                    StartActivity(typeof(CoverPageAddress));
                }
                else {
                    OnFailure(etCoverPageName_FirstName, model.Data.Message);
                }
            }
            else {
                if (!string.IsNullOrEmpty(Message)) {
                    OnFailure(etCoverPageName_FirstName, Message);        
                }
                else {
                    OnFailure(etCoverPageName_FirstName, "No valid response was received from the server");
                }
            }
        }
    }

    /// <summary>
    /// Second screen of the chain. It collects the postal address, and a valid save opens
    /// CoverPageJurisdiction.
    /// </summary>
    [Activity (Label = "MiteVo Form 700 - Cover Page Address", MainLauncher=false)] 
    public class CoverPageAddress : MenuActivity  {
        /// <summary>
        /// Uses the same load sequence as the name screen; load errors are reported against the
        /// first address line.
        /// </summary>
        protected override void OnCreate (Bundle bundle)
        {
            SetContentView (Resource.Layout.CoverPageAddress);
            base.OnCreate (bundle);

            Button btnCoverPageAddress_Submit = FindViewById<Button> (Resource.Id.btnCoverPageAddress_Submit);
            btnCoverPageAddress_Submit.Click += btnCoverPageAddress_Submit_Click;

            SEI_DataEntryModel data = null;
            string msg = string.Empty;

            var progress = ProgressDialog.Show (this, "Loading...", "Loading Data from Server", true);

            Task.Factory.StartNew(() => {
                try {
                    data = GetDataFromServer();
                } catch {
                    msg = "Unknown error occurred. Please try again.";
                    return;
                }
                finally {
                    progress.Dismiss (); 
                }
            }).ContinueWith(task => {
                if (!string.IsNullOrEmpty(msg))
                    OnFailure(FindViewById<EditText> (Resource.Id.etCoverPageAddress_Line1), msg);
                HandleData(data);
            },TaskScheduler.FromCurrentSynchronizationContext());   
        }

        /// <summary>
        /// Fills the five address fields from the loaded model; a null model leaves the form blank.
        /// </summary>
        private void HandleData (SEI_DataEntryModel Data)
        {
            if (Data != null) {
                var etCoverPageAddress_Line1 = FindViewById<EditText> (Resource.Id.etCoverPageAddress_Line1);
                var etCoverPageAddress_Line2 = FindViewById<EditText> (Resource.Id.etCoverPageAddress_Line2);
                var etCoverPageAddress_City = FindViewById<EditText> (Resource.Id.etCoverPageAddress_City);
                var etCoverPageAddress_State = FindViewById<EditText> (Resource.Id.etCoverPageAddress_State);
                var etCoverPageAddress_ZipCode = FindViewById<EditText> (Resource.Id.etCoverPageAddress_ZipCode);
                
                etCoverPageAddress_Line1.Text = Data.AddressLine1;
                etCoverPageAddress_Line2.Text = Data.AddressLine2;
                etCoverPageAddress_City.Text = Data.City;
                etCoverPageAddress_State.Text = Data.State;
                etCoverPageAddress_ZipCode.Text = Data.ZipCode;
            }
        }

        void btnCoverPageAddress_Submit_Click (object sender, EventArgs e)
        {
            var etCoverPageAddress_Line1 = FindViewById<EditText> (Resource.Id.etCoverPageAddress_Line1);
            var etCoverPageAddress_Line2 = FindViewById<EditText> (Resource.Id.etCoverPageAddress_Line2);
            var etCoverPageAddress_City = FindViewById<EditText> (Resource.Id.etCoverPageAddress_City);
            var etCoverPageAddress_State = FindViewById<EditText> (Resource.Id.etCoverPageAddress_State);
            var etCoverPageAddress_ZipCode = FindViewById<EditText> (Resource.Id.etCoverPageAddress_ZipCode);

            bool IsValid = true;

            if (string.IsNullOrEmpty (etCoverPageAddress_Line1.Text)) {
                IsValid = false;
                OnFailure (etCoverPageAddress_Line1, "Address Required");
            }
            
            if (string.IsNullOrEmpty (etCoverPageAddress_City.Text)) {
                IsValid = false;
                OnFailure (etCoverPageAddress_City, "City Required");
            }
            
            if (string.IsNullOrEmpty (etCoverPageAddress_State.Text)) {
                IsValid = false;
                OnFailure (etCoverPageAddress_State, "State Required");
            }
            
            if (string.IsNullOrEmpty (etCoverPageAddress_ZipCode.Text)) {
                IsValid = false;
                OnFailure (etCoverPageAddress_ZipCode, "Zip Code Required");
            }

            if (IsValid) {
                IRestResponse<SEI_DataEntryModel> model = null;
                string msg = string.Empty;

                // Same save flow as the name screen: dialog, local credentials, synchronous POST,
                // then HandleResult on the UI thread.
                var progress = ProgressDialog.Show (this, "Loading...", "Saving Data to Server", true);

                Task.Factory.StartNew(() => {
                    try {
                        LocalData data = null;
                        
                        using (var db = new Database(Database.DatabaseFilePath)) {
                            data = db.GetLocalData ();
                        }
                        
                        // A missing local record skips the request and leaves model null, so the
                        // user sees this message instead.
                        if (data != null) {
							var client = SeiRestClient.Instance.RestClient;

                            // Posts to the same endpoint as the name screen, with the address
                            // fields in place of the name fields. The values are sent as typed,
                            // without trimming.
                            var request = new RestRequest("SEI/Documents/SEI_CoverPageDataEntry", Method.POST);
                            request.AddParameter ("UserName", data.UserName);
                            request.AddParameter ("Password", data.Password);
                            request.AddParameter ("SystemTime", DateTime.Now);
                            request.AddParameter ("DocumentId", data.CurrentDocumentId);
                            request.AddParameter ("AddressLine1", etCoverPageAddress_Line1.Text);
                            request.AddParameter ("AddressLine2", etCoverPageAddress_Line2.Text);
                            request.AddParameter ("City", etCoverPageAddress_City.Text);
                            request.AddParameter ("State", etCoverPageAddress_State.Text);
                            request.AddParameter ("ZipCode", etCoverPageAddress_ZipCode.Text);

                            model = client.Execute<SEI_DataEntryModel> (request);
                        }
                        else {
                            msg = "No local data was found. Please close the app and try again.";
                        }
                    }
                    catch {
                        msg = "Unknown error occurred. Please try again.";
                    }
                    finally {
                        progress.Dismiss ();
                    }
                }).ContinueWith(task => {
                    HandleResult (model, msg);
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        private void HandleResult (IRestResponse<SEI_DataEntryModel> model, string Message)
        {
            var etCoverPageAddress_Line1 = FindViewById<EditText> (Resource.Id.etCoverPageAddress_Line1);

            if (model != null && model.Data != null) {             
                if (model.Data.IsValid) {
                    StartActivity(typeof(CoverPageJurisdiction));
                }
                else {
                    OnFailure(etCoverPageAddress_Line1, model.Data.Message);
                }
            }
            else {
                if (!string.IsNullOrEmpty(Message)) {
                    OnFailure(etCoverPageAddress_Line1, Message);        
                }
                else {
                    OnFailure(etCoverPageAddress_Line1, "No valid response was received from the server");
                }
            }
        }
    }

    /// <summary>
    /// Third screen of the chain. It records which jurisdictions apply, using six checkboxes and
    /// four description fields, and a valid save opens CoverPageStatementType.
    /// </summary>
    [Activity (Label = "MiteVo Form 700 - Cover Page Jurisdiction", MainLauncher=false)] 
    public class CoverPageJurisdiction : MenuActivity  {
        protected override void OnCreate (Bundle bundle)
        {
            SetContentView (Resource.Layout.CoverPageJurisdiction);
            base.OnCreate (bundle);

            Button btnCoverPageJurisdiction_Submit = FindViewById<Button> (Resource.Id.btnCoverPageJurisdiction_Submit);
            btnCoverPageJurisdiction_Submit.Click += btnCoverPageJurisdiction_Submit_Click;

            // Load results travel from the background task to the continuation through these
            // locals, as on the other two screens.
            SEI_DataEntryModel data = null;
            string msg = string.Empty;

            var progress = ProgressDialog.Show (this, "Loading...", "Loading Data from Server", true);

            Task.Factory.StartNew(() => {
                try {
                    data = GetDataFromServer();
                } catch {
                    msg = "Unknown error occurred. Please try again.";
                    return;
                }
                finally {
                    progress.Dismiss (); 
                }
            }).ContinueWith(task => {
                // Load errors are reported against the city description field, and HandleData then
                // gets null and does nothing.
                if (!string.IsNullOrEmpty(msg))
                    OnFailure(FindViewById<EditText> (Resource.Id.etCoverPageJurisdiction_City), msg);
                HandleData(data);
            },TaskScheduler.FromCurrentSynchronizationContext());     
        }

        /// <summary>
        /// Fills the four descriptions and then sets the checkboxes. Four boxes are derived from
        /// whether their description is non-empty; only IsState and IsJudgeOrCourt come from flags
        /// in the model. For example, a non-empty Description_County with an empty Description_City
        /// checks County and leaves City unchecked.
        /// </summary>
        private void HandleData (SEI_DataEntryModel Data)
        {
            if (Data != null) {
                var etCoverPageJurisdiction_City = FindViewById<EditText>(Resource.Id.etCoverPageJurisdiction_City);
                var etCoverPageJurisdiction_County = FindViewById<EditText>(Resource.Id.etCoverPageJurisdiction_County);
                var etCoverPageJurisdiction_MultiCounty = FindViewById<EditText>(Resource.Id.etCoverPageJurisdiction_MultiCounty);
                var etCoverPageJurisdiction_Other = FindViewById<EditText>(Resource.Id.etCoverPageJurisdiction_Other);
                
                etCoverPageJurisdiction_City.Text = Data.Description_City;
                etCoverPageJurisdiction_County.Text = Data.Description_County;
                etCoverPageJurisdiction_MultiCounty.Text = Data.Description_MultiCounty;
                etCoverPageJurisdiction_Other.Text = Data.Description_Other;
                
                var cbCoverPageJurisdictionIsState = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionIsState);
                var cbCoverPageJurisdictionCity = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionCity);
                var cbCoverPageJurisdictionCounty = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionCounty);
                var cbCoverPageJurisdictionMultiCounty = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionMultiCounty);
                var cbCoverPageJurisdictionJudge = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionJudge);
                var cbCoverPageJurisdictionOther = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionOther);
                
                cbCoverPageJurisdictionCounty.Checked = !string.IsNullOrEmpty(Data.Description_County);
                cbCoverPageJurisdictionCity.Checked = !string.IsNullOrEmpty(Data.Description_City);
                cbCoverPageJurisdictionMultiCounty.Checked = !string.IsNullOrEmpty(Data.Description_MultiCounty);
                cbCoverPageJurisdictionIsState.Checked = Data.IsState;
                cbCoverPageJurisdictionJudge.Checked = Data.IsJudgeOrCourt;
                cbCoverPageJurisdictionOther.Checked = !string.IsNullOrEmpty(Data.Description_Other);
            }
        }

        /// <summary>
        /// Jurisdiction rules: a checked box that has a description field needs text in it, and at
        /// least one of the six boxes must be checked. All checks run, so several messages can
        /// appear from one tap.
        /// </summary>
        void btnCoverPageJurisdiction_Submit_Click (object sender, EventArgs e)
        {
            var etCoverPageJurisdiction_City = FindViewById<EditText>(Resource.Id.etCoverPageJurisdiction_City);
            var etCoverPageJurisdiction_County = FindViewById<EditText>(Resource.Id.etCoverPageJurisdiction_County);
            var etCoverPageJurisdiction_MultiCounty = FindViewById<EditText>(Resource.Id.etCoverPageJurisdiction_MultiCounty);
            var etCoverPageJurisdiction_Other = FindViewById<EditText>(Resource.Id.etCoverPageJurisdiction_Other);
            
            var cbCoverPageJurisdictionIsState = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionIsState);
            var cbCoverPageJurisdictionCity = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionCity);
            var cbCoverPageJurisdictionCounty = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionCounty);
            var cbCoverPageJurisdictionMultiCounty = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionMultiCounty);
            var cbCoverPageJurisdictionJudge = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionJudge);
            var cbCoverPageJurisdictionOther = FindViewById<CheckBox>(Resource.Id.cbCoverPageJurisdictionOther);

            bool IsValid = true;

            // Only a checked box with an empty description fails. An unchecked box with text in
            // its field passes, and the State and Judge boxes have no field to check.
            if (cbCoverPageJurisdictionCity.Checked && string.IsNullOrEmpty(etCoverPageJurisdiction_City.Text)) {
                IsValid = false;
                OnFailure (etCoverPageJurisdiction_City, "City Required");
            }

            if (cbCoverPageJurisdictionCounty.Checked && string.IsNullOrEmpty(etCoverPageJurisdiction_County.Text)) {
                IsValid = false;
                OnFailure (cbCoverPageJurisdictionCounty, "County Required");
            }

            if (cbCoverPageJurisdictionMultiCounty.Checked && string.IsNullOrEmpty(etCoverPageJurisdiction_MultiCounty.Text)) {
                IsValid = false;
                OnFailure (etCoverPageJurisdiction_MultiCounty, "MultiCounty Required");
            }

            if (cbCoverPageJurisdictionOther.Checked && string.IsNullOrEmpty(etCoverPageJurisdiction_Other.Text)) {
                IsValid = false;
                OnFailure (etCoverPageJurisdiction_Other, "Other Required");
            }


            // A separate rule: if all six boxes are clear the save fails, even when some
            // descriptions hold text.
            if (!cbCoverPageJurisdictionCounty.Checked && !cbCoverPageJurisdictionCity.Checked && !cbCoverPageJurisdictionMultiCounty.Checked
                && !cbCoverPageJurisdictionIsState.Checked && !cbCoverPageJurisdictionJudge.Checked && !cbCoverPageJurisdictionOther.Checked) {

                IsValid = false;
                OnFailure (etCoverPageJurisdiction_City, "At least one jurisdiction must be checked!");
            }

            // The save follows the same background pattern as the other screens; only the
            // parameters differ.
            if (IsValid) {
                IRestResponse<SEI_DataEntryModel> model = null;
                string msg = string.Empty;

                var progress = ProgressDialog.Show (this, "Loading...", "Saving Data to Server", true);

                Task.Factory.StartNew(() => {
                    try {
                        LocalData data = null;
                        
                        using (var db = new Database(Database.DatabaseFilePath)) {
                            data = db.GetLocalData ();
                        }
                        
                        if (data != null) {
							var client = SeiRestClient.Instance.RestClient;
                            
                            var request = new RestRequest("SEI/Documents/SEI_CoverPageDataEntry", Method.POST);
                            request.AddParameter ("UserName", data.UserName);
                            request.AddParameter ("Password", data.Password);
                            request.AddParameter ("SystemTime", DateTime.Now);
                            request.AddParameter ("DocumentId", data.CurrentDocumentId);
                            // Flags are sent as the strings "True" and "False". IsState and
                            // IsJudgeOrCourt follow their checkboxes, but the four described flags
                            // follow the text, so an unchecked County box with text in its field
                            // still sends IsCounty "True".
                            request.AddParameter ("IsState", cbCoverPageJurisdictionIsState.Checked ? "True" : "False");
                            request.AddParameter ("IsMultiCounty", !string.IsNullOrEmpty(etCoverPageJurisdiction_MultiCounty.Text) ? "True" : "False");
                            request.AddParameter ("IsCity", !string.IsNullOrEmpty(etCoverPageJurisdiction_City.Text) ? "True" : "False");
                            request.AddParameter ("IsJudgeOrCourt", cbCoverPageJurisdictionJudge.Checked ? "True" : "False");
                            request.AddParameter ("IsCounty", !string.IsNullOrEmpty(etCoverPageJurisdiction_County.Text) ? "True" : "False");
                            request.AddParameter ("IsOther", !string.IsNullOrEmpty(etCoverPageJurisdiction_Other.Text) ? "True" : "False");
                            // Descriptions are sent as typed, including those whose box is
                            // unchecked.
                            request.AddParameter ("Description_MultiCounty", etCoverPageJurisdiction_MultiCounty.Text);
                            request.AddParameter ("Description_City", etCoverPageJurisdiction_City.Text);
                            request.AddParameter ("Description_County", etCoverPageJurisdiction_County.Text);
                            request.AddParameter ("Description_Other", etCoverPageJurisdiction_Other.Text);
                            
                            // Blocks this background thread until the reply arrives; the dialog
                            // stays up meanwhile.
                            model = client.Execute<SEI_DataEntryModel> (request);
                        }
                        else {
                            msg = "No local data was found. Please close the app and try again.";
                        }
                    }
                    catch {
                        msg = "Unknown error occurred. Please try again.";
                    }
                    finally {
                        progress.Dismiss ();
                    }
                }).ContinueWith(task => {
                    HandleResult (model, msg);
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Uses the same decision order as the other screens, with CoverPageStatementType as the
        /// next screen and messages reported against the city description field.
        /// </summary>
        private void HandleResult (IRestResponse<SEI_DataEntryModel> model, string Message)
        {
            var etCoverPageJurisdiction_City = FindViewById<EditText>(Resource.Id.etCoverPageJurisdiction_City);

            if (model != null && model.Data != null) {             
                if (model.Data.IsValid) {
                    StartActivity(typeof(CoverPageStatementType));
                }
                else {
                    OnFailure(etCoverPageJurisdiction_City, model.Data.Message);
                }
            }
            else {
                if (!string.IsNullOrEmpty(Message)) {
                    OnFailure(etCoverPageJurisdiction_City, Message);        
                }
                else {
                    OnFailure(etCoverPageJurisdiction_City, "No valid response was received from the server");
                }
            }

        }

    }
}
