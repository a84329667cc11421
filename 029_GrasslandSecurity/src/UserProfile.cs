/*
 * Extends the ASP.NET profile with a free-form dynamic object stored as one serialized string
 * property. Extension lazily builds an ExpandoObject from Expansion on first read, and Serialize
 * writes it back. Changes to Extension reach the profile store only after Serialize and a save of
 * the profile. The static factories create profiles through ProfileBase.Create and cast the
 * result.
 */
using System.Dynamic;
using System.Web.Profile;
using Grassland.Foundation;

namespace Grassland.Security
{
    /// <summary>
    /// Extension user profile
    /// </summary>
    public class UserProfile : ProfileBase
    {
        /// <summary>
        /// Dynamic extension (solidify)
        /// </summary>
        private ExpandoObject extension;

        /// <summary>
        /// Gets or sets string of extension
        /// </summary>
        [CustomProviderData("Expansion;string")]
        public string Expansion
        {
            get
            {
                // This returns null when the property has never been set, which the Extension
                // getter treats as an empty object.
                return (string)this.GetPropertyValue("Expansion");
            }

            set
            {
                this.SetPropertyValue("Expansion", value);
            }
        }

        /// <summary>
        /// Gets or sets dynamic object extension
        /// </summary>
        public dynamic Extension 
        {
            get
            {
                // The object is cached after the first read, so a later change to Expansion does
                // not refresh it.
                if (this.extension == null)
                {
                    if (this.Expansion != null)
                    {
                        this.extension = GrasslandDynamicHelper.Deserialize(this.Expansion);
                    }
                    else
                    {
                        this.extension = new ExpandoObject();
                    }
                }

                return this.extension;
            }

            set
            {
                this.extension = value;
            }
        }

        /// <summary>
        /// Serialize extension into string
        /// </summary>
        public void Serialize()
        {
            // The ExpandoObject built by the getter implements IDictionary<string, object>, which
            // is the shape the serializer receives.
            this.Expansion = GrasslandDynamicHelper.Serialize(this.Extension as System.Collections.Generic.IDictionary<string, object>);
        }

        /// <summary>
        /// Gets current user profile
        /// </summary>
        /// <param name="username">username</param>
        /// <returns>UserProfile Instance</returns>
        public static UserProfile GetUserProfile(string username)
        {
            // If the configured profile type is not UserProfile, the as cast yields null instead
            // of throwing.
            return ProfileBase.Create(username) as UserProfile;
        }

        /// <summary>
        /// Gets user profile
        /// </summary>
        /// <param name="username">username</param>
        /// <param name="isAuthenticated">Whether the user is authenticated</param>
        /// <returns>UserProfile Instance</returns>
        public static UserProfile GetUserProfile(string username, bool isAuthenticated)
        {
            // Passing false for isAuthenticated creates the profile for an anonymous user.
            return ProfileBase.Create(username, isAuthenticated) as UserProfile;
        }
    }
}
