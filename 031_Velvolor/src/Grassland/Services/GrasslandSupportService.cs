/*
 * Sends a support email to a fixed vendor address with the caller's title and message, attaching
 * each screenshot under a numbered JPEG name and, when one is found, a copy of the working
 * directory's error log. The whole build-and-send runs inside the exception manager; both
 * ExceptionManager and EmailGrasslandService come from Unity injection and must be set before
 * Submit.
 */
using Grassland.Foundation;
using Grassland.Foundation.MailServices;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;

namespace Grassland.Services
{
    public class GrasslandSupportService
    {
        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        [Dependency]
        public IEmailGrasslandService EmailGrasslandService { get; set; }

        public void Submit(string message, string title, List<byte[]> screenshots = null)
        {
            // Exceptions thrown while building or sending, other than an IOException while the
            // error log is read, are handled by the "GrasslandPolicy" exception policy.
            this.ExceptionManager.Process(() =>
            {
                var mail = new GrasslandEmail()
                {
                    To = new List<GrasslandEmailAddress>()
                    {
                        new GrasslandEmailAddress()
                        {
                            DisplayName = "Vendor Support",
                            EmailAddress = "support@vendor.example"
                        }
                    },

                    Subject = title,
                    Content = message
                };

                mail.Attachments = new List<FileAttachment>();

                // Null screenshots add nothing, and the mail is still sent even if Attachments
                // stays empty.
                if (screenshots != null)
                    screenshots.ForEach(x =>
                    {
                        // Names are 1-based by position, so the second screenshot becomes "area
                        // 2.jpg"; IndexOf compares array references, so an array listed twice
                        // takes its first position's name.
                        mail.Attachments.Add(new FileAttachment()
                        {
                            Name = "area " + (screenshots.IndexOf(x) + 1) + ".jpg",
                            FileContentBase64 = Convert.ToBase64String(x)
                        });
                    });

                // An IOException here is swallowed, and the mail is then sent without the error log.
                try
                {
                    if (File.Exists("error.log"))
                    {
                        // The log is copied over any existing error.txt and the copy is read; if
                        // error.log is absent, an error.txt left from an earlier call is still
                        // attached.
                        File.Copy("error.log", "error.txt", true);
                    }

                    if (File.Exists("error.txt"))
                    {
                        var fileBytes = File.ReadAllBytes("error.txt");
                        mail.Attachments.Add(new FileAttachment()
                        {
                            Name = "error.txt",
                            FileContentBase64 = Convert.ToBase64String(fileBytes)
                        });
                    }
                }
                catch (IOException)
                {

                }
                this.EmailGrasslandService.SendEmail(mail);
            }, "GrasslandPolicy");
        }
    }
}
