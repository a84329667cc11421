// Stand-in for Microsoft.Owin.Security: the authentication ticket (identity and properties) and the
// protected token form it travels in (serialized claims, encrypted with the machine's data protection).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Owin.Security
{
    public class AuthenticationTicket
    {
        public AuthenticationTicket(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Identity = identity;
            Properties = properties ?? new AuthenticationProperties();
        }

        public ClaimsIdentity Identity { get; }
        public AuthenticationProperties Properties { get; }
    }

    public class AuthenticationProperties
    {
        public IDictionary<string, string> Dictionary { get; } = new Dictionary<string, string>(StringComparer.Ordinal);

        public DateTimeOffset? IssuedUtc
        {
            get => GetTime(".issued");
            set => SetTime(".issued", value);
        }

        public DateTimeOffset? ExpiresUtc
        {
            get => GetTime(".expires");
            set => SetTime(".expires", value);
        }

        private DateTimeOffset? GetTime(string key) =>
            Dictionary.TryGetValue(key, out var text) ? DateTimeOffset.ParseExact(text, "r", CultureInfo.InvariantCulture) : (DateTimeOffset?)null;

        private void SetTime(string key, DateTimeOffset? value)
        {
            if (value.HasValue) Dictionary[key] = value.Value.ToString("r", CultureInfo.InvariantCulture);
            else Dictionary.Remove(key);
        }
    }

    /// <summary>Turns a ticket into an opaque URL-safe token and back (null for a token it did not make).</summary>
    internal static class TicketFormat
    {
        private static readonly byte[] Purpose = Encoding.UTF8.GetBytes("Microsoft.Owin.Security.OAuth:Access_Token:v1");

        public static string Protect(AuthenticationTicket ticket)
        {
            using (var buffer = new MemoryStream())
            using (var writer = new BinaryWriter(buffer))
            {
                var identity = ticket.Identity;
                writer.Write(identity.AuthenticationType ?? "");
                writer.Write(identity.NameClaimType);
                writer.Write(identity.RoleClaimType);
                var claims = identity.Claims.ToList();
                writer.Write(claims.Count);
                foreach (var claim in claims)
                {
                    writer.Write(claim.Type);
                    writer.Write(claim.Value);
                    writer.Write(claim.ValueType);
                    // OriginalIssuer and claim properties are not written, so after a round trip
                    // each claim's OriginalIssuer equals its Issuer.
                    writer.Write(claim.Issuer);
                }
                writer.Write(ticket.Properties.Dictionary.Count);
                foreach (var pair in ticket.Properties.Dictionary)
                {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value ?? "");
                }
                writer.Flush();
                var sealedBytes = ProtectedData.Protect(buffer.ToArray(), Purpose, DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(sealedBytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        public static AuthenticationTicket Unprotect(string token)
        {
            try
            {
                // A null token throws here instead of giving null as Microsoft.Owin's
                // SecureDataFormat does, since only the three exceptions below are caught.
                var text = token.Replace('-', '+').Replace('_', '/');
                text += new string('=', (4 - text.Length % 4) % 4);
                var bytes = ProtectedData.Unprotect(Convert.FromBase64String(text), Purpose, DataProtectionScope.CurrentUser);
                using (var reader = new BinaryReader(new MemoryStream(bytes)))
                {
                    var identity = new ClaimsIdentity(reader.ReadString(), reader.ReadString(), reader.ReadString());
                    for (var count = reader.ReadInt32(); count > 0; count--)
                        identity.AddClaim(new Claim(reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadString()));
                    var properties = new AuthenticationProperties();
                    for (var count = reader.ReadInt32(); count > 0; count--)
                        properties.Dictionary[reader.ReadString()] = reader.ReadString();
                    return new AuthenticationTicket(identity, properties);
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is EndOfStreamException)
            {
                return null;
            }
        }
    }
}
