/*
 * Implements the login screen's account operations against remote per-user files. Each account is
 * two files: '<username>.dat', holding the password hash and email, and '<email>.dat', holding the
 * username. Login and ResetPassword run Reset, download a file, and then read LoginManager's
 * fields to decide what to do. Success ends in LoginManager.Login, which records the session.
 * Results reach the caller only through the callbacks, because the methods are async void and
 * cannot be awaited.
 */
using System;
using LoginScreen;
using Xamarin.Forms;

namespace rentazo
{
    public class CredentialsProvider : ICredentialsProvider
    {
        #region ICredentialsProvider implementation

        public bool NeedLoginAfterRegistration => false;

        public async void Login(string userName, string password, Action successCallback,
            Action<LoginScreenFaultDetails> failCallback)
        {
	        // Clearing the folder and the stored fields first stops a previous session's values
	        // from being taken for this account's.
	        Constants.USER_FOLDER = "";
	        LoginManager.Reset();
	        // Names are matched in lower case with spaces trimmed, the same form Register stores
	        // them in.
	        userName = userName.ToLower().Trim();
			await SyncManager.DownloadData(userName + ".dat");
			// A name that is still empty after the download is treated as an unknown username.
			if (LoginManager.UserName == "")
	        {
		        failCallback?.Invoke(new LoginScreenFaultDetails
		        {
			        CommonErrorMessage = "",
			        UserNameErrorMessage = "Username does not exist",
			        PasswordErrorMessage = ""
		        });
	        }
            else if (LoginManager.UserName.ToLower() != userName.ToLower() || !PasswordMatches(password, LoginManager.Password))
			{
				// A name mismatch and a wrong password both produce this same message.
				failCallback?.Invoke(new LoginScreenFaultDetails
				{
					CommonErrorMessage = "",
					UserNameErrorMessage = "",
					PasswordErrorMessage = "Incorrect username or password"
				});
			}
			else
			{
				// Login writes the session file and sets the user folder before the AfterLogin
				// message goes out.
				await LoginManager.Login(userName);
				MessagingCenter.Send(this, "AfterLogin", true);
				LoginManager.RemoveBackButton();
				successCallback?.Invoke();
			}
        }
        
        public async void Register(string email, string userName, string password, Action successCallback,
			Action<LoginScreenFaultDetails> failCallback)
		{
			Constants.USER_FOLDER = "";
			bool isValidEmail = true;
			bool isValidUserInfo = true;
			userName = userName.ToLower().Trim();
			email = email.ToLower().Trim();
			var userNameFile = userName.ToLower() + ".dat";
			var emailFile = email.ToLower() + ".dat";
			// Both lookups run before anything is written, so a name or email that is already
			// taken blocks the whole registration.
			bool userNameExists = await S3Utils.FileExist(userNameFile);
			bool emailExists = await S3Utils.FileExist(emailFile);
			bool userNameFileSent = false;
			bool emailFileSent = false;

			if (userNameExists == false && emailExists == false)
			{
				var data = new System.Collections.Generic.List<string>();
				// Example: the 16-byte salt becomes a 24-character base64 part and the 32-byte key
				// a 44-character one.
				data.Add(HashPassword(password, Crypto.CreateSalt(16)));
				data.Add(email);
				await SyncManager.UploadData(userNameFile, JsonHelper.Serialize(data));
				userNameFileSent = true;
				data.Clear();
				data.Add(userName);
				// If either upload throws, the method stops there and neither callback runs.
				await SyncManager.UploadData(emailFile, JsonHelper.Serialize(data));
				emailFileSent = true;
			}

			// Success needs both existence checks false and both uploads done; otherwise the first
			// matching case below picks the one message shown.
			if (userNameExists == false && emailExists == false && isValidEmail && isValidUserInfo
				&& userNameFileSent && emailFileSent)
			{
				await LoginManager.Login(userName);
				if (!NeedLoginAfterRegistration)
				{
					MessagingCenter.Send(this, "AfterLogin", true);
				}
				LoginManager.RemoveBackButton();
				successCallback?.Invoke();
			}
			else
			{
				string commonErrorMessage = "";
				string emailErrorMessage = "";
				string userNameErrorMessage = "";
				string passwordErrorMessage = "";
				if (!isValidEmail)
					emailErrorMessage = "Invalid email-address";
				else if (!isValidUserInfo)
					userNameErrorMessage = "Invalid username or password";
				else if (userNameExists)
					userNameErrorMessage = "User name already exists";
				else if(emailExists)
					emailErrorMessage = "Email already in use by another user";
				else
					commonErrorMessage = "Oops, something went wrong.  Check your internet connection and try again.";
				failCallback?.Invoke(new LoginScreenFaultDetails
				{
					CommonErrorMessage = commonErrorMessage,
					EmailErrorMessage = emailErrorMessage,
					UserNameErrorMessage = userNameErrorMessage,
					PasswordErrorMessage = passwordErrorMessage
				});
			}
		}

