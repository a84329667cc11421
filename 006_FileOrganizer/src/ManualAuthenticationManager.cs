/*
 * Keeps the current user name as a plain settable value for IGrasslandAuthenticationManager, with
 * no checks of its own.
 */
using Grassland.Foundation;
using Grassland.Security;
using System;

namespace FileOrganizer
{
    public class ManualAuthenticationManager : IGrasslandAuthenticationManager
    {
        public ManualAuthenticationManager()
        {
        }

        public String CurrentUser
        {
            get; set;
        }
    }
}
