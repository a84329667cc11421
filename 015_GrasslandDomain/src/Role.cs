/*
 * Models a named role that belongs to an application, with its member users and an optional
 * authorization, built on GrasslandAuditable. Every setter follows one pattern: keep the old
 * value, store the new one, and report both to NotificationAmender. Notifications leave through
 * NotifyPropertyChanged, which passes the args to NotifyHelper.RaiseArgEvent instead of invoking a
 * handler field. Role declares no event field of its own.
 */
namespace Grassland.Domain
{
    [Declarative.AutoDataContract()]
    [Declarative.AutoNotifyPropertyChanged()]
    [Declarative.DataContextName(Name = "Data")]
    [System.Runtime.Serialization.DataContract()]
    public class Role : GrasslandAuditable, Declarative.INotifyPropertyChangedAmendment
    {
        private string name;
        /// <summary>
        /// ApplicationId and Application are stored separately; setting one does not change the
        /// other, so callers must keep them consistent.
        /// </summary>
        private int applicationId;
        private Application application;
        private System.Collections.Generic.ICollection<User> users;
        /// <summary>
        /// Nullable, so null means the role has no authorization id, unlike ApplicationId, which is
        /// 0 when never set.
        /// </summary>
        private int? authorizationId;
        private RoleAuthorization authorization;

        public Role()
        {
            // Starts with an empty list so Users is never null on a new role; the assignment uses
            // the setter, so it reports a change from null to this list.
            this.Users = new System.Collections.Generic.List<User>();
        }

        /// <summary>
        /// Gets or sets the Name property value.
        /// </summary>
        [Declarative.ItemIdentifier()]
        [System.Runtime.Serialization.DataMember()]
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                string oldValue = this.Name;
                this.name = value;
                // Name carries the ItemIdentifier attribute, so changing it goes through the same
                // notification call as every other property.
                Declarative.NotificationAmender<Role>.OnPropertyChanged<string>(this, "Name", oldValue, value, this.Name);
            }
        }

        /// <summary>
        /// Gets or sets the ApplicationId property value.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public int ApplicationId
        {
            get
            {
                return this.applicationId;
            }

            set
            {
                int oldValue = this.ApplicationId;
                this.applicationId = value;
                Declarative.NotificationAmender<Role>.OnPropertyChanged<int>(this, "ApplicationId", oldValue, value, this.ApplicationId);
            }
        }

        /// <summary>
        /// Gets or sets the Application property value.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Application Application
        {
            get
            {
                return this.application;
            }

            set
            {
                // Virtual properties such as this one can be overridden by a derived type, whose
                // override then decides whether this setter runs at all.
                Application oldValue = this.Application;
                this.application = value;
                Declarative.NotificationAmender<Role>.OnPropertyChanged<Application>(this, "Application", oldValue, value, this.Application);
            }
        }

        /// <summary>
        /// Gets or sets the Users property value.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual System.Collections.Generic.ICollection<User> Users
        {
            get
            {
                return this.users;
            }

            set
            {
                // Only replacing the whole collection reaches this setter; Add or Remove on the
                // existing collection sends no notification.
                System.Collections.Generic.ICollection<User> oldValue = this.Users;
                this.users = value;
                Declarative.NotificationAmender<Role>.OnPropertyChanged<System.Collections.Generic.ICollection<User>>(this, "Users", oldValue, value, this.Users);
            }
        }

        /// <summary>
        /// Gets or sets the AuthorizationId property value.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public int? AuthorizationId
        {
            get
            {
                return this.authorizationId;
            }

            set
            {
                // Old and new values are passed as int?, so a change from 5 to null is reported
                // with null as the new value.
                int? oldValue = this.AuthorizationId;
                this.authorizationId = value;
                Declarative.NotificationAmender<Role>.OnPropertyChanged<int?>(this, "AuthorizationId", oldValue, value, this.AuthorizationId);
            }
        }

        /// <summary>
        /// Gets or sets the Authorization property value.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual RoleAuthorization Authorization
        {
            get
            {
                return this.authorization;
            }

            set
            {
                RoleAuthorization oldValue = this.Authorization;
                this.authorization = value;
                Declarative.NotificationAmender<Role>.OnPropertyChanged<RoleAuthorization>(this, "Authorization", oldValue, value, this.Authorization);
            }
        }

        /// <summary>
        /// Notifies that the value for the specified property has changed.
        /// </summary>
        /// <param name="args">Property argument</param>
        void Declarative.INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // The args object arrives already built and is handed on unchanged together with this
            // instance.
            Declarative.NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
