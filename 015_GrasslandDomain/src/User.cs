/*
 * A membership user record that holds login details, password and lockout counters, and activity
 * dates. It links to exactly one application, to an optional profile, and to any number of roles.
 * Property change notifications raised through the amendment interface are handed on to
 * NotifyHelper.
 */
namespace Grassland.Domain
{
    using Grassland.Declarative;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    [DataContextName(Name = "Data")]
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    public class User : GrasslandAuditable, INotifyPropertyChangedAmendment
    {
        #region Properties

        [ItemIdentifier]
        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public bool IsApproved { get; set; }

        [DataMember]
        public DateTime CreationDate { get; set; }

        [DataMember]
        public bool IsAnonymous { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string PasswordQuestion { get; set; }

        [DataMember]
        public string PasswordAnswer { get; set; }

        /// <summary>
        /// These DateTime properties are not nullable, so a date that has never been set holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        [DataMember]
        public DateTime LastLoginDate { get; set; }

        [DataMember]
        public DateTime LastPasswordChangedDate { get; set; }

        [DataMember]
        public DateTime LastActivityDate { get; set; }

        [DataMember]
        public bool IsOnline { get; set; }

        [DataMember]
        public bool IsLockedOut { get; set; }

        [DataMember]
        public DateTime LastLockedOutDate { get; set; }

        [DataMember]
        public int FailedPasswordAttemptCount { get; set; }

        [DataMember]
        public DateTime FailedPasswordAttemptWindowStart { get; set; }

        [DataMember]
        public int FailedPasswordAnswerAttemptCount { get; set; }

        [DataMember]
        public DateTime FailedPasswordAnswerAttemptWindowStart { get; set; }

        [DataMember]
        public string Comment { get; set; }

        /// <summary>
        /// By Entity Framework naming convention this is the foreign key for Application, which
        /// SecurityContext makes required and excludes from cascade delete.
        /// </summary>
        [DataMember]
        public int ApplicationId { get; set; }

        [DataMember]
        public virtual Application Application { get; set; }

        /// <summary>
        /// The key is nullable, so a user can exist without a profile; when it is null, Profile has
        /// no row to load.
        /// </summary>
        [DataMember]
        public Nullable<int> ProfileId { get; set; }

        [DataMember]
        public virtual Profile Profile { get; set; }

        [DataMember]
        public virtual ICollection<Role> Roles { get; set; }

        #endregion
        /// <summary>
        /// Roles starts as an empty list, so callers can add roles without a null check, unlike the
        /// collections on Application.
        /// </summary>
        public User()
        {
            this.Roles = new List<Role>();
        }

        /// <summary>
        /// As an explicit interface implementation, this method can only be called through an
        /// INotifyPropertyChangedAmendment reference. It passes this user and the given event args
        /// on to NotifyHelper.RaiseArgEvent.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            NotifyHelper.RaiseArgEvent(this, e);
        }
    }
}
