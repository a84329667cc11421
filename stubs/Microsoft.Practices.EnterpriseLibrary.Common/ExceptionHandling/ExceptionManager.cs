// Stand-in for Enterprise Library 5's Exception Handling block
// (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.ExceptionManager): runs an exception
// through the handlers of the named policy of the "exceptionHandling" configuration section
// (see Configuration/ExceptionHandlingSettings.cs), then rethrows, throws the handlers' new
// exception, or swallows it, as the policy's postHandlingAction says.
using System;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public class ExceptionManager
    {
        private readonly ExceptionHandlingSettings settings;

        public ExceptionManager() : this(ExceptionHandlingSettings.Load())
        {
        }

        internal ExceptionManager(ExceptionHandlingSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Handles the exception by the policy. True means the caller should rethrow it; a policy
        /// with ThrowNewException throws the exception its handlers produced.
        /// </summary>
        public bool HandleException(Exception exceptionToHandle, string policyName)
        {
            if (exceptionToHandle == null) throw new ArgumentNullException(nameof(exceptionToHandle));
            var entry = settings.GetPolicy(policyName).Find(exceptionToHandle.GetType());
            // An exception type the policy does not name is left to the caller.
            if (entry == null) return true;

            var handlingInstanceId = Guid.NewGuid();
            var current = exceptionToHandle;
            foreach (var handler in entry.Handlers)
            {
                try
                {
                    current = handler.Handle(current, handlingInstanceId);
                }
                catch (Exception ex)
                {
                    throw new ExceptionHandlingException("An exception handler of policy '" + policyName + "' failed.", ex);
                }
            }

            switch (entry.PostHandlingAction)
            {
                case PostHandlingAction.None:
                    return false;
                case PostHandlingAction.ThrowNewException:
                    throw current;
                default:
                    return true;
            }
        }

        public void Process(Action action, string policyName)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (HandleException(ex, policyName)) throw;
            }
        }

        public TResult Process<TResult>(Func<TResult> action, string policyName)
        {
            try
            {
                return action();
            }
            catch (Exception ex)
            {
                if (HandleException(ex, policyName)) throw;
                return default(TResult);
            }
        }
    }
}
