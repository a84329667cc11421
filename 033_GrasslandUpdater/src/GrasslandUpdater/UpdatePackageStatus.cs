namespace GrasslandUpdater
{
    /// <summary>
    /// Steps of one update package, in the order MainWindow moves it through them.
    /// </summary>
    public enum UpdatePackageStatus
    {
        Pending,
        Downloading,
        Downloaded,
        Installing,
        Installed
    }
}
