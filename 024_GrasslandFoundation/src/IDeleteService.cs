/*
 * Contract with a single operation that deletes a given item.
 */
namespace Grassland.Foundation
{
    public interface IDeleteService<T>
    {
        void Delete(T item);
    }
}
