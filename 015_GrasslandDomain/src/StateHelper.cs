/*
 * Translates the domain's entity states into Entity Framework's EntityState, so that a tracked
 * entity's state can be applied to a context.
 */
namespace Grassland.Domain
{
    using System.Data.Entity;
    using Grassland.Foundation;
    using EntityState = System.Data.Entity.EntityState;

    public class StateHelper
    {
        public static EntityState ConvertState(GrasslandEntityState state)
        {
            switch (state)
            {
                case GrasslandEntityState.Modified:
                    return EntityState.Modified;
                case GrasslandEntityState.Deleted:
                    return EntityState.Deleted;
                case GrasslandEntityState.Added:
                    return EntityState.Added;
                // Any other value, including one not named in this switch, becomes Unchanged, so
                // the context leaves such an entity as it is.
                default:
                    return EntityState.Unchanged;
            }
        }
    }
}
