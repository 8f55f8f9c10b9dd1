/*
 * Holds the signed-in account in static fields and in a small file in the personal folder, and
 * tears everything down on logout. Login writes the username to that file. When the name is not
 * empty, it also loads the account data and sets Constants.USER_FOLDER, which is what IsLoggedIn
 * tests. GetUserName reads the file back. Logout clears every in-memory data list and the local
 * files, and DeleteAccount first removes the account's two remote files.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace rentazo
{
	public class LoginManager
	{
		private static string path = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		private static string filePath = Path.Combine(path, "logintoken");
		/// <summary>
		/// These three are set through the properties and emptied only by Reset, which Logout does
		/// not call.
		/// </summary>
		private static string userName = "";
		private static string password = "";
		private static string email = "";


		public static string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				userName = value;
			}
		}

		public static string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}

		public static string Email
		{
			get
			{
				return email;
			}
			set
			{
				email = value;
			}
		}
		public static void Reset()
		{
			userName = "";
			password = "";
			email = "";
		}

		#region LOCAL STORAGE METHODS
		public static async Task Login(string userName)
		{
			// FileMode.Create truncates the file, so an empty name overwrites any earlier one.
			using (var givenStream = File.Open(filePath,FileMode.Create, FileAccess.Write))
			{
				using (var streamWriter = new StreamWriter(givenStream))
				{
					streamWriter.Write(userName);
				}
			}
			if (userName != "")
			{
				await SyncManager.DownloadData(userName + ".dat");
				// The user folder is set only after the account file has been downloaded, so
				// IsLoggedIn stays false until then.
				Constants.USER_FOLDER = userName + "_files";
				await SyncManager.UploadData("ANDROID.dat", "");
			}
		}


		public static string GetUserName()
		{
			string text = "";
			if (!System.IO.File.Exists(filePath))
			{
				// A missing file means there is no saved session, which is reported as an empty
				// name.
				return "";
			}
			using (var givenStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
			{
				using (var streamReader = new StreamReader(givenStream))
				{
					text = streamReader.ReadToEnd();
				}
			}

			return text;
		}

		public static void Logout()
		{
			SyncManager.ResetDownloadsCompleted();
			TechniqueDataManager.Techniques.Clear();
			RollDataManager.Rolls.Clear();
			RollSubmissionDataManager.RollSubmissions.Clear();
			DataManager.BeltDataManager.ListItems.Clear();
			SeminarDataManager.Seminars.Clear();
			TournamentDataManager.Tournaments.Clear();
			DataManager.MatchDataManager.ListItems.Clear();
			DataManager.TeamDataManager.ListItems.Clear();
			DataManager.TeamMemberDataManager.ListItems.Clear();
			DataManager.AttendanceDataManager.ListItems.Clear();
			DataManager.BeltPromotionDataManager.ListItems.Clear();
			NoteDataManager.Notes.Clear();
			// After clearing, the special note is put back and the UI is told to refresh with a
			// null note.
			NoteDataManager.AddSpecialNote();
			MessagingCenter.Send(Application.Current.MainPage, "UpdateNote", null as Note);
			SettingsDataManager.UpdateSettings(new Settings(), false);
			MediaDataManager.Medias.Clear();
			MediaDataManager.PurgeMedia();
			SyncManager.ClearOfflineFiles();
			// The session file is removed last; File.Delete does not throw when the file is
			// already gone.
			System.IO.File.Delete(filePath);
		}

		public static async Task DeleteData()
		{
			var files = new System.Collections.Generic.List<string>();
			files.Add("settings.json");
			files.Add("techniques.json");
			files.Add("rolls.json");
			files.Add("rollsubmissions.json");
			files.Add("belts.json");
			files.Add("seminars.json");
			files.Add("tournaments.json");
			files.Add("matches.json");
			files.Add("notes.json");
			files.Add("teams.json");
			files.Add("teammembers.json");
			files.Add("attendances.json");
			files.Add("beltpromotions.json");
			files.Add("medias.json");

			foreach (var file in files)
			{
				// Files are deleted one at a time, in list order.
				await SyncManager.DeleteMediaFile(file);
			}
		}

		#endregion
		public static bool IsLoggedIn()
		{
			return Constants.USER_FOLDER != "";
		}

		public static async Task DeleteAccount()
		{
			Constants.USER_FOLDER = "";
			// These deletes use the current userName and email fields, so those must still hold
			// the account's values; after a Reset both names would be just '.dat'.
			await SyncManager.DeleteMediaFile(userName + ".dat");
			await SyncManager.DeleteMediaFile(email + ".dat");
			Logout();
		}

		public static void AddBackButton()
		{
		}

		public static void RemoveBackButton()
		{
		}

		public static void AddLoginButton(Page page)
		{

		}
		public static void RemoveLoginButton()
		{

		}
	}
}
