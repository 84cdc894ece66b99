// Stand-in for the Android part of Xamarin.Essentials (Platform.Init, Email): the e-mail composer
// puts each message into the outbox folder of the device, as a folder holding message.txt (recipients,
// subject, body) and a copy of each attachment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using AndroidHost;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle) { }
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }
        public string ContentType { get; set; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            string dir = Host.Dir("outbox", DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"));
            var text = new List<string> { "To: " + string.Join(", ", message.To), "Subject: " + message.Subject, "", message.Body ?? "" };
            foreach (var a in message.Attachments)
            {
                File.Copy(a.FullPath, Path.Combine(dir, Path.GetFileName(a.FullPath)));
                text.Insert(2, "Attachment: " + Path.GetFileName(a.FullPath) + " (" + a.ContentType + ")");
            }
            File.WriteAllLines(Path.Combine(dir, "message.txt"), text);
            return Task.CompletedTask;
        }
    }
}
