namespace Grassland.Business
{
    /// <summary>
    /// The class has no members; the manager gets its local settings through ILocalSettingsManager.
    /// </summary>
    public class GrasslandLocalSettingsManager
    {
    }
}
