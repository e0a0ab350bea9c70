/*
 * Assembles an HTML mail from the addresses, subject, body and optional attachment files, then
 * sends it synchronously over one SMTP connection. The message and the client are both disposed
 * once the send returns or throws.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace eWarehouse.Notification
{
    // Sends a mail over SMTP; throws when the server refuses it or cannot be reached.
    public class EmailManager
    {
        public void SendEmail(string host, string isSsl, string port, string userName, string password, List<string> toList, List<string> ccList, string subject, string body, string fromEmail, List<string> attachmentPaths = null)
        {
            // A non-numeric port makes int.Parse throw before anything is sent. SSL is on only for
            // "true" in any letter case, and a null isSsl means off.
            using (MailMessage message = new MailMessage { From = new MailAddress(fromEmail), Subject = subject, Body = body, IsBodyHtml = true })
            using (SmtpClient client = new SmtpClient(host, int.Parse(port)) { EnableSsl = isSsl?.ToLower() == "true" })
            {
                // toList must not be null, while ccList and attachmentPaths may be.
                toList.ForEach(to => message.To.Add(to));
                ccList?.ForEach(cc => message.CC.Add(cc));
                attachmentPaths?.ForEach(path => message.Attachments.Add(new Attachment(path)));
                if (!string.IsNullOrEmpty(userName))
                    client.Credentials = new NetworkCredential(userName, password);
                client.Send(message);
            }
        }
    }
}
