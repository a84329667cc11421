/*
 * Sends a string to a named Windows printer as a RAW spool job through winspool. The calls go in
 * order: open printer, start document, start page, write, then end page, end document, close. Each
 * stage runs only if the previous one succeeded, and every stage that was opened is closed again
 * in reverse order. The return value reflects only the WritePrinter result. On failure, the last
 * Win32 error code is written to the console.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Grassland.POSDevice.Common
{
    public class RawPrinterHelper
    {
        /// <summary>
        /// Sequential layout with ANSI strings gives the level-1 document info passed to
        /// StartDocPrinter. pOutputFile is left unset here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDataType;
        }

        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndPagePrinter(IntPtr hPrinter);

        /// <summary>
        /// pBytes is a string with the default ANSI marshaling, so each character is converted to a
        /// byte in the system code page before it is written.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WritePrinter(IntPtr hPrinter, string pBytes, int dwCount, out int dwWritten);

        public static bool WriteToPrinter(string szPrinterName, string data)
        {
            int lastError = 0;
            int written = 0;
            IntPtr printer = new IntPtr(0);
            DOCINFOA docInfo = new DOCINFOA();
            bool success = false;

            docInfo.pDocName = "Document";
            // The RAW data type hands the ESC/POS bytes to the printer without driver formatting.
            docInfo.pDataType = "RAW";

            // The printer name is Unicode-normalised before the lookup.
            if (OpenPrinter(szPrinterName.Normalize(), out printer, IntPtr.Zero))
            {
                if (StartDocPrinter(printer, 1, docInfo))
                {
                    if (StartPagePrinter(printer))
                    {
                        // dwCount is the character count, which matches the byte count only when
                        // every character maps to one ANSI byte. written is not checked.
                        success = WritePrinter(printer, data, data.Count(), out written);
                        EndPagePrinter(printer);
                    }
                    EndDocPrinter(printer);
                }
                ClosePrinter(printer);
            }

            if (!success)
            {
                // This runs after the cleanup calls, so the code is whatever the last winspool
                // call left behind.
                lastError = Marshal.GetLastWin32Error();
                Console.WriteLine("{0}: Print Error {1}", DateTime.Now, lastError);
            }
            return success;
        }
    }
}
