/// <summary>
/// Contract with a settable Host property and an integer Sum method.
/// </summary>
public interface ICalc
{
    HostApp Host { get; set; }
    int Sum(int a, int b);
}
