// Stand-in for MouseKeyboardActivityMonitor. 034's SalesRegisterVM only declares a
// KeyboardHookListener field and never creates or starts one, so the listener has no members and
// installs no keyboard hook.
namespace MouseKeyboardActivityMonitor
{
    public class KeyboardHookListener
    {
    }
}
