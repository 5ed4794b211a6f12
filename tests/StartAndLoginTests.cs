/*
 * Checks app start, login and password recovery against the filing server. Start creates the local
 * record and prefills a saved login, and a launch without network opens its own screen. Field
 * checks run before any request, and the server's answer decides whether the login is saved and
 * the cover page opens.
 */
using System.Linq;
using FilerServer;
using SeiMobile.Core;
using Xunit;
using Stubs;

namespace SeiMobile.Tests
{
    public class StartAndLoginTests : AppTest
    {
        [Fact]
        public void start_creates_the_local_record_then_fills_the_saved_login()
        {
            Device.Launch(false);
            Assert.Equal("Main", Screen);
            Assert.Equal("seiMobile.Droid 2.6 - 01/02/2015", Text("tvMessage"));
            // The first launch has created the local record, with no saved user in it.
            Assert.Null(Local().UserName);

            // Writes a login straight into the local record, so the second launch shows it
            // prefilled.
            using (var db = new Database(Database.DatabaseFilePath))
            {
                var local = db.GetLocalData();
                local.UserName = "jane.filer@example.org";
                local.Password = "form700";
                db.Update(local);
            }
            Device.Launch(false);
            Assert.Equal("jane.filer@example.org", Text("etCoverPageEmail"));
            Assert.Equal("form700", Text("etCoverPagePassword"));
        }

        [Fact]
        public void start_without_network_opens_NoInternet()
        {
            // Launch(true) starts the device without network.
            Device.Launch(true);
            Assert.Equal("NoInternet", Screen);
        }

        [Theory]
        [InlineData("", "x", "etCoverPageEmail", "E-Mail Required")]
        [InlineData("not-an-email", "x", "etCoverPageEmail", "Valid E-Mail Required")]
        [InlineData("jane.filer@example.org", "", "etCoverPagePassword", "Password Required")]
        public void login_checks_its_fields_before_asking_the_server(string email, string password, string field, string message)
        {
            LogIn(email, password);
            Assert.Equal("Main", Screen);
            Assert.Equal(message, Text("tvMessage"));
            // A failed field check turns the message view red, sets the error on the field and
            // toasts the same text.
            Assert.Equal("#FF0000", View<Android.Widget.TextView>("tvMessage").TextColor.ToString());
            Assert.Equal(message, Error(field));
            Assert.Contains("Toast: " + message, Output);
        }

        [Fact]
        public void login_with_one_position_saves_it_and_opens_the_cover_page()
        {
            LogIn();
            Assert.Equal("CoverPageMain", Screen);
            var local = Local();
            // Login stores the credentials and the single position's document id locally.
            Assert.Equal(("jane.filer@example.org", "form700", "7001"), (local.UserName, local.Password, local.CurrentDocumentId));
        }

        [Theory]
        [InlineData("sam.twoseats@example.org", "two-seats", "Your account is attached to multiple positions. Contact your agency if this is an error.")]
        [InlineData("jane.filer@example.org", "wrong", "The e-mail or password is not correct.")]
        public void login_refused_stays_with_the_message(string email, string password, string message)
        {
            LogIn(email, password);
            Assert.Equal("Main", Screen);
            Assert.Equal(message, Text("tvMessage"));
            // A refused login saves nothing locally.
            Assert.Null(Local().UserName);
        }

        [Fact]
        public void login_without_the_server_shows_the_error_text()
        {
            WithoutServer(() => LogIn());
            Assert.Equal("Main", Screen);
            // With the server stopped, the login shows a fixed no-response text instead of a
            // server message.
            Assert.Equal("No valid response was received from the server", Text("tvMessage"));
        }

        [Fact]
        public void need_password_has_the_server_mail_it()
        {
            Device.Launch(false);
            // The address is typed with capitals, and the reply names it in lower case.
            Do("click btnNeedPassword", "type etNeedPasswordEmail Jane.Filer@example.org", "click btnNeedPasswordSubmit");
            Assert.Equal("Your password was sent to jane.filer@example.org.", Text("tvMessage"));
            // Outbox holds the mails the server sent; exactly one is expected, containing the
            // password.
            Assert.Contains("form700", Server.Outbox.Single());
        }

        [Fact]
        public void need_password_checks_the_field_and_shows_a_refusal()
        {
            Device.Launch(false);
            Do("click btnNeedPassword", "click btnNeedPasswordSubmit");
            Assert.Equal("E-Mail Required", Error("etNeedPasswordEmail"));
            Do("type etNeedPasswordEmail nobody@example.org", "click btnNeedPasswordSubmit");
            Assert.Equal("No filer has the e-mail nobody@example.org.", Text("tvMessage"));
            // A check that fails in the form and a refused address both send no mail.
            Assert.Empty(Server.Outbox);
        }
    }
}
