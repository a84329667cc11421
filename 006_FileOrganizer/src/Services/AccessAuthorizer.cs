/*
 * Decides whether a user may read or write one configuration (called a gateway here) by checking
 * its access-control entries. Both public checks open a context, load the configuration by id and
 * pass its entries to getAccess. getAccess first asks allowSuperUser, which uses its own context,
 * and otherwise keeps the entries whose group or user matches. A read is granted by any matching
 * FullAccess or ReadAccess entry, and a write by any matching FullAccess or WriteAccess entry.
 * Lazy loading stays on because the entries, their groups, users and access rights are reached
 * through navigation properties while the context is open.
 */
using FileOrganizer.Domains;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FileOrganizer.Services
{
    public class AccessAuthorizer
    {
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        public bool GatewayReadAccess(int id, string user)
        {
            // A null or empty user name is always granted access, before any database work.
            if(string.IsNullOrEmpty(user))
                return true;

            using (var context = new FileOrganizerContext())
            {
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;

                // Find returns null for an unknown id, so the id must name an existing
                // configuration for the next line to run.
                var config = context.FileOrganizerConfigurations.Find(id);

                // A configuration with no entries is open to every user.
                if (!config.AccessControlDetails.Any())
                    return true;

                var access = getAccess(config.AccessControlDetails.ToList(), user);

                // Item1 is true only for a super user, and in that case Item2 is null, so this
                // check must stay before the Any call below.
                if (access.Item1)
                    return true;

                // Example: if user ann matches only an Everyone entry with ReadAccess, read is
                // allowed while GatewayWriteAccess returns false.
                if (access.Item2.Any(x => x.AccessRight.Type == AccessRightType.FullAccess 
                    || x.AccessRight.Type == AccessRightType.ReadAccess))
                    return true;
            }
            return false;
        }

        public bool GatewayWriteAccess(int id, string user)
        {
            if (string.IsNullOrEmpty(user))
                return true;

            using (var context = new FileOrganizerContext())
            {
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;

                var config = context.FileOrganizerConfigurations.Find(id);

                if (!config.AccessControlDetails.Any())
                    return true;

                var access = getAccess(config.AccessControlDetails.ToList(), user);

                if (access.Item1)
                    return true;

                // Same as the read check except that WriteAccess replaces ReadAccess; FullAccess
                // satisfies both.
                if (access.Item2.Any(x => x.AccessRight.Type == AccessRightType.FullAccess 
                    || x.AccessRight.Type == AccessRightType.WriteAccess))
                    return true;
            }
            return false;
        }

        private Tuple<bool, List<AccessControlDetail>> getAccess(List<AccessControlDetail> access, string user)
        {
            if (allowSuperUser(user))
                return new Tuple<bool, List<AccessControlDetail>>(true, null);

            // An entry matches when its group admits the user or its single named user equals the
            // name, by exact string comparison. This runs inside the caller's open context, so
            // group members and access rights load lazily.
            var acl = access.Where(x => allowGroup(x.UserGroup, user) || allowUser(x.NorrilorUser, user)).ToList();

            return new Tuple<bool, List<AccessControlDetail>>(false, acl);
        }

        private bool allowSuperUser(string user)
        {
            using (var context = new FileOrganizerContext())
            {
                context.Configuration.LazyLoadingEnabled = true; 
                context.Configuration.ProxyCreationEnabled = true;

                // Super users are the members of the group whose Name is exactly SuperUser; if
                // that group does not exist, nobody is a super user.
                var superUser = context.UserGroups.FirstOrDefault(x => x.Name == "SuperUser");

                if (superUser != null)
                {
                    return superUser.NorrilorUsers.Any(x => x.Username == user);
                }
            }
            return false;
        }

        private bool allowGroup(UserGroup group, string user)
        {
            if (group == null)
                return false;

            // A group named Everyone matches every non-empty user without looking at its members.
            if (group.Name == "Everyone")
            {
                return true;
            }

            if (group.NorrilorUsers.Any(x => x.Username == user))
                return true;

            return false;
        }

        private bool allowUser(NorrilorUser norrilorUser, string user)
        {
            if (norrilorUser == null)
                return false;

            return norrilorUser.Username == user;
        }
    }
}
