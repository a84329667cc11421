/// <summary>
/// Calculator contract with a settable HostApp and an integer Sum operation.
/// </summary>
public interface ICalc
{
    HostApp Host { get; set; }

    int Sum(int a, int b);
}
