/*
 * Builds an email from a subject, body, one recipient and named file attachments, then sends it
 * through a WCF service channel. Send copies the message to the locally configured address when
 * one is set, Base64-encodes each attachment and hands the result to SendEmail. SendEmail opens,
 * uses and closes a channel for that single call.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Foundation.MailServices;
using Microsoft.Practices.Unity;

namespace Grassland
{
    public class EmailGrasslandService : IEmailGrasslandService
    {
        public void SendEmail(GrasslandEmail mail)
        {
            // The endpoint is read from application configuration by the name "serviceEndPoint";
            // each email gets a new factory and channel.
            ChannelFactory<IGrasslandService> factory = new ChannelFactory<IGrasslandService>("serviceEndPoint");
            IGrasslandService channel = factory.CreateChannel();
            try
            {
                using (channel as IDisposable)
                {
                    channel.SendEmail(mail);
                }
                factory.Close();
            }
            catch (FaultException exception)
            {
                // A faulted factory can't be closed cleanly, so it is aborted before the fault is
                // rethrown to the caller.
                factory.Abort();
                throw exception;
            }

        }
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }
        
        public void Send(string subject, string content, string desinationEmailAddress,List<Tuple<string,byte[]>> attachments)
        {
            GrasslandEmail mail = new GrasslandEmail() { Subject = subject, Content = content };
            mail.To = new List<GrasslandEmailAddress>();
            mail.To.Add(new GrasslandEmailAddress() { DisplayName = string.Empty, EmailAddress = desinationEmailAddress });
            
            if (!string.IsNullOrEmpty(LocalSettingsManager.Email))
            {
                mail.CC = new List<GrasslandEmailAddress>();
                mail.CC.Add(new GrasslandEmailAddress() { DisplayName = string.Empty, EmailAddress = LocalSettingsManager.Email });
            }

            mail.Attachments = new List<FileAttachment>();
            // attachments must not be null; an empty list sends the mail with no attachments.
            attachments.ForEach(x =>
            {
                mail.Attachments.Add(new FileAttachment() { Name = x.Item1, FileContentBase64 = Convert.ToBase64String(x.Item2) });
            });

            SendEmail(mail);
        }
    }
}
