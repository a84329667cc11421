/*
 * Sends a string to a named Windows printer as one raw print job through the winspool spooler API.
 * WriteToPrinter opens the printer and starts a document and a page. It writes the data, then ends
 * the page and the document and closes the printer. Each end or close call runs only if its
 * matching open or start succeeded. The ANSI entry points are declared here with their string
 * marshalling as ANSI text. The method reports success only when the write itself succeeds and
 * logs the Win32 error code to the console otherwise.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;


namespace Grassland.Enterprise.Common
{
    /// <summary>
    /// Provides methods to send string data directly to a printer.
    /// </summary>
    public class RawPrinterHelper
    {
        // Structure and API declarions:
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class DOCINFOA
        {
            /// <summary>
            /// Each string is marshalled as an ANSI pointer, matching the layout that
            /// StartDocPrinterA expects.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDataType;
        }

        // Open Printer
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);

        // Close Printer
        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        // Start Document
        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        // EndDocument
        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndDocPrinter(IntPtr hPrinter);

        // Start Page
        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartPagePrinter(IntPtr hPrinter);

        // End Page
        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndPagePrinter(IntPtr hPrinter);

        // Write to printer
        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WritePrinter(IntPtr hPrinter, string pBytes, Int32 dwCount, out Int32 dwWritten);

        // When the function is given a printer name and a string,
        // the function sends that string to the print queue.
        public static bool WriteToPrinter(string szPrinterName, string data)
        {
            // dwWritten receives the count that WritePrinter reports, and dwError is read only
            // after a failure.
            Int32 dwError = 0, dwWritten = 0;
            IntPtr hPrinter = new IntPtr(0);
            DOCINFOA di = new DOCINFOA();
            // It stays false when the open, the document start or the page start fails, since the
            // write is then never reached.
            bool bSuccess = false; // Assume failure unless you specifically succeed.

            di.pDocName = "Document";
            // The RAW data type has the spooler pass the data to the printer unchanged, so the
            // string must already be in the printer's own command language.
            di.pDataType = "RAW";

            // Open the printer.
            if (OpenPrinter(szPrinterName.Normalize(), out hPrinter, IntPtr.Zero))
            {
                // Start a document.
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    // Start a page.
                    if (StartPagePrinter(hPrinter))
                    {
                        // Write your bytes.
                        bSuccess = WritePrinter(hPrinter, data, data.Count(), out dwWritten);
                        // The page and document are closed even when the write fails, so the job
                        // is not left open in the queue.
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                // The handle is released only when OpenPrinter succeeded, because hPrinter holds
                // no open printer otherwise.
                ClosePrinter(hPrinter);
            }
            // If you did not succeed, GetLastError may give more information
            // about why not.
            if (bSuccess == false)
            {
                // The value comes from the most recent winspool call marked SetLastError, which
                // may be an end or close call rather than the one that failed.
                dwError = Marshal.GetLastWin32Error();
                Console.WriteLine("{0}: Print Error {1}", DateTime.Now, dwError);
            }
            // The result reflects only the write, not whether the page end, document end or
            // printer close succeeded.
            return bSuccess;
        }
    }
}
