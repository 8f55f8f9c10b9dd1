using System;
using System.IO;
using System.Threading.Tasks;
using Amazon.CognitoIdentity;
using Amazon.S3;
using Amazon.S3.Model;

namespace rentazo
{
    public static class S3Utils
    {
        const string BUCKET = "mybjjnotes";

        static AmazonS3Client s3Client;
        static CognitoAWSCredentials credentialsSES;

        /// <summary>
        /// Created on first use, so it is never null.
        /// </summary>
        public static AmazonS3Client S3Client => s3Client ?? (s3Client = CreateClient());

        public static CognitoAWSCredentials CredentialsSES =>
            credentialsSES ?? (credentialsSES = new CognitoAWSCredentials(Constants.COGNITO_POOL_ID_SES, Constants.REGIONSES));

        public static Task InitS3()
        {
            if (s3Client == null)
                s3Client = CreateClient();

            return Task.CompletedTask;
        }

        /// <summary>
        /// With RENTAZO_S3_URL set, the client talks to that S3 endpoint (the S3 stand-in on this
        /// machine, path-style); else to Constants.REGION.
        /// </summary>
        static AmazonS3Client CreateClient()
        {
            var credentials = new CognitoAWSCredentials(Constants.COGNITO_POOL_ID, Constants.REGION);
            var config = new AmazonS3Config();
            string url = Environment.GetEnvironmentVariable("RENTAZO_S3_URL");

            if (!string.IsNullOrEmpty(url))
            {
                config.ServiceURL = url;
                config.ForcePathStyle = true;
            }
            else
            {
                config.RegionEndpoint = Constants.REGION;
            }

            return new AmazonS3Client(credentials, config);
        }

        /// <summary>
        /// Whether the user's folder on the server holds the file; false when it does not or the
        /// server cannot be asked.
        /// </summary>
        public static async Task<bool> FileExist(string fileName)
        {
            try
            {
                await S3Client.GetObjectMetadataAsync(new GetObjectMetadataRequest
                {
                    BucketName = BUCKET,
                    Key = Path.Combine(Constants.USER_FOLDER, fileName)
                });
                return true;
            }
            catch (AmazonS3Exception)
            {
                return false;
            }
        }
    }
}
