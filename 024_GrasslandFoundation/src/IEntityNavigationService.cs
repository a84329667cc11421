/*
 * Navigates to an entity by link, by an object with an Id, or by type and id; CanNavigateTo
 * reports whether a type is supported.
 */
namespace Grassland.Foundation
{
    using System;

    public interface IEntityNavigationService
    {
        bool CanNavigateTo(Type navigateToType);
        void Navigate(IEntityLink entityLink);
        void Navigate(IId entity);
        void Navigate(Type navigateType, int id);
    }
}
