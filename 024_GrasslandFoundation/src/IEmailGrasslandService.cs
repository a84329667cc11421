/*
 * WCF service contract for sending mail. A caller passes either a prepared GrasslandEmail, or a
 * subject, content, one destination address and a list of string and byte-array pairs as
 * attachments.
 */
using Grassland.Foundation.MailServices;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Grassland.Foundation
{
    [ServiceContract]
    public interface IEmailGrasslandService
    {
        [OperationContract]
        void SendEmail(GrasslandEmail mail);

        [OperationContract]
        void Send(string subject, string content, string desinationEmailAddress, List<Tuple<string, byte[]>> attachments);
    }
}
