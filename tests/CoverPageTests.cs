/*
 * Walks the five cover-page screens in order. Each test logs in and passes the earlier screens
 * unchanged. It then checks that the screen shows the filer's server-side document and rejects
 * empty required fields with field errors. A valid submit writes the values back to that document
 * and opens the next screen. Where a screen must show a value other than the default, the test
 * seeds the document before logging in.
 */
using System;
using Android.Content;
using Android.Widget;
using SeiMobile.Droid;
using Xunit;

namespace SeiMobile.Tests
{
    public class CoverPageTests : AppTest
    {
        [Fact]
        public void name_loads_checks_saves_and_opens_address()
        {
            LogIn();
            Assert.Equal(("Jane", "Q", "Filer"), (Text("etCoverPageName_FirstName"), Text("etCoverPageName_MiddleName"), Text("etCoverPageName_LastName")));
            // Typing an empty value clears the field, so the submit fails and the server keeps its
            // seeded phone number.
            Do("type etCoverPageName_FirstName ", "type etCoverPageName_DayPhone ", "click btnCoverPageName_Submit");
            Assert.Equal(("First Name Required", "Phone Required"), (Error("etCoverPageName_FirstName"), Error("etCoverPageName_DayPhone")));
            Assert.Equal("916-555-0100", (string)Jane.Document["DayPhone"]);

            // Spaces are typed around the first name; the assertion below shows it saved without
            // them.
            Do("type etCoverPageName_FirstName  Janet ", "type etCoverPageName_DayPhone 530-555-0101", "click btnCoverPageName_Submit");
            Assert.Equal("CoverPageAddress", Screen);
            Assert.Equal(("Janet", "530-555-0101"), ((string)Jane.Document["FirstName"], (string)Jane.Document["DayPhone"]));
        }

        [Fact]
        public void address_loads_checks_saves_and_opens_jurisdiction()
        {
            LogInAndPass(1);
            Assert.Equal("Sacramento", Text("etCoverPageAddress_City"));
            Do("type etCoverPageAddress_ZipCode ", "click btnCoverPageAddress_Submit");
            Assert.Equal("Zip Code Required", Error("etCoverPageAddress_ZipCode"));

            Do("type etCoverPageAddress_City Davis", "type etCoverPageAddress_ZipCode 95616", "click btnCoverPageAddress_Submit");
            Assert.Equal("CoverPageJurisdiction", Screen);
            Assert.Equal(("Davis", "95616"), ((string)Jane.Document["City"], (string)Jane.Document["ZipCode"]));
        }

        [Fact]
        public void jurisdiction_sets_its_boxes_saves_and_opens_statement_type()
        {
            // Seeded before login so the jurisdiction screen loads with the state box checked; the
            // county box is checked by the default data.
            Jane.Document["IsState"] = true;
            LogInAndPass(2);
            Assert.True(View<CheckBox>("cbCoverPageJurisdictionCounty").Checked);
            Assert.True(View<CheckBox>("cbCoverPageJurisdictionIsState").Checked);
            Assert.False(View<CheckBox>("cbCoverPageJurisdictionCity").Checked);

            // Unchecks state, checks city and gives its text while county stays checked, so all
            // four server values change or hold as asserted.
            Do("click cbCoverPageJurisdictionIsState", "click cbCoverPageJurisdictionCity", "type etCoverPageJurisdiction_City Davis", "click btnCoverPageJurisdiction_Submit");
            Assert.Equal("CoverPageStatementType", Screen);
            Assert.Equal((false, true, "Davis", true), ((bool)Jane.Document["IsState"], (bool)Jane.Document["IsCity"],
                (string)Jane.Document["Description_City"], (bool)Jane.Document["IsCounty"]));
        }

