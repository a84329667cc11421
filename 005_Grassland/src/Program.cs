/// <summary>
/// Program entry point: Main hands control straight to HostApp.Test.
/// </summary>
class Program
{
    static void Main()
    {
        HostApp.Test();
    }
}
