/*
 * ASP.NET membership provider over the user records of the security store. Every operation opens
 * its own context through Open, which first makes sure the data schema exists. Each operation
 * finds its user through Find, scoped to ApplicationName, so the same username can exist under
 * different applications. Passwords go through Hash when stored and Verify when checked. The
 * lockout count and window live on the user record, updated by ValidateUser and cleared by
 * UnlockUser.
 */
using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Security;
using Grassland.Domain;

namespace Grassland.Security
{
    /// <summary>
    /// Membership of a standalone or server install, kept in the users of <see cref="SecurityContext"/>
    /// (GrasslandConnection) under the configured application. Passwords are stored salted and hashed
    /// (PBKDF2). Settings: applicationName, maxInvalidPasswordAttempts (0: never lock out) and
    /// passwordAttemptWindow (minutes).
    /// </summary>
    public class GrasslandMembershipProvider : MembershipProvider
    {
        /// <summary>
        /// Salt and derived hash lengths in bytes; Base64 writes them as 24 and 44 characters.
        /// </summary>
        private const int SaltSize = 16;
        private const int HashSize = 32;
        /// <summary>
        /// The iteration count is written into every stored hash and Verify reads it back from
        /// there, so changing it affects only passwords hashed afterwards.
        /// </summary>
        private const int Iterations = 10000;

        /// <summary>
        /// Defaults in force until Initialize reads the configuration.
        /// </summary>
        private int maxInvalidPasswordAttempts = 5;
        private int passwordAttemptWindow = 10;

