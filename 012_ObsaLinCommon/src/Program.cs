/// <summary>
/// Entry point; Main only calls HostApp.Test.
/// </summary>
class Program
{
    static void Main()
    {
        HostApp.Test();
    }
}
