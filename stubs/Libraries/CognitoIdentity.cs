// Stand-in for AWSSDK.CognitoIdentity's CognitoAWSCredentials: the identity pool hands out keys of
// one identity, derived here from the pool id (the S3 stand-in, moto_server, accepts any key).
using System;
using System.Security.Cryptography;
using System.Text;
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        readonly ImmutableCredentials credentials;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            IdentityPoolId = identityPoolId;
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(region.SystemName + ":" + identityPoolId));
            credentials = new ImmutableCredentials("ASIA" + Convert.ToHexString(hash, 0, 8),
                Convert.ToBase64String(hash, 8, 24), null);
        }

        public string IdentityPoolId { get; }

        public override ImmutableCredentials GetCredentials() => credentials.Copy();
    }
}
