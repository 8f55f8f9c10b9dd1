// Stand-in for the LoginScreen control (Xamarin.Forms login/registration screen): Activate shows a
// modal page with user name, e-mail and password entries whose buttons call the app's credentials
// provider; the page closes when a login or registration succeeds.
using System;
using System.Linq;
using Xamarin.Forms;

namespace LoginScreen
{
    public interface ICredentialsProvider
    {
        bool NeedLoginAfterRegistration { get; }
        bool ShowPasswordResetLink { get; }
        bool ShowRegistration { get; }
        void Login(string userName, string password, Action successCallback, Action<LoginScreenFaultDetails> failCallback);
        void Register(string email, string userName, string password, Action successCallback, Action<LoginScreenFaultDetails> failCallback);
        void ResetPassword(string email, Action successCallback, Action<LoginScreenFaultDetails> failCallback);
    }

    public class LoginScreenFaultDetails
    {
        public string CommonErrorMessage { get; set; }
        public string EmailErrorMessage { get; set; }
        public string UserNameErrorMessage { get; set; }
        public string PasswordErrorMessage { get; set; }
    }

    /// <summary>The texts the login page shows.</summary>
    public class DefaultLoginScreenMessages
    {
        public virtual string Title => "Login";
        public virtual string UserName => "User name";
        public virtual string Email => "E-mail";
        public virtual string Password => "Password";
        public virtual string Login => "Login";
        public virtual string Register => "Register";
        public virtual string ResetPassword => "Reset password";
        public virtual string PasswordResetSent => "An e-mail with your password has been sent";
        public virtual string RegistrationDone => "Registered, please log in";
    }

    public static class LoginScreenControl<TProvider, TMessages>
        where TProvider : ICredentialsProvider, new()
        where TMessages : DefaultLoginScreenMessages, new()
    {
        public static void Activate(Android.Content.Context context)
        {
            Device.BeginInvokeOnMainThread(() =>
                Application.Current.MainPage.Navigation.PushModalAsync(new LoginScreenPage(new TProvider(), new TMessages())));
        }
    }

    public class LoginScreenPage : ContentPage
    {
        public Entry userName;
        public Entry email;
        public Entry password;
        public Button btnLogin;
        public Button btnRegister;
        public Button btnReset;
        public Label lblMessage;

        public LoginScreenPage(ICredentialsProvider provider, DefaultLoginScreenMessages messages)
        {
            Title = messages.Title;

            userName = new Entry { Placeholder = messages.UserName };
            email = new Entry { Placeholder = messages.Email, Keyboard = Keyboard.Email };
            password = new Entry { Placeholder = messages.Password, IsPassword = true };
            btnLogin = new Button { Text = messages.Login };
            btnRegister = new Button { Text = messages.Register, IsVisible = provider.ShowRegistration };
            btnReset = new Button { Text = messages.ResetPassword, IsVisible = provider.ShowPasswordResetLink };
            lblMessage = new Label();

            btnLogin.Clicked += (sender, e) =>
            {
                lblMessage.Text = "";
                provider.Login(userName.Text ?? "", password.Text ?? "", Close, ShowFault);
            };
            btnRegister.Clicked += (sender, e) =>
            {
                lblMessage.Text = "";
                provider.Register(email.Text ?? "", userName.Text ?? "", password.Text ?? "",
                    provider.NeedLoginAfterRegistration ? () => ShowMessage(messages.RegistrationDone) : (Action)Close, ShowFault);
            };
            btnReset.Clicked += (sender, e) =>
            {
                lblMessage.Text = "";
                provider.ResetPassword(email.Text ?? "", () => ShowMessage(messages.PasswordResetSent), ShowFault);
            };

            Content = new StackLayout
            {
                Padding = 20,
                Children = { userName, email, password, btnLogin, btnRegister, btnReset, lblMessage }
            };
        }

        void ShowFault(LoginScreenFaultDetails fault)
        {
            var texts = new[] { fault.CommonErrorMessage, fault.EmailErrorMessage, fault.UserNameErrorMessage, fault.PasswordErrorMessage };
            ShowMessage(string.Join("; ", texts.Where(text => !string.IsNullOrEmpty(text))));
        }

        void ShowMessage(string text)
        {
            Device.BeginInvokeOnMainThread(() => lblMessage.Text = text);
        }

        void Close()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var navigation = Application.Current.MainPage.Navigation;
                if (navigation.ModalStack.LastOrDefault() == this)
                    await navigation.PopModalAsync();
            });
        }
    }
}
