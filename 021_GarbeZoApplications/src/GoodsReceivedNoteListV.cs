using Grassland.Applications;

namespace GarbeZo.Applications
{
    /// <summary>
    /// List of goods received notes; columns and views come from GoodsReceivedNoteListVM.
    /// </summary>
    public class GoodsReceivedNoteListV : ListV
    {
    }
}
