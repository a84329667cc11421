/*
 * Serializable pair of an email address and its display name.
 */
using System;

namespace Grassland.Foundation.MailServices
{
    [Serializable]
    public class GrasslandEmailAddress
    {
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }
    }
}
