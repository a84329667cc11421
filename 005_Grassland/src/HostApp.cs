using System;
using CSScriptLibrary;

/// <summary>
/// The host side of the CS-Script sample that Program.Main and ICalc name: Test compiles a Sum
/// script at run time and prints its result.
/// </summary>
public class HostApp
{
    public static void Test()
    {
        var sum = CSScript.Evaluator.LoadDelegate<Func<int, int, int>>("int Sum(int a, int b) { return a + b; }");
        Console.WriteLine("Sum(1, 2) = " + sum(1, 2));
    }
}