        [Fact]
        public void jurisdiction_wants_a_text_for_a_checked_box_and_one_box_at_least()
        {
            LogInAndPass(2);
            // Checking city without its text gives a city error; the next step clears the county
            // text, and that error is set on the county check box, not on its text field.
            Do("click cbCoverPageJurisdictionCity", "click btnCoverPageJurisdiction_Submit");
            Assert.Equal("City Required", Error("etCoverPageJurisdiction_City"));
            Do("type etCoverPageJurisdiction_County ", "click btnCoverPageJurisdiction_Submit");
            Assert.Equal("County Required", Error("cbCoverPageJurisdictionCounty"));

            // Unchecking both leaves no box checked; that message goes on the city field, the
            // screen stays, and the server county text is untouched.
            Do("click cbCoverPageJurisdictionCity", "click cbCoverPageJurisdictionCounty", "click btnCoverPageJurisdiction_Submit");
            Assert.Equal("At least one jurisdiction must be checked!", Error("etCoverPageJurisdiction_City"));
            Assert.Equal("CoverPageJurisdiction", Screen);
            Assert.Equal("Yolo", (string)Jane.Document["Description_County"]);
        }

        [Fact]
        public void statement_type_names_last_year_and_sends_the_start_date_only_when_changed()
        {
            // The annual period is the last calendar year, taken from the clock, so the expected
            // texts follow the current date.
            var year = DateTime.Now.Year - 1;
            // Seeded as non-annual with an old start date; the screen still defaults to annual
            // from 1 January of last year, and an unchanged submit sends an empty start date.
            Jane.Document["IsAnnual"] = false;
            Jane.Document["Annual_StartDate"] = "1/1/2000";
            LogInAndPass(3);
            Assert.Equal($"Annual Period Covered is 1/1/{year} to 12/31/{year}", Text("rdbTypeAnnual"));
            Assert.Equal(new DateTime(year, 1, 1), View<DatePicker>("dpAnnualEffective").DateTime);
            Do("click btnCoverPageStatementType_Submit");
            Assert.Equal("CoverPageOffice", Screen);
            Assert.Equal((true, ""), ((bool)Jane.Document["IsAnnual"], (string)Jane.Document["Annual_StartDate"]));

            // After going back and picking 15 March, the start date is sent in the current
            // culture's short date form.
            Do("back", $"date dpAnnualEffective {year}-03-15", "click btnCoverPageStatementType_Submit");
            Assert.Equal(new DateTime(year, 3, 15).ToShortDateString(), (string)Jane.Document["Annual_StartDate"]);
        }

        /// <summary>
        /// Each listed screen is opened directly while the server is stopped, so its load fails;
        /// the screen stays open and shows a generic toast.
        /// </summary>
        [Theory]
        [InlineData(typeof(CoverPageMain))]
        [InlineData(typeof(CoverPageAddress))]
        [InlineData(typeof(CoverPageJurisdiction))]
        [InlineData(typeof(EfileSummary))]
        public void a_screen_whose_load_fails_tells_the_user(Type screen)
        {
            LogIn();
            // Starting and showing happen inside WithoutServer so that the load request runs while
            // the server is down.
            WithoutServer(() => { new Context().StartActivity(new Intent(new Context(), screen)); Do("show"); });
            Assert.Equal(screen.Name, Screen);
            Assert.Contains("Toast: Unknown error occurred. Please try again.", Output);
        }

        [Fact]
        public void office_loads_checks_saves_and_opens_the_summary()
        {
            // Four passes stop on the office screen, which loads the seeded department.
            LogInAndPass(4);
            Assert.Equal("Planning Commission", Text("etCoverPageOfficeDepartment"));
            Do("type etCoverPageOfficeAgency ", "click btnCoverPageOffice_Submit");
            Assert.Equal("Agency Required", Error("etCoverPageOfficeAgency"));

            Do("type etCoverPageOfficeAgency City of Davis", "type etCoverPageOfficePosition Council Member", "click btnCoverPageOffice_Submit");
            Assert.Equal("EfileSummary", Screen);
            Assert.Equal(("City of Davis", "Council Member"), ((string)Jane.Document["AgencyName"], (string)Jane.Document["AgencyPosition"]));
        }
    }
}