		public async void ResetPassword(string email, Action successCallback, Action<LoginScreenFaultDetails> failCallback)
		{
			LoginManager.Reset();
			Constants.USER_FOLDER = "";
			email = email.ToLower().Trim();
			// The email file is fetched first, and only the username read from it is used, to
			// fetch the account file next.
			await SyncManager.DownloadData(email + ".dat");
			if (LoginManager.UserName == "")
			{
				LoginManager.Reset();
				failCallback?.Invoke(new LoginScreenFaultDetails
				{
					CommonErrorMessage = "Email not found",
					UserNameErrorMessage = "",
					PasswordErrorMessage = ""
				});

			}
			else
			{
				await SyncManager.DownloadData(LoginManager.UserName + ".dat");
				// An empty stored password means the account file gave nothing usable, so the
				// reset stops before any mail is sent.
				if (LoginManager.Password.ToLower() == "")
				{
					LoginManager.Reset();
					failCallback?.Invoke(new LoginScreenFaultDetails
					{
						CommonErrorMessage = "An error occurred. Please try again",
						UserNameErrorMessage = "",
						PasswordErrorMessage = ""
					});
				}
				else
				{
					// The stored password is only a hash: a new one is mailed, and stored once it is sent.
					var newPassword = Convert.ToBase64String(Crypto.CreateSalt(9));
					// The nine random bytes encode to exactly 12 base64 characters, with no
					// padding.
					var plainTextBody = "Your password:" + newPassword;
					var htmlBody = @"<html>
					<head></head>
					<body>
					  <h1>My Bjj Notes Password Request</h1>
					  <p>Your password: " + newPassword + @"</p>
					</body>
					</html>";
					// The client is disposed when this block ends, including on the failure
					// return.
					using (var client = new Amazon.SimpleEmail.AmazonSimpleEmailServiceClient(S3Utils.CredentialsSES, Constants.REGIONSES))
					{
						var sendRequest = new Amazon.SimpleEmail.Model.SendEmailRequest
						{
							Source = Constants.EMAILADDRESS,
							Destination = new Amazon.SimpleEmail.Model.Destination
							{
								ToAddresses =
									  new System.Collections.Generic.List<string> { email }
							},
							Message = new Amazon.SimpleEmail.Model.Message
							{
								Subject = new Amazon.SimpleEmail.Model.Content("My Bjj Notes Password Request"),
								Body = new Amazon.SimpleEmail.Model.Body
								{
									Html = new Amazon.SimpleEmail.Model.Content
									{
										Charset = "UTF-8",
										Data = htmlBody
									},
									Text = new Amazon.SimpleEmail.Model.Content
									{
										Charset = "UTF-8",
										Data = plainTextBody
									}
								}
							}
						};
						try
						{
							await client.SendEmailAsync(sendRequest);
						}
						catch (Exception ex)
						{
							// A failed send leaves the stored hash unchanged, so the old password
							// keeps working.
							LoginManager.Reset();
							failCallback?.Invoke(new LoginScreenFaultDetails
							{
								CommonErrorMessage = "Email could not be send.  Please try again",
								UserNameErrorMessage = "",
								PasswordErrorMessage = ""
							});

							return;
						}
					}
					// The new file keeps the email read earlier, so '<email>.dat' still points at
					// this account and needs no rewrite.
					await SyncManager.UploadData(LoginManager.UserName + ".dat",
						JsonHelper.Serialize(new System.Collections.Generic.List<string> { HashPassword(newPassword, Crypto.CreateSalt(16)), LoginManager.Email }));
					LoginManager.Reset();
					successCallback?.Invoke();
				}
			}
		}
		#endregion

		/// <summary>
		/// A password is stored as "$pbkdf2$" + salt + "$" + derived key (base64). An account
		/// registered before passwords were hashed still holds its password as typed.
		/// </summary>
		static string HashPassword(string password, byte[] salt)
		{
			// The salt is kept inside the string so PasswordMatches can rebuild the same hash;
			// 10000 iterations are passed here instead of CreateDerivedKey's default.
			return "$pbkdf2$" + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(Crypto.CreateDerivedKey(password, salt, 32, 10000));
		}

		static bool PasswordMatches(string password, string stored)
		{
			// A stored value without the prefix is compared directly with the typed password.
			if (!stored.StartsWith("$pbkdf2$"))
				return password == stored;
			// Split('$') on '$pbkdf2$salt$key' gives '', 'pbkdf2', salt and key, so index 2 is the
			// salt, and the whole rebuilt string must match.
			return HashPassword(password, Convert.FromBase64String(stored.Split('$')[2])) == stored;
		}

		public bool ShowPasswordResetLink => true;

		public bool ShowRegistration => true;

	}
}
