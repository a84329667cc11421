/// <summary>
/// Console entry point that only calls the static HostApp.Test.
/// </summary>
class Program
{
    static void Main()
    {
        HostApp.Test();
    }

    
}
