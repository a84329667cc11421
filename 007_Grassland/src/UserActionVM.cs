/*
 * Ribbon actions for a single User: reset the password and block or unblock access. Each action is
 * marked as an auto-command under a named tab group. A separate private can-method checks the
 * matching authorization rule through SecurityGuard.
 */
using System;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;

namespace Grassland
{
    [AutoCommands]
    public class UserActionVM : ActionVM<User>
    {
        [GrasslandActionTab("ResetPassword", GroupName = "Password Management", Icon = "Key")]
        [AutoCommand]
        private void ResetPassword()
        {
            // A user with no username is ignored silently, and no message is shown.
            if (!string.IsNullOrEmpty(Model.Username))
            {
                SecurityGuard.ResetPassword(Model.Username);
                // The message shows today's date as digits for day, month and four-digit year,
                // with no separators.
                InteractionService.Info(string.Format("User: {0} reset password to {1:ddMMyyyy}", Model.Username, DateTime.Today));
            }
        }

        private bool canResetPassword()
        {
            return SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.ResetPassword));
        }

        [GrasslandActionTab("BlockUnblock", GroupName = "Access", Icon = "Lock")]
        [AutoCommand]
        private void BlockUnblock()
        {
            // This toggles the flag, so a locked user becomes unlocked and the other way round.
            // The change is saved with Service.Submit before the info message.
            Model.IsLockedOut = !Model.IsLockedOut;
            Service.Submit(Model);
            InteractionService.Info("Access Changed" + " : " + Model.Username);
            // Other views listening for RefreshEvent<User> reload this user after the change.
            EventService.GetEvent<RefreshEvent<User>>().Publish(Model);
        }

        private bool canBlockUnblock()
        {
            return SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.LockUnlockUser));
        }
    }
}
