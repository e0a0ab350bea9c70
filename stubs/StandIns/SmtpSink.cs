// Stands in for the SMTP server that eWarehouse.Notification.EmailManager sends through (System.Net.Mail; configuration
// keys SMTPHost, SMTPPort): a TcpListener on a free loopback port that speaks enough SMTP to accept every mail and keeps
// each one (from, to, subject, body; quoted-printable / base64 bodies and encoded subjects decoded) in Messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace eWarehouse.StandIns
{
    public class SmtpMessage
    {
        public string From { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    public class SmtpSink : IDisposable
    {
        private TcpListener listener;
        private Thread thread;

        public int Port { get; private set; }

        public List<SmtpMessage> Messages { get; } = new List<SmtpMessage>();

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            if (listener == null)
                return;
            listener.Stop();
            listener = null;
            thread.Join();
        }

        private void Serve()
        {
            TcpListener current = listener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = current.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    using (client)
                        Session(client.GetStream());
                }
                catch (IOException)
                {
                }
            }
        }

        private void Session(Stream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.UTF8);
            StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
            writer.WriteLine("220 localhost SMTP stand-in");
            SmtpMessage message = new SmtpMessage();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Every command other than QUIT, including unknown ones, gets a success reply, and
                // no sender or recipient is ever rejected. A real SMTP server answers unrecognised
                // commands with an error code.
                string verb = line.Split(' ', ':')[0].ToUpperInvariant();
                // The EHLO reply lists no extensions, so no AUTH or STARTTLS is offered here,
                // unlike the many real servers that advertise them.
                if (verb == "EHLO" || verb == "HELO")
                    writer.WriteLine("250 localhost");
                else if (verb == "MAIL")
                {
                    message = new SmtpMessage { From = Address(line) };
                    writer.WriteLine("250 OK");
                }
                else if (verb == "RCPT")
                {
                    message.To.Add(Address(line));
                    writer.WriteLine("250 OK");
                }
                else if (verb == "DATA")
                {
                    writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                    List<string> data = new List<string>();
                    while ((line = reader.ReadLine()) != null && line != ".")
                        data.Add(line.StartsWith("..") ? line.Substring(1) : line);
                    Parse(message, data);
                    lock (Messages)
                        Messages.Add(message);
                    writer.WriteLine("250 OK queued");
                }
                else if (verb == "QUIT")
                {
                    writer.WriteLine("221 Bye");
                    return;
                }
                else
                    writer.WriteLine("250 OK");
            }
        }

        private static string Address(string line)
        {
            return Regex.Match(line, "<([^>]*)>").Groups[1].Value;
        }

        private static void Parse(SmtpMessage message, List<string> data)
        {
            int blank = data.IndexOf("");
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string name = null;
            foreach (string header in data.Take(blank))
            {
                if (char.IsWhiteSpace(header[0]) && name != null)
                    headers[name] += header;
                else if (header.Contains(':'))
                {
                    name = header.Substring(0, header.IndexOf(':'));
                    headers[name] = header.Substring(header.IndexOf(':') + 1).Trim();
                }
            }
            headers.TryGetValue("Subject", out string subject);
            message.Subject = Regex.Replace(subject ?? "", @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=\s*", m => Encoding.GetEncoding(m.Groups[1].Value).GetString(
                m.Groups[2].Value.ToUpperInvariant() == "B" ? Convert.FromBase64String(m.Groups[3].Value) : QuotedPrintable(m.Groups[3].Value.Replace('_', ' '))));
            string body = string.Join("\r\n", data.Skip(blank + 1));
            headers.TryGetValue("Content-Transfer-Encoding", out string transfer);
            if (string.Equals(transfer, "base64", StringComparison.OrdinalIgnoreCase))
                message.Body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\r\n", "")));
            else if (string.Equals(transfer, "quoted-printable", StringComparison.OrdinalIgnoreCase))
                message.Body = Encoding.UTF8.GetString(QuotedPrintable(body.Replace("=\r\n", "")));
            else
                message.Body = body;
        }

        private static byte[] QuotedPrintable(string text)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '=' && i + 2 < text.Length && Uri.IsHexDigit(text[i + 1]) && Uri.IsHexDigit(text[i + 2]))
                {
                    bytes.Add(Convert.ToByte(text.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                    bytes.AddRange(Encoding.UTF8.GetBytes(text[i].ToString()));
            }
            return bytes.ToArray();
        }
    }
}
