using Grassland.Applications;

namespace FileOrganizer.Applications
{
    public class GatewaysV : ListV
    {
    }
}
