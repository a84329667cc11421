/*
 * Gives a support contact's name, user name and email address.
 */
namespace Grassland.Foundation
{
    public interface ISupportContactService
    {
        string Name { get; }
        string UserName { get; }
        string Email { get; }
    }
}
