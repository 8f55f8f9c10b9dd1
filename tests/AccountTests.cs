/*
 * Drives the app through its login page to test the account flows: the signed-out start screen,
 * registration with taken names and e-mails refused, failed and successful logins, a restart that
 * signs in again, and password reset by mail. Each test starts phones through TestDevice, which
 * empties the device folder between starts, while accounts stay in the shared S3 bucket, so every
 * test makes unique user names with NewUser.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace rentazo.Tests
{
    /// <summary>Start, register, log in, reset password.</summary>
    public class AccountTests
    {
        [Fact]
        public void StartShowsHomeSignedOutWithTheDemoNote()
        {
            var phone = TestDevice.Start();
            var screen = phone.Screen();
            Assert.StartsWith("== rentazoPage", screen);
            Assert.Contains("lblTechniqueName: Label \"No Techniques\"", screen);
            Assert.Contains("lblRollRolledWith: Label \"No Rolls\"", screen);
            Assert.Contains("lblMediaData: Label \"No Media\"", screen);
            Assert.Contains("lblNoteSubject: Label \"Welcome to My Bjj...\"", screen);
            Assert.Contains("bottomToolbar.btnThree: Button \"Log in\"", screen);
            phone.NoCrash();
        }

        [Fact]
        public void RegisterSignsInAndTakenNamesAreRefused()
        {
            var phone = TestDevice.Start();
            var user = TestDevice.NewUser();
            phone.Register(user);
            // With a null user, ServerText reads the account file from the bucket root and
            // decrypts it. The file must hold the e-mail but not the default password that
            // Register types.
            var account = TestDevice.ServerText(null, user + ".dat");
            Assert.Contains(user + "@example.com", account);
            Assert.DoesNotContain("secret", account);

            // A second phone on an emptied device tries to register against the same accounts on
            // the server. It first reuses the taken user name, then a new name with the taken
            // e-mail, and each attempt is refused with its own message.
            var other = TestDevice.Start();
            other.Tap("bottomToolbar.btnThree");
            other.Type("userName", user);
            other.Type("email", TestDevice.NewUser() + "@example.com");
            other.Type("password", "x");
            other.Tap("btnRegister");
            other.WaitFor("lblMessage: Label \"User name already exists\"");
            other.Type("userName", TestDevice.NewUser());
            other.Type("email", user + "@example.com");
            other.Tap("btnRegister");
            other.WaitFor("lblMessage: Label \"Email already in use by another user\"");
            // Neither refused registration may leave the app logged in.
            Assert.False(LoginManager.IsLoggedIn());
            other.NoCrash();
        }

        [Fact]
        public void LoginChecksThePasswordAndARestartSignsInAgain()
        {
            var user = TestDevice.NewUser();
            TestDevice.Start().Register(user, "pw1");

            // This Start empties the device folder again, so the phone begins signed out even
            // though the account exists.
            var phone = TestDevice.Start();
            phone.Tap("bottomToolbar.btnThree");
            phone.Type("userName", "nobody" + user);
            phone.Type("password", "pw1");
            phone.Tap("btnLogin");
            phone.WaitFor("lblMessage: Label \"Username does not exist\"");
            phone.Type("userName", user);
            // The right name with the password in a different case gets the general refusal, not
            // the unknown-user message, so the check is case sensitive.
            phone.Type("password", "PW1");
            phone.Tap("btnLogin");
            phone.WaitFor("lblMessage: Label \"Incorrect username or password\"");
            phone.Back();
            phone.Login(user, "pw1");

            // newDevice: false keeps the data folder, so the new process finds the saved login and
            // reaches the signed-in home page by itself. The user folder is then named after the
            // user.
            var restarted = TestDevice.Start(newDevice: false);
            restarted.WaitFor("bottomToolbar.btnThree: Button \"Settings\"");
            Assert.Equal(user + "_files", Constants.USER_FOLDER);
            restarted.NoCrash();
        }

        [Fact]
        public void ResetPasswordMailsTheKnownAddressOnly()
        {
            var user = TestDevice.NewUser();
            TestDevice.Start().Register(user, "Hunter2");

            var phone = TestDevice.Start();
            phone.Tap("bottomToolbar.btnThree");
            // The unknown address is refused with "Email not found".
            phone.Type("email", "nobody-" + user + "@example.com");
            phone.Tap("btnReset");
            phone.WaitFor("lblMessage: Label \"Email not found\"");
            phone.Type("email", user + "@example.com");
            phone.Tap("btnReset");
            phone.WaitFor("has been sent");
            var outbox = Path.Combine(Path.GetDirectoryName(TestDevice.Home), "outbox");
            var mail = Directory.GetFiles(outbox).Select(File.ReadAllText).Single(text => text.Contains(user + "@example.com"));
            Assert.DoesNotContain("Hunter2", mail);
            Assert.False(LoginManager.IsLoggedIn());
            phone.Back();
            // The new password is the run of non-space characters after "Your password:" in the
            // mail, and logging in with it shows that the mailed password works.
            phone.Login(user, System.Text.RegularExpressions.Regex.Match(mail, "Your password:(\\S+)").Groups[1].Value);
            phone.NoCrash();
        }
    }
}
