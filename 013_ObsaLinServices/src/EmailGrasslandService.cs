/*
 * Sends e-mail through a remote WCF service. Send builds a GrasslandEmail with one recipient, the
 * company profile's address in CC when one is set, and base64-encoded attachments. It then passes
 * the mail to SendEmail, which opens a channel from the configured endpoint, makes the call, and
 * closes the channel factory, or aborts it on a fault.
 */
namespace ObsaLin.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;

    using Grassland.Foundation;
    using Grassland.Foundation.MailServices;
    using Microsoft.Practices.Unity;
    using System.ServiceModel;


    public class EmailGrasslandService : IEmailGrasslandService
    {
        public void SendEmail(GrasslandEmail mail)
        {
            // The endpoint settings come from the client configuration entry named
            // serviceEndPoint.
            ChannelFactory<IGrasslandService> mailClient = new ChannelFactory<IGrasslandService>("serviceEndPoint");
            IGrasslandService proxy = mailClient.CreateChannel();

            try
            {
                using (proxy as IDisposable)
                {
                    proxy.SendEmail(mail);
                }
                //  Because we opened our factory our client we should close it.      
                mailClient.Close();
            }
            catch (FaultException oops)
            {
                // A fault was returned by the Remote Procedure Call. 
                //  We need to abort our proxy, and rethrow the exception.   
                mailClient.Abort();
                throw oops;
            }
        }

        #region properties

        [Dependency]
        public CompanyProfileService CompanyProfiles { get; set; }
        #endregion


        /// <summary>
        /// The destination address is used as given, with an empty display name.
        /// </summary>
        public void Send(string subject, string content, string desinationEmailAddress, List<Tuple<string, byte[]>> attachments)
        {
            var mail = new GrasslandEmail
            {
                Subject = subject,
                Content = content
            };

            mail.To = new List<GrasslandEmailAddress>();
            mail.To.Add(new GrasslandEmailAddress
            {
                DisplayName = string.Empty,
                EmailAddress = desinationEmailAddress
            });

            // First throws InvalidOperationException when there is no company profile, and only
            // the first profile's e-mail is used for the CC.
            var companyProfile = CompanyProfiles.GetCollection().First();

            // When the profile has no e-mail, CC is left unset.
            if(!string.IsNullOrEmpty(companyProfile.Email))
            {
                mail.CC = new List<GrasslandEmailAddress>();
                mail.CC.Add(new GrasslandEmailAddress
                {
                    DisplayName = string.Empty,
                    EmailAddress = companyProfile.Email  
                });
            }


            mail.Attachments = new List<FileAttachment>();
            // Each tuple gives a file name and its raw bytes, which are base64-encoded; an empty
            // list yields an empty attachment list.
            attachments.ForEach(x =>
                                    {
                                        mail.Attachments.Add(new FileAttachment
                                                                {
                                                                   Name = x.Item1,
                                                                   FileContentBase64 = Convert.ToBase64String(x.Item2) 
                                                                });
                                    });

            this.SendEmail(mail);
        }
    }
}
