// Stand-in for AWSSDK.SimpleEmail: instead of sending through Amazon SES, each message is written to
// the device's outbox folder (one file per message) and its recipient and subject are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.SimpleEmail.Model;

namespace Amazon.SimpleEmail
{
    public class AmazonSimpleEmailServiceClient : IDisposable
    {
        /// <summary>
        /// The credentials and region are ignored here; the AWS client uses them to sign its
        /// requests and send them to that region's SES endpoint.
        /// </summary>
        public AmazonSimpleEmailServiceClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public async Task<SendEmailResponse> SendEmailAsync(SendEmailRequest request, CancellationToken cancellationToken = default)
        {
            var messageId = Guid.NewGuid().ToString("N");
            var to = string.Join(", ", request.Destination.ToAddresses);
            var subject = request.Message.Subject?.Data ?? "";
            var body = request.Message.Body ?? new Body();
            var text = "From: " + request.Source + "\nTo: " + to + "\nSubject: " + subject
                + "\n\n--- text ---\n" + body.Text?.Data + "\n--- html ---\n" + body.Html?.Data + "\n";
            await File.WriteAllTextAsync(Path.Combine(Stubs.DeviceLog.DeviceFolder("outbox"), messageId + ".txt"), text, cancellationToken);
            Stubs.DeviceLog.Print("[email] to " + to + ": " + subject);
            return new SendEmailResponse { MessageId = messageId };
        }

        public void Dispose()
        {
        }
    }
}

namespace Amazon.SimpleEmail.Model
{
    public class SendEmailRequest
    {
        public string Source { get; set; }
        public Destination Destination { get; set; }
        public Message Message { get; set; }
    }

    public class SendEmailResponse
    {
        public string MessageId { get; set; }
    }

    public class Destination
    {
        public List<string> ToAddresses { get; set; } = new List<string>();
    }

    public class Message
    {
        public Content Subject { get; set; }
        public Body Body { get; set; }
    }

    public class Body
    {
        public Content Html { get; set; }
        public Content Text { get; set; }
    }

    public class Content
    {
        public Content()
        {
        }

        public Content(string data)
        {
            Data = data;
        }

        public string Charset { get; set; }
        public string Data { get; set; }
    }
}
