/*
 * Unit tests of rules that need neither device nor server: e-mail validation, the jurisdiction
 * line built from the model's flags, and the statement-type line for the annual period.
 */
using System;
using mitevo.utilities;
using SeiMobile.Core;
using Xunit;

namespace SeiMobile.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// The rejected cases are no at sign, a domain without a dot, a space, two at signs and an
        /// empty name.
        /// </summary>
        [Theory]
        [InlineData("jane.filer@example.org", true)]
        [InlineData("not-an-email", false)]
        [InlineData("jane@example", false)]
        [InlineData("jane filer@example.org", false)]
        [InlineData("jane@filer@example.org", false)]
        [InlineData("@example.org", false)]
        public void IsValidEmail_wants_a_name_one_at_and_a_dotted_domain(string email, bool valid)
        {
            Assert.Equal(valid, StringUtils.IsValidEmail(email));
        }

        [Fact]
        public void GetJurisdictionString_names_each_flagged_jurisdiction_in_form_order()
        {
            // All six flags are set, so the expected line shows the fixed order and each part's
            // prefix or suffix.
            var all = new SEI_DataEntryModel
            {
                IsState = true, IsJudgeOrCourt = true, IsMultiCounty = true, IsCounty = true, IsCity = true, IsOther = true,
                Description_MultiCounty = "Yolo and Solano", Description_County = "Yolo", Description_City = "Davis", Description_Other = "Port District",
            };
            Assert.Equal("State, Judge or Court Commissioner (Statewide Jurisdiction), Multi-County: Yolo and Solano, County of Yolo, City of Davis, Other: Port District",
                all.GetJurisdictionString());
            // A description alone adds nothing: each part needs its flag, so a model with no flag
            // set gives an empty string.
            Assert.Equal("", new SEI_DataEntryModel { Description_City = "Davis" }.GetJurisdictionString());
        }

        [Fact]
        public void GetStatementTypeString_gives_the_annual_period_ending_last_year()
        {
            var year = DateTime.Now.Year - 1;
            // An empty start date falls back to 1 January of last year, and a given start date
            // replaces only the start. Without IsAnnual the result is empty.
            Assert.Equal($"Annual: 1/1/{year} to 12/31/{year}", new SEI_DataEntryModel { IsAnnual = true, Annual_StartDate = "" }.GetStatementTypeString());
            Assert.Equal($"Annual: 3/15/{year} to 12/31/{year}", new SEI_DataEntryModel { IsAnnual = true, Annual_StartDate = $"3/15/{year}" }.GetStatementTypeString());
            Assert.Equal("", new SEI_DataEntryModel { Annual_StartDate = $"3/15/{year}" }.GetStatementTypeString());
        }
    }
}
