using System.Data.Entity;
using System.Data.Entity.Validation;
using Grassland.Foundation;

namespace Grassland.Domain
{
    /// <summary>
    /// Grassland standard data context.
    /// </summary>
    public class StandardContext<TContext> : BaseContext<TContext>, IGrasslandDataContext where TContext : DbContext
    {
        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StandardContext()
            : base()
        {

        }

        #endregion
    }
}
