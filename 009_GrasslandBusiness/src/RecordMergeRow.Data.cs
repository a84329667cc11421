/*
 * Ties a merge row's table cells to the item of T they describe.
 */
using System.Data;

namespace Grassland.Business
{
    public partial class RecordMergeRow<T>
    {
        
        public DataRow DataRow { get; set; }

        public T Item { get; set; }
    }
}
