namespace Velvolor.MRP.Applications
{
    using Velvolor.Applications;
    using Velvolor.Enterprise.Domain;
    using Velvolor.Infrastructure;

    /// <summary>
    /// Registers this item in the sidebar for material return notes.
    /// </summary>
    [SideBar(Domain = typeof(MaterialReturnNote))]
    public class MRNBarV : MenuItemV
    {
        public MRNBarV()
        {
        }
    }
}
