/*
 * Shared app-wide values: service regions and names, the HTTP status codes treated as bucket
 * errors, and a few mutable statics that other classes read and overwrite at run time.
 */
using System.Net;
using Amazon;

namespace rentazo
{
	public class Constants
	{
		/// <summary>
		/// Empty means no user is signed in, because LoginManager.IsLoggedIn tests exactly this.
		/// </summary>
		public static string USER_FOLDER = "";
		public const string COGNITO_POOL_ID_SES = "YOUR_COGNITO_IDENTITY_POOL_ID";
		public const string COGNITO_POOL_ID = "YOUR_COGNITO_IDENTITY_POOL_ID";
		public static RegionEndpoint REGIONSES = RegionEndpoint.USEast1;


		public const string BUCKET_NAME = "YOUR_BUCKET_NAME";

		public static RegionEndpoint REGION = RegionEndpoint.USEast1;
		public const HttpStatusCode NO_SUCH_BUCKET_STATUS_CODE = HttpStatusCode.NotFound;
		public const HttpStatusCode BUCKET_ACCESS_FORBIDDEN_STATUS_CODE = HttpStatusCode.Forbidden;
		public const HttpStatusCode BUCKET_REDIRECT_STATUS_CODE = HttpStatusCode.Redirect;

		public const string NORROTECSTRING = "YOUR_SECRET_KEY";
		public const string EMAILADDRESS = "support@trainingjournal.example";

		public static int SPLASH_APPEAR_COUNTER = 0;
	}
}