        /// <summary>
        /// Reads the provider's settings
        /// </summary>
        /// <param name="name">Provider name</param>
        /// <param name="config">Settings of the provider's configuration entry</param>
        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name ?? "GrasslandMembershipProvider", config);
            this.ApplicationName = config["applicationName"] ?? "Grassland";
            // Missing settings fall back to 5 attempts and a 10-minute window; a non-numeric value
            // makes int.Parse throw and initialization fail.
            this.maxInvalidPasswordAttempts = int.Parse(config["maxInvalidPasswordAttempts"] ?? "5");
            this.passwordAttemptWindow = int.Parse(config["passwordAttemptWindow"] ?? "10");
        }

        public override string ApplicationName { get; set; }

        public override int MaxInvalidPasswordAttempts => this.maxInvalidPasswordAttempts;

        public override int PasswordAttemptWindow => this.passwordAttemptWindow;

        public override bool EnablePasswordRetrieval => false;

        public override bool EnablePasswordReset => true;

        public override bool RequiresQuestionAndAnswer => false;

        public override bool RequiresUniqueEmail => false;

        public override MembershipPasswordFormat PasswordFormat => MembershipPasswordFormat.Hashed;

        /// <summary>
        /// With no length or character rules, CreateUser rejects only an empty password.
        /// </summary>
        public override int MinRequiredPasswordLength => 0;

        public override int MinRequiredNonAlphanumericCharacters => 0;

        public override string PasswordStrengthRegularExpression => string.Empty;

        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            // Name and password are checked before the store is opened; the question, answer and
            // providerUserKey are optional, and the key passed in is not used.
            if (string.IsNullOrEmpty(username))
            {
                status = MembershipCreateStatus.InvalidUserName;
                return null;
            }

            if (string.IsNullOrEmpty(password))
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }

            using (var context = Open())
            {
                // The duplicate check looks only within this application.
                if (this.Find(context, username) != null)
                {
                    status = MembershipCreateStatus.DuplicateUserName;
                    return null;
                }

                var now = DateTime.Now;
                var user = new User
                {
                    Username = username,
                    Email = email,
                    Password = Hash(password),
                    PasswordQuestion = passwordQuestion,
                    PasswordAnswer = passwordAnswer == null ? null : Hash(passwordAnswer),
                    IsApproved = isApproved,
                    CreationDate = now,
                    LastLoginDate = now,
                    LastActivityDate = now,
                    LastPasswordChangedDate = now,
                    Application = FindApplication(context, this.ApplicationName),
                };
                context.Users.Add(user);
                context.SaveChanges();

                status = MembershipCreateStatus.Success;
                return this.ToMembershipUser(user);
            }
        }

        /// <summary>
        /// Checks the password of an approved user who is not locked out. A wrong password counts as a
        /// failed attempt; the configured number of them within the attempt window locks the user out.
        /// </summary>
        public override bool ValidateUser(string username, string password)
        {
            using (var context = Open())
            {
                var user = this.Find(context, username);
                // A missing, unapproved or locked-out user is refused without checking the
                // password or counting an attempt.
                if (user == null || !user.IsApproved || user.IsLockedOut)
                {
                    return false;
                }

                var now = DateTime.Now;
                var valid = Verify(password, user.Password);
                if (valid)
                {
                    // A correct password clears the count; the window start is left as it is,
                    // since a count of 0 restarts the window at the next failure.
                    user.FailedPasswordAttemptCount = 0;
                    user.LastLoginDate = now;
                    user.LastActivityDate = now;
                }
                else
                {
                    // A new window opens at the first failure, or when the previous window ended
                    // before now. Example with 5 attempts and 10 minutes: failures at minutes 0,
                    // 2, 4, 6 and 8 lock the user at the fifth. Failures at 0 and 11 instead
                    // restart the window at 11 with a count of 1.
                    if (user.FailedPasswordAttemptCount == 0 || user.FailedPasswordAttemptWindowStart.AddMinutes(this.PasswordAttemptWindow) < now)
                    {
                        user.FailedPasswordAttemptCount = 0;
                        user.FailedPasswordAttemptWindowStart = now;
                    }

                    user.FailedPasswordAttemptCount++;
                    // A maximum of 0 turns lockout off, so the count only grows.
                    if (this.MaxInvalidPasswordAttempts > 0 && user.FailedPasswordAttemptCount >= this.MaxInvalidPasswordAttempts)
                    {
                        user.IsLockedOut = true;
                        user.LastLockedOutDate = now;
                    }
                }

                // Both outcomes are saved, so login times and failure counts persist.
                context.SaveChanges();
                return valid;
            }
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            using (var context = Open())
            {
                var user = this.Find(context, username);
                if (user == null)
                {
                    return null;
                }

                if (userIsOnline)
                {
                    // Only an online lookup touches the activity time and writes to the store.
                    user.LastActivityDate = DateTime.Now;
                    context.SaveChanges();
                }

                return this.ToMembershipUser(user);
            }
        }

        /// <summary>
        /// Changes the password of a user who gives the current one.
        /// </summary>
        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            // The old password goes through ValidateUser, so a wrong one counts as a failed
            // attempt and can lock the user out; an empty new password is refused before that and
            // counts nothing.
            if (string.IsNullOrEmpty(newPassword) || !this.ValidateUser(username, oldPassword))
            {
                return false;
            }

            return this.SetPassword(username, newPassword);
        }

        /// <summary>
        /// Resets the password to today's date written ddMMyyyy (the date the user screen tells).
        /// </summary>
        /// <returns>The new password</returns>
        public override string ResetPassword(string username, string answer)
        {
            // Eight digits, day, month and four-digit year, taken from the local date; the lockout
            // state is left as it is, and UnlockUser clears it.
            var password = DateTime.Today.ToString("ddMMyyyy");
            if (!this.SetPassword(username, password))
            {
                throw new ProviderException("The user " + username + " was not found.");
            }

            return password;
        }

        public override bool UnlockUser(string userName)
        {
            using (var context = Open())
            {
                var user = this.Find(context, userName);
                if (user == null)
                {
                    return false;
                }

                // Clearing the count along with the flag makes the next failure open a new window.
                user.IsLockedOut = false;
                user.FailedPasswordAttemptCount = 0;
                context.SaveChanges();
                return true;
            }
        }

        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) => throw new NotSupportedException();

        public override bool DeleteUser(string username, bool deleteAllRelatedData) => throw new NotSupportedException();

        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();

        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();

        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();

        public override int GetNumberOfUsersOnline() => throw new NotSupportedException();

        public override string GetPassword(string username, string answer) => throw new NotSupportedException();

        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) => throw new NotSupportedException();

        public override string GetUserNameByEmail(string email) => throw new NotSupportedException();

        public override void UpdateUser(MembershipUser user) => throw new NotSupportedException();

        /// <summary>
        /// Opens the security store. Its tables belong to the Data context's migrated schema, which is
        /// made (or brought up to date) first.
        /// </summary>
        internal static SecurityContext Open()
        {
            using (var data = new GrasslandDataContext())
            {
                // Initialize(false) runs the data context's initializer only if it has not yet run
                // for it in this application domain, so later opens skip the schema work.
                data.Database.Initialize(false);
            }

            return new SecurityContext();
        }

        /// <summary>
        /// The application of the given name, added to the store when it has none.
        /// </summary>
        internal static Application FindApplication(SecurityContext context, string name)
        {
            // A new application is only added to the context; it reaches the store with the
            // caller's next SaveChanges.
            return context.Applications.FirstOrDefault(x => x.Name == name)
                ?? context.Applications.Add(new Application { Name = name });
        }

        private User Find(SecurityContext context, string username)
        {
            var applicationName = this.ApplicationName;
            // Both name and application must match; a user of the same name under another
            // application is not found.
            return context.Users.FirstOrDefault(x => x.Username == username && x.Application.Name == applicationName);
        }

        private bool SetPassword(string username, string password)
        {
            using (var context = Open())
            {
                var user = this.Find(context, username);
                if (user == null)
                {
                    return false;
                }

                user.Password = Hash(password);
                user.LastPasswordChangedDate = DateTime.Now;
                context.SaveChanges();
                return true;
            }
        }

        private MembershipUser ToMembershipUser(User user)
        {
            return new MembershipUser(this.Name, user.Username, user.Id, user.Email, user.PasswordQuestion, user.Comment, user.IsApproved, user.IsLockedOut,
                user.CreationDate, user.LastLoginDate, user.LastActivityDate, user.LastPasswordChangedDate, user.LastLockedOutDate);
        }

        /// <summary>
        /// Salted PBKDF2 hash, stored as iterations.salt.hash (Base64).
        /// </summary>
        private static string Hash(string password)
        {
            // This constructor draws a random salt of SaltSize bytes and derives the key with the
            // iteration count above.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, SaltSize, Iterations))
            {
                // The stored form joins the iteration count, the salt and the hash with dots:
                // 10000, then 24 Base64 characters of salt, then 44 of hash.
                return Iterations + "." + Convert.ToBase64String(pbkdf2.Salt) + "." + Convert.ToBase64String(pbkdf2.GetBytes(HashSize));
            }
        }

        private static bool Verify(string password, string stored)
        {
            // A null stored value becomes one empty part and fails the three-part check; a
            // malformed count or Base64 part makes parsing throw.
            var parts = (stored ?? string.Empty).Split('.');
            if (password == null || parts.Length != 3)
            {
                return false;
            }

            var expected = Convert.FromBase64String(parts[2]);
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, Convert.FromBase64String(parts[1]), int.Parse(parts[0])))
            {
                // The salt and count come from the stored value and the length from the stored
                // hash, so a hash made with other settings still verifies.
                return pbkdf2.GetBytes(expected.Length).SequenceEqual(expected);
            }
        }
    }
}
