/*
 * Covers the summary, draft PDF, e-file and status screens. Most tests pass all five cover-page
 * screens, then check what the summary shows and what reaches the server. The Output list is where
 * the PDF download is seen being handed to a viewer. The status screen's text is checked for each
 * outcome.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Widget;
using SeiMobile.Droid;
using Stubs;
using UglyToad.PdfPig;
using Xunit;

namespace SeiMobile.Tests
{
    public class EfileTests : AppTest
    {
        [Fact]
        public void summary_shows_the_document_creates_the_draft_and_opens_efile()
        {
            LogInAndPass(5);
            Assert.Equal("EfileSummary", Screen);
            // Reaching the summary has already created a draft on the server.
            Assert.NotNull(Jane.DraftCreated);
            Assert.Equal(("Jane", "95814", "Commissioner"), (Text("etEfileSummaryFirstName"), Text("etEfileSummaryZipcode"), Text("etEfileSummaryPosition")));
            Assert.Equal("County of Yolo", Text("etEfileSummaryJurisdiction"));
            Assert.Equal($"Annual: 1/1/{DateTime.Now.Year - 1} to 12/31/{DateTime.Now.Year - 1}", Text("etEfileSummaryAnnual"));
            Do("click btnGoToEfile");
            Assert.Equal("Efile", Screen);
        }

        [Fact]
        public void draft_pdf_is_downloaded_and_handed_to_a_viewer()
        {
            LogInAndPass(5);
            Do("click btnDownloadPdf");
            // Single also fails the test if the download opened a viewer more than once.
            var opened = Output.Single(line => line.StartsWith("Opens: "));
            Assert.StartsWith("Opens: android.intent.action.CHOOSER Choose Pdf Viewer... android.intent.action.VIEW file://", opened);
            Assert.EndsWith(".pdf application/pdf", opened);
            var path = opened.Split(' ').Single(word => word.StartsWith("file://")).Substring("file://".Length);
            Assert.Equal(Path.Combine(Path.GetTempPath(), "sdcard", "Download"), Path.GetDirectoryName(path));
            // PdfPig reads the text of the first page to check that the draft carries the filer's
            // data.
            using (var pdf = PdfDocument.Open(path))
                Assert.Contains("FirstName: Jane", pdf.GetPage(1).Text);
            // AppTest resets only the database and server data, so the downloaded file is removed
            // here.
            File.Delete(path);
        }

        [Fact]
        public void a_refused_draft_pdf_download_shows_its_message()
        {
            LogInAndPass(5);
            // Changing the password on the server after login makes the download request be
            // refused; the toast carries the 401 status and nothing is opened.
            Jane.Password = "changed";
            Do("click btnDownloadPdf");
            Assert.Contains(Output, line => line.StartsWith("Toast: ") && line.Contains("401"));
            Assert.DoesNotContain(Output, line => line.StartsWith("Opens: "));
        }

        [Fact]
        public void efile_checks_signs_today_and_files_on_the_server()
        {
            LogInAndPass(5);
            Do("click btnGoToEfile");
            // The signing date defaults to today.
            Assert.Equal(DateTime.Today, View<DatePicker>("dpEfileDateSigned").DateTime);
            Do("type etEfileNotificationEmail jane@example.org", "click eFileSubmit");
            Assert.Equal("Signature Required", Error("etEfileSignature"));
            // Efiling stays null until a valid submit reaches the server.
            Assert.Null(Jane.Efiling);

            Do("type etEfileSignature Jane Q Filer", "click eFileSubmit");
            Assert.Equal("EfileStatus", Screen);
            Assert.Equal(("Jane Q Filer", DateTime.Today.ToShortDateString(), "jane@example.org"),
                ((string)Jane.Efiling["EfileSignature"], (string)Jane.Efiling["EfileSignatureDate"], (string)Jane.Efiling["EfileNotificationEmail"]));
        }

        /// <summary>
        /// IsValid travels as a string extra; both "False" and a missing extra give the failure
        /// text.
        /// </summary>
        [Theory]
        [InlineData("True", "Your E-Filing was submitted successfully. Please check your E-Mail, jane.filer@example.org, for the results of your E-Filing attempt.")]
        [InlineData("False", "Your E-Filing submission failed. Please try again.")]
        [InlineData(null, "Your E-Filing submission failed. Please try again.")]
        public void status_tells_the_outcome(string isValid, string message)
        {
            LogIn();
            var intent = new Intent(new Context(), typeof(EfileStatus));
            if (isValid != null)
                intent.PutExtra("IsValid", isValid);
            new Context().StartActivity(intent);
            Do("show");
            Assert.Equal(message, Text("tvMessage"));
        }
    }
}
