using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Configuration;
using System.Web.Configuration;

namespace Ixralia.Common
{
    /// <summary>
    /// Sends mail through System.Net.Mail.SmtpClient as Web.config's mailSettings set it up; a
    /// relative pickup folder is taken from the web root
    /// </summary>
    public static class MailHelper
    {
        /// <summary>The pickup folder of the mail settings, absolute; null when mail goes to a server</summary>
        public static string PickupDirectory
        {
            get
            {
                var smtp = (SmtpSection)WebConfigurationManager.GetSection("system.net/mailSettings/smtp");
                if (smtp == null || smtp.DeliveryMethod != SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    return null;
                string dir = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation ?? "App_Data/Mail";
                return Path.IsPathRooted(dir) ? dir : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir);
            }
        }

        /// <summary>Sends one mail to the addresses (empty ones are skipped); false when there is none or sending fails</summary>
        public static bool Send(IEnumerable<string> to, string subject, string body, bool isHtml = true)
        {
            var addresses = (to ?? new string[0]).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().ToList();
            if (addresses.Count == 0)
                return false;
            try
            {
                using (var message = new MailMessage { Subject = subject ?? "", Body = body ?? "", IsBodyHtml = isHtml, BodyEncoding = System.Text.Encoding.UTF8, SubjectEncoding = System.Text.Encoding.UTF8 })
                using (var client = new SmtpClient())
                {
                    // Mono's SmtpClient does not take the delivery settings from Web.config: set them from the section
                    var smtp = (SmtpSection)WebConfigurationManager.GetSection("system.net/mailSettings/smtp");
                    message.From = new MailAddress(smtp?.From ?? "ctms@localhost");
                    addresses.ForEach(a => message.To.Add(a));
                    string dir = PickupDirectory;
                    if (dir != null)
                    {
                        Directory.CreateDirectory(dir);
                        client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        client.PickupDirectoryLocation = dir;
                    }
                    else if (smtp?.Network?.Host != null)
                    {
                        client.Host = smtp.Network.Host;
                        client.Port = smtp.Network.Port;
                    }
                    client.Send(message);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Callback("Mail", subject + ": " + ex.Message);
                return false;
            }
        }
    }
}
