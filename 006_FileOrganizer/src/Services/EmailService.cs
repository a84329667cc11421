/*
 * Sends an HTML email over SMTP, taking the sender address, login, password and server host from
 * the NorrilorConfiguration section of the injected ConfigurationManager. The Unity container must
 * set ConfigurationManager before SendMail is called, because every setting is read through it on
 * each call.
 */
namespace FileOrganizer.Services
{
    using FileOrganizer.Common;
    using Microsoft.Practices.Unity;
    using System.Net;
    using System.Net.Mail;
    using Grassland.Foundation;
    
    /// <summary>
    /// Class for email services
    /// </summary>
    public class EmailService
    {
        /// <summary>
        /// Gets or sets the configuration manager.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Send the mail.
        /// </summary>
        /// <param name="message">The message you want to display.</param>
        /// <param name="subject">The email subject.</param>
        /// <param name="destination">The destination email address.</param>
        public void SendMail(string message, string subject, string destination)
        {
            // Configurate the email.
            string username = ConfigurationManager.Set<NorrilorConfiguration>().Get<string>(x => x.Notification.Email.Username);
            // The sender address becomes the From of the message. Username is used only to log in
            // to the server, so the two values can differ.
            string email = ConfigurationManager.Set<NorrilorConfiguration>().Get<string>(x => x.Notification.Email.SendFrom);
            string password = ConfigurationManager.Set<NorrilorConfiguration>().Get<string>(x => x.Notification.Email.Password);
            // The SMTP host comes from configuration, but the port below is fixed at 25 and is not
            // read from it.
            SmtpClient smtp = new SmtpClient(ConfigurationManager.Set<NorrilorConfiguration>().Get<string>(x => x.Notification.Email.SMTPServer));
            smtp.Port = 25;
            smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
            // This must run before Credentials is assigned. Setting UseDefaultCredentials clears
            // Credentials, so doing it afterwards would drop the configured login.
            smtp.UseDefaultCredentials = false;
            NetworkCredential cred = new NetworkCredential(username, password);
            smtp.Credentials = cred;

            // Send the email.
            MailMessage mc = new MailMessage(email, destination);
            mc.Subject = subject;
            mc.Body = message;
            // The body is sent as HTML, so any markup characters in message are rendered, not
            // shown as text.
            mc.IsBodyHtml = true;
            // Send blocks until the server accepts the message. Nothing here catches an
            // SmtpException, so a failure reaches the caller.
            smtp.Send(mc);
        }
    }
}
