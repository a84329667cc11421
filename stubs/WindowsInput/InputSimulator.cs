// Stand-in for WindowsInput (InputSimulator). 034's SalesRegisterVM and SmartMovKeyVM import the
// namespace and call nothing in it, so the simulator has no members and sends no input to the machine.
namespace WindowsInput
{
    public class InputSimulator
    {
    }
}
