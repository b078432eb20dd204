using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Net.Mail;
using System.Web.Configuration;

namespace Ixralia.Common
{
    /// <summary>
    /// Mail through System.Net.Mail.SmtpClient as Web.config's mailSettings set it up; a relative
    /// pickup folder is taken from the web root
    /// </summary>
    public static class MailHelper
    {
        /// <summary>Sends one mail to the addresses (empty ones skipped); false when there is none or sending fails</summary>
        public static bool Send(IEnumerable<string> to, string subject, string body)
        {
            var addresses = (to ?? new string[0]).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().ToList();
            var smtp = (SmtpSection)WebConfigurationManager.GetSection("system.net/mailSettings/smtp");
            try
            {
                using (var message = new MailMessage { From = new MailAddress(smtp.From), Subject = subject ?? "", Body = body ?? "", IsBodyHtml = true, BodyEncoding = System.Text.Encoding.UTF8, SubjectEncoding = System.Text.Encoding.UTF8 })
                using (var client = new SmtpClient())
                {
                    addresses.ForEach(message.To.Add);
                    // Mono's SmtpClient leaves the delivery settings of Web.config aside: set them here
                    client.DeliveryMethod = smtp.DeliveryMethod;
                    if (smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                        client.PickupDirectoryLocation = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, smtp.SpecifiedPickupDirectory.PickupDirectoryLocation)).FullName;
                    else
                    {
                        client.Host = smtp.Network.Host;
                        client.Port = smtp.Network.Port;
                    }
                    if (addresses.Count > 0)
                        client.Send(message);
                }
                return addresses.Count > 0;
            }
            catch (Exception ex)
            {
                Log.Callback("Mail", subject + ": " + ex.Message);
                return false;
            }
        }
    }
}
