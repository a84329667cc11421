namespace Grassland.Foundation
{
  /// <summary>
    /// This class was added to mitigate configuration spelling errors.  It is important to
    /// note that the <see cref="CurrentExceptionPolicy"/> is still defaulted as a ServiceLevel
    /// exception handler (this is normally what you would want to use).  For more information
    /// on each supported policy (and a little layer on why there is a policy switch)  
    /// see the <a href="http://www.microsoft.com/downloads/details.aspx?FamilyID=EB9C345F-E830-40B8-A5FE-AE7A864C4D76&displaylang=en">Enterprise Library</a>  and 
    /// <a href="http://www.microsoft.com/downloads/details.aspx?familyid=C3FF7CD4-329B-4E9A-AD50-4F8FC75E2559&displaylang=en">Exception Management</a>.
    /// </summary>
    public class GrasslandExceptionPolicy
    {
        /// <summary>
        /// The policy used by the Anti-Corruption Layer and WCF Service Facade to perform exception handling.
        /// The value of this field can be easily changed by assigning it any of the 
        /// supported values:  <see cref="RecordOnlyPolicy"/>, <see cref="DeleteExceptionPolicy"/>, 
        /// and <see cref="GrasslandExceptionPolicy"/>.
        /// </summary>
        public const string CurrentExceptionPolicy = "GrasslandPolicy";

        /// <summary>
        /// Declares a Deletion Policy.  In some scenarios this policy may be useful.
        /// For more information on exception policies in the enterprise library or 
        /// Grassland, see the <a href="http://www.microsoft.com/downloads/details.aspx?FamilyID=EB9C345F-E830-40B8-A5FE-AE7A864C4D76&displaylang=en">Enterprise Library</a> and
        /// <a href="http://www.microsoft.com/downloads/details.aspx?familyid=C3FF7CD4-329B-4E9A-AD50-4F8FC75E2559&displaylang=en">Exception Management</a>.
        /// </summary>
        public const string DeleteExceptionPolicy = "GrasslandPolicy";

        /// <summary>
        /// Records the exception and wraps it in a Grassland level wrapper (e.g., WCF Faults, ACL Exceptions).
        /// If you are attempting to perform LOB Level exception handling (e.g., on the buslayer), this would
        /// be the type of exception handling you would want to do (e.g., handle SystemException types like OutOfMemoryException and
        /// specifically THROW a CardiogramException when a bounds "range" check fails).
        /// For more information on exception policies in the enterprise library or Grassland, 
        /// see <a href="http://www.microsoft.com/downloads/details.aspx?FamilyID=EB9C345F-E830-40B8-A5FE-AE7A864C4D76&displaylang=en">the Enterprise Library</a> and
        /// <a href="http://www.microsoft.com/downloads/details.aspx?familyid=C3FF7CD4-329B-4E9A-AD50-4F8FC75E2559&displaylang=en">Exception Management.</a>
        /// </summary>
        public const string RecordOnlyPolicy = "GrasslandPolicy";
    }
}
