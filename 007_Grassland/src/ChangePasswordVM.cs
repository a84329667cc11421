/*
 * Edit view model for changing the current user's password. It collects the old password, the new
 * one and its confirmation. Accept only runs the change after CanAccept has allowed it. On success
 * it notifies the user, closes the action view and stores the new password in SecurityGuard.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Infrastructure;

namespace Grassland
{
    public class ChangePasswordVM : GrasslandEditVM<User>
    {
        public override string ViewName
        {
            get
            {
                return "Change Password";
            }
        }

        public string Password { get; set; }

        public string NewPassword { get; set; }

        public string ConfirmPassword { get; set; }

        /// <summary>
        /// Model.Password is set before the change is attempted, and it keeps that value even if
        /// the change fails. The later steps run only if ExceptionManager.Process returns without
        /// an exception. Anything that escapes Process lands in the catch, which shows an error and
        /// leaves the view open.
        /// </summary>
        protected override void Accept()
        {
            Model.Password = NewPassword;
            try
            {
                ExceptionManager.Process(() =>
                {
                    SecurityGuard.ChangePassword(SecurityGuard.CurrentUser, Password, NewPassword);
                }, "GrasslandPolicy");

                InteractionService.Success(Applications.Properties.Resources.Ntfcn_ChangePassword_Content, Applications.Properties.Resources.Ntfcn_ChangePassword_Title);

                NavigationService.RemoveActionView(this);

                // This runs after the view has been removed, so SecurityGuard holds the new
                // password only once the change has succeeded.
                SecurityGuard.Password = Model.Password;
            }
            catch
            {
                InteractionService.Error(Applications.Properties.Resources.Ntfcn_ErrorChangePassword, Applications.Properties.Resources.Ntfcn_ErrorCreateUpdateDelete_Content);
            }
        }

        protected override void Reject()
        {
            NavigationService.RemoveActionView(this);
        }

        /// <summary>
        /// This is a plain string comparison. Two unset fields (null == null) also allow Accept.
        /// </summary>
        protected override bool CanAccept()
        {
            return NewPassword == ConfirmPassword;
        }
    }
}
