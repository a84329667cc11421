/*
 * Holds ESC/POS control sequences as strings, so callers can build receipt text by simple
 * concatenation before sending it raw to the printer.
 */
namespace Grassland.POSDevice.Common
{
    public class ESCPOSCommands
    {
        public static readonly string EnterChineseMode = "\u001C&";
        public static readonly string ExitChineseMode = "\u001C.";
        public static readonly string LineFeed = "\n";
        /// <summary>
        /// Each Exit sequence uses the same command prefix as its Enter counterpart and differs
        /// only in the final parameter character.
        /// </summary>
        public static readonly string EnterBold = "\u001BE\u0001";
        public static readonly string ExitBold = "\u001BE\0";
        public static readonly string LeftAlign = "\u001Ba\0";
        public static readonly string CenterAlign = "\u001Ba\u0001";
        public static readonly string RightAlign = "\u001Ba\u0002";
        public static readonly string ExitUnderline = "\u001B!\0";
        public static readonly string EnterUnderline = "\u001B!\u0080";
        public static readonly string EnterDoubleHeight = "\u001D!\u0011";
        public static readonly string EnterDoubleWidth = "";
        public static readonly string ExitDoubleHeight = "\u001D!\0";
        public static readonly string ExitDoubleWidth = "";
        public static readonly string FullCut = "\u001DV\0";
        public static readonly string PartialCut = "\u001DV\u0001";
        /// <summary>
        /// Unlike the fields above, these two are not readonly and can be reassigned at run time.
        /// </summary>
        public static string CashDrawer = "\u001Bp\0<\u0096";
        public static string Beep = "\u001BB\u0002\u0005";
    }
}
